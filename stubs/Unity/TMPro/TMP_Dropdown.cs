// Stand-in for TextMesh Pro: TMPro.TMP_Dropdown (options, the chosen index with onValueChanged; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options => m_Options;

        public DropdownEvent onValueChanged => m_OnValueChanged;

        /// <summary>
        /// The chosen option's index. A new value is clamped to the options and raises onValueChanged if it changes the
        /// index; with no options it is ignored, as in Unity.
        /// </summary>
        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        public void AddOptions(List<OptionData> newOptions)
        {
            m_Options.AddRange(newOptions);
            RefreshShownValue();
        }

        /// <summary>Nothing is drawn: this is where Unity shows the chosen option's text in the caption.</summary>
        public void RefreshShownValue() { }

        private void Set(int input, bool notify)
        {
            if (m_Options.Count == 0) return;
            int clamped = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (m_Value == clamped) return;
            m_Value = clamped;
            RefreshShownValue();
            if (notify) m_OnValueChanged.Invoke(m_Value);
        }
    }
}
