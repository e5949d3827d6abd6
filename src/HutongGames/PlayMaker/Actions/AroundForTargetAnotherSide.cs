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

        /// <summary>
        /// A live target overrides pos. With neither, the aim is the origin.
        /// </summary>
        public override void OnEnter() {
            Vector2 aim = Vector2.zero;
            if(!pos.IsNone) {
                aim = (Vector2)pos.Value;
            }
            if (target.Value != null) {
                aim = (Vector2)target.Value.transform.position;
            }
            Vector2 tempPos = (Vector2)Owner.transform.position;
            Vector2[] vector2s = new Vector2[5];
            float offsetX = aim.x - tempPos.x;
            float offsetY = aim.y - tempPos.y;
            // Builds five waypoints. x steps evenly toward a point 1.6 past the aim on its far
            // side. The first three points keep a y nudge of 1 away from the aim when the vertical
            // gap is under 1 (else 0), and the last two close half the vertical gap each. For
            // owner (0,0) and aim (4,0.5), x runs 1.12 to 5.6 and y is -1 three times, then 0.25,
            // then 0.5.
            for(int i = 1; i < 6; i++) {
                Vector2 temp = new Vector2();
                float x = aim.x - 1.6f - tempPos.x;
                if (offsetX > 0)
                    x = aim.x + 1.6f - tempPos.x;
                temp.x = x * i / 5;
                float y = 0;
                if(Mathf.Abs(offsetY) < 1)
                    y = 1f;
                if (offsetY > 0)
                    y = -y;
                if (i <= 3)
                    temp.y = y;
                else
                    temp.y = offsetY * (i - 3) / 2;
                temp += tempPos;
                vector2s[i - 1] = temp;
            }
            SetPath(vector2s);
        }

        private void SetPath(Vector2[] vector2) {
            object[] ojList = new object[vector2.Length];
            for (int i = 0; i < vector2.Length; i++)
                ojList[i] = vector2[i];
            posList.Values = ojList;
            Fsm.Event(finishEvent);
        }
    }
}
