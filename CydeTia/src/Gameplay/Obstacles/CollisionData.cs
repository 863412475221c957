using Microsoft.Xna.Framework;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Entities;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.Obstacles
{
    /// <summary>
    /// Value type holding one collision's position, velocity, contact point, impulse and the
    /// obstacle hit; the constructor sets all five fields.
    /// </summary>
    public struct CollisionData
    {
        public Vector2 Position;
        public Vector2 Velocity;

		public Vector2 CollisionPoint;
		public Obstacle Obstacle;
        public float Impulse;

		public CollisionData(Vector2 pos, Vector2 vel, Vector2 colPoint, float impulse, Obstacle obstacle)
		{
			Position = pos;
			Velocity = vel;
			CollisionPoint = colPoint;
			Impulse = impulse;
			Obstacle = obstacle;
		}
	}
}
