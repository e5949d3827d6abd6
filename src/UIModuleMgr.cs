using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the UIModules; at most one of each type is open through OpenUIModule.
/// </summary>
public static class UIModuleMgr
{
    private static readonly List<UIModuleBase> _modules = new List<UIModuleBase>();

    /// <summary>
    /// The open module of this type, or a new one.
    /// </summary>
    public static T OpenUIModule<T>() where T : UIModuleBase, new()
    {
        T module = GetModule<T>();
        return module ?? CreateUIModule<T>();
    }

    public static T CreateUIModule<T>() where T : UIModuleBase, new()
    {
        T module = new T();
        GameObject view = AssetBundleMgr.LoadAssetBundle(UIModuleAttribute.Of(typeof(T)));
        UIMgr.Place(view.transform, null);
        _modules.Add(module);
        module.Open(view);
        return module;
    }

    /// <summary>
    /// Null when no module of this type is open.
    /// </summary>
    public static T GetModule<T>() where T : UIModuleBase
    {
        _modules.RemoveAll(m => !m.IsAlive);
        for (int i = _modules.Count - 1; i >= 0; i--)
        {
            if (_modules[i] is T module)
            {
                return module;
            }
        }
        return null;
    }

    public static void DestroyUIModule<T>() where T : UIModuleBase
    {
        T module = GetModule<T>();
        if (module != null)
        {
            _modules.Remove(module);
            Close(module);
        }
    }

    public static void DestroyAllUIModule()
    {
        var modules = _modules.ToArray();
        _modules.Clear();
        foreach (var module in modules)
        {
            Close(module);
        }
    }

    private static void Close(UIModuleBase module)
    {
        module.Close();
        AssetBundleMgr.UnLoadAssetBundle(UIModuleAttribute.Of(module.GetType()));
    }
}
