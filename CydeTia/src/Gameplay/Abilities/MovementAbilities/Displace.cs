/*
 * Defines a targeted teleport that exchanges the owner and its target: positions, planar
 * velocities and rotations are swapped. It may fire only on a movable target that carries the
 * owner's beacons, and its range grows with the number of beacons on that target. Activate
 * snapshots both entities into fields, puts the target on the enemy hit list and runs hit logic,
 * where OnEnemyHit performs the swap and strips the owner's beacons. The snapshots and the hit
 * packet are written to the activation packet and read back in the same order.
 */
namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    using System;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships;
    using CydeTia.Gameplay.Entities.Ships.AIShips;
    using CydeTia.Gameplay.Items.Stat;
    using CydeTia.GUI;
    using CydeTia.Util;

    using CydeTia.Graphics.ThreeDimensional.Models;
    using CydeTia.Graphics.ThreeDimensional.Sprite3D;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Graphics.ThreeDimensional.LineSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using CydeTia.Gameplay.Missions;
    using CydeTia.Gameplay.EventSystem;

    using Vector3 = Microsoft.Xna.Framework.Vector3;
    using Vector2 = Microsoft.Xna.Framework.Vector2;
    using CydeTia.Audio;


    public class Displace : TargettedAbility
    {
        /// <summary>
        /// Owner snapshot taken at activation. Each Y component holds the simulation Z value.
        /// </summary>
        private Vector2 OwnerPosition;
        private Vector2 OwnerVelocity;
        private float OwnerRotation;

        /// <summary>
        /// Target snapshot taken at activation, in the same layout as the owner fields.
        /// </summary>
        private Vector2 TargetPosition;
        private Vector2 TargetVelocity;
        private float TargetRotation;

        /// <summary>
        /// Range contributed by each beacon. UniqueCanActivate multiplies it by the beacon count.
        /// </summary>
        public float RangePerBeacon;

        public Displace(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            IsMovementAbility = true;
            IsTeleportAbility = true;
            IsGeminiConsumer = true;
            RangePerBeacon = range;
        }
        protected Displace(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id, range)
        {
            RangePerBeacon = range;
        }

        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The current target must be set and must appear in the owner's beacon target set.
            // Otherwise the insufficient-beacons error is shown.
            if (owner.TargetUID != 0 && owner.BeaconTargetUIDS.Contains(owner.TargetUID))
            {
                if (!ClientManager.EByID[owner.TargetUID].IsImmovable)
                {
                    // Range is recomputed before the base check is called, so it tracks the
                    // current beacon count. For example, 400 per beacon with 3 beacons gives 1200.
                    Range = RangePerBeacon * owner.GetNumberOfBeaconsOnTarget(owner.TargetUID);
                    return base.UniqueCanActivate();
                }
                // Reached only for an immovable target. It reports that attached entities cannot
                // be targeted.
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityCannotTargetAttachedEntity, null, 0f);
                }
            }
            else
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityInsufficientBeaconsOnTarget, null, 0f);
                }
            }
            return false;
        }

        public override void Activate()
        {
            // The target is added to the enemy hit list before DoLocalHitLogic runs. The swap
            // itself lives in OnEnemyHit.
            HitEnemyEntityUIDs.Add(TargetUID);
            // The owner's position comes from ActivationPosition rather than the entity's live
            // position.
            OwnerPosition = ActivationPosition;
            Entity owner = ClientManager.EByID[OwnerUID];
            OwnerVelocity.X = owner.SimulationState.Velocity.X;
            OwnerVelocity.Y = owner.SimulationState.Velocity.Z;
            OwnerRotation = owner.SimulationState.Rotation;
            Entity target = ClientManager.EByID[TargetUID];
            TargetPosition = target.Position2D;
            TargetVelocity.X = target.SimulationState.Velocity.X;
            TargetVelocity.Y = target.SimulationState.Velocity.Z;
            TargetRotation = target.SimulationState.Rotation;

            // All six snapshot fields are filled above before this call, because OnEnemyHit reads
            // them. The hit lists are cleared only after base.Activate.
            DoLocalHitLogic();
            base.Activate();
            ClearHitLists();
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void ActivateRemote(float latency)
        {
            // Remote activation only stamps the manoeuvre time. It does not move anything.
            ClientManager.EByID[OwnerUID].TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity target = ClientManager.EByID[entityUID];
            // The swap consumes the owner's beacons on that target.
            owner.RemoveOwnedGeminiBeacons(entityUID);
            LineBatch.AddAttachedLine(owner, target, 8f, 0.25f, owner.Faction.BrightTint, LineDataManager.Wave, 1f, 1f, 1f, true, 0f);

            // Swap positions
            owner.SimulationState.Position.X = TargetPosition.X;
            owner.SimulationState.Position.Z = TargetPosition.Y;
            // Velocity and rotation are exchanged along with position, so each entity carries on
            // with the other's motion.
            owner.SimulationState.Velocity.X = TargetVelocity.X;
            owner.SimulationState.Velocity.Z = TargetVelocity.Y;
            owner.SimulationState.Rotation = TargetRotation;

            // Both entities are set from the snapshots rather than live values, so writing the
            // owner first does not affect what the target receives.
            target.SimulationState.Position.X = OwnerPosition.X;
            target.SimulationState.Position.Z = OwnerPosition.Y;
            target.SimulationState.Velocity.X = OwnerVelocity.X;
            target.SimulationState.Velocity.Z = OwnerVelocity.Y;
            target.SimulationState.Rotation = OwnerRotation;

            // Teleport resolution runs only after both entities hold their new state. Only the
            // target gets the remote-update skip.
            owner.ResolveTeleport();
            target.ResolveTeleport();
            target.LocalEffectRemoteUpdateSkip();

            ParticleCreator.Burst(owner.SimulationState.Position, new Vector3(0f, 1650f, 0f), BurstDataManager.L_ShipSpawn, owner.Faction.Tint, owner.BoundingSphere.Radius, 1f, 0, 1f, false);
            ParticleCreator.Burst(target.SimulationState.Position, new Vector3(0f, 1650f, 0f), BurstDataManager.L_ShipSpawn, target.Faction.Tint, target.BoundingSphere.Radius, 1f, 0, 1f, false);

            AudioManager.PlaySound3D(SBType.Ability, "blinkArrive", ref owner.SimulationState.Position, 1f);
            AudioManager.PlaySound3D(SBType.Ability, "blinkArrive", ref target.SimulationState.Position, 1f);
        }

        public override void WriteUniqueActivationData()
        {
            // Half precision has 11 significant bits. For example, a coordinate near 5000 is
            // stored in steps of 4. The order here must match ReadActivationPacket exactly.
            NetManager.WriteAsHalfVector2(ref OwnerPosition);
            NetManager.WriteAsHalfVector2(ref OwnerVelocity);
            NetManager.WriteAsHalfSingle(OwnerRotation);
            NetManager.WriteAsHalfVector2(ref TargetPosition);
            NetManager.WriteAsHalfVector2(ref TargetVelocity);
            NetManager.WriteAsHalfSingle(TargetRotation);
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            OwnerPosition = NetManager.ReadHalfVector2();
            OwnerVelocity = NetManager.ReadHalfVector2();
            OwnerRotation = NetManager.ReadHalfSingle();
            TargetPosition = NetManager.ReadHalfVector2();
            TargetVelocity = NetManager.ReadHalfVector2();
            TargetRotation = NetManager.ReadHalfSingle();
            ReadHitPacket();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float avoidance = 0f;
            float damageRatio = 0f;
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];
                // The minimum range ratio is 1 here, where AllStop passes 0.
                damageRatio = AIShip.DoGenericAvoidanceLogic(this, ai, 300f, false, false, false, 1f);
                Vector2 vectorToTarget;
                vectorToTarget.X = ai.MoveTargetPosition.X - target.Position2D.X;
                vectorToTarget.Y = ai.MoveTargetPosition.Y - target.Position2D.Y;
                float magnitude = (float)System.Math.Sqrt(vectorToTarget.X * vectorToTarget.X + vectorToTarget.Y * vectorToTarget.Y) + MathUtil.Epsilon;
                // Compares how far the AI still must travel with how far its move target is from
                // the enemy, scaled by the target distance over Range and capped at 1. For
                // example, 600 / 200 × (500 / 1000) = 1.5, which is capped to 1.
                avoidance = System.Math.Min(ai.DistanceToMoveTarget / magnitude * (ai.DistanceToTarget / Range), 1f);
            }
            // The stronger of the two reasons sets the score. Without a target, both stay 0.
            return System.Math.Max(damageRatio, avoidance);
        }

        public override Ability Clone()
        {
            return new Displace(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range);
        }
    }
}
