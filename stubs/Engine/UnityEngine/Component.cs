// Plain stand-in of UnityEngine.Component and Behaviour (UnityEngine): lookups on the owner and the Awake/OnEnable/Start/OnDisable/OnDestroy life cycle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnableSent, m_Started;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        internal virtual bool IsEnabled { get { return true; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        // The owner became active in the hierarchy (or this was added to an active owner).
        internal void OnActivated()
        {
            if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                Messages.Call(this, "Awake");
                if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            }
            if (IsEnabled) SendEnable();
        }

        internal void OnDeactivated() { if (m_EnableSent) SendDisable(); }

        internal void SendEnable()
        {
            if (m_EnableSent) return;
            m_EnableSent = true;
            PlayerLoop.Register(this);
            Messages.Call(this, "OnEnable");
        }

        internal void SendDisable()
        {
            if (!m_EnableSent) return;
            m_EnableSent = false;
            PlayerLoop.Unregister(this);
            if (this is MonoBehaviour mb && !m_GameObject.activeInHierarchy) mb.StopAllCoroutines();
            Messages.Call(this, "OnDisable");
        }

        internal void DestroyComponent()
        {
            if (m_Destroyed) return;
            if (m_EnableSent) SendDisable();
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
            if (m_Awoken) Messages.Call(this, "OnDestroy");
            m_Destroyed = true;
            m_GameObject.m_Components.Remove(this);
        }

        internal override void DestroyNow()
        {
            // Destroying a Transform destroys its whole GameObject in this stub, unlike Unity,
            // which refuses to destroy a Transform and logs an error.
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            DestroyComponent();
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy || !m_Awoken) return;
                if (value) SendEnable(); else SendDisable();
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_EnableSent && !m_Destroyed; } }
        internal override bool IsEnabled { get { return m_Enabled; } }
    }
}
