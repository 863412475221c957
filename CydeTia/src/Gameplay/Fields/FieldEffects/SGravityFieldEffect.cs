/*
 * Applies the same softened force as GravityFieldEffect, measured from a spherical shell rather
 * than from the center. The shell radius is the target radius plus the entity's bounding radius,
 * times RadiusMultiplier. The gap's sign flips the force inside the shell, and a gap of exactly 0
 * gives no force. The cutoff is checked on the squared gap, so the force acts in a band on both
 * sides of the shell. This class's own CommonEntityEffect does no owner check and skips world
 * objects unless EffectsObjects is set.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Interfaces;
using CydeTia.Util;
namespace CydeTia.Gameplay.Fields.FieldEffects
{
	public class SGravityFieldEffect : GravityFieldEffect
	{
		protected IAnimated Target;

		protected float TargetRadius;

		protected float RadiusMultiplier;

		protected bool EffectsObjects;

		public SGravityFieldEffect(float mass, int effectsEnemyEntities, int effectsFriendlyEntities, IAnimated target = null, float targetRadius = default(float), float radiusMultiplier = 1.1f, bool effectsObjects = false)
			: base(mass, 0f, effectsEnemyEntities, 0, effectsFriendlyEntities, 0)
		{
			Target = target;
			// When a target is given, the targetRadius argument is ignored.
			TargetRadius = ((target != null) ? target.GetRadius() : targetRadius);
			RadiusMultiplier = radiusMultiplier;
			EffectsObjects = effectsObjects;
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
			if (!EffectsObjects && entity.IsWObject)
			{
				return;
			}
			if (Target != null)
			{
				TargetRadius = Target.GetRadius();
			}
			// For example, with target radius 10, entity radius 2 and multiplier 1.1, the shell is
			// at 13.2. A distance of 20 gives a gap of 6.8, while a distance of 10 gives -3.2 with
			// sign -1.
			float surfaceRadius = (TargetRadius + entity.BoundingSphere.Radius) * RadiusMultiplier;
			float gap = circle.Distance - surfaceRadius;
			int gapSign = Math.Sign(gap);
			float gapSquared = gap * gap;
			if (gapSquared < EffectiveRadiusSquared)
			{
				float velocityChange = Mass / (gapSquared + MassDistanceModifier) * entity.Statistics.Mass.MaxReciprocal * timeSmooth * gapSign;
				ref Vector3 velocity = ref state.Velocity;
				velocity.X += velocityChange * circle.NormToCenter.X;
				velocity.Z += velocityChange * circle.NormToCenter.Y;
			}
		}
	}
}
