// Stand-in for Unity: UnityEngine.AudioSource — keeps clip, volume and the playing state; no sound is made.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        private bool _playing;

        public AudioClip clip
        {
            get => m_audioClip;
            set => m_audioClip = value;
        }

        /// <summary>Clamped to 0..1, as Unity does.</summary>
        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        /// <summary>True from Play until Stop (there is no sound, so a clip never runs out).</summary>
        public bool isPlaying => _playing && m_audioClip != null && isActiveAndEnabled;

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _playing = true;
        }

        public void Stop() => _playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
        }
    }
}
