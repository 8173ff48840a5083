// Stand-in for Unity: UnityEngine.Networking.DownloadHandlerAudioClip — makes a silent AudioClip from the body; the length
// is read from a WAV header, other formats give a clip of length 0.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _uri;
        private readonly AudioType _audioType;
        private AudioClip _clip;

        public DownloadHandlerAudioClip(string uri, AudioType audioType)
        {
            _uri = uri ?? "";
            _audioType = audioType;
        }

        public AudioClip audioClip => _clip;

        internal override string Receive(byte[] body, bool success)
        {
            base.Receive(body, success);
            if (!success) return null;
            string name = ClipName(_uri);
            // Any body with a WAV header is read as WAV, whatever audio type was given. Other
            // formats get a clip at a fixed 44100 Hz, where Unity decodes the real rate.
            if (TryReadWav(body, out int samples, out int frequency)) _clip = new AudioClip(name, samples, frequency);
            else if (_audioType == AudioType.WAV) return "Failed to decode the downloaded WAV data";
            else _clip = new AudioClip(name, 0, 44100);
            return null;
        }

        private static string ClipName(string uri)
        {
            string path = uri.Split('?')[0];
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }

        /// <summary>RIFF/WAVE: the "fmt " chunk gives the sample rate and frame size, the "data" chunk the sample count.</summary>
        private static bool TryReadWav(byte[] d, out int samples, out int frequency)
        {
            samples = frequency = 0;
            if (d == null || d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return false;
            int blockAlign = 0;
            int dataSize = -1;
            for (int i = 12; i + 8 <= d.Length;)
            {
                string id = Encoding.ASCII.GetString(d, i, 4);
                int size = BitConverter.ToInt32(d, i + 4);
                if (size < 0) return false;
                if (id == "fmt " && i + 8 + 16 <= d.Length)
                {
                    frequency = BitConverter.ToInt32(d, i + 12);
                    blockAlign = BitConverter.ToUInt16(d, i + 20);
                }
                else if (id == "data")
                {
                    dataSize = Math.Min(size, d.Length - i - 8);
                }
                i += 8 + size + (size & 1);
            }
            if (frequency <= 0 || blockAlign <= 0 || dataSize < 0) return false;
            samples = dataSize / blockAlign;
            return true;
        }
    }
}
