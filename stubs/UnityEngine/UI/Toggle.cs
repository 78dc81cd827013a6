// Part of the stand-in of the Unity engine: UnityEngine.UI.Toggle and ToggleGroup (isOn, onValueChanged, one on per group).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        // Serialized (an instance keeps its prefab's group); a made-up prefab leaves it empty unless its view sets it.
        [SerializeField] ToggleGroup m_Group;
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                JoinGroup();
            }
        }

        void JoinGroup()
        {
            if (m_Group == null || !IsActive())
                return;
            m_Group.RegisterToggle(this);
            if (m_IsOn)
                m_Group.NotifyToggleOn(this, true);
        }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                // Switched on: the group switches the others off. The last one on stays on unless the group allows none.
                if (m_IsOn)
                    m_Group.NotifyToggleOn(this, notify);
                else if (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())
                    m_IsOn = true;
            }
            if (notify)
                m_OnValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }

        protected override void OnEnable() { JoinGroup(); }

        protected override void OnDisable()
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
        }
    }

    /// <summary>
    /// Unity's group, on start and enable, switches its first toggle on when none is on and
    /// switching off isn't allowed; this stub never does that.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        /// <summary>
        /// Unity throws an ArgumentException when the toggle isn't registered in this group; this
        /// stub switches the others off regardless.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other == toggle)
                    continue;
                if (sendCallback)
                    other.isOn = false;
                else
                    other.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
    }
}
