using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Loads and unloads the screens synchronously. A view comes from the [UIModule] of its class,
/// goes under the given parent or else on top of the root canvas, and has run OnInitView when
/// LoadUI returns. A class already loaded is returned as it is, so repeated calls share one view
/// (TipsUI queues its tips this way).
/// </summary>
public static class UIMgr
{
    private static readonly List<UI> _loaded = new List<UI>();
    private static Transform _root;

    /// <summary>
    /// The default parent: a canvas made on first use and kept across screens.
    /// </summary>
    private static Transform Root
    {
        get
        {
            if (_root == null)
            {
                var go = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
                Object.DontDestroyOnLoad(go);
                _root = go.transform;
            }
            return _root;
        }
    }

    public static T LoadUI<T>(Transform parent = null, object data = null) where T : UI
    {
        return (T)LoadUI(typeof(T), parent, data);
    }

    /// <summary>
    /// The name is a UI class name; its [UIModule] gives the view.
    /// </summary>
    public static UI LoadUI(string name, Transform parent)
    {
        Type type = Type.GetType(name);
        if (type == null || !typeof(UI).IsAssignableFrom(type))
        {
            throw new ArgumentException("No UI class named " + name);
        }
        return LoadUI(type, parent, null);
    }

    /// <summary>
    /// Takes a view that already exists (in the scene or just instantiated) without copying it.
    /// </summary>
    public static UI LoadUI(UI ui, Transform parent = null)
    {
        DropDead();
        if (_loaded.Contains(ui))
        {
            return ui;
        }
        if (parent != null || ui.transform.parent == null)
        {
            Place(ui.transform, parent);
        }
        return Open(ui, null);
    }

    public static void UnloadUI<T>() where T : UI
    {
        UnloadUI(Find(typeof(T)));
    }

    public static void UnloadUI<T>(T ui) where T : UI
    {
        UnloadUI((UI)ui);
    }

    public static void UnloadUI(UI ui)
    {
        DropDead();
        if (ui == null || !_loaded.Remove(ui))
        {
            return;
        }
        ui.OnDeinitView();
        Object.Destroy(ui.gameObject);
        var attr = UIModuleAttribute.Of(ui.GetType());
        if (attr != null)
        {
            AssetBundleMgr.UnLoadAssetBundle(attr);
        }
    }

    /// <summary>
    /// Parents a view under the parent, or under the root when there is none; the newest child is
    /// drawn on top.
    /// </summary>
    public static void Place(Transform view, Transform parent)
    {
        view.SetParent(parent != null ? parent : Root, false);
        view.SetAsLastSibling();
    }

    private static UI LoadUI(Type type, Transform parent, object data)
    {
        UI ui = Find(type);
        if (ui != null)
        {
            return ui;
        }
        var attr = UIModuleAttribute.Of(type);
        if (attr == null)
        {
            throw new ArgumentException(type.Name + " has no [UIModule] attribute");
        }
        GameObject go = AssetBundleMgr.LoadAssetBundle(attr);
        ui = go.GetComponent<UI>();
        Place(ui.transform, parent);
        return Open(ui, data);
    }

    private static UI Open(UI ui, object data)
    {
        _loaded.Add(ui);
        ui.OnInitView(data);
        return ui;
    }

    private static UI Find(Type type)
    {
        DropDead();
        for (int i = _loaded.Count - 1; i >= 0; i--)
        {
            if (_loaded[i].GetType() == type)
            {
                return _loaded[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Views often die with their parent instead of through UnloadUI.
    /// </summary>
    private static void DropDead()
    {
        _loaded.RemoveAll(ui => ui == null);
    }
}
