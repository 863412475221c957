/*
 * Fires a projectile ability whose CreateField leaves a damaging poison cloud at a given position.
 * Activate fires a PoisonCoffin locally and writes an activation packet. ActivateRemote rebuilds
 * the projectile from the received position, direction and projectile ID, applies latency
 * prediction and plays the same launch sound. CreateField builds a Field carrying a
 * DamageFieldEffect made from DamagePerTick and TickInterval. It attaches two particle emitters, a
 * looping sound and a rotating crosshair model, and registers the field in
 * ClientManager.ActiveFields. The AI gives both of its scores a constant 1.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Util;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary>
    /// Fires a projectile that leaves a poison cloud when CreateField is called.
    /// </summary>
    public class FirePoisonCoffin : ProjectileAbility
    {
        /// <summary>
        /// Full cloud lifetime; CreateField multiplies it by durationLeftRatio before giving it to
        /// the Field.
        /// </summary>
        public float CloudDuration;
        /// <summary>
        /// This value and TickInterval are handed to the DamageFieldEffect of each cloud; this
        /// class does no ticking itself.
        /// </summary>
        public float DamagePerTick;
        public float TickInterval;

        /// <summary>
        /// Constructor for defining the ability; the base receives no max distance, global cooldown
        /// or ID, and the ability is flagged as area-effect.
        /// </summary>
        public FirePoisonCoffin(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float pLifetime,
            float pAcceleration,
            float pMaxSpeed,
            float pScale,
            float pDamage,
            ushort pImpactRadius,
            string pAnimationName,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float cloudDuration,
            float damagePerTick,
            float tickInterval
            )
            : base(
            name,
            type,
            alignment,
            pLifetime,
            pAcceleration,
            pMaxSpeed,
            pScale,
            pDamage,
            pImpactRadius,
            pAnimationName,
            cooldown,
            energyCost,
            heatCost,
            shieldCost,
            hullCost,
            maxPayload
            )
        {
            CloudDuration = cloudDuration;
            DamagePerTick = damagePerTick;
            TickInterval = tickInterval;
            IsAEAbility = true;
        }

        /// <summary>
        /// Used by Clone: also takes max distance, global cooldown and ID, so a copy keeps the
        /// original's values for them.
        /// </summary>
        protected FirePoisonCoffin(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float pLifetime,
            float pAcceleration,
            float pMaxSpeed,
            float pMaxDistance,
            float pScale,
            float pDamage,
            ushort pImpactRadius,
            string pAnimationName,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float globalCooldown,
            ushort ID,
            float cloudDuration,
            float damagePerTick,
            float tickInterval
            )
            : base(
            name,
            type,
            alignment,
            pLifetime,
            pAcceleration,
            pMaxSpeed,
            pMaxDistance,
            pScale,
            pDamage,
            pImpactRadius,
            pAnimationName,
            cooldown,
            energyCost,
            heatCost,
            shieldCost,
            hullCost,
            maxPayload,
            globalCooldown,
            ID
            )
        {
            CloudDuration = cloudDuration;
            DamagePerTick = damagePerTick;
            TickInterval = tickInterval;
        }

        public override void Activate()
        {
            // Local shot: the PoisonCoffin is built from the owner UID and this ability alone,
            // while the remote path passes position and direction explicitly.
            ClientManager.AddProjectile(new PoisonCoffin(OwnerUID, this));
            AudioManager.PlaySound3D(SBType.Ability, "anathemosLaunch", ref ActivationPosition);
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Position and direction are the values read from the activation packet.
            Projectile projectile = new PoisonCoffin(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            // The ID is set before prediction and before the projectile is added, matching the
            // sender's projectile ID.
            projectile.ID = ProjectileID;
            // Prediction uses the packet's activation time, the latency and a weight of 0.5.
            projectile.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(projectile);
            AudioManager.PlaySound3D(SBType.Ability, "anathemosLaunch", ref ActivationPosition);
        }

        /// <summary>
        /// Cloud lifetime is scaled by durationLeftRatio, so a field created partway through keeps
        /// only the matching fraction of CloudDuration.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1.0f)
        {
            // Cloud radius is ProjectileImpactRadius, and its lifetime is CloudDuration times
            // durationLeftRatio. For example, 8 s with a ratio of 0.25 gives 2 s. The damage
            // effect carries the owner UID and this ability's ID together with DamagePerTick and
            // TickInterval.
            Field p_Field = new Field(
                    FieldType.Null,
                    true,
                    false,
                    OwnerUID,
                    ID,
                    CloudDuration * durationLeftRatio,
                    ProjectileImpactRadius,
                    0,
                    position,
                    null,
                    EmitterManager.C_Overheat,
                    TempEmitterDataManager.Corrode,
                    new Color(20, 100, 30, 255),
                    "ampField",
                    new DamageFieldEffect(
                        DamagePerTick,
                        OwnerUID,
                        ID,
                        TickInterval,
                        1,
                        0,
                        false
                    )
                );
            // Main emitter scaled to 0.3 of the impact radius (radius 100 gives 30); the attached
            // sparkle emitter below uses 0.6.
            p_Field.Emitter.Emitter.ScaleEmitter(ProjectileImpactRadius * 0.3f);
            // Emitter duration is set far past any field lifetime so the particles do not stop
            // before the field expires.
            p_Field.Emitter.Duration = 100000000.0f;
            p_Field.Emitter.DurationLeft = 100000000.0f;

            // Attached emitter with an unbounded duration, tied to p_Field.
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, float.MaxValue, TempEmitterDataManager.SageSurge, DrawUtil.TargetReticleGreen, p_Field, ProjectileImpactRadius * 0.6f);
            // The looping sound is tied to the field object rather than to a fixed position.
            AudioManager.PlaySmartSound3D(SBType.Loop, "noiseHighL", p_Field);

            // Field is registered before the crosshair model is attached to it.
            ClientManager.ActiveFields.AddLast(p_Field);
            // Passed to AddAttachedModel as the crosshair's rotation argument.
            float crosshairRotation = 0.025f;
            // The crosshair lives for the field's full Duration, is sized to the field radius on
            // two axes and is drawn with additive blending.
            ClientManager.AddAttachedModel(p_Field, SimpleModelManager.CrossHair, DrawUtil.TargetReticleGreen, BlendType.Additive, p_Field.Duration, p_Field.GetRadius(), p_Field.GetRadius(), 1.0f, 1.0f, 1.0f, 1.0f, 0, 0, 0, 0, crosshairRotation, 0, 0, false);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds the same projectile as ActivateRemote, but sets no projectile ID, applies no
            // prediction and plays no sound.
            return new PoisonCoffin(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        /// <summary>
        /// Constant score: AI preference for this ability never depends on the situation.
        /// </summary>
        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return 1.0f;
        }

        /// <summary>
        /// Also constant, so the AI's firing score for this ability never varies with target or
        /// distance.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 1.0f;
        }

        public override Ability Clone()
        {
            // Copies every value, including MaxDistanceOfProjectile, GlobalCooldown, ID and the
            // three cloud settings, through the protected constructor.
            return new FirePoisonCoffin(
                Name,
                Type,
                Alignment,
                LifetimeOfProjectile,
                AccelerationRateOfProjectile,
                SpeedCapOfProjectile,
                MaxDistanceOfProjectile,
                ProjectileScale,
                ProjectileDamage,
                ProjectileImpactRadius,
                ProjectileAnimationName,
                Cooldown,
                EnergyCost,
                HeatCost,
                ShieldCost,
                HullCost,
                MaxPayload,
                GlobalCooldown,
                ID,
                CloudDuration,
                DamagePerTick,
                TickInterval
            );
        }
    }
}
