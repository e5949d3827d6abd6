// Plain stand-in of UnityEngine.Resources (UnityEngine): <AppContext.BaseDirectory>/Resources/<name>.json read once by the AssetLoader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!s_Loaded.TryGetValue(path, out var asset) || !asset)
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file)) return null;
                s_Loaded[path] = asset = AssetLoader.Load(JToken.Parse(File.ReadAllText(file)), Path.GetFileName(path), systemTypeInstance,
                    new AssetLoader.Context(AssetLoader.DefaultDirectory, null));
            }
            return AssetLoader.As(asset, systemTypeInstance);
        }

        /// <summary>
        /// Unloads nothing in this stub, unlike Unity, which frees assets no longer referenced;
        /// entries cached in s_Loaded stay.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
