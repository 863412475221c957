namespace CydeTia.Gameplay.Entities
{
    using System;
    using Microsoft.Xna.Framework;
    using CydeTia.Util;
    /// <summary>
    /// Represents data about entity position/velocity/face-direction/rotation per frame. Entities take input in the form of their desired engine/a-burner/angvel ratios.
    /// </summary>
    public struct EntityState
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector2 FaceDirection;
        public float Rotation;
        public float EngineRatio;
        public float DesiredEngineRatio;
        public float AfterburnerRatio;
        public float DesiredAfterburnerRatio;
        public float AngularVelocityRatio;
        public float DesiredAngularVelocityRatio;
        public float SpaceBrakeRatio;
        public float DesiredSpaceBrakeRatio;

        /// <summary>
        /// Sets the entity's velocity to zero and forgets the desired ratios.
        /// </summary>
        public void Stop()
        {
            // Only the X and Z components are cleared; Y is kept because play happens on the X-Z
            // plane.
            Velocity.X = 0; Velocity.Z = 0;
            DesiredEngineRatio = 0; EngineRatio = 0;
            DesiredAfterburnerRatio = 0; AfterburnerRatio = 0;
        }
        /// <summary>
        /// Sets the desired engine ratios and ratios to zero.
        /// </summary>
        public void SetToNoInput()
        {
            DesiredEngineRatio = 0; EngineRatio = 0;
            DesiredAngularVelocityRatio = 0; AngularVelocityRatio = 0;
            DesiredAfterburnerRatio = 0; AfterburnerRatio = 0;
        }
        /// <summary>
        /// Sets the normalized face direction from the rotational value.
        /// </summary>
        public void SetFaceDirToRotation()
        {
            FaceDirection.X = (float)Math.Cos(Rotation);
            // The Y component is negated, so Rotation counts the other way from the usual screen
            // angle. SetRotationToFaceDir undoes the same sign, so the two methods round-trip.
            FaceDirection.Y = (float)Math.Sin(-Rotation);
        }
        /// <summary>
        /// Sets the rotational value from the normalized face direction.
        /// </summary>
        public void SetRotationToFaceDir()
        {
            Rotation = (float)Math.Atan2(-FaceDirection.Y, FaceDirection.X);
        }
        /// <summary>
        /// Position.X amd Position.Z as a vector2.
        /// </summary>
        public Vector2 Position2D()
        {
            return new Vector2(Position.X, Position.Z);
        }
    }
}
