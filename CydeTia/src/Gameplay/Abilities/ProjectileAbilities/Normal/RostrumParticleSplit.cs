/*
 * Splits one of the owner's live RostrumParticle projectiles into several new RostrumParticles
 * fired from its position. UniqueCanActivate must run before Activate, because it picks the
 * SplitTarget that Activate reads and then clears. Each new particle copies the target's tint,
 * speed cap, remaining lifetime and charge. Its direction is (0, 1) rotated by a random angle
 * within ±ConeAngle. The number of splits is randomized and scales with total elapsed game time.
 * AI scoring returns a constant 2.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Abilities.RostrumAbilities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles.SpecialCases;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class RostrumParticleSplit : ProjectileAbility
    {
        #region CONSTANTS
        #endregion CONSTANTS

        #region STATIC
        #endregion STATIC

        #region INSTANCE
        #region FIELDS
        public Color Tint;
        public float MinSplits;
        /// <summary>
        /// Random split count range; MaxSplits is the upper end before the time multiplier is
        /// applied.
        /// </summary>
        public float MaxSplits;
        /// <summary>
        /// Growth factor per minute of elapsed game time. The split count is zero at time zero.
        /// </summary>
        public float SplitMultiplierPerMinute;

        /// <summary>
        /// Half-width of the spread; each direction is rotated by a random angle between -ConeAngle
        /// and +ConeAngle.
        /// </summary>
        public float ConeAngle;

        /// <summary>
        /// Scratch list refilled on each UniqueCanActivate call and cleared once a target is
        /// picked.
        /// </summary>
        List<Projectile> PotentialProjectiles;
        Projectile SplitTarget = null;
        #endregion FIELDS

        #region RELATIONAL
        public RostrumParticleSplit(     string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                                Color tint, float minSplits, float maxSplits, float splitMultiplierPerMinute, float coneAngle)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Tint = tint;
            MinSplits = minSplits;
            MaxSplits = maxSplits;
            SplitMultiplierPerMinute = splitMultiplierPerMinute;
            ConeAngle = coneAngle;

            // Splits can spawn without a line-of-sight check.
            RequiresLOS = false;
        }

        protected RostrumParticleSplit(  string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                                                    Color tint, float minSplits, float maxSplits, float splitMultiplierPerMinute, float coneAngle)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Tint = tint;
            MinSplits = minSplits;
            MaxSplits = maxSplits;
            SplitMultiplierPerMinute = splitMultiplierPerMinute;
            ConeAngle = coneAngle;

            // Allocated here so each clone has its own scratch list.
            PotentialProjectiles = new List<Projectile>();
        }
        #endregion RELATIONAL

        #region RUNTIME
        public override bool UniqueCanActivate()
        {
            bool found = false;
            Entity sender = ClientManager.EByID[OwnerUID];
            Projectile current;

            foreach (ushort key in sender.ActiveProjectiles.Keys)
            {
                current = sender.ActiveProjectiles[key];
                // Only live RostrumParticles with negative Y position qualify; other projectile
                // types are ignored.
                if (current.Live == 1 && current.Position.Y < 0 && current is RostrumParticle)
                {
                    PotentialProjectiles.Add(current);
                }
            }

            if (PotentialProjectiles.Count > 0)
            {
                // One candidate is chosen uniformly at random. With no candidates, SplitTarget
                // stays as it was and false is returned.
                SplitTarget = PotentialProjectiles[ClientManager.Rand.Next(PotentialProjectiles.Count)];
                found = true;

                PotentialProjectiles.Clear();
            }

            return found;
        }

        public override void Activate()
        {
            // Example: MinSplits 2, MaxSplits 4 and a random value of 0.5 give 3. With
            // SplitMultiplierPerMinute 1 at 120 s, that is 3 × 2 = 6, and adding 0.5 before the
            // int cast rounds to 6.
            int splits = (int)(MathHelper.Lerp(MinSplits, MaxSplits, (float)ClientManager.Rand.NextDouble()) * ((SplitMultiplierPerMinute * ClientManager.TotalElapsedGameTimeSeconds) / 60.0f) + 0.5f);
            
            // Every split starts at the target particle's current position.
            ActivationPosition = SplitTarget.Position;

            Vector2 down = new Vector2(0, 1);
            for (int i = 0; i < splits; i++)
            {
                ActivationDirection = MathUtil.RotateVector2(down, MathHelper.Lerp(-ConeAngle, ConeAngle, (float)ClientManager.Rand.NextDouble()));
                // These ability fields are overwritten from the target before each spawn, and the
                // ability is passed into the new particle. The changed Tint stays afterwards, and
                // GetTint returns it.
                Tint = SplitTarget.TintColor;
                SpeedCapOfProjectile = SplitTarget.SpeedCap;
                LifetimeOfProjectile = SplitTarget.LifetimeRemaining;

                // The cast assumes SplitTarget is a RostrumParticle, which UniqueCanActivate's
                // type filter guarantees.
                ClientManager.AddProjectile(new RostrumParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, (SplitTarget as RostrumParticle).Charge));
            }

            // Cleared so another activation needs a fresh UniqueCanActivate.
            SplitTarget = null;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return 2;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 2;
        }

        public override Color GetTint()
        {
            return Tint;
        }

        public override Ability Clone()
        {
            return new RostrumParticleSplit(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, MaxSpeedOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                                              Tint, MinSplits, MaxSplits, SplitMultiplierPerMinute, ConeAngle);
        }
        #endregion RUNTIME
        #endregion INSTANCE
    }
}
