/*
 * Places a particle emitter in world space by rebuilding its working ray from a fixed local-space
 * ray each time Update is called. Update saves the previous planar position, scales the local
 * position, moves it through the world matrix, and rotates the direction. The remaining members
 * read that working ray and scale, giving position, facing, radius and frame-to-frame planar
 * velocity.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts
{
    public class EmitterNode : IAnimated, IMoveable, ILocation
    {
        /// <summary>
        /// Local-space source ray; XNA's Ray is a struct, so Ray holds its own copy and each Update
        /// restarts from this value instead of compounding transforms.
        /// </summary>
        private Ray OriginalEmitter;
        public Ray Ray;
        public int Live;
        public float Scale;
        public float BaseScale;
        /// <summary>
        /// Planar position before the latest Update, with world X stored in X and world Z stored in
        /// Y.
        /// </summary>
        public Vector2 LastPos;

        public EmitterNode(Ray emitterRay, float scale)
        {
            OriginalEmitter = emitterRay;
            Ray = OriginalEmitter;
            Live = 1;
            BaseScale = scale;
            Scale = scale;
            LastPos = new Vector2();
        }

        /// <summary>
        /// Position is scaled before the world transform, so a local (1,0,2) with scale 2 becomes
        /// (2,0,4) first; direction uses only M11 through M33, ignoring translation, and is neither
        /// scaled nor normalized.
        /// </summary>
        public void Update(ref Matrix world, float scale)
        {
            LastPos.X = Ray.Position.X;
            LastPos.Y = Ray.Position.Z;
            Scale = BaseScale * scale;
            Ray.Position.X = OriginalEmitter.Position.X * scale;
            Ray.Position.Y = OriginalEmitter.Position.Y * scale;
            Ray.Position.Z = OriginalEmitter.Position.Z * scale;
            Vector3.Transform(ref Ray.Position, ref world, out Ray.Position);
            Ray.Direction.X = world.M11 * OriginalEmitter.Direction.X + world.M21 * OriginalEmitter.Direction.Y + world.M31 * OriginalEmitter.Direction.Z;
            Ray.Direction.Y = world.M12 * OriginalEmitter.Direction.X + world.M22 * OriginalEmitter.Direction.Y + world.M32 * OriginalEmitter.Direction.Z;
            Ray.Direction.Z = world.M13 * OriginalEmitter.Direction.X + world.M23 * OriginalEmitter.Direction.Y + world.M33 * OriginalEmitter.Direction.Z;
        }

        /// <summary>
        /// Built from the local ray and base scale, so the copy has Live reset to 1 and no world
        /// transform applied.
        /// </summary>
        public EmitterNode Clone()
        {
            return new EmitterNode(OriginalEmitter, BaseScale);
        }

        public int IsLive()
        {
            return Live;
        }

        #region im lazy
        public ushort GetUID()
        {
            return 0;
        }
        public Ray GetSurfaceRay()
        {
            return Ray;
        }

        public float Visibility()
        {
            return 1f;
        }

        public Vector3 GetVelocity()
        {
            return Ray.Direction;
        }

        public Vector2 GetVelocity2D()
        {
            // Planar displacement since the previous Update times the smoothing reciprocal; before
            // any Update this uses the zero LastPos.
            return new Vector2(Ray.Position.X - LastPos.X, Ray.Position.Z - LastPos.Y) * Gameplay.ClientManager.TimeSmoothReciprocal;
        }
        public void SetVelocity(Vector3 velocity)
        {
        }

        public float GetRadius()
        {
            return Scale;
        }

        public float GetApproximateVolume()
        {
            return Util.MathUtil.SphereVolume(Scale);
        }

        public float GetApproximateSurfaceArea()
        {
            return Util.MathUtil.SphereSurfaceArea(Scale);
        }

        public Microsoft.Xna.Framework.Vector3 GetPosition()
        {
            return Ray.Position;
        }

        public Microsoft.Xna.Framework.Vector2 GetPosition2D()
        {
            return new Vector2(Ray.Position.X, Ray.Position.Z);
        }

        public Microsoft.Xna.Framework.Vector2 GetFaceDirection()
        {
            return new Vector2(Ray.Direction.X, Ray.Direction.Z);
        }

        public float GetRotation()
        {
            return Util.MathUtil.GetRotationFromDirection(new Vector2(Ray.Direction.X, Ray.Direction.Z));
        }
        #endregion
    }
}
