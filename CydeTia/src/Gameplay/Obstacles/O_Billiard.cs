using System;
using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Interfaces;
using CydeTia.Util;


namespace CydeTia.Gameplay.Obstacles
{
	/// <summary>
	/// A ball obstacle that exchanges momentum with what it strikes and writes its own new velocity
	/// back to its target.
	/// </summary>
	public class O_Billiard : CydeTia.Gameplay.WaypointSystem.O_Ball
	{
		public float Mass;

		public O_Billiard(IAnimated target, float radius, float mass, ObstacleMaterialType material = ObstacleMaterialType.Metal)
			: base(target, radius, material)
		{
			this.Mass = mass;
		}

		override public Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse)
		{
			Vector2 oldVelocity = velocity;

			// Both velocities are replaced at once, the ball's into its own field and the craft's
			// into the local copy.
			MathUtil.ResolveBilliardBallCollision(this.Position, this.Velocity, this.Radius, this.Mass, position, velocity, mass, out this.Velocity, out velocity, out impulse, out collisionPoint);

			//Calculate how much the velocity has changed - this should equal the impulse added which is useful for damage calculation below.
			Vector2 diff = new Vector2
			{
				X = velocity.X - oldVelocity.X,
				Y = velocity.Y - oldVelocity.Y
			};
			impulse = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);

			//Only run through the entity damage calculation loop if we are dealing with an Entity - not an Etherlicth or other obstacle.
			if (Target is Entity)
			{
				//First, remove the velocity of the character we impacted into from the equation, so that if they are stationary along the path of the billiard it still 'bounces'
				Vector2 targetVelocity = this.Target.GetVelocity2D();
				// Measuring the ball relative to the target keeps damage nonzero when the target
				// is stationary along the ball's path.
				var newVelocity = new Vector2
				{
					X = this.Velocity.X - targetVelocity.X,
					Y = this.Velocity.Y - targetVelocity.Y
				};

				//Now check to do media and damage effects for the player in the locus.
				var speed = (float)Math.Sqrt(newVelocity.X * newVelocity.X + newVelocity.Y * newVelocity.Y);
				ClientManager.DoEntityCollisionDamageAndMedia(Target as Entity, this.Position, this.Velocity, collisionPoint, speed, this);
				(Target as Entity).RemoteEffectUpdateSkip(1);
			}

			// The target is pushed to the new velocity after any damage, mapping 2D Y back onto 3D
			// Z.
			Target.SetVelocity(new Vector3(this.Velocity.X, 0, this.Velocity.Y));

			return velocity;
		}
	}
}
