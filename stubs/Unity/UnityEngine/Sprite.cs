// Stand-in for Unity: UnityEngine.Sprite — a rectangle of a texture with a pivot and a pixels-per-unit scale.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit;

        /// <summary>A placeholder: the whole of a blank 256x256 texture, centred, 100 pixels per unit.</summary>
        private Sprite() : this(new Texture2D(256, 256), new Rect(0f, 0f, 256f, 256f), new Vector2(0.5f, 0.5f), 100f) { }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            m_Texture = texture;
            m_Rect = rect;
            m_Pivot = pivot;
            m_PixelsPerUnit = pixelsPerUnit;
        }

        /// <summary>Unity's checks: the rectangle must lie inside the texture, else an error is logged and no sprite made.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture is null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0f || rect.y < 0f || rect.width <= 0f || rect.height <= 0f
                || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError($"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a texture ({texture.width}x{texture.height}): the rectangle is outside the texture.");
                return null;
            }
            if (pixelsPerUnit <= 0f)
            {
                Debug.LogError("Could not create sprite: pixels per unit must be greater than 0.");
                return null;
            }
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;

        /// <summary>Local bounds in world units, around the pivot (what a renderer's bounds are made from).</summary>
        internal Bounds LocalBounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                var center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
