/*
 * Shoots down enemy projectiles near the owner, one per scan on a fixed tick. While the ability is
 * ready and its owner is alive, UpdateLocalAbilityLogic adds up frame time. Each TickInterval,
 * HitHighestThreatProjectile gathers enemy projectiles within Radius into HitEnemyProjectiles,
 * scores them, keeps only the top scorer above ThreatThreshold and calls TryActivate. Activate
 * then runs the hit logic on that list and clears it, and OnEnemyProjectileHit draws the beam,
 * plays the sound and kills the projectile. The hit list reaches other clients through the hit
 * packet methods.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    using System;
    using Audio;
    using Gameplay.Entities;
    using Graphics.ThreeDimensional.LineSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Gameplay.Projectiles;
    using Microsoft.Xna.Framework;
    using Util;

    public class ActiveLaserDefense : Ability
    {
        /// <summary>
        /// Minimum score a projectile must exceed to be targeted. A score is never above the
        /// projectile's damage, so projectiles dealing 20 or less are never chosen.
        /// </summary>
        public const float ThreatThreshold = 20f;
        
        /// <summary>
        /// ElapsedTickInterval carries leftover time between scans, so the scan rate follows
        /// TickInterval rather than the frame rate.
        /// </summary>
        public float
            TickInterval,
            ElapsedTickInterval;

        public float Radius;

        public ActiveLaserDefense(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float tickInterval, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            TickInterval = tickInterval;
            Radius = radius;
        }
        protected ActiveLaserDefense(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float tickInterval, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            TickInterval = tickInterval;
            Radius = radius;
        }

        public override void Activate()
        {
            // The hit list filled by HitHighestThreatProjectile must still hold the target here
            // and during base.Activate, so it is cleared only afterwards.
            DoLocalHitLogic();

            base.Activate();
            
            ClearHitLists();
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Time accumulates only while the ability is ready and the owner is alive, so no scans
            // build up during cooldown or death.
            if (IsReady == 1 && ClientManager.EByID[OwnerUID].Live == 1)
            {
                this.ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
                if (this.ElapsedTickInterval >= this.TickInterval)
                {
                    HitHighestThreatProjectile();
                }
            }

            base.UpdateLocalAbilityLogic();
        }

        private void HitHighestThreatProjectile()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            
            // Fills HitEnemyProjectiles with enemy projectiles overlapping a circle of Radius
            // around the owner; the loop below reads that list.
            ClientManager.GetEnemyProjectileCircleCollisions(this, entity.Position2D, Radius, false, true, false);

            float currentMaxThreat = ThreatThreshold;
            float currentThreat;
            Vector2 hDir = Vector2.Zero,
                    toTarget = Vector2.Zero;
            Projectile highestThreat = null;
            for (int i = 0; i < this.HitEnemyProjectiles.Count; i++)
            {
                Projectile projectile = this.HitEnemyProjectiles[i];

                //the direction in which this target is moving relative to direcetion the player is traveling
                hDir.X = projectile.Velocity.X - entity.DisplayState.Velocity.X;
                // The owner's 3D velocity Z maps onto the 2D Y axis that projectiles use.
                hDir.Y = projectile.Velocity.Y - entity.DisplayState.Velocity.Z;
                // Epsilon keeps the division finite when the relative velocity is zero; the
                // direction then becomes zero, and so does the threat.
                var hDirLength = (float)Math.Sqrt(hDir.X * hDir.X + hDir.Y * hDir.Y) + MathUtil.Epsilon;
                hDir.X = hDir.X / hDirLength;
                hDir.Y = hDir.Y / hDirLength;

                toTarget.X = entity.Position2D.X - projectile.Position.X;
                toTarget.Y = entity.Position2D.Y - projectile.Position.Y;
                var toTargetLength = (float)Math.Sqrt(toTarget.X * toTarget.X + toTarget.Y * toTarget.Y) + MathUtil.Epsilon;
                toTarget.X = toTarget.X / toTargetLength;
                toTarget.Y = toTarget.Y / toTargetLength;

                // Threat is the cosine between the relative motion and the direction to the owner,
                // times damage, so it ranges from -Damage to +Damage. Example: a 40 damage
                // projectile heading straight at the owner scores 40 and is chosen. At 60 degrees
                // off it scores 20, which does not exceed ThreatThreshold. Moving sideways or away
                // scores 0 or less.
                currentThreat = (hDir.X * toTarget.X + hDir.Y * toTarget.Y) * projectile.Damage;

                if (currentThreat > currentMaxThreat)
                {
                    currentMaxThreat = currentThreat;
                    highestThreat = projectile;
                }
            }

            // Only the single highest threat projectile is put back, so each activation destroys
            // at most one projectile.
            this.HitEnemyProjectiles.Clear();

            if (highestThreat != null)
            {
                HitEnemyProjectiles.Add(highestThreat);
                this.TryActivate(false);
            }
            
            // Subtracted whether or not a target was found, keeping the remainder, so one scan
            // happens per TickInterval.
            ElapsedTickInterval -= TickInterval;
        }

        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            LineBatch.AddAttachedLine(ClientManager.EByID[OwnerUID], projectile, 8, 0.25f, new Color(255, 160, 100, 255), "wave", 28, BlendType.Additive, 0.4f, 2f, true, 0);

            AudioManager.PlaySoundOnRay(SBType.Shot, "laserDefense", ClientManager.EByID[OwnerUID].Position2D, projectile.Position, 1f);

            // Removes the intercepted projectile once the beam and sound have been started.
            projectile.Kill(false);
        }

        public override Ability Clone()
        {
            return new ActiveLaserDefense(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, TickInterval, Radius);
        }
    }
}
