/*
 * Projectile that spins and accelerates along its facing direction. It is drawn with two
 * counter-rotating lens-streak sprites and a particle emitter, and plays a looping sound. When it
 * dies it bursts with a randomly chosen effect and explosion sound. The constructor sets the
 * firework's own initial velocity, angular velocity, speed cap and lifetime. Initialize sets up
 * the visuals and makes the firework hit no faction.
 */
namespace CydeTia.Gameplay.Projectiles.Normal {
	using Microsoft.Xna.Framework;
	using CydeTia.Audio;
	using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
	using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
	using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
	using CydeTia.Gameplay.Abilities.ProjectileAbilities;
	using CydeTia.Graphics.TwoDimensional.SpriteSheets;
	using CydeTia.Graphics.ThreeDimensional.Sprite3D;
	using CydeTia.Interfaces;
	using CydeTia.Util;
	using CydeTia.Graphics.ThreeDimensional.VertexStreams;
	using CydeTia.Gameplay.Factions;

	public class Firework : Projectile {
		public float AngVel;

		public Firework(ushort ownerUID, ref Vector2 position, ref Vector2 direction,
			ProjectileAbility ability, Vector2 initVel, float angVel, float speedCap, float lifetime)
			: base(ownerUID, ref position, ref direction, ability) {

			Velocity = initVel;
			AngularVelocity = angVel;
			SpeedCap = speedCap;
			Lifetime = lifetime;
			LifetimeRemaining = lifetime;
		}

		protected override void Initialize() {
			Mass = float.MaxValue;

			// This random colour tints both sprites, the emitter and the death burst.
			TintColor = new Color(DrawUtil.GetRandomHSVToRGB(0, 360, 1, TimeBetweenSynchs, 0.4f, 1, 1f, 1f, 1f));
			HitsFriendly = (byte)FactionType.None;
			HitsEnemy = (byte)FactionType.None;

			// The two sprites spin at -AngularVelocity and AngularVelocity, which makes the
			// counter-rotating pair.
			ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive,
				TintColor, 127, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, Lifetime,
				2, 2, 0f, 0f, 0f, 0f, -AngularVelocity, (IAnimated)this, (byte)0);

			ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive,
				TintColor, 127, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, Lifetime,
				3, 3, 0f, 0f, 0f, 0f, AngularVelocity, (IAnimated)this, (byte)0);

			VStreamBatch.AddEmitter(Lifetime, 0.5f, Fireworks.EmitterAnimations[ClientManager.Rand.Next(Fireworks.EmitterAnimations.Length)],
				BlendType.Additive, this, TintColor, TintColor, 0f, VStreamData.RandJitter, 0.5f, 0f, 2f, 0f, 0f, 40f, -1f, 1f, 0f, 0f, 0f,
				1f, 1f, 0f, true, true);

			AudioManager.PlaySmartSound3D(SBType.Loop, "sine", this, 1f);
		}

		public override int Update(float timeSmooth, bool isPredictionUpdate = false) {
			// Turns by AngVel on each update, then points acceleration along the new facing before
			// the base update moves the firework.
			Rotation += AngVel;
			SetFaceDirectionToRotation();
			Acceleration = FaceDirection * AccelerationRate;
			return base.Update(timeSmooth, isPredictionUpdate);
		}

		protected override void OnDeathMedia() {
			// The burst is scaled to seven times the projectile's Scale, and the burst and the
			// sound are each picked at random from the Fireworks tables.
			ParticleCreator.Burst(ref Position, ref Velocity, Fireworks.DeathBursts[ClientManager.Rand.Next(Fireworks.DeathBursts.Length)],
				TintColor, Scale * 7, 1f, 1, 1f, false);

			AudioManager.PlaySound3D(SBType.Explosion, Fireworks.DeathCues[ClientManager.Rand.Next(Fireworks.DeathCues.Length)], ref Position);
		}
	}
}
