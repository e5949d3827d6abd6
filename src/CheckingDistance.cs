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
				var v3 = Owner.transform.position-target.Value.transform.position;
				v3.x = Math.Abs(v3.x);
				v3.y = Math.Abs(v3.y);
				
				// Box test: x is inclusive, y is strict, so a target exactly at the y limit counts
				// as out of range.
				if (this.distance.Value.x >= v3.x && this.distance.Value.y > v3.y) 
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
		/// <summary>
		/// With isUpdate on, the check repeats every frame and can send finish or cancel on any
		/// frame.
		/// </summary>
		public override void OnUpdate ()
		{
			if(this.isUpdate.Value){
				Checking();
			}
			
		}
	}
