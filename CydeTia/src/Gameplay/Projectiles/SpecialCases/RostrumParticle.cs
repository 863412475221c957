/*
 * RostrumParticle is a projectile that sets up its visuals, sound and hit settings once when it
 * initializes, reports a point of strength to a shared list on every update, and leaves a kill
 * field with bursts when it dies. Initialize looks up the owner by OwnerUID and reads AbilityID on
 * that owner, so the owning entity must still be registered in ClientManager.EByID at that moment.
 * Update writes to RostrumManager.EMBursts before handing control to the base projectile update.
 * All sprites, emitters and the vertex stream use TintColor, so their colour follows the owner's
 * ability tint.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using Microsoft.Xna.Framework.Net;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Gameplay.Projectiles.SpecialCases
{
    /// <summary>
    /// Its behaviour beyond the base projectile comes from three overrides: Initialize for setup,
    /// Update for burst reporting and OnDeathMedia for the death effects.
    /// </summary>
    public class RostrumParticle : Projectile
    {
        #region Attributes
        /// <summary>
        /// Charge scales the strength of the burst this projectile reports on each update.
        /// </summary>
        public float Charge;     
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a RostrumParticle copying the given values. 
        /// </summary>
        public RostrumParticle(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float charge)
            : base(ownerUID, ref position, ref direction, ability)
        {
            // Charge is stored as given and never clamped, so a charge of zero makes every
            // reported burst strength zero, and a negative charge makes it negative.
            Charge = charge;
        }
        #endregion

        #region Methods
        /// <summary>
        /// AbilityID indexes the owner's Abilities collection, so the tint depends on the ability
        /// that fired this projectile.
        /// </summary>
        protected override void Initialize()
        {
            // The owner is looked up by OwnerUID, so the owning entity must still be present when
            // the projectile initializes.
            TintColor = ClientManager.EByID[OwnerUID].Abilities[AbilityID].GetTint();
            HitsFriendly = 0;
            HitsEnemy = 1;
            BlendMode = BlendType.Additive;
            Mass = 8f;

            // The rotation speed factor falls between 1.5 and 2.5, and it scales both photon
            // streak spins.
            float rW = (float)ClientManager.Rand.NextDouble() + 0.5f + 1f;
            // Alpha 127 is about half of the byte's 255 range. All four sprites below share it,
            // along with the zero fade-in time.
            byte alpha = 127;
            float scaleMul = 0.55f;
            // The scale is a random value between 2.75 and 3.1 multiplied by 0.55, giving roughly
            // 1.51 to 1.71.
            float scale = MathHelper.Lerp(2.75f, 3.1f, (float)ClientManager.Rand.NextDouble()) * scaleMul;

            // The fade-out time is taken from StealthAlphaMultiplier.
            float inTime = 0f, outTime = StealthAlphaMultiplier;

            // The first photon streak starts at a random angle between 0 and 2π. Its spin lies
            // between -0.075 and -0.125 times rW, so with rW at 2 the spin falls between -0.15 and
            // -0.25.
            ClientManager.AddAnimatedSprite("photonStreaks",
                                            AnimationType.Pendulum,
                                            BlendType.Additive,
                                            TintColor,
                                            alpha,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            inTime,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            outTime,
                                            Lifetime,
                                            scale,
                                            scale,
                                            0f,
                                            0f,
                                            0f,
                                            (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                                            MathHelper.Lerp(-0.075f, -0.125f, (float)ClientManager.Rand.NextDouble()) * rW,
                                            this);
            // This second streak turns the opposite way from the first, at the same speed range.
            ClientManager.AddAnimatedSprite("photonStreaks",
                                            AnimationType.Pendulum,
                                            BlendType.Additive,
                                            TintColor,
                                            alpha,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            inTime,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            outTime,
                                            Lifetime,
                                            scale,
                                            scale,
                                            0f,
                                            0f,
                                            0f,
                                            (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                                            MathHelper.Lerp(0.075f, 0.125f, (float)ClientManager.Rand.NextDouble()) * rW,
                                            this,
                                            4);

            // lScale holds a random starting rotation between 0 and 2π, not a scale. Both lens
            // streaks read it, which keeps their quarter-turn offset fixed.
            float lScale = (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi;
            // lRW is a spin speed between 0.09 and 0.11. The second lens streak uses its negation,
            // so the two streaks turn at equal speed in opposite directions.
            float lRW = MathHelper.Lerp(0.09f, 0.11f, (float)ClientManager.Rand.NextDouble());
            ClientManager.AddAnimatedSprite("lensStreakDiag",
                                            AnimationType.Pendulum,
                                            BlendType.Additive,
                                            TintColor,
                                            alpha,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            inTime,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            outTime,
                                            Lifetime,
                                            12f,
                                            12f,
                                            0f,
                                            0f,
                                            0f,
                                            lScale,
                                            lRW,
                                            this,
                                            6);
            // The second lens streak sits a quarter turn from the first and spins the other way,
            // so the two form a cross.
            ClientManager.AddAnimatedSprite("lensStreakDiag",
                                            AnimationType.Pendulum,
                                            BlendType.Additive,
                                            TintColor,
                                            alpha,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            inTime,
                                            ref TDManager.ScaleAlphaRotationZero,
                                            outTime,
                                            Lifetime,
                                            12f,
                                            12f,
                                            0f,
                                            0f,
                                            0f,
                                            lScale + MathHelper.PiOver2,
                                            -lRW,
                                            this,
                                            6);

            //Set our velocity to the Face * SpeedCap as the photonstream needs an initial velocity
            Velocity = FaceDirection * SpeedCap;

            //Sound
            AudioManager.PlaySmartSound3D(SBType.Loop, "photon", this, 1.0f);

            // The temp emitter is attached to this projectile and lives for Lifetime, the same
            // span passed to the sprites.
            TempEmitter newEmitter;

            newEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat,
                                                              Lifetime,
                                                              TempEmitterDataManager.Overheat,
                                                              TintColor,
                                                              this,
                                                              20f, 0.5f);
            // The emitter's animation and blend are replaced after creation so its particles match
            // the lens streaks.
            newEmitter.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["lensStreakDiag"];
            newEmitter.Emitter.BlendType = BlendType.Additive;

            // The smoke band vertex stream is attached to this projectile, takes TintColor in both
            // colour slots and receives StealthAlphaMultiplier, the same value used as the
            // sprites' fade-out time.
            VStreamBatch.AddEmitter(float.MaxValue,
                1f,
                "smokeBand",
                BlendType.Additive,
                this,
                TintColor,
                TintColor,
                0f,
                VStreamData.Engine,
                1f, 12f, 6f, 0.5f, 0f, 0f, -1, 1f, 0f, StealthAlphaMultiplier, 0.5f, 1f, 1f, 0f, true, true);
        }

        /// <summary>
        /// The burst is added on every call, including prediction updates. It uses Position as it
        /// stands before base.Update runs. Math.Min caps only the upper end: at the first update
        /// the elapsed time is zero, so the reported strength starts at 0.
        /// </summary>
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // The burst strength ramps up over the first second of flight: with Charge 2 at 0.5 s
            // elapsed, Z is 2 * 50 * 0.5 = 50, and it stops rising at 100 after one second.
            RostrumManager.EMBursts.Add(new Vector3(Position.X, Position.Y, Charge * 50f * Math.Min(1f, (Lifetime - LifetimeRemaining))));

            // The base result is returned unchanged, so callers see the base projectile's status
            // code.
            return base.Update(timeSmooth, isPredictionUpdate);
        }


        /// <summary>
        /// These effects all play at the projectile's final Position, and the kill field is tagged
        /// with both OwnerUID and this projectile's ID.
        /// </summary>
        protected override void OnDeathMedia()
        {
            // On death it leaves a kill field as wide as ImpactRadius that lasts
            // RostrumManager.TFreezeNovaDuration.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID, RostrumManager.TFreezeNovaDuration, ImpactRadius, 1, Position, null, null, null, Color.White, "", new KillFieldEffect(OwnerUID, 0f, 0, 1, 0, 1)));
            // The first burst has no drift and spans the full ImpactRadius.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_EnergeticBurst, TintColor, (float)ImpactRadius, 1f, 1, 0.6666f, false);
            // The second burst drifts with velocity (0, 3). Its size is ImpactRadius multiplied by
            // UpdatePacketLifetimeRemainingCutOff, so it differs from the first burst whenever
            // that multiplier is not 1.
            ParticleCreator.Burst(Position, new Vector2(0f, 3f), BurstDataManager.E_SparkRain, TintColor, ImpactRadius * UpdatePacketLifetimeRemainingCutOff, 1f, 1, 1f, false);
            // Position is passed by reference here, so the explosion sound is placed at the same
            // point as the field and the bursts.
            AudioManager.PlaySound3D(SBType.Explosion, "arcaneExplosion", ref Position, 1f);
        }
        #endregion
    }
}
