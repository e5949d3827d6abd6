/*
 * A rolling stone that, after delay, moves in a straight line at constant speed for holdTime while
 * spinning its "SpriteRenderer" child, and hurts the target roles it touches. A Loop stone
 * restarts its path forever, and any other stone destroys itself when the path ends. A Destroy
 * request during a roll is held back until the next loop step or the next Trigger call.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UniRx;
using UniRx.Triggers;


    /// <summary>
    /// 滚石类陷阱类
    /// </summary>
    public class TrapRollingStone : TrapBase
    {
        /// <summary>
        /// 滚石方向
        /// </summary>
        public FaceDirection faceDirection;
        /// <summary>
        /// 移动的方向
        /// </summary>
        public StoneMoveType MoveType;
        /// <summary>
        /// 移动速度
        /// </summary>
        public float moveSpeed = 3.0f;
        /// <summary>
        /// 在屏幕停留时间
        /// </summary>
        public float holdTime = 5f;
        /// <summary>
        /// 掉血
        /// </summary>
        public int damage = 10;
        /// <summary>
        /// 旋转速度
        /// </summary>
        [Tooltip( "旋转速度" )]
        public float rotateSpeed = 1f;
        /// <summary>
        /// 陷阱触发后经过一段时间后再滚动
        /// </summary>
        [Tooltip( "延迟" )]
        public float delay;

        [SerializeField]
        public TrapType TrapType;

        /// <summary>
        /// Local positions for the "effect" child: effectLeftPos when rolling LEFT, and
        /// effectRightPos for any other direction.
        /// </summary>
        private static readonly Vector3 effectLeftPos = new Vector3( 1.21f, 0.172f, 0f );
        private static readonly Vector3 effectRightPos = new Vector3( -0.997f, 0.172f, 0f );

        /// <summary>
        /// Hurts a target role that it touches within its depth band. Starts rolling as soon as
        /// the object starts unless it waits for its trigger group.
        /// </summary>
        void Start()
        {
            var trigger = gameObject.AddComponent<ObservableTrigger2DTrigger>();
            trigger.OnTriggerEnter2DAsObservable()
                .Subscribe( collision =>
                {
                    if( !CheckJumpLayer( collision.gameObject ) ) return;
                    Role role = collision.gameObject.GetComponentInParent<Role>();
                    if( !IsRoleTarget( role ) || !CheckDepth( role.transform ) ) return;
                    Hurt( role, damage );
                } ).AddTo( gameObject );

            // With dependTrigger set, the stone waits for a TrapGroupTrigger to call Trigger.
            if( !dependTrigger )
                Trigger();
        }


        /// <summary>
        /// Set when Destroy is called during a roll, and checked in Trigger and on each loop step.
        /// </summary>
        private bool isDelayDestroy;

        void OnDestroy()
        {
            // Kills this transform's tweens so the move does not keep running on a destroyed
            // object.
            transform.DOKill();
        }

        /// <summary>
        /// While the stone is rolling, the request is only recorded. A non-loop stone still
        /// destroys itself when its tween completes.
        /// </summary>
        public override void Destroy()
        {
            if( !isRun )
            {
                base.Destroy();
            }
            else
            {
                isDelayDestroy = true;
            }
        }

        public override void Trigger()
        {
            // A stone that already has a pending destroy is removed instead of starting a roll.
            if( isDelayDestroy )
            {
                base.Destroy();
                return;
            }
            // isRun is never reset, so each stone rolls at most once.
            if( isRun )
                return;

            isRun = true;
            Transform rotateTarget = transform.Find( "SpriteRenderer" );
            Transform effect = transform.Find( "effect" );
            Observable.Timer( TimeSpan.FromSeconds( delay ) )
                .Subscribe( time =>
                {
                    if( !gameObject.activeSelf ) gameObject.SetActive( true );

                    // With moveSpeed 3 and holdTime 5, the stone travels 15 units in 5 seconds, so
                    // moveSpeed is in units per second. LEFT makes the distance negative for both
                    // move types.
                    float dis = moveSpeed * holdTime;
                    float distance = faceDirection == FaceDirection.LEFT ? -dis : dis;
                    Tweener tween = null;
                    if(MoveType == StoneMoveType.Horizontal)
                    {
                        // The target is an absolute coordinate worked out from the position when
                        // the roll starts.
                        distance += transform.position.x;
                        tween = transform.DOMoveX( distance, holdTime, false ).SetEase( Ease.Linear );
                    }
                    else
                    {
                        distance += transform.position.y;
                        tween = transform.DOMoveY( distance, holdTime, false ).SetEase( Ease.Linear );
                    }

                    if( TrapType == TrapType.Loop )
                    {
                        // DOTween's default loop type is Restart, so each cycle jumps back to the
                        // start point. OnStepComplete runs at the end of every cycle, replays the
                        // shake, and carries out any held-back destroy.
                        tween.SetLoops( -1 ).OnStepComplete( () =>
                        {
                            rotateTarget.DOPunchPosition( new Vector3( 0.04f, 0.04f, 0f ), holdTime + 2f, 1000, 1 );
                            if( isDelayDestroy )
                            {
                                base.Destroy();
                            }
                        } );
                    }
                    else
                    {
                        tween.OnComplete( () =>
                        {
                            // This calls Unity's Destroy directly, not TrapBase.Destroy.
                            GameObject.Destroy( gameObject );
                        } );
                    }


                    // The spin is in degrees added each frame: positive z when rolling LEFT,
                    // negative otherwise.
                    float curRotateSpeed = faceDirection == FaceDirection.LEFT ? rotateSpeed : -rotateSpeed;
                    rotateTarget.DOPunchPosition( new Vector3( 0.04f, 0.04f, 0f ), holdTime + 2f, 1000, 1 );
                    Observable.EveryUpdate().Subscribe( ( l =>
                    {
                        if( rotateTarget!= null )
                        rotateTarget.Rotate( new Vector3( 0, 0, curRotateSpeed ) );

                        // Copies y into z every frame so the stone's depth order follows its
                        // vertical position.
                        transform.position = new Vector3( transform.position.x, transform.position.y,
                            transform.position.y );
                    } ) ).AddTo( gameObject );

                    if( effect != null )
                    {
                        if( faceDirection == FaceDirection.LEFT )
                        {
                            effect.transform.localPosition = effectLeftPos;
                        }
                        else
                        {
                            effect.transform.localPosition = effectRightPos;
                        }
                    }
                } ).AddTo( gameObject );

        }
    }
