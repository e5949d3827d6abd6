/*
 * Checks the listed buttons on entry and, when isUpdate is set, every frame. The first one pressed
 * this frame picks a slot, and the skill loaded in that slot goes into curSkillId if the Player
 * allows it. The player field comes from the ComponentAction cache filled by UpdateCache.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Input")]
    public class GetPlayerSkill : ComponentAction<Player>  {
        [RequiredField]
        [CheckForComponent(typeof(Player))]
        public FsmOwnerDefault gameObject;
        public int[] slotIndexs;
        public FsmString[] keyNames;
        public FsmBool isUpdate;
        public FsmInt curSkillId;
        public FsmInt castingSkillId;

        public override void OnEnter() {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            // UpdateCache fails when the target has no Player. The action then finishes and logs.
            if (!UpdateCache(go)) {
                Finish();
                Debug.LogError("GetPlayerSkill 参数错误");
                return;
            }
            Checking();
        }

        public override void OnUpdate() {
            base.OnUpdate();
            if (isUpdate.Value) {
                Checking();
            }
        }

        private void Checking() {
            bool isDown = false;
            int index = -1;
            // The first pressed key in array order wins. Its position indexes slotIndexs, which
            // must be at least as long as keyNames. Example: keys A and B, slots 2 and 5, B
            // pressed gives slot 5.
            for (int i = 0; i < keyNames.Length; i++) {
                isDown = CrossPlatformInputManager.GetButtonDown(keyNames[i].Value);
                if(isDown) {
                    index = slotIndexs[i];
                    break;
                }
            }

            // When no key is pressed, or CanUseSkill refuses the skill given castingSkillId,
            // curSkillId keeps its old value.
            if(isDown) {
                int skillId = GameManager.Instance.propsManager.GetSkillLoaded(index);
                if (isDown && player.CanUseSkill(skillId, castingSkillId.Value)) {
                    curSkillId.Value = skillId;
                }
            }
        }
    }
}
