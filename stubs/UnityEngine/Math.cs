// Stand-in for the Unity engine (not Unity's code): vectors, rotations (kept as euler angles), colours, rects, Mathf, Random, AnimationCurve.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return Distance(a, b) < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector3 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    /// A rotation, kept as its euler angles in degrees.
    [Serializable]
    public struct Quaternion
    {
        [SerializeField] Vector3 m_Euler;

        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Euler(Vector3 euler) { return new Quaternion { m_Euler = euler }; }

        /// <summary>
        /// Gives back the stored angles brought into 0..360 in this stub, whereas Unity converts
        /// through the quaternion and can return an equal rotation written with other angles than
        /// those passed to Euler.
        /// </summary>
        public Vector3 eulerAngles { get { return Normalize(m_Euler); } }

        /// Angles brought into 0..360.
        internal static Vector3 Normalize(Vector3 e) { return new Vector3(Angle(e.x), Angle(e.y), Angle(e.z)); }

        static float Angle(float a)
        {
            a %= 360f;
            return a < 0f ? a + 360f : a;
        }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static Color green { get { return new Color(0f, 1f, 0f); } }

        /// <summary>
        /// Compares the four channels exactly in this stub, whereas Unity's Color equality is
        /// approximate, so two colours that differ only by a tiny rounding error are equal there
        /// but not here.
        /// </summary>
        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }

        public override bool Equals(object other) { return other is Color c && this == c; }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
    }

    [Serializable]
    public struct Rect
    {
        public Vector2 size;

        /// <summary>
        /// The x and y arguments are dropped in this stub and only the size is kept, unlike Unity's
        /// Rect, which also stores the position.
        /// </summary>
        public Rect(float x, float y, float width, float height) { size = new Vector2(width, height); }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    /// A seeded generator: the same seed gives the same draws.
    public static class Random
    {
        static int s_Seed;
        static System.Random s_Random = new System.Random(0);

        internal static void Reset() { seed = 0; }

        public static int seed
        {
            get { return s_Seed; }
            set { s_Seed = value; s_Random = new System.Random(value); }
        }

        /// An int from min included to max excluded (min when they are equal).
        public static int Range(int min, int max) { return min >= max ? min : s_Random.Next(min, max); }

        /// A float from min to max.
        public static float Range(float min, float max) { return min + (max - min) * (float)s_Random.NextDouble(); }
    }

    /// A curve through its keys, straight between them and flat outside them.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Vector2[] m_Keys = new Vector2[0];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { m_Keys = new[] { new Vector2(timeStart, valueStart), new Vector2(timeEnd, valueEnd) } };
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].x) return m_Keys[0].y;
            for (int i = 1; i < m_Keys.Length; i++)
                if (time < m_Keys[i].x)
                    return Mathf.Lerp(m_Keys[i - 1].y, m_Keys[i].y, (time - m_Keys[i - 1].x) / (m_Keys[i].x - m_Keys[i - 1].x));
            return m_Keys[m_Keys.Length - 1].y;
        }
    }
}
