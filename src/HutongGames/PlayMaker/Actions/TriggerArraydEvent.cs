/*
 * Listens to one 2D trigger stream on the chosen collider object, and passes each collider that
 * clears the tag and layer filters to TryDoAttack. TryDoAttack looks for an FSM with a given name
 * on that collider or its parents and hits it at most once per state visit. If the target lies in
 * the attack's depth range, it writes an extra GameObject and a DamageArgs into the target's
 * variables and then sends it the hit event. OnEnter creates the subscription and the list of FSMs
 * hit. OnExit disposes the subscription and sends the exit event to every FSM in that list.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UniRx;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction")]
    public class TriggerArraydEvent : FsmStateAction
    {
        /// <summary>
        /// The object needs a Collider2D; OnEnter attaches the UniRx trigger component to it.
        /// </summary>
        [RequiredField]
        [CheckForComponent(typeof(Collider2D))]
        public FsmOwnerDefault gameObject;

        /// <summary>
        /// Picks the enter, stay or exit stream; any other value leaves no subscription, so
        /// TryDoAttack never runs.
        /// </summary>
        public Trigger2DType trigger;

        [UIHint(UIHint.Tag)]
        public FsmString[] collideTags;

        [UIHint(UIHint.Layer)]
        public FsmInt[] collideLayers;

        [ObjectType(typeof(FaceDirection))]
        public FsmEnum faceDirection;

        /// <summary>
        /// Compared exactly against FsmName of each PlayMakerFSM found on the collider's object and
        /// its parents.
        /// </summary>
        public FsmString findFsmName;

        /// <summary>
        /// Resolved on each hit and written into the target FSM's "extrarParameter" GameObject
        /// variable.
        /// </summary>
        public FsmOwnerDefault extrarParameter;
        
        [Tooltip("目标事件")]
        public FsmString SendEvent = "beaten";

        [Tooltip("碰到目标后自身事件")]
        public FsmEvent finishEvent;

        /// <summary>
        /// Sent on OnExit to every FSM that was hit during this state visit.
        /// </summary>
        [Tooltip("中断事件")]
        public FsmString ExitEvent;

        private IDisposable disposable;

        private GameObject go = null;
        
        [RequiredField]
        [Tooltip("技能数据")]
        public AttackSkill skill;
        /// <summary>
        /// Index into skill.attacks that supplies damage, force, buff index and depth limits.
        /// </summary>
        public int skillIndex = 0;
        /// <summary>
        /// FSMs already hit in this visit, so that stay events do not hit the same target again.
        /// </summary>
        List<PlayMakerFSM> playMakerFsms;

        public override void OnEnter()
        {
            base.OnEnter();
            go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
            // Without an owner object there is nothing to subscribe to, so the action ends at
            // once.
            if (go == null)
            {
                Finish();
                return;
            }
            if (go != null)
            {
                var triggers = go.GetOrAddComponent<UniRx.Triggers.ObservableTrigger2DTrigger>();
                if (this.trigger == Trigger2DType.OnTriggerEnter2D)
                {
                    this.disposable = triggers.OnTriggerEnter2DAsObservable().Subscribe<Collider2D>(this.TryDoAttack);
                }
                else if (this.trigger == Trigger2DType.OnTriggerStay2D)
                {
                    this.disposable = triggers.OnTriggerStay2DAsObservable().Subscribe<Collider2D>(this.TryDoAttack);
                }
                else if (this.trigger == Trigger2DType.OnTriggerExit2D)
                {
                    this.disposable = triggers.OnTriggerExit2DAsObservable().Subscribe<Collider2D>(this.TryDoAttack);
                }
            }
            // A fresh list on each entry lets a target be hit again on the next visit to this
            // state.
            playMakerFsms = new List<PlayMakerFSM>();
        }

        private bool IsTag(string tag)
        {
            // For example, an empty array passes "Enemy", while { "Player" } rejects it.
            if (this.collideTags.Length == 0)
            {
                return true;
            }
            for (int i = 0; i < this.collideTags.Length; i++)
            {
                if (this.collideTags[i].Value == tag)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsLayer(int layer)
        {
            if (this.collideLayers.Length == 0)
            {
                return true;
            }
            for (int i = 0; i < this.collideLayers.Length; i++)
            {
                if (this.collideLayers[i].Value == layer)
                {
                    return true;
                }
            }
            return false;
        }

        private void TryDoAttack(Collider2D collider2D)
        {
            if (!this.IsTag(collider2D.tag) || !this.IsLayer(collider2D.gameObject.layer))
            {
                return;
            }
            // GetComponentsInParent includes the collider's own object, so an FSM there is found
            // as well.
            PlayMakerFSM[] fsms = collider2D.gameObject.GetComponentsInParent<PlayMakerFSM>();
            PlayMakerFSM mainFsm = Array.Find(fsms, makerFsm => makerFsm.FsmName == this.findFsmName.Value);
            if (null != mainFsm)
            {
                //是否是重复触发
                int index = playMakerFsms.FindIndex(makerFsm => makerFsm == mainFsm);
                // Matches by reference, so two different FSMs with the same name on separate
                // objects are each hit once.
                if (index != -1)
                {
                    return;
                }
                // The FSM is recorded before the depth check, so a target outside the depth range
                // is not tried again in this visit.
                playMakerFsms.Add(mainFsm);
                var attack = skill.attacks[skillIndex];
                
                //是否满足深度条件
                bool inDepth = this.Owner.transform.CheckDepth(mainFsm.transform, attack.depthUp, attack.depthDown);
                if (inDepth)
                {
                    mainFsm.Fsm.GetFsmGameObject("extrarParameter").Value =
                        Fsm.GetOwnerDefaultTarget(this.extrarParameter);
                    // Takes the bounds point nearest the owner and lifts it to the top edge; for
                    // bounds x 0..3, y 0..2 and an owner at (5,1), this gives (3,2).
                    Func<Bounds, GameObject, Vector3> compute = delegate(Bounds bounds, GameObject go)
                    {
                        Vector3 hitPoint = bounds.ClosestPoint(go.transform.position);
                        hitPoint.y = Mathf.Max(bounds.min.y, bounds.max.y);
                        return hitPoint;
                    };
                    //计算伤害
                    BattleObject target = mainFsm.GetComponentInParent<BattleObject>();
                    BattleObject owner = go.GetComponentInParent<BattleObject>();

                    // A positive damage value is used as is; zero or less is recomputed only when
                    // both BattleObjects exist, otherwise the raw value is sent.
                    int damage = attack.damage;
                    //-1 代表需要在里边计算伤害
                    if (attack.damage <= 0 && owner != null && target != null)
                    {
                        //技能伤害修正
                        damage = BattleObject.GetDamage(attack.buffIndex, skill.id, attack.damageCoef, owner,
                            target, null);
                    }

                    DamageArgs damageArgs = new DamageArgs(damage,
                        attack.force,
                        mainFsm.transform.position,
                        compute(collider2D.bounds, this.go),
                        (FaceDirection)this.faceDirection.Value,
                        BeatenAnimation.Ordinary,
                        BeatenTpye.Skill);
                    // The variable is set before SendEvent, so the target's handler for the event
                    // can read it; the target must define an Object variable "damageArgs".
                    mainFsm.Fsm.GetFsmObject("damageArgs").Value = damageArgs;
                    mainFsm.SendEvent(this.SendEvent.Value);
                }
               
            }


            // Also fires when no matching FSM exists or the depth check fails; it does not fire on
            // filter failure or a repeat hit.
            if (this.finishEvent != null)
            {
                base.Fsm.Event(this.finishEvent);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (disposable != null)
            {
                // Disposing ends the subscription, so no more trigger callbacks reach this action
                // after exit.
                disposable.Dispose();
                this.disposable = null;
            }

            if (playMakerFsms != null)
            {
                for (int i = 0; i < playMakerFsms.Count; i++)
                {
                    // Uses Fsm.Event with the event name, as a string.
                    playMakerFsms[i].Fsm.Event(ExitEvent.Value);
                }
            }
            playMakerFsms = null;
        }
    }
}
