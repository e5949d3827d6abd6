// Plain stand-in of Unity's asset data (UnityEngine): the one text format of bundles, prefabs and Resources, read into Objects.
//
// FORMAT (JSON).
//   Bundle file <name>.u3d:   {"assets": {"<assetName>": <asset>, ...}}
//   Resources/<name>.json:    <asset>
//   <asset> is one of
//     a prefab:        {"name": "Root", "active": true, "tag": "Untagged", "layer": 0 | "LayerName",
//                       "components": [{"type": "ShortOrFullTypeName", "enabled": true, <field>: <value>, ...}, ...],
//                       "children": [<prefab>, ...]}            (a prefab is known by "components" or "children")
//                      The Transform is always there; {"type": "Transform"|"RectTransform", "localPosition": [x,y,z],
//                      "localEulerAngles": [x,y,z], "localScale": [x,y,z], "sizeDelta": [w,h], "pivot": [x,y], ...} sets it.
//     a typed asset:   {"type": "GameConfig", <field>: <value>, ...}   (ScriptableObject, AssetBundleManifest, Material...);
//                      {"$type": ...} instead where the asset has a field named "type" of its own
//     a placeholder:   {"type": "Sprite"}, {"type": "AudioClip", "length": 1.5}: blank art named after its asset.
//   <field> is a data field by Unity's rules (Serialization.cs), also "name" where an Object declares that field (ElementTalentWin,
//   AttackSkill); on stand-in types also a settable property ("sprite",
//   "color", "enabled", "size", "isTrigger"...). <value> is:
//     number, string, bool; enum by name ("A, B" for flags) or number;
//     Vector2/3/4 as [x,y(,z,w)] or {"x":..}; Quaternion as [x,y,z] Euler degrees or [x,y,z,w]; Color as [r,g,b(,a)] or "#RRGGBB(AA)";
//     Rect as [x,y,w,h]; LayerMask as a number or ["LayerName", ...]; arrays and List<T> as arrays;
//     [Serializable] classes and structs as objects of their fields; where the declared type is abstract, an interface or a
//     base class: {"$type": "ShortOrFullTypeName", <fields>};
//     UnityEngine.Object references as strings: "#" = the prefab root, "#A/B/C" = the object at that path under the root
//     (a Component field takes that object's component of the field's type), "@bundle/asset" = an asset of that bundle
//     (file <bundle> or <bundle>.u3d beside the bundle being read; "@asset" = the same bundle); an asset missing there that
//     is art (a stand-in asset type) is a blank placeholder with that name; or an inline typed asset {"type": "AnimationClip", ...}.
//   A prefab loads as an inactive template outside the scene (no messages); Instantiate copies it into the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class AssetLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly Dictionary<string, AssetBundle> s_Hidden = new Dictionary<string, AssetBundle>();
        static bool s_TriedGame;

        // Reads one asset (prefab, typed asset or placeholder); "@bundle/asset" references are looked for in bundleDirectory
        // (default: <streamingAssetsPath>/AssetBundles).
        public static Object Load(string json, string name = null, string bundleDirectory = null)
        {
            return Load(JToken.Parse(json), name, typeof(Object), new Context(bundleDirectory ?? DefaultDirectory, null));
        }

        internal static string DefaultDirectory { get { return Path.Combine(Application.streamingAssetsPath, "AssetBundles"); } }

        // The asset as the type asked for: itself, or that component of a prefab's root.
        internal static Object As(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        internal sealed class Context
        {
            internal readonly string m_Dir;
            internal readonly AssetBundle m_Bundle;
            internal GameObject m_Root;
            internal Context(string dir, AssetBundle bundle) { m_Dir = dir; m_Bundle = bundle; }
        }

        internal static Object Load(JToken json, string name, Type wanted, Context ctx)
        {
            if (!(json is JObject j)) throw new FormatException("An asset must be a JSON object: " + name);
            if (j["components"] != null || j["children"] != null || (string)j["type"] == "GameObject")
                return BuildPrefab(j, name, ctx);
            var typeName = (string)(j["$type"] ?? j["type"]);
            var type = typeName != null ? FindType(typeName, typeof(Object)) : wanted;
            if (type == null || type.IsAbstract) throw new FormatException("Unknown asset type '" + typeName + "' of " + name);
            var obj = (Object)Serialization.New(type);
            obj.name = (string)j["name"] ?? name ?? "";
            Populate(obj, j, ctx);
            Serialization.AfterDeserialize(obj);
            if (obj is ScriptableObject so) so.Loaded();
            return obj;
        }

        static GameObject BuildPrefab(JObject j, string name, Context ctx)
        {
            var fills = new List<(object, JObject)>();
            GameObject root;
            GameObject.s_MakingAsset = true;
            try { root = BuildTree(j, name, fills); }
            finally { GameObject.s_MakingAsset = false; }
            ctx = new Context(ctx.m_Dir, ctx.m_Bundle) { m_Root = root };
            foreach (var (c, cj) in fills) Populate(c, cj, ctx);
            foreach (var (c, _) in fills) Serialization.AfterDeserialize(c);
            return root;
        }

        static GameObject BuildTree(JObject j, string name, List<(object, JObject)> fills)
        {
            var go = new GameObject((string)j["name"] ?? name ?? "GameObject");
            go.SetActiveSilently((bool?)j["active"] ?? true);
            go.tag = (string)j["tag"] ?? "Untagged";
            var layer = j["layer"];
            go.layer = layer == null ? 0 : layer.Type == JTokenType.String ? LayerMask.NameToLayer((string)layer) : (int)layer;
            foreach (JObject cj in (j["components"] as JArray ?? new JArray()))
            {
                var type = FindType((string)cj["type"], typeof(Component));
                if (type == null) { Debug.LogError("Unknown component type '" + cj["type"] + "' in prefab " + go.name); continue; }
                fills.Add((go.AddComponentSilently(type), cj));
            }
            foreach (var c in go.m_Components.ToArray())
                foreach (RequireComponent req in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                        if (t != null && !t.IsAbstract && go.GetComponent(t) == null) go.AddComponentSilently(t);
            foreach (JObject cj in (j["children"] as JArray ?? new JArray()))
            {
                var child = BuildTree(cj, null, fills);
                child.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(child.m_Transform);
            }
            return go;
        }

        internal static void Populate(object target, JObject j, Context ctx)
        {
            var type = target.GetType();
            var fields = Serialization.Fields(type);
            foreach (var p in j.Properties())
            {
                if (p.Name == "$type" || (p.Name == "type" && j["$type"] == null || p.Name == "name" && !fields.Any(x => x.Name == "name")) && target is Object) continue;
                var f = fields.FirstOrDefault(x => x.Name == p.Name) ?? fields.FirstOrDefault(x => x.Name == "<" + p.Name + ">k__BackingField");
                if (f != null) { f.SetValue(target, Read(p.Value, f.FieldType, ctx)); continue; }
                var prop = type.Assembly == Serialization.Engine ? type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                var set = prop?.GetSetMethod(true);
                if (set != null) set.Invoke(target, new[] { Read(p.Value, prop.PropertyType, ctx) });
                else Debug.LogWarning("No field '" + p.Name + "' in " + type.Name);
            }
        }

        static object Read(JToken v, Type type, Context ctx)
        {
            if (v == null || v.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return v.Type == JTokenType.String ? (string)v : v.ToString();
            if (type.IsEnum)
                return v.Type == JTokenType.String ? Enum.Parse(type, (string)v, true) : Enum.ToObject(type, (long)v);
            if (type.IsPrimitive) return v.ToObject(type);
            if (typeof(Object).IsAssignableFrom(type)) return ReadReference(v, type, ctx);
            if (type == typeof(LayerMask))
                return (LayerMask)(v is JArray names ? LayerMask.GetMask(names.Select(n => (string)n).ToArray()) : (int)v);
            if (v is JArray arr)
            {
                if (type.IsArray)
                {
                    var et = type.GetElementType();
                    var a = Array.CreateInstance(et, arr.Count);
                    for (int i = 0; i < arr.Count; i++) a.SetValue(Read(arr[i], et, ctx), i);
                    return a;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var et = type.GetGenericArguments()[0];
                    var l = (IList)Activator.CreateInstance(type);
                    foreach (var e in arr) l.Add(Read(e, et, ctx));
                    return l;
                }
                return ReadNumbers(arr.Select(x => (float)x).ToArray(), type);
            }
            if (type == typeof(Color) && v.Type == JTokenType.String)
            {
                var hex = ((string)v).TrimStart('#');
                float C(int i) { return i * 2 < hex.Length ? int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f : 1f; }
                return new Color(C(0), C(1), C(2), C(3));
            }
            if (v is JObject o)
            {
                var actual = type;
                var tn = (string)o["$type"];
                if (tn != null) actual = FindType(tn, type) ?? throw new FormatException("Unknown type '" + tn + "' for " + type.Name);
                if (actual.IsAbstract || actual.IsInterface) throw new FormatException("Abstract type " + type.Name + " needs a \"$type\"");
                var obj = Serialization.New(actual);
                Populate(obj, o, ctx);
                Serialization.AfterDeserialize(obj);
                return obj;
            }
            return v.ToObject(type);
        }

        static object ReadNumbers(float[] n, Type type)
        {
            float N(int i) { return i < n.Length ? n[i] : 0f; }
            if (type == typeof(Vector2)) return new Vector2(N(0), N(1));
            if (type == typeof(Vector3)) return new Vector3(N(0), N(1), N(2));
            if (type == typeof(Vector4)) return new Vector4(N(0), N(1), N(2), N(3));
            if (type == typeof(Color)) return new Color(N(0), N(1), N(2), n.Length > 3 ? n[3] : 1f);
            if (type == typeof(Rect)) return new Rect(N(0), N(1), N(2), N(3));
            if (type == typeof(Quaternion)) return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(N(0), N(1), N(2));
            throw new FormatException("A JSON array cannot be read as " + type.Name);
        }

        static Object ReadReference(JToken v, Type type, Context ctx)
        {
            if (v is JObject inline) return Load(inline, null, type, ctx);
            var s = (string)v;
            if (s.StartsWith("#"))
            {
                if (ctx.m_Root == null) throw new FormatException("'" + s + "' is only valid inside a prefab");
                var t = s.Length == 1 ? ctx.m_Root.transform : ctx.m_Root.transform.Find(s.Substring(1));
                if (t == null) { Debug.LogError("No object '" + s + "' in prefab " + ctx.m_Root.name); return null; }
                return As(t.gameObject, type);
            }
            if (!s.StartsWith("@")) throw new FormatException("A reference is \"#path\" or \"@bundle/asset\": " + s);
            var body = s.Substring(1);
            int slash = body.IndexOf('/');
            string bundle = slash < 0 ? null : body.Substring(0, slash), asset = slash < 0 ? body : body.Substring(slash + 1);
            var b = bundle == null ? ctx.m_Bundle : FindBundle(bundle, ctx.m_Dir);
            var found = b != null && b.Contains(asset) ? b.LoadAsset(asset, type) : null;
            if (found != null) return found;
            if (IsArt(type)) return Placeholder(type, asset);
            Debug.LogError("Missing asset " + s + " (" + type.Name + ")");
            return null;
        }

        static AssetBundle FindBundle(string bundle, string dir)
        {
            var open = AssetBundle.s_Open.Values.FirstOrDefault(b => b.name == bundle || b.name == bundle + ".u3d");
            if (open != null) return open;
            var path = Path.Combine(dir, bundle);
            if (!File.Exists(path)) path += ".u3d";
            if (!File.Exists(path)) return null;
            path = Path.GetFullPath(path);
            if (!s_Hidden.TryGetValue(path, out var hidden)) s_Hidden[path] = hidden = AssetBundle.Read(path);
            return hidden;
        }

        static bool IsArt(Type t)
        {
            return t.Assembly == Serialization.Engine && !t.IsAbstract && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject);
        }

        internal static Object Placeholder(Type type, string name)
        {
            var o = (Object)Serialization.New(type);
            o.name = name;
            if (o is ScriptableObject so) so.Loaded();
            return o;
        }

        // Finds a type by full or short name in the loaded assemblies, preferring ones assignable to baseType.
        public static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var key = baseType.FullName + "|" + name;
            if (s_Types.TryGetValue(key, out var found)) return found;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } });
            var matches = all.Where(t => (t.FullName == name || t.Name == name) && baseType.IsAssignableFrom(t)).ToList();
            found = matches.FirstOrDefault(t => t.FullName == name) ?? matches.FirstOrDefault(t => t.Assembly.GetName().Name == "Assembly-CSharp") ?? matches.FirstOrDefault();
            if (found == null && !s_TriedGame)
            {
                s_TriedGame = true;
                try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { return null; }
                return FindType(name, baseType);
            }
            if (found != null) s_Types[key] = found;
            return found;
        }
    }
}
