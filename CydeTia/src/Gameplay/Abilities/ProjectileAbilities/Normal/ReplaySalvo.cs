/*
 * Fires a bonus rocket at an enemy the owner has just damaged with a rocket ability.
 * OnDealDirectDamage is registered in the protected constructor and removed in Dispose. On the
 * owner's local client, while the ability is ready and the owner alive, it rolls a 15 percent
 * chance and predicts the direction that intercepts the target's current motion. It calls
 * TryActivate only if that intercept lies within MaxDistanceOfProjectile. Activate fires a Longbow
 * along the predicted direction and sends the activation packet, and ActivateRemote rebuilds the
 * same projectile on other clients with latency prediction.
 */
namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    using System;
    using Audio;
    using EventSystem;
    using Graphics.ThreeDimensional.LineSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Gameplay.Entities;
    using Gameplay.Entities.Ships.AIShips;
    using Gameplay.Projectiles;
    using Gameplay.Projectiles.Normal;
    using Microsoft.Xna.Framework;
    using Interfaces;
    using Util;
    using CydeTia.Gameplay.Entities.Ships.AIShips;
    
    public class ReplaySalvo : ProjectileAbility
    {
        /// <summary>
        /// Chance per qualifying hit. NextDouble returns values in [0, 1), so about 15 of every 100
        /// rocket hits trigger while the ability is ready.
        /// </summary>
        public const float ChanceRatio = 0.15f;

        /// <summary>
        /// Written by the intercept prediction in OnDealDirectDamage and read by Activate; it keeps
        /// the last prediction until the next successful roll.
        /// </summary>
        private Vector2 PredictionDirection;

        public ReplaySalvo(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Sets the same rocket flag that OnDealDirectDamage checks on the damaging ability.
            IsRocketAbility = true;
        }
        protected ReplaySalvo(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            DoActivationCostLogic = false;

            // Each instance made through this constructor, clones included, listens to all direct
            // damage; Dispose unhooks it.
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        public override void Activate()
        {
            // Uses the direction predicted when the roll succeeded.
            ActivationDirection = PredictionDirection;

            // Activate does not call base.Activate; it adds the projectile and writes the
            // activation packet itself.
            ClientManager.AddProjectile(new Longbow(OwnerUID, ref ActivationPosition, ref ActivationDirection, this));
            
            AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref ActivationPosition, 1f);
            
            WriteActivationPacket();
        }
        public override void ActivateRemote(float latency)
        {
            Longbow longbow = new Longbow(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            // The sender's projectile ID is copied so both clients refer to the same projectile.
            longbow.ID = ProjectileID;
            // Advances the remote copy from NetworkActivationTime by the latency so it lines up
            // with the sender's projectile.
            longbow.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(longbow);

            AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref ActivationPosition, 1f);
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Damage not caused by an ability is ignored, which also guards the IsRocketAbility
            // read below.
            if (ability == null) return;

            if (dealerUID == OwnerUID)
            {
                Entity dealer = ClientManager.EByID[OwnerUID];

                if (dealer.IsLocal == 1 && IsReady == 1 && dealer.Live == 1)
                {
                    // Because && short-circuits, the random roll is made only for rocket
                    // abilities.
                    if (ability.IsRocketAbility && ClientManager.Rand.NextDouble() < ChanceRatio)
                    {
                        Entity reciever = ClientManager.EByID[recieverUID];

                        // The intercept uses this projectile's max speed and lifetime with the
                        // target's position and velocity. The returned distance is checked against
                        // range, so targets out of reach do not trigger activation.
                        float distance = MathUtil.GetDirectionAndLengthToPredictedProjectileIntersection(ClientManager.EByID[OwnerUID].Position2D, this.MaxSpeedOfProjectile, this.LifetimeOfProjectile, reciever.Position2D, reciever.VelocityDirection * reciever.VelocityMagnitude, out PredictionDirection);

                        if (distance < MaxDistanceOfProjectile)
                            TryActivate(false);
                    }
                }
            }
        }

        /// <summary>
        /// The order must match ReadActivationPacket: position, time, direction, projectile ID.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationTime();
            WriteActivationDirection();
            WriteProjectileID();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadActivationDirection();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new Longbow(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }
        /// <summary>
        /// Both AI queries return a zero score.
        /// </summary>
        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return 0f;
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 0f;
        }

        public override Ability Clone()
        {
            return new ReplaySalvo(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;

            base.Dispose();
        }
    }
}
