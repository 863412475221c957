/*
 * Pushes or pulls entities in a charge-like way with a softened inverse-square law. The softening
 * term is a quarter of |Charge| and the cutoff radius squared is |Charge| times
 * CutOffForceReciprocal. When an owner is set, both are recomputed from the owner's current
 * maximum charge on every call. Inside the cutoff, the velocity change is -Charge times the
 * entity's charge, divided by distance squared plus the softening term, then scaled by reciprocal
 * mass and time. Charges of the same sign give a negative change along NormToCenter.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
namespace CydeTia.Gameplay.Fields.FieldEffects
{
	public class EMFieldEffect : FieldEffect
	{
		public float Charge;

		public ushort OwnerUID;

		private float ChargeDistanceModifier;

		private float EffectiveRadiusSquared;

		public static readonly float CutOffForceReciprocal = 10000f;

		public EMFieldEffect(ushort ownerUID, float charge, int effectsEnemyEntities, int effectsFriendlyEntities)
			: base(0f, effectsEnemyEntities, 0, effectsFriendlyEntities, 0)
		{
			OwnerUID = ownerUID;
			Charge = charge;
			charge = Math.Abs(charge);
			ChargeDistanceModifier = charge * 0.25f;
			// For example, charge 2 gives a cutoff radius squared of 20000, about 141.4 units, and
			// a softening term of 0.5.
			EffectiveRadiusSquared = charge * CutOffForceReciprocal;
		}

		public override void DoEntityEffect(Entity entity, ref Circle circle)
		{
			if (OwnerUID != 0)
			{
				// This looks up the owner on every call, so an owner UID that is set must still be
				// present in EByID.
				Charge = ClientManager.EByID[OwnerUID].Statistics.Charge.Max;
				float chargeMagnitude = Math.Abs(Charge);
				ChargeDistanceModifier = chargeMagnitude * 0.25f;
				EffectiveRadiusSquared = chargeMagnitude * CutOffForceReciprocal;
			}
			float distanceSquared = circle.DistanceSquared;
			if (distanceSquared < EffectiveRadiusSquared)
			{
				float velocityChange = -Charge * entity.Statistics.Charge.Max / (distanceSquared + ChargeDistanceModifier) * entity.Statistics.Mass.MaxReciprocal * ClientManager.TimeSmoothMultiplier;
				ref Vector3 velocity = ref entity.SimulationState.Velocity;
				velocity.X += velocityChange * circle.NormToCenter.X;
				velocity.Z += velocityChange * circle.NormToCenter.Y;
			}
		}

		public override float MinRequiredRadius()
		{
			return (float)Math.Sqrt(EffectiveRadiusSquared);
		}
	}
}
