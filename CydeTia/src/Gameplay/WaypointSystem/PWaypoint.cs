using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.WaypointSystem
{
    /// <summary>
    /// Represents one of the placeable waypoints on the 2D plane map.
    /// </summary>
    public class PWaypoint : IAnimated, IMoveable, ILocation
    {
         /// <summary>
        /// The target object whose position this waypoint should sync to.
        /// </summary>
        public IAnimated Target;
        /// <summary>
        /// The position of this waypoint in the XZ plane.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// The movement vector that describes this instances movement in the XZ plane.
        /// </summary>
        public Vector2 Velocity;
        /// <summary>
        /// The radius to use when rendering this waypoint.
        /// </summary>
        public float Radius;
        /// <summary>
        /// The tint to use when rendering this waypoint.
        /// </summary>
        public Color Tint;
        /// <summary>
        /// The total time in seconds that this waypoint should last.
        /// </summary>
        public float Lifetime;
        /// <summary>
        /// The amount of time left before this waypoint expires.
        /// </summary>
        public float LifetimeRemaining;
        /// <summary>
        /// The faction that this waypoint is for. (When we use a target, we'll ask that target for its faction, that's why it's here).
        /// </summary>
        public FactionType Faction;

        /// <summary>
        /// Starts from the target's current position. If the target is already dead, the waypoint
        /// expires at once.
        /// </summary>
        public PWaypoint(IAnimated target,float radius, float lifetime, Color tint)
        {
            Target = target;
            Radius = radius;
            Tint = tint;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
            UpdateTargetData();
        }

        public PWaypoint(Vector2 position, float radius, float lifetime, Color tint)
        {
            Position = position;
            Radius = radius;
            Tint = tint;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
        }

        /// <summary>
        /// Returns true once the waypoint has expired and should be removed.
        /// </summary>
        public bool Update()
        {
            LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
            UpdateTargetData();
            return (LifetimeRemaining <= 0);
        }

        private void UpdateTargetData()
        {
            if (Target != null)
            {
                Position = Target.GetPosition2D();
                Velocity = Target.GetVelocity2D();
                // A waypoint expires when its target dies. Its last known position and velocity
                // are kept.
                if (Target.IsLive() == 0)
                {
                    LifetimeRemaining = 0;
                    Target = null;
                }
            }
        }

        #region IAnimated Members

        public void Dispose()
        {
            // Set to -1 rather than 0 so that IsLive reports not live and Update reports expired.
            LifetimeRemaining = -1;
            Target = null;
        }

        public int IsLive()
        {
            return((LifetimeRemaining > 0) ? 1 : 0);
        }

        #endregion

        #region IUnique Members

        /// <summary>
        /// Every waypoint returns the same id, 0, so this value cannot tell waypoints apart.
        /// </summary>
        public ushort GetUID()
        {
            return (0);
        }


        #endregion

        #region IMoveable Members

        /// <summary>
        /// The 2D Y component maps to world Z, with world Y fixed at 0.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 GetVelocity()
        {
            return (new Vector3(Velocity.X, 0, Velocity.Y));
        }

        public Vector2 GetVelocity2D()
        {
            return(Velocity);
        }

        public void SetVelocity(Microsoft.Xna.Framework.Vector3 velocity)
        {
            Velocity.X = velocity.X;
            Velocity.Y = velocity.Z;
        }

        public float GetRadius()
        {
            return Radius;
        }

        public float GetApproximateVolume()
        {
            return Util.MathUtil.SphereVolume(Radius);
        }

        public float GetApproximateSurfaceArea()
        {
            return Util.MathUtil.SphereSurfaceArea(Radius);
        }

        public Ray GetSurfaceRay()
        {
            return Util.MathUtil.GetUpwardRayInDisc(Position, Radius, ClientManager.Rand);
        }

        public float Visibility()
        {
            return 1;
        }
        #endregion

        #region ILocation Members

        public Microsoft.Xna.Framework.Vector3 GetPosition()
        {
            return (new Vector3(Position.X, 0, Position.Y));
        }

        public Vector2 GetPosition2D()
        {
            return Position;
        }
        #endregion

        #region ICollidable Members

        public Microsoft.Xna.Framework.Vector2 GetFaceDirection()
        {
            return(Vector2.UnitX);
        }

        #endregion

        #region IRotatable Members

        public float GetRotation()
        {
            return 0;
        }

        #endregion
    }
}
