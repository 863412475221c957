/*
 * Implements a two-stage teleport in which UniqueCanActivate chooses the stage for the next
 * activation by setting Recall and the cost flags, and the other methods branch on that choice.
 * Locally, Activate writes the packet and then runs CommonActivate. Remote copies get Recall, and
 * for a recall the destination, from ReadActivationPacket before ActivateRemote runs the same
 * CommonActivate. PortalPlaced and PortalPosition persist between activations on one instance, so
 * UniqueCanActivate must run before each local Activate.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    /// <summary>
    /// Two-stage teleport: the first activation places a portal at the owner's position; the next
    /// one, while the owner is within PortalRange of it, teleports the owner back to the portal
    /// and consumes it.
    /// </summary>
    public class RecallBeacon : Ability
    {
        /// <summary>
        /// Compared in squared form against the owner's squared distance to the portal; a range of
        /// 10 accepts owners up to 10 units away.
        /// </summary>
        public float PortalRange;

        /// <summary>
        /// True from placement until a successful recall, and it decides which stage
        /// UniqueCanActivate prepares.
        /// </summary>
        private bool PortalPlaced;
        private Vector2 PortalPosition;
        /// <summary>
        /// Set by UniqueCanActivate locally or by ReadActivationPacket remotely, then read by
        /// CommonActivate and WriteUniqueActivationData.
        /// </summary>
        private bool Recall;

        public RecallBeacon(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float portalRange)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            PortalRange = portalRange;

            IsMovementAbility = true;
            IsTeleportAbility = true;
        }

        /// <summary>
        /// Used by Clone; the copy starts with no portal placed and Recall false.
        /// </summary>
        protected RecallBeacon(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id, float portalRange)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            PortalRange = portalRange;
        }

        /// <summary>
        /// Placing the portal pays the cost and starts the cooldown; the recall pays nothing and,
        /// like a second stage, is not held back by that cooldown.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            if (!PortalPlaced)
            {
                Recall = false;
                ForceCanActivate = false;
                DoActivationCostLogic = true;
                return base.UniqueCanActivate();
            }

            // Squared lengths avoid a square root: with a range of 10, an owner offset by (6, 8)
            // gives 36 + 64 = 100, which is accepted.
            if ((ClientManager.EByID[OwnerUID].Position2D - PortalPosition).LengthSquared() <= PortalRange * PortalRange)
            {
                Recall = true;
                ForceCanActivate = true;
                DoActivationCostLogic = false;
                return true;
            }

            // Out of range, activation fails and the portal stays placed; the error is shown only
            // when CanAddErrorMessage allows it.
            if (CanAddErrorMessage())
            {
                AddErrorMessage(ErrorMessage.AbilityTargetOutOfRange);
            }
            return false;
        }

        public override void Activate()
        {
            // Written before CommonActivate moves the owner, so the packet carries the departure
            // point and, for a recall, the portal it returns to.
            WriteActivationPacket();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            if (!Recall)
            {
                // The portal sits where the owner was at activation.
                PortalPosition = ActivationPosition;
                PortalPlaced = true;
                ParticleCreator.Burst(PortalPosition, Vector2.Zero, BurstDataManager.E_StealthFieldRing, owner.Faction.BrightTint, owner.BoundingSphere.Radius * 3.25f, 1.5f, 0, 0.5f, false);
                return;
            }

            AudioManager.PlaySound3D(SBType.Ability, "blinkDepart", ref ActivationPosition, 1.0f);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, Color.White, owner.BoundingSphere.Radius * 3.0f, 1.0f, 0, 0.5f, false);

            // Only X and Z are replaced, so the owner's world Y is left unchanged before
            // ResolveTeleport runs.
            owner.SimulationState.Position.X = PortalPosition.X;
            // The 2D Y component maps onto world Z.
            owner.SimulationState.Position.Z = PortalPosition.Y;
            owner.ResolveTeleport();
            // Cleared so the next UniqueCanActivate prepares a new placement.
            PortalPlaced = false;

            ParticleCreator.Burst(PortalPosition, Vector2.Zero, BurstDataManager.A_BlinkDestination, owner.Faction.BrightTint, owner.BoundingSphere.Radius, 1.0f, 0, 1.0f, false);
            AudioManager.PlaySound3D(SBType.Ability, "blinkArrive", ref owner.SimulationState.Position, 1.0f);
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            // The destination is sent only for a recall; a placement needs nothing beyond the
            // activation position already written.
            NetManager.Writer.Write(Recall);
            if (Recall)
            {
                NetManager.WriteAsHalfVector2(PortalPosition);
            }
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            Recall = NetManager.Reader.ReadBoolean();
            if (Recall)
            {
                // Remote copies teleport to the destination taken from the packet, which is read
                // at half precision, and not to a portal they stored themselves.
                PortalPosition = NetManager.ReadHalfVector2();
            }
        }

        public override Ability Clone()
        {
            return new RecallBeacon(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                PortalRange);
        }
    }
}
