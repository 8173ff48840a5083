using UnityEngine;

namespace Audio.AudioData
{
    /// <summary>
    /// A piece of music or sound a scene asset can name (GameSceneSO.musicTrack).
    /// </summary>
    public class AudioCueSO : ScriptableObject
    {
    }
}
