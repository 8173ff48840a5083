// Stand-in for Unity URP: UnityEngine.Rendering.Universal.Light2D (the values of a 2D light; nothing is lit).
namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : MonoBehaviour
    {
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_PointLightOuterRadius = 1f;
        [SerializeField] private Color m_Color = Color.white;

        public float intensity
        {
            get => m_Intensity;
            set => m_Intensity = value;
        }

        public float pointLightOuterRadius
        {
            get => m_PointLightOuterRadius;
            set => m_PointLightOuterRadius = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }
}
