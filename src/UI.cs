using UnityEngine;

/// <summary>
/// Base of every screen and window that UIMgr loads; the view's data arrives in OnInitView.
/// </summary>
public class UI : MonoBehaviour
{
    public virtual void OnInitView(object data)
    {
    }

    public virtual void OnDeinitView()
    {
    }
}
