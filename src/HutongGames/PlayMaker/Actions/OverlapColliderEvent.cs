/*
 * Applies an attack from skill data to each FSM with the configured name found in the parents of
 * colliders that overlap the target object's 2D collider. The check runs once on entry, or on a
 * main-thread timer until OnExit disposes it. Each check picks an attack entry and filters hits by
 * tag, layer, FSM name and depth. It then works out damage, writes a DamageArgs into the target
 * FSM's damageArgs variable and sends that FSM the configured event.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("MyAction")]
	public class OverlapColliderEvent : ComponentAction<Collider2D> {
		[RequiredField]
		[CheckForComponent(typeof(Collider2D))]
		public FsmOwnerDefault gameObject;

		[UIHint(UIHint.Tag)]
		public FsmString[] collideTags;
		[UIHint(UIHint.Layer)]
		public FsmInt[] collideLayers;
		[ObjectType(typeof(FaceDirection))]
		public FsmEnum faceDirection;

		public FsmFloat checkingTime;
		IDisposable disposable;
		public FsmString findFsmName;
		public FsmBool ForcedOpenCollider2D = true;
        public int skillIndex = -1;

        [Tooltip("技能数据")]
		[RequiredField]
		public AttackSkill skill;
		public bool isUseOverlap;

        [Tooltip("目标事件")]
        public FsmString SendEvent = "beaten";

		int index;

		GameObject go;

		[ObjectType(typeof(BattleObject))]
		public FsmObject battleObj;

		public override void OnEnter(){
			base.OnEnter ();
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (!UpdateCache (go) || skill == null) {
				Debug.LogError ("OverlapColliderEvent Init Error");
				Finish ();
				return;
			}
			index = -1;
			// The timer's first tick has zero delay, so the first check runs at once and then
			// every checkingTime seconds. For example, 0.5 gives checks at 0, 0.5, 1.0 and so on
			// until OnExit.
			if (!checkingTime.IsNone && checkingTime.Value > 0) {
				disposable = Observable.Timer (TimeSpan.FromSeconds (0), TimeSpan.FromSeconds (checkingTime.Value), Scheduler.MainThread)
					.Subscribe (ll => {
					OverlapCollider ();
				});
			} else {
				OverlapCollider ();
			}
		}

		void OverlapCollider(){
			bool isOpenCollider = false;
			// When forced, a disabled collider is switched on for the query and switched back off
			// after the loop, so its enabled state is unchanged once the check ends.
			if (ForcedOpenCollider2D.Value && !collider2D.enabled){
				isOpenCollider = true;
				collider2D.enabled = true;
			}
			OverlapCollider overlapCollider = collider2D.OverlapColliderDefault ();
			
			// index starts at -1 on entry, so with three attacks successive checks use entries 0,
			// 1, 2, 0.
			index++;
			if (index >= skill.attacks.Length) {
				index = 0;
			}
            int attackIndex = 0;
            if (skillIndex != -1)
            {
                attackIndex = skillIndex;
            }
            else
            {
                attackIndex = index;
            }
			AttackArgs attackArgs = skill.attacks [attackIndex];

			BattleObject attacker = go.GetComponentInParent<BattleObject>();
			for (int i = 0; i < overlapCollider.num; i++) {
				PlayMakerFSM[] fsms = overlapCollider.result [i].gameObject.GetComponentsInParent<PlayMakerFSM> ();
				PlayMakerFSM findFSM = Array.Find(fsms, (PlayMakerFSM makerFsm) => {
					return makerFsm.FsmName == findFsmName.Value;
				});
				if (findFSM == null || !Checking (overlapCollider.result [i])) {
					continue;
				}

				if (isUseOverlap) {
					if (!go.transform.CheckDepth(findFSM.transform,attackArgs.depthUp,attackArgs.depthDown)) {
						continue;
					}
				} else {
					if (!base.Owner.transform.CheckDepth(findFSM.transform,attackArgs.depthUp,attackArgs.depthDown)) {
						continue;
					}
				}

				BattleObject target = findFSM.gameObject.GetComponentInParent<BattleObject>();
				// A set battleObj replaces the attacker found in the parents, for this hit and for
				// the later hits of the same check.
				if (!battleObj.IsNone&&battleObj.Value!=null) {
					attacker = (BattleObject)battleObj.Value;
				}
                int damage = attackArgs.damage;
                // A positive fixed damage is used as is. Otherwise damage is computed only when
                // both attacker and target exist; if either is missing, the non-positive value is
                // passed on.
                if (attackArgs.damage <= 0 && attacker != null && target != null)
                {
                    damage = BattleObject.GetDamage(attackArgs.buffIndex, skill.id, attackArgs.damageCoef, attacker, target, skill);
                }

				// The hit point is the bounds point closest to the object, raised to the bounds'
				// top. Bounds from (0,0) to (2,1) and an object at (3,0.5) give (2,1).
				Func<Bounds, GameObject,Vector3> hit = (Bounds bounds, GameObject go) => {
					Vector3 pos = bounds.ClosestPoint(go.transform.position);
					pos.y = Mathf.Max(bounds.min.y,bounds.max.y);
					return pos;
				};

				DamageArgs args = new DamageArgs(
					damage, 
					attackArgs.force,
					findFSM.transform.position,
					hit(collider2D.bounds,go),
					(FaceDirection)faceDirection.Value, 
					BeatenAnimation.Ordinary, 
					BeatenTpye.Skill);

				// The arguments are written before the event is sent, so the target's new state
				// can read them when it reacts.
				findFSM.Fsm.GetFsmObject ("damageArgs").Value = args;
                findFSM.SendEvent(SendEvent.Value);
			}
			if (isOpenCollider) {
				collider2D.enabled = false;
			}
		}
		public override void OnExit () {
			base.OnExit ();
			if (disposable != null) {
				disposable.Dispose ();
			}
		}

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

		bool Checking(Collider2D oCollider){
			if (!IsTag (oCollider.tag) || !IsLayer(oCollider.gameObject.layer))
				return false;
			return true;
		}
	}
}
