/*
 * Compares the owner's x position with a target's and writes RIGHT into directionValue when the
 * owner stands at or to the right of it, LEFT otherwise. OnEnter finishes at once if either object
 * is missing. Otherwise it computes the direction once and finishes unless isUpdate is set. With
 * isUpdate set, OnUpdate repeats the comparison every frame.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/Spine")]
    public class GetDirection : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;
        [RequiredField]
        public FsmGameObject target;
        public FsmVector3 pos;
        [ObjectType(typeof(FaceDirection))]
        public FsmEnum directionValue;
        [Tooltip("The name of the animation to play.")]
        public FsmBool isUpdate = false;
        public override void OnEnter()
        {
            base.OnEnter();
            if (gameObject.GameObject == null || target.Value == null)
            {
                Finish();
                return;
            }
            UpdateDirection();
            if (!isUpdate.Value)
            {
                Finish();
            }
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
            // Starts from the world origin, so with neither target nor pos the result compares
            // against x = 0.
            var tarPos = Vector2.zero;
            if (!pos.IsNone)
            {
                tarPos = pos.Value;
            }
            // The target object overrides pos. Since OnEnter requires a target, pos only counts if
            // the target becomes null during per-frame updates.
            if (target.Value != null)
            {
                tarPos = target.Value.transform.position;
            }
            // Converting to Vector2 drops z, so only x matters below.
            Vector2 self = Fsm.GetOwnerDefaultTarget(gameObject).transform.position;
            // Ties go to RIGHT: self.x 3 against target x 3 gives RIGHT, against 5 gives LEFT.
            if (self.x >= tarPos.x)
            {
                directionValue.Value = FaceDirection.RIGHT;
            }
            else
            {
                directionValue.Value = FaceDirection.LEFT;
            }
        }
    }
}
