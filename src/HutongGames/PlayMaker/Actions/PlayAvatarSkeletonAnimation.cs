/*
 * Plays a named animation on the owner's Avatar through Avatar.Play and sets the Spine
 * AnimationState's TimeScale. If finishEvent is set, it sends that event on the state's next
 * Complete callback. The handler is added in OnEnter and removed either by its first call or in
 * OnExit, so one entry sends the event at most once.
 */
using Spine;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Spine")]
    public class PlayAvatarSkeletonAnimation : ComponentAction<Avatar>
    {
        [RequiredField]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmOwnerDefault gameObject;
        public FsmString animName;
        [Tooltip("播放完成后的事件")]
        public FsmEvent finishEvent;
        [Tooltip("是否循环")]
        public FsmBool loop;
        public FsmBool ignoreSame = false;
        public FsmInt layer = new FsmInt(0);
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
            // The restart is skipped only when the same animation is already set, loop is
            // requested and the time scale already matches. A looping walk re-entered at the same
            // speed keeps playing; a non-looping one is always replayed.
            if (!(avatar.skel.AnimationName == animName.Value && loop.Value && avatar.skel.state.TimeScale == timeScale.Value))
            {
                avatar.Play(layer.Value, animName.Value, loop.Value, ignoreSame.Value);
                avatar.skel.state.TimeScale = timeScale.Value;
            }
            if (finishEvent != null)
            {
                // Complete fires for any track of the state, not only layer.Value, so another
                // track completing also triggers the event.
                avatar.skel.state.Complete += OnplayComplete;
            }
        }
        void OnplayComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // The handler is removed before sending, so later loop completions do not send the
            // event again.
            avatar.skel.state.Complete -= OnplayComplete;
            Fsm.Event(finishEvent);
        }
        public override void OnExit()
        {
            base.OnExit();
            // The avatar check covers an exit after a failed cache in OnEnter.
            if (finishEvent != null && avatar != null)
            {
                avatar.skel.state.Complete -= OnplayComplete;
            }
        }
    }
}
