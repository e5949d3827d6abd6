/*
 * Every frame, reads the named axes into saveVector2. The first name fills x and each later name
 * overwrites y, so with three names the third one decides y. An empty array stores a zero vector.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Input")]
    public class SetAxisInput : FsmStateAction {
        [RequiredField]
        public FsmString[] keyNames;
        [RequiredField]
        public FsmVector2 saveVector2;

        public override void OnEnter() {
            base.OnEnter();
            Checking();
        }

        public override void OnUpdate() {
            base.OnUpdate();
            Checking();
        }

        private void Checking() {
            Vector2 vec = Vector2.zero;
            for (int i = 0; i < keyNames.Length; i++) {
                float axisValue = CrossPlatformInputManager.GetAxis(keyNames[i].Value);
                if (i == 0)
                    vec.x = axisValue;
                else
                    vec.y = axisValue;
            }
            saveVector2.Value = vec;
        }
    }
}
