/*
 * Grants a temporary shield regeneration buff. Both local and remote activation play a green burst
 * and a sound at the owner, then apply S_ShieldRegenMultiplier_100 to the owner. The local copy
 * uses the full Duration, while the remote copy subtracts EstimatedLatency. AI ships score the
 * ability by how depleted their shield is.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class ShieldBoost : Ability
    {
        /// <summary>
        /// Seconds the regeneration buff lasts on the activating client.
        /// </summary>
        public float Duration;

        public ShieldBoost(string name,
                    AbilityType type,
                    AbilityAlignment alignment,
                    float cooldown,
                    float energyCost,
                    float heatCost,
                    float shieldCost,
                    float hullCost,
                    byte payload,
                    float duration)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload)
        {
            Duration = duration;
        }

        protected ShieldBoost(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float globalCooldown,
            float duration,
            ushort id)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                globalCooldown,
                id)
        {
            Duration = duration;
        }

        public override void Activate()
        {
            // The burst follows the owner's position and velocity and is sized to its bounding
            // sphere radius.
            ParticleCreator.Burst(
                ref ClientManager.EByID[OwnerUID].Position2D,
                ref ClientManager.EByID[OwnerUID].SimulationState.Velocity,
                BurstDataManager.A_ShieldBoost,
                new Color(100, 255, 100, 255),
                ClientManager.EByID[OwnerUID].BoundingSphere.Radius,
                1f,
                0,
                1f,
                false);

            AudioManager.PlaySound3D(SBType.Ability, "flashUp",
                ClientManager.EByID[OwnerUID].Position2D, 1f);
            // Applied for the full Duration here, with the owner as both source and target.
            Buffs.BuffManager.S_ShieldRegenMultiplier_100.Apply(OwnerUID, OwnerUID, Duration, 0f, 0f);
        }

        public override void ActivateRemote(float latency)
        {
            ParticleCreator.Burst(
                ref ClientManager.EByID[OwnerUID].Position2D,
                ref ClientManager.EByID[OwnerUID].SimulationState.Velocity,
                BurstDataManager.A_ShieldBoost,
                new Color(100, 255, 100, 255),
                ClientManager.EByID[OwnerUID].BoundingSphere.Radius,
                1f,
                0,
                1f,
                false);

            AudioManager.PlaySound3D(SBType.Ability, "flashUp",
                ClientManager.EByID[OwnerUID].Position2D, 1f);
            // The remote copy subtracts EstimatedLatency, e.g. 5 s with 0.2 s latency gives 4.8 s.
            Buffs.BuffManager.S_ShieldRegenMultiplier_100.Apply(OwnerUID, OwnerUID, Duration - EstimatedLatency, 0f, 0f);
        }
        
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Only ships with a CanShield of at least 1 consider the ability; all others score 0.
            if (ai.CanShield >= 1)
            {
                // Squaring the inverse ratio favours low shields sharply: an inverse ratio of 0.5
                // scores 0.25, 0.9 scores 0.81 and 1 scores 1.
                return ai.Statistics.Shield.InverseCurrentRatio * ai.Statistics.Shield.InverseCurrentRatio;
            }
            return 0f;
        }

        public override Ability Clone()
        {
            // The argument order matches the protected constructor, with Duration placed before
            // ID.
            return new ShieldBoost(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, Duration, ID);
        }
    }
}
