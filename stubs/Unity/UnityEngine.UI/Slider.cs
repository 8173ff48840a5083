// Stand-in for Unity: UnityEngine.UI.Slider (value clamped to [0, maxValue], onValueChanged).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        // The minimum stays Unity's default 0: the game never changes it.
        private const float MinValue = 0f;

        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged => m_OnValueChanged;

        /// <summary>Changing the maximum re-clamps the value (raising onValueChanged if that changes it).</summary>
        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value) return;
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, MinValue, Math.Max(MinValue, m_MaxValue));
            if (m_Value == clamped) return;
            m_Value = clamped;
            if (notify) m_OnValueChanged.Invoke(m_Value);
        }
    }
}
