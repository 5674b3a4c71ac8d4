// Stands in for Microsoft.Xna.Framework.Vector4 of XNA Game Studio 3.1. Not Microsoft's code.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4 operator *(Vector4 v, float s) { return new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s); }
        public static Vector4 operator *(float s, Vector4 v) { return v * s; }
        public static Vector4 operator /(Vector4 v, float s) { return new Vector4(v.X / s, v.Y / s, v.Z / s, v.W / s); }
        public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

        public bool Equals(Vector4 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector4 v && this == v; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z, W); }
        /// <summary>
        /// This stub uses the invariant culture, so decimals take a dot; XNA uses the current
        /// culture, which may print a comma.
        /// </summary>
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{{X:{0} Y:{1} Z:{2} W:{3}}}", X, Y, Z, W); }
    }
}
