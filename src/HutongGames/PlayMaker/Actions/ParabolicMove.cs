using UnityEngine;
using UniRx;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Move")]
    public class ParabolicMove : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        [Tooltip("播放完成后的事件")]
        public FsmEvent finishEvent;
        GameObject go;
        float time;

        public FsmVector3 targetPos;
        Vector3 speed;
        Vector3 Gravity;
        Vector3 currentAngle;

        float curTime;
        float dTime;
        public float ShotSpeed = 10f;
        public float g = -10f;
        public float h = 1f;
        public float addTime = 0.3f;
        public override void OnEnter()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (go == null)
            {
                Finish();
                return;
            }

            var firstPos = go.transform.position;
            var endPos = targetPos.Value;
            // Flight time follows from straight-line distance at ShotSpeed; 10 units at speed 10
            // take 1 s.
            time = Vector3.Distance(firstPos, endPos) / ShotSpeed;
            // Vertical speed is raised by -0.5·g·t so that gravity brings the owner back to the
            // target height after t seconds. An owner already at the target gets no launch speed.
            speed = time > 0 ? new Vector3((endPos.x - firstPos.x) / time, (endPos.y - firstPos.y) / time - 0.5f * g * time, (endPos.z - firstPos.z) / time) : Vector3.zero;
            
            time += addTime;
            curTime = 0;
            dTime = 0;
            Gravity=Vector3.zero;
        }

        public override void OnUpdate()
        {

            // Steps by the frame time, so the arc takes the same real time at any frame rate.
            Gravity.y = g * (dTime += Time.deltaTime);
            go.transform.position += (speed + Gravity) * Time.deltaTime;
            // Atan of vertical over horizontal speed gives the tilt in degrees; it lies within
            // ±90, so flight to the left is not mirrored.
            currentAngle.z = Mathf.Atan((speed.y + Gravity.y) / speed.x) * Mathf.Rad2Deg;

            go.transform.eulerAngles = currentAngle;
            curTime += Time.deltaTime;

            // The extra addTime lets the owner keep falling past the target; finishEvent is sent
            // on every frame after that and the action is never finished here.
            if (curTime >= time)
            {
                Fsm.Event(finishEvent);
            }
        }


    }
}
