using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// A particle released from ability items.
    /// </summary>
    public class TimeParticle : HomingProjectile
    {
        #region Initialization METHODS

        /// <summary>
        /// Used to create a projectile and throw it into the world.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="targetUID">The UID of the target UID</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        public TimeParticle(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability)
            : base(ownerUID, targetUID, ability)
        {

        }

        /// <summary>
        /// Used for simulation only.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="targetUID">The UID of the target UID</param>
        /// <param name="position">Required position of the projectile</param>
        /// <param name="direction">Required direction of the projectile</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        public TimeParticle(ushort ownerUID, ushort targetUID, ref Vector2 position, ref Vector2 direction, HomingProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {

        }

        /// <summary>
        /// Used for simulation only.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="targetUID">The UID of the target UID</param>
        /// <param name="position">Required position of the projectile</param>
        /// <param name="direction">Required direction of the projectile</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        public TimeParticle(ushort ownerUID, ushort targetUID, ref Vector3 position, ref Vector2 direction, HomingProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {

        }

        /// <summary>
        /// Called once per object type. Used for creating sprite/AI Logic (not including sprite location which should be updated in UpdateSprite3D()), network sync flags, and other essential one-time things.
        /// </summary>
        protected override void Initialize()
        {
            // Set before any other setup so the particle keeps homing on targets flagged
            // untargetable.
            CanTrackUntargetable = true;
            CanBeKilled = false;
            
            // Maximum mass so that collisions never push the particle off its path.
            Mass = float.MaxValue;

            // Zero enemy and friendly hit counts mean the particle never damages anything on
            // contact.
            HitsEnemy = 0;
            HitsFriendly = 0;

            TintColor = RostrumManager.TimeParticleTint;

            // Starts at full speed along its facing direction, with no acceleration phase.
            Velocity.X = FaceDirection.X * SpeedCap;
            Velocity.Y = FaceDirection.Y * SpeedCap;

            // Jitters lifetime by a random amount in plus or minus TimeParticleLifetimeDelta, so
            // particles released together do not all expire on the same frame.
            LifetimeRemaining += MathHelper.Lerp(-RostrumManager.TimeParticleLifetimeDelta, RostrumManager.TimeParticleLifetimeDelta, (float)ClientManager.Rand.NextDouble());

            // The sprite lifetime is read after the jitter above, so the streak fades exactly when
            // the particle dies; moving this line above it would desync them.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive, TintColor, 255, ref TDManager.AlphaRotationZero, 0.15f, ref TDManager.AlphaRotationZero, 0.15f, LifetimeRemaining, 3.5f, 3.5f, 0f, 0f, 0f, MathUtil.TwoPi * (float)ClientManager.Rand.NextDouble(), 0.125f, this);

            // Registered in the shared list here and removed in OnDeathMedia; both steps must stay
            // paired or the list keeps dead particles.
            RostrumManager.TimeParticles.AddLast(this);
        }
        #endregion

        #region HIT LOGIC

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(Position, Velocity, BurstDataManager.E_LaserHit, TintColor, Scale, 1, 1, StealthAlphaMultiplier);

            // Counterpart of the AddLast in Initialize.
            RostrumManager.TimeParticles.Remove(this);
        }

        #endregion
    }
}
