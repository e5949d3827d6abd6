using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Move")]
    public class FindPath : FsmStateAction {
        [RequiredField]
        [Tooltip("移动目标")]
        public FsmGameObject target;
        public FsmVector3 targetPosition;
        public FsmVector2 distanceOffset;
        [ArrayEditor(VariableType.Vector2)]
        public FsmArray posList;
        public FsmEvent finishEvent;
        public FsmBool isLine = false;

        /// <summary>
        /// Needs a target or a position. With both, targetPosition is a local offset in the
        /// target's space.
        /// </summary>
        public override void OnEnter() {
            if (target.Value == null && targetPosition.IsNone) {
                Finish();
                return;
            }
            Vector2 v2 = Vector2.zero;
            if (target.Value != null) {
                v2 = (Vector2)(!targetPosition.IsNone ? target.Value.transform.TransformPoint(targetPosition.Value) : target.Value.transform.position);
            } else {
                v2 = (Vector2)targetPosition.Value;
            }
            base.OnEnter();

            List<Vector2> vector2 = new List<Vector2>();
            Vector2 tempPos = (Vector2)Owner.transform.position;
            float offsetY = v2.y - tempPos.y;
            float offsetX = v2.x - tempPos.x;
            float distance = (v2 - tempPos).magnitude;

            // Within 1.5 units, or when isLine is set, the path is the destination alone.
            if (distance <= 1.5f || isLine.Value) {
                vector2.Add(v2);
                SetDistanceOffset(vector2, offsetX, offsetY);
                SetPath(vector2.ToArray());
                return;
            }
            // k is 1 or 2, and the gap on each axis is split into k equal steps.
            int k = UnityEngine.Random.Range(1, 3);
            float stepY = System.Math.Abs(offsetY) / k;
            float stepX = System.Math.Abs(offsetX) / k;

            Vector2 temp = tempPos;
            int type = UnityEngine.Random.Range(0, 2);
            // type is fixed to 1, so each pair of steps moves vertically first and then
            // horizontally. An axis whose gap is under 0.1 is skipped. A gap of (4,2) with k of 2
            // gives (0,1), (2,1), (2,2), (4,2) relative to the owner.
            type = 1;
            for (int j = 0; j < k * 2; j++) {
                float tempX, tempY;
                if (j % 2 == type) {
                    if (Mathf.Abs(offsetX) < 0.1f)
                        continue;
                    if (offsetX > 0) {
                        tempX = temp.x + stepX;
                    } else {
                        tempX = temp.x - stepX;
                    }
                    tempY = temp.y;
                } else {
                    if (Mathf.Abs(offsetY) < 0.1f) {
                        continue;
                    }
                    if (offsetY > 0) {
                        tempY = temp.y + stepY;
                    } else {
                        tempY = temp.y - stepY;
                    }
                    tempX = temp.x;
                }
                temp = new Vector2(tempX, tempY);
                vector2.Add(temp);
            }
            SetDistanceOffset(vector2, offsetX, offsetY);
            SetPath(vector2.ToArray());
        }

        /// <summary>
        /// Pulls the final point back toward the owner by the offset, with y taking priority over x
        /// when positive. A zero offset leaves the path unchanged.
        /// </summary>
        private void SetDistanceOffset(List<Vector2> pathList, float valueX, float valueY) {
            if (distanceOffset.Value != Vector2.zero) {
                Vector2 endV = pathList[pathList.Count - 1];
                pathList.RemoveAt(pathList.Count - 1);
                if (distanceOffset.Value.y > 0) {
                    if (valueY > 0) {
                        endV.y -= distanceOffset.Value.y;
                    } else {
                        endV.y += distanceOffset.Value.y;
                    }
                } else if (distanceOffset.Value.x > 0) {
                    if (valueX > 0) {
                        endV.x -= distanceOffset.Value.x;
                    } else {
                        endV.x += distanceOffset.Value.x;
                    }
                }
                pathList.Add(endV);
            }
        }

        private void SetPath(Vector2[] vector2) {
            object[] ojList = new object[vector2.Length];
            for (int i = 0; i < vector2.Length; i++)
                ojList[i] = vector2[i];
            if (posList == null)
                posList = new FsmArray();
            posList.Values = ojList;
            Fsm.Event(finishEvent);
        }
    }
}
