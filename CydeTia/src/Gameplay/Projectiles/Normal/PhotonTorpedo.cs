/*
 * Defines a projectile that hits only enemies and is tinted by its owner's faction. Initialize
 * builds its look from randomized photon streak layers and a crossed pair of lens streaks, then
 * sets its velocity and starts a looping sound. EnemyHitLogic adds extra damage that depends on
 * the target's shield before dealing direct damage, and OnDeathMedia plays a fire burst and an
 * explosion sound.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Projectiles.Normal
{
	public class PhotonTorpedo : Projectile
	{
        public PhotonTorpedo(ushort ownerUID, ProjectileAbility ability) 
            : base(ownerUID, ability) { }
        public PhotonTorpedo(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }
        public PhotonTorpedo(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }

        protected override void Initialize()
        {
            // The owner must still be present in EByID when Initialize runs.
            TintColor = ClientManager.EByID[OwnerUID].Faction.Tint;

            HitsFriendly = 0;
            HitsEnemy = 1;

            BlendMode = BlendType.Additive;
            
            Mass = float.MaxValue;

            // NextDouble is in [0, 1), so the value falls in [1.5, 2.5); a roll of 0.2 gives 1.7.
            float layerAlphaMul = (float)ClientManager.Rand.NextDouble() + 0.5f + 1f;
            byte alpha = 127;
            float halfScale = 0.55f;
            // The result falls between 1.5125 and 1.705, which is 2.75 to 3.1 times 0.55.
            float layerScale = MathHelper.Lerp(2.75f, 3.1f, (float)ClientManager.Rand.NextDouble()) * halfScale;
            float radialIndex = 0f;
            float stealthAlpha = StealthAlphaMultiplier;

            // Two layers share a scale but start at independent random angles. Their rate values
            // have opposite signs (−0.075 to −0.125 and +0.075 to +0.125), each multiplied by
            // layerAlphaMul, so a multiplier of 2 gives −0.15 to −0.25 for this layer. The final
            // arguments are 0 and 4.
            ClientManager.AddAnimatedSprite("photonStreaks", AnimationType.Stop,
                BlendType.Additive, TintColor, alpha, ref TDManager.ScaleAlphaRotationZero, radialIndex, ref TDManager.ScaleAlphaRotationZero, stealthAlpha, this.Lifetime, layerScale, layerScale, 0, 0, 0,
                (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                MathHelper.Lerp(-0.075f, -0.125f, (float)ClientManager.Rand.NextDouble()) * layerAlphaMul, 
                this,
                0);
ClientManager.AddAnimatedSprite("photonStreaks", AnimationType.Stop,
                BlendType.Additive, TintColor, alpha, ref TDManager.ScaleAlphaRotationZero, radialIndex, ref TDManager.ScaleAlphaRotationZero, stealthAlpha, this.Lifetime, layerScale, layerScale, 0, 0, 0,
                (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                MathHelper.Lerp(0.075f, 0.125f, (float)ClientManager.Rand.NextDouble()) * layerAlphaMul, 
                this,
                4);
            // The second lens streak is turned a quarter turn from the first and given the negated
            // length, so the two form a cross.
            float side = (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi;
            float length = MathHelper.Lerp(0.09f, 0.11f, (float)ClientManager.Rand.NextDouble());
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop,
                BlendType.Additive, TintColor, 127, ref TDManager.ScaleAlphaRotationZero, radialIndex, ref TDManager.ScaleAlphaRotationZero, stealthAlpha, this.Lifetime, 12, 12, 0, 0, 0,
                side, length, this, 6);

            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop,
                BlendType.Additive, TintColor, 127, ref TDManager.ScaleAlphaRotationZero, radialIndex, ref TDManager.ScaleAlphaRotationZero, stealthAlpha, this.Lifetime, 12, 12, 0, 0, 0,
                side + (float)Math.PI / 2, -length, this, 6);

            Velocity = FaceDirection * SpeedCap;
            AudioManager.PlaySmartSound3D(SBType.Loop, "photon", this, 1f);
        }

        /// <summary>
        /// The shield check decides how much damage is added on top of Damage.
        /// </summary>
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            Entity e = ClientManager.EByID[enemyUID];
            float shieldDamage = 0;
            // A target with CanShield below 1 takes the full Damage a second time, so 50 becomes
            // 100.
            if (e.CanShield < 1)
                shieldDamage = Damage;
            else
                shieldDamage = Math.Max(0, Damage - e.Statistics.Shield.Current);

            // The owner is looked up again to fetch its ability by AbilityID, so the owner must
            // still be present in EByID at hit time.
            e.DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[AbilityID], Damage + shieldDamage, OwnerUID, relativeHitPosition, true);
            
        }

        protected override void OnDeathMedia()
        {
            // The burst size follows the projectile's Scale at 2.5 times, not ImpactRadius.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Fire, Color.White, Scale * 2.5f, 1f, 0, 1f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "exploLongbow", ref Position, 1f);
        }
	}
}
