// Stand-in for TextMesh Pro: TMPro.TMP_InputField (text with onValueChanged, and the text component showing it).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        /// <summary>A click selects the field for typing.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsUsable) return;
            Select();
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged => m_OnValueChanged;

        /// <summary>Setting a different text raises onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>The text component that shows the text; a scene's field always has one, so one is made if unset.</summary>
        public TMP_Text textComponent
        {
            get
            {
                if (m_TextComponent == null && gameObject != null)
                {
                    var child = new GameObject("Text");
                    child.transform.SetParent(transform, false);
                    m_TextComponent = child.AddComponent<TextMeshProUGUI>();
                    m_TextComponent.text = m_Text;
                }
                return m_TextComponent;
            }
            set => m_TextComponent = value;
        }

        private void SetText(string input, bool notify)
        {
            input ??= "";
            if (m_Text == input) return;
            m_Text = input;
            if (m_TextComponent != null) m_TextComponent.text = input;
            if (notify) m_OnValueChanged.Invoke(m_Text);
        }
    }
}
