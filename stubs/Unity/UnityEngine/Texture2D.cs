// Stand-in for Unity: UnityEngine.Texture2D — size and encoded bytes only; nothing is decoded or drawn.
using System;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        // What LoadImage leaves behind for data it can't read: Unity's 8x8 "?" image.
        private const int BadImageSize = 8;

        [SerializeField] private byte[] m_EncodedData = new byte[0];

        /// <summary>A blank 256x256 placeholder (what the scene filler gives unset texture fields).</summary>
        private Texture2D() : this(256, 256) { }

        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException($"Texture has out of range width / height ({width}x{height})");
            SetSize(width, height);
        }

        /// <summary>Reads width and height from a PNG (IHDR) or JPEG (SOF) header and keeps the bytes.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (TryReadPngSize(data, out int w, out int h) || TryReadJpegSize(data, out w, out h))
            {
                SetSize(w, h);
                m_EncodedData = (byte[])data.Clone();
                return true;
            }
            SetSize(BadImageSize, BadImageSize);
            m_EncodedData = new byte[0];
            return false;
        }

        /// <summary>Stand-in API: the encoded bytes the texture was loaded from (empty for a blank texture).</summary>
        internal byte[] EncodedData => m_EncodedData;

        private static bool TryReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length < 24) return false;
            for (int i = 0; i < signature.Length; i++)
            {
                if (d[i] != signature[i]) return false;
            }
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
            w = BigEndian(d, 16);
            h = BigEndian(d, 20);
            return w > 0 && h > 0;
        }

        private static bool TryReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }

        private static int BigEndian(byte[] d, int at) => (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
    }
}
