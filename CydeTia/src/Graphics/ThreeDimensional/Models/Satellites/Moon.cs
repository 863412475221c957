/*
 * Places a smaller Planet on an elliptical orbit around a parent planet. The constructor links
 * parent and moon through Satellite in both directions, sizes the moon and its orbit as multiples
 * of the parent's radius, and tilts the orbit relative to the parent's orientation. Each Update
 * recomputes the position from total game time around the parent's current position, recentres the
 * bounding spheres and points LightDirection at the active star. Only then does it run the base
 * update, so culling uses the new position.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;

namespace CydeTia.Graphics.ThreeDimensional.Models.Satellites
{
    public class Moon : Planet
    {
        public float OrbitInitialAngle, OrbitAngularVelocity, OrbitRadius;
        public Vector3 Right, Up;

        /// <summary>
        /// Builds on Planet's parameterless constructor, so the placeholder maps are not filled in
        /// and Sphere still has to be assigned.
        /// </summary>
        public Moon(
            Planet planet, float relativeRadius,
            float orientationXRotation, float orientationYRotation,
            float relativeOrbitRadius, float orbitLengthXMultiplier, float orbitLengthYMultiplier,
            float orbitInitialAngle, float orbitAngularVelocity,
            float angularVelocity, float ringInnerRadiusRatio, float ringOuterRadiusRatio)
        {
            Satellite = planet;
            planet.Satellite = this;
            planet.ShadowMin = 0.125f;
            ShadowMin = 0;

            // Preliminary calculations
            Radius = planet.Radius * relativeRadius;
            float combinedRadii = planet.Radius + Radius; // Used for checking satellite intersections
            CombinedRadiusSquared = combinedRadii * combinedRadii;
            planet.CombinedRadiusSquared = CombinedRadiusSquared;
            // The orbit tilt is applied in the parent's frame: this yaw and pitch come first, then
            // the parent's orientation.
            Matrix.CreateFromYawPitchRoll(orientationYRotation, orientationXRotation, 0,
                out OrientationMatrix);
            Matrix.Multiply(ref planet.OrientationMatrix, ref OrientationMatrix,
                out OrientationMatrix);
            OrbitRadius = planet.Radius * relativeOrbitRadius;
            OrbitAngularVelocity = orbitAngularVelocity;
            OrbitInitialAngle = orbitInitialAngle;
            AngularVelocity = angularVelocity;
            BoundingSphere.Radius = Radius;
            // The scaled axes make the orbit an ellipse: with OrbitRadius 300 and multipliers 1
            // and 0.5, it reaches 300 along Right and 150 along Up.
            Right = OrientationMatrix.Right * orbitLengthXMultiplier;
            Up = OrientationMatrix.Up * orbitLengthYMultiplier;
            Halo = PrimitiveManager.Halo180Thin1;
            // Position is still zero here, so these bounds only get their real centres in Update.
            HaloBoundingSphere = new BoundingSphere(Position, Radius * (1 + Halo.Width));
            
            RingInnerRadiusRatio = ringInnerRadiusRatio;
            RingInnerRadius = ringInnerRadiusRatio * Radius;
            if (ringInnerRadiusRatio != 0)
            {
                Ring = new FlatRing(180,
                    (ringOuterRadiusRatio / ringInnerRadiusRatio) - 1, 90, 1);
                RingBoundingSphere =
                    new BoundingSphere(Position, RingInnerRadius * (1 + Ring.Width));
            }

            // So the planet's principle atmospheric glow is still visible with a satellite
            Position.Y = planet.Position.Y + OrbitRadius *
                Math.Max(Math.Abs(Right.Y), Math.Abs(Up.Y));
        }

        public override void Update()
        {
            // The moon itself
            float angle = OrbitInitialAngle + (OrbitAngularVelocity * ClientManager.TotalElapsedGameTimeSeconds);
            // Starts from the parent's current position each frame, so the orbit follows the
            // parent as it moves.
            Position = Satellite.Position;
            Position += (float)Math.Cos(angle) * OrbitRadius * Right;
            Position += (float)Math.Sin(angle) * OrbitRadius * Up;
            BoundingSphere.Center = Position;
            RingBoundingSphere.Center = Position;
            HaloBoundingSphere.Center = Position;

            // Update the direction of the light used by the moon
            Vector3 lightDirection = SatelliteManager.ActiveStar.Position - Position;
            // Needs an active star; the vector runs from the moon toward the star.
            Util.SVector3.Normalize(ref lightDirection, out LightDirection);

            // Position is now updated, do the rest of planetside stuff
            base.Update();
        }
    }
}
