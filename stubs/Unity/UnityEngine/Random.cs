// Stand-in for Unity: UnityEngine.Random (only what the game calls). A xorshift128 generator of
// our own; the same seed gives the same sequence within this stand-in.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint _x, _y, _z, _w;

        static Random()
        {
            InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
        }

        public static void InitState(int seed)
        {
            // Spread the seed over the four state words (splitmix32-style) so nearby seeds differ.
            uint s = (uint)seed;
            _x = Mix(ref s);
            _y = Mix(ref s);
            _z = Mix(ref s);
            _w = Mix(ref s);
            if ((_x | _y | _z | _w) == 0)
                _w = 1;
        }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = (NextUInt() & 0x7FFFFF) / (float)0x7FFFFF;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // The max is excluded; min == max gives min. With max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
                return minInclusive;
            long span = Math.Abs((long)maxExclusive - minInclusive);
            ulong wide = ((ulong)NextUInt() << 32) | NextUInt();
            long offset = (long)(wide % (ulong)span);
            return (int)(maxExclusive > minInclusive ? minInclusive + offset : minInclusive - offset);
        }

        private static uint NextUInt()
        {
            uint t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
            return _w;
        }

        private static uint Mix(ref uint s)
        {
            s += 0x9E3779B9u;
            uint z = s;
            z = (z ^ (z >> 16)) * 0x85EBCA6Bu;
            z = (z ^ (z >> 13)) * 0xC2B2AE35u;
            return z ^ (z >> 16);
        }
    }
}
