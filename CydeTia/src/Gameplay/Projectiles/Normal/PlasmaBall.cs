using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class PlasmaBall : Projectile
    {
        #region Initialization METHODS

        /// <summary>
        /// Used to create a projectile and throw it into the world.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        /// <param name="heat">The PlasmaBall's applied heat on hit</param>
        public PlasmaBall(ushort ownerUID, ProjectileAbility ability, float heat)
            : base(ownerUID, ability)
        {
            // Heat is the amount applied to each ship hit, through EnemyHitLogic.
            Heat = heat;
        }

        /// <summary>
        /// Used for simulation only.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="position">Required position of the projectile</param>
        /// <param name="direction">Required direction of the projectile</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        /// <param name="heat">The PlasmaBall's applied heat on hit</param>
        public PlasmaBall(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float heat)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Heat = heat;
        }

        /// <summary>
        /// Used for simulation only.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="position">Required position of the projectile</param>
        /// <param name="direction">Required direction of the projectile</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        /// <param name="heat">The PlasmaBall's applied heat on hit</param>
        public PlasmaBall(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float heat)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Heat = heat;
        }

        /// <summary>
        /// Called once per object type. Used for creating sprite/AI Logic (not including sprite location which should be updated in UpdateSprite3D()), network sync flags, and other essential one-time things.
        /// </summary>
        protected override void Initialize()
        {
            // Random animation cell offset, so balls fired together do not pulse in lockstep.
            CellOffset = (byte)ClientManager.Rand.Next(100);
            CanBeKilled = false;

            BlendMode = BlendType.Additive;

            // Tint comes from the owner's faction, so the owner UID must resolve in EByID when
            // this runs.
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsFriendly = 0;
            // One enemy hit and no friendly hits: the ball damages only enemies.
            HitsEnemy = 1;

            // Maximum mass keeps impacts from deflecting the ball.
            Mass = float.MaxValue;

            // Random spin of up to 0.15 either way, plus a random start angle, so each ball looks
            // different.
            AngularVelocity = MathHelper.Lerp(-0.15f, 0.15f, (float)ClientManager.Rand.NextDouble());
            Rotation = MathUtil.TwoPi * (float)ClientManager.Rand.NextDouble();

            // The sprite lives for the full Lifetime and fades with stealth through
            // StealthAlphaMultiplier.
            ClientManager.AddAnimatedSprite("flare", AnimationType.Pendulum, BlendType.Additive, TintColor, 255, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0f, 0f, 0f, (float)ClientManager.Rand.NextDouble() * MathUtil.TwoPi, 0f, this);
        }
        #endregion

        /// <summary>
        /// The heat that is applied to ships that it hits.
        /// </summary>
        public float Heat;

        #region HIT LOGIC

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_DistortSphere, Color.White, Scale, 1, 0, 0.65f);
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_Electrical, TintColor, Scale, 1, 0, 0.8f);
            AudioManager.PlaySound3D(SBType.Shot, "fireHit", ref Position, 1);
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
            // Base hit logic runs first; after that, heat is added to the struck entity and
            // credited to the owner.
            ClientManager.EByID[enemyUID].EffectStatistic(StatType.Heat, Heat, OwnerUID, false);
        }
        #endregion
    }
}
