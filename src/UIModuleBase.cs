using UnityEngine;

/// <summary>
/// What UIModuleMgr keeps of a module, whatever the type of its view.
/// </summary>
public abstract class UIModuleBase
{
    public abstract bool IsAlive { get; }

    public abstract void Open(GameObject view);

    public abstract void Close();
}
