/*
 * Decides how a unit reacts to a hit by comparing the hit's force with the owner's WEIGHT
 * property, then stores the resulting BeatenStatus and fires one reaction event. The hit comes
 * from the FSM object "damageArgs". Launches and knock-downs also write its direction to the FSM
 * enum "beatenDirection", and push-backs and plain hits write a point 2 units that way into
 * "moveTarget". The current status gates escalation: a knocked-down unit can only be launched, and
 * a unit in None or BeatenMove only loses health.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;


	[ActionCategory("MyAction")]
	public class CheckBeaten : FsmStateAction
	{
		[Tooltip("额外的重量")]
		public FsmInt additionalWeight;
		[ObjectType(typeof(BeatenStatus))]
		public FsmEnum curBeatenStatus;
		[Tooltip("击飞")]
		public FsmEvent beatenFlyEvent;
		[Tooltip("击到")]
		public FsmEvent knockDownEvent;
		[Tooltip("击退")]
		public FsmEvent beatenMoveEvent;
		[Tooltip("普通受击")]
		public FsmEvent ordinaryBeatenEvent;
		[Tooltip("强力受击")]
		public FsmEvent strongBeatenEvent;
		[Tooltip("只扣血不受击")]
		public FsmEvent NoBeatenEvent;

		/// <summary>
		/// Looked up on first entry and reused afterwards.
		/// </summary>
		private BattleObject battleObject;
		public override void OnEnter ()
		{
			if (battleObject == null) {
				battleObject = Owner.GetComponent<BattleObject>();
			}
			var weight = battleObject.GetProp (PropType.WEIGHT);

			var damageArgs = (DamageArgs)Fsm.GetFsmObject ("damageArgs").Value;
			// excessForce leaves out additionalWeight, which only enters the entry check further
			// down.
			var excessForce = damageArgs.force - weight;
			if ((BeatenStatus)curBeatenStatus.Value == BeatenStatus.KnockDown) {
				// Example: force 120 against weight 60 gives 60, which relaunches a knocked-down
				// unit; 50 or less keeps it down.
				if (excessForce > 50) {
					curBeatenStatus.Value = BeatenStatus.BeatenFly;
					Fsm.GetFsmEnum ("beatenDirection").Value = damageArgs.forcedDirection;
					Fsm.Event (beatenFlyEvent);
				} else {
					Fsm.Event (NoBeatenEvent);
				}
			} else if ((BeatenStatus)curBeatenStatus.Value == BeatenStatus.None || (BeatenStatus)curBeatenStatus.Value == BeatenStatus.BeatenMove) {
				// The status is left unchanged here.
				Fsm.Event (NoBeatenEvent);
			} else {
				// Example: force 40, weight 20 and additionalWeight 30 give -10, so no reaction;
				// with additionalWeight 10 it passes and excessForce 20 picks the push-back.
				if (damageArgs.force - (additionalWeight.Value + weight) < 0) {
					curBeatenStatus.Value = BeatenStatus.NoBeaten;
					//击打力小于怪物自带抗
					Fsm.Event (NoBeatenEvent);	
				} else {
					// Bands are strict above each bound: over 50 launches, over 30 knocks down,
					// over 10 pushes back, 0 or more plays a hit; exactly 50 knocks down.
					if (excessForce > 50) {
						curBeatenStatus.Value = BeatenStatus.BeatenFly;
						Fsm.GetFsmEnum ("beatenDirection").Value = damageArgs.forcedDirection;
						Fsm.Event (beatenFlyEvent);	
					} else if (excessForce > 30) {
						curBeatenStatus.Value = BeatenStatus.KnockDown;
						Fsm.GetFsmEnum ("beatenDirection").Value = damageArgs.forcedDirection;
						Fsm.Event (knockDownEvent);	
					} else if (excessForce > 10) {
						curBeatenStatus.Value = BeatenStatus.BeatenMove;
						// Keeps current x and y, shifts x by -2 for LEFT and +2 otherwise, and
						// sets z to 0.
						var pos = new Vector3 (Owner.transform.position.x, Owner.transform.position.y, 0);
						if (damageArgs.forcedDirection == FaceDirection.LEFT) {
							pos.x += -2;
						} else {
							pos.x += 2;
						}
						Fsm.GetFsmVector3 ("moveTarget").Value = pos;
						Fsm.Event (beatenMoveEvent);	
					} else if (excessForce >= 0) {
						curBeatenStatus.Value = BeatenStatus.Beaten;
						var pos = new Vector3 (Owner.transform.position.x, Owner.transform.position.y, 0);
						if (damageArgs.forcedDirection == FaceDirection.LEFT) {
							pos.x += -2;
						} else {
							pos.x += 2;
						}
						Fsm.GetFsmVector3 ("moveTarget").Value = pos;
						// The ordinary or strong animation is picked by the hit's beatenAnimation,
						// not by force.
						if (damageArgs.beatenAnimation == BeatenAnimation.Ordinary) {
							Fsm.Event (ordinaryBeatenEvent);	
						} else {
							Fsm.Event (strongBeatenEvent);	
						}
					} else {
						// Reachable only when a negative additionalWeight lets a hit past the
						// entry check while excessForce is still negative.
						curBeatenStatus.Value = BeatenStatus.NoBeaten;
						Fsm.Event (NoBeatenEvent);
					}
				}
			}
		}
	
	}	
