// Part of the stand-in of the Unity engine: Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Component hands its name, tag and component lookups to the GameObject it is attached to, and
    /// its name falls back to its own when it has no GameObject. Behaviour keeps an enabled flag.
    /// Once the behaviour has been awoken, a change to that flag that flips isActiveAndEnabled is
    /// passed to Engine to enable or disable the behaviour.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Live;     // OnEnable called, OnDisable not yet
        internal bool m_Started;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject?.m_Transform; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }

        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }

        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }

        public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }

        public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }

        public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }

        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }

        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                bool was = isActiveAndEnabled;
                m_Enabled = value;
                if (m_GameObject == null || !m_Awoken)
                    return;
                if (!was && isActiveAndEnabled)
                    Engine.EnableBehaviour(this);
                else if (was && !isActiveAndEnabled)
                    Engine.DisableBehaviour(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
