// Stand-in for Unity: UnityEngine.Texture (size and filter mode; FilterMode is in FilterMode.cs).
namespace UnityEngine
{
    /// <summary>
    /// Keeps a texture's size, set only through SetSize, and its filter mode.
    /// </summary>
    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;
        [SerializeField] private FilterMode m_FilterMode = FilterMode.Bilinear;

        public int width => m_Width;
        public int height => m_Height;

        public FilterMode filterMode
        {
            get => m_FilterMode;
            set => m_FilterMode = value;
        }

        internal void SetSize(int w, int h)
        {
            m_Width = w;
            m_Height = h;
        }
    }
}
