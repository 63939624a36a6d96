using System;
using UnityEngine;

namespace Toolkit
{
    public static class VectorToolkits
    {
        /// <summary>The point at the angle, in degrees, on the ground circle around center.</summary>
        public static Vector3 getCirclePointV3(Vector3 center, float radius, float angle)
        {
            double rad = angle * Math.PI / 180;
            return center + new Vector3((float)Math.Cos(rad), 0, (float)Math.Sin(rad)) * radius;
        }
    }
}
