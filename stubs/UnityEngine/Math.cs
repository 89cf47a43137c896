// Stand-in for the Unity engine (not Unity's code): vectors, rotations and the maths helpers, with Unity's conventions.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) { return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return string.Format("({0:0.0}, {1:0.0})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        /// <summary>
        /// Any length above zero is divided out here; Unity returns zero for magnitudes of 1e-5 or
        /// less, so very short vectors differ.
        /// </summary>
        public Vector3 normalized { get { float m = magnitude; return m > 0 ? this / m : zero; } }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override string ToString() { return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AxisAngle(Vector3 axis, float radians)
        {
            Vector3 a = axis.normalized * (float)Math.Sin(radians / 2);
            return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(radians / 2));
        }

        // Unity turns about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AxisAngle(Vector3.up, y * Mathf.Deg2Rad) * AxisAngle(Vector3.right, x * Mathf.Deg2Rad) * AxisAngle(Vector3.forward, z * Mathf.Deg2Rad);
        }

        public Vector3 eulerAngles
        {
            get
            {
                double sx = Math.Max(-1, Math.Min(1, 2 * (w * x - y * z)));
                return new Vector3(Degrees(Math.Asin(sx)), Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))), Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
            }
        }

        public Vector3 ToEulerAngles() { return eulerAngles * Mathf.Deg2Rad; }

        static float Degrees(double radians)
        {
            var d = (float)(radians * 180 / Math.PI);
            if (d < 0) d += 360;
            return d >= 360 ? d - 360 : d;
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180;
        public const float Infinity = float.PositiveInfinity;
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static int Max(params int[] values) { return values.Length == 0 ? 0 : values.Max(); }
        public static float Clamp01(float f) { return Math.Max(0, Math.Min(1, f)); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            return Lerp(from, to, t * t * (3 - 2 * t));
        }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 1, so each run draws the same numbers; Unity seeds its generator anew on
        /// each start unless Random.InitState is called.
        /// </summary>
        static readonly System.Random random = new System.Random(1);
        /// <summary>
        /// NextDouble never gives 1, while Unity's Random.value can return 1 as well as 0.
        /// </summary>
        public static float value { get { return (float)random.NextDouble(); } }
        public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
        public float left { get { return x; } }
        public float top { get { return y; } }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < xMax && p.y >= y && p.y < yMax; }
        public override string ToString() { return string.Format("{0:0},{1:0} {2:0}x{3:0}", x, y, width, height); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        /// <summary>
        /// Components must match exactly here; Unity's Color == allows a tiny difference, so
        /// colours from arithmetic may compare unequal here yet equal in Unity.
        /// </summary>
        public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
        public static bool operator !=(Color p, Color q) { return !(p == q); }
        public override bool Equals(object o) { return o is Color c && this == c; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
    }

    // Only the 2D part that GUI.matrix uses: a scale and a translation.
    public struct Matrix4x4
    {
        public Vector3 translation, scale;
        public static Matrix4x4 identity { get { return new Matrix4x4 { scale = Vector3.one }; } }
        /// <summary>
        /// The rotation q is dropped; Unity's TRS builds it into the matrix, so a rotated
        /// GUI.matrix would place things differently here.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4 { translation = pos, scale = s }; }
        public Vector3 MultiplyPoint3x4(Vector3 p) { return new Vector3(p.x * scale.x + translation.x, p.y * scale.y + translation.y, p.z * scale.z + translation.z); }
    }
}
