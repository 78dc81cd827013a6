// Part of the stand-in of the Unity engine: UnityEngine.UI.InputField (text with onValueChanged, shown in its child "Text"; the host ends an edit with onEndEdit).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        // 0: no limit. A longer text is cut to it.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); }
        }

        public string text { get { return m_Text; } set { SetText(value, true); } }

        public void SetTextWithoutNotify(string value) { SetText(value, false); }

        // The Text that shows the typed text: the field's child "Text", as Unity's InputField prefab holds it.
        public Text textComponent
        {
            get { Transform t = transform.Find("Text"); return t == null ? null : t.GetComponent<Text>(); }
        }

        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
                value = value.Substring(0, m_CharacterLimit);
            if (value == m_Text)
                return;
            m_Text = value;
            if (textComponent != null)
                textComponent.text = m_Text;
            if (notify)
                m_OnValueChanged.Invoke(m_Text);
        }
    }
}
