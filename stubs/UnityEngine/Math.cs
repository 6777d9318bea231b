// Stand-in for the Unity engine: Vector2, Vector3, Mathf and Random.
// Vector2 and Vector3 convert into each other implicitly, as in Unity.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Any index other than 0 reads and writes y here, where Unity throws
        /// IndexOutOfRangeException.
        /// </summary>
        public float this[int index]
        {
            get => index == 0 ? x : y;
            set
            {
                if (index == 0) { x = value; } else { y = value; }
            }
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : new Vector2(0.0f, 0.0f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0.0f);

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Any index other than 0 or 1 reads and writes z here, where Unity throws
        /// IndexOutOfRangeException.
        /// </summary>
        public float this[int index]
        {
            get => index == 0 ? x : index == 1 ? y : z;
            set
            {
                if (index == 0) { x = value; } else if (index == 1) { y = value; } else { z = value; }
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0.0f, 1.0f);
        }
    }

    public static class Random
    {
        private static System.Random m_Generator = new System.Random();

        // Both ends can come up, as in Unity.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)m_Generator.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : m_Generator.Next(minInclusive, maxExclusive);
        }

        public static float RandomRange(float min, float max) => Range(min, max);
        public static int RandomRange(int min, int max) => Range(min, max);
    }
}
