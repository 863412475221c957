/*
 * Pulls entities and projectiles along NormToCenter with a softened inverse-square force. The
 * force is Mass divided by distance squared plus a quarter of |Mass|, then divided by the target's
 * mass and scaled by time. Negative Mass reverses the direction. Live updates and prediction both
 * go through CommonEntityEffect, so predicted motion uses the same formula on whatever state it is
 * given. The owner entity is skipped. Projectiles whose mass is float.MaxValue are unaffected, and
 * any projectile that is moved is flagged to send a periodic update packet.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;
namespace CydeTia.Gameplay.Fields.FieldEffects
{
	public class GravityFieldEffect : FieldEffect
	{
		public float Mass;

		protected float MassDistanceModifier;

		protected float EffectiveRadiusSquared;

		protected ushort OwnerUID;

		/// <summary>
		/// For example, mass 10 gives a cutoff radius squared of about 678, a radius of about 26.
		/// </summary>
		public static readonly float CutOffForceReciprocal = 67.79661f;

		public override bool RequiresPrediction => true;

		public GravityFieldEffect(float mass, float tickInterval, int effectsEnemyEntities, int effectsEnemyProjectiles, int effectsFriendlyEntities, int effectsFriendlyProjectiles, ushort ownerUID = 0)
			: base(tickInterval, effectsEnemyEntities, effectsEnemyProjectiles, effectsFriendlyEntities, effectsFriendlyProjectiles)
		{
			Mass = mass;
			mass = Math.Abs(mass);
			// The softening term keeps the divisor above zero at the center when Mass is nonzero.
			// For example, mass 8 at distance 0 gives 8 / 2 = 4 before the mass and time factors.
			MassDistanceModifier = mass * 0.25f;
			EffectiveRadiusSquared = mass * CutOffForceReciprocal;
			OwnerUID = ownerUID;
		}

		public override void DoEntityEffect(Entity entity, ref Circle circle)
		{
			CommonEntityEffect(entity, ref circle, ref entity.SimulationState, ClientManager.TimeSmoothMultiplier);
		}

		public override void PredictionUpdate(Entity entity, ref EntityState state, ref Circle circle, float timeSmooth)
		{
			CommonEntityEffect(entity, ref circle, ref state, timeSmooth);
		}

		private void CommonEntityEffect(Entity entity, ref Circle circle, ref EntityState state, float timeSmooth)
		{
			// With the default OwnerUID of 0, only an entity whose UID is 0 is skipped.
			if (OwnerUID == entity.UID)
			{
				return;
			}
			float distanceSquared = circle.DistanceSquared;
			if (distanceSquared < EffectiveRadiusSquared)
			{
				ref Vector3 velocity = ref state.Velocity;
				float velocityChange = Mass / (distanceSquared + MassDistanceModifier) * entity.Statistics.Mass.MaxReciprocal * timeSmooth;
				velocity.X += velocityChange * circle.NormToCenter.X;
				velocity.Z += velocityChange * circle.NormToCenter.Y;
			}
		}

		public override void DoProjectileEffect(Projectile projectile, ref Circle circle, float timeSmooth)
		{
			// A float.MaxValue mass opts a projectile out of the pull entirely.
			if (projectile.Mass != float.MaxValue)
			{
				float distanceSquared = circle.DistanceSquared;
				if (distanceSquared < EffectiveRadiusSquared)
				{
					ref Vector2 velocity = ref projectile.Velocity;
					float velocityChange = Mass / (distanceSquared + MassDistanceModifier) / projectile.Mass * timeSmooth;
					velocity.X += velocityChange * circle.NormToCenter.X;
					velocity.Y += velocityChange * circle.NormToCenter.Y;
					// The projectile's velocity changed here, so it is marked to send a periodic
					// update packet.
					projectile.WritesPeriodicUpdatePacket = true;
				}
			}
		}

		public override float MinRequiredRadius()
		{
			// Returns the cutoff radius, beyond which no effect is applied.
			return (float)Math.Sqrt(EffectiveRadiusSquared);
		}
	}
}
