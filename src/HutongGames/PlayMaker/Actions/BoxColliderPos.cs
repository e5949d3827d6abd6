/*
 * Steers the owner around a BoxCollider2D toward a target by heading for one of the box's corners.
 * On entry the corners are taken into world space and the target's side (L or R) is found from x.
 * If that side equals the side stored last time in curCollidedirection, it is flipped. A direction
 * is then chosen: straight at the target for shallow angles when not flipped, otherwise toward a
 * corner picked by side and vertical relation. The side is saved back and the skeleton faces it.
 * OnUpdate moves along that direction until the owner passes corner 0 (L) or corner 1 (R) in x,
 * then snaps and sends finishEvent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("MyAction/Move")]
    public class BoxColliderPos : FsmStateAction {
        [RequiredField]
        [Tooltip("移动目标")]
        public FsmGameObject target;
        public FsmFloat Scale = 1;
        public FsmFloat speed = 10;
        public BoxCollider2D BoxCollider2D;
        private Vector3 moveV3;
        [ObjectType(typeof(Collidedirection))]
        public FsmEnum curCollidedirection;

        private Vector2[] points;//碰撞盒多边形
        public FsmEvent finishEvent;
        public override void OnEnter() {
            // The corners come in the order PolyNavObstacle.GetBoxCollider2D returns them. At
            // least four are needed, because indices 0 to 3 are used below.
            points = PolyNavObstacle.GetBoxCollider2D(BoxCollider2D);
            for (int loop = 0; loop < points.Length; loop++) {
                // TransformPoint moves each corner from the collider's local space into world
                // space, applying its position, rotation and scale.
                points[loop] = BoxCollider2D.transform.TransformPoint(points[loop]);
            }

            // A marker GameObject named "test" plus its index is put at each corner on every
            // entry; it is made on the first and found again after that.
            for (int loop = 0; loop < points.Length; loop++) {
                GameObject go = GameObject.Find("test" + loop) ?? new GameObject("test" + loop);
                go.transform.position = points[loop];
            }

            if (target.Value == null) {
                Finish();
                return;
            }
            Vector2 aim = (Vector2)target.Value.transform.position;
            Vector2 cur = (Vector2)Owner.transform.position;
            float angle = GetAngle(cur, aim);
            // After Abs, the angle runs from 0 to 180, measured from the +x axis whether the
            // target is above or below. Near 0 means the target lies mostly to the right; near
            // 180, mostly to the left.
            angle = Mathf.Abs(angle);
            Collidedirection collidedirection = Collidedirection.Note;
            // Equal x counts as R.
            if (cur.x > aim.x)
                collidedirection = Collidedirection.L;
            else
                collidedirection = Collidedirection.R;
            bool sideFlipped = false;
            // Example: last entry stored L and the target is still on the left. The side becomes
            // R, so consecutive entries alternate around the box.
            if (collidedirection == (Collidedirection)curCollidedirection.Value) {
                sideFlipped = true;
                if (collidedirection == Collidedirection.L) {
                    collidedirection = Collidedirection.R;
                } else {
                    collidedirection = Collidedirection.L;
                }
            }
            // Example: owner at (0,0), target at (10,2). The angle is about 11.3, not flipped, so
            // the owner moves straight at the target.
            if (!sideFlipped && angle <= 25) {
                moveV3 = (aim - cur).normalized;
            } else if (!sideFlipped && angle >= 165f) {
                moveV3 = (aim - cur).normalized;
            } else if (cur.y > aim.y) {
                if (collidedirection == Collidedirection.L)
                    moveV3 = (points[3] - cur).normalized;
                else
                    moveV3 = (points[2] - cur).normalized;
            } else if (cur.y < aim.y) {
                if (collidedirection == Collidedirection.L)
                    moveV3 = (points[0] - cur).normalized;
                else
                    moveV3 = (points[1] - cur).normalized;
            }
            // This stored side is what the next entry compares against, and what OnUpdate uses for
            // its stop test.
            curCollidedirection.Value = collidedirection;
            Avatar avatar = Owner.GetComponent<Avatar>();
            if(avatar != null) {
                // L leaves FlipX false and R sets it true.
                if((Collidedirection)curCollidedirection.Value == Collidedirection.L)
                    avatar.skel.skeleton.FlipX = false;
                else
                    avatar.skel.skeleton.FlipX = true;
            }
        }
        /// <summary>
        /// 求两点之间的夹角
        /// </summary>
        private float GetAngle(Vector2 p1, Vector2 p2) {
            // Returns the direction from p1 to p2 in degrees, from -180 to 180. Acos gives 0 to
            // 180, 180 / (PI / rad) equals rad * 180 / PI, and the sign follows yDif. If the
            // points coincide, distance is 0 and the result is NaN, so every angle comparison in
            // OnEnter is false.
            float xDif = p2.x - p1.x;
            float yDif = p2.y - p1.y;
            float distance = Mathf.Sqrt(Mathf.Pow(xDif, 2) + Mathf.Pow(yDif, 2));
            float cosAngle = xDif / distance;
            float rad = Mathf.Acos(cosAngle);
            float angle = 180 / (Mathf.PI / rad);
            if (yDif < 0) {
                angle = -angle;
            } else if ((yDif == 0) && (xDif < 0)) {
                angle = 180;
            }
            return angle;
        }

        public override void OnUpdate() {
            // A zero direction means the move has ended or no branch in OnEnter set one.
            if(moveV3 == Vector3.zero) {
                return;
            }
            // Moves speed × Scale units per second along the unit direction. For example, speed 10
            // and Scale 1 at a deltaTime of 0.02 move 0.2 units.
            Owner.transform.position += moveV3 * speed.Value * Scale.Value * Time.deltaTime;
            if ((Collidedirection)curCollidedirection.Value == Collidedirection.L) {
                // Only x is tested for the stop. The snap keeps y but builds the position with z =
                // 0.
                if (Owner.transform.position.x <= points[0].x) {
                    Owner.transform.position = new Vector3(points[0].x, Owner.transform.position.y);
                    moveV3 = Vector3.zero;
                    Fsm.Event(finishEvent);
                }
            } else if((Collidedirection)curCollidedirection.Value == Collidedirection.R) {
                if (Owner.transform.position.x >= points[1].x) {
                    Owner.transform.position = new Vector3(points[1].x, Owner.transform.position.y);
                    moveV3 = Vector3.zero;
                    Fsm.Event(finishEvent);
                }
            } else {
                // Any side other than L or R ends the move on the first update.
                moveV3 = Vector3.zero;
                Fsm.Event(finishEvent);
            }
        }
    }
}
