/*
 * Sends one FSM event when the owner gets a 2D trigger callback of the selected kind from a
 * collider that passes the optional tag and layer filters. OnPreprocess asks the FSM to forward
 * only that kind of callback, and each Do handler drops the other kinds. Checking then applies
 * both filters before the event is sent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("MyAction")]
	public class MyTrigger2dEvent : FsmStateAction
	{
		public Trigger2DType trigger;

		[UIHint(UIHint.Tag)]
		public FsmString[] collideTags;
		[UIHint(UIHint.Layer)]
		public FsmInt[] collideLayers;

		[Tooltip("Event to send if the trigger event is detected.")]
		public FsmEvent sendEvent;

		/// <summary>
		/// Setting only the matching Handle flag keeps the FSM from routing the other two trigger
		/// callbacks to this action.
		/// </summary>
		public override void OnPreprocess()
		{
			switch (trigger) {
			case Trigger2DType.OnTriggerEnter2D:
				Fsm.HandleTriggerEnter2D = true;
				break;
			case Trigger2DType.OnTriggerStay2D:
				Fsm.HandleTriggerStay2D = true;
				break;
			case Trigger2DType.OnTriggerExit2D:
				Fsm.HandleTriggerExit2D = true;
				break;
			}
		}

		/// <summary>
		/// An empty list accepts every tag; otherwise the tag must equal one of the listed values.
		/// </summary>
		bool IsTag(string tag){
			if (collideTags.Length == 0) {
				return true;
			}
			for (int i=0; i<collideTags.Length; i++) {
				if (collideTags [i].Value == tag) {
					return true;
				}
			}
			return false;
		}

		bool IsLayer(int layer){
			if (collideLayers.Length == 0) {
				return true;
			}
			for (int i=0; i<collideLayers.Length; i++) {
				if (collideLayers [i].Value == layer) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Both filters must pass. With collideTags {"Enemy"} and collideLayers empty, an
		/// Enemy-tagged collider on any layer passes and any other tag fails.
		/// </summary>
		bool Checking(Collider2D oCollider){
			if (!IsTag (oCollider.tag) || !IsLayer(oCollider.gameObject.layer))
				return false;
			return true;
		}

		public override void DoTriggerEnter2D(Collider2D other)
		{
			if (trigger != Trigger2DType.OnTriggerEnter2D) {
				return;
			}
			if (Checking (other)) {
				Fsm.Event (sendEvent);
			}
		}

		public override void DoTriggerStay2D(Collider2D other)
		{
			if (trigger != Trigger2DType.OnTriggerStay2D) {
				return;
			}
			if (Checking (other)) {
				Fsm.Event (sendEvent);
			}
		}

		public override void DoTriggerExit2D(Collider2D other)
		{
			if (trigger != Trigger2DType.OnTriggerExit2D) {
				return;
			}
			if (Checking (other)) {
				Fsm.Event (sendEvent);
			}
		}

		public override string ErrorCheck()
		{
			return ActionHelpers.CheckOwnerPhysics2dSetup(Owner);
		}
	}
}
