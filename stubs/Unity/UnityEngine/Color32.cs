// Stand-in for Unity: UnityEngine.Color32 (only what the game calls).
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) =>
            new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        // Each channel is clamped to [0, 1] and rounded to the nearest of 0..255.
        public static implicit operator Color32(Color c) =>
            new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));

        /// <summary>
        /// Halves round away from zero, unlike Unity's round-to-even: 126.5 gives 127 here, 126 in
        /// Unity.
        /// </summary>
        private static byte ToByte(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f, MidpointRounding.AwayFromZero);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
    }
}
