/*
 * A projectile that reads its owning ability's sound setting and its owner's faction tint when
 * initialized. It sets its speed and spin, then creates two looping sprites, an electrical
 * vertex-stream emitter and, if enabled, a looping sound, each given this projectile and its
 * Lifetime. On an enemy hit it deals damage scaled to the target's maximum HP within bounds, takes
 * ten energy from the target and gives ten to the owner. When it dies it plays two particle bursts
 * and, if the sound setting is on, a hit sound.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class ChargedBolt : Projectile
    {
        #region Field(s)

        /// <summary>
        /// Read once in Initialize and checked again in OnDeathMedia, so the looping sparks and the
        /// hit sound are gated by the same value.
        /// </summary>
        private bool DoSoundLogic;

        #endregion Field(s)

        #region Constructor(s)

        public ChargedBolt(ushort ownerUID, ref Vector2 position, ref Vector2 direction, Abilities.ProjectileAbilities.ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }

        public ChargedBolt(ushort ownerUID, ref Vector3 position, ref Vector2 direction, Abilities.ProjectileAbilities.ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }

        #endregion Constructor(s)

        #region Method(s)

        protected override void Initialize()
        {
            // The cast uses as: if the owner's ability at AbilityID is not a ChargedCasterCore,
            // the result is null and reading DoSoundLogicOnProjectile throws.
            DoSoundLogic = (ClientManager.EByID[OwnerUID].Abilities[AbilityID] as Abilities.ProjectileAbilities.Normal.ChargedCasterCore).DoSoundLogicOnProjectile;
            BlendMode = Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Additive;
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            HitsEnemy = 1;
            // The bolt starts at full speed along its facing.
            Velocity = FaceDirection * SpeedCap;
            AngularVelocity = 0.35f;

            // Drawn at a size of root two, starting at a random angle between 0 and 2π and
            // spinning at AngularVelocity scaled by StealthAlphaMultiplier.
            ClientManager.AddAnimatedSprite("overload", AnimationType.Loop, Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Additive, TintColor,
                255, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime,
                MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * (float)Math.PI * 2, AngularVelocity * StealthAlphaMultiplier,
                this, 0);
            // A second additive sprite at size 3, with its own random start angle and the same
            // spin rate.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Additive, TintColor,
                255, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime,
                3, 3, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * (float)Math.PI * 2, AngularVelocity * StealthAlphaMultiplier,
                this, 0);

            VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.125f, 0.175f), "electrical", Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Additive, this, TintColor * 1f, TintColor * 1, 1f,
                VStreamData.RandJitter, 1f, 0,
                MathUtil.LerpRand(1f, 2f), MathUtil.LerpRand(StealthAlphaMultiplier, UpdatePacketLifetimeRemainingCutOff), 0f, MathUtil.LerpRand(25f, 75f),
                -1f, 1f, -0.25f,
                StealthAlphaMultiplier, 0.5f, 1f, 1f, 0f, true, true, float.MinValue);

            if (DoSoundLogic)
                AudioManager.PlaySmartSound3D(SBType.Loop, "sparks", this, 1f);
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            Entities.Entity enemy = ClientManager.EByID[enemyUID];
            // 5% of the target's MaxHP, raised to at least Damage and capped at 90. With Damage
            // 20: MaxHP 1000 gives 50; MaxHP 200 gives 10, raised to 20; MaxHP 4000 gives 200,
            // capped to 90.
            float damage = MathHelper.Clamp(enemy.MaxHP * 0.05f, Damage, 90);
            enemy.DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[AbilityID],
                damage,
                 OwnerUID, relativeHitPosition, true);
            // Together with the next call, this moves 10 energy from the enemy to the bolt's owner
            // on each hit.
            enemy.EffectStatistic(StatType.Energy, -10f, OwnerUID, false);

            ClientManager.EByID[OwnerUID].EffectStatistic(StatType.Energy, 10, OwnerUID, true);
        }

        protected override void OnDeathMedia()
        {
            // The laser-hit burst is drawn at 1.25 times the bolt's scale, over the plasma-hit
            // burst at normal scale.
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_LaserHit, TintColor, Scale * 1.25f, 1f, 1, 1f, false);
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_PlasmaHit, TintColor, Scale, 1f, 1, 1f, false);
            if (DoSoundLogic)
                AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1f);
        }

        #endregion Method(s)
    }
}
