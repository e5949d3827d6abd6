// Plain stand-in of Unity's serializer rules and of Object.Instantiate's copy (UnityEngine): which fields are data, and a deep copy of a hierarchy that remaps references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Data fields: public or [SerializeField] instance fields, not [NonSerialized], not readonly. Stand-in Objects and structs
    // (this assembly) hold the engine's own data, so there all instance fields below Component count, unless [NonSerialized].
    // Either way only fields of a type Unity can hold: primitives, enums, strings, structs, Objects, [Serializable] classes
    // (or an abstract/interface type, filled by the runtime type), arrays and List<T>; no dictionaries, no delegates.
    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly Engine = typeof(Object).Assembly;

        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(ValueType); t = t.BaseType)
            {
                bool engine = t.Assembly == Engine && (t.IsValueType || typeof(Object).IsAssignableFrom(t));
                int at = 0;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly && !engine || !IsDataType(f.FieldType)) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))) list.Insert(at++, f);
                }
            }
            return s_Fields[type] = list.ToArray();
        }

        internal static bool IsDataType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.Assembly == typeof(object).Assembly) return false;
            if (t.IsValueType) return t.Assembly == Engine || IsMarked(t);
            // Abstract and interface field types count as data here, and CopyValue later copies
            // their values by runtime type. Unity's default serializer skips such fields unless
            // they carry [SerializeReference].
            return IsMarked(t) || t.IsInterface || t.IsAbstract && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        // Marked on the type or a base (PlayMaker's own serializer keeps every FsmStateAction subclass).
        internal static bool IsMarked(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType) if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            return false;
        }

        static bool IsElementType(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsDataType(t); }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void AfterDeserialize(object o)
        {
            if (o is ISerializationCallbackReceiver r)
            {
                try { r.OnAfterDeserialize(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            return Instantiate(original, parent, worldPositionStays, null, null);
        }

        static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return CopyAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            GameObject.s_MakingAsset = true;
            try { copy = CopyTree(go, map); }
            finally { GameObject.s_MakingAsset = false; }
            copy.name = go.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c) CopyFields(c, kv.Value, map);
            // Only OnAfterDeserialize is called here, on each copy. Unity's Instantiate also calls
            // OnBeforeSerialize on the original objects first, which never happens in this stub.
            foreach (var o in map.Values.ToArray()) Serialization.AfterDeserialize(o);
            foreach (var g in copy.transform.Subtree()) g.m_IsAsset = false;
            var t = copy.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldPositionStays) { t.position = go.transform.position; t.rotation = go.transform.rotation; }
                copy.m_IsAsset = parent.gameObject.m_IsAsset;
                foreach (var g in t.Subtree()) g.m_IsAsset = copy.m_IsAsset;
            }
            else if (!copy.m_IsAsset) GameObject.s_Roots.Add(copy);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            copy.Activate();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst.SetActiveSilently(src.activeSelf);
            if (src.transform is RectTransform) dst.m_Transform.BecomeRect();
            map[src] = dst;
            foreach (var c in src.m_Components)
                map[c] = c is Transform ? dst.m_Transform : dst.AddComponentSilently(c.GetType());
            foreach (var child in src.transform.m_Children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        static Object CopyAsset(Object original)
        {
            var copy = original is Material mat ? new Material(mat) : (Object)Serialization.New(original.GetType());
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            Serialization.AfterDeserialize(copy);
            if (copy is ScriptableObject so) so.Loaded();
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Serialization.Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null [Serializable] class value stays null in the copy. Unity's serializer fills
            // such a field with a new instance instead.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (map.TryGetValue(v, out var done)) return done;
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                if (!type.IsValueType) map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && type.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (!type.IsValueType && !Serialization.IsMarked(type)) return null;
            var copy = Serialization.New(type);
            // The copy is registered before its fields are copied, so a plain object reached
            // twice, or through a cycle, maps to one shared copy built from its runtime type.
            // Unity's Instantiate gives each field its own copy, built from the field's declared
            // type, and stops at a depth limit.
            if (!type.IsValueType) map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
