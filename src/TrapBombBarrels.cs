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

        /// <summary>
        /// Kills the sprite's tweens so none keep running against a destroyed renderer.
        /// </summary>
        void OnDestroy()
        {
            sprite.DOKill();
        }

        protected override void AddHitNum()
        {
        }
    }
