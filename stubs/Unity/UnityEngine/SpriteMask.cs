// Stand-in for Unity: UnityEngine.SpriteMask (the sprite that shapes the mask); nothing is drawn.
namespace UnityEngine
{
    public sealed class SpriteMask : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }
}
