/*
 * Rolls drops at the owner's position: a Monster with non-zero dropId has that id looked up among
 * the config's drop groups, and a result with id 0 counts as no match.
 */
using UnityEngine;
using HutongGames.PlayMaker;

    [ActionCategory("MyAction")]
    public class DropItem : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                Monster monster = go.GetComponent<Monster>();
                if(monster != null && monster.dropId != 0)
                {
                    DropData.DropGroup group = System.Array.Find<DropData.DropGroup>(GameManager.Instance.config.dropData.groups, (DropData.DropGroup drop) => { return drop.id == monster.dropId; });
                    if(group.id != 0) group.TryDrop(go.transform.position);
                }
            }
            Finish();
        }
    }
