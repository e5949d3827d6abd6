/*
 * Turns the owner's Avatar to face a target object or point, setting FlipX when the target lies to
 * its right. It runs once on entry and every frame while isUpdate is true, and finishes only when
 * no Avatar is cached.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Spine")]
    public class TargetSkeletonAnimationDirection : ComponentAction<Avatar>
    {
        [RequiredField]
        [CheckForComponent(typeof(Avatar))]
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmOwnerDefault gameObject;
        [Tooltip("Game Object to play the SkeletonAnimation on.")]
        public FsmGameObject target;

        public FsmVector3 pos;

        [Tooltip("The name of the animation to play.")]
        public FsmBool isUpdate = false;

        public override void OnEnter()
        {
            base.OnEnter();

            var go = Fsm.GetOwnerDefaultTarget(gameObject);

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
            // Starts at the world origin, so with neither target nor pos the avatar faces x = 0.
            var tarPos = Vector2.zero;
            if (!pos.IsNone)
            {
                tarPos = pos.Value;
            }

            // A target object overrides pos, so pos is used only while target is null.
            if (target.Value != null)
            {
                tarPos = target.Value.transform.position;
            }
            Vector2 self = avatar.transform.position;
            // With self.x 3, a target at x 5 sets FlipX true (RIGHT); a target at x 3 or 1 sets it
            // false.
            avatar.skel.skeleton.FlipX = self.x >= tarPos.x ? false : true;
        }
    }
}
