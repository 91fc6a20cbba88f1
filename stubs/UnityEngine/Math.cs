// Stand-in for the Unity engine: vectors, rotations about z, Mathf, Random, Time and curves.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    /// <summary>A turn about z only, in degrees: the scripts turn nothing about another axis.</summary>
    public struct Quaternion
    {
        public float z;

        internal Vector3 Turn(Vector3 v)
        {
            float a = z * Mathf.PI / 180, c = Mathf.Cos(a), s = Mathf.Sin(a);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float Cos(float f) => (float)System.Math.Cos(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>Both ends can come out.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(rng.Next() / (double)(int.MaxValue - 1));
        /// <summary>The max is left out.</summary>
        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>A curve between two keys that eases in and out, as Unity's EaseInOut makes it.</summary>
    public class AnimationCurve
    {
        float t0, v0, t1, v1;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };

        public float Evaluate(float time)
        {
            float u = Mathf.Clamp((time - t0) / (t1 - t0), 0, 1);
            return v0 + (v1 - v0) * u * u * (3 - 2 * u);
        }
    }
}
