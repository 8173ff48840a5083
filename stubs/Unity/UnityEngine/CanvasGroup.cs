// Stand-in for Unity: UnityEngine.CanvasGroup (group alpha).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }
    }
}
