/*
 * Places a timed field at the activation position. When the field's time runs out, the ability
 * damages enemy entities and destroys enemy projectiles inside its circle. While a field is
 * pending, the activation check refuses with an error that shows the field's progress. The local
 * side spots the expiry in its update, then gathers collisions, plays the flare media, applies the
 * hits and sends them as a tick packet. The remote side only plays the media. CreateField builds
 * the field and a reversed sparkle emitter and adds the field to ClientManager.ActiveFields. A
 * transfer carries the pending field over to the new instance.
 */
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
	using System;

	using Microsoft.Xna.Framework;

	using Audio;
	using Buffs;
	using EventSystem;
	using Gameplay.Fields;
	using Gameplay.Obstacles;
	using GUI;
	using Graphics.ThreeDimensional.LineSystem;
	using Graphics.ThreeDimensional.Sprite3D;
	using Graphics.TwoDimensional.SpriteSheets;
	using Interfaces;
	using Util;
	using Graphics.ThreeDimensional.ConeSystem;
	using Graphics.ThreeDimensional.ConeSystem.Cones;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
	using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
	using Graphics.ThreeDimensional.ParticleSystem;
	using Graphics.ThreeDimensional.ParticleSystem.Particles;

	public class SolarFlare : Ability
	{
		#region Fields

		public float Radius;
		public float Damage;
		public float Duration;

		/// <summary>
		/// Field is non-null from CreateField until its expiry is handled in the update. While it
		/// is set, reactivation is blocked.
		/// </summary>
		protected Field Field;

		#endregion

		#region Constructors

		public SolarFlare(string name, AbilityType type, AbilityAlignment alignment, float radius, float duration, float damage, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			this.Radius = radius;
			this.Damage = damage;
			this.Duration = duration;
			// Only the public constructor sets IsAEAbility.
			this.IsAEAbility = true;
		}
		private SolarFlare(string name, AbilityType type, AbilityAlignment alignment, float radius, float duration, float damage, float cooldown, float energyCost, float heatCost,
			float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
		{
			this.Radius = radius;
			this.Damage = damage;
			this.Duration = duration;
		}

		#endregion
		
		#region Methods

		#region ActivationLogic

		public override bool UniqueCanActivate()
		{
			if (this.Field != null)
			{
				if(CanAddErrorMessage())
					AddErrorMessage(ErrorMessage.AbilityAlreadyActive, delegate() { return Field != null ? (Field.Duration - Field.DurationLeft) / Field.Duration : 1f; });
				return false;
			}
			return base.UniqueCanActivate();
		}
		public override void Activate()
		{
			this.CreateField(null, this.ActivationPosition, 1f, 1f);
			AudioManager.PlaySound3D(SBType.Ability, "solarFlare", ref this.ActivationPosition, float.MaxValue);
			base.Activate();
		}
		public override void ActivateRemote(float latency)
		{
			// The remote field's duration is shortened by the estimated latency, so it ends nearer
			// the local one. Example: Duration 4 and latency .2 give a ratio of .95, so the field
			// lasts 3.8.
			this.CreateField(null, this.ActivationPosition, 1f - this.EstimatedLatency / this.Duration, 1f);
			AudioManager.PlaySound3D(SBType.Ability, "solarFlare", ref this.ActivationPosition, float.MaxValue);
		}

		#endregion

		#region Update

		public override void UpdateLocalAbilityLogic()
		{
			// The damage lands only once, when DurationLeft reaches zero, and not while the field
			// is active.
			if(this.Field != null && this.Field.DurationLeft <= 0)
			{
				// Entity and projectile collisions are both gathered into the hit lists before
				// DoLocalHitLogic acts on them.
				ClientManager.GetEnemyCircleCollisions(this, this.Field.Circle.Position, this.Field.Circle.Radius, true, true);
				ClientManager.GetEnemyProjectileCircleCollisions(this, this.Field.Circle.Position, this.Field.Circle.Radius, true, true, true);

				this.DoFlareMedia();
				this.DoLocalHitLogic();
				this.WriteTickHitPacket();
				this.ClearHitLists();

				// Nulling the field stops the expiry branch from running again and allows
				// reactivation.
				this.Field = null;
			}
			base.UpdateLocalAbilityLogic();
		}
		public override void UpdateRemoteAbilityLogic()
		{
			// The remote side plays only the media here; it gathers no collisions and deals no
			// damage.
			if(this.Field != null && this.Field.DurationLeft <= 0)
			{
				this.DoFlareMedia();

				this.Field = null;
			}
			base.UpdateRemoteAbilityLogic();
		}
		private void DoFlareMedia()
		{
			Color color = ClientManager.EByID[this.OwnerUID].Faction.BrightTint;

			// All flare sprites hang off one node at the activation position with this.Radius.
			IANode node = ClientManager.AddIANode(this.ActivationPosition, Vector2.Zero, Vector2.Zero, this.Radius, 1.5f);

			// Five circles take a lerped value from .5 to 1: .5, .625, .75, .875 and 1.
			for (int i = 0, count = 5; i < count; i++ )
				ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Additive, color, 255, ref TDManager.Identity, 0,
					ref TDManager.ScaleAlphaRotationZero, MathHelper.Lerp(.5f, 1f, (float)i / (count - 1)), 0, 1f, 1f, 0, 0, 0, 0, 0, node);
			ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Additive, color, 255, ref TDManager.Identity, 0,
				ref TDManager.AlphaRotationZero, 1f, 0, 1f, 1f, 0, 0, 0, 0, 0, node);

			int numLines = 7;
			float minAngleOffs = .4f, minSize = .25f, maxSize = 1.25f + .25f;
			for (int i = 0; i < numLines; i++)
			{
				// Each of the seven streaks gets a random size in [.25, 1.5] for both axes. It
				// also gets a random angle in [0, 2π) and a random offset in [-.4, .4].
				float size = MathHelper.Lerp(minSize, maxSize, (float)ClientManager.Rand.NextDouble());
				ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive, color, 255, ref TDManager.Identity, 0,
					ref TDManager.ScaleAlphaRotationZero, 1.5f, 0, size, size, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, 
					MathHelper.Lerp(-minAngleOffs, minAngleOffs, (float)ClientManager.Rand.NextDouble()), node);
			}
		}

		#endregion
		
		#region Hit Logic

		public override void OnEnemyHit(ushort entityUID)
		{
			// The damage direction is the vector from the target to the activation position.
			ClientManager.EByID[entityUID].DealDirectDamage(this, this.Damage, this.OwnerUID, this.ActivationPosition - ClientManager.EByID[entityUID].Position2D);
		}
		public override void OnEnemyProjectileHit(Projectiles.Projectile projectile)
		{ projectile.Kill(false); }

		#endregion

		#region Networking Helpers

		public override void WriteUniqueActivationData()
		{
			this.WriteActivationPosition();
		}
		public override void ReadActivationPacket()
		{
			this.ReadActivationPosition();
		}

		#endregion

		public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
		{
			// The field lasts Duration times durationLeftRatio and uses this.Radius for its size.
			this.Field = new Field(FieldType.Null, true, false, this.OwnerUID, this.ID, this.Duration * durationLeftRatio, this.Radius, 0,
				position, new Cone(.5f, ConeDataManager.RepulseField) { ColorMultiplier = Vector4.One * .9f }, null, null, Color.White, "", new FieldEffect[0]);

			// The sparkle emitter lives as long as the field and plays in reverse.
			TempEmitter temp = ParticleCreator.AddStaticTempEmitter(EmitterManager.C_SageSparkle, this.Duration * durationLeftRatio, TempEmitterDataManager.StarShotShards, Color.White, ref this.ActivationPosition, 1f, .5f);
			temp.Emitter.ColorMultiplier = ClientManager.EByID[this.OwnerUID].Faction.BrightTint;
			temp.PlayInReverse = 1;
			temp.Emitter.BlendType = BlendType.Additive;
			// Start size is fixed at 1 and start velocity at 0, while final scale and milliseconds
			// per emission are halved. End size is 0.
			temp.Data.StartSizeMin = 1;		temp.Data.StartSizeMax = 1;
			temp.Data.StartVelocityMin = 0;	temp.Data.StartVelocityMax = 0;
			temp.Data.StartFinalScaleMin *= .5f;	temp.Data.StartFinalScaleMax *= .5f;
			temp.Data.StartMsPerEmissionMin *= .5f;	temp.Data.StartMsPerEmissionMax *= .5f;
			temp.Data.EndSizeMin = 0;		temp.Data.EndSizeMax = 0;
			// The size, scale and velocity multipliers are scaled by Radius.
			temp.Emitter.SizeMultiplier = this.Radius;
			temp.Emitter.ScaleMultiplier = this.Radius * .1f;
			temp.Emitter.VelocityMultiplier = this.Radius * .25f;
			temp.Emitter.LifetimeMultiplier *= 2f;
			temp.Emitter.RotationVelocityMultiplier *= 3f;
			temp.Data.SetRotationSpeed(6f, .5f);
			temp.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["photonStreaks"];

			ClientManager.ActiveFields.AddLast(this.Field);
		}
		public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
		{			
			if(ai.TargetUID != 0)
			{
				Entities.Entity target = ClientManager.EByID[ai.TargetUID];
				
				Vector2 futurePosition = new Vector2();
				// The target's position is projected Duration ahead, using velocity X and Z as the
				// 2D X and Y.
				futurePosition.X = target.Position2D.X + target.SimulationState.Velocity.X * this.Duration;
				futurePosition.Y = target.Position2D.Y + target.SimulationState.Velocity.Z * this.Duration;

				Vector2 AIToTargetVector = new Vector2();
				AIToTargetVector.X = futurePosition.X - ai.Position2D.X;
				AIToTargetVector.Y = futurePosition.Y - ai.Position2D.Y;

				// The score is (1 - min(1, d / Radius)^(OneMinusPiloting * 4)) times the maneuver
				// multiplier. Example: Radius 200, d 100 and OneMinusPiloting .5 give 1 - .5² =
				// .75. A predicted distance at or past Radius scores 0.
				return ((1 - (float)Math.Pow(Math.Min(1, Math.Sqrt(AIToTargetVector.X * AIToTargetVector.X + AIToTargetVector.Y * AIToTargetVector.Y) / this.Radius), ai.OneMinusPiloting * 4)))
					* ai.ManueverResponseMultiplier();
			}
			return 0f;
		}
		public override Ability Clone()
		{
			return new SolarFlare(this.Name, this.Type, this.Alignment, this.Radius, this.Duration, this.Damage, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
		}
		public override void SpecialCaseTransferLogic(Ability originalAbility, Entities.Entity newOwner)
		{
			SolarFlare cast = originalAbility as SolarFlare;
			// The pending Field reference is copied from the original, so a flare already placed
			// still resolves under the new owner.
			this.Field = cast.Field;
		}

		#endregion
	}
}
