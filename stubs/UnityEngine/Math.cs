// Stand-in for the Unity engine: its vector, rectangle, colour and maths types, holding only the
// members the game's scripts call. Not Unity's code; see README.md.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Equality here is exact, coming from the record struct, unlike Unity, whose == on Vector2 and
    /// Vector3 also counts vectors a tiny distance apart as equal.
    /// </summary>
    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(d * a.x, d * a.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        /// <summary>
        /// t is clamped to 0..1.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public record struct Vector2Int(int x, int y)
    {
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.x + b.x, a.y + b.y);
    }

    public record struct Vector3Int(int x, int y, int z)
    {
        public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new Vector3Int(a.x + b.x, a.y + b.y, a.z + b.z);
        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public float xMin => x;
        public float yMin => y;
        public Vector2 size => new Vector2(width, height);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color white => new Color(1, 1, 1, 1);
    }

    public struct Matrix4x4
    {
        /// <summary>
        /// Here identity is a matrix with no entries, unlike Unity, where it has ones on its
        /// diagonal.
        /// </summary>
        public static Matrix4x4 identity => new Matrix4x4();
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }
}
