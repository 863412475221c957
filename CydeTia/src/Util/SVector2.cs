/*
 * Normalizes 2D vectors in two ways. The fast versions add a small epsilon to the length, so a
 * zero vector stays zero and results fall just under unit length. AccurateNormalize divides by the
 * exact length and returns (1, 0) for a zero vector.
 */
using Microsoft.Xna.Framework;
using System;

namespace CydeTia.Util
{
    public static class SVector2
    {
        public static Vector2 Normalize(Vector2 v)
        {
            float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y) + MathUtil.Epsilon;
            v.X /= len;
            v.Y /= len;
            return v;
        }

        //use whenever accuracy > performance
        public static Vector2 AccurateNormalize(this Vector2 v)
        {
            float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);
            if (len > 0)
            {
                v.X /= len;
                v.Y /= len;
            }
            else //avoid nan
            {
                v.X = 1;
                v.Y = 0;
            }
            return v;
        }

        public static void Normalize(ref Vector2 v, out Vector2 u)
        {
            float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y) + MathUtil.Epsilon;
            u = new Vector2(v.X / len, v.Y / len);
        }
    }
}
