// Stand-in for Unity: UnityEngine.UI.Scrollbar (its value in [0, 1]).
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp01(value);
        }
    }
}
