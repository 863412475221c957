/*
 * A laser ability whose hit pushes enemies along the beam and then damages them. On the owner's
 * side, Activate runs the base activation and then plays the beam visuals and sounds; remote
 * copies only play those effects. Each enemy hit gets an impulse along ActivationDirection, then
 * direct damage at the collision point. The activation packet carries the activation time ahead of
 * the base data. Clone goes through the private constructor so that GlobalCooldown and ID carry
 * over.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
using CydeTia.Audio;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Input;
using CydeTia.GUI;
using System.Runtime.CompilerServices;
namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
	/// <summary>
	/// Laser that pushes each hit enemy along the beam with an impulse scaled by the inverse of its
	/// max mass, then deals damage.
	/// </summary>
	public class GravectorBeam : LaserAbility
	{
		/// <summary>
		/// Scaled per target by its reciprocal max mass. For example, Force 100 on a ship with
		/// MaxReciprocal 0.02 scales ActivationDirection by 2.
		/// </summary>
		public float Force;
		public float Damage;

		public GravectorBeam(
			string name, AbilityType type, AbilityAlignment alignment,
			float length, float width,
			int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
			float force,
			float damage) :
			base(name, type, alignment,
			length, width,
			canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,
			cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			ActivationState = ButtonWrapperState.Pressed;

			Force = force;
			Damage = damage;

			IsImpulseAbility = true;
		}

		/// <summary>
		/// Clone-only constructor that passes globalCooldown and id through to the base.
		/// </summary>
		private GravectorBeam(
			string name, AbilityType type, AbilityAlignment alignment,
			float length, float width,
			int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
			float globalCooldown,
			ushort id,
			float force,
			float damage) :
			base(name, type, alignment,
			length, width,
			canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,
			cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
			globalCooldown, id)
		{
			Force = force;
			Damage = damage;
		}
		public override void Activate()
		{
			// The effects play after base.Activate and read the same activation fields: position,
			// direction, CollisionLength and CollisionPoint.
			base.Activate();

			DoActivateMedia();
		}
		public override void ActivateRemote(float latency)
		{
			// The remote path only plays effects. Hits and impulses come from the owner's side.
			DoActivateMedia();
		}
		private void DoActivateMedia()
		{
			// The owner entity is looked up only for its faction tint, so it must be present in
			// EByID.
			Entity e = ClientManager.EByID[OwnerUID];

			float width1 = 2;
			// The first line set runs from the activation position forward over CollisionLength.
			// The second set below starts at the far end and points back, so the two pulses travel
			// in opposite directions.
			LineBatch.AddLinesWidthGain(2, 0.5f,
				ActivationPosition,
				ActivationDirection, CollisionLength, Width, 0.15f,
				e.Faction.BrightTint,
				LineDataManager.EnergyPulsePush, 1, 1, width1, true, 0);

			float width2 = 2;
			LineBatch.AddLinesWidthGain(2, 0.5f,
				ActivationPosition + ActivationDirection * CollisionLength, -ActivationDirection,
				CollisionLength, Width, 0.15f, e.Faction.BrightTint,
				LineDataManager.EnergyPulse, 1, 1, width2, true, 0);

			// The first burst spans the beam's length, the second sits just ahead of the origin,
			// and the third is at the collision point.
			ParticleCreator.Burst(ActivationPosition, ActivationDirection * CollisionLength, BurstDataManager.L_RostrumRectCollision,
				e.Faction.BrightTint, Width * GlobalCooldownMedium, 1, 1, CollisionLength * 0.0004f);
			ParticleCreator.Burst(ActivationPosition, ActivationDirection * 6, BurstDataManager.E_DistortSphere,
				Color.White, Width * 2, 1, 0);
			ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit,
				e.Faction.BrightTint,
				Width * 2, 1, 1);

			// Both sounds are placed on the ray from the owner's position to the collision point.
			AudioManager.PlaySoundOnRay(SBType.Ability, "newtonianWave", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint, 1);
			AudioManager.PlaySoundOnRay(SBType.Shot, "pewLowest", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint, 1);
		}

		public override void OnEnemyHit(ushort entityUID)
		{
			Entity e = ClientManager.EByID[entityUID];
			// Force divided by max mass, so heavier ships are pushed less for the same Force.
			float force = Force * e.Statistics.Mass.MaxReciprocal;
			// The impulse is stamped with NetworkActivationTime, which is why the activation time
			// is sent in the packet.
			e.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID,
				ActivationDirection * force);
			// The hit offset is CollisionPoint minus the target's position, which is the vector
			// from the target's centre to the impact point.
			e.DealDirectDamage(this, Damage, OwnerUID, CollisionPoint - e.Position2D, true);
		}
		public override void WriteUniqueActivationData()
		{
			// The activation time is written before the base data so that the impulse can use
			// NetworkActivationTime. Reads must follow the same order.
			WriteActivationTime();
			base.WriteUniqueActivationData();
		}
		public override void ReadActivationPacket()
		{
			// This reads the fields in the same order as WriteUniqueActivationData: the time
			// first, then the base data.
			ReadActivationTime();
			base.ReadActivationPacket();
		}
		public override float ShouldActivateUniqueLogic(AIShip ai)
		{
			// The base AI score is scaled by GlobalCooldownLong.
			return base.ShouldActivateUniqueLogic(ai) * GlobalCooldownLong;
		}
		public override Ability Clone()
		{
			// Every configuration field is copied, including Force and Damage.
			return new GravectorBeam(Name, Type, Alignment, Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles,
				Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
				GlobalCooldown, ID, Force, Damage);
		}
	}
}
