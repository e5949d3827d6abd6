/*
 * Fires IsTrueEvent on entry and every frame while any named cross-platform axis is non-zero,
 * otherwise IsFalseFsmEvent. The scan stops at the first non-zero axis, and an empty keyNames
 * array always gives false.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using HutongGames.PlayMaker;

	[ActionCategory("MyAction/Input")]
	public class GetAxisInput :FsmStateAction
	{
		[RequiredField]
		public FsmString[] keyNames;
		/// <summary>
		/// Axis判断是否为真
		/// </summary>
		public FsmEvent IsTrueEvent;
		/// <summary>
		/// Axis判断是否为假
		/// </summary>
		public FsmEvent IsFalseFsmEvent;
		public override void OnEnter ()
		{
			base.OnEnter ();
			Checking();
		}
		
		public override void OnUpdate ()
		{
			base.OnUpdate ();
			Checking ();
		}
		void Checking(){
			var isTrue = false;
			foreach (var key in keyNames) {
				var axis = CrossPlatformInputManager.GetAxis (key.Value);
				if (axis != 0) {
					isTrue = true;
					break;
				}
			}
			if(isTrue)
				Fsm.Event (this.IsTrueEvent);	
			else
				Fsm.Event (this.IsFalseFsmEvent);	
		}
	}
