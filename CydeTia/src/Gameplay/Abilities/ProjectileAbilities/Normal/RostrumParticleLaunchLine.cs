/*
 * Launches a RostrumParticle from a random point on a line placed relative to the active camera,
 * aimed at a randomly chosen enemy. UniqueCanActivate picks the target from every enemy, at any
 * distance, and stores it in TargetUID, so it must run before Activate, which aims at that target.
 * Activate maps Start and End from camera-relative units to world coordinates. It then raises the
 * projectile's speed cap with total game time before spawning the particle.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles.SpecialCases;
using CydeTia.Util;
using CydeTia.Graphics.Cameras;
using CydeTia.Networking;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class RostrumParticleLaunchLine : ProjectileAbility
    {
        public Color Tint;
        /// <summary>
        /// Start and End are in camera units: X is scaled by camera distance, and Y also by the
        /// inverse aspect ratio.
        /// </summary>
        public Vector2 Start;
        public Vector2 End;
        /// <summary>
        /// Set by UniqueCanActivate and read by Activate.
        /// </summary>
        private ushort TargetUID;
        /// <summary>
        /// Speed-cap growth per minute of game time; see Activate.
        /// </summary>
        public float SpeedMultiplierPerMinute;

        public RostrumParticleLaunchLine(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, 
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            Color tint, Vector2 start, Vector2 end, float speedMultiplierPerMinute)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Tint = tint;
            Start = start;
            End = end;
            // Only the public constructor turns off the line-of-sight requirement.
            RequiresLOS = false;
            SpeedMultiplierPerMinute = speedMultiplierPerMinute;
        }

        protected RostrumParticleLaunchLine(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort ID,
            Color tint, Vector2 start, Vector2 end, float speedMultiplierPerMinute)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, 
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Tint = tint;
            Start = start;
            End = end;
            SpeedMultiplierPerMinute = speedMultiplierPerMinute;
        }


        public override bool UniqueCanActivate()
        {
            // Need an enemy to track to or we can't activate
            ClientManager.GetEnemyCircleCollisions(this,
                ClientManager.EByID[OwnerUID].Position2D, float.MaxValue, true, true);
            if (HitEnemyEntityUIDs.Count > 0)
            {
                // Rand.Next with the count returns an index from 0 to count minus 1, giving a
                // uniform pick.
                TargetUID = HitEnemyEntityUIDs[ClientManager.Rand.Next(HitEnemyEntityUIDs.Count)];
                // The hit lists are cleared on both paths so the next query starts empty.
                ClearHitLists();
                return true;
            }

            ClearHitLists();
            return false;
        }

        public override void Activate()
        {
            // Example: Start (-1, 0.5) at camera distance 100 and inverse aspect 0.5625 maps to
            // (-100, 28.125) before the camera offset is added.
            Vector2 startVec = new Vector2(Start.X * CameraManager.ActiveCamera.Distance,
                Start.Y * CameraManager.ActiveCamera.Distance * ClientManager.InverseAspectRatio);
            Vector2 endVec = new Vector2(End.X * CameraManager.ActiveCamera.Distance,
                End.Y * CameraManager.ActiveCamera.Distance * ClientManager.InverseAspectRatio);

            startVec.X += CameraManager.ActiveCamera.Position.X;
            // The camera's Z coordinate is used for the 2D Y axis, so the plane's Y runs along
            // world Z.
            startVec.Y += CameraManager.ActiveCamera.Position.Z;

            endVec.X += CameraManager.ActiveCamera.Position.X;
            endVec.Y += CameraManager.ActiveCamera.Position.Z;

            // The cap grows linearly with game minutes: a multiplier of 0.5 after 120 seconds
            // gives 0.5 times 2 plus 1, or 2.
            SpeedCapOfProjectile = SpeedMultiplierPerMinute * ClientManager.TotalElapsedGameTimeSeconds * (1 / 60.0f) + 1;

            // A random interpolation factor from 0 to under 1 picks a point between the mapped
            // endpoints.
            ActivationPosition = Vector2.Lerp(startVec, endVec, (float)ClientManager.Rand.NextDouble());
            // Aims from the spawn point at the target chosen in UniqueCanActivate.
            ActivationDirection = SVector2.Normalize(ClientManager.EByID[TargetUID].Position2D - ActivationPosition);
            ClientManager.AddProjectile(new RostrumParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 1.5f));
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return 1;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 1;
        }

        public override Color GetTint()
        {
            return Tint;
        }


        //********** DISPOSABLE ***********
        public override Ability Clone()
        {
            // The max-speed argument here is MaxSpeedOfProjectile, not the time-scaled
            // SpeedCapOfProjectile set in Activate.
            return new RostrumParticleLaunchLine(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, MaxSpeedOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage,
                ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                Tint, Start, End, SpeedMultiplierPerMinute);
        }
    }
}
