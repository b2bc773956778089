// Stand-in for UrhoSharp's math types (Vector3, Quaternion, IntVector2, Color).
using System;

namespace Urho
{
    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public override string ToString() => $"{X} {Y} {Z}";
    }

    public struct Quaternion
    {
        public float W, X, Y, Z;
        // Euler angles in degrees, applied Y, X, Z.
        public Quaternion(float x, float y, float z)
        {
            double r = Math.PI / 360, sx = Math.Sin(x * r), cx = Math.Cos(x * r), sy = Math.Sin(y * r), cy = Math.Cos(y * r), sz = Math.Sin(z * r), cz = Math.Cos(z * r);
            W = (float)(cy * cx * cz + sy * sx * sz);
            X = (float)(cy * sx * cz + sy * cx * sz);
            Y = (float)(sy * cx * cz - cy * sx * sz);
            Z = (float)(cy * cx * sz - sy * sx * cz);
        }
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
