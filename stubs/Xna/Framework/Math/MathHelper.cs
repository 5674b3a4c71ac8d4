// Stands in for Microsoft.Xna.Framework.MathHelper of XNA Game Studio 3.1. Not Microsoft's code.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float PiOver2 = MathF.PI / 2f;

        public static float ToRadians(float degrees) { return degrees * (MathF.PI / 180f); }
        public static float Clamp(float value, float min, float max) { return value > max ? max : value < min ? min : value; }
        public static float Distance(float value1, float value2) { return Math.Abs(value1 - value2); }
    }
}
