/*
 * Caches the owner's Avatar component on entry and copies the skeleton's flip into the FSM enum.
 * It then keeps copying it every frame while isUpdate is true.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Reads the avatar's flip into setDirectionValue; flipped means RIGHT.
    /// </summary>
    [ActionCategory("MyAction/Spine")]
    public class GetSkeletonAnimationDirection : ComponentAction<Avatar>
    {
        [RequiredField]
        [CheckForComponent(typeof(Avatar))]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmOwnerDefault gameObject;
        [ObjectType(typeof(FaceDirection))]
        public FsmEnum setDirectionValue;
        [Tooltip("The name of the animation to play.")]
        public FsmBool isUpdate = false;

        public override void OnEnter()
        {
            base.OnEnter();

            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            // This is the only path that finishes the action. A successful entry leaves it active
            // even when isUpdate is false.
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
            // The value is read from avatar.skel.Skeleton each call, so it reflects flips made by
            // other actions since the last read.
            setDirectionValue.Value = avatar.skel.Skeleton.FlipX ? FaceDirection.RIGHT : FaceDirection.LEFT;
        }
    }
}
