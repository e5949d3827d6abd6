/// <summary>
/// What AssetBundleMgr.UnLoadAssetBundle does with a view's bundle when the view closes.
/// </summary>
public enum UIModuleDestroyType
{
    /// <summary>Unload(false): objects already loaded stay.</summary>
    None,
    /// <summary>The bundle stays loaded.</summary>
    IdleDestroy,
    /// <summary>Unload(true): objects loaded from the bundle go too.</summary>
    CloseUIAllDestroy
}
