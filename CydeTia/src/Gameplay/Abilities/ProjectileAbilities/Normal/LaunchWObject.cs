/*
 * Places a world object ahead of the owner's ship and launches it from the local client.
 * UniqueCanActivate picks a spawn spot outside the ship's radius, turned by LaunchRotation, and
 * refuses if an obstruction is there; Activate then runs the base activation and CommonActivate,
 * which computes the launch velocity and creates the object. The AI always starts charging and
 * scores the launch only once the charge reaches AIChargeThreshold. Clone rebuilds Data from
 * WObjectData.DataByName using DataName.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary>
    /// Launches a world object from the ship's front; local play only.
    /// </summary>
    public class LaunchWObject : ProjectileAbility
    {
        /// <summary>
        /// Key for WObjectData.DataByName in Clone; the protected constructor copies it from
        /// Data.DisplayName, so that display name must also be a key there for later clones to
        /// work.
        /// </summary>
        protected string DataName;
        /// <summary>
        /// Only the protected constructor sets Data; the public one stores just the name, yet
        /// UniqueCanActivate and CommonActivate read Data.Scale.
        /// </summary>
        public WObjectData Data;
        /// <summary>
        /// Angle given to MathUtil.RotateVector2 to turn the facing or activation direction before
        /// use.
        /// </summary>
        public float LaunchRotation;
        /// <summary>
        /// Minimum ChargeRatio below which the AI score is zero.
        /// </summary>
        public float AIChargeThreshold = 1.0f;
        /// <summary>
        /// Scales the spawn distance from the ship's centre, both in the obstruction check and in
        /// CommonActivate.
        /// </summary>
        public float OffsetMultiplier = 1.0f;

        /// <summary>
        /// Zero acceleration, distance, scale, damage and impact radius and a null animation name
        /// go to the base; only lifetime and max speed are taken from the caller.
        /// </summary>
        public LaunchWObject(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pMaxSpeed, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, string dataName,
            float launchRotation)
            : base(name, type, alignment, pLifetime, 0.0f, pMaxSpeed, 0.0f, 0.0f, 0, null, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            DataName = dataName;
            LaunchRotation = launchRotation;
        }
        protected LaunchWObject(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost,
            float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
            ushort ID, WObjectData data, float launchRotation)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale,
            pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost,
            hullCost, maxPayload, globalCooldown, ID)
        {
            Data = data;
            DataName = data.DisplayName;
            LaunchRotation = launchRotation;
        }

        public override bool UniqueCanActivate()
        {
            Entity ally = ClientManager.EByID[OwnerUID];
            // The object is placed just outside the ship's radius plus the object's own scale, and
            // the launch is refused if that spot collides with a movement obstruction.
            ActivationPosition = ally.Position2D + MathUtil.RotateVector2(ally.SimulationState.FaceDirection,
                LaunchRotation) * (ally.BoundingSphere.Radius + Data.Scale + 0.1f) * OffsetMultiplier;
            if (!ClientManager.CheckIfBallCollides(ally.Faction.Type, ObstructType.Movement,
                ActivationPosition, Data.Scale))
                return true;

            if (CanAddErrorMessage())
                AddErrorMessage(ErrorMessage.AbilityDeploymentObstructed, null, 0.0f);
            return false;
        }
        public override void Activate()
        {
            base.Activate();

            CommonActivate();
        }
        public override void ActivateRemote(float latency)
        {
            // Calling this always throws, so a remote activation ends in an exception.
            throw new InvalidOperationException("LaunchWObject Abilities are Not Meant For Online Play.");
        }
        private void CommonActivate()
        {
            Entity ally = ClientManager.EByID[OwnerUID];
            float offset = ally.BoundingSphere.Radius + Data.Scale + 0.1f;
            offset *= OffsetMultiplier;
            // Rotates ActivationDirection rather than the ship's current facing.
            Vector2 direction = MathUtil.RotateVector2(ActivationDirection,
                LaunchRotation);
            Vector2 initOffset = direction * offset;
            // The speed scales with the charge, and only the part of the ship's velocity along the
            // launch direction is inherited.
            Vector2 velocity = direction * SpeedCapOfProjectile * ChargeRatio;
            // For example, SpeedCapOfProjectile 10, ChargeRatio 0.5, direction (1, 0) and ship
            // velocity (3, 4) give (5, 0) plus the projection (3, 0), so (8, 0).
            velocity += MathUtil.ProjectV2(ally.Velocity2D, direction);
            ActivationPosition += initOffset;

            // Only the owner's client creates the object.
            if (ally.IsLocal == 1)
                ClientManager.CreateAndAddWObject(ActivationPosition, velocity,
                    Data);
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // Charging always starts; whether to fire is decided by ShouldActivateUniqueLogic.
            return 1.0f;
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ChargeRatio < AIChargeThreshold)
                return 0.0f;
            // Any charge at or above the threshold makes the score very large, so a fully charged
            // launch is always preferred.
            return 100000000.0f;
        }
        public override Ability Clone()
        {
            // Data is looked up again by name rather than passed on, so a DataName missing from
            // DataByName makes the lookup throw.
            return new LaunchWObject(Name, Type, Alignment, LifetimeOfProjectile,
                AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown,
                ID, WObjectData.DataByName[DataName], LaunchRotation);
        }
    }
}
