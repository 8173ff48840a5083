// Stand-in for Unity: UnityEngine.UI.ScrollRect (content, scroll velocity slowing by inertia, horizontal position).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        // Unity's default deceleration: the velocity keeps this fraction of itself per second.
        private const float DecelerationRate = 0.135f;

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private float m_HorizontalNormalizedPosition;

        private Vector2 _velocity;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        /// <summary>Scroll speed in units per second; it dies down by inertia each frame.</summary>
        public Vector2 velocity
        {
            get => _velocity;
            set => _velocity = value;
        }

        /// <summary>0 = left end, 1 = right end. Nothing is laid out, so the position is kept, clamped to [0, 1].</summary>
        public float horizontalNormalizedPosition
        {
            get => m_HorizontalNormalizedPosition;
            set => m_HorizontalNormalizedPosition = Mathf.Clamp01(value);
        }

        private void LateUpdate()
        {
            if (_velocity.x == 0f && _velocity.y == 0f) return;
            float keep = (float)Math.Pow(DecelerationRate, Time.unscaledDeltaTime);
            _velocity = new Vector2(Slow(_velocity.x, keep), Slow(_velocity.y, keep));
        }

        private static float Slow(float v, float keep)
        {
            v *= keep;
            return Math.Abs(v) < 1f ? 0f : v;
        }
    }
}
