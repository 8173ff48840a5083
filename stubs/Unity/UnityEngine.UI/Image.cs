// Stand-in for Unity: UnityEngine.UI.Image (sprite, fill amount, aspect flag; nothing is drawn).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_PreserveAspect;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        /// <summary>Filled portion, clamped to [0, 1].</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public bool preserveAspect
        {
            get => m_PreserveAspect;
            set => m_PreserveAspect = value;
        }
    }
}
