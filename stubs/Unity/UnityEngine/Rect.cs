// Stand-in for Unity: UnityEngine.Rect (only what the game calls).
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Rect
    {
        [SerializeField] private float m_XMin;
        [SerializeField] private float m_YMin;
        [SerializeField] private float m_Width;
        [SerializeField] private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public float x
        {
            get => m_XMin;
            set => m_XMin = value;
        }

        public float y
        {
            get => m_YMin;
            set => m_YMin = value;
        }

        public float width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public float height
        {
            get => m_Height;
            set => m_Height = value;
        }

        // The edges; a negative width or height swaps min and max.
        public float xMin => Math.Min(m_XMin, m_XMin + m_Width);
        /// <summary>
        /// Like xMin, these edges are read-only here; Unity's Rect lets each edge be set, which
        /// moves that edge while the opposite edge stays put.
        /// </summary>
        public float xMax => Math.Max(m_XMin, m_XMin + m_Width);
        public float yMin => Math.Min(m_YMin, m_YMin + m_Height);
        public float yMax => Math.Max(m_YMin, m_YMin + m_Height);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})",
                m_XMin, m_YMin, m_Width, m_Height);
    }
}
