// Part of the stand-in of the Unity engine: RectTransform (values kept and related as Unity does; no layout).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform rt)
            {
                m_AnchorMin = rt.m_AnchorMin;
                m_AnchorMax = rt.m_AnchorMax;
                m_SizeDelta = rt.m_SizeDelta;
                m_Pivot = rt.m_Pivot;
            }
        }

        internal void CopyRectValues(RectTransform rt)
        {
            m_AnchorMin = rt.m_AnchorMin;
            m_AnchorMax = rt.m_AnchorMax;
            m_SizeDelta = rt.m_SizeDelta;
            m_Pivot = rt.m_Pivot;
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 p = anchoredPosition; m_AnchorMin = value; anchoredPosition = p; } }

        public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 p = anchoredPosition; m_AnchorMax = value; anchoredPosition = p; } }

        /// <summary>
        /// Only stores the value, unlike Unity, which also tells the object's components of the
        /// size change through OnRectTransformDimensionsChange; this stub sends no such message
        /// when the size, anchors or offsets change.
        /// </summary>
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        Rect ParentRect()
        {
            RectTransform p = m_Parent as RectTransform;
            return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            float ax = Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x);
            float ay = Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                return new Vector2(lp.x, lp.y) - AnchorReference();
            }
            set
            {
                Vector2 r = AnchorReference() + value;
                localPosition = new Vector3(r.x, r.y, localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); Vector3 lp = localPosition; localPosition = new Vector3(lp.x, lp.y, value.z); }
        }

        Vector2 Size()
        {
            Rect pr = ParentRect();
            return new Vector2(m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x),
                m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y));
        }

        public Rect rect
        {
            get
            {
                Vector2 s = Size();
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Rect pr = ParentRect();
            float parentSize = i == 0 ? pr.width : pr.height;
            Vector2 sd = m_SizeDelta;
            sd[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }
    }
}
