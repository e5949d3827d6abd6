/*
 * Turns the owner's Avatar skeleton to follow the CrossPlatformInputManager "Horizontal" axis. It
 * does this once on entry and again every frame while isUpdate is true.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Spine")]
    public class InputSkeletonAnimationDirection : ComponentAction<Avatar>
    {
        [RequiredField]
        [CheckForComponent(typeof(Avatar))]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmOwnerDefault gameObject;
        [Tooltip("The name of the animation to play.")]
        public FsmBool isUpdate = false;
        public override void OnEnter()
        {
            base.OnEnter();

            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            // The action finishes only when no Avatar is cached. After a successful entry it stays
            // active.
            if (!UpdateCache(go))
            {
                Finish();
                return;
            }
            UpdateDirection();
        }
        public override void OnUpdate()
        {
            if (isUpdate.Value)
            {
                UpdateDirection();
            }
        }
        void UpdateDirection()
        {
            float hor = CrossPlatformInputManager.GetAxis("Horizontal");
            // A zero axis keeps the current flip, so releasing input keeps the last facing. For
            // example, -0.4 clears FlipX (LEFT) and a following 0 leaves it cleared.
            if (hor != 0)
            {
                // Positive input sets FlipX true: the avatar faces right.
                avatar.skel.skeleton.FlipX = hor >= 0 ? true : false;
            }
        }
    }
}
