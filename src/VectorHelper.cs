using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Vector helpers. Each is an extension method, so the same code serves both
    /// VectorHelper.SetX(v, x) and v.SetX(x).
    /// </summary>
    public static class VectorHelper
    {
        /// <summary>
        /// A random value between range.x and range.y (both included).
        /// </summary>
        public static float Random(this Vector2 range)
        {
            return UnityEngine.Random.Range(range.x, range.y);
        }

        public static Vector3 SetX(this Vector3 vector, float x)
        {
            vector.x = x;
            return vector;
        }

        public static Vector3 SetY(this Vector3 vector, float y)
        {
            vector.y = y;
            return vector;
        }

        /// <summary>
        /// True when every component is approximately equal.
        /// </summary>
        public static bool ApproxEquals(this Vector3 a, Vector3 b)
        {
            return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
        }
    }
}
