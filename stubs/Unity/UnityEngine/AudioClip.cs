// Stand-in for Unity: UnityEngine.AudioClip and UnityEngine.AudioType — a clip's length; no sound data is decoded.
namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        MPEG = 13,
        OGGVORBIS = 14,
        WAV = 20,
        AUDIOQUEUE = 24,
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] private int m_Samples;
        [SerializeField] private int m_Frequency = 44100;

        /// <summary>A blank placeholder: no samples, so a length of 0 seconds.</summary>
        private AudioClip() { }

        internal AudioClip(string name, int samples, int frequency)
        {
            this.name = name;
            m_Samples = samples;
            m_Frequency = frequency;
        }

        /// <summary>Seconds.</summary>
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;
    }
}
