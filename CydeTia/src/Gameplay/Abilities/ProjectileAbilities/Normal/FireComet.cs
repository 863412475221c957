/*
 * FireComet summons a comet in two phases. On activation a field and a reversed overheat particle
 * effect appear ahead of the owner for SpawnTime. When that field runs out, the owning client
 * launches a Comet projectile back along the reversed facing, marks its end point with a cone, and
 * sends an update packet. The activation packet carries only the spawn position and the update
 * packet carries direction, time and projectile ID, so remote clients show the warm-up field first
 * and create the comet only when the update arrives. The Field reference doubles as the "already
 * active" flag.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Graphics;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireComet : ProjectileAbility
    {
        /// <summary>
        /// Distance ahead of the owner where the comet appears; set only by the protected
        /// constructor used by Clone.
        /// </summary>
        protected float SpawnDistance;
        /// <summary>
        /// Non-null from field creation until the comet is launched; while set, the ability cannot
        /// be activated again.
        /// </summary>
        protected Field Field;
        protected float SpawnTime;

        public FireComet(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float spawnTime)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            SpawnTime = spawnTime;
            ProjectileInvulnarable = true;
            IsAEAbility = true;
        }
        protected FireComet(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float spawnTime)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            // Lifetime times 30 times top speed; with lifetime 2 and speed 10 this gives 600.
            SpawnDistance = pLifetime * 30 * pMaxSpeed;
            SpawnTime = spawnTime;
        }

        public override bool UniqueCanActivate()
        {
            if (Field != null)
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, () => Field == null ? 1 : (Field.Duration - Field.DurationLeft) / Field.Duration, 0);
                return false;
            }

            return base.UniqueCanActivate();
        }
        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The spawn point is shifted before CreateField and base.Activate, so both use the
            // point ahead of the owner, and the comet then travels back toward the owner.
            ActivationPosition += owner.SimulationState.FaceDirection * SpawnDistance;
            ActivationDirection = -owner.SimulationState.FaceDirection;

            AudioManager.PlaySound3D(SBType.Ability, "cometArrive", ref ActivationPosition, 1);
            AudioManager.PlaySmartSound3D(SBType.Ability, "cometArrive", owner, 1);
            CreateField(null, ActivationPosition, 1, 1);//field id seed doesnt matter because localized effect (and local owned abilities get placed above field id's) so if remote spawned unowned comets are in play, ids will not be misaligned


            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Shortens the warm-up by the estimated latency; with SpawnTime 2 and latency 0.2 the
            // ratio is 0.9 and the field lasts 1.8.
            CreateField(null, ActivationPosition, 1- EstimatedLatency/SpawnTime, 1);//field id seed doesnt matter because localized effect (and local owned abilities get placed above field id's) so if remote spawned unowned comets are in play, ids will not be misaligned

            AudioManager.PlaySound3D(SBType.Ability, "cometArrive", ref ActivationPosition, 1);
            AudioManager.PlaySmartSound3D(SBType.Ability, "cometArrive", owner, 1);
        }


        public override void UpdateLocalAbilityLogic()
        {
            // Checked each update on the owning client, so the comet launches on the first update
            // after the warm-up ends.
            if (Field != null && Field.DurationLeft <= 0)
            {
                // The comet starts SpawnDistance ahead of the original owner position and moves
                // opposite the facing, so twice SpawnDistance from the spawn point lands the same
                // distance behind the original position.
                Vector2 endPos = ActivationPosition + ActivationDirection * SpawnDistance * 2;
                ConeManager.AddCone(new Vector3(endPos.X, 0, endPos.Y), ActivationDirection, ProjectileScale * MathUtil.SqrtTwo, MathHelper.Pi, MathHelper.Pi, 0, LifetimeOfProjectile, GlobalCooldownLong, ConeDataManager.AbsorbTime);

                ClientManager.AddProjectile(new Comet(OwnerUID, ref ActivationPosition, ref ActivationDirection, this));
                WriteUpdatePacket();
                // Clearing Field here ends the warm-up and allows the next activation.
                Field = null;
            }
            base.UpdateLocalAbilityLogic();
        }

        #region Packing
        /// <summary>
        /// The activation packet carries only the spawn position; direction and ID are not known to
        /// receivers until the update packet.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
        }
        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationDirection();
            WriteActivationTime();
            WriteProjectileID();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
        }
        /// <summary>
        /// Mirrors the local launch in UpdateLocalAbilityLogic: the same end-point cone, the
        /// sender's projectile ID, and prediction with factor 1 to make up for latency.
        /// </summary>
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationDirection();
            ReadActivationTime();
            ReadProjectileID();

            Vector2 endPos = ActivationPosition + ActivationDirection * SpawnDistance * 2;
            ConeManager.AddCone(new Vector3(endPos.X, 0, endPos.Y), ActivationDirection, ProjectileScale * MathUtil.SqrtTwo, MathHelper.Pi, MathHelper.Pi, 0, LifetimeOfProjectile, GlobalCooldownLong, ConeDataManager.AbsorbTime);
            
            Comet comet = new Comet(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            comet.ID = ProjectileID;
            comet.ApplyPrediction(NetworkActivationTime, latency, 1);
            ClientManager.AddProjectile(comet);
            Field = null;
        }
        #endregion

        public override Projectiles.Projectile CreateRemoteProjectile()
        {
            return new Comet(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }
        public override void CreateField(Interfaces.IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // Field duration and the emitter's lifetime both use SpawnTime times the ratio, so the
            // visual ends exactly when the comet launches.
            Field = new Field(FieldType.Null, true, false, OwnerUID, ID, SpawnTime * durationLeftRatio, ProjectileScale, 0, position, new Cone(.25f, ConeDataManager.Wave), null, null, Color.White, "");
            // The emitter is placed at ActivationPosition rather than the position argument; both
            // callers pass that same value.
            TempEmitter t = ParticleCreator.AddStaticTempEmitter(EmitterManager.C_Overheat, SpawnTime * durationLeftRatio, CydeTia.Graphics.ThreeDimensional.ParticleSystem.TempEmitterDataManager.Overheat, ClientManager.EByID[OwnerUID].Faction.BrightTint, ref ActivationPosition, 1, 1);
            // Playing the overheat effect in reverse, with no start velocity, a fixed start size
            // of 1 and an end size of 0, reshapes it into a warm-up; final scale becomes 0.35 of
            // its base and each emission interval 0.425 of its base.
            t.PlayInReverse = 1;
            t.Emitter.BlendType = BlendType.Additive;
            t.Data.StartSizeMin = 1;
            t.Data.StartSizeMax = 1;
            t.Data.StartVelocityMin = 0;
            t.Data.StartVelocityMax = 0;
            t.Data.StartFinalScaleMin *= 0.35f;
            t.Data.StartFinalScaleMax *= 0.35f;
            t.Data.StartMsPerEmissionMin *= .425f;
            t.Data.StartMsPerEmissionMax *= .425f;
            t.Data.EndSizeMin = 0;
            t.Data.EndSizeMax = 0;
            t.Emitter.SizeMultiplier = ProjectileScale;
            t.Emitter.ScaleMultiplier = ProjectileScale* .2f;
            t.Emitter.VelocityMultiplier = ProjectileScale * .25f;
            
            ClientManager.ActiveFields.AddLast(Field);
        }
        public override Ability Clone()
        {
            return new FireComet(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, SpawnTime);
        }
        /// <summary>
        /// Copies the pending Field from the previous owner's instance so a comet already warming
        /// up still launches and still blocks reactivation.
        /// </summary>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            FireComet fc = originalAbility as FireComet;
            Field = fc.Field;
        }
    }
}
