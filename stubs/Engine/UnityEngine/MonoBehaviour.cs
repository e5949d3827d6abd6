// Plain stand-in of UnityEngine.MonoBehaviour (UnityEngine): coroutines; messages are found by reflection (Messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            PlayerLoop.s_Coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) c.Stop(); }
    }

    // Finds and calls the messages (Awake, Update, OnTriggerEnter2D...) that a component declares, public or not, inherited or not.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (s_Cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.ContainsGenericParameters) { m = mi; break; }
            return s_Cache[key] = m;
        }

        internal static bool Call(object c, string name) { return Invoke(c, Find(c.GetType(), name, 0), null); }

        internal static bool Send(object c, string name, object arg)
        {
            var m = Find(c.GetType(), name, 1);
            if (m != null && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) return Invoke(c, m, new[] { arg });
            return Invoke(c, Find(c.GetType(), name, 0), null);
        }

        static bool Invoke(object c, MethodInfo m, object[] args)
        {
            if (m == null) return false;
            try
            {
                var r = m.Invoke(c, args);
                // Any message that returns an IEnumerator is run as a coroutine here, Update and
                // LateUpdate included, while Unity does this only for messages such as Start and
                // the collision and trigger messages and reports an error for an Update coroutine.
                if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            return true;
        }
    }
}
