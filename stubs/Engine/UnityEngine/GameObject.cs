// Plain stand-in of UnityEngine.GameObject (UnityEngine): components, active state, tags, layers, lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static bool s_MakingAsset;

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_IsAsset;
        bool m_Active = true;

        public GameObject() : this("GameObject") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = s_MakingAsset;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!m_IsAsset) s_Roots.Add(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is accepted as a layer here, unlike Unity, which only allows layers 0 to 31
        /// and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set as a tag here, unlike Unity, which throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && !m_IsAsset && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == m_Active) return;
            bool was = activeInHierarchy;
            m_Active = value;
            bool now = activeInHierarchy;
            if (was != now) ActivationChanged(now);
        }

        internal void SetActiveSilently(bool value) { m_Active = value; }

        internal void ActivationChanged(bool now)
        {
            if (now) Activate();
            else Deactivate();
        }

        // Awake and OnEnable for every component of this active subtree, parents first.
        internal void Activate()
        {
            if (!activeInHierarchy) return;
            foreach (var c in m_Components.ToArray()) c.OnActivated();
            foreach (var t in m_Transform.m_Children.ToArray()) if (t.m_GameObject.m_Active) t.m_GameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in m_Components.ToArray()) c.OnDeactivated();
            foreach (var t in m_Transform.m_Children.ToArray()) if (t.m_GameObject.m_Active) t.m_GameObject.Deactivate();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            // DisallowMultipleComponent is not checked in this stub, so a second such component is
            // added, unlike Unity, which refuses it and returns null.
            if (componentType.IsAbstract) { Debug.LogError("Cannot add abstract component " + componentType.Name); return null; }
            var c = AddComponentSilently(componentType);
            if (!(c is Transform) && activeInHierarchy) c.OnActivated();
            return c;
        }

        internal Component AddComponentSilently(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType == typeof(RectTransform) && !(m_Transform is RectTransform) ? m_Transform.BecomeRect() : m_Transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            c.name = name;
            m_Components.Add(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return ComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !(m_IsAsset ? m_Active : activeInHierarchy)) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var t in m_Transform.m_Children.ToArray())
                foreach (var c in t.m_GameObject.ComponentsInChildren(type, includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) { return ComponentsInParent(type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

        IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy || m_IsAsset)
                    foreach (var c in t.m_GameObject.GetComponents(type)) yield return c;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled && !mb.m_Destroyed)
                    received |= Messages.Send(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in AllInScene())
            {
                if (!go.activeInHierarchy) continue;
                var t = go.m_Transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.m_Parent; i--; }
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return AllInScene().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal static IEnumerable<GameObject> AllInScene()
        {
            foreach (var r in s_Roots.ToArray())
                foreach (var g in r.m_Transform.Subtree()) yield return g;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (var t in m_Transform.m_Children.ToArray()) t.m_GameObject.DestroyNow();
            foreach (var c in m_Components.ToArray()) c.DestroyComponent();
            m_Destroyed = true;
            if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
            s_Roots.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
