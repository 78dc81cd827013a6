// Part of the stand-in of the Unity engine: BaseEventData and PointerEventData (what a handler is told of a touch).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            // Without an EventSystem this gives null and setting does nothing; Unity's
            // BaseEventData uses its EventSystem unchecked.
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }
}
