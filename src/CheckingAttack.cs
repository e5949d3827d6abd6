/*
 * Attack cooldown gate: with a target present it fires attackEvent and stamps lastAttackTime with
 * Time.time once attackInterval seconds have passed since the stored time, otherwise cancelEvent;
 * with no target it finishes and cancels.
 */
using UnityEngine;
using HutongGames.PlayMaker;


	[ActionCategory("MyAction")]
	public class CheckingAttack : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject target;
		public FsmFloat attackInterval;
		public FsmFloat lastAttackTime;
		public FsmEvent attackEvent;
		public FsmEvent cancelEvent;
		
		public override void OnEnter ()
		{
			base.OnEnter ();
			if(target.Value == null){
				Finish();
				Fsm.Event (cancelEvent);
				return;
			}
			if(Time.time -this.lastAttackTime.Value >= this.attackInterval.Value){
				this.lastAttackTime.Value = Time.time;
				Fsm.Event (attackEvent);
			}else{
				Fsm.Event (cancelEvent);
			}
		}
	}
