/*
 * Reads a cross-platform button by name on entry and, when isUpdate is set, every frame. It writes
 * the result into saveValue and sends IsTrueEvent or IsFalseFsmEvent. type chooses between pressed
 * this frame, released this frame, or held.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Input")]
    public class GetButtonInput : FsmStateAction {
        [RequiredField]
        public FsmString keyName;
        public ButtonType type;
        public FsmBool isUpdate;
        public FsmBool saveValue;
        public FsmBool isHoldTrue;
        public FsmEvent IsTrueEvent;
        public FsmEvent IsFalseFsmEvent;

        public override void OnEnter() {
            base.OnEnter();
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
            if (type == ButtonType.Down) {
                isDown = CrossPlatformInputManager.GetButtonDown(keyName.Value);
            } else if(type == ButtonType.Up) {
                isDown = CrossPlatformInputManager.GetButtonUp(keyName.Value);
            }
            else {
                // Any ButtonType other than Down or Up reads the held state.
                isDown = CrossPlatformInputManager.GetButton(keyName.Value);
            }
            // With isHoldTrue set, a true result latches: later false checks leave saveValue true.
            if(isDown) {
                saveValue.Value = isDown;
            }
            else if(!isHoldTrue.Value) {
                saveValue.Value = isDown;
            }
            // An event is sent on every check, so every frame while isUpdate is on. An unassigned
            // event is skipped.
            if (isDown) {
                if (IsTrueEvent != null)
                    Fsm.Event(IsTrueEvent);
            }
            else {
                if (IsFalseFsmEvent != null)
                    Fsm.Event(IsFalseFsmEvent);
            }
        }
    }
}
