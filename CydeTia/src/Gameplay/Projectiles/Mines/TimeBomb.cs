/*
 * A drifting, spinning mine whose size, lifetime, damage and blast radius scale with how far the
 * owner's FireTimeBomb ability was charged. The constructors store the friction and attach a
 * faction-tinted light sprite. Initialize adds a countdown sprite and a looping sound. Update
 * damps velocity and turns the countdown once around over the lifetime. At death it enables enemy
 * hits before the base death logic runs, then plays a burst and an explosion sound sized by
 * charge.
 */
#region using

using System;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using Microsoft.Xna.Framework;
using System.IO;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

#endregion

namespace CydeTia.Gameplay.Projectiles.Mines
{
    public class TimeBomb : Projectile
    {
        #region Variables

        /// <summary>
        /// Passed through MathUtil.FrictionSubjectToTimeSmooth on every Update, and the result
        /// scales Velocity before base.Update runs.
        /// </summary>
        public float Friction;
        protected AnimatedSprite Light;
        protected AnimatedSprite Timer;

        #endregion

        #region Initialization

        public TimeBomb(ushort ownerUID, ProjectileAbility ability, float friction, string lightAnimName)
            : base(ownerUID, ability)
        {
            Friction = friction;
            // AddLighting looks up the owner through ClientManager.EByID[OwnerUID], so the owner
            // entity must already be registered when the bomb is built.
            AddLighting(lightAnimName);
        }

        public TimeBomb(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, string lightAnimName)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            AddLighting(lightAnimName);
        }

        public TimeBomb(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, string lightAnimName)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            AddLighting(lightAnimName);
        }

        protected override void Initialize()
        {
            //Basics.
            TintColor = new Color(255, 255, 255, 255);
            // The tint is scaled by the square root of the satellite light intensity. For example,
            // an intensity value of 4 gives a factor of 2.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5f));

            // Enemy hits stay off while the bomb drifts. OnDeathLogic switches them on just before
            // the base death logic runs.
            HitsEnemy = 0;

            //Updates.
            CanBeKilled = false;

            AngularVelocity = 0.025f;

            WritesDeathPacket = true;

            Mass = 8f;

            //Timers
            Timer = ClientManager.AddAnimatedSprite(
                "timeLock",
                AnimationType.Stop,
                BlendType.Additive,
                ClientManager.EByID[OwnerUID].Faction.BrightTint,
                255,
                ref TDManager.AlphaRotationZero,
                0f,
                ref TDManager.AlphaRotationZero,
                0f,
                Lifetime,
                2f,
                2f,
                0f,
                0f,
                0f,
                MathHelper.PiOver2,
                MathHelper.TwoPi / (Lifetime * 60f),
                this);

            //Sounnd.
            AudioManager.PlaySmartSound3D(SBType.Loop, "timeBombLoop", this, 1f).SetPowerRatio(1f - ChargeRatio);
        }

        /// <summary>
        /// Creates the light sprite attached to this bomb, using the owner's faction Tint, with
        /// additive blending, and lasting for the current Lifetime. Update keeps its rotation
        /// matched to the bomb's rotation.
        /// </summary>
        private void AddLighting(string lightAnimName)
        {
            Light = ClientManager.AddAnimatedSprite(
                lightAnimName,
                AnimationType.Stop,
                BlendType.Additive,
                ClientManager.EByID[OwnerUID].Faction.Tint,
                255,
                ref TDManager.ScaleAlphaRotationZero,
                0f,
                ref TDManager.ScaleAlphaRotationZero,
                0f,
                Lifetime,
                1f,
                1f,
                0f,
                0f,
                0f,
                0f,
                0f,
                this);
        }


        #endregion

        #region Updates

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);

            // The fraction of the lifetime elapsed: 0 at spawn and 1 at expiry. For example,
            // Lifetime 4 with 1 remaining gives 0.75. The countdown sprite starts at PiOver2 and
            // loses ta full turns, so at 0.75 it sits at PiOver2 - 1.5 Pi.
            float ta = 1f - LifetimeRemaining / Lifetime;

            //Update light anim.
            Light.Rotation = Rotation;

            //Visual Timer
            Timer.Rotation = MathHelper.PiOver2 - ta * MathHelper.TwoPi;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        #endregion

        #region IO

        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);

            // The owner's ability at AbilityID must be a ChargingAbility whose ModifiedAbility is
            // a FireTimeBomb. Otherwise one of the as-casts yields null and the next line throws
            // when it reads fTimeBomb.
            FireTimeBomb fTimeBomb = (ClientManager.EByID[OwnerUID].Abilities[AbilityID] as ChargingAbility).ModifiedAbility as FireTimeBomb;
            // Each stat is interpolated by ChargeRatio after the base packet has been read. For
            // example, ChargeRatio 0.5 with MinTime 2 and MaxTime 6 gives Lifetime 4.
            Scale = MathHelper.Lerp(fTimeBomb.MinScale, fTimeBomb.MaxScale, ChargeRatio);
            Lifetime = MathHelper.Lerp(fTimeBomb.MinTime, fTimeBomb.MaxTime, ChargeRatio);
            Damage = MathHelper.Lerp(fTimeBomb.MinDamage, fTimeBomb.MaxDamage, ChargeRatio);
            // The ushort cast truncates toward zero, so an interpolated 37.8 becomes 37.
            ImpactRadius = (ushort)MathHelper.Lerp(fTimeBomb.MinRadius, fTimeBomb.MaxRadius, ChargeRatio);
        }

        #endregion

        #region Death

        public override void OnDeathLogic()
        {
            // This is set before base.OnDeathLogic so that the death logic sees enemy hits
            // enabled.
            HitsEnemy = 1;

            base.OnDeathLogic();
        }

        protected override void OnDeathMedia()
        {
            // The burst size is ImpactRadius, and its last numeric argument runs from 0.5 at no
            // charge to 1 at full charge. The explosion's power ratio falls as charge rises, the
            // same way as the loop sound in Initialize.
            ParticleCreator.Burst(
            Position,
            Vector2.Zero,
            BurstDataManager.E_EnergeticBurst,
            ClientManager.EByID[OwnerUID].Faction.BrightTint,
            ImpactRadius,
            1f,
            1,
            MathHelper.Lerp(0.5f, 1f, ChargeRatio),
            false);

            AudioManager.PlaySound3D(SBType.Explosion, "timeBombExplosion", ref Position, 1f).SetPowerRatio(1f - ChargeRatio);
        }

        #endregion
    }
}
