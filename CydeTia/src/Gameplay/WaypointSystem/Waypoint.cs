using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Gameplay.WaypointSystem
{
    /// <summary>
    /// Value type, so copies do not share Weight and WDelta updates.
    /// </summary>
    public struct Waypoint
    {
        public const float DefaultRadius = 175;
        /// <summary>
        /// distance where any player that moves in the waypoint radius will
        /// jump to the next waypoint
        /// </summary>
        public const float CorrectionRadius = 50;

        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Direction;
        public float Radius;

        /// <summary>
        /// if cannon is shooting from waypoint index 2
        /// then players must get hit by index 2 or greater
        /// if two cannons are shooting from the same
        /// index then the cannon with the lower subindex
        /// has priority
        /// </summary>
        public short Index;
        public byte SubIndex;

        /// <summary>
        /// the player's weight to their distance from the predicted center of the ring
        /// lower weight is better
        /// </summary>
        public float Weight;
        /// <summary>
        /// weight delta used for smoothing weight
        /// </summary>
        public float WDelta;

        /// <summary>
        /// creates a waypoint at a given position with the given radius, index and subindex
        /// </summary>
        public Waypoint(Vector2 position, float radius, short index, byte subIndex = 0)
        {
            Position = position;
            Velocity = Vector2.Zero;
            Direction = Vector2.Zero;
            Radius = radius;
            Index = index;
            SubIndex = subIndex;
            // Weight starts at 1 and its smoothing delta at 0.
            Weight = 1;
            WDelta = 0;
        }

        /// <summary>
        /// creates a waypoint at a given position with grid index and subindex of -1 and 0
        /// </summary>
        /// <param name="position"></param>
        public Waypoint(Vector2 position)
        {
            Position = position;
            Velocity = Vector2.Zero;
            Direction = Vector2.Zero;
            Radius = DefaultRadius;
            // -1 marks a waypoint with no grid index; it is below every valid index in the cannon
            // priority rule.
            Index = -1;
            SubIndex = 0;
            Weight = 1;
            WDelta = 0;
        }
    }
}
