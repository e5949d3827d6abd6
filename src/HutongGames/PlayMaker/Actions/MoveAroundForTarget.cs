/*
 * Picks one random point near a center and passes it on as a one-point path. The center is
 * targetObject's position when one is set, else pos, else the origin. The point is written into
 * the FSM array named posList and finishEvent is sent at once.
 */
using System;
namespace HutongGames.PlayMaker.Actions
{
	using UnityEngine;

	[ActionCategory("MyAction/Move")]
	public class MoveAroundForTarget : FsmStateAction
	{
		[Tooltip("The GameObject to Move")]
		public FsmGameObject target;
		public FsmVector3 pos;
		[Tooltip("Event to send when the Finish Distance is reached.")]
		public FsmEvent finishEvent;

		public override void OnEnter()
		{
			Vector2 center = Vector2.zero;
			if(!pos.IsNone) {
				center = pos.Value;
			}
			
			if(target.Value != null) {
				center = target.Value.transform.position;
			}
			
			float angleRange = 0.17f;
			float maxDistance = 3f;
			Vector2 point = Vector2.zero;
			// The point lies within ±0.17π radians (about ±31°) of horizontal and 1.5 to 3 units
			// from the center.
			float angle = Mathf.PI * UnityEngine.Random.Range(-angleRange,angleRange);
            float distance = UnityEngine.Random.Range(maxDistance / 2, maxDistance);
			point.x = Mathf.Cos(angle) * distance;
            point.y = Mathf.Sin(angle) * distance;
            // The int overload excludes 2, so side is 0 or 1 and the point is mirrored left half
            // the time.
            int side = UnityEngine.Random.Range(0,2);
            if (side == 0) point.x *= -1;
            point.x += center.x;
            point.y += center.y;
			SetPath(new Vector2[]{point});
		}
		
		void SetPath(Vector2[] path) {
			var container = new object[path.Length];
			for(int i = 0;i < path.Length;i++) {
				container[i] = path[i];
			}
			Fsm.GetFsmArray("posList").Values = container;
			Fsm.Event(finishEvent);
		}
	}
}
