using System;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Audio;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// Projectile represnting a ball of dark matter that explodes on impact. The ball will
    /// attract entities within a certain radius and slow the entities it hits.
    /// </summary>
    public class DarkMatterOrb:Projectile
    {

        /// <summary>
        /// Instainiates a new dark matter orb created some place in space
        /// </summary>
        /// <param name="ownerUID">Refrence to the entity that owns this projectile</param>
        /// <param name="ability">Ability that created/owns this projectile</param>
        /// <param name="activationVelocity">The velocity to add onto the projectile regardless of direction</param>
        /// <param name="initailSpeed">The intial scalar speed of the projectile in its facing direction</param>
        public DarkMatterOrb(ushort ownerUID, ProjectileAbility ability, Vector2 activationVelocity, Single initailSpeed):
            base(ownerUID, ability)
        {
            this.Velocity = this.FaceDirection * initailSpeed;
            this.Velocity += activationVelocity;
        }

        /// <summary>
        /// Instainiates a new dark matter orb created some place in space
        /// </summary>
        /// <param name="ownerUID">Refrence to the entity that owns this projectile</param>
        /// <param name="position">Position in which this projectile should spawn</param>
        /// <param name="direction">Direction that this projectile is facing</param>
        /// <param name="ability">Ability that created/owns this projectile</param>
        /// <param name="activationVelocity">The velocity to add onto the projectile regardless of direction</param>
        /// <param name="initailSpeed">The intial scalar speed of the projectile in its facing direction</param>
        public DarkMatterOrb(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, Vector2 activationVelocity, Single initailSpeed):
            base(ownerUID, ref position, ref direction, ability)
        {
            this.Velocity = this.FaceDirection * initailSpeed;
            this.Velocity += activationVelocity;
        }

        /// <summary>
        /// Instainiates a new dark matter orb created some place in space
        /// </summary>
        /// <param name="ownerUID">Refrence to the entity that owns this projectile</param>
        /// <param name="position">Position in which this projectile should spawn</param>
        /// <param name="direction">Direction that this projectile is facing</param>
        /// <param name="ability">Ability that created/owns this projectile</param>
        /// <param name="activationVelocity">The velocity to add onto the projectile regardless of direction</param>
        /// <param name="initailSpeed">The intial scalar speed of the projectile in its facing direction</param>
        public DarkMatterOrb(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, Vector2 activationVelocity, Single initailSpeed) :
            base(ownerUID, ref position, ref direction, ability)
        {
            this.Velocity = this.FaceDirection * initailSpeed;
            this.Velocity += activationVelocity;
        }

        #region FlightTemplate



        /// <summary>
        /// Initializes the projectiles data members
        /// </summary>
        protected override void Initialize()
        {
            // Mass 80 and CanBeKilled false mean the orb cannot be shot down.
            this.CanBeKilled = false;
            this.Mass = 80;
            this.TintColor = ClientManager.EByID[this.OwnerUID].Faction.BrightTint;
            this.BlendMode = BlendType.Alpha;
            this.HitsFriendly = 0;
            this.HitsEnemy = 1;

            // The orb may move at three times the normal speed cap, because the gravity field and
            // activation velocity can speed it past the base cap.
            this.SpeedCap *= 3;

            Ability ab = ClientManager.EByID[this.OwnerUID].Abilities[this.AbilityID];
            // This assumes the owning ability is a ChargingAbility wrapping FireDarkMatterOrb. Any
            // other setup throws a NullReferenceException here.
            FireDarkMatterOrb psa = (ab as ChargingAbility).ModifiedAbility as FireDarkMatterOrb;
            // The gravity field shares the orb's lifetime and radius and is animated by the orb
            // itself, so it travels with the orb. Force comes from the charged ability.
            Field newField = new Field(
                       FieldType.Gravity,
                       false, false,
                       this.OwnerUID, this.AbilityID,
                       this.Lifetime, this.BoundingSphere.Radius,
                       0, this as IAnimated, null, null, null,
                       Color.White, "",
                       new GravityFieldEffect(psa.Force, 0,1,0,0,0,0));
            ClientManager.ActiveFields.AddLast(newField);

            AudioManager.PlaySmartSound3D(SBType.Loop, "darkOrbLoop", this, 1);

            // A single random factor, scaled by LerpExtrema, sets the spin of every sprite below,
            // so all layers turn the same way at related speeds.
            float speedChange = MathUtil.LerpExtrema(-1,1, (Single)ClientManager.Rand.NextDouble(),12);


            ClientManager.AddAnimatedSprite("attract",
                AnimationType.Loop, BlendType.Alpha, this.TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                0.2f, ref TDManager.ScaleAlphaRotationZero, 1.5f, this.Lifetime, 3.25f, 3.25f, 0, 0, 0, (Single)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                TimeBetweenSynchs*speedChange, this, (byte)ClientManager.Rand.Next(256));

            ClientManager.AddAnimatedSprite("attract",
                AnimationType.Loop, BlendType.Alpha, this.TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                0.2f, ref TDManager.ScaleAlphaRotationZero, 1.5f, this.Lifetime, 5f, 5f, 0, 0, 0, (Single)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                (.075f)*speedChange, this, (byte)ClientManager.Rand.Next(256));


            ClientManager.AddAnimatedSprite("flare",
                AnimationType.Reverse, BlendType.Alpha, this.TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                0.2f, ref TDManager.ScaleAlphaRotationZero, 1.5f, this.Lifetime, 1.75f, 1.75f, 0, 0, 0, (Single)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                .075f*speedChange, this, (byte)ClientManager.Rand.Next(256));

            ClientManager.AddAnimatedSprite("flare",
                AnimationType.Reverse, BlendType.Alpha, this.TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                0.2f, ref TDManager.ScaleAlphaRotationZero, 1.5f, this.Lifetime, 2.1f, 2.1f, 0, 0, 0, (Single)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                .05f*speedChange, this, (byte)ClientManager.Rand.Next(256));

            ClientManager.AddAnimatedSprite("flare",
                AnimationType.Reverse, BlendType.Alpha, this.TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                0.2f, ref TDManager.ScaleAlphaRotationZero, 1.5f, this.Lifetime, 2.5f, 2.5f, 0, 0, 0, (Single)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                .025f*speedChange, this, (byte)ClientManager.Rand.Next(256));

            // This black filled disk uses StealthAlphaMultiplier for its alpha, so the orb's core
            // fades with stealth.
            ClientManager.AddAnimatedSprite("circleFilled",
                AnimationType.Loop, BlendType.Alpha, Color.Black, 255, ref TDManager.ScaleAlphaRotationZero,
                0, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, this.Lifetime, 1, 1, 0, 0, 0, 0, 0, this, 0);

            ClientManager.AddAnimatedSprite("overload",
                AnimationType.Reverse, BlendType.Additive, this.TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                0.2f, ref TDManager.ScaleAlphaRotationZero, 1.5f, this.Lifetime, 2f, 2f, 0, 0, 0, (Single)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                .05f * speedChange, this, (byte)ClientManager.Rand.Next(256));

            ClientManager.AddAnimatedSprite("ringAnim",
                AnimationType.None, BlendType.Distortion, this.TintColor, 70, ref TDManager.AlphaRotationZero,
                0.2f, ref TDManager.AlphaRotationZero, 1.5f, this.Lifetime, 6f, 6, 0, 0, 0, 0, 0, this, 0);

        }

        /// <summary>
        /// Performs unique instantaneous things that should happen when the projectile
        /// hits its lifetime cap and dies, such as creating sound or particle effects.
        /// This is guaranteed to be called only ONE TIME on the LOCAL machine and REMOTE machine
        /// </summary>
        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(this.Position, Vector2.Zero, BurstDataManager.E_DistortImplodeRing,
                Color.White, this.ImpactRadius, 1.25f, 1, .5f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "darkOrbHit", ref this.Position, 1f);
        }

        /// <summary>
        /// Performs unique things that should happen when the projectile hits an entity, such as
        /// applying special damage, applying abilities, etc. This is guaranteed to be called
        /// only ONE TIME on the LOCAL machine AND remote machine, only when this projectile is
        /// hitting a enemy of the owners faction
        /// </summary>
        /// <param name="enemyUID">The enemy that was hit</param>
        /// <param name="relativeHitPosition">The position of the hit this projectile,
        /// relative to the enemy singularly, for proper appliction of effects to
        /// entities who have a position relative to other entities (children)</param>
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            FireDarkMatterOrb psa = (((ClientManager.EByID[this.OwnerUID].Abilities[this.AbilityID]) as ChargingAbility).ModifiedAbility as FireDarkMatterOrb);
            // The debuff duration is shortened by the estimated latency so it ends about when the
            // remote copy does.
            psa.FrictionDebuff.Apply(this.OwnerUID, enemyUID, psa.Duration - psa.EstimatedLatency, 0, 0);
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }

        #endregion






    }
}
