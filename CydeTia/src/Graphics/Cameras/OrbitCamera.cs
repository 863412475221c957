using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Graphics.Cameras
{
    /// <summary>
    /// An orbiting camera
    /// </summary>
    public class OrbitCamera : Camera
    {
        private float OrbitSpeed, ZoomSpeed, TruckSpeed;

        /// <summary>
        /// The position that the camera targets
        /// </summary>
        public Vector3 TargetPosition;

        /// <summary>
        /// The bounds the target position is clamped to while trucking
        /// </summary>
        public float RadialClampMin, RadialClampMax;

        /// <summary>
        /// The camera roll angle
        /// </summary>
        public float RollTheta;

        /// <summary>
        /// The inverse view matrix
        /// </summary>
        private Matrix InverseView;

        /// <summary>
        /// Constructs a new orbit camera
        /// </summary>
        /// <param name="minDist">The minimum orbit distance</param>
        /// <param name="maxDist">The maximum orbit distance</param>
        /// <param name="truckSpeed">The speed at which the camera trucks</param>
        /// <param name="orbitSpeed">The speed at which the camera orbits</param>
        /// <param name="zoomSpeed">The speed at which linear distance is adjusted</param>
        /// <param name="radialClampMin">The lower bound for the target position</param>
        /// <param name="radialClampMax">The upper bound for the target position</param>
        /// <param name="nearPlane">The distance to the near plane</param>
        /// <param name="farPlane">The distance to the far plane</param>
        public OrbitCamera(float minDist, float maxDist, float truckSpeed, float orbitSpeed, float zoomSpeed,
            float radialClampMin, float radialClampMax, float nearPlane = 0.025f,
            float farPlane = 1000f)
        {
            this.MinDistance = minDist;
            this.MaxDistance = maxDist;
            this.TruckSpeed = truckSpeed;
            this.OrbitSpeed = orbitSpeed;
            this.ZoomSpeed = zoomSpeed;
            this.RadialClampMin = radialClampMin;
            this.RadialClampMax = radialClampMax;
            this.NearPlane = nearPlane;
            this.FarPlane = farPlane;
            this.InitDefaults();
        }

        private void InitDefaults()
        {
            this.FieldOfView = MathHelper.ToRadians(45f);
            this.AspectRatio = ClientManager.AspectRatio;
            this.View = new Matrix();
            this.Projection = new Matrix();
            this.ViewProjection = new Matrix();
            this.InverseView = Matrix.Identity;
            this.Frustum = new BoundingFrustum(Matrix.Identity);
            this.FrustumWithDollyOut = new BoundingFrustum(Matrix.Identity);
            this.Up = Vector3.Forward;
        }

        /// <summary>
        /// Trucks, zooms and orbits the camera from the given input values
        /// </summary>
        public void HandleInput(Vector2 track, Vector2 orbit, float zoomAdjust, bool doTruckClampingLogic = true)
        {
            //Truck
            Vector4 worldTrack = new Vector4(track.X, track.Y, 0, 0);
            // Truck speed scales with the current orbit distance, so a zoomed-out camera pans
            // farther per unit of input and the on-screen pan rate stays roughly constant.
            float length = track.Length() * TruckSpeed * this.Distance;
            worldTrack = Vector4.Transform(worldTrack, InverseView);
            // Zeroing Y after the view-space to world-space transform keeps the target on its
            // horizontal plane. The vector is then rescaled so tilted views don't truck slower.
            worldTrack.Y = 0; //Don't truck vertically
            worldTrack.W = 0;
            // The epsilon floor avoids dividing by zero when the input is zero or points straight
            // along world Y. Either case leaves a near-zero track.
            float worldTrackLength = Math.Max(worldTrack.Length(), MathUtil.Epsilon);
            worldTrack *= length / worldTrackLength;

            //Adjust position and target position
            //Maintain position target difference
            Vector3 originalTargetPosition = TargetPosition;
            TargetPosition.X += worldTrack.X;
            TargetPosition.Z += worldTrack.Z;

            if (doTruckClampingLogic)
            {
                //Clamp
                TargetPosition = MathUtil.Clamp( TargetPosition, RadialClampMin, RadialClampMax );
            }

            // The position moves by the target's clamped change, not by the raw track, so the
            // camera-to-target offset is kept even when clamping stops the target.
            Position += TargetPosition - originalTargetPosition;

            //Zoom
            this.Distance += zoomAdjust * this.ZoomSpeed;
            // Distance is clamped here, before orbiting, because the orbit step and the final
            // re-projection both use it.
            this.Distance = MathHelper.Clamp(this.Distance, this.MinDistance, this.MaxDistance);

            //Orbit
            Vector4 worldOrbit = new Vector4(orbit.X, orbit.Y, 0, 0);
            worldOrbit = Vector4.Transform(worldOrbit, InverseView);

            // Orbit input is scaled by distance so the angular speed stays roughly constant. The
            // step is applied as a straight move, and the re-projection below pulls the position
            // back onto the sphere.
            float orbitMultiplier = OrbitSpeed * this.Distance;
            Position.X += worldOrbit.X * orbitMultiplier;
            Position.Y += worldOrbit.Y * orbitMultiplier;
            Position.Z += worldOrbit.Z * orbitMultiplier;

            //Move position and up
            Vector3 TargetToPosition = this.Position - this.TargetPosition;
            // Clamping the length to epsilon avoids a divide by zero if the position lands on the
            // target. In that case the camera stays at the target.
            float vectorLength = Math.Max(MathUtil.Epsilon, TargetToPosition.Length());
            // Re-projection puts the camera exactly Distance from the target. For example, a
            // 12-unit offset with Distance 10 is scaled by 10/12.
            this.Position = this.TargetPosition + TargetToPosition * (this.Distance / vectorLength);
            // Up is rebuilt from the offset and the camera's world right axis, so it stays
            // perpendicular to the view direction after orbiting.
            this.Up = Vector3.Cross(Position - TargetPosition, Vector3.Transform(Vector3.UnitX, InverseView));
            this.Up.Normalize();
        }

        /// <summary>
        /// Moves the camera target by the given offset
        /// </summary>
        public void ForcedTruck(Vector2 truck)
        {
            // The screen-space Y offset maps to world Z. Target and position move together and are
            // never clamped, so the orbit offset is kept.
            TargetPosition.X += truck.X;
            TargetPosition.Z += truck.Y;
            Position.X += truck.X;
            Position.Z += truck.Y;
        }

        public override void Update(GameTime gameTime, CameraMoveData cameraMove)
        {
            Matrix.CreatePerspectiveFieldOfView(
                this.FieldOfView, this.AspectRatio,
                this.NearPlane, this.FarPlane, out this.Projection);

            //Recalulate view, the right vector, the frustum, the view projection, and the up vector
            this.View = Matrix.CreateLookAt(this.Position, this.TargetPosition, this.Up) * Matrix.CreateRotationZ(RollTheta);
            // Forward is normalized, so it is undefined if Position equals TargetPosition.
            // HandleInput only keeps the two apart when Distance is above zero.
            this.Forward = Vector3.Normalize(this.TargetPosition - this.Position);
            this.Right = Vector3.Normalize(Vector3.Cross(this.Forward, this.Up));
            this.FrustumWithDollyOut.Matrix = this.View;
            Matrix.Multiply(ref this.View, ref this.Projection, out this.ViewProjection);
            Matrix.Invert(ref this.ViewProjection, out this.InverseViewProjection);
            // The transpose stands in for the inverse. HandleInput only uses InverseView on
            // direction vectors (W = 0), where the view's translation doesn't matter.
            Matrix.Transpose(ref this.View, out this.InverseView);
            this.FrustumWithDollyOut.Matrix = Matrix.Multiply(this.FrustumWithDollyOut.Matrix, this.Projection);
            this.Frustum.Matrix = this.ViewProjection;

            //Recalculate velocity
            Velocity = (Position - LastPosition) * ClientManager.TimeSmoothReciprocal;

            // LastPosition is stored after computing velocity, so Velocity is the per-update
            // displacement scaled by the smoothed time reciprocal.
            LastPosition = Position;
        }
    }
}
