using System;
using System.Collections;

namespace Toolkit
{
    /// <summary>Typed reads and writes of a Hashtable; a null map gives the default.</summary>
    public static class MapEx
    {
        static object get(Hashtable map, object key)
        {
            return map == null ? null : map[key];
        }

        public static Hashtable getMap(Hashtable map, object key)
        {
            return get(map, key) as Hashtable;
        }

        public static byte[] getBytes(Hashtable map, object key)
        {
            return get(map, key) as byte[];
        }

        /// <summary>The byte form or a plain number as an int, 0 when missing.</summary>
        public static int getBytes2Int(Hashtable map, object key)
        {
            object value = get(map, key);
            if (value is byte[])
            {
                return NumEx.bio2Int((byte[])value);
            }
            return getInt(map, key);
        }

        public static void setInt2Bytes(Hashtable map, object key, int value)
        {
            map[key] = NumEx.int2Bio(value);
        }

        public static string getString(Hashtable map, object key)
        {
            object value = get(map, key);
            return value == null ? "" : value.ToString();
        }

        public static bool getBool(Hashtable map, object key)
        {
            object value = get(map, key);
            return value is bool && (bool)value;
        }

        /// <summary>A plain number as an int, 0 when missing.</summary>
        public static int getInt(Hashtable map, object key)
        {
            object value = get(map, key);
            return value is IConvertible && !(value is string) ? Convert.ToInt32(value) : 0;
        }
    }
}
