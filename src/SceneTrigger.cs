/*
 * When a collider tagged as the player enters, runs each entry of triggers in array order on its
 * target, or on this object when the target is empty. Activated objects also have every
 * MonoBehaviour that implements ITriggerAble told about the current scene. Afterwards it destroys
 * the Collider2D found on this object, which stops further trigger-enter calls through that
 * collider.
 */
using UnityEngine;

/// <summary>
/// Activate/Deactivate targeted objects when the player enters this trigger.
/// </summary>

[AddComponentMenu( "Scene/SceneTrigger" )]
public class SceneTrigger : MonoBehaviour
{
    public enum Mode
    {
        Activate, // Activate the target on trigger
        Animate, // Play animation on trigger
        Deactivate, // Deactivate the target on trigger
        Destroy,
        Create,
    }

    [System.Serializable]
    public struct TriggerInfo
    {
        public Mode action;
        public Object target; //需要操作的对象
    }
    public TriggerInfo[] triggers;

    /// <summary>
    /// Public, so it can also be run directly without a collision.
    /// </summary>
    public void DoActivateTrigger()
    {
        for( int i = 0; i < triggers.Length; ++i )
        {

            TriggerInfo trigger = triggers[ i ];
            // Unity's null check treats a destroyed target as null, so a destroyed target also
            // falls back to this object.
            Object target = ( trigger.target != null ? trigger.target : gameObject );
            // A target that is a component rather than a GameObject becomes null here, so every
            // action skips it.
            GameObject targetObject = target as GameObject;

            if( trigger.action == Mode.Activate )
            {
                if( targetObject != null )
                {
                    targetObject.SetActive( true );
                    // Activation comes first, so each ITriggerAble receives OnTrigger on an
                    // already active object.
                    var scripts = targetObject.GetComponents<MonoBehaviour>();
                    for( int j = 0; j < scripts.Length; j++ )
                    {
                        ITriggerAble triggerAble = scripts[ j ] as ITriggerAble;
                        if( triggerAble != null )
                        {
                            triggerAble.OnTrigger( GameManager.Instance.GameSceneManager.current );
                        }
                    }
                }
            }
            else if( trigger.action == Mode.Animate )
            {
                if( targetObject != null )
                {
                    targetObject.GetComponent<Animation>().Play();
                }
            }
            else if( trigger.action == Mode.Deactivate )
            {
                if( targetObject != null )
                {
                    targetObject.SetActive( false );
                }
            }
            else if( trigger.action == Mode.Destroy )
            {
                if( targetObject != null )
                {
                    // If the target is this object, the destroy only takes effect at the end of
                    // the frame, so the remaining entries and the collider removal still run.
                    Destroy( targetObject );
                }

            }
            else if( trigger.action == Mode.Create )
            {

            }
        }

        Destroy( GetComponent<Collider2D>() );
    }

    public void OnTriggerEnter2D( Collider2D other )
    {
        if( other.tag == TagMgr.Player )
        {
            DoActivateTrigger();
        }
    }
}
