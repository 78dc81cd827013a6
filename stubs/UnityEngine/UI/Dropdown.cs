// Part of the stand-in of the Unity engine: UnityEngine.UI.Dropdown (options and the chosen one; onValueChanged on a change).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData() { }

            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

        // Kept within the options; a list without options keeps its value.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                    return;
                // Nothing shown is updated here, unlike Unity, which refreshes the caption to the
                // chosen option's text.
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options)
                m_Options.Add(new OptionData(s));
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
