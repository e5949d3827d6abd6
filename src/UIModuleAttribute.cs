using System;

/// <summary>
/// Names the prefab of a UI class (for UIMgr) or of a UIModule's view (for UIModuleMgr).
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class UIModuleAttribute : Attribute
{
    public readonly string assetBundleName;
    public readonly string assetName;
    /// <summary>Bundles loaded before the view's own bundle; may be null.</summary>
    public readonly string[] relevanceAssetList;
    public readonly UIModuleDestroyType DestroyType;
    /// <summary>Always 30 in the game; nothing reads it.</summary>
    public readonly int idleTime;

    public UIModuleAttribute(string assetBundleName, string assetName, string[] relevanceAssetList = null,
        UIModuleDestroyType destroyType = UIModuleDestroyType.None, int idleTime = 30)
    {
        this.assetBundleName = assetBundleName;
        this.assetName = assetName;
        this.relevanceAssetList = relevanceAssetList;
        this.DestroyType = destroyType;
        this.idleTime = idleTime;
    }

    public UIModuleAttribute(string assetBundleName, string assetName, UIModuleDestroyType destroyType, int idleTime = 30)
        : this(assetBundleName, assetName, null, destroyType, idleTime)
    {
    }

    /// <summary>
    /// The attribute on the class, or null when it has none.
    /// </summary>
    public static UIModuleAttribute Of(Type type)
    {
        return (UIModuleAttribute)GetCustomAttribute(type, typeof(UIModuleAttribute));
    }
}
