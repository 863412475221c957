/*
 * Represents a 2D circle on the ground plane and tests points and spheres against it; Vector3
 * inputs are read as X and Z and matched to the circle's X and Y. The constructors cache the
 * squared radius and its reciprocal. The point tests return 0 or 1, a distance, or a falloff
 * without changing the circle. MasterIntersect tests a BoundingSphere and stores the distance, the
 * direction and an overlap ratio in the circle's own fields for the caller to read.
 */
using System;
using Microsoft.Xna.Framework;


namespace CydeTia.Util {
    /// <summary>
    /// Defines a 2D circle.
    /// </summary>
    public struct Circle {
        /// <summary>
        /// Center position of this Circle.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// Gets or sets the radius of this Circle
        /// </summary>
        public float Radius;

        /// <summary>
        /// Set only by the constructors, so assigning Radius later leaves both at their old values.
        /// A radius of 0 makes the reciprocal infinite.
        /// </summary>
        public float RadiusSquared;
        public float RadiusReciprocal;
        /// <summary>
        /// Written by MasterIntersect. The constructors start the distance fields at Epsilon and
        /// the ratio at 0.
        /// </summary>
        public int Intersected;

        public float Distance;
        public float DistanceSquared;
        public float DistanceRatio;

        /// <summary>
        /// Unit direction on the ground plane from the sphere's center toward this circle's center.
        /// </summary>
        public Vector2 NormToCenter;


        #region Creation

        public Circle(Vector2 position, float radius) {
            this.Position = position;
            this.Radius = radius;

            RadiusSquared = radius*radius;
            RadiusReciprocal = 1f/Radius;
            Intersected = 0;

            Distance = MathUtil.Epsilon;
            DistanceSquared = MathUtil.Epsilon;
            DistanceRatio = 0;

            NormToCenter = new Vector2();
        }

        public Circle(ref Vector2 position, float radius) {
            this.Position = position;
            this.Radius = radius;

            RadiusSquared = radius*radius;
            RadiusReciprocal = 1f/Radius;
            Intersected = 0;

            Distance = MathUtil.Epsilon;
            DistanceSquared = MathUtil.Epsilon;
            DistanceRatio = 0;

            NormToCenter = new Vector2();
        }

        /// <summary>
        /// The vector's Y is dropped; its Z becomes the circle's Y.
        /// </summary>
        public Circle(Vector3 position, float radius) {
            Position = new Vector2();
            Position.X = position.X;
            Position.Y = position.Z;
            this.Radius = radius;

            RadiusSquared = radius*radius;
            RadiusReciprocal = 1f/Radius;
            Intersected = 0;

            Distance = MathUtil.Epsilon;
            DistanceSquared = MathUtil.Epsilon;
            DistanceRatio = 0;

            NormToCenter = new Vector2();
        }

        #endregion

        #region Intersection

        /// <summary>
        /// Checks to see if this <see cref="Circle"/> is intersected by the specified <see cref="Vector3"/> 
        /// </summary>
        /// <param name="point">The point to check with.</param>
        public int Intersect(Vector3 point) {
            // The test is strict, so a point exactly on the edge returns 0. With radius 2, a point
            // at distance 2 gives 4 < 4, which is false.
            float dx = point.X - Position.X;
            float dz = point.Z - Position.Y;
            float distanceSq = dx*dx + dz*dz;

            if (distanceSq < RadiusSquared)
                return 1;
            return 0;
        }

        /// <summary>
        /// Checks to see if this <see cref="Circle"/> is intersected by the specified <see cref="Vector3"/> 
        /// </summary>
        /// <param name="point">The point to check with.</param>
        public int Intersect(ref Vector3 point) {
            float dx = point.X - Position.X;
            float dz = point.Z - Position.Y;
            float distanceSq = dx*dx + dz*dz;

            if (distanceSq < RadiusSquared)
                return 1;
            return 0;
        }

        /// <summary>
        /// Checks to see if this <see cref="Circle"/> is intersected by the specified <see cref="Vector2"/> 
        /// </summary>
        /// <param name="point">The point to check with.</param>
        public int Intersect(Vector2 point) {
            float dx = point.X - Position.X;
            float dy = point.Y - Position.Y;
            float distanceSq = dx*dx + dy*dy;

            if (distanceSq < RadiusSquared)
                return 1;
            return 0;
        }

        /// <summary>
        /// Checks to see if this <see cref="Circle"/> is intersected by the specified <see cref="Vector2"/> 
        /// </summary>
        /// <param name="point">The point to check with.</param>
        public int Intersect(ref Vector2 point) {
            float dx = point.X - Position.X;
            float dy = point.Y - Position.Y;
            float distanceSq = dx*dx + dy*dy;

            if (distanceSq < RadiusSquared)
                return 1;
            return 0;
        }

        /// <summary>
        /// Returns the true distance for points inside, taking the square root only then, and null
        /// otherwise.
        /// </summary>
        public float? IntersectDistance(Vector3 point) {
            float dx = point.X - Position.X;
            float dz = point.Z - Position.Y;
            float distanceSq = dx*dx + dz*dz;

            if (distanceSq < RadiusSquared)
                return (float) Math.Sqrt(distanceSq);
            return null;
        }
        public float? IntersectDistance(ref Vector3 point) {
            float dx = point.X - Position.X;
            float dz = point.Z - Position.Y;
            float distanceSq = dx*dx + dz*dz;

            if (distanceSq < RadiusSquared)
                return (float) Math.Sqrt(distanceSq);
            return null;
        }
        public float? IntersectDistance(Vector2 point) {
            float dx = point.X - Position.X;
            float dy = point.Y - Position.Y;
            float distanceSq = dx*dx + dy*dy;

            if (distanceSq < RadiusSquared)
                return (float) Math.Sqrt(distanceSq);
            return null;
        }
        public float? IntersectDistance(ref Vector2 point) {
            float dx = point.X - Position.X;
            float dy = point.Y - Position.Y;
            float distanceSq = dx*dx + dy*dy;

            if (distanceSq < RadiusSquared)
                return (float) Math.Sqrt(distanceSq);
            return null;
        }

        /// <summary>
        /// Returns 1 at the center, falling to 0 at the edge with the square of the distance; null
        /// outside. With radius 2 and distance 1: (4 - 1) / 4 = 0.75.
        /// </summary>
        public float? IntersectPercent(Vector3 point) {
            float dx = point.X - Position.X;
            float dz = point.Z - Position.Y;
            float distanceSq = dx*dx + dz*dz;

            if (distanceSq < RadiusSquared)
                return (RadiusSquared - distanceSq)/(RadiusSquared);
            return null;
        }
        public float? IntersectPercent(ref Vector3 point) {
            float dx = point.X - Position.X;
            float dz = point.Z - Position.Y;
            float distanceSq = dx*dx + dz*dz;

            if (distanceSq < RadiusSquared)
                return (RadiusSquared - distanceSq)/(RadiusSquared);
            return null;
        }
        public float? IntersectPercent(Vector2 point) {
            float dx = point.X - Position.X;
            float dy = point.Y - Position.Y;
            float distanceSq = dx*dx + dy*dy;

            if (distanceSq < RadiusSquared)
                return (RadiusSquared - distanceSq)/(RadiusSquared);
            return null;
        }
        public float? IntersectPercent(ref Vector2 point) {
            float dx = point.X - Position.X;
            float dy = point.Y - Position.Y;
            float distanceSq = dx*dx + dy*dy;

            if (distanceSq < RadiusSquared)
                return (RadiusSquared - distanceSq)/(RadiusSquared);
            return null;
        }
       

        /// <summary>
        /// Because this is a struct, it must be called on a variable to keep the stored results;
        /// calling it on a copy updates only the copy.
        /// </summary>
        public int MasterIntersect(ref BoundingSphere sphere, bool intersectOnlyAtEdge, float edgeThickness) {
            //Distance
            float dx = Position.X - sphere.Center.X;
            float dz = Position.Y - sphere.Center.Z; //b/c y is up in world space
            // Epsilon keeps Distance above zero, so the divisions below work even when the centers
            // coincide.
            DistanceSquared = dx*dx + dz*dz + MathUtil.Epsilon;
            Distance = (float) Math.Sqrt(DistanceSquared);

            //NormToCenter
            NormToCenter.X = dx/Distance;
            NormToCenter.Y = dz/Distance;

            //Distance Ratios
            DistanceRatio = (Radius + sphere.Radius - Distance)*RadiusReciprocal;

            Intersected = 0;
            if (!intersectOnlyAtEdge) {
                if (Distance < Radius + sphere.Radius)
                    Intersected = 1;
            }
            else {
                // Only spheres near the rim count. With radius 10, sphere radius 1 and thickness
                // 0.5, distance 11 gives 1 <= 1.5, a hit, but distance 5 gives 5 > 1.5, a miss
                // even though the sphere is inside.
                if (Math.Abs(Distance - Radius) <= sphere.Radius + edgeThickness)
                    Intersected = 1;
            }

            return Intersected;
        }

        public float Area {
            get { return MathHelper.Pi*Radius*Radius; }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Returns the circle with the smaller radius; on equal radii it returns a.
        /// </summary>
        public static Circle Min(Circle a, Circle b) {
            return a.Radius > b.Radius ? b : a;
        }

        #endregion
    }
}
