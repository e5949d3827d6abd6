/*
 * Fills the owner's Monster from the config entry for id: exp, drop id, immueSign, props through
 * Init, then the battle object's level. It then appends the owner to monsters when that variable
 * is set, and finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Monster")]
    public class MonsterInit : ComponentAction<Monster> {
        [RequiredField]
        [CheckForComponent(typeof(Monster))]
        public FsmOwnerDefault gameObject;
        public FsmInt id;
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray monsters;

        public override void OnEnter() {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!UpdateCache(go)) {
                Finish();
                Debug.LogError("MonsterInit 参数错误");
                return;
            }
            var data = GameManager.Instance.config.GetMonsterData(id.Value);
            monster.exp = data.exp;
            monster.dropId = data.dropId;
            monster.immueSign = data.immueSign;
            monster.Init(data.props);
            monster.battleObj.level = data.level;

            if(!monsters.IsNone) {
                // Grows the array by one and writes into the new last slot. Each entry adds the
                // owner again, with no check for duplicates.
                monsters.Resize(monsters.Length + 1);
                monsters.Set(monsters.Length - 1, go);
            }

            Finish();
        }
    }
}
