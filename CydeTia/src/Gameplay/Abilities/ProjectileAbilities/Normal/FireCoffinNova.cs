/*
 * Fires a ring of NumCoffins FireCoffin projectiles one after another, turning the firing
 * direction by a full circle divided by NumCoffins between shots. On the local owner, Activate
 * launches the first coffin at once and UpdateLocalAbilityLogic launches each later one once
 * DelayBetweenCoffins has built up. Every local launch writes an update packet with position,
 * direction, activation time and projectile ID. Remote copies launch exactly one coffin per update
 * packet they read, using the received values plus latency prediction, so they never step through
 * the ring on their own. The activation packet carries no data of its own.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.GUI;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireCoffinNova : ProjectileAbility
    {
        /// <summary>
        /// Seconds between coffins after the first, which launches on activation.
        /// </summary>
        public float DelayBetweenCoffins;
        /// <summary>
        /// Coffins per activation; it also sets the angular step between them.
        /// </summary>
        public byte NumCoffins;

        // Local only
        private float Sin;      // Precalculated rotation values are only used for the local predicting copy of the projectile ability
        private float Cos;      //      because everyone else will instantly fix their rotation information to be the local copy
        private int CoffinsShot;       // How many coffins we have shot in this activation
        /// <summary>
        /// Time built up toward the next coffin; it is reset on every activation and read only by
        /// the local update loop.
        /// </summary>
        private float ElapsedTime;  // Be careful here! We assumed that only the local copy needs this data because it only fires one per cycle. This changes things!

        public FireCoffinNova(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float delayBetweenCoffins, byte numCoffins)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // The public constructor leaves Sin and Cos unset; they are computed only in the
            // protected constructor that Clone uses.
            DelayBetweenCoffins = delayBetweenCoffins;
            NumCoffins = numCoffins;
            IsAEAbility = true;
            CanModifyCooldown = false;
        }

        protected FireCoffinNova(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, float delay, byte numCoffins, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            DelayBetweenCoffins = delay;
            NumCoffins = numCoffins;
            // Evenly splits a full turn: NumCoffins 8 gives π/4, so Sin and Cos are both about
            // 0.707.
            float radiansTurn = (2 * (float)Math.PI) / NumCoffins;
            Sin = (float)Math.Sin(radiansTurn);
            Cos = (float)Math.Cos(radiansTurn);
        }


        public override void Activate()
        {
            CoffinsShot = 0;
            // Resetting ElapsedTime afterwards is harmless, because LaunchCoffin does not read it.
            LaunchCoffin(0);                       //Want the first shot to instantly go
            ElapsedTime = 0;
        }

        public override void ActivateRemote(float latency)
        {
            // Remote copies do not time the ring; each later coffin arrives through
            // ReadUpdatePacket.
            CoffinsShot = 0;
            ElapsedTime = 0;
        }

        private void LaunchCoffin(float latency)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            if (owner.IsLocal == (byte)1)
            {
                // Spawns the coffin just beyond the ship's bounding sphere plus the projectile's
                // own scale, so it starts clear of the hull.
                float additionalDistanceFromShip = owner.BoundingSphere.Radius + ProjectileScale;
                ActivationPosition = owner.Position2D + ActivationDirection * additionalDistanceFromShip;
            }

            Projectile projectile = new FireCoffin(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);

            // Remote coffins take the ID sent by the owner and are advanced by the latency, so
            // they line up with the owner's copy.
            if (owner.IsLocal != ((byte)1))
            {
                projectile.ID = ProjectileID;
                projectile.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            }
            ClientManager.AddProjectile(projectile);

            if (owner.IsLocal == (byte)1)
            {
                // The packet carries this coffin's direction; the direction is then turned for the
                // next coffin.
                WriteUpdatePacket();
                // Only the local copy turns the direction; a remote copy gets each new direction
                // from the next packet.
                ActivationDirection = MathUtil.RotateVector2(ActivationDirection, Cos, Sin);
            }

            AudioManager.PlaySound3D(SBType.Ability, "fireFast", ref ActivationPosition);
            CoffinsShot++;
        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity e = ClientManager.EByID[OwnerUID];

            // Launching stops when the owner dies or the ring is complete; ActivationTime of zero
            // or less means the ability has not been activated yet.
            if (ActivationTime > 0 && e.Live == (byte)1 && CoffinsShot < NumCoffins)
            {
                ElapsedTime += ClientManager.ElapsedGameTimeSeconds;
                if (ElapsedTime > DelayBetweenCoffins)
                {
                    LaunchCoffin(0);
                    // Subtracting rather than zeroing keeps the leftover time: with a delay of 0.1
                    // and frames of 0.06, the second frame reaches 0.12, fires, and carries 0.02
                    // forward. At most one coffin fires per frame.
                    ElapsedTime -= DelayBetweenCoffins;
                }
            }
            base.UpdateLocalAbilityLogic();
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
        /// The write order must match the read order in ReadUpdatePacket, or the fields are read
        /// into the wrong values.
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

            // One packet means one coffin, launched with the latency so its prediction catches up
            // with the owner.
            LaunchCoffin(latency);
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new FireCoffin(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Constant scores: the AI uses this ability the same way in every situation.
            return 1;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 1;
        }


        //********** DISPOSABLE ***********
        public override Ability Clone()
        {
            // Uses the protected constructor, which also computes Sin and Cos for the copy.
            return new FireCoffinNova(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, DelayBetweenCoffins, NumCoffins, ID);
        }
    }
}
