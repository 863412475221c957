/*
 * A teleport that swaps the owner with its nearest live deployed entity within Range.
 * UniqueCanActivate picks TargetUID, and Activate swaps the states before calling base.Activate.
 * The packet carries only the target, and remote clients swap when a target was sent. Both ships
 * get half a second of target jamming, and the local owner also sheds its grapple effects.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class SwapWithDeployed : Ability
    {
        public float Range;

        protected EntityState TempState;

        public SwapWithDeployed(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, 
            float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Range = range;

            IsMovementAbility = true;
            IsTeleportAbility = true;
        }
        private SwapWithDeployed(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id, float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Range = range;
        }

        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Resets the target so that one picked by an earlier call cannot carry over; 0 means
            // none.
            TargetUID = 0;

            // Starting from Range² admits only entities strictly inside Range, and each accepted
            // entity then lowers the bound. For example, with Range 300 the bound is 90000; an
            // entity at 200 gives 40000 and is taken, and a later one at 250 gives 62500 and is
            // skipped.
            float minDistSq = Range * Range;

            float distSq;
            Vector2 deltaPosition = new Vector2();

            for (int i = 0; i < owner.ActiveEntityUIDs.Count; i++)
            {
                Entity other = ClientManager.EByID[owner.ActiveEntityUIDs[i]];

                // Dead deployed entities are never candidates.
                if (other.Live != 0)
                {
                    deltaPosition = owner.Position2D - other.Position2D;
                    distSq = deltaPosition.X * deltaPosition.X + deltaPosition.Y * deltaPosition.Y;

                    if (distSq < minDistSq)
                    {
                        TargetUID = owner.ActiveEntityUIDs[i];
                        minDistSq = distSq;
                    }
                }
            }

            if (TargetUID != 0)
                return true;

            if (CanAddErrorMessage())
                AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);

            return false;
        }

        public override void Activate()
        {
            // The swap happens before base.Activate.
            SwapStatesWithTarget();

            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Skips the swap when the packet carried no target.
            if (TargetUID != 0)
                SwapStatesWithTarget();
        }

        protected void SwapStatesWithTarget()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity target = ClientManager.EByID[TargetUID];

            // Each ship jams itself for 0.5 s minus the estimated latency.
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, .5f - EstimatedLatency);
            BuffManager.State_TargetJamming.Apply(target.UID, target.UID, .5f - EstimatedLatency);

            // TempState keeps the owner's display state so that it can be handed to the target
            // after the owner's is replaced.
            TempState = owner.DisplayState;

            // Each entity takes the other's display state as its simulation state, then resolves
            // the teleport. This order is why the owner's state had to be stored first.
            owner.SimulationState = target.DisplayState;
            owner.ResolveTeleport();

            target.SimulationState = TempState;
            target.ResolveTeleport();

            // Spawn bursts at both new positions, sized to each entity's bounding sphere.
            ParticleCreator.Burst(owner.SimulationState.Position, new Vector3(0, 1650, 0), BurstDataManager.L_ShipSpawn, owner.Faction.Tint, owner.BoundingSphere.Radius);
            ParticleCreator.Burst(target.SimulationState.Position, new Vector3(0, 1650, 0), BurstDataManager.L_ShipSpawn, target.Faction.Tint, target.BoundingSphere.Radius);

            AudioManager.PlaySound3D(SBType.Ability, SoundCueNamesV2.blinkArrive, ref owner.SimulationState.Position);
            AudioManager.PlaySound3D(SBType.Ability, SoundCueNamesV2.blinkArrive, ref target.SimulationState.Position);

            // Records the swap as the owner's latest maneuver.
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;

            // Only the local owner clears its Grapple buffs and debuffs, and it does so inside a
            // synched unapply pair.
            if (owner.IsLocal == 1)
            {
                BuffManager.BeginSynchedUnapply();
                owner.RemoveDebuffsByType(BuffType.Grapple, 99999);
                owner.RemoveBuffsByType(BuffType.Grapple, 99999);
                BuffManager.EndSynchedUnapply();
            }
        }

        public override void WriteUniqueActivationData()
        {
            // Only the target UID is sent; positions are not transmitted.
            WriteTarget();
        }

        public override void ReadActivationPacket()
        {
            ReadTarget();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // An AI that has an owner, such as a deployed entity, never uses this ability.
            if (ai.UIDofOwner != 0)
                return 0;

            // The dodge score uses a fixed 250 radius.
            float dodgeTarget = AIShip.DoGenericAvoidanceLogic(this, ai, 250, false, false, false, 1f);

            float useTeleport;

            // Uses the TargetUID left by the last UniqueCanActivate call.
            Entity target = ClientManager.EByID[TargetUID];

            Vector2 vecToMoveTarget;
            vecToMoveTarget.X = ai.MoveTargetPosition.X - target.Position2D.X;
            vecToMoveTarget.Y = ai.MoveTargetPosition.Y - target.Position2D.Y;
            // Epsilon keeps the division below from dividing by zero when the target sits on the
            // move target.
            float distToMoveTarget = (float)Math.Sqrt(vecToMoveTarget.X * vecToMoveTarget.X + vecToMoveTarget.Y * vecToMoveTarget.Y) + MathUtil.Epsilon;

            // Score = min(1, (AI-to-move-target distance ÷ target-to-move-target distance) ×
            // (DistanceToTarget ÷ Range)). For example, 800 / 200 = 4, and 150 / 300 = 0.5, giving
            // 2, which is clamped to 1.
            useTeleport = Math.Min(ai.DistanceToMoveTarget / distToMoveTarget *
                ((float)ai.DistanceToTarget / (float)Range), 1f);

            // Whichever reason scores higher, dodging or closing distance, decides.
            return Math.Max(dodgeTarget, useTeleport);
        }

        public override Ability Clone()
        {
            return new SwapWithDeployed(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                Range);
        }
    }
}
