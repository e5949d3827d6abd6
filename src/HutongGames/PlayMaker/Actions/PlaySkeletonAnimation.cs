/*
 * Sets an animation on track 0 of the owner's SkeletonAnimation and applies a time scale. It can
 * jump straight to the animation's end. If finishEvent is set, that event is sent on the state's
 * next Complete callback.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Spine")]
    public class PlaySkeletonAnimation : ComponentAction<SkeletonAnimation>
    {
        [RequiredField]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmOwnerDefault gameObject;
        public FsmString animName;
        [Tooltip("播放完成后的事件")]
        public FsmEvent finishEvent;
        [Tooltip("是否循环")]
        public FsmBool loop;
        /// <summary>
        /// This is a plain bool rather than an FsmBool, so it is fixed in the inspector and cannot
        /// be bound to an FSM variable.
        /// </summary>
        [Tooltip("直接跳转到尾")]
        public bool isGoToEnd;
        [Tooltip("播放速度缩放")]
        public FsmFloat timeScale = 1;
        public override void OnEnter()
        {
            base.OnEnter();
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!UpdateCache(go))
            {
                Finish();
                return;
            }
            // SetAnimation replaces whatever track 0 was playing. The returned entry is kept only
            // for the jump to the end.
            TrackEntry trackEntry = skeletonAnimation.state.SetAnimation(0, animName.Value, loop.Value);
            skeletonAnimation.state.TimeScale = timeScale.Value;
            if (isGoToEnd)
            {
                // Moves the new entry's playback time to its end time, so it does not start from
                // the first frame.
                trackEntry.Time = trackEntry.EndTime;
            }
            if (finishEvent != null)
            {
                skeletonAnimation.state.Complete += OnplayComplete;
            }
        }
        /// <summary>
        /// trackIndex is ignored, so a Complete on any track sends the event.
        /// </summary>
        void OnplayComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // The handler is removed before sending, so a looping animation sends finishEvent only
            // once.
            skeletonAnimation.state.Complete -= OnplayComplete;
            Fsm.Event(finishEvent);
        }
        public override void OnExit()
        {
            base.OnExit();
            if (finishEvent != null && skeletonAnimation != null)
            {
                skeletonAnimation.state.Complete -= OnplayComplete;
            }
        }
    }
}
