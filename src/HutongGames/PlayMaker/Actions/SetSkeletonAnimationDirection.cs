/*
 * Sets the flip of the owner's SkeletonAnimation from setDirectionValue on entry. While isUpdate
 * is true it does so every frame, so the facing follows changes to that FSM variable.
 */
using Spine.Unity;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Sets a SkeletonAnimation's facing; LEFT means FlipX false.
    /// </summary>
    [ActionCategory("MyAction/Spine")]
    public class SetSkeletonAnimationDirection : ComponentAction<SkeletonAnimation>
    {
        [RequiredField]
        [CheckForComponent(typeof(SkeletonAnimation))]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmOwnerDefault gameObject;
        /// <summary>
        /// Holds a FaceDirection, which UpdateDirection casts back to compare against LEFT.
        /// </summary>
        [ObjectType(typeof(FaceDirection))]
        public FsmEnum setDirectionValue;
        [Tooltip("The name of the animation to play.")]
        public FsmBool isUpdate = false;

        public override void OnEnter()
        {
            base.OnEnter();

            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            // The action finishes only when no SkeletonAnimation is cached. After a successful
            // entry it stays active even with isUpdate false.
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
            // Any value other than LEFT sets the flip.
            skeletonAnimation.skeleton.FlipX = (FaceDirection)setDirectionValue.Value == FaceDirection.LEFT ? false : true;
        }
    }
}
