using UnityEngine;
using UniRx;
using UniRx.Triggers;


    /// <summary>
    /// 泥沼
    /// </summary>
    public class TrapQuagmire : TrapBase
    {
        /// <summary>
        /// The move speed percent added to a role while it stands in the quagmire.
        /// </summary>
        public float speed = -0.4f;

        /// <summary>
        /// Both handlers filter by layer and camp: entering slows the role, leaving gives its
        /// speed back.
        /// </summary>
        void Start()
        {
            var trigger = gameObject.AddComponent<ObservableTrigger2DTrigger>();
            trigger.OnTriggerEnter2DAsObservable()
                .Subscribe( collider =>
                {
                    if( !CheckJumpLayer( collider.gameObject ) ) return;
                    Role role = collider.gameObject.GetComponentInParent<Role>();
                    if( !IsRoleTarget( role ) ) return;
                    role.battleObj.AddProp( PropType.MOVE_SPEED, 0, speed );
                } ).AddTo( gameObject );

            trigger.OnTriggerExit2DAsObservable().Subscribe( collider =>
            {
                if( !CheckJumpLayer( collider.gameObject ) ) return;
                Role role = collider.gameObject.GetComponentInParent<Role>();
                if( !IsRoleTarget( role ) ) return;
                role.battleObj.AddProp( PropType.MOVE_SPEED, 0, -speed );
            } ).AddTo( gameObject );
        }
    }
