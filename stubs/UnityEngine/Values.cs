// Stand-in for the Unity engine's value types, maths, time, screen, cursor and textures: they
// hold their values and do the arithmetic the plugin asks of them. Not the engine.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Round(float value) => (float)Math.Round(value);
        public static int RoundToInt(float value) => (int)Math.Round(value);
        public static float Abs(float value) => Math.Abs(value);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
    }

    /// <summary>Keeps the part of a transform that acts on the screen plane, which is all IMGUI uses.</summary>
    public struct Matrix4x4
    {
        public float m00, m01, m03, m10, m11, m13;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f };

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4
            {
                m00 = (1f - 2f * (q.y * q.y + q.z * q.z)) * s.x,
                m01 = 2f * (q.x * q.y - q.z * q.w) * s.y,
                m03 = pos.x,
                m10 = 2f * (q.x * q.y + q.z * q.w) * s.x,
                m11 = (1f - 2f * (q.x * q.x + q.z * q.z)) * s.y,
                m13 = pos.y
            };
        }

        internal Vector2 MultiplyPoint(Vector2 p) => new Vector2(m00 * p.x + m01 * p.y + m03, m10 * p.x + m11 * p.y + m13);

        internal Vector2 InversePoint(Vector2 p)
        {
            float det = m00 * m11 - m01 * m10;
            float x = p.x - m03, y = p.y - m13;
            return new Vector2((m11 * x - m01 * y) / det, (m00 * y - m10 * x) / det);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
        public float xMax => x + width;
        public float yMax => y + height;
        public bool Contains(Vector2 p) => p.x >= x && p.x < xMax && p.y >= y && p.y < yMax;
        public override string ToString() => $"({x:0}, {y:0}, {width:0}x{height:0})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Object
    {
        private readonly int _width;
        private readonly Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            _width = width;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { _pixels[y * _width + x] = color; }
        /// <summary>
        /// Does nothing here, while in Unity it uploads the pixels set so far to the graphics card.
        /// </summary>
        public void Apply() { }
    }

    public static class Time
    {
        /// <summary>
        /// The clock runs from when this class is initialized, not from the start of the
        /// application as in Unity.
        /// </summary>
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 whatever the window is, while Unity reports the current screen or
        /// window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
