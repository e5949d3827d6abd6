/*
 * Turns the owner's Avatar skeleton toward setDirectionValue, once on entry and every frame while
 * isUpdate is true. With isReverse set, it instead keeps the avatar facing away from that
 * direction.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Sets avatar facing; FlipX true means RIGHT.
    /// </summary>
    [ActionCategory("MyAction/Spine")]
    public class SetAvatarDirection : ComponentAction<Avatar>
    {
        [RequiredField]
        [CheckForComponent(typeof(Avatar))]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmOwnerDefault gameObject;
        [ObjectType(typeof(FaceDirection))]
        public FsmEnum setDirectionValue;
        [Tooltip("The name of the animation to play.")]
        public FsmBool isUpdate = false;
        [Tooltip("保持对立方向")]
        public FsmBool isReverse = false;
        public override void OnEnter()
        {
            base.OnEnter();

            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (!UpdateCache(go))
            {
                Finish();
                return;
            }
            // The action finishes only on a failed cache and otherwise stays active.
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
            // In reverse mode the skeleton flips only when the current facing equals the given
            // one. Given RIGHT while facing RIGHT, it turns LEFT; while facing LEFT, nothing
            // changes.
            if (isReverse.Value)
            {
                var cur = avatar.skel.Skeleton.FlipX ? FaceDirection.RIGHT : FaceDirection.LEFT;
                if (cur == (FaceDirection)setDirectionValue.Value)
                {
                    avatar.skel.Skeleton.FlipX = !avatar.skel.Skeleton.FlipX;
                }
            }
            else
            {
                // Only LEFT clears FlipX. Any other enum value sets it.
                avatar.skel.Skeleton.FlipX = (FaceDirection)setDirectionValue.Value == FaceDirection.LEFT ? false : true;
            }
        }
    }
}
