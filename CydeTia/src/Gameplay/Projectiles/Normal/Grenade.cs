/*
 * A thrown projectile that slows under friction and hits only enemies. Initialize tints it with
 * the owner's faction, gives it mass 8, and attaches a model, a smoke stream and two streak
 * sprites for its lifetime. It then zeroes Scale after saving the collision radius. Each Update
 * applies friction to the 2D velocity before the base update, then writes the saved radius back.
 * On death it shows a burst sized by ImpactRadius and plays an explosion sound.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
namespace CydeTia.Gameplay.Projectiles.Normal
{
	public class Grenade : Projectile
	{
		public float Friction;

		public float ActualRadius;

		public Grenade(ushort ownerUID, ProjectileAbility ability, float friction, Vector2 initialVelocity)
			: base(ownerUID, ability)
		{
			Friction = friction;
			Velocity = initialVelocity;
		}

		public Grenade(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, Vector2 initialVelocity)
			: base(ownerUID, ref position, ref direction, ability)
		{
			Friction = friction;
			Velocity = initialVelocity;
		}

		public Grenade(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, Vector2 initialVelocity)
			: base(ownerUID, ref position, ref direction, ability)
		{
			Friction = friction;
			Velocity = initialVelocity;
		}

		protected override void Initialize()
		{
			// The owner is looked up in EByID here and again at death, so it must still be present
			// at both times.
			TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
			HitsFriendly = 0;
			HitsEnemy = 1;
			// A finite mass lets GravityFieldEffect move this projectile, dividing its pull by 8.
			Mass = 8f;
			float time = 0f;
			// The random values within ±π/4 and between 0.095 and 0.145 give each grenade's model
			// a different start.
			ClientManager.AddAttachedModel(this, SimpleModelManager.Grenade, TintColor, BlendType.Alpha, Lifetime, Scale, Scale, 1f, 1f, 1f, 1f, MathUtil.RandFloat((float)(-System.Math.PI) / 4f, (float)System.Math.PI / 4f), 0f, MathUtil.RandFloat((float)(-System.Math.PI) / 4f, (float)System.Math.PI / 4f), MathUtil.RandFloat(0.095f, 0.145f), 0f, MathUtil.RandFloat(0.095f, 0.145f), 0.5f, false, time);
			VStreamBatch.AddEmitter(Lifetime, 0.35f, "smokeWispy", BlendType.Additive, this, TintColor, TintColor, 0f, VStreamData.Engine, 1f, 1f, 1f, StealthAlphaMultiplier, 0f, 0f, -1f, 1f, 0f, 0f, 1f, 1f, 1f);
			// The two streak sprites differ in size, 3 and 5, and in their last argument, which is
			// drawn from a random value.
			ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, TintColor, byte.MaxValue, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0f, Lifetime, 3f, 3f, 0f, 0f, 0f, 0f, MathUtil.LerpExtrema(-0.15f, 0.15f, ClientManager.Rand.NextFloat(), 20f), this);
			ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, TintColor, byte.MaxValue, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0f, Lifetime, 5f, 5f, 0f, 0f, 0f, 0f, MathUtil.LerpExtrema(-0.125f, 0.125f, ClientManager.Rand.NextFloat(), 12f), this);
			// The radius is saved before Scale is zeroed on the next line, and Update restores
			// this value after every base step.
			ActualRadius = BoundingSphere.Radius;
			Scale = 0f;
		}

		public override int Update(float timeSmooth, bool isPredictionUpdate = false)
		{
			// Unlike FrictionBuff, this friction is not adjusted for mass. It is only scaled for
			// time before the base update moves the grenade.
			Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
			int result = base.Update(timeSmooth, isPredictionUpdate);
			// Whatever radius the base update leaves, the saved value is written back before
			// returning.
			BoundingSphere.Radius = ActualRadius;
			return result;
		}

		protected override void OnDeathMedia()
		{
			// The burst uses the current position and velocity, so it carries the grenade's
			// remaining motion.
			ParticleCreator.Burst(Position, Velocity, BurstDataManager.E_Luminade, ClientManager.EByID[OwnerUID].Faction.BrightTint, ImpactRadius);
			AudioManager.PlaySound3D(SBType.Explosion, "grenadeExplosion", ref Position);
		}
	}
}
