/*
 * Walks the owner through a queue of waypoints, one at a time. OnEnter fills the queue from
 * posList, or from singlePos when posList is none or empty, and UpdateNextPos pops the front as
 * the current target. OnUpdate steps toward it at speed × Scale with per-axis speedScale and
 * clamps the step so it stops on the waypoint. It can flip the Spine skeleton to face the
 * waypoint, applies the same nav check as the other move actions, and moves on within 0.1 units.
 * MoveFinish ends the action when the queue runs dry or holdTime elapses.
 */
using System;
using System.Collections.Generic;
namespace HutongGames.PlayMaker.Actions
{
	using UnityEngine;
	using Spine.Unity;

	[ActionCategory("MyAction/Move")]
	public class PosMove : FsmStateAction
	{

		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmFloat holdTime;
		public FsmFloat speed;
		[ArrayEditor(VariableType.Vector3, "", 0, 0, 65536)]
        public FsmArray posList;
		public FsmVector3 singlePos;
		
		List<Vector2> paths;
		Vector2 curTargetPos;

		public FsmBool isNav;
		public FsmBool isPointIsValid;

		public FsmEvent NavEvent;
		public FsmEvent finishEvent;
		
		float timer;
		
		GameObject go;
		Avatar curAvatar;
		public FsmBool AutoAvatarDirection = false;
		public FsmFloat Scale = 1;
		public FsmVector2 speedScale = Vector2.one;
		public bool isRoleSpeed = false;
		private BattleObject battleObject;
		public override void OnEnter()
		{
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			if (go == null)
			{
				Finish();
				return;
			}
			if(isRoleSpeed && battleObject == null) {
				battleObject = go.GetComponent<BattleObject>();
			}

			timer = 0;
			paths = new List<Vector2>();

			// If neither posList nor singlePos holds a value the queue stays empty and
			// UpdateNextPos finishes the action on entry.
			if(!posList.IsNone && posList.Length > 0) {
				for(int i = 0;i < posList.Length;i++) {
					// The path writers here store Vector2 values; a list filled in as declared
					// holds Vector3 values, of which x and y are taken.
					object pos = posList.Values[i];
					paths.Add(pos is Vector3 ? (Vector2)(Vector3)pos : (Vector2)pos);
				}
			} else if(!singlePos.IsNone) {
				paths.Add(singlePos.Value);
			}

			if(AutoAvatarDirection.Value) {
				curAvatar = go.GetComponent<Avatar>();
			}

			UpdateNextPos();
		}
		
		/// <summary>
		/// Returns false after calling MoveFinish when no waypoint is left, so callers must stop
		/// stepping.
		/// </summary>
		bool UpdateNextPos() {
			if(paths == null || paths.Count <= 0) {
				MoveFinish();
				return false;
			}
			
			curTargetPos = paths[0];
			paths.RemoveAt(0);
			return true;
		}
        void MoveFinish()
        {

            // The consumed path is cleared from posList before finishEvent is sent.
            posList.Values = null;
			Finish();
			Fsm.Event(finishEvent);
		}
		public override void OnUpdate()
		{
			if (holdTime.Value > 0.0f)
			{
				timer += Time.deltaTime;

				if (timer >= holdTime.Value)
				{
					MoveFinish();
					return;
				}
			}
			
            Vector3 currentPosition = go.transform.position;

            // Unlike the other move actions, speed is re-read every frame here, so a change to the
            // move-speed property takes effect mid-path.
            if(isRoleSpeed && battleObject != null) {
				speed.Value = battleObject.GetProp(PropType.MOVE_SPEED) * 0.001f;
                
            }
            Vector3 direction = Vector3.zero;
            direction.x = curTargetPos.x - currentPosition.x;
            direction.y = curTargetPos.y - currentPosition.y;
            direction = direction.normalized * speed.Value * Scale.Value * Time.deltaTime;
            direction.x = direction.x * speedScale.Value.x;
            direction.y = direction.y * speedScale.Value.y;
            
            Vector3 targetPos = currentPosition + direction;

            if(AutoAvatarDirection.Value && curAvatar != null) {
            	// FlipX is set when the waypoint lies to the right of the owner and cleared
            	// otherwise.
            	curAvatar.skel.skeleton.FlipX = (currentPosition.x - curTargetPos.x) >= 0 ? false : true;
            }
            // Each axis is clamped so one step cannot pass the waypoint, which keeps the 0.1
            // arrival check reachable at high speed, on the navigation area or off it.
            if(direction.y < 0 && targetPos.y < curTargetPos.y) {
            	targetPos.y = curTargetPos.y;
            }
            
            if(direction.y > 0 && targetPos.y > curTargetPos.y) {
            	targetPos.y = curTargetPos.y;
            }

            if(direction.x < 0 && targetPos.x < curTargetPos.x) {
            	targetPos.x = curTargetPos.x;
            }
            
            if(direction.x > 0 && targetPos.x > curTargetPos.x) {
            	targetPos.x = curTargetPos.x;
            }
            if(isNav.Value) {
	            //检测导航点，如果导航点过于靠近导航区域边缘，忽略掉
	            PolyNav2D nav = PolyNav2D.current;
		        bool pointValid = false;
		        if (nav != null) {
		            pointValid = nav.PointIsValid(targetPos);
		        }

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

	        // The distance uses x and y only, since the Vector2 conversion drops z.
	        var distance = Vector2.Distance(go.transform.position,curTargetPos);
	        
	        if(distance <= 0.1f) {
		        // A newly popped waypoint is first stepped toward on the next frame.
		        if(!UpdateNextPos()) {
		        	
		        	return;
		        }
	        }
		}
	}
}
