using UnityEngine;

/// <summary>
/// What UIModuleMgr keeps of a module, whatever the type of its view.
/// </summary>
public abstract class UIModuleBase
{
    internal abstract bool IsAlive { get; }

    internal abstract void Open(GameObject view);

    internal abstract void Close();
}
