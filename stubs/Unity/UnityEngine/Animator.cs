// Stand-in for Unity: UnityEngine.Animator — takes the parameters and states the game sets; nothing is animated.
using System.Text;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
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

        public void SetTrigger(string name) { }

        public void SetTrigger(int id) { }

        public void SetBool(string name, bool value) { }

        public void Play(string stateName) { }
    }
}
