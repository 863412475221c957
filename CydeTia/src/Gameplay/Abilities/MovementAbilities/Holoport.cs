/*
 * Teleports the owning ship onto one of its own decoys. UniqueCanActivate picks the nearest
 * qualifying decoy that is in range and in line of sight, and stores it in Decoy. Activate copies
 * that decoy's position, velocity and rotation into activation fields, and SwapStatesWithDecoy
 * then writes them onto the owner. The same fields are serialized by WriteUniqueActivationData and
 * restored by ReadActivationPacket, so ActivateRemote can repeat the move without knowing the
 * decoy. ShouldActivateUniqueLogic also reads Decoy, so it relies on an earlier successful
 * UniqueCanActivate.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.GUI;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class Holoport : Ability
    {
        /// <summary>
        /// Maximum distance to a decoy. UniqueCanActivate compares it squared, and the AI score
        /// uses it as a divisor.
        /// </summary>
        public float Range;

        /// <summary>
        /// Decoy chosen by the last UniqueCanActivate call, or null when none qualified.
        /// </summary>
        private AIDecoy Decoy;
        /// <summary>
        /// Decoy velocity in the ground plane: X comes from the 3D X and Y comes from the 3D Z.
        /// </summary>
        private Vector2 ActivationVelocity;
        private float ActivationRotation;


        public Holoport(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float range) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.Range = range;
            this.IsMovementAbility = true;
            this.IsTeleportAbility = true;
        }
        private Holoport(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float range) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            this.Range = range;
        }

        /// <summary>
        /// Checks every decoy in AIDecoysChecked but keeps only those owned by this ship whose
        /// Target reports UID 0. Among those, it keeps the closest one within Range that also
        /// passes the teleport line-of-sight check.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            this.TargetUID = 0;
            // Squared range, so distances are compared without square roots. With Range 500 the
            // limit starts at 250000.
            float range = this.Range * this.Range;
            float currentDistance;
            Vector2 diff = new Vector2();
            // Reset so that a failed check never leaves behind a decoy from an earlier call.
            Decoy = null;
            for (int i = 0; i < ClientManager.AIDecoysChecked.Count; i++)
            {
                var decoy = ClientManager.AIDecoysChecked[i];
                if (decoy.OwnerUID == this.OwnerUID && decoy.Target.GetUID() == 0)
                {
                    diff = entity.Position2D - decoy.Target.GetPosition2D();
                    currentDistance = (diff.X * diff.X) + (diff.Y * diff.Y);
                    if (currentDistance < range && 
                        ClientManager.CheckLineOfSight(entity.Faction.Type, entity.Position2D, entity.BoundingSphere.Radius, decoy.GetPosition2D(), ObstructType.Teleport, OwnerUID))
                    {
                        Decoy = decoy;
                        // Each accepted decoy lowers the limit to its own distance, so a later
                        // decoy must be nearer. A decoy at squared distance 40000 drops the limit
                        // from 250000 to 40000.
                        range = currentDistance;
                    }
                }
            }
            if (this.Decoy != null)
            {
                return true;
            }
            // On failure the no-hologram message is added only when CanAddErrorMessage allows it,
            // and activation is refused.
            if (this.CanAddErrorMessage())
            {
                this.AddErrorMessage(ErrorMessage.AbilityNoValidHologramFound);
            }
            return false;
        }
        /// <summary>
        /// Captures the decoy's state before the move, because SwapStatesWithDecoy and the
        /// activation packet read these fields, not the decoy.
        /// </summary>
        public override void Activate()
        {
            this.ActivationPosition = Decoy.Target.GetPosition2D();
            var vel = Decoy.Target.GetVelocity();
            this.ActivationVelocity = new Vector2(vel.X, vel.Z);
            this.ActivationRotation = Decoy.Target.GetRotation();
            SwapStatesWithDecoy();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            SwapStatesWithDecoy();
        }
        protected void SwapStatesWithDecoy()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            // Gives the owner target jamming for half a second, shortened by EstimatedLatency.
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, 0.5f - EstimatedLatency, 0, 0);
            // Ground X/Y maps onto simulation X/Z; the simulation Y component is left as it was.
            entity.SimulationState.Position.X = ActivationPosition.X;
            entity.SimulationState.Position.Z = ActivationPosition.Y;
            entity.SimulationState.Velocity.X = ActivationVelocity.X;
            entity.SimulationState.Velocity.Z = ActivationVelocity.Y;
            entity.SimulationState.Rotation = ActivationRotation;
            // Facing is rebuilt from the rotation with Y negated. Rotation 0 gives (1, 0) and
            // rotation π/2 gives (0, -1).
            entity.SimulationState.FaceDirection.X = (float)Math.Cos(ActivationRotation);
            entity.SimulationState.FaceDirection.Y = -(float)Math.Sin(ActivationRotation);
            // Called only after position, velocity, rotation and facing have all been written.
            entity.ResolveTeleport();
            entity.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        /// <summary>
        /// The order must match ReadActivationPacket: position, then half-precision velocity, then
        /// half-precision rotation.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            NetManager.WriteAsHalfVector2(this.ActivationVelocity);
            NetManager.WriteAsHalfSingle(this.ActivationRotation);
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ActivationVelocity = NetManager.ReadHalfVector2();
            ActivationRotation = NetManager.ReadHalfSingle();
        }

        /// <summary>
        /// AI score: the larger of the generic avoidance tendency and a seek term that is capped at
        /// 1.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float avoidanceTendency = AIShip.DoGenericAvoidanceLogic(this, ai, 250, false, false, false);

            float seekTendency;
            Vector2 dirToTargetFromGoal = new Vector2();
            

            Vector2 decoyPos = Decoy.Target.GetPosition2D();
            dirToTargetFromGoal.X = ai.MoveTargetPosition.X - decoyPos.X;
            dirToTargetFromGoal.Y = ai.MoveTargetPosition.Y - decoyPos.Y;
            // Distance from the decoy to the AI's move goal. Epsilon keeps it above zero when the
            // decoy sits exactly on the goal.
            float denom = (float)Math.Sqrt(dirToTargetFromGoal.X * dirToTargetFromGoal.X + dirToTargetFromGoal.Y * dirToTargetFromGoal.Y) + MathUtil.Epsilon;

            // Seek grows when the decoy is much nearer the goal than the ship is, and when the
            // target is far relative to Range. Example: DistanceToMoveTarget 800 with the decoy
            // 200 from the goal gives 4; DistanceToTarget 150 with Range 600 gives 0.25; the
            // product is 1.
            seekTendency = (float)Math.Min((ai.DistanceToMoveTarget / denom) * (ai.DistanceToTarget / Range), 1);
            return (float)Math.Max(avoidanceTendency, seekTendency);
        }


        public override Ability Clone()
        {
            // Uses the private constructor so that GlobalCooldown and ID carry over to the copy.
            return new Holoport(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range);
        }
    }
}
