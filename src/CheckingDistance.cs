/*
 * Tests whether the target is in range of the owner and reports it through storeResult plus
 * finishEvent or cancelEvent. It runs once on entry and, while isUpdate is true, every frame. A
 * set, positive distanceXY selects a straight 3D distance check; otherwise the x and y gaps are
 * compared separately against the distance vector.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;


	[ActionCategory("MyAction")]
	public class CheckingDistance : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject target;
		public FsmVector2 distance;
		public FsmFloat distanceXY;
		public FsmEvent finishEvent;
		public FsmEvent cancelEvent;
		public FsmBool storeResult;
		public FsmBool isUpdate=false;
		public override void OnEnter ()
		{
			base.OnEnter ();
			if(target.Value == null){
				Finish();
				Fsm.Event (cancelEvent);
				return;
			}
			Checking();
		}
		void Checking()
		{
						//检查是否为3d坐标
			if(!distanceXY.IsNone && distanceXY.Value>0)
			{
				float distance= Vector3.Distance(Owner.transform.position,target.Value.transform.position);
				if (distance <=distanceXY.Value)
				{
					storeResult.Value=true;
					Fsm.Event (finishEvent);
				}
				else
				{
					storeResult.Value=false;
					Fsm.Event (cancelEvent);
				}
			}
			else{
				var offset = Owner.transform.position-target.Value.transform.position;
				offset.x = Math.Abs(offset.x);
				offset.y = Math.Abs(offset.y);
				
				// Inclusive on x, strict on y, z ignored: with distance (3, 1) an offset of (3,
				// 0.5) passes and (2, 1) fails.
				if (this.distance.Value.x >= offset.x && this.distance.Value.y > offset.y) 
				{
					storeResult.Value=true;
					Fsm.Event (finishEvent);
				} 
				else
				{
					storeResult.Value=false;
					Fsm.Event (cancelEvent);
				}
			}
		}
		public override void OnUpdate ()
		{
			// Each frame fires one of the two events again, so the state can transition from here.
			if(this.isUpdate.Value){
				Checking();
			}
			
		}
	}
