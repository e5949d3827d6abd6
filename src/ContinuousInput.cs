/*
 * Polls a cross-platform input button every frame: the down flag is latched true on the press
 * frame and never cleared here, while the hold flag tracks whether the button is held right now.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using HutongGames.PlayMaker;

	[ActionCategory("MyAction/Input")]
	public class ContinuousInput :FsmStateAction
	{
		[RequiredField]
		public FsmString keyName;

		public FsmBool dwonSaveValue;

		public FsmBool holdSaveValue;

		public override void OnUpdate ()
		{
			base.OnUpdate ();
			Checking ();
		}
		void Checking(){
			if (CrossPlatformInputManager.GetButtonDown (this.keyName.Value)) {
				this.dwonSaveValue.Value = true;	
			}
			if (CrossPlatformInputManager.GetButton (this.keyName.Value)) {
				this.holdSaveValue.Value = true;	
			}else{
				holdSaveValue.Value = false;	
			}
		}
	}
