// Stand-in for Unity: UnityEngine.Animator — records the parameters and states the game sets; nothing is animated.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        // Parameter values by hash. With no controller to consume them, a trigger stays set, as it does in Unity until a
        // transition uses it.
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private string _playedState = "";

        /// <summary>The CRC-32 of the name, as Unity hashes animator parameter and state names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => _bools[id] = true;

        public void SetBool(string name, bool value) => _bools[StringToHash(name)] = value;

        public void Play(string stateName) => _playedState = stateName;
    }
}
