namespace CydeTia.Util
{
    using Microsoft.Xna.Framework;

    using System;

    /// <summary>
    /// Provides additional helper methods for working with a Vector3.
    /// </summary>
    public static class SVector3
    {

        /// <summary>
        /// Normalizes the passed in vector and returns its normalized form.
        /// </summary>
        /// <param name="v">The vector to normalize.</param>
        /// <returns>The normalized vector.</returns>
        public static Vector3 Normalize(Vector3 v)
        {
            // Adding the epsilon keeps a zero vector from dividing by zero and yields zero instead
            // of NaN, but every result comes out slightly shorter than unit length.
            float l = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z) + MathUtil.Epsilon;
            v.X /= l;
            v.Y /= l;
            v.Z /= l;
            return v;
        }

        /// <summary>
        /// Normalizes the passed in vector and returns its normalized form. Handles near zero vector length by making sure the vector stays zero.
        /// </summary>
        /// <param name="v">The vector to normalize.</param>
        /// <returns>The normalized vector.</returns>
        public static Vector3 SmartNormalize(Vector3 v)
        {
            // No epsilon is added here, so a non-zero vector normalizes to exactly unit length.
            float l = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);

            // A zero-length vector is returned unchanged as zero, which avoids producing NaN
            // components.
            if (l > 0.0f)
            {
                v.X /= l;
                v.Y /= l;
                v.Z /= l;
            }

            return v;
        }

        /// <summary>
        /// Normalizes the passed in vector and stores its normalized form in the passed in normalized vector.
        /// </summary>
        /// <param name="v">The un-normalized vector.</param>
        /// <param name="u">The normalized vector.</param>
        public static void Normalize(ref Vector3 v, out Vector3 u)
        {
            // This is the same epsilon guard as the by-value overload, so a zero vector gives a
            // zero output rather than NaN.
            float l = (float)Math.Sqrt((v.X * v.X) + (v.Y * v.Y) + (v.Z * v.Z)) + MathUtil.Epsilon;
            u = new Vector3();
            u.X = v.X / l;
            u.Y = v.Y / l;
            u.Z = v.Z / l;
        }
    }
}
