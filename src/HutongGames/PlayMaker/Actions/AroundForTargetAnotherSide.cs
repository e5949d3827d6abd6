/*
 * Builds a five-point path that swings the owner past the far side of a target, stores it in
 * posList and sends finishEvent at once. The aim comes from pos, but a set target overrides it.
 * Along x, the points step in fifths across the gap to a spot 1.6 units beyond the aim. Along y,
 * the first three points sit at a fixed sideways offset and the last two ramp up to the aim's
 * height.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Move")]
    public class AroundForTargetAnotherSide : FsmStateAction {
        [Tooltip("The GameObject to Move")]
        public FsmGameObject target;
        [ArrayEditor(VariableType.Vector2)]
        public FsmArray posList;
        public FsmVector3 pos;
        [Tooltip("Event to send when the Finish Distance is reached.")]
        public FsmEvent finishEvent;

        public override void OnEnter() {
            Vector2 aim = Vector2.zero;
            if(!pos.IsNone) {
                aim = (Vector2)pos.Value;
            }
            if (target.Value != null) {
                aim = (Vector2)target.Value.transform.position;
            }
            Vector2 ownerPos = (Vector2)Owner.transform.position;
            Vector2[] waypoints = new Vector2[5];
            float offsetX = aim.x - ownerPos.x;
            float offsetY = aim.y - ownerPos.y;
            for(int i = 1; i < 6; i++) {
                Vector2 point = new Vector2();
                // Example: owner at (0,0), aim at (4,0.5). offsetX is positive, so x = 5.6 and the
                // points' x values are 1.12, 2.24, 3.36, 4.48 and 5.6.
                float x = aim.x - 1.6f - ownerPos.x;
                if (offsetX > 0)
                    x = aim.x + 1.6f - ownerPos.x;
                point.x = x * i / 5;
                float y = 0;
                // In the same example, offsetY is 0.5, so y becomes 1 and then -1, away from the
                // target. Points 4 and 5 get 0.25 and 0.5. When the vertical gap is 1 or more, y
                // stays 0 and the first three points keep the owner's height.
                if(Mathf.Abs(offsetY) < 1)
                    y = 1f;
                if (offsetY > 0)
                    y = -y;
                if (i <= 3)
                    point.y = y;
                else
                    point.y = offsetY * (i - 3) / 2;
                point += ownerPos;
                waypoints[i - 1] = point;
            }
            SetPath(waypoints);
        }

        private void SetPath(Vector2[] path) {
            object[] container = new object[path.Length];
            for (int i = 0; i < path.Length; i++)
                container[i] = path[i];
            // The Vector2 values are boxed into an object array because FsmArray.Values holds
            // objects.
            posList.Values = container;
            Fsm.Event(finishEvent);
        }
    }
}
