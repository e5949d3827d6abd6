/*
 * Spawns a prefab each time the owner's Avatar emits a "release" event and seeds the spawn's named
 * FSM with its starting data: the BattleObject, a spawn position offset from the owner, a facing,
 * and the owner's height as ground. The listener lives from state entry to exit and the action
 * does not finish itself, so every release during the state spawns another copy.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using TelsaTor;
using DG.Tweening;

[ActionCategory("MyAction/Avatar")]
public class AvatarReleaseEvent : FsmStateAction
{
    Avatar avatar;

    [RequiredField]
    public GameObject gameObject;
    public FsmVector3 offectPos;
    [ObjectType(typeof(FaceDirection))]
    public FsmEnum direction;
    public FsmString fsmName;

    public override void OnEnter()
    {
        base.OnEnter();

        avatar = Fsm.GameObject.GetComponent<Avatar>();
        if (avatar == null) { Finish(); return; };

        avatar.onEvent += OnEvent;
    }

    public override void OnExit()
    {
        base.OnExit();
        if (avatar != null)
            avatar.onEvent -= OnEvent;
    }

    void OnEvent(Avatar.Event evt)
    {
        if (evt.name == "release")
        {
            var clone = UnityEngine.Object.Instantiate(gameObject);
            var fsms = clone.GetComponents<PlayMakerFSM>();
            var fsm = Array.Find(fsms, makerFsm => makerFsm.FsmName == fsmName.Value);

            // The variables are seeded only when an FSM with the matching name exists on the
            // clone.
            if (fsm != null)
            {
                Vector3 offset = new Vector3();
                // Facing left mirrors the x offset, so offectPos (2,1,0) gives (-2,1,0).
                if ((FaceDirection)direction.Value == FaceDirection.LEFT)
                {
                    offset = new Vector3(-offectPos.Value.x, offectPos.Value.y, offectPos.Value.z);
                }
                else
                {
                    offset = offectPos.Value;
                }

                var pos = Owner.transform.position + offset;
                fsm.Fsm.GetFsmObject("battleObj").Value = avatar.GetComponent<BattleObject>();
                fsm.Fsm.GetFsmVector3("initPos").Value = pos;
                fsm.Fsm.GetFsmEnum("direction").Value = direction.Value;
                fsm.Fsm.GetFsmFloat("groundY").Value = Owner.transform.position.y;
            }
        }
    }
}
