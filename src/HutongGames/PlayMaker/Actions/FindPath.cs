/*
 * Builds a path from the owner to a destination, stores it in posList and sends finishEvent. The
 * destination is targetPosition in the target's local space when both are set, the target's
 * position when only the target is set, or targetPosition as a world point otherwise. Within 1.5
 * units, or with isLine, the path is the destination alone. Otherwise it is a staircase of
 * alternating vertical and horizontal legs. The last point can be pulled back by distanceOffset.
 */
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

        public override void OnEnter() {
            if (target.Value == null && targetPosition.IsNone) {
                Finish();
                return;
            }
            Vector2 destination = Vector2.zero;
            if (target.Value != null) {
                // TransformPoint reads targetPosition as an offset in the target's local space,
                // including its rotation and scale.
                destination = (Vector2)(!targetPosition.IsNone ? target.Value.transform.TransformPoint(targetPosition.Value) : target.Value.transform.position);
            } else {
                destination = (Vector2)targetPosition.Value;
            }
            base.OnEnter();

            List<Vector2> path = new List<Vector2>();
            Vector2 ownerPos = (Vector2)Owner.transform.position;
            float offsetY = destination.y - ownerPos.y;
            float offsetX = destination.x - ownerPos.x;
            float distance = (destination - ownerPos).magnitude;

            // Beyond 1.5 units at least one axis gap exceeds about 1.06, so the staircase below
            // adds at least one point and SetDistanceOffset always finds a last element.
            if (distance <= 1.5f || isLine.Value) {
                path.Add(destination);
                SetDistanceOffset(path, offsetX, offsetY);
                SetPath(path.ToArray());
                return;
            }
            // Integer Range, so k is 1 or 2 legs per axis.
            int k = UnityEngine.Random.Range(1, 3);
            float stepY = System.Math.Abs(offsetY) / k;
            float stepX = System.Math.Abs(offsetX) / k;

            Vector2 point = ownerPos;
            int type = UnityEngine.Random.Range(0, 2);
            type = 1;
            for (int j = 0; j < k * 2; j++) {
                float nextX, nextY;
                // With type at 1, even j steps move in y and odd j steps move in x, so the path
                // starts vertically. Example: owner (0,0), destination (4,2), k = 2 gives (0,1),
                // (2,1), (2,2), (4,2).
                if (j % 2 == type) {
                    // An axis gap under 0.1 skips every step on that axis, so the last point keeps
                    // the owner's coordinate there.
                    if (Mathf.Abs(offsetX) < 0.1f)
                        continue;
                    if (offsetX > 0) {
                        nextX = point.x + stepX;
                    } else {
                        nextX = point.x - stepX;
                    }
                    nextY = point.y;
                } else {
                    if (Mathf.Abs(offsetY) < 0.1f) {
                        continue;
                    }
                    if (offsetY > 0) {
                        nextY = point.y + stepY;
                    } else {
                        nextY = point.y - stepY;
                    }
                    nextX = point.x;
                }
                point = new Vector2(nextX, nextY);
                path.Add(point);
            }
            SetDistanceOffset(path, offsetX, offsetY);
            SetPath(path.ToArray());
        }

        /// <summary>
        /// Shortens the end of the path toward the owner. The y component takes precedence, and x
        /// is used only when y is not positive. Negative components are ignored. Example: moving up
        /// with the end at y = 2 and an offset y of 0.5 gives an end at y = 1.5.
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
