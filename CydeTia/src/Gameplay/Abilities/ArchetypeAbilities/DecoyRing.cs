/*
 * Builds a ring of slots around the owner, moves the owner into the first and puts a hologram
 * decoy in each of the others. Activate and ActivateRemote both end in CommonActivate, so the
 * local and remote sides build the same ring from ActivationPosition and ActivationDirection.
 * Those two values are what the packet carries, written and read position first. Every slot is
 * measured from that centre, and the owner's position changes only once all slots are known.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    /// <summary>
    /// Places NumImages evenly spaced slots on a ring of Radius around the owner, the first in the
    /// chosen direction. The owner teleports into that slot and a hologram decoy of the owner
    /// fills each other slot for Duration.
    /// </summary>
    public class DecoyRing : Ability
    {
        /// <summary>
        /// Passed unchanged as the last argument of every AddAIDecoy call this ability makes.
        /// </summary>
        private const float Potency = 0.6666f;

        /// <summary>
        /// Counts the owner's slot too, so N gives N - 1 decoys. With 4, step is 90° and the slots
        /// sit at the start angle, +90°, +180° and +270°, with the first taken by the owner. With 0
        /// the loop never runs and the owner teleports onto ActivationPosition itself.
        /// </summary>
        public byte NumImages;
        /// <summary>
        /// Upper bound on each slot's distance from the centre; also the distance handed to the AI
        /// avoidance scoring.
        /// </summary>
        public float Radius;
        /// <summary>
        /// Lifetime given to each decoy's afterimage.
        /// </summary>
        public float Duration;

        public DecoyRing(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            byte numImages, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            NumImages = numImages;
            Radius = radius;
            Duration = duration;

            IsMovementAbility = true;
            IsTeleportAbility = true;
            IsHologramAbility = true;
        }

        /// <summary>
        /// Used by Clone to carry GlobalCooldown and ID into the copy.
        /// </summary>
        protected DecoyRing(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id, byte numImages, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            NumImages = numImages;
            Radius = radius;
            Duration = duration;
        }

        public override void Activate()
        {
            // With no Button, ActivationDirection keeps whatever value it already holds.
            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                // Input Y points the other way from the world Z axis used for ActivationDirection.Y.
                ActivationDirection.Y *= -1.0f;
            }

            // Written before CommonActivate moves the owner, so the packet carries the ring's
            // centre.
            WriteActivationPacket();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity user = ClientManager.EByID[OwnerUID];
            // Atan2 of a zero direction is 0, so the first slot then lies along +X.
            float startAngle = (float)Math.Atan2(ActivationDirection.Y, ActivationDirection.X);
            // Max keeps the divisor at 1 or more when NumImages is 0.
            float step = MathHelper.TwoPi / Math.Max((int)NumImages, 1);
            // Every afterimage gets the owner's yaw and its 2D velocity lifted into the XZ plane.
            Vector3 orientation = new Vector3(0, user.SimulationState.Rotation, 0);
            Vector3 velocity = new Vector3(user.Velocity2D.X, 0, user.Velocity2D.Y);

            // Marks the departure point, before the owner moves.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortSphere, Color.White, user.BoundingSphere.Radius, 1);
            AudioManager.PlaySmartSound3D(SBType.Ability, "haunt", user, distanceMultiplier: 1);

            // Keeps the centre only when the loop does not run.
            Vector2 ownerSlot = ActivationPosition;
            for (int i = 0; i < NumImages; i++)
            {
                Vector2 direction = new Vector2((float)Math.Cos(startAngle + i * step), (float)Math.Sin(startAngle + i * step));
                // Each slot stops short at the first teleport obstruction, so none lands inside an
                // obstacle.
                float distance = ClientManager.CheckLineOfSightDistance(user.Faction.Type, ActivationPosition, user.BoundingSphere.Radius,
                    ActivationPosition + direction * Radius, ObstructType.Teleport, OwnerUID);
                Vector2 slot = ActivationPosition + direction * distance;

                // Slot 0 lies in the chosen direction and belongs to the owner, so no decoy is
                // made there.
                if (i == 0)
                {
                    ownerSlot = slot;
                    continue;
                }

                ClientManager.AddAIDecoy(OwnerUID, TransperencyAndDistortionManager.Instance.AddAfterImage(user.GetGameModel(), MathUtil.ToV3(slot), orientation, velocity, Duration, 0.5f, true, 1), .8f, 0.5f, Potency);
                ParticleCreator.Burst(slot, Vector2.Zero, BurstDataManager.E_StealthFieldRing, Color.White, user.BoundingSphere.Radius * 3.25f, 1.5f, 0, 0.5f, false);
            }

            // Every slot was measured from ActivationPosition, not from the owner, and the owner
            // moves only here, so no slot depends on another.
            user.SimulationState.Position.X = ownerSlot.X;
            // The 2D Y component maps onto world Z.
            user.SimulationState.Position.Z = ownerSlot.Y;
            user.ResolveTeleport();
            ParticleCreator.Burst(ownerSlot, Vector2.Zero, BurstDataManager.E_StealthFieldRing, Color.White, user.BoundingSphere.Radius * 3.25f, 1.5f, 0, 0.5f, false);

            user.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void WriteUniqueActivationData()
        {
            // Order must match ReadActivationPacket: position, then direction.
            WriteActivationPosition();
            WriteActivationDirection();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Hands the shared avoidance scoring Radius as the distance this ability covers.
            return AIShip.DoGenericAvoidanceLogic(this, ai, Radius, false, false, false, 1f);
        }

        public override Ability Clone()
        {
            return new DecoyRing(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                NumImages, Radius, Duration);
        }
    }
}
