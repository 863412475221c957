/*
 * A heat-carrying projectile that slows under friction, glows in proportion to its heat, and on
 * hitting an enemy deals part of that heat as damage and adds it to the victim's heat. Initialize
 * sets its look and physics and attaches the model and smoke emitter. Each constructor then scales
 * the glow by heat relative to the owner's maximum heat. Update damps velocity before the base
 * update moves it, and OnDeathMedia plays the death effects once and drops the model.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Mines
{
    public class HeatCanister : Projectile
    {
        #region Required Implementations

        protected override void Initialize()
        {

            BlendMode = BlendType.Additive;
            TintColor = new Color(255, 120, 40, 255);
            HitsEnemy = 1;
            AngularVelocity = .045f;
            WritesDeathPacket = true;
            Mass = 8f;

            this.Model = ClientManager.AddAttachedModel(this, SimpleModelManager.HeatCanister, this.TintColor,
                BlendType.Alpha, Lifetime, Scale * .6f, Scale * .6f, 1f, 1f, 1f, 1f,
                MathUtil.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4, 1), 0, MathUtil.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4, 1), MathUtil.RandFloat(-.065f, .065f, 1), 0, MathUtil.RandFloat(-.065f, .065f, 1), 1, false, .35f);

            const float effectScale = 40f;
            float timeBetweenSynchs = TimeBetweenSynchs;

            // Smoke emitter tied to this projectile for its Lifetime and tinted with TintColor.
            VStreamBatch.AddEmitter(Lifetime, .35f, "smokeWispy", BlendType.Additive, (IAnimated)this,
            TintColor, TintColor, 1f,
            VStreamData.RandJitter, .666f, 0f, 1f, StealthAlphaMultiplier, 0f, effectScale,
            -1f, 1f, 0f, timeBetweenSynchs,
            1f, 1f, 1f,
            0f, true, true, float.MinValue);
            
        }

        #endregion
        #region Constructors

        /// <summary>
        /// The body uses Model, which is assigned in Initialize, so it relies on Initialize having
        /// run during the base constructor. Glow scales with heat over the owner's AbsoluteMax
        /// heat. For example, heat 50 against a maximum of 100 halves EmissiveTint, so a W of 1
        /// becomes 0.5, TintColor.A becomes 127, the spark emitter alpha becomes 40 and its last
        /// argument becomes 4 - 0.75 = 3.25.
        /// </summary>
        public HeatCanister(ushort ownerUID, ProjectileAbility ability, float friction, Vector2 initialVelocity, float heat)
            : base(ownerUID, ability)
        {
            this.Friction = friction;
            this.Velocity = initialVelocity;
            this.Heat = heat;
            this.Model.EmissiveTint *= (heat / ClientManager.EByID[OwnerUID].Statistics.Heat.AbsoluteMax);
            this.TintColor.A = (byte)(this.Model.EmissiveTint.W * 255f);
			ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, this.Lifetime, TempEmitterDataManager.Friction, new Color(255, 255, 255, (int)(byte)(80 * this.Model.EmissiveTint.W)), this, this.Scale, 4f - this.Model.EmissiveTint.W * 1.5f);
        }

        /// <summary>
        /// Same setup as the first constructor, starting from a given 2D position and direction.
        /// </summary>
        public HeatCanister(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, Vector2 initialVelocity, float heat)
            : base(ownerUID, ref position, ref direction, ability)
        {
            this.Friction = friction;
            this.Velocity = initialVelocity;
            this.Heat = heat;
            this.Model.EmissiveTint *= (heat / ClientManager.EByID[OwnerUID].Statistics.Heat.AbsoluteMax);
            this.TintColor.A = (byte)(this.Model.EmissiveTint.W * 255f);
			ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, this.Lifetime, TempEmitterDataManager.Friction, new Color(255, 255, 255, (int)(byte)(80 * this.Model.EmissiveTint.W)), this, this.Scale, 4f - this.Model.EmissiveTint.W * 1.5f);
        }

        /// <summary>
        /// Same setup again, for a 3D start position.
        /// </summary>
        public HeatCanister(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, Vector2 initialVelocity, float heat)
            : base(ownerUID, ref position, ref direction, ability)
        {
            this.Friction = friction;
            this.Velocity = initialVelocity;
            this.Heat = heat;
            this.Model.EmissiveTint *= (heat / ClientManager.EByID[OwnerUID].Statistics.Heat.AbsoluteMax);
            this.TintColor.A = (byte)(this.Model.EmissiveTint.W * 255f);
			ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, this.Lifetime, TempEmitterDataManager.Friction, new Color(255, 255, 255, (int)(byte)(80 * this.Model.EmissiveTint.W)), this, this.Scale, 4f - this.Model.EmissiveTint.W * 1.5f);
        }

        #endregion
        #region Data and Logic

        /// <summary>
        /// Velocity multiplier per update, before time-smoothing; set by the constructors.
        /// </summary>
        public float Friction;
        /// <summary>
        /// Heat carried to the target: half is dealt as damage and the full amount is added to the
        /// victim's heat.
        /// </summary>
        public float Heat;


        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Apply Friction
            this.Velocity *= MathUtil.FrictionSubjectToTimeSmooth(this.Friction, timeSmooth);

            // Friction is applied first so the base update moves the projectile with the damped
            // velocity.
            return base.Update(timeSmooth, isPredictionUpdate);
        }

        #endregion
        #region Particle Emitters and Model Fields

        private AttachedModel Model;

        protected override void OnDeathMedia()
        {
            // Model is cleared at the end, so a repeated call plays no second sound or burst.
            if (this.Model != null)
            {
                this.Model.AlphaEnd = 0f;
                this.Model.AlphaStart = 0f;
                AudioManager.PlaySound3D(SBType.Ability, "heatCanisterHit", ref this.Position, 1f);

                // The heat-wave burst is sized by ImpactRadius and takes the heat-based alpha from
                // TintColor, so hotter canisters burst more opaque.
                ParticleCreator.Burst(this.Position, Vector2.Zero, BurstDataManager.E_HeatWave , new Color(255, 255, 255, (int)this.TintColor.A),
                    (float)this.ImpactRadius, 1f, 0, UpdatePacketLifetimeRemainingCutOff, false);


                this.Model = null;
            }
        }
        #endregion
        #region Enemy Hit Logic

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            Entity victim = ClientManager.EByID[enemyUID];
            // Damage is attributed to the owner's ability for this projectile. For example, Heat
            // 40 deals 20 direct damage and then adds 40 heat to the victim.
            victim.DealDirectDamage(ClientManager.EByID[OwnerUID].Abilities[this.AbilityID], this.Heat / 2,
                            OwnerUID, relativeHitPosition, true);
            victim.EffectStatistic(StatType.Heat, Heat, OwnerUID, false);
        }

        #endregion
    }
}
