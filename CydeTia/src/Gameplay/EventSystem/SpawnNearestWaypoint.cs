/*
 * Spawns entities at whichever waypoint of a path is nearest to a given point, facing along that
 * waypoint's direction. GetDistanceSquaredFromPoint stores the nearest waypoint it finds.
 * GetSpawnPosition and SetSpawnDirection read that stored waypoint, so they need a distance query
 * to run first.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.WaypointSystem;

namespace CydeTia.Gameplay.EventSystem
{
    public class SpawnNearestWaypoint : SpawnPoint
    {
        public Path Path;
        public Waypoint NearestWaypoint;

        public SpawnNearestWaypoint(Path path, int maxSpawnPulses = 0)
            : base(Vector2.Zero, 0, maxSpawnPulses, 4)
        {
            Path = path;
        }

        public override float GetDistanceSquaredFromPoint(
            Vector2 position)
        {
            // This has the side effect of caching the waypoint that the spawn methods below read.
            NearestWaypoint = Path.GetNearestWaypointToPoint(position);

            Vector2 v;
            v.X = NearestWaypoint.Position.X - position.X;
            v.Y = NearestWaypoint.Position.Y - position.Y;

            return v.X * v.X + v.Y * v.Y;
        }

        public override Vector3 GetSpawnPosition(
            Entity entity)
        {
            // The waypoint's 2D X and Y map to the 3D X and Z axes, with height 0.
            return new Vector3(
                        NearestWaypoint.Position.X,
                        0,
                        NearestWaypoint.Position.Y);
        }

        public override void SetSpawnDirection(
            Entity entity)
        {
            // Y is negated before Atan2. For example, a direction of (0, 1) gives Atan2(-1, 0),
            // which is -π/2.
            entity.SimulationState.Rotation = (float)Math.Atan2(
                    -NearestWaypoint.Direction.Y,
                    NearestWaypoint.Direction.X);
        }
    }
}
