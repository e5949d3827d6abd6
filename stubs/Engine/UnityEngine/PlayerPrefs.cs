// Plain stand-in of UnityEngine.PlayerPrefs (UnityEngine): typed keys kept in one JSON file, <persistentDataPath>/PlayerPrefs.json, re-read when that folder changes.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static JObject s_Prefs;
        static string s_Path;

        static JObject Prefs
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Prefs == null || path != s_Path)
                {
                    s_Path = path;
                    s_Prefs = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                }
                return s_Prefs;
            }
        }

        static JToken Get(string key, JTokenType type)
        {
            var v = Prefs[key];
            return v != null && v.Type == type ? v : null;
        }

        static void Set(string key, JToken value) { Prefs[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue) { var v = Get(key, JTokenType.Integer); return v != null ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, JTokenType.Float); return v != null ? (float)v : defaultValue; }
        /// <summary>
        /// Every change is written to the file at once, while Unity's PlayerPrefs keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { var v = Get(key, JTokenType.String); return v != null ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue((double)value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value ?? "")); }
        public static bool HasKey(string key) { return Prefs[key] != null; }
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.RemoveAll(); Save(); }

        public static void Save()
        {
            var p = Prefs;
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, p.ToString(Formatting.Indented));
        }
    }
}
