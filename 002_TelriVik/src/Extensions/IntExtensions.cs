/*
 * Small int and bool conversions: parity tests, nonzero-to-bool and back, and megabytes to bytes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Extensions
{
    public static class IntExtensions
    {
        public static bool IsEven(this int n)
        {
            return n % 2 == 0;
        }
        
        public static bool IsOdd(this int n)
        {
            // Tests != 0 rather than == 1 because C# % keeps the sign, so -3 % 2 is -1.
            return n % 2 != 0;
        }

        public static bool IntToBool(this int i)
        {
            return i != 0;
        }

        public static int BoolToInt(this bool b)
        {
            return b == false ? 0 : 1;
        }

        /// <summary>
        /// Megabytes to bytes: 50.ToMB() is 52428800.
        /// </summary>
        public static ulong ToMB(this int megabytes)
        {
            // The cast comes before the multiplications, so they run in 64 bits.
            return (ulong)megabytes * 1024 * 1024;
        }
        
    }
}
