// Part of the stand-in of the Unity engine: GameObject (components, activity, lookup).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{

    /// <summary>
    /// Keeps a game object's components, its own active flag and its transform, works out activity
    /// by walking the parent chain, and hands root registration, awakening and activation changes
    /// to the engine; every lookup skips components marked destroyed.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;
        internal bool m_DestroyPending;
        internal Transform m_Transform;

        /// <summary>
        /// Any value is kept here, while Unity accepts only layers 0 to 31 and reports an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept here, unlike Unity, which throws when the tag is not defined in the
        /// project's tags.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            Engine.RegisterRoot(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        // An object built by the engine itself (prefab parts); not put in the scene.
        internal GameObject(string name, bool asset, bool rectTransform, bool register)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            AttachComponent(m_Transform);
            if (register && !asset)
                Engine.RegisterRoot(this);
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                    return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                }
                return !m_Transform.root.gameObject.m_IsAsset;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object quietly ignores the call in this stub, where Unity throws a
            // MissingReferenceException.
            if (m_Destroyed || m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Engine.Activate(this);
            else if (was && !now)
                Engine.Deactivate(this);
        }

        /// <summary>
        /// This is only a string compare; Unity also reports an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return m_Transform;
            if (componentType == typeof(RectTransform))
                return EnsureRectTransform();
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && t != componentType && GetComponent(t) == null)
                        AddComponent(t);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            if (activeInHierarchy)
                Engine.Awaken(c);
            return c;
        }

        // A UI component needs a RectTransform: the plain Transform is swapped for one, as Unity does.
        internal RectTransform EnsureRectTransform()
        {
            if (m_Transform is RectTransform rt)
                return rt;
            Transform old = m_Transform;
            rt = new RectTransform();
            rt.CopyFrom(old);
            m_Components[m_Components.IndexOf(old)] = rt;
            rt.m_GameObject = this;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c.GetType().Name == type)
                    return c;
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return ComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return ComponentsInChildren(type, includeInactive).ToArray();
        }

        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            foreach (Component c in GetComponents(type))
                yield return c;
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                foreach (Component c in child.gameObject.ComponentsInChildren(type, includeInactive))
                    yield return c;
            }
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            return ComponentsInParent(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        internal IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.gameObject;
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.GetComponents(type))
                    yield return c;
            }
        }

        // Unity's GameObject.Find: a name anywhere among the active objects, or a path ("a/b/c") from a root.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in Engine.Roots())
                {
                    if (root.name != first || !root.activeInHierarchy)
                        continue;
                    if (slash < 0)
                        return root;
                    Transform t = root.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }
}
