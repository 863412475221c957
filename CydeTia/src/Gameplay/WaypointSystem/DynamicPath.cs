/*
 * A path whose waypoints follow a moving target. OriginalWaypoints keeps the offsets given at
 * construction. Whenever the target has moved, Update rewrites each live waypoint's position as
 * its offset plus the target's current 2D position. Once the target is null or IsLive returns 0,
 * Update drops the target and returns true; otherwise it returns false. CorrectWaypointIfNecessary
 * lets the base pick a waypoint and, if the base made no correction, refreshes that waypoint's
 * position from the live array.
 */
using System.IO;
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.WaypointSystem
{
    public class DynamicPath : Path
    {
        #region Field(s)

        protected Interfaces.IAnimated Target;

        /// <summary>
        /// Starts at zero, so the first Update moves the waypoints unless the target sits exactly
        /// at the origin.
        /// </summary>
        protected Vector2 LastPosition;

        protected Waypoint[][] OriginalWaypoints;

        #endregion Field(s)

        #region Constructor(s)

        public DynamicPath(Interfaces.IAnimated target, FactionType[] factions, float priority, float hostility, bool loop, float radius, params Vector2[] positions)
            : base(factions, priority, hostility, loop, radius, positions)
        {
            Target = target;
            LastPosition = Vector2.Zero;
            // Target is set first so that the Update at the end of the copy already places the
            // waypoints around the target.
            CopyWaypointsToOriginalWaypoints();
            IsDynamic = true;
        }

        public DynamicPath(Interfaces.IAnimated target, FactionType[] factions, float priority, float hostility, bool loop, params Waypoint[][] waypoints)
            : base(factions, priority, hostility, loop, waypoints)
        {
            Target = target;
            LastPosition = Vector2.Zero;
            CopyWaypointsToOriginalWaypoints();
            IsDynamic = true;
        }

        #endregion Constructor(s)

        #region Method(s)

        protected void CopyWaypointsToOriginalWaypoints()
        {
            // Builds new outer and inner arrays with the same shape as Waypoints.
            OriginalWaypoints = new Waypoint[Waypoints.Length][];
            for (int i = 0; i < Waypoints.Length; i++)
                OriginalWaypoints[i] = new Waypoint[Waypoints[i].Length];

            for (int i = 0; i < Waypoints.Length; i++)
                for (int j = 0; j < Waypoints[i].Length; j++)
                    OriginalWaypoints[i][j] = Waypoints[i][j];

            //Note: Just swap the references to expedite loading.
            Waypoint[][] temp = Waypoints;
            // Swapping makes the arrays given to the base the offset store, and the new arrays
            // become the live ones that Update rewrites.
            Waypoints = OriginalWaypoints;
            OriginalWaypoints = temp;

            Update();
        }

        public override bool Update()
        {
            if (Target == null) return true;

            Vector2 position = Target.GetPosition2D();

            Vector2 diff;
            diff.X = position.X - LastPosition.X;
            diff.Y = position.Y - LastPosition.Y;
            // Any nonzero squared distance counts as movement; a still target leaves the waypoints
            // untouched.
            if (diff.X * diff.X + diff.Y * diff.Y > 0f)
            {
                for (int i = 0; i < Waypoints.Length; i++)
                    for (int j = 0; j < Waypoints[i].Length; j++)
                        Waypoints[i][j].Position = OriginalWaypoints[i][j].Position + position;

                LastPosition = position;
            }

            // Liveness is checked after the move, so a target's last position is still applied on
            // the call that drops it.
            if (Target == null || Target.IsLive() == 0)
            {
                Target = null;
                return true;
            }

            return false;
        }

        public override Waypoint CorrectWaypointIfNecessary(FactionType faction, Vector2 pos, float radius, Waypoint currentWaypoint, bool doLOSLogic, out bool pathCorrected, ushort patherUID)
        {
            Waypoint result = base.CorrectWaypointIfNecessary(faction, pos, radius, currentWaypoint, doLOSLogic, out pathCorrected, patherUID);

            // Index and SubIndex address the live array, giving the waypoint's current
            // target-relative position.
            if (!pathCorrected) result.Position = Waypoints[result.Index][result.SubIndex].Position;

            // Always reported as corrected.
            pathCorrected = true;

            return result;
        }
        
        #endregion Method(s)
    }
}
