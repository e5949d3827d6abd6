// Plain stand-in of UnityEngine.Events (uGUI): UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so Instantiate does not copy them (as in Unity).
        [NonSerialized] private List<Delegate> m_Calls;

        protected List<Delegate> calls
        {
            get { return m_Calls ?? (m_Calls = new List<Delegate>()); }
        }

        protected void Add(Delegate call)
        {
            if (call != null)
                calls.Add(call);
        }

        protected void Remove(Delegate call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        /// <summary>
        /// Only runtime listeners run here. Unity's UnityEvent also invokes the persistent calls
        /// set up in the Inspector, which this stub neither stores nor calls.
        /// </summary>
        public void Invoke()
        {
            foreach (var call in calls.ToArray())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray())
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
