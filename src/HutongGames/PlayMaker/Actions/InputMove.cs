/*
 * Moves the target every frame from the Horizontal and Vertical axes. Each axis is scaled by
 * speedScale, and the step is scaled by the object's move speed property, Scale and frame time.
 * With isNav, a step that lands outside the current PolyNav2D area is pulled back to a closer edge
 * point.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Move")]
    public class InputMove : FsmStateAction {
        [RequiredField]
        [Tooltip("The GameObject to Move")]
        public FsmOwnerDefault gameObject;
        public FsmFloat Scale = 1;
        public FsmBool isNav;
        public FsmVector2 speedScale = new FsmVector2(Vector2.one);

        private BattleObject battleObject;

        private GameObject go;

        public override void OnEnter() {
            base.OnEnter();
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if(go == null) {
                Finish();
                return;
            }
            battleObject = go.GetComponent<BattleObject>();
        }

        public override void OnUpdate() {
            base.OnUpdate();
            Vector2 input = Vector2.zero;
            input.x = CrossPlatformInputManager.GetAxis("Horizontal");
            input.y = CrossPlatformInputManager.GetAxis("Vertical");
            // With no input the object is left untouched, including the nav check.
            if(input != Vector2.zero) {
                input.x = input.x * speedScale.Value.x;
                input.y = input.y * speedScale.Value.y;
                Vector2 pos = go.transform.position;
                float speed = 0;
                if (battleObject != null) {
                    // The property is divided by 1000. Example: 3000 gives 3 units per second at
                    // full axis, so 0.06 units in a 0.02 second frame with Scale 1. Without a
                    // BattleObject the speed is 0 and the position does not change.
                    speed = battleObject.GetProp(PropType.MOVE_SPEED) * (1 / 1000f);
                }
                Vector2 targetPos = pos + input * speed * Scale.Value * Time.deltaTime;
                if (isNav.Value) {
                    PolyNav2D nav2d = PolyNav2D.current;
                    // Without a current PolyNav2D the step is applied unconstrained.
                    if (nav2d != null) {
                        if (!nav2d.PointIsValid(targetPos)) {
                            targetPos = nav2d.GetCloserEdgePoint(pos, targetPos);
                        }
                    }
                }
                go.transform.position = targetPos;
            }
        }
    }
}
