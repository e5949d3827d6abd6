// Plain stand-in of UnityEngine.AssetBundle, AssetBundleManifest, AsyncOperation and its requests (UnityEngine): bundle files in the AssetLoader's JSON format; async work completes on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static readonly Dictionary<string, AssetBundle> s_Open = new Dictionary<string, AssetBundle>();
        JObject m_Assets;
        string m_Path;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        bool m_Unloaded;

        internal static AssetBundle Read(string path)
        {
            var j = JObject.Parse(File.ReadAllText(path));
            return new AssetBundle { m_Assets = j["assets"] as JObject ?? new JObject(), m_Path = path, name = Path.GetFileName(path) };
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var full = Path.GetFullPath(path);
            if (s_Open.ContainsKey(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var b = Read(full);
            s_Open[full] = b;
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(path); }

        string Key(string assetName)
        {
            if (m_Assets[assetName] != null) return assetName;
            foreach (var p in m_Assets.Properties())
                if (string.Equals(p.Name, assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(p.Name), assetName, StringComparison.OrdinalIgnoreCase)) return p.Name;
            return null;
        }

        public bool Contains(string name) { return !m_Unloaded && Key(name) != null; }
        public string[] GetAllAssetNames() { return m_Assets.Properties().Select(p => p.Name.ToLowerInvariant()).ToArray(); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (m_Unloaded) { Debug.LogError("AssetBundle " + this.name + " was unloaded"); return null; }
            var key = Key(name);
            if (key == null) return null;
            if (!m_Loaded.TryGetValue(key, out var asset) || !asset)
                m_Loaded[key] = asset = AssetLoader.Load(m_Assets[key], Path.GetFileNameWithoutExtension(key), type,
                    new AssetLoader.Context(Path.GetDirectoryName(m_Path), this));
            return AssetLoader.As(asset, type);
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type)
        {
            return m_Assets.Properties().Select(p => LoadAsset(p.Name, type)).Where(a => a != null).ToArray();
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(() => new[] { LoadAsset(name, type) }); }
        public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }
        public AssetBundleRequest LoadAllAssetsAsync(Type type) { return new AssetBundleRequest(() => LoadAllAssets(type)); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in m_Loaded.Values) if (a) a.DestroyNow();
            m_Loaded.Clear();
            m_Unloaded = true;
            s_Open.Remove(m_Path);
            m_Destroyed = true;
        }
    }

    public class AssetBundleManifest : Object
    {
        [Serializable]
        internal class Entry
        {
            public string name;
            public string hash;
            public string[] dependencies = new string[0];
        }

        [SerializeField] Entry[] bundles = new Entry[0];

        Entry Find(string name) { return bundles.FirstOrDefault(b => b.name == name); }

        public string[] GetDirectDependencies(string assetBundleName) { return (Find(assetBundleName)?.dependencies ?? new string[0]).ToArray(); }
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                var d = todo.Pop();
                if (d == assetBundleName || all.Contains(d)) continue;
                all.Add(d);
                foreach (var dd in GetDirectDependencies(d)) todo.Push(dd);
            }
            return all.ToArray();
        }
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            var e = Find(assetBundleName);
            if (e == null) return new Hash128();
            if (!string.IsNullOrEmpty(e.hash)) return Hash128.Parse(e.hash);
            // With no stored hash, the value comes from the MD5 of the bundle name, and the last
            // word's low bit is set so the hash is never all zero; Unity computes bundle hashes
            // from the bundle's contents at build time.
            var md5 = MD5.HashData(Encoding.UTF8.GetBytes(e.name));
            return new Hash128(BitConverter.ToUInt32(md5, 0), BitConverter.ToUInt32(md5, 4), BitConverter.ToUInt32(md5, 8), BitConverter.ToUInt32(md5, 12) | 1);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly int m_StartFrame;
        bool m_Done;
        Action<AsyncOperation> m_Completed;

        internal AsyncOperation()
        {
            m_StartFrame = Time.frameCount;
            PlayerLoop.s_Operations.Add(this);
        }

        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress is only 0 or 1 here, while Unity's operations report intermediate progress
        /// while they load.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (m_Done) return;
            PlayerLoop.s_Operations.Remove(this);
            try { Work(); } catch (Exception e) { Debug.LogException(e); }
            m_Done = true;
            m_Completed?.Invoke(this);
        }

        internal virtual void Work() { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly string m_Path;
        AssetBundle m_Bundle;
        internal AssetBundleCreateRequest(string path) { m_Path = path; }
        internal override void Work() { m_Bundle = AssetBundle.LoadFromFile(m_Path); }
        public AssetBundle assetBundle { get { Complete(); return m_Bundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Func<Object[]> m_Load;
        Object[] m_Assets = new Object[0];
        internal AssetBundleRequest(Func<Object[]> load) { m_Load = load; }
        internal override void Work() { m_Assets = m_Load(); }
        public Object asset { get { Complete(); return m_Assets.FirstOrDefault(); } }
        public Object[] allAssets { get { Complete(); return m_Assets; } }
    }
}
