/*
 * A barrel that can be hit. Only the hit that makes curHitNum equal MaxHitNum starts the flashing,
 * the delayed explosion and the damage.
 */
using System;
using DG.Tweening;
using Spine.Unity;
using Spine;
using UniRx;
using UnityEngine;

    public class TrapBombBarrels : TrapActivity
    {
        public Vector3 offset;
        public SpriteRenderer sprite;
        public BoxCollider2D boxCollider2D;
        public float time;
        private SkeletonAnimation skeletonAnimation;

        void OnDestroy()
        {
            // Stops the sprite's endless colour tween so it does not keep running after the barrel
            // is gone.
            sprite.DOKill();
        }

        /// <summary>
        /// On its last hit the sprite flashes for time seconds. Then the barrel explodes at offset,
        /// hurts the target roles whose feet stand inside boxCollider2D by damage, and is destroyed
        /// when the explosion completes.
        /// </summary>
        protected override void AddHitNum()
        {
            base.AddHitNum();
            // With MaxHitNum 3, hits 1 and 2 return here, hit 3 starts the sequence, and hit 4
            // returns again.
            if( curHitNum != MaxHitNum ) return;

            // -1 loops forever, fading to red and back every 0.1 s until the timer calls DOKill.
            sprite.DOColor( Color.red, 0.1f ).SetLoops( -1, LoopType.Yoyo );
            // The timer is tied to this gameObject, so it never fires if the barrel is destroyed
            // first.
            Observable.Timer( TimeSpan.FromSeconds( time ) ).Subscribe( _ =>
            {
                sprite.DOKill();
                sprite.gameObject.SetActive( false );
                // Inactive children are searched as well, because the explosion object is switched
                // on only here.
                skeletonAnimation = GetComponentInChildren<SkeletonAnimation>( true );
                skeletonAnimation.transform.position = transform.position + offset;
                skeletonAnimation.gameObject.SetActive( true );
                skeletonAnimation.AnimationName = "animation";
                skeletonAnimation.state.Complete += OnplayComplete;

                // Only the first 16 overlaps are looked at. OverlapCollider returns how many it
                // wrote into results.
                var results = new Collider2D[ 16 ];
                int count = boxCollider2D.OverlapCollider( LayersMgr.TrapContactFilter2D, results );
                for( int i = 0; i < count; i++ )
                {
                    if( !CheckJumpLayer( results[ i ].gameObject ) ) continue;
                    Role role = results[ i ].GetComponentInParent<Role>();
                    if( IsRoleTarget( role ) ) Hurt( role, damage );
                }
            } ).AddTo( gameObject );
        }

        void OnplayComplete( Spine.AnimationState state, int trackIndex, int loopCount )
        {
            skeletonAnimation.state.Complete -= OnplayComplete;
            Destroy();
        }
    }
