// Part of the stand-in of the Unity engine: UnityEngine.UI.ScrollRect (normalized positions kept, onValueChanged on a change; a drag moves its content, nothing scrolls by itself).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        // The content starts at its top left.
        Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }

        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }

        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }

        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { SetNormalizedPosition(value); } }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { SetNormalizedPosition(new Vector2(value, m_NormalizedPosition.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value)); }
        }

        /// <summary>
        /// Unlike Unity, which also moves the content to match, this stub only stores the position
        /// and raises onValueChanged.
        /// </summary>
        void SetNormalizedPosition(Vector2 position)
        {
            if (m_MovementType != MovementType.Unrestricted)
                position = new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
            if (position == m_NormalizedPosition)
                return;
            m_NormalizedPosition = position;
            m_OnValueChanged.Invoke(position);
        }

        // A drag moves the content with the pointer from where the drag began, along the axes that scroll (no bounds: no
        // layout is done here).
        Vector2 m_PointerStart, m_ContentStart;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_PointerStart = eventData.position;
            if (m_Content != null)
                m_ContentStart = m_Content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null)
                return;
            Vector2 moved = eventData.position - m_PointerStart;
            // Unity also keeps the content within its bounds (elastic or clamped, per
            // movementType) and updates the normalized position as it drags; this stub does
            // neither, so normalizedPosition stays as it was.
            m_Content.anchoredPosition = m_ContentStart + new Vector2(m_Horizontal ? moved.x : 0f, m_Vertical ? moved.y : 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        // Nothing moves by inertia here, so there is nothing to stop.
        public virtual void StopMovement() { }

        public virtual void Rebuild(CanvasUpdate executing) { }
    }
}
