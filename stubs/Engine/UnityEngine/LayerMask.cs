// Plain stand-in of UnityEngine.LayerMask (UnityEngine): Unity's built-in layers plus the user layers of <AppContext.BaseDirectory>/ProjectSettings/TagManager.json.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static string[] s_Names;
        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        static string[] Names
        {
            get
            {
                if (s_Names != null) return s_Names;
                var names = new string[32];
                names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
                var path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.json");
                if (File.Exists(path) && JObject.Parse(File.ReadAllText(path))["layers"] is JObject layers)
                    foreach (var p in layers.Properties()) names[int.Parse(p.Name)] = (string)p.Value;
                return s_Names = names;
            }
        }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Names[layer] ?? "" : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
