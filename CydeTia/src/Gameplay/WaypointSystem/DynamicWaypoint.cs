using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using CydeTia.Interfaces;
using CydeTia.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem;

namespace CydeTia.Gameplay.WaypointSystem
{
    /// <summary>
    /// A waypoint that tracks a game object. The waypoint does not calculate intercept offscreen, so its calculated position when ulizing intercept
    /// may be off screen.
    /// </summary>
    public class DynamicWaypoint
    {
        public IAnimated Target;
        public Waypoint Waypoint;


        public DynamicWaypoint() { }

        /// <summary>
        /// Create a 2D point that tracks the given target. When the target dies, it is removed.
        /// </summary>
        public DynamicWaypoint(IAnimated target)
        {
            Target = target;
            // The waypoint starts at the target's current position with no intercept lead; the
            // lead is only added by Update.
            Waypoint = new Waypoint(target.GetPosition2D());
        }


        /// <summary>
        /// Updates waypoint's position to follow its target. Returns true if the waypoint should be removed.
        /// </summary>
        public bool Update(Entity relativeTo)
        {
            // A null target counts as already removed, so a waypoint built with the parameterless
            // constructor is dropped on its first update.
            if (Target == null) return true;
            // Only a live value of exactly 1 keeps tracking; any other value releases the target
            // and asks for removal.
            if (Target.IsLive() == 1)
            {
                //Target is alive. Update position.
                Waypoint.Position = Target.GetPosition2D();
                // Velocity is stored so the intercept offset below can lead the target.
                Waypoint.Velocity = Target.GetVelocity2D();
            }
            else
            {
                //Target is dead. Set to null and return true for removal from the image.
                Target = null;
                return true;
            }

            //Calculate bullet speed from relative location
            float bulSpeed = relativeTo.Statistics.Speed.Max + ((relativeTo.Statistics.EngineThrust.Max + relativeTo.Statistics.AfterburnerThrust.Max) * relativeTo.Statistics.Mass.MaxReciprocal / 0.0485f);

            //Calculate an intercept offset.
            Vector2 interceptOffset = MathUtil.GetInterceptOffset(bulSpeed, relativeTo.Position2D, Waypoint.Position, Waypoint.Velocity, 180f);
            //Add the intercept offset to the position.
            Waypoint.Position.X += interceptOffset.X;
            // The offset is added to the freshly copied target position each update, so it never
            // piles up across frames.
            Waypoint.Position.Y += interceptOffset.Y;

            // False keeps the waypoint; it is only removed once the target is gone.
            return false;
        }
    }
}
