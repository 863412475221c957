/*
 * Holds a triangle's three corners and picks a random point on it, returning that point and the
 * face normal mapped into world space as a ray for particle emission.
 */
using System;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Interfaces;
using CydeTia.Util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;




namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public struct Tri
    {
        public Vector3 Pos1, Pos2, Pos3;

        public Tri(Triangle tri)
        {
            this.Pos1 = tri.Pos1;
            this.Pos2 = tri.Pos2;
            this.Pos3 = tri.Pos3;
        }

        public Ray GetRandomSurfaceEmissionData(ref Matrix world, float scale)
        {
            Ray retVal = new Ray();
            // The winding order decides which side the normal faces.
            Vector3 normal = SVector3.Normalize(Vector3.Cross(Pos3 - Pos1, Pos2 - Pos1));
            float x = (float)ParticleCreator.Rand.NextDouble();
            float y = (float)ParticleCreator.Rand.NextDouble();
            // Folds points that fall outside the triangle back inside, keeping the spread uniform;
            // for example, x 0.7 and y 0.6 become 0.3 and 0.4.
            if (x + y >= 1.0f) { x = 1.0f - x; y = 1.0f - y; }
            // Each axis computes Pos1 + x(Pos2 - Pos1) + y(Pos3 - Pos1).
            retVal.Position.X = MathHelper.Barycentric(Pos1.X, Pos2.X, Pos3.X, x, y);
            retVal.Position.Y = MathHelper.Barycentric(Pos1.Y, Pos2.Y, Pos3.Y, x, y);
            retVal.Position.Z = MathHelper.Barycentric(Pos1.Z, Pos2.Z, Pos3.Z, x, y);
            // Scaling happens in local space, before the world transform.
            retVal.Position.X *= scale;
            retVal.Position.Y *= scale;
            retVal.Position.Z *= scale;
            Vector3.Transform(ref retVal.Position, ref world, out retVal.Position);
            // Only the upper 3x3 of world is applied, so translation is ignored; the result is not
            // renormalized and is not unit length if world scales.
            retVal.Direction.X = (world.M11 * normal.X) + (world.M21 * normal.Y) + (world.M31 * normal.Z);
            retVal.Direction.Y = (world.M12 * normal.X) + (world.M22 * normal.Y) + (world.M32 * normal.Z);
            retVal.Direction.Z = (world.M13 * normal.X) + (world.M23 * normal.Y) + (world.M33 * normal.Z);
            return retVal;
        }
    }
}
