/*
 * Deploys two copies of the owner's ship, one each side, built from the owner, equipped with its
 * equipment and named after it. Activate spawns them through DeployAI, while ActivateRemote works
 * on the UIDs that ReadActivationPacket received. Both paths run DoCommonCloneLogic for the
 * copies' buffs, priority, name and particles, and both jam targeting on the owner. AI use is
 * scored from the shield ratio gap to the current target.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class ForkedPath : DeployAbility
    {
        /// <summary>
        /// Duration passed to the Doom buff on each copy, reduced by EstimatedLatency.
        /// </summary>
        public float DeployedLifetime;

        public ForkedPath(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, byte maxActive, float deployedLifetime) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1f, .5f)
        {
            // Copies spawn beside the owner, so the obstruction check is turned off.
            CheckForEntityCollision = false;
            DeployedLifetime = deployedLifetime;
        }

        private ForkedPath(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive, float deployedLifetime) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1f, .5f)
        {
            CheckForEntityCollision = false;
            DeployedLifetime = deployedLifetime;
            // With EffectiveRadius 0 the cutoff distance is 0, so the priority protection cutoff
            // is zero.
            EffectiveRadius = 0f;
        }

        public override void Activate()
        {
            Ship ownerShip = (ClientManager.EByID[OwnerUID] as Ship);

            // FaceDirection rotated 90 degrees. Example: facing (1,0) with bounding radius 10
            // gives perpendicular (0,1) and offsets (0,20) and (0,-20).
            Vector2 perpVector = new Vector2(-ownerShip.SimulationState.FaceDirection.Y, ownerShip.SimulationState.FaceDirection.X);

            SpawnOffset = perpVector * (ownerShip.BoundingSphere.Radius * 2f);
            // The ship is new, so cloneAI is false and no extra copy is made.
            DeployAI(new AIProceduralShip(ownerShip, 1), false);

            SpawnOffset = perpVector * (ownerShip.BoundingSphere.Radius * -2f);
            DeployAI(new AIProceduralShip(ownerShip, 1), false);

            // Jams targeting on the owner for 0.5 seconds.
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, .5f);

            DoCommonCloneLogic();

            base.Activate();

            AudioManager.PlaySound3D(SBType.Ability, "forkingPath", ref ActivationPosition);
        }

        public override void ActivateRemote(float latency)
        {
            // Uses EstimatedLatency to shorten the owner's jamming on this client.
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, .5f - EstimatedLatency);

            DoCommonCloneLogic();

            AudioManager.PlaySound3D(SBType.Ability, "forkingPath", ref ActivationPosition);
        }

        /// <summary>
        /// Acts on every UID in RecentlyDeployedUIDs, filled by DeployAI locally or by
        /// ReadActivationPacket remotely.
        /// </summary>
        void DoCommonCloneLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            for (int i = 0; i < RecentlyDeployedUIDs.Count; i++)
            {
                BuffManager.Doom.Apply(RecentlyDeployedUIDs[i], RecentlyDeployedUIDs[i], DeployedLifetime - EstimatedLatency).AddedThroughEvent = true;
                // float.MaxValue duration means these buffs never expire in practice; Doom bounds
                // the copy's life.
                BuffManager.S_DamageDealtWeaken50.Apply(RecentlyDeployedUIDs[i], RecentlyDeployedUIDs[i], float.MaxValue);
                BuffManager.S_DamageRecievedAmplify100.Apply(RecentlyDeployedUIDs[i], RecentlyDeployedUIDs[i], float.MaxValue);
                BuffManager.State_TargetJamming.Apply(RecentlyDeployedUIDs[i], RecentlyDeployedUIDs[i], .5f - EstimatedLatency);

                Entity entity = ClientManager.EByID[RecentlyDeployedUIDs[i]];

                entity.Priority = owner.Priority;
                entity.Name = owner.Name;

                //Particles!
                ParticleCreator.Burst(
                    entity.Position2D,
                    entity.Velocity2D,
                    BurstDataManager.E_DistortSphere,
                    Color.White,
                    entity.BoundingSphere.Radius, 1f);
            }
        }

        /// <summary>
        /// Only unowned AI with a target scores above zero. Example: target shield 0.8, own 0.2,
        /// OneMinusPiloting 0.25 gives 0.6^0.5 ≈ 0.77. If OneMinusPiloting is 0, Math.Pow returns 1
        /// even for a zero gap.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0 && ai.UIDofOwner == 0)
            {
                return (float)Math.Pow(Math.Max(0f, ClientManager.EByID[ai.TargetUID].Statistics.Shield.CurrentRatio - ai.Statistics.Shield.CurrentRatio), (float)Math.Sqrt(ai.OneMinusPiloting));
            }

            return 0f;
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            EquipWithOwnerEquipment(shipToEquip);
        }

        /// <summary>
        /// Uses the private constructor, so clones get EffectiveRadius 0.
        /// </summary>
        public override Ability Clone()
        {
            return new ForkedPath(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, MaxActive, DeployedLifetime);
        }

        protected override void SetHullName(Entity entity)
        {
            // Copies the owner's hull name onto the copy's hull and ignores SetsHullName.
            entity.GetHull().Name = ClientManager.EByID[OwnerUID].GetHull().Name;
        }
    }
}
