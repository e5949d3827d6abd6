/*
 * Writes to SaveFsmBool whether intervalTime seconds have passed since checkingTime; a zero or
 * negative interval always gives true. It only reads checkingTime and fires no events.
 */
using UnityEngine;
using HutongGames.PlayMaker;


	[ActionCategory("MyAction")]
	public class CheckingTime : FsmStateAction
	{
		public FsmFloat intervalTime;
		public FsmFloat checkingTime;
		/// <summary>
		/// 储存距离上次统计时间超过设定的时间间隔
		/// </summary>
		public FsmBool SaveFsmBool;
	
		public override void OnEnter ()
		{
			if(this.intervalTime.Value <=0 || Time.time - this.checkingTime.Value >= this.intervalTime.Value){
				this.SaveFsmBool.Value=true;
			}else{
				this.SaveFsmBool.Value=false;
			}
		}

	}
