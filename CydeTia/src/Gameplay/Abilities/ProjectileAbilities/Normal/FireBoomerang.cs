/*
 * Defines a melee projectile ability that throws a Boomerang carrying a minimum and a maximum time
 * before it returns. Both constructors turn those times into minimum and maximum throw distances,
 * and the AI scoring lerps between them by ChargeRatio to judge whether the target is within
 * reach. On the owner, Activate spawns the boomerang, plays a sound and writes an activation
 * packet whose unique data adds the charge ratio. Remote clients read that ratio back and rebuild
 * the boomerang from the activation position and direction. Clone passes the times through the
 * protected constructor, which recomputes the distances.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireBoomerang : ProjectileAbility
    {
        #region Constructors

        /// <summary>
        /// Only this public constructor sets IsMeleeAbility; the protected clone constructor does
        /// not set it itself.
        /// </summary>
        public FireBoomerang(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float minTimeTillReturn, float maxTimeTillReturn)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.MinTimeTillReturn = minTimeTillReturn;
            this.MaxTimeTillReturn = maxTimeTillReturn;
            // The return distances assume 60 frames per second at top speed. For example, 1.5 s at
            // speed 10 gives 900.
            MaxDistanceOfProjectile = MaxTimeTillReturn * 60f * MaxSpeedOfProjectile;
            // Both distances read MaxSpeedOfProjectile after the base constructor has run, so they
            // follow whatever speed that constructor set.
            MinDistanceOfProjectile = MinTimeTillReturn * 60f * MaxSpeedOfProjectile;

            IsMeleeAbility = true;
        }

        /// <summary>
        /// The pMaxDistance passed here reaches the base, but MaxDistanceOfProjectile is then
        /// overwritten from MaxTimeTillReturn below.
        /// </summary>
        protected FireBoomerang(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float minTimeTillReturn, float maxTimeTillReturn)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            this.MinTimeTillReturn = minTimeTillReturn;
            this.MaxTimeTillReturn = maxTimeTillReturn;
            MinDistanceOfProjectile = MinTimeTillReturn * 60f * MaxSpeedOfProjectile;
            MaxDistanceOfProjectile = MaxTimeTillReturn * 60f * MaxSpeedOfProjectile;
        }

        #endregion

        #region Legacy Ability-Defining Methods

        public override void Activate()
        {
            // Add the boomerang
            Boomerang boomerang = new Boomerang(OwnerUID, this, MinTimeTillReturn, MaxTimeTillReturn);
            // The local boomerang is built from the owner and the return times alone, with no
            // position, direction or ID passed in.
            ClientManager.AddProjectile(boomerang);

            // Play sound
            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition);

            // Write the activation packet
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Reserves one ID, as the charged-ability path expects.
            AdjustProjectileIDForChargedAbility(1);

            // Add the boomerang
            ClientManager.AddProjectile(new Boomerang(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, MinTimeTillReturn, MaxTimeTillReturn){ID = ProjectileID});

            // Play sound
            AudioManager.PlaySound3D(SBType.Ability, "starShotFire", ref ActivationPosition);
        }

        /// <summary>
        /// The charge ratio is written after the base data, and ReadActivationPacket reads it after
        /// the base data in the same order; the two must change together.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            // Write base
            base.WriteUniqueActivationData();

            // Write the constituting data
            WriteChargeRatio();
        }

        public override void ReadActivationPacket()
        {
            // Read base
            base.ReadActivationPacket();

            // Read the constituting data
            ReadChargeRatio();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Unlike ActivateRemote, this sets no ID on the boomerang.
            return new Boomerang(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, MinTimeTillReturn, MaxTimeTillReturn);
        }

        #endregion

        #region Legacy Ability Methods

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Every AI scores 0 here, whatever its state.
            return 0;
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // Raising the base score to the sixth power makes the AI start charging only when the
            // base score is near 1. For example, 0.9 becomes about 0.53.
            return (float)Math.Pow(base.ShouldBeginCharging(ai), 6);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // With TargetUID 0 the score is 0 before any facing or distance math runs. For
            // example, with a facing dot of 1, an Aim of 1 and a target at half the throw
            // distance, the score is 1 × (1 − 0.5³) = 0.875.
            if (ai.TargetUID == 0)
                return 0;

            // The cube of the facing dot, divided by Aim and capped at 1, is multiplied by a
            // distance term. That term drops to 0 at the charge-lerped throw distance.
            return Math.Min(1, ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget *
                    ai.FaceDirectionDotToSimulatedTarget / ai.Aim) *
                    Math.Max(0, 1 - (float)Math.Pow(ai.DistanceToSimulatedTarget / MathHelper.Lerp(MinDistanceOfProjectile, MaxDistanceOfProjectile, ChargeRatio), 3));
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new FireBoomerang(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MinTimeTillReturn, MaxTimeTillReturn);
        }

        #endregion

        /// <summary>
        /// Both return times are passed unchanged to every Boomerang this ability creates and are
        /// turned into distances in both constructors.
        /// </summary>
        public float MaxTimeTillReturn;
        public float MinTimeTillReturn;

        /// <summary>
        /// In this class only ShouldActivateUniqueLogic reads this, as the lower end of the charge
        /// lerp.
        /// </summary>
        protected float MinDistanceOfProjectile;
    }
}
