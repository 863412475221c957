/*
 * Fires a timed salvo of Longbow missiles. Activate only arms the salvo; UpdateLocalAbilityLogic
 * then launches at most one missile per update whenever a TickInterval has elapsed, until
 * MisslesPerSalvo slots are used, and sends an update packet per missile. Other clients build each
 * missile in ReadUpdatePacket, which reads the fields WriteUniqueUpdatePacket wrote, in the same
 * order. NumMisslesFired and ElapsedTickInterval are the state shared by Activate and the update
 * loop. The AI hooks scale the base scores upward.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireMissleSalvo : ProjectileAbility
    {
        /// <summary>
        /// Total time one salvo is spread over, divided evenly between the missiles.
        /// </summary>
        public float SalvoTime;
        public int MisslesPerSalvo;

        /// <summary>
        /// Seconds between missiles, SalvoTime / MisslesPerSalvo; for example, 1.5 s and 5 missiles
        /// give 0.3 s. With MisslesPerSalvo 0, the float division gives infinity, or NaN if
        /// SalvoTime is also 0.
        /// </summary>
        protected float TickInterval;
        protected float ElapsedTickInterval;
        /// <summary>
        /// Slots used in the current salvo; a value equal to MisslesPerSalvo means idle.
        /// </summary>
        protected int NumMisslesFired;

        public FireMissleSalvo(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                                float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
                                float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                float salvoTime, int misslesPerSalvo)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
                    energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.SalvoTime = salvoTime;
            this.MisslesPerSalvo = misslesPerSalvo;

            // Starting the counter at the full count keeps the ability idle until Activate resets
            // it.
            this.NumMisslesFired = this.MisslesPerSalvo;
            this.TickInterval = this.SalvoTime / this.MisslesPerSalvo;

            this.IsRocketAbility = true;
        }

        protected FireMissleSalvo(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                                  float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown,
                                  float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
                                  float salvoTime, int misslesPerSalvo)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {

            this.SalvoTime = salvoTime;
            this.MisslesPerSalvo = misslesPerSalvo;

            this.NumMisslesFired = this.MisslesPerSalvo;
            this.TickInterval = this.SalvoTime / this.MisslesPerSalvo;
        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity entity = ClientManager.EByID[this.OwnerUID];

            // Time accumulates on every update, even while idle. Activate overwrites it, so idle
            // build-up never releases a burst.
            this.ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
            // This is an if, not a loop, so at most one missile leaves per update even when
            // several intervals have built up.
            if (this.NumMisslesFired < this.MisslesPerSalvo && this.ElapsedTickInterval >= this.TickInterval)
            {
                // If the owner is dead or blocked from hostile or ship abilities, the slot still
                // passes and still counts below, so the salvo is not extended.
                if (entity.Live == 1 && entity.CanUseHostileAbility == 1 && entity.CanUseShipAbility == 1 )
                {
                    // Each missile launches from the owner's position at this tick, not from where
                    // the salvo began.
                    this.ActivationPosition = entity.Position2D;
                    AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref this.ActivationPosition, 1);
                    

                    Projectile temp = new Longbow(OwnerUID, this as ProjectileAbility);
                    ClientManager.AddProjectile(temp);
                    WriteUpdatePacket();
                }

                // Subtracting instead of zeroing keeps leftover time. Trace with a 0.3 s interval
                // and 0.1 s frames: Activate sets 0.3, the first update reaches 0.4, fires and
                // leaves 0.1, then 0.2, then 0.3 fires again.
                this.ElapsedTickInterval -= this.TickInterval;
                this.NumMisslesFired++;
            }

            base.UpdateLocalAbilityLogic();
        }

        public override void Activate()
        {
            // Arms the salvo: no missiles fired yet, and elapsed time preset to one full interval
            // so the first missile leaves on the next update. Both are reset before base.Activate
            // runs.
            this.NumMisslesFired = 0;
            this.ElapsedTickInterval = this.TickInterval;

            base.Activate();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Built from owner and ability, unlike ReadUpdatePacket, which uses the received
            // position and direction.
            return new Longbow(this.OwnerUID, this as ProjectileAbility);
        }

        public override void WriteUniqueUpdatePacket()
        {
            // The field order here must match the reads in ReadUpdatePacket.
            WriteActivationTimeOwnerPositionAndOrientation();
            WriteProjectileID();
        }

        public override void ReadUpdatePacket(float latency)
        {
            // Fills ActivationPosition, ActivationDirection and ProjectileID from the packet; the
            // sound and the missile below depend on these values.
            ReadActivationTimeOwnerPositionAndOrientation();
            ReadProjectileID();

            AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref this.ActivationPosition, 1);

            Projectile temp = new Longbow(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this as ProjectileAbility);
            temp.ID = this.ProjectileID;
            // The ID is set before prediction and before the missile is registered.
            temp.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);

            ClientManager.AddProjectile(temp);
        }

        public override float ShouldSetAsActiveProjectileAbility(CydeTia.Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            // Scales the base score by 1.75; for example, 0.4 becomes 0.7.
            return base.ShouldSetAsActiveProjectileAbility(ai) * 1.75f;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scales the base score by 1.5; for example, 0.4 becomes 0.6.
            return base.ShouldActivateUniqueLogic(ai) * 1.5f;
        }

        public override Ability Clone()
        {
            // Only configuration is copied. The clone's constructor sets NumMisslesFired to
            // MisslesPerSalvo, so the copy starts idle.
            return new FireMissleSalvo(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile,
                                          this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage,
                                          this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost,
                                          this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID,
                                          this.SalvoTime, this.MisslesPerSalvo);
        }
    }
}
