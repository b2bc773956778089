// Stand-in for UrhoSharp's math types (Vector3, Quaternion, IntVector2, Color).
using System;

namespace Urho
{
    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public override string ToString() => $"{X:0.##}, {Y:0.##}, {Z:0.##}";
    }

    // Rotation is not kept: nothing is drawn.
    public struct Quaternion
    {
        public Quaternion(float x, float y, float z) { }
    }

    public struct IntVector2
    {
        public int X, Y;
        public IntVector2(int x, int y) { X = x; Y = y; }
        public static float Distance(IntVector2 a, IntVector2 b) => MathF.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }

    public struct Color
    {
        public float R, G, B, A;
        public Color(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }
        public static Color operator *(Color c, float f) => new Color(c.R * f, c.G * f, c.B * f, c.A * f);
    }
}
