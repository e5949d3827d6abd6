/*
 * Wraps one Unity AssetBundle with its name and a loaded flag, and lets callers who arrive while
 * it is still loading wait on a lazily created subject. AssetBundleMgr creates the wrapper empty
 * and later passes in the loaded bundle through SetAssetBundle. That call sets loadEnd, pushes the
 * wrapper once to any waiters, then drops the subject. Sync and async asset reads check Contains
 * first and fail, with an exception or an errored observable, when the name is not in the bundle.
 */
using System;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// AssetBundle 资源包
/// </summary>
public class GameAssetBundle
{

    public readonly string assetBundleName;
    /// <summary>
    /// Created on the first Getsubject call and set back to null once it has fired, so only waiters
    /// who subscribed before loading finished receive the wrapper from it.
    /// </summary>
    private Subject<GameAssetBundle> subject;

    public GameAssetBundle(string assetBundleName)
    {
        this.assetBundleName = assetBundleName;
    }

    /// <summary>
    /// Becomes true in SetAssetBundle whatever bundle is passed, null included.
    /// </summary>
    public bool loadEnd { get; private set; }

    /// <summary>
    /// 资源包
    /// </summary>
    public AssetBundle AssetBundle { get; private set; }

    public Subject<GameAssetBundle> Getsubject()
    {
        if (subject == null)
        {
            subject = new Subject<GameAssetBundle>();
        }
        return subject;
    }


    /// <summary>
    /// Emits this wrapper and then completes, so each subscriber sees exactly one value; with no
    /// waiters it does nothing.
    /// </summary>
    public void SubjectAssetBundle()
    {
        if (subject != null)
        {
            subject.OnNext(this);
            subject.OnCompleted();
            subject = null;
        }
    }

    /// <summary>
    /// 判断AssetBundle是否存在该文件
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public bool Contains(string assetName)
    {
        if (AssetBundle != null)
        {
            return AssetBundle.Contains(assetName);
        }
        return false;
    }

    /// <summary>
    /// 获取路径
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public string GetPath(string assetName)
    {
        if (AssetBundle != null)
        {
            // Compares the name, ignoring case, with each full asset path's file name without
            // extension; e.g. "Hero" matches "assets/ui/hero.prefab". It returns null when nothing
            // matches, and an empty string only when no bundle is set.
            var path = Array.Find(AssetBundle.GetAllAssetNames(), (findName) =>
             {
                 var name = Path.GetFileNameWithoutExtension(findName).ToLower();
                 assetName = assetName.ToLower();
                 return assetName == name;
             });

            return path;
        }
        return string.Empty;
    }

    #region 加载AssetBundle

    /// <summary>
    /// 设置AssetBundle
    /// </summary>
    /// <param name="assetBundle"></param>
    public void SetAssetBundle(AssetBundle assetBundle)
    {
        this.AssetBundle = assetBundle;
        loadEnd = true;
        SubjectAssetBundle();
    }

    /// <summary>
    /// 加载AssetBundle
    /// </summary>
    /// <param name="path"></param>
    public void LoadAssetBundle(string path)
    {
        SetAssetBundle(AssetBundle.LoadFromFile(path));
    }

    #endregion

    /// <summary>
    /// Goes through AssetBundleMgr so the map entry is removed as well; it does nothing when no
    /// bundle is held.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects)
    {
        if (AssetBundle != null)
        {
            AssetBundleMgr.Unload(assetBundleName, unloadAllLoadedObjects);
        }
    }

    #region 加载资源文件

    public T LoadAsset<T>(string name) where T : UnityEngine.Object
    {
        return LoadAsset(name, typeof(T)) as T;
    }

    /// <summary>
    /// Returns a clone; the prefab itself stays in the bundle.
    /// </summary>
    public GameObject LoadAsset(string assetName)
    {
        var asset = LoadAsset(assetName, typeof(GameObject));
        return UnityEngine.Object.Instantiate(asset) as GameObject;
    }

    /// <summary>
    /// Contains guards the read, so a wrong name, or a wrapper with no bundle, throws
    /// AmbiguousMatchException naming the bundle, asset and type.
    /// </summary>
    public UnityEngine.Object LoadAsset(string assetName, Type type)
    {
        if (!Contains(assetName))
        {
            throw new System.Reflection.AmbiguousMatchException("资源不存在   AssetBundleName:     " + assetBundleName + "     assetName:     " + assetName + "     type:     " + type);
        }
        return AssetBundle.LoadAsset(assetName, type);
    }

    public T[] LoadAllAssets<T>() where T : UnityEngine.Object
    {
        return AssetBundle.LoadAllAssets<T>();
    }

    public UnityEngine.Object[] LoadAllAssets()
    {
        return AssetBundle.LoadAllAssets();
    }

    #endregion

    #region 异步加载资源文件

    /// <summary>
    /// Filters the loaded objects by runtime type with OfType.
    /// </summary>
    public IObservable<T[]> LoadAllAssetsAsync<T>(Progress<float> progress = null) where T : UnityEngine.Object
    {
        return AssetBundle.LoadAllAssetsAsync<T>().AsAsyncOperationObservable(progress)
            .Select((assets) => assets.allAssets.OfType<T>().ToArray());
    }

    public IObservable<UnityEngine.Object[]> LoadAllAssetsAsync(Progress<float> progress = null)
    {
        return AssetBundle.LoadAllAssetsAsync().AsAsyncOperationObservable(progress)
            .Select(assets => assets.allAssets);
    }

    /// <summary>
    /// A missing asset yields an AsyncSubject already in error, so subscribers get OnError right
    /// away; otherwise the request's asset is cast, giving null if it is not a T.
    /// </summary>
    public IObservable<T> LoadAssetAsync<T>(string assetName, Progress<float> progress = null) where T : UnityEngine.Object
    {
        if (!Contains(assetName))
        {
            var subject = new AsyncSubject<T>();
            subject.OnError(new Exception("资源不存在   AssetBundleName:     " + assetBundleName + "     assetName:     " + assetName + "     type:     " + typeof(T)));
            return subject;
        }
        return AssetBundle.LoadAssetAsync<T>(assetName).AsAsyncOperationObservable(progress)
            .Select((assetBundleRequest) => assetBundleRequest.asset as T);
    }

    public IObservable<UnityEngine.Object> LoadAssetAsync(Type type, string assetName, Progress<float> progress = null)
    {
        if (!Contains(assetName))
        {
            var subject = new AsyncSubject<UnityEngine.Object>();
            subject.OnError(new Exception("资源不存在   AssetBundleName:     " + assetBundleName + "     assetName:     " + assetName + "     type:     " + type));
            return subject;
        }
        return AssetBundle.LoadAssetAsync(assetName, type).AsAsyncOperationObservable(progress)
            .Select((assetBundleRequest) => assetBundleRequest.asset);
    }

    public IObservable<GameObject> LoadAssetAsync(string assetName, Progress<float> progress = null)
    {
        return LoadAssetAsync<GameObject>(assetName, progress)
            .Select(UnityEngine.Object.Instantiate);
    }

    #endregion
}
