/*
 * Keeps per-prefab lists of inactive instances, keyed by the prefab's instance ID, so objects are
 * reused instead of instantiated again. Prewarm creates and fills a pool. Get takes an instance
 * out and activates it, and Add deactivates one and puts it back, but only into a pool that
 * already exists. Every pooled object hangs under one shared parent node that is created on demand
 * and survives scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool
{
    static Transform parentNode
    {
        get
        {
            // Unity's overloaded null check is also true once the node has been destroyed, so it
            // is recreated after Clear or an outside Destroy.
            if (_parentNode == null)
            {
                var node = new GameObject("PoolParent");
                UnityEngine.Object.DontDestroyOnLoad(node);
                _parentNode = node.transform;
            }
            return _parentNode;
        }
    }
    static Transform _parentNode;

    static Dictionary<int, List<GameObject>> pools = new Dictionary<int, List<GameObject>>();

    public static int GetPoolId(GameObject prefab) { return prefab.GetInstanceID(); }

    public static void Prewarm(GameObject prefab, int size = 10)
    {
        UnityEngine.Profiling.Profiler.BeginSample("GameObjectPool.Prewarm");
        int poolId = GetPoolId(prefab);

        List<GameObject> pool;
        if (!pools.TryGetValue(poolId, out pool))
        {
            pool = new List<GameObject>();
            pools[poolId] = pool;
        }

        // Tops the pool up to size rather than adding size: a pool holding 3 with size 10 gets 7
        // new instances, and one holding 12 gets none.
        size -= pool.Count;
        for (var i = 0; i < size; i++)
        {
            UnityEngine.Profiling.Profiler.BeginSample("GameObjectPool.Instantiate");
            var go = GameObject.Instantiate(prefab);
            UnityEngine.Profiling.Profiler.EndSample();
            go.SetActive(false);
            go.transform.parent = parentNode;
            pool.Add(go);
        }
        UnityEngine.Profiling.Profiler.EndSample();
    }

    public static void Remove(int poolId)
    {
        List<GameObject> pool;
        if (pools.TryGetValue(poolId, out pool))
        {
            foreach (var go in pool)
            {
                go.SetActive(true);
                UnityEngine.Object.Destroy(go);
            }
            pools.Remove(poolId);
        }
    }

    public static void Clear()
    {
        // Destroying the parent destroys every child under it, including handed-out instances a
        // caller has not reparented, since Get leaves the parent unchanged.
        if (_parentNode != null) UnityEngine.Object.Destroy(_parentNode.gameObject);
        _parentNode = null;
        pools.Clear();
    }
    /// <summary>
    /// 将一个对象放回对象池
    /// </summary>
    public static bool Add(GameObject prefab, GameObject go)
    {
        return Add(GetPoolId(prefab), go);
    }

    public static bool Add(int poolId, GameObject go)
    {
        List<GameObject> pool;
        // With no pool for the id, the object is left untouched and false is returned, so the
        // caller still owns it.
        if (pools.TryGetValue(poolId, out pool))
        {
            go.SetActive(false);
            go.transform.parent = parentNode;
            pool.Add(go);
            return true;
        }

        return false;
    }

    public static GameObject Get(GameObject prefab) { return Get(GetPoolId(prefab)); }

    public static GameObject Get(int poolId)
    {
        List<GameObject> pool;
        if (pools.TryGetValue(poolId, out pool) && pool.Count > 0)
        {
            // Example: a pool [A, B, C] returns A and leaves [C, B].
            var ret = pool[0];
            // fast remove which does not maintain the order
            pool[0] = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            ret.SetActive(true);
            return ret;
        }

        // An empty or unknown pool gives null; nothing is instantiated on demand.
        return null;
    }
}
