/*
 * On every collider that enters, with no tag filter, finds all TrapBase components under each
 * non-null root in traps and calls Trigger or Destroy on them according to trapTriggerType. Any
 * other type value does nothing. The subscription stays active, so each later entry repeats the
 * whole pass.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class TrapGroupTrigger : MonoBehaviour
{
    [SerializeField]
    public GameObject[] traps;

    [SerializeField]
    public TrapTriggerType trapTriggerType;

    void Start()
    {
        var trigger = gameObject.AddComponent<ObservableTrigger2DTrigger>();
        trigger.OnTriggerEnter2DAsObservable()
            .Subscribe( other =>
            {
                for (int i = 0; i < traps.Length; i++)
                {
                    GameObject trapRoot = traps[ i ];

                // An empty or destroyed entry is skipped; the entries after it still go.
                if( trapRoot == null )
                {
                    continue;
                }
                // This includes the root itself but leaves out inactive objects, so a trap that is
                // switched off is not reached.
                var groupTraps = trapRoot.GetComponentsInChildren<TrapBase>();
                if( groupTraps == null )
                {
                    return;
                }
                for( int j = 0; j < groupTraps.Length; j++ )
                {
                    TrapBase trap = groupTraps[ j ];
                    if( trapTriggerType == TrapTriggerType.Triger )
                    {
                        trap.Trigger();
                    }
                    else if( trapTriggerType == TrapTriggerType.Destroy )
                    {
                        trap.Destroy();
                    }
                }
            }
        } ).AddTo(gameObject);
    }

}
