/*
 * Fires a timed salvo of PhotonTorpedo projectiles. Activate resets the shot counter. Each local
 * update then releases at most one torpedo whenever a tick of SalvoTime / MisslesPerSalvo has
 * passed, until MisslesPerSalvo shots are counted. Each local shot writes an update packet with
 * time, owner pose and projectile ID, and remote clients spawn the matching torpedo in
 * ReadUpdatePacket with latency prediction. AI scores reuse the base projectile scores with fixed
 * multipliers.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FirePhotonSalvo : ProjectileAbility
    {
        public float SalvoTime;
        public int MisslesPerSalvo;

        protected float TickInterval, ElapsedTickInterval;
        /// <summary>
        /// NumMisslesFired starts equal to MisslesPerSalvo, so nothing fires until Activate resets
        /// it to 0.
        /// </summary>
        protected int NumMisslesFired;

        public FirePhotonSalvo(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                              float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                              float salvoTime, int misslesPerSalvo)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            SalvoTime = salvoTime;
            MisslesPerSalvo = misslesPerSalvo;
            NumMisslesFired = MisslesPerSalvo;
            // 1.2 seconds and 4 missiles gives a 0.3 second interval.
            TickInterval = SalvoTime / MisslesPerSalvo;

            IsRocketAbility = true;
        }

        protected FirePhotonSalvo(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                                 float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                                 float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                 float globalCooldown, ushort ID, float salvoTime, int misslesPerSalvo)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                  cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            SalvoTime = salvoTime;
            MisslesPerSalvo = misslesPerSalvo;
            NumMisslesFired = MisslesPerSalvo;
            TickInterval = SalvoTime / MisslesPerSalvo;
        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Accumulates on every update, even between salvos; Activate overwrites it, so the
            // idle build-up has no effect.
            ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
            // At most one torpedo per update. If a long frame spans two intervals, the remainder
            // kept by the subtraction below fires the next shot on the following update.
            if (NumMisslesFired < MisslesPerSalvo && ElapsedTickInterval >= TickInterval)
            {
                // When the owner is dead or blocked from hostile or ship abilities, the tick and
                // count still advance, so that shot is lost rather than delayed.
                if (owner.Live == 1 && owner.CanUseHostileAbility == 1 && owner.CanUseShipAbility == 1)
                {
                    // Refreshed per shot, so the sound and packet use the ship's current position,
                    // not where the salvo started.
                    ActivationPosition = owner.Position2D;

                    AudioManager.PlaySound3D(SBType.Ability, "photon", ref ActivationPosition);
                    ClientManager.AddProjectile(new PhotonTorpedo(OwnerUID, this as ProjectileAbility));

                    WriteUpdatePacket();
                }

                ElapsedTickInterval -= TickInterval;
                NumMisslesFired++;
            }

            base.UpdateLocalAbilityLogic();
        }

        public override void Activate()
        {
            NumMisslesFired = 0;//to begin salvo
            // Starting at a full interval makes the first torpedo fire on the next update; with
            // 0.3 second ticks, shots come near 0, 0.3, 0.6 and 0.9 seconds.
            ElapsedTickInterval = TickInterval;
            base.Activate();
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new PhotonTorpedo(OwnerUID, this as ProjectileAbility);
        }

        public override void WriteUniqueUpdatePacket()
        {
            // Write order must match ReadUpdatePacket: activation time with owner position and
            // orientation, then projectile ID.
            WriteActivationTimeOwnerPositionAndOrientation();
            WriteProjectileID();
        }
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationTimeOwnerPositionAndOrientation();
            ReadProjectileID();

            AudioManager.PlaySound3D(SBType.Ability, "photon", ref ActivationPosition);

            // Built from the owner pose read from the packet, not from the remote entity's current
            // pose.
            PhotonTorpedo rocket = new PhotonTorpedo(OwnerUID, ref ActivationPosition, ref ActivationDirection, this as ProjectileAbility);
            //set projectile network id
            rocket.ID = ProjectileID;
            //position rocket ahead
            rocket.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            ClientManager.AddProjectile(rocket);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Raises the base score by 50 percent when choosing the active projectile ability; the
            // firing score below gets 10 percent.
            return base.ShouldSetAsActiveProjectileAbility(ai) * 1.5f;
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return base.ShouldActivateUniqueLogic(ai) * 1.1f;
        }

        public override Ability Clone()
        {
            return new FirePhotonSalvo(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                              SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                              Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                              SalvoTime, MisslesPerSalvo);
        }
    }
}
