using UnityEngine;
using UniRx;
using UniRx.Triggers;


    /// <summary>
    /// 泥沼
    /// </summary>
    public class TrapQuagmire : TrapBase
    {
        /// <summary>
        /// Not read by this class.
        /// </summary>
        public float speed = -0.4f;

        /// <summary>
        /// Both handlers only filter by layer and camp. The enter and exit effects are left empty.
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
                } ).AddTo( gameObject );

            trigger.OnTriggerExit2DAsObservable().Subscribe( collider =>
            {
                if( !CheckJumpLayer( collider.gameObject ) ) return;
                Role role = collider.gameObject.GetComponentInParent<Role>();
                if( !IsRoleTarget( role ) ) return;
            } ).AddTo( gameObject );
        }
    }
