/*
 * Moves the owner in a straight line along X or Y for holdTime seconds. OnEnter fixes a target
 * point speed × holdTime away from the start, mirrored when facing LEFT. OnUpdate then steps
 * toward that point by speed × Scale × deltaTime each frame. With isNav set, each step is checked
 * against the current PolyNav2D map before it is applied. When the timer reaches holdTime,
 * finishEvent is sent and the action finishes.
 */
using UnityEngine;
using UniRx;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("MyAction/Move")]
	public class LineMove : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[RequiredField]
		public FsmFloat holdTime;
		public FsmBool isNav = new FsmBool(false);
		public FsmBool isPointIsValid = new FsmBool(false);
		[RequiredField]
		public FsmFloat speed;
		public LineMoveType type;
		[ObjectType(typeof(FaceDirection))]
		public FsmEnum direction;

		[Tooltip("播放完成后的事件")]
		public FsmEvent finishEvent;
		[Tooltip("播放完成后的事件")]
		public FsmEvent NavEvent;
		public FsmFloat Scale = 1;
		GameObject go;
		float timer;
		Vector2 curTargetPos;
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

			// battleObject is cached on the first entry, so speed is read from the move-speed
			// property only then; later entries keep the speed.Value written here.
			if(isRoleSpeed && battleObject == null) {
				battleObject = go.GetComponent<BattleObject>();
				speed.Value = battleObject.GetProp(PropType.MOVE_SPEED) * 0.001f;
				
			}
			
			// Example: speed 2 and holdTime 1.5 give an offset of 3, so a LEFT-facing owner at x =
			// 5 targets x = 2.
			var holdTimeOffet = speed.Value * holdTime.Value;
			if(((FaceDirection)direction.Value) == FaceDirection.LEFT) {
				
				holdTimeOffet = -holdTimeOffet;
			}
			switch(type) {
				case LineMoveType.X:
				{
					curTargetPos = new Vector2(go.transform.position.x + holdTimeOffet,go.transform.position.y);
					break;
				}
				// Every type other than X moves along Y.
				default:
				{
					curTargetPos = new Vector2(go.transform.position.x,go.transform.position.y + holdTimeOffet);
					break;
				}
			}
			

			timer = 0;
		}
		
		public override void OnUpdate()
		{
			// With holdTime at zero or below the timer never runs, so the action keeps moving
			// until the state is left.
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

            direction.x = curTargetPos.x - currentPosition.x;
            direction.y = curTargetPos.y - currentPosition.y;
            direction = direction.normalized * speed.Value * Scale.Value * Time.deltaTime;
            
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
		        // NavEvent is sent on every frame whose step is invalid, including frames when no
		        // nav map is current.
		        if (!pointValid)
		        {
		            Fsm.Event(NavEvent);
		        }
	        }else {
	        	go.transform.position = targetPos;
	        }
		}

		public override void OnExit()
		{
			base.OnExit();
		}
	}
}
