/*
 * Loads Unity asset bundles synchronously or as UniRx observables and caches each one in a static
 * map keyed by its normalized file name. Dependency lists come from the AssetBundleManifest that
 * the static constructor reads once. Public calls add the ".u3d" suffix to names without a dot and
 * check them against the manifest first. A map entry is added before its bundle finishes loading,
 * so overlapping async requests share one entry and wait on its subject, while a sync request that
 * meets an unfinished entry throws. Unload removes the entry and unloads its bundle unless the
 * name is in the resident list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// 资源包管理
/// </summary>
public static class AssetBundleMgr
{

    /// <summary>
    /// 常驻内存资源包名单
    /// </summary>
    private static readonly string[] CommonAssetBundleList = new string[0];

    /// <summary>
    /// 资源加载记录
    /// </summary>
    private static readonly Dictionary<string, GameAssetBundle> _ASSET_MAP = new Dictionary<string, GameAssetBundle>();

    /// <summary>
    /// 主索引
    /// </summary>
    private readonly static AssetBundleManifest manifest;

    private static readonly Hash128 DefaultHash = new Hash128(0, 0, 0, 0);

    /// <summary>
    /// Added by GetAssetBundleName to names with no dot, e.g. "player" becomes "player.u3d"; map
    /// keys and file paths both use the suffixed form.
    /// </summary>
    private static readonly string Suffix = ".u3d";

    /// <summary>
    /// Runs once, on first use of the class: it loads the manifest bundle from PathTools.BULD_PATH,
    /// reads its AssetBundleManifest, then unloads the container with false so the manifest object
    /// stays usable. A missing file or manifest throws here, which C# reports as
    /// TypeInitializationException on this and every later access to the class.
    /// </summary>
    static AssetBundleMgr()
    {
        var path = PathTools.GetAssetPath(PathTools.BULD_PATH);
        var assetbundle = AssetBundle.LoadFromFile(path);
        if (assetbundle == null)
        {
            throw new Exception("资源主索引加载失败！！！！！" + path);
        }
        manifest = assetbundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        if (manifest == null)
        {
            Debug.LogError("找不到资源的配置文件");
            throw new Exception("资源主索引 AssetBundleManifest 加载失败");
        }
        Debug.Log("加载主Manifest成功");
        assetbundle.Unload(false);
    }

    #region Unload

    /// <summary>
    /// 卸载资源
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <param name="unloadAllLoadedObjects"></param>
    public static void Unload(string assetBundleName, bool unloadAllLoadedObjects = true)
    {
        //常驻内存资源包不卸载
        if (Array.IndexOf(CommonAssetBundleList, assetBundleName) == -1)
        {
            // Normalized only after the resident check, so the map is searched under the suffixed
            // key.
            assetBundleName = GetAssetBundleName(assetBundleName);
            GameAssetBundle asset;
            if (_ASSET_MAP.TryGetValue(assetBundleName, out asset))
            {
                // The entry leaves the map first, so a later load builds a new wrapper; an entry
                // with no bundle yet is only removed.
                _ASSET_MAP.Remove(assetBundleName);
                if (asset.AssetBundle)
                {
                    asset.AssetBundle.Unload(unloadAllLoadedObjects);
                }
            }
        }
    }

    /// <summary>
    /// Goes through the single-name overload for each name in order, so resident names are skipped
    /// the same way.
    /// </summary>
    public static void Unload(string[] assetBundleNameList, bool unloadAllLoadedObjects = true)
    {
        for (int i = 0; i < assetBundleNameList.Length; i++)
        {
            Unload(assetBundleNameList[i], unloadAllLoadedObjects);
        }
    }
    #endregion

    #region 同步加载资源

    /// <summary>
    /// 同步加载资源包信息
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <returns></returns>
    public static GameAssetBundle LoadAssetBundle(string assetBundleName)
    {
        GameAssetBundle bundle = null;
        assetBundleName = GetAssetBundleName(assetBundleName);

        // An unknown name throws before the map is touched.
        if (!IsExistsAssetBundle(assetBundleName))
        {
            throw new Exception("资源加载错误，资源不存在" + assetBundleName);
        }

        if (!_ASSET_MAP.TryGetValue(assetBundleName, out bundle))
        {
            bundle = new GameAssetBundle(assetBundleName);
            if (manifest != null)
            {
                // GetAllDependencies gives direct and indirect dependencies in one list, so each
                // is loaded and cached here, before the bundle itself, without recursion.
                string[] dependencies = manifest.GetAllDependencies(assetBundleName);
                for (int i = 0, count = dependencies.Length; i < count; i++)
                {
                    var name = GetAssetBundleName(dependencies[i]);

                    GameAssetBundle parentAsset = null;

                    if (!_ASSET_MAP.TryGetValue(name, out parentAsset))
                    {
                        parentAsset = new GameAssetBundle(name);
                        parentAsset.LoadAssetBundle(PathTools.GetAssetPath(name));
                        _ASSET_MAP.Add(name, parentAsset);
                    }
                    //前置资源没有加载完毕
                    else if (!parentAsset.loadEnd)
                    {
                        // A dependency created by an async request that has not finished cannot be
                        // waited on synchronously, so the call throws.
                        throw new Exception("资源加载错误，资源正在异步加载" + name);
                    }
                }
            }
            // LoadAssetBundle loads from file at once and sets loadEnd, so a bundle created on
            // this path always passes the check below.
            bundle.LoadAssetBundle(PathTools.GetAssetPath(assetBundleName));
            _ASSET_MAP.Add(assetBundleName, bundle);
        }

        //如果资源没有加载完毕
        if (!bundle.loadEnd)
        {
            // Reached only on a cache hit while an async load of this same bundle is still
            // running.
            throw new Exception("资源加载错误，资源正在异步加载" + assetBundleName);
        }

     
        return bundle;
    }

    /// <summary>
    /// 从资源包里加载特定类型的资源
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public static T LoadAssetBundle<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        assetBundleName = GetAssetBundleName(assetBundleName);
        if (!IsExistsAssetBundle(assetBundleName))
        {
            throw new Exception("资源加载错误，资源不存在" + assetBundleName);
        }

        // GameAssetBundle.LoadAsset throws when the bundle has no asset of that name.
        return LoadAssetBundle(assetBundleName).LoadAsset<T>(assetName);
    }

    public static UnityEngine.Object LoadAssetBundle(Type type, string assetBundleName, string assetName)
    {
        assetBundleName = GetAssetBundleName(assetBundleName);
        return LoadAssetBundle(assetBundleName).LoadAsset(assetName, type);
    }

    /// <summary>
    /// 直接加载GameObject类型的资源
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public static GameObject LoadAssetBundle(string assetBundleName, string assetName)
    {
        assetBundleName = GetAssetBundleName(assetBundleName);
        if (!IsExistsAssetBundle(assetBundleName))
        {
            throw new Exception("资源加载错误，资源不存在" + assetBundleName);
        }

        var prefab = LoadAssetBundle(assetBundleName).LoadAsset<GameObject>(assetName);

        // Each call clones the prefab into the scene, so callers get a separate instance.
        return UnityEngine.Object.Instantiate(prefab);
    }

    /// <summary>
    /// 加载列表
    /// </summary>
    /// <param name="assetList"></param>
    /// <returns></returns>
    public static GameAssetBundle[] LoadAssetBundles(string[] assetList)
    {
        if (assetList == null || assetList.Length == 0)
        {
            throw new Exception("错误的加载列表");
        }
        GameAssetBundle[] list = new GameAssetBundle[assetList.Length];
        for (int i = 0; i < assetList.Length; i++)
        {
            // A name that already has a dot is returned unchanged, so normalizing again inside
            // LoadAssetBundle has no effect. The first unknown name throws and stops the loop, and
            // bundles loaded before it stay loaded.
            list[i] = LoadAssetBundle(GetAssetBundleName(assetList[i]));
        }
        return list;
    }
    #endregion

    #region 异步加载资源

    /// <summary>
    /// 异步加载AssetBundle列表
    /// </summary>
    /// <param name="assetList"></param>
    /// <returns></returns>
    public static IObservable<GameAssetBundle[]> LoadAssetBundlesAsync(params string[] assetList)
    {
        if (assetList == null || assetList.Length == 0)
        {
            throw new Exception("错误的加载列表");
        }
        List<IObservable<GameAssetBundle>> list = new List<IObservable<GameAssetBundle>>();
        for (int i = 0; i < assetList.Length; i++)
        {
            list.Add(LoadAssetBundleAsync(GetAssetBundleName(assetList[i])));
        }
        // WhenAll emits one array, in assetList order, after every bundle has loaded, and errors
        // if any load fails.
        return Observable.WhenAll(list.ToArray());
    }

    public static IObservable<GameObject> LoadAssetBundleAsync(string assetBundleName, string assetName)
    {
        // Every emitted prefab is instantiated, so each subscriber gets its own copy.
        return LoadAssetBundleAsync<GameObject>(assetBundleName, assetName)
            .Select(UnityEngine.Object.Instantiate);
    }

    public static IObservable<T> LoadAssetBundleAsync<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        // Waits for the bundle, starts its async asset load, and forwards only the asset.
        return LoadAssetBundleAsync(assetBundleName).SelectMany(
            (bundle) =>
            {
                return bundle.LoadAssetAsync<T>(assetName);
            }, (bundle, asset) =>
            {
                return asset;
            });
    }

    public static IObservable<UnityEngine.Object> LoadAssetBundleAsync(Type type, string assetBundleName, string assetName)
    {
        return LoadAssetBundleAsync(assetBundleName).SelectMany(
            (bundle) =>
            {
                return bundle.LoadAssetAsync(type, assetName);
            }, (bundle, asset) =>
            {
                return asset;
            });
    }

    /// <summary>
    /// 获取AssetBundle管理器
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <param name="progress">进度条显示</param>
    /// <returns></returns>
    public static IObservable<GameAssetBundle> LoadAssetBundleAsync(string assetBundleName, Progress<float> progress = null)
    {
        assetBundleName = GetAssetBundleName(assetBundleName);
        if (!IsExistsAssetBundle(assetBundleName))
        {
            // Errors come back through an AsyncSubject already in the error state instead of being
            // thrown, so callers see them in OnError.
            var subject = new AsyncSubject<GameAssetBundle>();
            subject.OnError(new Exception("错误的AssetBundle 文件不存在" + assetBundleName));
            return subject;
        }
        GameAssetBundle asset = null;
        // The entry is added before loading starts, so a request for the same name arriving
        // meanwhile takes the else branch and waits on its subject.
        if (!_ASSET_MAP.TryGetValue(assetBundleName, out asset))
        {
            asset = new GameAssetBundle(assetBundleName);
            _ASSET_MAP.Add(assetBundleName, asset);
        }
        else
        {
            // A finished entry goes back through a completed AsyncSubject, which replays the value
            // to any later subscriber.
            if (asset.loadEnd)
            {
                var subject = new AsyncSubject<GameAssetBundle>();
                subject.OnNext(asset);
                subject.OnCompleted();
                return subject;
            }
            else
            {
                // The shared subject fires once, from SetAssetBundle, when the first request
                // finishes.
                return asset.Getsubject();
            }
        }
        // When all file requests finish, SetAssetBundle stores each loaded bundle in its wrapper,
        // which also wakes that wrapper's waiters, and returns the entry asked for.
        return GetAssetBundleAsync(assetBundleName, progress).
                Select((assetBundleList) =>
                {
                    return SetAssetBundle(assetBundleName, assetBundleList);
                }).DoOnError((e) =>
                {
                    // A failed load leaves no unloaded entry of this bundle or its dependencies:
                    // their waiters get the error and a later load tries again.
                    foreach (var name in manifest.GetAllDependencies(assetBundleName).Select(GetAssetBundleName).Concat(new[] { assetBundleName }))
                    {
                        GameAssetBundle failed = null;
                        if (_ASSET_MAP.TryGetValue(name, out failed) && !failed.loadEnd)
                        {
                            _ASSET_MAP.Remove(name);
                            failed.Getsubject().OnError(e);
                        }
                    }
                });
    }

    /// <summary>
    /// Starts a file request for the bundle and for each dependency not yet in the map, adding
    /// those dependencies to the map at once so later requests share them.
    /// </summary>
    private static IObservable<AssetBundleCreateRequest[]> GetAssetBundleAsync(string assetBundleName, Progress<float> progress = null)
    {
        assetBundleName = GetAssetBundleName(assetBundleName);

        string[] dependencies = manifest.GetAllDependencies(assetBundleName);

        var assetBundleTaskList = new List<IObservable<AssetBundleCreateRequest>>();
        var loadingList = new List<IObservable<GameAssetBundle>>();

        //存在前置依赖资源
        if (dependencies != null && dependencies.Length > 0)
        {
            for (int i = 0, count = dependencies.Length; i < count; i++)
            {
                string name = GetAssetBundleName(dependencies[i]);
                GameAssetBundle parentAsset = null;
                // Dependencies not yet cached are requested; ones an earlier request is still
                // loading are awaited on their subject.
                if (!_ASSET_MAP.TryGetValue(name, out parentAsset))
                {
                    parentAsset = new GameAssetBundle(name);
                    _ASSET_MAP.Add(name, parentAsset);
                    assetBundleTaskList.Add(AssetBundle.LoadFromFileAsync(PathTools.GetAssetPath(name))
                        .AsAsyncOperationObservable());
                }
                else if (!parentAsset.loadEnd)
                {
                    loadingList.Add(parentAsset.Getsubject());
                }
            }
        }
        // Only the main bundle's request reports to the progress reporter.
        assetBundleTaskList.Add(AssetBundle.LoadFromFileAsync(PathTools.GetAssetPath(assetBundleName))
                .AsAsyncOperationObservable(progress));
        // The file requests are combined only after every dependency that another request is still
        // loading has emitted, and only the request array reaches the caller; dependencies that
        // finished earlier add no request.
        return Observable.WhenAll(loadingList.ToArray()).SelectMany(
            (loaded) =>
            {
                return Observable.WhenAll(assetBundleTaskList.ToArray());
            }, (loaded, requests) =>
            {
                return requests;
            });
    }

    private static GameAssetBundle SetAssetBundle(string assetBundleName, AssetBundleCreateRequest[] requests)
    {
        for (int i = 0; i < requests.Length; i++)
        {
            // Each request is matched to its wrapper by the loaded bundle's own name, which must
            // equal the suffixed map key; e.g. a bundle named "player.u3d" fills
            // _ASSET_MAP["player.u3d"]. The array holds the dependencies first and the main bundle
            // last.
            _ASSET_MAP[requests[i].assetBundle.name].SetAssetBundle(requests[i].assetBundle);
        }
        return _ASSET_MAP[assetBundleName];
    }
    #endregion

    public static bool IsExistsAssetBundle(string assetBundleName)
    {
        // A name counts as present only when the manifest's hash for it differs from DefaultHash.
        if (manifest != null && manifest.GetAssetBundleHash(assetBundleName) != DefaultHash)
        {
            return true;
        }
        return false;
    }

    public static string GetAssetBundleName(string assetBundleName)
    {
        // Any dot counts, so "ui.main" is kept as it is, just like an already suffixed
        // "player.u3d".
        if (assetBundleName.IndexOf(".", System.StringComparison.Ordinal) == -1)
        {
            assetBundleName += Suffix;
        }


        return assetBundleName;
    }

    #region ui

    /// <summary>
    /// 加载UI资源
    /// </summary>
    /// <param name="uiModuleAttribute"></param>
    /// <returns></returns>
    public static GameObject LoadAssetBundle(UIModuleAttribute uiModuleAttribute)
    {
        // Related bundles named on the attribute load first, then the prefab is cloned from the
        // module's own bundle.
        if (uiModuleAttribute.relevanceAssetList != null && uiModuleAttribute.relevanceAssetList.Length > 0)
        {
            LoadAssetBundles(uiModuleAttribute.relevanceAssetList);
        }
        return LoadAssetBundle(uiModuleAttribute.assetBundleName, uiModuleAttribute.assetName);
    }


    public static void UnLoadAssetBundle(UIModuleAttribute uiModuleAttribute)
    {
        if (uiModuleAttribute != null)
        {
            // IdleDestroy keeps the bundles; CloseUIAllDestroy also destroys objects already
            // loaded from them, and any other type unloads with false so those objects remain.
            if (uiModuleAttribute.DestroyType == UIModuleDestroyType.IdleDestroy)
            {
                return;
            }
            var unloadAllLoadedObjects = uiModuleAttribute.DestroyType == UIModuleDestroyType.CloseUIAllDestroy;

            // An empty name skips only the main bundle; related bundles are still unloaded.
            if (uiModuleAttribute.assetBundleName != string.Empty)
            {
                Unload(uiModuleAttribute.assetBundleName, unloadAllLoadedObjects);
            }

            if (uiModuleAttribute.relevanceAssetList != null)
            {
                for (int i = 0, count = uiModuleAttribute.relevanceAssetList.Length; i < count; i++)
                {
                    Unload(uiModuleAttribute.relevanceAssetList[i], unloadAllLoadedObjects);
                }
            }
        }
    }
    #endregion

}
