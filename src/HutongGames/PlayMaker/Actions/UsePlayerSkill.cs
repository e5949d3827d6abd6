/*
 * Casts the skill id on the owner's Player when the state is entered. A failed cast finishes the
 * action and logs. With isAutoEvent, id is cleared and an event named "Skill" plus the id is sent;
 * without it, the action neither finishes nor sends an event.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Input")]
    public class UsePlayerSkill : ComponentAction<Player> {
        [RequiredField]
        [CheckForComponent(typeof(Player))]
        public FsmOwnerDefault gameObject;
        public FsmInt id;
        public bool isAutoEvent = false;

        public override void OnEnter() {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!UpdateCache(go)) {
                Finish();
                Debug.LogError("UsePlayerSkill 参数错误");
                return;
            }
            bool released = player.CastSkill(id.Value);
            if(!released) {
                Finish();
                Debug.LogError("使用技能错误" + id.Value);
                return;
            }
            if(isAutoEvent) {
                // Example: id 12 gives the event "Skill12". The name is built before id is
                // cleared, otherwise it would read "Skill0".
                string skillEvent = "Skill" + id.Value;
                id.Value = 0;
                Fsm.Event(skillEvent);
            }
        }
    }
}
