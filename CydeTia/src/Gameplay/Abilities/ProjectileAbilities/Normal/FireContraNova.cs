/*
 * Fires NumOrbs ContraOrb projectiles in a sweep that together spans TotalRotation, one orb every
 * DelayBetweenOrbs. The local owner fires the first orb in Activate and the rest from
 * UpdateLocalAbilityLogic, and sends an update packet for each orb. Remote copies launch one orb
 * per packet read. A new activation is refused until the sweep has run for RotationTime. The
 * constructor subscribes to EventManager.OnDeath so the sweep stops if the owner dies, and Dispose
 * removes that handler. An AI scores the ability by how many reachable, visible enemies lie around
 * it.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Projectiles;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireContraNova : ProjectileAbility
    {
        /// <summary>
        /// Derived in the public constructor as the sweep time split over the orb count: a
        /// rotationTime of 2 with 5 orbs gives 0.4.
        /// </summary>
        public float DelayBetweenOrbs;
        public byte NumOrbs;
        /// <summary>
        /// Total angle swept by all the orbs, in radians.
        /// </summary>
        public float TotalRotation;

        // Local only
        private float Sin;          // Precalculated rotation doesn't update every frame for local
        private float Cos;          // Precalculated rotation doesn't update every frame for local
        private int OrbsShot;       // How many orbs we have shot in this activation
        /// <summary>
        /// Time built up toward the next orb; it is reset on each local activation.
        /// </summary>
        private float ElapsedTime;  // Be careful here! We assumed that only the local copy needs this data because it only fires one per cycle. This changes things!

        public FireContraNova(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            byte numOrbs, float totalRotation, float rotationTime)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // The public constructor leaves Sin and Cos unset; the protected constructor that
            // Clone uses computes them.
            DelayBetweenOrbs = rotationTime / (float)numOrbs;
            NumOrbs = numOrbs;
            TotalRotation = totalRotation;
            IsAEAbility = true;
        }

        protected FireContraNova(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, float delay, byte numOrbs, float totalRotation, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, 
            energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            DelayBetweenOrbs = delay;
            NumOrbs = numOrbs;
            TotalRotation = totalRotation;
            float radiansTurn = totalRotation / NumOrbs;
            // Sine is taken of the negated step while cosine is the same for either sign, so the
            // pair describes a turn of minus radiansTurn per orb.
            Sin = (float)Math.Sin(-radiansTurn);
            Cos = (float)Math.Cos(radiansTurn);

            // Must be matched by the unsubscription in Dispose, or the event keeps a reference to
            // this ability.
            EventManager.OnDeath += OnDeath;
        }


        public override bool UniqueCanActivate()
        {
            // Get the set amount between each shot as well as the number of shot ratio and find out if we have gotten the next shot in the cycle
            if (ActivationTime > 0 && ClientManager.TotalElapsedGameTimeSeconds - ActivationTime < RotationTime)
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, null, 0);
                return false;
            }
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            OrbsShot = 0;
            // Resetting ElapsedTime after the launch is harmless, because LaunchOrb does not read
            // it.
            LaunchOrb(0);                       //Want the first shot to instantly go
            ElapsedTime = 0;
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            OrbsShot = 0;
            base.ActivateRemote(latency);
        }

        private void LaunchOrb(float latency)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            if (owner.IsLocal == (byte)1)
            {
                // Local orbs spawn a fixed 20 units ahead of the ship, whatever the ship's size.
                const float additionalDistanceFromShip = 20;
                ActivationPosition = owner.Position2D + ActivationDirection * additionalDistanceFromShip;
            }

            Projectile projectile = new ContraOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);

            if (owner.IsLocal != (byte)1)
            {
                projectile.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
                projectile.ID = ProjectileID;
            }
            ClientManager.AddProjectile(projectile);

            // Only even projectile IDs play the firing sound, so consecutive IDs sound every other
            // orb.
            if (projectile.ID % 2 == 0)
                AudioManager.PlaySound3D(SBType.Ability, "fireLance", ref ActivationPosition);

            if (owner.IsLocal == (byte)1)
                WriteUpdatePacket();

            // Remote copies also rotate here, but the next packet overwrites ActivationDirection
            // when it is read, so only the local rotation carries forward.
            ActivationDirection = MathUtil.RotateVector2(ActivationDirection, Cos, Sin);
            OrbsShot++;
        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity e = ClientManager.EByID[OwnerUID];
            if (ActivationTime > 0 && e.Live == (byte)1 && OrbsShot < NumOrbs)
            {
                ElapsedTime += ClientManager.ElapsedGameTimeSeconds;
                if (ElapsedTime > DelayBetweenOrbs)
                {
                    LaunchOrb(0);
                    // Keeps the leftover time so the spacing does not drift; at most one orb fires
                    // per frame.
                    ElapsedTime -= DelayBetweenOrbs;
                }
            }
            base.UpdateLocalAbilityLogic();
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // Marking every orb as shot makes the update loop stop the sweep at once.
            if (dead.UID == OwnerUID)
                OrbsShot = NumOrbs;
            return false;
        }

        public float RotationTime {
            // The first orb fires on activation, so only NumOrbs minus 1 delays pass: 5 orbs at
            // 0.4 apart give 1.6 seconds.
            get { return DelayBetweenOrbs * (NumOrbs - 1); }
        }

        public override void WriteUniqueActivationData()
        {
            return;
        }

        public override void ReadActivationPacket()
        {
            return;
        }

        /// <summary>
        /// The write order must match ReadUpdatePacket exactly.
        /// </summary>
        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            WriteProjectileID();
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadProjectileID();

            // One orb per packet, launched with the received direction and advanced by the
            // latency.
            LaunchOrb(latency);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new ContraOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Search radius shrinks with better piloting, because it is MaxDistanceOfProjectile
            // times OneMinusPiloting.
            ClientManager.GetEnemyCircleCollisions(this,
                ai.Position2D, MaxDistanceOfProjectile * ai.OneMinusPiloting, false, true);
            FilterOutPriority(HitEnemyEntityUIDs, 0.01f);

            FilterHitsByLOS(HitEnemyEntityUIDs, ai.Faction.Type, ai.Position2D, ProjectileScale,
                CydeTia.Gameplay.Obstacles.ObstructType.Projectile);

            // Score grows with the square root of the remaining enemies: 4 enemies at Piloting 0.5
            // give 2 times 0.6, or 1.2.
            float poor = (float)Math.Sqrt(HitEnemyEntityUIDs.Count) * (0.5f + ai.Piloting * 0.2f);
            // Clearing the shared hit list leaves it empty for the next query.
            HitEnemyEntityUIDs.Clear();
            return poor;
        }


        //********** DISPOSABLE ***********
        public override Ability Clone()
        {
            return new FireContraNova(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, DelayBetweenOrbs, NumOrbs, TotalRotation, ID);
        }

        public override void Dispose()
        {
            // Removes the handler added in the constructor before the base disposal runs.
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }
    }
}
