// Stand-in for TextMesh Pro: TMPro.TMP_Text (the text and its style settings; nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private bool m_isRichText = true;
        [SerializeField] private VertexGradient m_fontColorGradient = new VertexGradient(Color.white, Color.white, Color.white, Color.white);
        [SerializeField] private Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] private float m_outlineWidth;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>The flag (sync an input field's text) has nothing to act on here.</summary>
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public bool richText
        {
            get => m_isRichText;
            set => m_isRichText = value;
        }

        public VertexGradient colorGradient
        {
            get => m_fontColorGradient;
            set => m_fontColorGradient = value;
        }

        /// <summary>
        /// The outline colour and width are only stored here; TextMesh Pro reads and writes them on
        /// the font material, which this stub doesn't have.
        /// </summary>
        public Color32 outlineColor
        {
            get => m_outlineColor;
            set => m_outlineColor = value;
        }

        public float outlineWidth
        {
            get => m_outlineWidth;
            set => m_outlineWidth = value;
        }
    }
}
