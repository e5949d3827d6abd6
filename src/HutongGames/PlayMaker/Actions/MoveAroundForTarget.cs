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
			Vector2 startPos = Vector2.zero;
			if(!pos.IsNone) {
				startPos = pos.Value;
			}
			
			if(target.Value != null) {
				startPos = target.Value.transform.position;
			}
			
			float rand = 0.17f;
			float dis = 3f;
			Vector2 targets = Vector2.zero;
			// The angle stays within about ±0.53 rad (0.17·π) of the horizontal and the distance
			// is between 1.5 and 3, so the point lies in front of or behind the target.
			float angle = Mathf.PI * UnityEngine.Random.Range(-rand,rand);
            float randomDis = UnityEngine.Random.Range(dis / 2, dis);
			targets.x = Mathf.Cos(angle) * randomDis;
            targets.y = Mathf.Sin(angle) * randomDis;
            // Range(0,2) on ints returns 0 or 1, so each side of the target is picked half the
            // time.
            int side = UnityEngine.Random.Range(0,2);
            if (side == 0) targets.x *= -1;
            targets.x += startPos.x;
            targets.y += startPos.y;
			SetPath(new Vector2[]{targets});
		}
		
		void SetPath(Vector2[] vector2) {
			var container = new object[vector2.Length];
			for(int i = 0;i < vector2.Length;i++) {
				container[i] = vector2[i];
			}
			Fsm.GetFsmArray("posList").Values = container;
			Fsm.Event(finishEvent);
		}
	}
}
