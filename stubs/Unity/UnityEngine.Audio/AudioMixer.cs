// Stand-in for Unity: UnityEngine.Audio.AudioMixer — the values of its exposed parameters; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _exposed = new Dictionary<string, float>();

        /// <summary>A blank placeholder that exposes no parameters.</summary>
        private AudioMixer() { }

        /// <summary>Stand-in API: a mixer exposing these parameters, each at 0 dB (what a mixer asset would declare).</summary>
        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string p in exposedParameters) _exposed[p] = 0f;
        }

        /// <summary>False, and nothing set, when the mixer doesn't expose the parameter.</summary>
        public bool SetFloat(string name, float value)
        {
            if (name == null || !_exposed.ContainsKey(name)) return false;
            _exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return name != null && _exposed.TryGetValue(name, out value);
        }
    }
}
