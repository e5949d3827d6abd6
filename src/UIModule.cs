using UnityEngine;

/// <summary>
/// A screen run by a plain object: UIModuleMgr loads the view named by the module class's
/// [UIModule], and the module drives the view's T component.
/// </summary>
public abstract class UIModule<T> : UIModuleBase where T : UI
{
    public T ui { get; private set; }

    internal override bool IsAlive
    {
        get { return ui != null; }
    }

    internal override void Open(GameObject view)
    {
        ui = view.GetComponent<T>();
        ui.OnInitView(null);
        OnInit();
    }

    internal override void Close()
    {
        OnDeinit();
        if (ui != null)
        {
            ui.OnDeinitView();
            Object.Destroy(ui.gameObject);
        }
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnDeinit()
    {
    }
}
