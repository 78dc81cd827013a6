// Part of the stand-in of the Unity engine: Transform (hierarchy and local/world values; no matrices).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal virtual void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            m_Parent = other.m_Parent;
            if (m_Parent != null)
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(other)] = this;
            m_Children = other.m_Children;
            foreach (Transform c in m_Children)
                c.m_Parent = this;
            other.m_Children = new List<Transform>();
            other.m_Parent = null;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = m_LocalRotation * Vector3.Scale(m_LocalScale, position) + m_LocalPosition;
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                m_LocalRotation = m_LocalRotation * q;
            else
                rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
                m_LocalRotation = m_LocalRotation * q;
            else
                rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f)
                rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null)
                    t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent)
                return;
            for (Transform t = parent; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform its own parent or ancestor");
                    return;
                }
            }
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            else
                Engine.UnregisterRoot(go);
            m_Parent = parent;
            if (parent != null)
                parent.m_Children.Add(this);
            else
                Engine.RegisterRoot(go);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            // Only a change of activation is passed on here; Unity also sends
            // OnTransformParentChanged to this object's components and OnTransformChildrenChanged
            // to the old and new parents, which this stub never does.
            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive)
                Engine.Activate(go);
            else if (wasActive && !nowActive)
                Engine.Deactivate(go);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
                throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        // Find by name or by path ("a/b/c") among the children, inactive ones included.
        public Transform Find(string n)
        {
            if (n == null)
                return null;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                t = t.m_Children.FirstOrDefault(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public int GetSiblingIndex() { return m_Parent == null ? Engine.RootIndex(gameObject) : m_Parent.m_Children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // This stub leaves a root object where it is, unlike Unity, which reorders root
            // objects among the scene's roots.
            if (m_Parent == null)
                return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void DetachChildren()
        {
            foreach (Transform c in m_Children.ToArray())
                c.SetParent(null);
        }

        /// <summary>
        /// The loop here runs over a copy of the child list, so children that are added, removed or
        /// reparented during the loop don't change it, unlike Unity's enumerator, which reads the
        /// live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
    }
}
