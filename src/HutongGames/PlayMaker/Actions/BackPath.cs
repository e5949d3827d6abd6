/*
 * Picks one retreat point 3 units horizontally away from the target, at a random vertical offset
 * from the owner. It writes that point into posList as a one-point path and sends finishEvent.
 * With no target the action finishes without sending the event.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Move")]
    public class BackPath : FsmStateAction {
        [RequiredField]
        [Tooltip("移动目标")]
        public FsmGameObject target;
        [ArrayEditor(VariableType.Vector2)]
        public FsmArray posList;
        [RequiredField]
        public FsmFloat minY;
        [RequiredField]
        public FsmFloat maxY;
        public FsmEvent finishEvent;

        private float offsetY;
        public override void OnEnter() {
            if (target.Value == null) {
                Finish();
                return;
            }
            Vector2 aim = (Vector2)target.Value.transform.position;
            Vector2 ownerPos = (Vector2)Owner.transform.position;
            float offsetX = aim.x - ownerPos.x;
            Vector2 point = Vector2.zero;
            // A target to the right sends the point left. A target level with the owner or to its
            // left sends it right.
            if (offsetX > 0)
                point.x = Owner.transform.position.x - 3;
            else
                point.x = Owner.transform.position.x + 3;
            // The integer Range(-1, 1) returns -1 or 0, and Mathf.Sign(0) is 1. So the offset
            // magnitude, drawn between minY and maxY, goes up or down with equal chance.
            this.offsetY = UnityEngine.Random.Range(minY.Value, maxY.Value) * Mathf.Sign(UnityEngine.Random.Range(-1, 1));
            point.y = Owner.transform.position.y + this.offsetY;
            SetPath(new Vector2[] { point });
        }

        private void SetPath(Vector2[] path) {
            object[] container = new object[path.Length];
            for (int i = 0; i < path.Length; i++)
                container[i] = path[i];
            // Gives posList a fresh FsmArray when none is assigned, so the write below cannot hit
            // null.
            if (posList == null)
                posList = new FsmArray();
            posList.Values = container;
            Fsm.Event(finishEvent);
        }
    }
}
