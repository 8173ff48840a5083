// Stand-in for the game's server: the blank art it serves for every assets/... path (the real art is not here).
using System.IO.Compression;
using System.Text;

namespace GameServer
{
    public static class Placeholders
    {
        // A valid PNG of the given size, every pixel transparent (RGBA 8 bit). The client's Texture2D stand-in reads
        // the size from IHDR, and the game retries textures of 8x8 or less, so the size matters.
        public static byte[] BlankPng(int width, int height)
        {
            var ihdr = new MemoryStream();
            WriteBigEndian(ihdr, (uint)width);
            WriteBigEndian(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }); // bit depth 8, colour type RGBA, deflate, no filter, no interlace

            // Each row is a filter byte (0 = none) followed by width * 4 zero bytes.
            var raw = new byte[height * (1 + width * 4)];
            var idat = new MemoryStream();
            using (var zlib = new ZLibStream(idat, CompressionLevel.Optimal, leaveOpen: true))
            {
                zlib.Write(raw);
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        // A short silent WAV: 0.1 s of 16-bit mono PCM at 22050 Hz.
        public static byte[] SilentWav()
        {
            const int sampleRate = 22050;
            const int dataSize = sampleRate / 10 * 2;
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav); // little-endian, as RIFF wants
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + dataSize);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);                  // fmt chunk size
            w.Write((short)1);            // PCM
            w.Write((short)1);            // mono
            w.Write(sampleRate);
            w.Write(sampleRate * 2);      // byte rate
            w.Write((short)2);            // block align
            w.Write((short)16);           // bits per sample
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(dataSize);
            w.Write(new byte[dataSize]);
            w.Flush();
            return wav.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var typeBytes = Encoding.ASCII.GetBytes(type);
            WriteBigEndian(s, (uint)data.Length);
            s.Write(typeBytes);
            s.Write(data);
            // The CRC covers the type and the data.
            var crc = Crc32(0xFFFFFFFFu, typeBytes);
            crc = Crc32(crc, data);
            WriteBigEndian(s, crc ^ 0xFFFFFFFFu);
        }

        private static uint Crc32(uint crc, byte[] bytes)
        {
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }

        private static void WriteBigEndian(Stream s, uint value)
        {
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}
