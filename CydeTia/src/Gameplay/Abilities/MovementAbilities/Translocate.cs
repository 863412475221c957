/*
 * Teleports the owning entity along a direction by a distance blended from MinDistance to
 * MaxDistance by charge ratio, then cut short at the first Teleport obstruction found by the
 * line-of-sight check. While charging, a dashed line and a cross sprite are attached to an
 * indicator node, and UpdateChargeIndicator moves that node to the landing point on each call. The
 * local client writes its activation packet and then runs CommonActivate. Remote clients read
 * position, orientation and charge ratio and run the same shared path. That path applies the phase
 * buff, plays effects, moves and redirects the entity, and lets the local owner drop Grapple
 * effects.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.Cameras;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Util;
using CydeTia.Graphics.PostProcessing;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    //The unit performs an odd teleport maneuver, reappearing after spending some time in another dimension.
    public class Translocate : Ability
    {
        #region CONSTANTS
        #endregion CONSTANTS

        #region STATIC
        #endregion STATIC

        #region INSTANCE
        #region FIELDS
        /// <summary>
        /// Distance at charge ratio 0; MaxDistance is the distance at ratio 1, and the AI score
        /// also divides by it.
        /// </summary>
        public float MinDistance;
        public float MaxDistance;
        /// <summary>
        /// Length of the phase buff; EstimatedLatency is subtracted from it at activation.
        /// </summary>
        public float PhaseDuration = 0.333f;
        #endregion FIELDS

        #region RELATIONAL
        /// <summary>
        /// Marks the ability as a sage ability; Clone uses the private constructor instead.
        /// </summary>
        public Translocate(  string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                float minDistance, float maxDistance)                             
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            MinDistance = minDistance;
            MaxDistance = maxDistance;

            IsSageAbility = true;
        }

        /// <summary>
        /// Called only from Clone, so the copy keeps its global cooldown and ID.
        /// </summary>
        private Translocate(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id,
                                float minDistance, float maxDistance)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            MinDistance = minDistance;
            MaxDistance = maxDistance;
        }
        #endregion RELATIONAL

        #region RUNTIME
        public override void BeginChargeIndicator(IANode node)
        {
            base.BeginChargeIndicator(node);

            Entity sender = ClientManager.EByID[OwnerUID];

            // Dashed line in faction tint joining the charge node to the sender, so the aim is
            // visible while charging.
            LineBatch.AddAttachedLine(node, sender, 5.0f, float.MaxValue, sender.Faction.BrightTint, LineDataManager.Dash, 0.0f, 1.0f, 1.0f, true, 0.0f);
            ClientManager.AddAnimatedSprite("crossStroke", AnimationType.Stop, BlendType.Alpha, sender.Faction.BrightTint, 0xff, ref TDManager.ScaleAlphaRotationZero, 0.1f, ref TDManager.ScaleAlphaRotationZero, 0.1f, float.MaxValue, 16.0f, 16.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.05f, node, 0);
        }

        public override void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            base.UpdateChargeIndicator(node, chargeRatio);

            Entity sender = ClientManager.EByID[OwnerUID];

            // Example: MinDistance 100, MaxDistance 300, chargeRatio 0.25 gives 150 before the
            // line-of-sight cut.
            float dist = MathHelper.Lerp(MinDistance, MaxDistance, chargeRatio);
            // Measured from the sender's current position and facing, not from ActivationPosition,
            // so the marker follows the ship while it charges.
            dist = ClientManager.CheckLineOfSightDistance(sender.Faction.Type, sender.Position2D, sender.BoundingSphere.Radius, sender.Position2D + sender.SimulationState.FaceDirection * dist, ObstructType.Teleport, sender.UID);
            node.SetPosition(sender.Position2D + sender.SimulationState.FaceDirection * dist);
        }

        public override void Activate()
        {
            WriteActivationPacket();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            // Steps the start point back along the direction by the full charged distance (200 for
            // 100..300 at ratio 0.5), before the shared path adds the obstruction-limited
            // distance.
            ActivationPosition -= ActivationDirection * MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio);
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity sender = ClientManager.EByID[OwnerUID];

            #region Sprite Model Particles Sounds
            // Phase buff on the owner, shortened by the estimated latency.
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, PhaseDuration - EstimatedLatency);

            ParticleCreator.Burst(ref ActivationPosition, ref sender.SimulationState.Velocity, BurstDataManager.A_BlinkSource, sender.Faction.BrightTint, sender.BoundingSphere.Radius, 1, 0, 1);

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, new Color(0xff, 0xff, 0xff, 0xff), sender.BoundingSphere.Radius * 3.0f, 1.0f, 0, 0.5f);
            #endregion   

            #region Collision Lines
            // Same blend-and-clip as the charge indicator, but from the activation position and
            // direction; the result is the true jump length used for every later step.
            float distance = ClientManager.CheckLineOfSightDistance(sender.Faction.Type, ActivationPosition, sender.BoundingSphere.Radius, ActivationPosition + ActivationDirection * MathHelper.Lerp(MinDistance, MaxDistance, ChargeRatio), ObstructType.Teleport, OwnerUID);

            const float dashForwardSpeed = 4.0f;
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, distance,  10.0f, 0.0f, sender.Faction.BrightTint, LineDataManager.DashForward, 12.0f, dashForwardSpeed, 3.0f, true, 0.0f);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, distance,  10.0f, 0.0f, sender.Faction.BrightTint, LineDataManager.GradiantInverse, 12.0f, 1.0f, 3.0f, true, 0.0f);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, distance, 16.0f, 0.0f, new Color(255, 255, 255, 60), LineDataManager.SineWaveDistort, 3.0f, 1.0f, 3.0f, true, 0.0f);
            #endregion

            #region Physics Mechanics
            // Sound plays at the midpoint of the jump path.
            AudioManager.PlaySound3D(SBType.Ability, "anchorDrive", ActivationPosition + ActivationDirection * distance * 0.5f);

            // Streak along the whole path; the last argument grows with length, e.g. 0.1 for a
            // 200-unit jump.
            ParticleCreator.Burst(ActivationPosition, ActivationDirection * distance, BurstDataManager.L_RostrumRectCollision, sender.Faction.BrightTint, sender.BoundingSphere.Radius * 0.4f, 2.0f, 1, distance * 0.0005f);

            // ActivationPosition becomes the landing point here, so the destination effects, the
            // new position and any later use of it refer to the arrival spot.
            ActivationPosition.X += ActivationDirection.X * distance;
            ActivationPosition.Y += ActivationDirection.Y * distance;

            ParticleCreator.Burst(ref ActivationPosition, ref sender.SimulationState.Velocity, BurstDataManager.A_BlinkDestination, sender.Faction.BrightTint, sender.BoundingSphere.Radius, 1, 0, 1);

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_StealthFieldRing, new Color(0xff, 0xff, 0xff, 0xff), sender.BoundingSphere.Radius * 3.25f, 1.5f, 0, 0.5f);

            // The 2D direction's Y maps onto the 3D Z axis; the vertical velocity component is
            // left as it was.
            sender.SimulationState.Velocity.X = ActivationDirection.X * sender.VelocityMagnitude;
            sender.SimulationState.Velocity.Z = ActivationDirection.Y * sender.VelocityMagnitude;

            // Screen flash only when the active camera is following this entity.
            if (CameraManager.ActiveCamera.Target == sender)
            {
                PostProcessManager.PlayTeleportFlash(1.0f);
            }

            // Position is written after the velocity and effects, again mapping 2D Y to 3D Z.
            sender.SimulationState.Position.X = ActivationPosition.X;
            sender.SimulationState.Position.Z = ActivationPosition.Y;

            sender.SimulationState.FaceDirection = ActivationDirection;
            // Records when this entity last made a maneuver, using total elapsed game time.
            sender.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
            #endregion

            // Runs after position and facing are final, so it sees the landing state.
            sender.ResolveTeleport();

            #region Buff Removal
            
            // Only the locally controlled entity removes Grapple effects; the begin/end pair
            // groups both removals into one synched unapply.
            if (sender.IsLocal == 1)
            {
                BuffManager.BeginSynchedUnapply();

                sender.RemoveDebuffsByType(BuffType.Grapple, 99999);
                sender.RemoveBuffsByType(BuffType.Grapple, 99999);

                BuffManager.EndSynchedUnapply();
            }

            #endregion  
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // AI ships whose UIDofOwner is nonzero never start charging this ability.
            if (ai.UIDofOwner != 0) return 0.0f;

            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float translocationScore = 0.0f;

            if (ai.HasTeleportLOS)
            {
                // Example: facing dot 0.8, target 150 away, MaxDistance 300 gives 0.8 × 0.5 = 0.4;
                // targets farther than MaxDistance cap the factor at 1.
                translocationScore = ai.FaceDirectionDotToMoveTarget * Math.Min(ai.DistanceToMoveTarget / MaxDistance, 1.0f);
            }

            float avoidScore = AIShip.DoGenericAvoidanceLogic(this, ai, 300.0f, false, false, false);

            // Picks whichever reason scores higher: closing distance to the move target or generic
            // avoidance.
            return Math.Max(translocationScore, avoidScore);
        }

        public override void WriteUniqueActivationData()
        {
            // Write order must match the read order in ReadActivationPacket: position,
            // orientation, charge ratio.
            WriteActivationPosition();
            WriteOwnerOrientation();
            WriteChargeRatio();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadOwnerOrientation();
            ReadChargeRatio();
        }

        public override Ability Clone()
        {
            return new Translocate(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MinDistance, MaxDistance);
        }
        #endregion RUNTIME
        #endregion INSTANCE
    }
}
