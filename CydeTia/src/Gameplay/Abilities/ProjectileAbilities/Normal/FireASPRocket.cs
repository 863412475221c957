/*
 * FireASPRocket fires a single ASPRocket projectile. The local client spawns the rocket, plays the
 * launch sound and writes an activation packet. Remote clients rebuild the rocket from the
 * networked position and direction and advance it to make up for latency. AI ships aim it by
 * leading their target.
 */
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireASPRocket : ProjectileAbility
    {
        public FireASPRocket(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Flags the ability as a rocket and sets it to fire on the Pressed button state; the
            // protected constructor used by Clone leaves both unset.
            IsRocketAbility = true;
            ActivationState = ButtonWrapperState.Pressed;
        }

        protected FireASPRocket(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
        }

        public override void Activate()
        {
            // The rocket is built from the owner alone; the remote path passes the activation
            // position and direction explicitly.
            ClientManager.AddProjectile(new ASPRocket(OwnerUID, this));
            AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1);
            WriteActivationPacket();
        }
        public override void ActivateRemote(float latency)
        {
            ASPRocket p = new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            // Copying the networked ProjectileID keeps this copy's ID the same as the sender's
            // rocket.
            p.ID = ProjectileID;
            // Moves the rocket forward by the time since NetworkActivationTime plus latency, using
            // .5 as the prediction factor.
            p.ApplyPrediction(NetworkActivationTime, latency, .5f);
            ClientManager.AddProjectile(p);
            AudioManager.PlaySound3D(SBType.Shot, "aspLaunch", ref ActivationPosition, 1);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new ASPRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // Leads the target using 0.35 of the rocket's squared top speed instead of the full
            // speed, along with the target's velocity, distance and the rocket's lifetime in
            // frames.
            ai.OffsetVectorCalculated = MathUtil.GetInterceptOffset(MaxSpeedSquaredOfProjectile*.35f, ai.TargetVelocityMagnitudeSquared, ai.DistanceToTarget, ai.DistanceToTargetSquared, ai.NormalizedVectorToTarget, ai.TargetVelocity, LifetimeOfProjectileInFrames);
        }
        public override Ability Clone()
        {
            return new FireASPRocket(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }

}
