/*
 * A barrel that shakes on each hit below MaxHitNum. On any other hit it hides its sprite, plays
 * the Spine clip "animation", and calls TrapBase.Destroy when the clip completes.
 */
using Spine.Unity;
using DG.Tweening;
using UnityEngine;
using Spine;

    public class TrapBarrels : TrapActivity
    {
        [SerializeField]
        SkeletonAnimation skeletonAnimation;
        [SerializeField]
        SpriteRenderer sprite;

        protected override void AddHitNum()
        {
            base.AddHitNum();

            if( curHitNum < MaxHitNum )
            {
                transform.DOPunchPosition( new Vector3( 0.08f, 0.08f, 0 ), 0.3f, 300, 500 );
            }
            else
            {
                skeletonAnimation.AnimationName = "animation";
                sprite.gameObject.SetActive( false );
                skeletonAnimation.state.Complete += OnplayComplete;
            }
        }

        void OnplayComplete( Spine.AnimationState state, int trackIndex, int loopCount )
        {
            // The handler unsubscribes before destroying, so it runs only once.
            skeletonAnimation.state.Complete -= OnplayComplete;
            Destroy();
        }
    }
