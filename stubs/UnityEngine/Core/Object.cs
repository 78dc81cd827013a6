// Part of the stand-in of the Unity engine: UnityEngine.Object (fake null, Destroy, Instantiate, DontDestroyOnLoad).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Gives each object a running instance id and makes a destroyed object compare equal to null
    /// and test false, as Unity's fake null does; destruction, cloning and scene searches are
    /// passed on to the engine, the cloner and the engine's scene list.
    /// </summary>
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceId = NewId();

        internal static int NewId() { return System.Threading.Interlocked.Increment(ref s_NextId); }

        internal object ShallowCopy() { return MemberwiseClone(); }
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null)
                return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return m_InstanceId; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// The flag is ignored here, so assets are destroyed too; Unity refuses to destroy an asset
        /// unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
                return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            Transform root = go.transform.root;
            root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }

        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false); }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, false, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, false, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    list.Add(go);
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                        list.Add(c);
                }
            }
            return list.ToArray();
        }
    }
}
