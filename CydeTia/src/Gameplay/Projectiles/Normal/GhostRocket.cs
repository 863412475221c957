/*
 * A half-transparent projectile that passes friendly targets, hits enemies and cannot be killed.
 * On spawn it starts a looping 3D sound and attaches two particle emitters tinted with the owner's
 * faction colour. Each update it re-aims its acceleration along its current motion, then hands off
 * to the base projectile update. On death it plays fire, ring and spark bursts with an explosion
 * sound.
 */
using System;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Projectiles.Normal
{
	public class GhostRocket : Projectile
	{
		public GhostRocket(ushort ownerUID, ProjectileAbility ability)
			: base(ownerUID, ability)
		{
		}
		public GhostRocket(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
			: base(ownerUID, ref position, ref direction, ability)
		{
		}
		public GhostRocket(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
			: base(ownerUID, ref position, ref direction, ability)
		{
		}
		protected override void Initialize()
		{
			// Alpha 127 of 255 makes it about half transparent; both emitters also take this
			// colour.
			TintColor = new Color(255, 255, 255, 127);

			HitsFriendly = 0;
			HitsEnemy = 1;

			CanBeKilled = false;
			Mass = Single.MaxValue;

			// Aligns rotation with the launch direction before the emitters attach and the
			// starting velocity is set.
			RotateToFaceDirection();
			AudioManager.PlaySmartSound3D(SBType.Loop, "aspRocketLoop", this, 1);

			float maxAdd = 0.925f;
			// Both emitters follow the projectile for its whole Lifetime; they differ in the
			// second argument (0.4 vs 0.2) and one count (20 vs 50).
			VStreamBatch.AddEmitter(
				Lifetime,
				0.4f,
				"zap",
				BlendType.Additive,
				this,
				ClientManager.EByID[OwnerUID].Faction.BrightTint,
				TintColor,
				1, VStreamData.RandJitter,
				0.5f,
				0,
				3,
				-1,
				0,
				20,
				-1,
				1,
				0,
				0,
				1,
				1,
				1,
				maxAdd,
				true,
				true
			);

			float maxV = 0.925f;
			VStreamBatch.AddEmitter(
				Lifetime,
				0.2f,
				"zap",
				BlendType.Additive,
				this,
				ClientManager.EByID[OwnerUID].Faction.BrightTint,
				TintColor,
				1,
				VStreamData.RandJitter,
				0.5f,
				0,
				4,
				-1,
				0,
				50,
				-1,
				1,
				0,
				0,
				1,
				1,
				1,
				maxV,
				true,
				true
			);

			Acceleration = FaceDirection * AccelerationRate;
			Velocity = FaceDirection * SpeedCap * TimeBetweenSynchs;
		}
		public override int Update(float timeSmooth, bool isPredictionUpdate = false)
		{
			// Rotation follows velocity first, then FaceDirection is rebuilt from it, so the
			// acceleration below points along the current motion.
			RotateToVelocityDirection();
			SetFaceDirectionToRotation();

			Acceleration = FaceDirection * AccelerationRate;

			return base.Update(timeSmooth, isPredictionUpdate);
		}
		protected override void OnDeathMedia()
		{
			ParticleCreator.Burst(Position, Velocity, BurstDataManager.E_Fire, Color.White, (Scale), 1, 0, 1);
			// This ring stays in place and is drawn at four times the scale, while fire and sparks
			// carry the velocity.
			ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, Color.White, Scale * 4, 1, 0, 0.375f);
			ParticleCreator.Burst(Position, Velocity, BurstDataManager.E_Sparks, Color.White, (Scale), 1, 1, 1);
				AudioManager.PlaySound3D(SBType.Explosion, "aspExplo", ref Position, 1);
		}
	}
}
