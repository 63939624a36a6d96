/*
 * Builds Unity colors from byte-range components.
 */
using UnityEngine;

namespace Toolkit
{
    public static class ColorEx
    {
        /// <summary>A color from 0..255 components.</summary>
        public static Color getColor(int r, int g, int b, int a)
        {
            // For example, 255 gives 1 and 51 gives 0.2.
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }
}
