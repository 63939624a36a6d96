using System;

namespace Toolkit
{
    /// <summary>
    /// Numbers and their byte form, which config, server data and battle stats carry: the plain
    /// 4 bytes of the int.
    /// </summary>
    public static class NumEx
    {
        static Random random = new Random();

        public static byte[] int2Bio(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static int bio2Int(byte[] bytes)
        {
            if (bytes == null)
            {
                return 0;
            }
            return BitConverter.ToInt32(bytes, 0);
        }

        public static int stringToInt(string str)
        {
            int value = 0;
            int.TryParse(str, out value);
            return value;
        }

        /// <summary>A random int from min to max, max excluded.</summary>
        public static int NextInt(int min, int max)
        {
            return random.Next(min, max);
        }

        /// <summary>True with the given probability.</summary>
        public static bool NextBool(float rate)
        {
            return random.NextDouble() < rate;
        }
    }
}
