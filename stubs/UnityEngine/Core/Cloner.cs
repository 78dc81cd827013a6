// Part of the stand-in of the Unity engine: Instantiate's copy (a new hierarchy; serialized values copied, references into the copy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies an object the way Instantiate does. For a GameObject or component, Clone walks the
    /// source hierarchy and builds a parallel one, noting each source object against its copy in a
    /// reference-keyed map. It then copies the serialized fields of every component except
    /// transforms, and any reference to an object inside the source tree is pointed at that
    /// object's copy. Finally it parents the copy, places it, activates it if it is active in the
    /// hierarchy, and returns the copy that matches the original. Any other object goes through
    /// CloneAsset instead. SerializedFields caches its per-type field lists under a lock.
    /// </summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], not delegates.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                    && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                            continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                            list.Add(f);
                    }
                }
                FieldInfo[] result = list.ToArray();
                s_Fields[type] = result;
                return result;
            }
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable && !t.IsArray
                && !(t.IsGenericType && !(t.Namespace ?? "").StartsWith("UnityEngine", StringComparison.Ordinal))
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            return Clone(original, parent, worldPositionStays, null, null);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> p in map.ToArray())
            {
                if (p.Key is Component c && !(c is Transform))
                    CopyFields(c, p.Value, map);
            }
            copy.name = source.name + "(Clone)";

            Transform t = copy.transform;
            Vector3 worldPos = source.transform.position;
            Quaternion worldRot = source.transform.rotation;
            t.m_Parent = parent;
            if (parent != null)
                parent.m_Children.Add(t);
            else
                Engine.RegisterRoot(copy);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (worldPositionStays && parent != null)
            {
                t.position = worldPos;
                t.rotation = worldRot;
            }
            if (copy.activeInHierarchy)
                Engine.Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false, source.transform is RectTransform, false);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform srt)
                ((RectTransform)t).CopyRectValues(srt);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                    ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.AttachComponent(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (IsSerializedType(f.FieldType, true))
                    f.SetValue(to, CopyValue(f.FieldType, f.GetValue(from), map, 0));
            }
        }

        // The types Unity serializes: values, strings, engine objects, [Serializable] classes, and one level of array/List<> of them.
        static bool IsSerializedType(Type t, bool container)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t))
                return true;
            if (!container)
                return false;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializedType(t.GetElementType(), false);
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializedType(t.GetGenericArguments()[0], false);
        }

        // A copy of a serialized value: engine objects are remapped into the copy (others kept), arrays, lists
        // and [Serializable] objects are copied.
        static object CopyValue(Type type, object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || type.IsValueType || v is string)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (type.IsArray)
            {
                Array a = (Array)v;
                Type et = type.GetElementType();
                Array na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                    na.SetValue(CopyValue(et, a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list)
            {
                Type et = type.GetGenericArguments()[0];
                IList nl = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    nl.Add(CopyValue(et, item, map, depth + 1));
                return nl;
            }
            if (depth > 8)
                return null;
            object nv = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (IsSerializedType(f.FieldType, true))
                    f.SetValue(nv, CopyValue(f.FieldType, f.GetValue(v), map, depth + 1));
            }
            return nv;
        }

        // An asset (Sprite, Texture2D, ScriptableObject, ...): a copy of the same kind.
        static Object CloneAsset(Object original)
        {
            Object copy = (Object)original.ShallowCopy();
            copy.m_InstanceId = Object.NewId();
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
