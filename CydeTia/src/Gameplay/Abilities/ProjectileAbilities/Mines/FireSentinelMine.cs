/*
 * Drops a mine ability. The local Activate spawns a SentinelMine that starts with the owner's
 * current velocity, plays the drop sound and writes an activation packet. On remote clients,
 * ReadActivationPacket reads position, time, owner velocity and projectile ID in the order
 * WriteUniqueActivationData wrote them, and ActivateRemote uses them to rebuild the mine with
 * latency prediction. The AI scores the ability only by distance to its target, and that single
 * score serves both for choosing it as the active projectile ability and for firing it. Clone goes
 * through the protected constructor so that max distance, global cooldown and ID carry over to the
 * copy.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines
{
    /// <summary>
    /// Drops a mine that starts with the owner's velocity, slows through Friction, and arms after
    /// TimeToActivate.
    /// </summary>
    public class FireSentinelMine : ProjectileAbility
    {
        /// <summary>
        /// Fixed value shared by every instance.
        /// </summary>
        public const float DamageThreshold = 1.0f;

        /// <summary>
        /// How long, in seconds, will the projectile remain after attacking.
        /// </summary>
        public float LifetimeAfterAttack;
        /// <summary>
        /// How long will it take, in seconds, for the mine to initially become active.
        /// </summary>
        public float TimeToActivate;
        /// <summary>
        /// Handed unchanged to every SentinelMine this ability creates, local or remote; this class
        /// does nothing else with it.
        /// </summary>
        public float Friction;
        /// <summary>
        /// Name of the light animation passed to every SentinelMine alongside the main projectile
        /// animation name.
        /// </summary>
        public string LightAnimation;

        /// <summary>
        /// Owner velocity received from the network; used only to build remote mines.
        /// </summary>
        protected Vector2 ActivationVelocity;

        /// <summary>
        /// Constructor for defining the ability: the base receives no max distance, global cooldown
        /// or ID, and the ability is flagged as a mine that activates on the Pressed button state.
        /// </summary>
        public FireSentinelMine
        (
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
            string pLightAnimName,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float lifetimeAfterAttack,
            float timeToActivate,
            float friction
        )
            : base
            (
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
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
            Friction = friction;
            LightAnimation = pLightAnimName;
            IsMineAbility = true;
            ActivationState = ButtonWrapperState.Pressed;
        }

        /// <summary>
        /// Used by Clone: unlike the public constructor it takes max distance, global cooldown and
        /// ID, so a copy keeps the original's values for them.
        /// </summary>
        protected FireSentinelMine
        (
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
            string pLightAnimName,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float globalCooldown,
            ushort ID,
            float lifetimeAfterAttack,
            float timeToActivate,
            float friction
        )
            : base
            (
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
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
            Friction = friction;
            LightAnimation = pLightAnimName;
        }

        /// <summary>
        /// Local firing path: the mine's starting velocity is rebuilt from the owner's
        /// VelocityDirection times VelocityMagnitude, and the drop sound plays before the
        /// activation packet is written.
        /// </summary>
        public override void Activate()
        {
            ClientManager.AddProjectile(
                new SentinelMine(
                    OwnerUID,
                    this,
                    Friction,
                    LifetimeAfterAttack,
                    TimeToActivate,
                    ClientManager.EByID[OwnerUID].VelocityDirection * ClientManager.EByID[OwnerUID].VelocityMagnitude,
                    LightAnimation
                )
            );
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);
            WriteActivationPacket();
        }

        /// <summary>
        /// Remote firing path: position, direction and velocity come from fields filled by
        /// ReadActivationPacket rather than from the owner entity, so that read must have run
        /// first.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            SentinelMine par_Mine = new SentinelMine(
                    OwnerUID,
                    ref ActivationPosition,
                    ref ActivationDirection,
                    this,
                    Friction,
                    LifetimeAfterAttack,
                    TimeToActivate,
                    ActivationVelocity,
                    LightAnimation
                );

            // The ID is taken from the packet so the remote mine carries the same projectile ID as
            // the sender's.
            par_Mine.ID = ProjectileID;
            // Prediction uses the packet's activation time, the latency and a weight of 0.5, the
            // same weight the poison coffin uses.
            par_Mine.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);
            // Added to the client only after its ID and prediction are set.
            ClientManager.AddProjectile(par_Mine);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Uses the same distance score as ShouldActivateUniqueLogic.
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // With no target (UID 0) the AI never chooses to drop a mine.
            if (ai.TargetUID != 0)
            {
                // Score 1 at zero distance, falling quadratically to 0 at MaxDistanceOfProjectile
                // and floored at 0 beyond it. Example: half range gives 0.75.
                return Math.Max(0.0f, 1.0f - (float)Math.Pow(ai.DistanceToTarget / MaxDistanceOfProjectile, 2));
            }

            return 0.0f;
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationTime();
            // Field order must match ReadActivationPacket. No direction is written, so remote
            // mines use whatever ActivationDirection already holds.
            WriteOwnerVelocity();
            WriteProjectileID();
        }

        /// <summary>
        /// Reads in exactly the order WriteUniqueActivationData writes; only the owner velocity is
        /// kept in a field of this class, for ActivateRemote and CreateRemoteProjectile.
        /// </summary>
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ActivationVelocity = ReadOwnerVelocity();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds the same mine as ActivateRemote, but sets no projectile ID, applies no
            // prediction and plays no sound.
            return new SentinelMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, LifetimeAfterAttack, TimeToActivate, ActivationVelocity, LightAnimation);
        }

        public override Ability Clone()
        {
            // Copies every value, including MaxDistanceOfProjectile, GlobalCooldown and ID,
            // through the protected constructor.
            return new FireSentinelMine(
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
                LightAnimation,
                Cooldown,
                EnergyCost,
                HeatCost,
                ShieldCost,
                HullCost,
                MaxPayload,
                GlobalCooldown,
                ID,
                LifetimeAfterAttack,
                TimeToActivate,
                Friction
            );
        }
    }
}
