/*
 * A hologram dash with two outcomes, chosen by where the player aims compared with where the ship
 * faces. Aiming ahead or to the side pushes the owner forward and leaves a still afterimage behind
 * as an AI decoy. Aiming behind sends a moving afterimage forward as the decoy while the owner is
 * pinned in place. Activate picks the branch, then resets ActivationDirection to the facing before
 * CommonActivate runs. Remote clients get both values from the activation packet and run the same
 * CommonActivate. Only the backward branch stores its afterimage in Decoy, which blocks recasting
 * and has its speed eased each update until it stops being live.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class DecoyFeint : Ability
    {
        /// <summary>
        /// Passed as the last argument of ClientManager.AddAIDecoy in both branches.
        /// </summary>
        private const float Potency = 0.6666f;

        /// <summary>
        /// Duration sets how long the owner's buffs last, and the afterimage lifetime is five times
        /// it. Thrust is multiplied by the owner's reciprocal max mass, which turns it into a
        /// velocity change.
        /// </summary>
        public float Duration, Thrust;

        /// <summary>
        /// True when the aim has a non-negative dot product with the facing. It is sent in the
        /// activation packet so that remote clients take the same branch.
        /// </summary>
        public bool ForwardActivation;

        /// <summary>
        /// Set only by the backward branch. While it is non-null UniqueCanActivate refuses to cast,
        /// and CommonUpdate clears it once the afterimage is no longer live.
        /// </summary>
        private GameModelAfterImage Decoy;

        public DecoyFeint(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration, float thrust)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            Thrust = thrust;

            IsMovementAbility = true;
            IsHologramAbility = true;
        }

        /// <summary>
        /// Used by Clone to carry the global cooldown and id over to the copy.
        /// </summary>
        protected DecoyFeint(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float duration, float thrust)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
            Thrust = thrust;
        }

        public override bool UniqueCanActivate()
        {
            if (Decoy != null)
            {
                if (CanAddErrorMessage())
                {
                    // The progress delegate returns the elapsed fraction of the decoy's lifetime:
                    // a lifetime of 10 with 4 remaining gives 0.6. It returns 1 once Decoy has
                    // been cleared.
                    AddErrorMessage(ErrorMessage.AbilityAlreadyActive, delegate { return Decoy != null? (Decoy.Lifetime - (Decoy.LifetimeRemaining))/ Decoy.Lifetime : 1; }, 0);
                }

                return false;
            }

            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            if (Button != null)
            {
                ActivationDirection = Button.Direction; //just flip the y
                ActivationDirection.Y *= -1.0f;
            }

            Entity user = ClientManager.EByID[OwnerUID];

            // This is the 2D dot product of aim and facing. With facing (1,0) and aim (-0.5,0.8)
            // it is -0.5, so the backward branch is chosen. A perpendicular aim gives 0 and counts
            // as forward.
            float dot = ActivationDirection.X * user.SimulationState.FaceDirection.X + ActivationDirection.Y * user.SimulationState.FaceDirection.Y;

            ForwardActivation = dot >= 0;

            // The aim only chooses the branch. Both the dash and the moving decoy always travel
            // along the current facing.
            ActivationDirection = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection;

            // ForwardActivation and ActivationDirection are final before base.Activate runs.
            base.Activate();

            CommonActivate();
        }

        /// <summary>
        /// The branch is not chosen again here. ForwardActivation and ActivationDirection come from
        /// ReadActivationPacket, and latency is not used.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity user = ClientManager.EByID[OwnerUID];

            //force this otherwise simulation will smoothly orient over time, hologram dashes shouldn't do that
            const float angularVelocityRatio = 0;
            user.SimulationState.AngularVelocityRatio = angularVelocityRatio;

            user.SimulationState.FaceDirection = ActivationDirection;
            user.SimulationState.SetRotationToFaceDir();

            // Copying the new facing and rotation into the previous and display states keeps
            // interpolation from showing the ship turning from its old heading.
            user.PreviousState.FaceDirection = user.SimulationState.FaceDirection;
            user.PreviousState.Rotation = user.SimulationState.Rotation;

            user.DisplayState.FaceDirection = user.SimulationState.FaceDirection;
            user.DisplayState.Rotation = user.SimulationState.Rotation;

            float durationLeft;

            if (ForwardActivation)
            {
                 // Forward branch: the owner gets the impulse, and the afterimage stays at
                 // ActivationPosition with zero velocity. It is not kept in Decoy, so it does not
                 // block a recast.
                 user.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, ActivationDirection * Thrust * user.Statistics.Mass.MaxReciprocal, position: ActivationPosition);
                float potencyCopy = Potency;
                ClientManager.AddAIDecoy(OwnerUID, TransperencyAndDistortionManager.Instance.AddAfterImage(user.GetGameModel(), MathUtil.ToV3(ActivationPosition), new Vector3(0, user.SimulationState.Rotation, 0), Vector3.Zero, Duration * 5, 0.5f, true, 1), .8f, 0.5f, potencyCopy);
                AudioManager.PlaySmartSound3D(SBType.Ability, "haunt", user, distanceMultiplier: 1);
            }
            else
            {
                 // Backward branch: the afterimage starts with the owner's current velocity plus
                 // the thrust velocity, so the decoy carries the dash while the owner stays where
                 // it was.
                 Decoy = TransperencyAndDistortionManager.Instance.AddAfterImage(user.GetGameModel(), MathUtil.ToV3(ActivationPosition), new Vector3(0, user.SimulationState.Rotation, 0), new Vector3(user.Velocity2D.X + ActivationDirection.X * Thrust * user.Statistics.Mass.MaxReciprocal, 0, user.Velocity2D.Y + ActivationDirection.Y * Thrust * user.Statistics.Mass.MaxReciprocal), Duration * 5, 0.5f, true, 1);

                float potencyCopy = Potency;
                ClientManager.AddAIDecoy(OwnerUID, Decoy, .8f, 0.5f, potencyCopy);
                user.StopAllEntityStatesIncludingRotation(); //otherwise when it ends, simulation will interpolate to all those states
                // The owner is snapped back to the activation point after its states are stopped.
                user.SimulationState.Position = MathUtil.ToV3(ActivationPosition);
                user.ShouldSkipReadingNextUpdatePacket++; //no need to increment it more than once since readings are sequential

                AudioManager.PlaySmartSound3D(SBType.Ability, "haunt", Decoy, distanceMultiplier: 1);
            }

            // Time already lost to latency since NetworkActivationTime is taken off, so the buffs
            // end at about the same moment on every client. For example, a Duration of 3 with 0.2
            // latency gives 2.8.
            durationLeft = Duration - NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_DistortSphere, Color.White, user.BoundingSphere.Radius, 1);

            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, durationLeft, 0, 0);
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, durationLeft, 0, 0);

            // Stealth drops to zero, and its regeneration stays disabled for the same remaining
            // duration.
            user.SetStealthAmounts(0);
            BuffManager.S_StealthRegenDisable.Apply(OwnerUID, OwnerUID, durationLeft, 0, 0);

            user.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();

            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();

            base.UpdateRemoteAbilityLogic();
        }

        /// <summary>
        /// Runs on both local and remote copies, so every client eases the decoy in the same way.
        /// </summary>
        private void CommonUpdate()
        {
            if (Decoy != null)
            {
                if (Decoy.Live == 1)
                {
                    Entity aowner = ClientManager.EByID[OwnerUID];

                    // Speed is measured in the horizontal X/Z plane only.
                    float strength = (float)Math.Sqrt(Decoy.Velocity.X * Decoy.Velocity.X + Decoy.Velocity.Z * Decoy.Velocity.Z);

                    // Above the owner's max speed, the velocity is normalised and its length is
                    // moved a VelocityEaseTS fraction toward the max. For example, a speed of 20
                    // with a max of 10 and an ease of 0.1 gives 19.
                    if (strength > aowner.Statistics.Speed.Max)
                    {
                        Decoy.Velocity.X /= strength;
                        Decoy.Velocity.Z /= strength;

                        strength += (aowner.Statistics.Speed.Max - strength) * ClientManager.VelocityEaseTS;

                        Decoy.Velocity.X *= strength;
                        Decoy.Velocity.Z *= strength;
                    }
                }
                else
                {
                    // Dropping the reference once the afterimage is no longer live is what allows
                    // the ability to be cast again.
                    Decoy = null;
                }
            }
        }
        #region Sending

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();

            // Written after position, direction and time, which is the same order
            // ReadActivationPacket reads them in.
            NetManager.Writer.Write(ForwardActivation);
        }

        #endregion Sending

        #region Reading

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();

            ForwardActivation = NetManager.Reader.ReadBoolean();
        }

        #endregion Reading

        #region AI

        /// <summary>
        /// A uniformly random aim makes Activate's dot test pick forward or backward about half the
        /// time when no button supplies a direction. The weight itself comes from the generic
        /// avoidance logic within 300.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            //literally can't see into the future if the first shot isn't a decoy
            double angle = 2.0 * MathHelper.Pi * ClientManager.Rand.NextDouble();
            ActivationDirection.X = (float)Math.Cos(angle);
            ActivationDirection.Y = (float)Math.Sin(angle);

            return AIShip.DoGenericAvoidanceLogic(this, ai, 300, false, false, false, 1);
        }

        #endregion AI

        public override Ability Clone()
        {
            return new DecoyFeint(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration, Thrust);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            DecoyFeint dash = originalAbility as DecoyFeint;
            // The reference is shared with the original, so the new owner still sees the active
            // decoy and stays blocked from recasting.
            Decoy = dash.Decoy; //transfer reference, but not ownership
        }
    }
}
