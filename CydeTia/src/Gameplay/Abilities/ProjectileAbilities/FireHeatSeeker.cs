/*
 * Launches a homing rocket at the enemy whose heat and position score best. On local activation it
 * gathers enemies within twice the projectile's range and scores each one by predicted intercept
 * distance, firing direction and heat. Targets without line of sight get a penalty, and the lowest
 * score becomes TargetUID before the HeatSeeker is spawned. Remote clients rebuild the projectile
 * from the replicated position, direction, target and projectile ID, then apply prediction. The AI
 * hook weights the decision by the current target's heat.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities
{
    public class FireHeatSeeker : HomingProjectileAbility
    {
        /// <summary>
        /// Speed given to each HeatSeeker at creation, separate from the base speed cap; Clone
        /// copies it.
        /// </summary>
        public float InitialSpeed;

        public FireHeatSeeker(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage,
                              ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                              float shieldCost, float hullCost, byte maxPayload, float initialSpeed)
            :
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
        {

            InitialSpeed = initialSpeed;
            IsRocketAbility = true;
        }

        /// <summary>
        /// Used by Clone. It takes the already derived max distance and view-cone cosine instead of
        /// a view angle, plus the global cooldown and ID, so the copy matches its source.
        /// </summary>
        private FireHeatSeeker(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewAngleCosine, float pScale, float pDamage,
                               ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                               float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float initialSpeed)
            : 
            base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, false)
        {
            InitialSpeed = initialSpeed;
        }

        public override void Activate()
        {
            // Emptied so that after the circle query the list holds only this activation's
            // candidates; the loop below reads them from it.
            HitEnemyEntityUIDs.Clear();
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, MaxDistanceOfProjectile * 2f, false, true);

            Entity eTarget;
            Vector2 AnticipatedEntityPosition = new Vector2(), RelativeToProjectile1 = new Vector2();
            float minDistance = float.MaxValue;

            TargetUID = 0;

            float normalLength;
            FactionType oFaction = ClientManager.EByID[OwnerUID].Faction.Type;

            for (int i = 0; i < HitEnemyEntityUIDs.Count; i++)
            {
                eTarget = ClientManager.EByID[HitEnemyEntityUIDs[i]];
                // Targets below 5% heat are ignored, which also keeps the later division by heat
                // ratio away from zero.
                if (eTarget.Statistics.Heat.CurrentRatio < 0.05f) continue;

                // The assumed projectile speed grows with the target's heat ratio; the returned
                // offset is added to the target's position to get the aim point.
                AnticipatedEntityPosition = MathUtil.GetInterceptOffset(SpeedCapOfProjectile + AccelerationRateOfProjectile * eTarget.Statistics.Heat.CurrentRatio / ClientManager.VelocityEaseTS1, ActivationPosition,
                    eTarget.Position2D, eTarget.Velocity2D, LifetimeOfProjectileInFrames);

                AnticipatedEntityPosition.X = eTarget.Position2D.X + AnticipatedEntityPosition.X;
                AnticipatedEntityPosition.Y = eTarget.Position2D.Y + AnticipatedEntityPosition.Y;

                RelativeToProjectile1.X = AnticipatedEntityPosition.X - ActivationPosition.X;
                RelativeToProjectile1.Y = AnticipatedEntityPosition.Y - ActivationPosition.Y;
                // Epsilon keeps the division safe when the aim point lies on the activation
                // position.
                normalLength = (float)Math.Sqrt(RelativeToProjectile1.X * RelativeToProjectile1.X + RelativeToProjectile1.Y * RelativeToProjectile1.Y) + MathUtil.Epsilon;
                RelativeToProjectile1.X /= normalLength;
                RelativeToProjectile1.Y /= normalLength;

                // Dot product of the unit aim vector with the firing direction; it is larger for
                // targets ahead of the shot.
                float awayOverGrander = RelativeToProjectile1.X * ActivationDirection.X + RelativeToProjectile1.Y * ActivationDirection.Y;

                // With a positive GlobalCooldownMedium, a target straight ahead has its score
                // shrunk and one behind has it grown.
                normalLength *= (1f - awayOverGrander * GlobalCooldownMedium);  //Penalize non-tracking shots a bit.  Continuous turning might fix, but not as well
                // Example: for two targets 400 units away, heat 1.0 scores 400 and heat 0.5 scores
                // 800, so the hotter target wins.
                normalLength /= eTarget.Statistics.Heat.CurrentRatio;           //Favor those with high heat readings (biased towards this, so might be more of a steering adjustment in update phase)

                if (!ClientManager.CheckLineOfSight(oFaction, ActivationPosition, ProjectileScale, AnticipatedEntityPosition, ObstructType.Projectile, OwnerUID))
                {
                    // A blocked target loses to a visible one unless the visible target's score
                    // exceeds it by more than MaxDistanceOfProjectile.
                    normalLength += MaxDistanceOfProjectile; //Align all targets with lower priority
                }

                // If every candidate was skipped, TargetUID stays 0 and the rocket is still fired.
                if (normalLength < minDistance)
                {
                    TargetUID = HitEnemyEntityUIDs[i];
                    minDistance = normalLength;
                }
            }

            HitEnemyEntityUIDs.Clear();

            HeatSeeker proj1 = new HeatSeeker(OwnerUID, TargetUID, this, InitialSpeed);
            ClientManager.AddProjectile(proj1);

            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // TargetUID comes from the activation packet here and is also set on the projectile
            // after construction.
            HeatSeeker proj1 = new HeatSeeker(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, InitialSpeed);
            proj1.ID = ProjectileID;
            proj1.TargetUID = TargetUID;

            // Same prediction call as the other projectile abilities; the last factor differs
            // between them and is 0.5 here.
            proj1.ApplyPrediction(
                NetworkActivationTime, latency,
                0.5f);

            ClientManager.AddProjectile(proj1);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Built with target 0, so a projectile made on this path starts with no target.
            return new HeatSeeker(OwnerUID, ref ActivationPosition, ref ActivationDirection, 0, this, InitialSpeed);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            //Relies on Target UID
            if (ai.TargetUID != 0)
            {
                // Example: a base score of 0.4 against a target at half heat gives 0.4 * 0.5 *
                // 1.75 = 0.35. Without a target the score is 0.
                return base.ShouldActivateUniqueLogic(ai) * ClientManager.EByID[ai.TargetUID].Statistics.Heat.CurrentRatio * 1.75f;
            }

            return 0.0f;
        }

        public override Ability Clone()
        {
            return new FireHeatSeeker(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                                        ViewConeAngleCosineOfProjectile, ProjectileScale, ProjectileDamage,
                                        ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                                        GlobalCooldown, ID, InitialSpeed);
        }
    }
}
