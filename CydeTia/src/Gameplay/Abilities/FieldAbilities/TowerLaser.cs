/*
 * A hostile ability with no costs that fires from the owner at each enemy in range and in line of
 * sight. Damage is split by the number of targets. The activation check fills HitEnemyEntityUIDs
 * and filters it by laser line of sight. Charging shows an aim column and crosshairs for the
 * charge time, which is cut by latency when the owner is remote. Activation records NumHits,
 * applies the hits and bursts a column. Each hit draws a line, deals scaled damage, applies a
 * buff, and plays a burst and a sound. NumHits is written between the position and the hit list
 * and read back in the same order.
 */
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
	using System;

	using Microsoft.Xna.Framework;

	using Audio;
	using Buffs;
	using Gameplay.EventSystem;
	using GUI;
	using Util;
	using Gameplay.Entities.Ships.AIShips;
	using Gameplay.Obstacles;
	using Graphics.ThreeDimensional.LineSystem;
	using Graphics.ThreeDimensional.Models.AttachedModels;
	using Graphics.ThreeDimensional.ParticleSystem;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
	using Graphics.ThreeDimensional.ParticleSystem.Particles;
	using Graphics.ThreeDimensional.Sprite3D;
	using Graphics.TwoDimensional.SpriteSheets;
	using Interfaces;
	using CydeTia.Gameplay.Entities.Ships.AIShips;

	public class TowerLaser : Ability
	{
		#region Fields

		public float Radius;
		public float Damage;
		public float Duration;
		/// <summary>
		/// Each target takes Damage / NumHits^DividePower. Example: Damage 100 over 4 hits gives 50
		/// each at DividePower .5, or 25 each at DividePower 1.
		/// </summary>
		public float DividePower;

		/// <summary>
		/// NumHits comes from a byte cast, so only the low 8 bits of the count are kept.
		/// </summary>
		public byte NumHits;

		/// <summary>
		/// ColumnHeight is the height of the aim cylinder shown while charging.
		/// </summary>
		private static float ColumnHeight = 4000;

		#endregion

		#region Constructors

		/// <summary>
		/// The type and alignment are fixed, and every cost and the payload are zero.
		/// </summary>
		public TowerLaser(string name, float radius, float duration, float damage, float dividePower, float cooldown)
			: base(name, AbilityType.DirectOffensive, AbilityAlignment.Hostile, cooldown, 0, 0, 0, 0, 0)
		{
			this.Radius = radius;
			this.Duration = duration;
			this.Damage = damage;
			this.DividePower = dividePower;
		}
		private TowerLaser(string name, float radius, float duration, float damage, float dividePower, float cooldown, ushort id)
			: base(name, AbilityType.DirectOffensive, AbilityAlignment.Hostile, cooldown, 0, 0, 0, 0, 0, 0, id)
		{
			this.Radius = radius;
			this.Duration = duration;
			this.Damage = damage;
			this.DividePower = dividePower;
		}

		#endregion

		#region Methods

		#region ActivationLogic

		public override bool UniqueCanActivate()
		{
			// The lists are cleared so that only enemies from this check are counted.
			this.ClearHitLists();
			Entities.Entity ownerEntity = ClientManager.EByID[this.OwnerUID];
			ClientManager.GetEnemyCircleCollisions(this, ownerEntity.Position2D, this.Radius, true, true);
			this.FilterHitsByLOS(HitEnemyEntityUIDs, ownerEntity.Faction.Type, ownerEntity.Position2D, 1f, ObstructType.Laser);
			if (HitEnemyEntityUIDs.Count > 0)
				return true;

			if(this.CanAddErrorMessage())
				AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);
			return false;
		}
		public override void BeginChargeIndicator(IANode node)
		{
			base.BeginChargeIndicator(node);
			float chargingTime = this.ChargingAbility.MaxChargeTime;
			// For a remote owner the charge time is cut by latency and kept at least Epsilon.
			// Example: 1.5 with .2 of latency gives 1.3.
			if (ClientManager.EByID[this.OwnerUID].IsLocal == 0)
			{
				chargingTime -= NetManager.GetAccurateLatency(this.OwnerUID, this.ChargingAbility.NetworkActivationTime);
				chargingTime = Math.Max(chargingTime, MathUtil.Epsilon);
			}


			float columnHeight = ColumnHeight;
			ClientManager.AddAttachedModel(node, SimpleModelManager.AimCylinder, ClientManager.EByID[this.OwnerUID].Faction.BrightTint, BlendType.Additive, chargingTime, 
				0, columnHeight, 1, 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, false, .35f);

			float orbitAdjust = MathHelper.PiOver2 / 15;
			float overlayAlpha = 1f;
			// The first crosshair sits at Radius. The second runs from Radius outward with alpha
			// going from 0 to 1.
			ClientManager.AddAttachedModel(node, SimpleModelManager.CrossHair, ClientManager.EByID[this.OwnerUID].Faction.BrightTint, BlendType.Additive, chargingTime, 
				this.Radius, 0, 1, 0, 1, 1, 0, 0, 0, 0, orbitAdjust, 0, overlayAlpha, false, .35f);

			float inwardAlpha = 0;
			float outwardAlpha = 1f;
			ClientManager.AddAttachedModel(node, SimpleModelManager.CrossHair, ClientManager.EByID[this.OwnerUID].Faction.BrightTint, BlendType.Additive, chargingTime, 
				this.Radius, this.Radius, 1f, .1f, 0, 2, 0, 0, 0, 0, inwardAlpha, 0, outwardAlpha, false, .35f);
		}
		public override void Activate()
		{
			// NumHits must be set before DoLocalHitLogic, because OnEnemyHit divides damage by it.
			this.NumHits = (byte)this.HitEnemyEntityUIDs.Count;
			this.DoLocalHitLogic();
			base.Activate();

			this.CommonActivate();
		}
		public override void ActivateRemote(float latency)
		{
			base.ActivateRemote(latency);

			this.CommonActivate();
		}
		private void CommonActivate()
		{
			Entities.Entity shooter = ClientManager.EByID[this.OwnerUID];

			ParticleCreator.Burst(this.ActivationPosition, new Vector3(0, 2000f, 0),
				BurstDataManager.L_RostrumRectCollisionCylinder, shooter.Faction.BrightTint, 10f, 1, 1, 2, false);
		}

		#endregion

		#region Hit Logic

		public override void OnEnemyHit(ushort entityUID)
		{
			Entities.Entity target = ClientManager.EByID[entityUID];
			Entities.Entity owner = ClientManager.EByID[this.OwnerUID];

			float ratio = 1f / (float)Math.Pow(this.NumHits, this.DividePower);
			float ratioSqrt = (float)Math.Sqrt(ratio);
			// Line distance scales with the square root of ratio: 4 hits at DividePower 1 give 20
			// * .5 = 10.
			float localDistance = 20f * ratioSqrt;

			Color cylinderColor = owner.Faction.BrightTint;
			float startDistance = 0;
			float thickness = 3.75f; 
			IAnimated animated = owner;
			float streakDelay = 0f;
			
			LineBatch.AddDoubleAttachedLine(animated, target, localDistance, startDistance, cylinderColor, LineDataManager.Gradiant, 1, 1, thickness, true, streakDelay);

			target.DealDirectDamage(this, this.Damage * ratio, this.OwnerUID, owner.Position2D - target.Position2D);
			// The buff lasts Duration minus the estimated latency.
			float remainingTime = this.Duration - this.EstimatedLatency;

			BuffManager.F_Medium.Apply(target.UID, target.UID, remainingTime);
			// This takes a second square root, so the burst uses the fourth root of ratio. A ratio
			// of .25 gives about .707, which makes a burst of about 106.
			ratioSqrt = (float)Math.Sqrt((double)ratioSqrt);
			ParticleCreator.Burst(target.Position2D, target.Velocity2D, BurstDataManager.E_Luminade, cylinderColor, 150 * ratioSqrt, 1, 0, ratioSqrt * 0.3333f, false);
			
			// The shot sound's power follows the same damage ratio.
			AudioManager.PlaySoundOnRay(SBType.Shot, "towerShot", owner.Position2D, target.Position2D).SetPowerRatio(ratio);
		}

		#endregion

		#region Networking Helpers

		public override void WriteUniqueActivationData()
		{
			this.WriteActivationPosition();
			// Write order is position, NumHits, hit list, and ReadActivationPacket must read in
			// the same order.
			NetManager.Writer.Write(this.NumHits);
			this.WriteOnActivateHitPacket();
		}
		public override void ReadActivationPacket()
		{
			this.ReadActivationPosition();
			this.NumHits = NetManager.Reader.ReadByte();
			this.ReadHitPacket();
		}

		#endregion

		public override float ShouldBeginCharging(AIShip ai)
		{
			// The score is 9999 when the last activation check found targets, and 0 otherwise.
			return (this.HitEnemyEntityUIDs.Count > 0 ? 9999 : 0);
		}
		public override Ability Clone()
		{ return new TowerLaser(this.Name, this.Radius, this.Duration, this.Damage, this.DividePower, this.Cooldown, this.ID); }

		#endregion
	}
}
