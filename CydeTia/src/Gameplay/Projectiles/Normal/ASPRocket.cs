/*
 * Defines a stealthy rocket projectile that hits only enemies. While alive it plays a looping
 * sound and trails distortion smoke. Its damage grows the longer it has flown, and on death it
 * bursts with a distortion sphere and an explosion sound. Initialize launches it at full speed
 * along its facing, and each Update re-aims its acceleration along its current velocity before the
 * base update runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal;

public class ASPRocket : Projectile
{
	public ASPRocket(ushort ownerUID, ProjectileAbility ability)
		: base(ownerUID, ability)
	{
	}

	public ASPRocket(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
		: base(ownerUID, ref position, ref direction, ability)
	{
	}

	public ASPRocket(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
		: base(ownerUID, ref position, ref direction, ability)
	{
	}

	protected override void Initialize()
	{
		IsStealth = true;
		TintColor = Color.White;
		// The white tint is scaled by the square root of the satellite light intensity, so an
		// intensity of 0.25 gives a 0.5 multiplier.
		DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5));
		HitsFriendly = 0;
		HitsEnemy = 1;
		RotateToFaceDirection();
		AudioManager.PlaySmartSound3D(SBType.Loop, "aspRocketLoop", this, 1f);
		VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.8f, 1f), "smokeThick", BlendType.Distortion, (IAnimated)this, new Color(255, 255, 255, 90), Color.White, 0f, VStreamData.Smoke, 0.2f, MathUtil.LerpRand(9f, 12f), MathUtil.LerpRand(9f, 12f), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(175f, 225f), MathUtil.LerpRand(10f, 25f), -1f, 1f, 0f, TimeBetweenSynchs, 0.5f, MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f), 2f, 0.8f, false, true, float.MinValue);
		Acceleration = FaceDirection * AccelerationRate;
		// Velocity starts at SpeedCap times TimeBetweenSynchs along the facing, not at zero.
		Velocity = FaceDirection * SpeedCap * TimeBetweenSynchs;
		DoStealthAlphaLogic();
	}

	public override int Update(float timeSmooth, bool isPredictionUpdate = false)
	{
		// Order matters here: rotation follows velocity, facing follows rotation, and acceleration
		// follows facing, so swapping these steps would push along last update's facing.
		RotateToVelocityDirection();
		SetFaceDirectionToRotation();
		Acceleration = FaceDirection * AccelerationRate;
		return base.Update(timeSmooth, isPredictionUpdate);
	}

	protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
	{
		// The multiplier rises from 1 at launch to 2 at expiry; with 25% of the lifetime left it
		// is 1.75. Damage is changed in place, so each further hit compounds the scaling.
		Damage *= 2f - LifetimeRemaining / Lifetime;
		base.EnemyHitLogic(enemyUID, relativeHitPosition);
	}

	protected override void OnDeathMedia()
	{
		ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_DistortSphere, Color.White, Scale, 1f, 0, 1f, false);
		AudioManager.PlaySound3D(SBType.Explosion, "aspExplo", ref Position, 1f);
	}
}
