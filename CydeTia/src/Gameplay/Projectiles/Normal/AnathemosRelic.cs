/*
 * Spawns an enemy-only projectile that starts at full speed and keeps accelerating along its
 * current flight path. Setup tints it, starts a looping positional sound and attaches two additive
 * trails in the owner's faction color. Each update realigns facing with velocity before the base
 * update, and death adds a particle burst and hit sound.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
	public class AnathemosRelic : Projectile
	{
		#region Constructors

		public AnathemosRelic(ushort ownerUID, ProjectileAbility ability)
			: base(ownerUID, ability)
		{
		}
		public AnathemosRelic(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
			: base(ownerUID, ref position, ref direction, ability)
		{
		}
		public AnathemosRelic(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
			: base(ownerUID, ref position, ref direction, ability)
		{
		}

		#endregion constructors
		#region Initialize

		protected override void Initialize()
		{
			TintColor = Color.White;
			// Scales the tint by the square root of the sprite light intensity, so an intensity of
			// 0.64 gives a factor of 0.8.
			DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5));
			HitsFriendly = 0;
			HitsEnemy = 1;

			RotateToFaceDirection();
			AudioManager.PlaySmartSound3D(SBType.Loop, "anathemosLoop", this, 1f);

			Color brightTint = ClientManager.EByID[OwnerUID].Faction.BrightTint;
			// Both trails share Lifetime and identical random ranges, differing only in the named
			// stream.
			VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.45f, 0.55f), "smokeBand", BlendType.Additive, this, brightTint, brightTint, 0f, VStreamData.Smoke, 0.2f, MathUtil.LerpRand(3, 4f), MathUtil.LerpRand(6f, 8f), MathUtil.LerpRand(.125f, .175f), MathUtil.LerpRand(175f, 225f), MathUtil.LerpRand(10f, 25f), -1, 1f, 0f, TimeBetweenSynchs, .5f, MathUtil.LerpRand(StealthAlphaMultiplier, .5f));
			VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.45f, 0.55f), "sineThick", BlendType.Additive, this, brightTint, brightTint, 0f, VStreamData.Smoke, 0.2f, MathUtil.LerpRand(3, 4f), MathUtil.LerpRand(6f, 8f), MathUtil.LerpRand(.125f, .175f), MathUtil.LerpRand(175f, 225f), MathUtil.LerpRand(10f, 25f), -1, 1f, 0f, TimeBetweenSynchs, .5f, MathUtil.LerpRand(StealthAlphaMultiplier, .5f));
			Acceleration = FaceDirection * AccelerationRate;
			// Starts at SpeedCap scaled by TimeBetweenSynchs rather than from rest.
			Velocity = FaceDirection * SpeedCap * TimeBetweenSynchs;
		}
		public override int Update(float timeSmooth, bool isPredictionUpdate = false)
		{
			// Order matters: rotation follows velocity, facing is read from that rotation, then
			// Acceleration is rebuilt, so thrust matches the current path before the base update.
			RotateToVelocityDirection();
			SetFaceDirectionToRotation();
			Acceleration = FaceDirection * AccelerationRate;
			return base.Update(timeSmooth, isPredictionUpdate);
		}
		protected override void OnDeathMedia()
		{
			// Burst sits at the death position, with no inherited velocity, at about a third of
			// Scale.
			ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.DB_Grappler, ClientManager.EByID[OwnerUID].Faction.BrightTint, Scale * 0.34f, 1f, 1, 0.4f, false);
			// Play Sound
			AudioManager.PlaySound3D(SBType.Shot, "anathemosHit", ref Position, 1f);
		}

		#endregion Initialize
	}
}
