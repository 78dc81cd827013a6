// Part of the stand-in of the Unity engine: EventSystem (the current one and the selected object; touches come from EngineHost.Click).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        static EventSystem s_Current;
        GameObject m_Selected;
        bool m_Selecting;

        // The first one enabled; when it goes, the one enabled last takes over.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Systems.RemoveAll(s => s == null);
                    s_Current = s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null;
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        // The old selection hears OnDeselect, the new one OnSelect.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selecting || selected == m_Selected)
                return;
            m_Selecting = true;
            BaseEventData data = new BaseEventData(this);
            GameObject old = m_Selected;
            m_Selected = selected;
            if (old != null)
            {
                foreach (IDeselectHandler h in old.GetComponents<IDeselectHandler>())
                    h.OnDeselect(data);
            }
            if (selected != null)
            {
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>())
                    h.OnSelect(data);
            }
            m_Selecting = false;
        }

        // No pointer hovers over anything here: a desktop host without a screen.
        public bool IsPointerOverGameObject() { return false; }

        protected override void OnEnable()
        {
            s_Systems.Add(this);
            if (s_Current == null)
                s_Current = this;
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            if (s_Current == this)
                s_Current = null;
        }
    }
}
