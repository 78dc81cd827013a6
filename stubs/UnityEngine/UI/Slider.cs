// Part of the stand-in of the Unity engine: UnityEngine.UI.Slider and Scrollbar (values clamped, onValueChanged on a change).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // A new bound clamps the value again, and that change is told as any other.
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }

        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }

        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }

        public virtual float value { get { return Clamped(m_Value); } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        float Clamped(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        void Set(float input, bool notify)
        {
            float v = Clamped(input);
            if (m_Value == v)
                return;
            // Unity also moves the slider's fill and handle to the new value; this stub has none
            // to move.
            m_Value = v;
            if (notify)
                m_OnValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v)
                    return;
                // As with Slider, Unity would also move the handle; here only the number changes.
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
