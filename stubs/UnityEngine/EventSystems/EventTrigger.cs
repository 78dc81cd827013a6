// Part of the stand-in of the Unity engine: EventTrigger (the entries a prefab sets, each an event type and the calls it
// makes, called when the object is dragged).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { Drag = 5, BeginDrag = 13, EndDrag = 14 }

    public class EventTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        List<Entry> m_Delegates;

        public List<Entry> triggers { get { return m_Delegates ??= new List<Entry>(); } set { m_Delegates = value; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id)
                    entry.callback?.Invoke(eventData);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }

        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }

        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }
}
