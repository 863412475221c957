/*
 * Deploys NumSatellites StealthSentinel projectiles that orbit at evenly spaced starting angles,
 * with the same orbit speed and radius multiplier for each. Activation is never refused by this
 * class. The local owner sends the activation packet and then creates the sentinels. Remote copies
 * create the same number and give each one the next projectile ID and a latency prediction. An AI
 * wants the ability more the closer it is to its target, up to a distance based on projectile
 * scale, ship radius and piloting.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles.SpecialCases;
using CydeTia.Util;
using CydeTia.Gameplay.Obstacles;
using CydeTia.GUI;
using CydeTia.Networking;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireStealthSentinels : ProjectileAbility
    {
        public float CyclesPerSecond;
        public int NumSatellites;
        public float OrbitRadiusMultiplier;
        /// <summary>
        /// Angle between neighbouring sentinels: the full circle over NumSatellites, so 3
        /// satellites start at 0, about 2.094 and about 4.189 radians.
        /// </summary>
        public float AngleOffset;

        public FireStealthSentinels(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float cyclesPerSecond, int numSatellites, float orbitRadiusMultiplier)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            CyclesPerSecond = cyclesPerSecond;
            NumSatellites = numSatellites;
            OrbitRadiusMultiplier = orbitRadiusMultiplier;
            AngleOffset = (float)(Math.PI * 2) / NumSatellites;
            // Only the public constructor marks this as a mine ability.
            IsMineAbility = true;
        }

        protected FireStealthSentinels(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort ID, float cyclesPerSecond, int numSatellites, float orbitRadiusMultiplier, float angleOffset)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, 
            energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            CyclesPerSecond = cyclesPerSecond;
            NumSatellites = numSatellites;
            OrbitRadiusMultiplier = orbitRadiusMultiplier;
            AngleOffset = angleOffset;
        }


        public override bool UniqueCanActivate()
        {
            // You can always deploy mines
            return true;
        }

        public override void Activate()
        {
            // The packet is written before the local sentinels are created.
            WriteActivationPacket();
            for (int i = 0; i < NumSatellites; i++)
                ClientManager.AddProjectile(new StealthSentinel(OwnerUID, this, CyclesPerSecond, AngleOffset * i, OrbitRadiusMultiplier));

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            for (int i = 0; i < NumSatellites; i++)
            {
                // IDs advance once per sentinel and wrap modulo ushort.MaxValue, so 65534 is
                // followed by 0 and 65535 is never produced.
                ProjectileID = (ushort)((ProjectileID + 1) % ushort.MaxValue);
                StealthSentinel s = new StealthSentinel(OwnerUID, this, CyclesPerSecond, AngleOffset * i, OrbitRadiusMultiplier);
                s.ID = ProjectileID;
                // Each remote sentinel is advanced by the latency since the network activation
                // time.
                s.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(s);
            }
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Remote single projectiles start at orbit angle 0 and use the received position and
            // direction.
            return new StealthSentinel(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, CyclesPerSecond, 0, OrbitRadiusMultiplier);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            const float PermittedCloseness = 4;

            if (ai.TargetUID != 0)
            {
                // Threshold distance: with scale 10, radius 30 and OneMinusPiloting 0.5, this
                // gives (14.14 plus 30) times 1.5 times 4, about 265.
                float desire = (ProjectileScale * 2 * MathUtil.OneOverRootTwo + ai.BoundingSphere.Radius) * (1 + ai.OneMinusPiloting) * PermittedCloseness;
                // The cubed ratio keeps the score high until near the threshold: at half of it,
                // the result is 0.875 times GlobalCooldownLong, and at or beyond it, 0.
                return Math.Max(0, (1 - (float)Math.Pow(ai.DistanceToTarget / desire, 3))) * GlobalCooldownLong;
            }
            
            // Without a target the AI never chooses this ability.
            return 0;
        }


        //********** DISPOSABLE ***********
        public override Ability Clone()
        {
            return new FireStealthSentinels(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                 GlobalCooldown, ID, CyclesPerSecond, NumSatellites, OrbitRadiusMultiplier, AngleOffset);
        }
    }
}
