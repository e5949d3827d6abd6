using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class TrapGroupTrigger : MonoBehaviour
{
    [SerializeField]
    public GameObject[] traps;

    [SerializeField]
    public TrapTriggerType trapTriggerType;

    /// <summary>
    /// On any 2D trigger entry, with no tag filter, every TrapBase under each listed object is
    /// triggered or destroyed.
    /// </summary>
    void Start()
    {
        var trigger = gameObject.AddComponent<ObservableTrigger2DTrigger>();
        trigger.OnTriggerEnter2DAsObservable()
            .Subscribe( d =>
            {
                for (int i = 0; i < traps.Length; i++)
                {
                    GameObject goTmp = traps[ i ];

                // An empty or destroyed entry is skipped; the entries after it still go.
                if( goTmp == null )
                {
                    continue;
                }
                var colliders = goTmp.GetComponentsInChildren<TrapBase>();
                if( colliders == null )
                {
                    return;
                }
                for( int j = 0; j < colliders.Length; j++ )
                {
                    TrapBase item = colliders[ j ];
                    if( trapTriggerType == TrapTriggerType.Triger )
                    {
                        item.Trigger();
                    }
                    else if( trapTriggerType == TrapTriggerType.Destroy )
                    {
                        item.Destroy();
                    }
                }
            }
        } ).AddTo(gameObject);
    }

}
