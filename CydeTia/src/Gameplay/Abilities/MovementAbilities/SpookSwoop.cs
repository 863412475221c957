/*
 * Targeted teleport that places the owner directly behind its target, facing the same way and
 * moving at the target's velocity. The owner must hold a beacon on its current target. Activate
 * computes the spot from the target's facing and both bounding radii, sets the owner's simulation
 * state and stores position and rotation for the packet. Remote copies read position, rotation and
 * velocity from the packet and apply them in ActivateRemote. CommonActivate then resolves the
 * teleport, grants a short damage boost and target jamming, consumes the beacon on the target and
 * plays the effects.
 */
#region Using Statements

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.GUI;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using System;

#endregion

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class SpookSwoop : TargettedAbility
    {
        /// <summary>
        /// Owner velocity read from the activation packet, applied to the X and Z axes.
        /// </summary>
        private Vector2 ActivationVelocity;
        /// <summary>
        /// Rotation taken at activation and sent in the packet.
        /// </summary>
        private float Rotation;


        public SpookSwoop(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            IsMovementAbility = true;
            IsTeleportAbility = true;
            IsGeminiConsumer = true;
        }
        protected SpookSwoop(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id, range)
        { }

        public override bool UniqueCanActivate()
        {
            if (base.UniqueCanActivate())
            {
                Entity target = ClientManager.EByID[OwnerUID];
                // Here target is the owner; its beacon list must contain its current target.
                if (target.BeaconTargetUIDS.Contains(target.TargetUID))
                    return true;

                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityInsufficientBeaconsOnTarget);
            }
            return false;
        }


        #region Activation logic
        public override void Activate()
        {
            Entity target = ClientManager.EByID[TargetUID];
            Entity local = ClientManager.EByID[OwnerUID];
            // Burst at the departure point, before the owner moves.
            ParticleCreator.Burst(ref local.Position2D, ref local.SimulationState.Velocity, BurstDataManager.E_DistortSphere, Color.White, local.BoundingSphere.Radius);

            // The owner and target radii are added so the two hulls just touch. With a target
            // radius of 30, an owner radius of 20 and the target facing +X, the spot is 50 units
            // behind it on -X.
            Vector2 swoopLoc = target.Position2D + (-target.DisplayState.FaceDirection) * (target.BoundingSphere.Radius + local.BoundingSphere.Radius);
            local.SimulationState.Position.X = swoopLoc.X;
            local.SimulationState.Position.Z = swoopLoc.Y;

            local.SimulationState.FaceDirection = target.DisplayState.FaceDirection;
            local.SimulationState.Rotation = target.DisplayState.Rotation;
            Rotation = local.SimulationState.Rotation;

            // Matching the target's velocity keeps the owner in place behind a moving target.
            local.SimulationState.Velocity = target.DisplayState.Velocity;

            // The simulation's Z axis holds the 2D Y coordinate.
            ActivationPosition.X = local.SimulationState.Position.X;
            ActivationPosition.Y = local.SimulationState.Position.Z;

            CommonActivate();

            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            Entity local = ClientManager.EByID[OwnerUID];
            ParticleCreator.Burst(ref local.Position2D, ref local.SimulationState.Velocity, BurstDataManager.E_DistortSphere, Color.White, local.BoundingSphere.Radius);

            local.SimulationState.Position.X = ActivationPosition.X;
            local.SimulationState.Position.Z = ActivationPosition.Y;

            local.SimulationState.Rotation = Rotation;
            local.SimulationState.Velocity.X = ActivationVelocity.X;
            local.SimulationState.Velocity.Z = ActivationVelocity.Y;
            CommonActivate();
        }


        private void CommonActivate()
        {
            Entity local = ClientManager.EByID[OwnerUID];
            local.ResolveTeleport();
            // The damage boost lasts one second minus the estimated latency.
            BuffManager.S_DamageDealtEnhance25.Apply(OwnerUID, OwnerUID, 1 - EstimatedLatency, 0, 0);
            // Jamming lasts a single frame at 30 frames per second.
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, 1.0f / 30, 0, 0);
            // Each swoop uses up the owner's beacon on its target.
            local.RemoveOwnedGeminiBeacon(TargetUID);

            ParticleCreator.Burst(ref ActivationPosition, ref local.SimulationState.Velocity, BurstDataManager.E_DistortSphere, Color.White, local.BoundingSphere.Radius);

            AudioManager.PlaySmartSound3D(SBType.Ability, "spookSwoop", local);
            // Records the teleport as the owner's latest manoeuvre.
            local.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }
        #endregion
        #region Network logic
        public override void WriteUniqueActivationData()
        {
            // Write order is position, rotation, velocity, target, and ReadActivationPacket reads
            // in the same order.
            WriteActivationPosition();
            NetManager.WriteAsHalfSingle(Rotation);
            WriteOwnerVelocity();
            WriteTarget();
            
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            Rotation = NetManager.ReadHalfSingle();
            ActivationVelocity = ReadOwnerVelocity();
            ReadTarget();
        }
        #endregion


        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores nothing without a target; otherwise it scores the distance fraction capped at
            // 1 plus the avoidance term, so 300 units at Range 600 gives 0.5 before avoidance.
            if (ai.TargetUID != 0)
                return Math.Min(ai.DistanceToTarget/Range,1) + AIShip.DoGenericAvoidanceLogic(this, ai, 200, false, false);
            else
                return 0;
        }


        public override Ability Clone()
        {
            return new SpookSwoop(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range);
        }
    }
}
