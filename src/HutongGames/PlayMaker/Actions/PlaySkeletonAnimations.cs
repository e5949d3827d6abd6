/*
 * Starts the same animation on track 0 of every SkeletonAnimation found among gameObjects,
 * optionally after a delay. It sends finishEvent when the last one found reports Complete. The
 * delay runs on a UniRx timer held in disposable. Play records lastSkeletonAnimation, which both
 * OnplayComplete and OnExit use to remove the handler, so only that object's completion drives the
 * event.
 */
using Spine;
using Spine.Unity;
using System;
using UniRx;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Spine")]
    public class PlaySkeletonAnimations : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmGameObject[] gameObjects;
        public FsmString animName;
        [Tooltip("播放完成后的事件")]
        public FsmEvent finishEvent;
        [Tooltip("是否循环")]
        public FsmBool loop;
        [Tooltip("播放速度缩放")]
        public FsmFloat timeScale = 1;
        public FsmFloat delayPlay;
        /// <summary>
        /// Set by Play to the last array element that has a SkeletonAnimation. It is not cleared
        /// between entries.
        /// </summary>
        SkeletonAnimation lastSkeletonAnimation;
        IDisposable disposable;
        public override void OnEnter()
        {
            base.OnEnter();
            // An unset, zero or negative delay plays at once. A value of 0.5 plays half a second
            // after entry.
            if (!delayPlay.IsNone && delayPlay.Value > 0)
            {
                disposable = Observable.Timer(TimeSpan.FromSeconds(delayPlay.Value)).Subscribe(l =>
                  {
                      Play();
                  });
            }
            else
            {
                Play();
            }
        }
        void Play()
        {
            for (int i = 0; i < gameObjects.Length; i++)
            {
                var skeletonAnimation = gameObjects[i].Value.GetComponent<SkeletonAnimation>();
                if (skeletonAnimation != null)
                {
                    lastSkeletonAnimation = skeletonAnimation;
                    lastSkeletonAnimation.state.SetAnimation(0, animName.Value, loop.Value);
                    lastSkeletonAnimation.state.TimeScale = timeScale.Value;
                }
            }
            // If no SkeletonAnimation was found, nothing subscribes and finishEvent is never sent.
            if (finishEvent != null && lastSkeletonAnimation != null)
            {
                lastSkeletonAnimation.state.Complete += OnplayComplete;
            }
        }
        void OnplayComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            lastSkeletonAnimation.state.Complete -= OnplayComplete;
            Fsm.Event(finishEvent);
        }
        public override void OnExit()
        {
            base.OnExit();
            // If the delayed Play has not run yet, this may hit an object from an earlier entry.
            // Removing an unregistered handler is a no-op in C#.
            if (finishEvent != null && lastSkeletonAnimation != null)
            {
                lastSkeletonAnimation.state.Complete -= OnplayComplete;
            }
            // Disposing cancels a delayed Play that has not fired when the state exits early.
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
