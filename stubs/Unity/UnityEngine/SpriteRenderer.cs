// Stand-in for Unity: UnityEngine.SpriteRenderer, SpriteMaskInteraction (the sprite, tint, flip and mask mode it holds).
namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2,
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private SpriteMaskInteraction m_MaskInteraction;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public bool flipX
        {
            get => m_FlipX;
            set => m_FlipX = value;
        }

        public SpriteMaskInteraction maskInteraction
        {
            get => m_MaskInteraction;
            set => m_MaskInteraction = value;
        }

        internal override bool HasContent => m_Sprite != null;

        /// <summary>The sprite's size in world units (before the transform's scale); zero without a sprite.</summary>
        public Vector2 size
        {
            // This is read-only here and always comes from the sprite, while Unity's size can also
            // be set, for sliced and tiled drawing.
            get
            {
                if (m_Sprite == null) return Vector2.zero;
                Vector3 s = m_Sprite.LocalBounds.size;
                return new Vector2(s.x, s.y);
            }
        }

        /// <summary>World-space box around the sprite, through the transform's position, rotation and scale.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = m_Sprite.LocalBounds;
                if (m_FlipX) local.center = new Vector3(-local.center.x, local.center.y, local.center.z);
                Vector3 min = local.min, max = local.max;
                Vector3 wMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 wMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    Vector3 w = transform.TransformPoint(corner);
                    wMin = new Vector3(Mathf.Min(wMin.x, w.x), Mathf.Min(wMin.y, w.y), Mathf.Min(wMin.z, w.z));
                    wMax = new Vector3(Mathf.Max(wMax.x, w.x), Mathf.Max(wMax.y, w.y), Mathf.Max(wMax.z, w.z));
                }
                return new Bounds((wMin + wMax) * 0.5f, wMax - wMin);
            }
        }
    }
}
