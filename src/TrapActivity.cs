/*
 * Sets up the trap in Awake from the bit flags in trapActivityType. Nav turns navCollider2D into a
 * PolyNavObstacle, Hit adds a BattleObject and a Role so the trap can take damage, and
 * TriggerDamage removes the trap when the player touches it within the depth band. Each damage
 * event increases curHitNum and then calls AddHitNum, which subclasses override to react to the
 * hit count.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;


    /// <summary>
    /// 可交互型陷阱类，如：敲打桶
    /// </summary>
    public class TrapActivity : TrapBase
    {
        [SerializeField]
        protected int MaxHitNum;
        /// <summary>
        /// Counts damage events since Awake and is never reset here. Subclasses compare it with
        /// MaxHitNum.
        /// </summary>
        protected int curHitNum;
        protected BattleObject battleObject;
        [SerializeField]
        protected int damage;
        [SerializeField]
        Collider2D navCollider2D;

        [BitMask( typeof( TrapActivityType ) )]
        [SerializeField]
        public TrapActivityType trapActivityType;

        void Awake()
        {
            Register();
        }

        protected virtual void Register()
        {
            // The flags are independent, so several behaviours can be set up at once.
            if( ( trapActivityType & TrapActivityType.Nav ) != 0 )
            {
                RegisterNav();
            }

            if( ( trapActivityType & TrapActivityType.Hit ) != 0 )
            {
                RegisterHit();
            }

            if( ( trapActivityType & TrapActivityType.TriggerDamage ) != 0 )
            {
                RegisterTrigger();
            }

        }

        protected virtual void RegisterTrigger()
        {
            // The subscription is tied to this gameObject through AddTo, so it ends when the
            // object is destroyed.
            var trigger = gameObject.AddComponent<ObservableTrigger2DTrigger>();
            trigger.OnTriggerEnter2DAsObservable()
                .Subscribe( collider2D =>
                {
                    if( collider2D.gameObject.tag == TagMgr.Player )
                    {
                        Role role = collider2D.GetComponentInParent<Role>();
                        if( role == null || !CheckDepth( role.transform ) ) return;
                        // With keepOnTrigger, the trap is only deactivated and can be turned on
                        // again. Otherwise it is destroyed.
                        if( keepOnTrigger )
                        {
                            gameObject.SetActive( false );
                        }
                        else
                        {
                            Destroy( gameObject );
                        }
                    }

                } ).AddTo( gameObject );
        }

        protected virtual void RegisterNav()
        {
            if( navCollider2D == null ) return;
            var shapeType = PolyNavObstacle.ShapeType.Polygon;
            // A BoxCollider2D gets the Box shape, and any other collider type is treated as a
            // polygon.
            if( navCollider2D is BoxCollider2D )
            {
                shapeType = PolyNavObstacle.ShapeType.Box;
            }

            var obstacle = navCollider2D.gameObject.AddComponent<PolyNavObstacle>();
            obstacle.shapeType = shapeType;
        }

        protected virtual void RegisterHit()
        {
            // This guard means a repeated call adds no second BattleObject and no second onDamage
            // handler.
            if( battleObject == null )
            {
                battleObject = gameObject.AddComponent<BattleObject>();
                gameObject.GetOrAddComponent<Role>().Init( new int[ 10 ] );
                battleObject.onDamage += OnDamage;
            }
        }

        /// <summary>
        /// The damage amount is ignored, so every damage event counts as exactly one hit.
        /// </summary>
        protected virtual void OnDamage( DamageArgs args )
        {
            curHitNum++;
            AddHitNum();
        }

        protected virtual void AddHitNum()
        {

        }

        public virtual void HitComplete()
        {

        }
    }
