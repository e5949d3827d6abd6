/*
 * Moves the owner each frame along the direction normalizedV3 at speed × Scale, with x and y
 * weighted separately by speedScale. When holdTime elapses, finishEvent is sent and the action
 * finishes. With isRoleSpeed, speed comes from the BattleObject move-speed property scaled by
 * 0.001. With isNav, each step is checked against the current PolyNav2D map and is either slid to
 * an edge point or dropped, as isPointIsValid decides; NavEvent is raised when the step is
 * invalid.
 */
using UnityEngine;
using UniRx;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("MyAction/Move")]
	public class NormalizedMove : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[RequiredField]
		public FsmFloat holdTime;
		public FsmBool isNav = new FsmBool(false);
		public FsmBool isPointIsValid = new FsmBool(false);
		[RequiredField]
		public FsmFloat speed;

		[Tooltip("播放完成后的事件")]
		public FsmEvent finishEvent;
		[Tooltip("播放完成后的事件")]
		public FsmEvent NavEvent;

		GameObject go;
		float timer;
		public FsmFloat Scale = 1;
		public FsmVector3 normalizedV3;//方向
		public FsmVector2 speedScale = Vector2.one;
		public bool isRoleSpeed = false;
		private BattleObject battleObject;
		
		
		public override void OnEnter()
		{
			base.OnEnter();
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				Finish();
				return;
			}

			// Cached once, so only the first entry reads the property.
			if(isRoleSpeed && battleObject == null) {
				battleObject = go.GetComponent<BattleObject>();
				speed.Value = battleObject.GetProp(PropType.MOVE_SPEED) * 0.001f;
				
			}

			timer = 0;

		}
		
		public override void OnUpdate()
		{
			// A holdTime of zero or below never ends the move.
			if (holdTime.Value > 0.0f)
			{
				timer += Time.deltaTime;

				if (timer >= holdTime.Value)
				{
					if (finishEvent != null)
					{
						Fsm.Event(finishEvent);
					}
					Finish();
					return;
				}
			}
			
            Vector3 direction = Vector3.zero;
            Vector3 currentPosition = go.transform.position;
            // normalizedV3 is not normalized here, so its length scales the speed: (0.6, 0.8) at
            // speed 5 moves (3, 4) units per second, and speedScale (1, 0.5) turns that into (3,
            // 2). z moves too but is not weighted by speedScale.
            direction = normalizedV3.Value * speed.Value * Scale.Value * Time.deltaTime;
            direction.x = direction.x * speedScale.Value.x;
            direction.y = direction.y * speedScale.Value.y;
            
            Vector3 targetPos = currentPosition + direction;
            if(isNav.Value) {
	            //检测导航点，如果导航点过于靠近导航区域边缘，忽略掉
	            PolyNav2D nav = PolyNav2D.current;
		        bool pointValid = false;
		        if (nav != null) {
		            pointValid = nav.PointIsValid(targetPos);
		        }

		        // With isPointIsValid set the owner is slid to the nearest edge point; otherwise,
		        // or while no nav map is current, an invalid step is not taken at all.
		        if(isPointIsValid.Value && !pointValid && nav != null) {
		            var closerEdgePoint = nav.GetCloserEdgePoint(currentPosition,targetPos);
		            targetPos = closerEdgePoint;
		            go.transform.position = targetPos;
		        } else if (pointValid) {
		            go.transform.position = targetPos;
		        }
		        if (!pointValid)
		        {
		            Fsm.Event(NavEvent);
		        }
	        }else {
	        	go.transform.position = targetPos;
	        }
		}
	}
}
