/*
 * Projects a moving holographic copy of the owner's ship. Activation fixes a position and a
 * direction. CreateField then spawns an after-image of the owner's game model that travels along
 * that direction, plus a field with a gravity effect of strength Force and a kill effect, and
 * registers the after-image as an AI decoy. Local activation gives the decoy its full Duration,
 * while remote copies start it part-way through to make up for latency.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Interfaces;
using CydeTia.Util;
#endregion

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class ProjectDecoy : Ability{
     
        #region Fields

        /// <summary>
        /// Lifetime of the decoy. Remote activations divide latency by it to get the share of the
        /// lifetime already used up.
        /// </summary>
        public float Duration;
        public float Speed;
        public float Force;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs an ability.
        /// </summary>
        public ProjectDecoy(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float duration, float speed, float force)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload) {

            Duration = duration;
            Speed = speed;
            Force = force;
            IsHologramAbility = true;
        }
        /// <summary>
        /// Private constructor, given to Clone().
        /// </summary>
        protected ProjectDecoy(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float duration, float speed, float force)
            :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id) {

            Duration = duration;
            Speed = speed;
            Force = force;
        }

        #endregion

        #region Methods

        #region Activate / ActivateRemote

        /// <summary>
        /// Logic for locally friendly entities upon activation.
        /// Do not deplete resources here.
        /// </summary>
        public override void Activate() {
            if (Button != null) {
                // The button's Y is flipped before it is used as the travel direction. CreateField
                // maps that Y onto the world Z axis.
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }
            // A ratio of 1 means no time has elapsed, so the decoy gets the full Duration and
            // starts exactly at ActivationPosition.
            CreateField(null, ActivationPosition, 1, 1);
            base.Activate();
            ClientManager.EByID[OwnerUID].TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }
        /// <summary>
        /// Logic for remotely friendly entities upon activation.
        /// Entities remote from it (non friendly) will see its
        /// Graphics (yours and theirs) but will not be affected
        /// in any other way.
        /// </summary>
        public override void ActivateRemote(float latency) {
            // Elapsed latency is taken off the lifetime. For example, Duration 4 and latency 0.5
            // give a ratio of 0.875, so CreateField moves the decoy forward by Speed*60*0.5 and
            // lets it live 3.5, keeping it in step with the local copy.
            CreateField(null, ActivationPosition, 1 - ClientManager.EByID[OwnerUID].GetLatency(NetworkActivationTime, latency, 1) / Duration, 1);
            ClientManager.EByID[OwnerUID].TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        #endregion

        #region Packet Logic

        /// <summary>
        /// Position, time and direction are written in this order, and ReadActivationPacket must
        /// read them in the same order.
        /// </summary>
        public override void WriteUniqueActivationData() {
            WriteActivationPosition();
            WriteActivationTime();
            WriteActivationDirection();
        }
        public override void ReadActivationPacket() {
            ReadActivationPosition();
            ReadActivationTime();
            ReadActivationDirection();
        }

        #endregion
        #region Field Logic

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1) {
            float time = (1 - durationLeftRatio) * Duration;
            Entity owner = ClientManager.EByID[OwnerUID];            
            Vector3 p = new Vector3(position.X, 0, position.Y);
            // The 2D position becomes (X, 0, Y) and is pushed along the direction by the distance
            // already travelled, which is zero for a local activation.
            float distance = Speed * time * 60;
            p.X += ActivationDirection.X * distance;
            p.Z += ActivationDirection.Y * distance;

            // Graphics and FieldEffects
            GameModelAfterImage g = TransperencyAndDistortionManager.Instance.AddAfterImage(owner.GetGameModel(), p, new Vector3(0, -(float)Math.Atan2(ActivationDirection.Y, ActivationDirection.X), 0),
                new Vector3(ActivationDirection.X * Speed, 0, ActivationDirection.Y * Speed),
                Duration * durationLeftRatio, 0.35f, true);
            // The field's radius is 1.5 times the owner's bounding sphere, and it lasts as long as
            // the after-image.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null,
                false, false, OwnerUID, ID, Duration * durationLeftRatio,
                owner.BoundingSphere.Radius * 1.5f, 0, g,
                new Cone(GlobalCooldownMedium, ConeDataManager.AbsorbLight),
                null, null, Color.White, "", new GravityFieldEffect(Force, 0, 
                0, 1, 0, 0, 0),
                new KillFieldEffect(OwnerUID, 0, 0, 1, 
                0, 0)));

            // The after-image is registered as a decoy for AI ships, and the sound is attached to
            // it so it follows the decoy.
            ClientManager.AddAIDecoy(OwnerUID, g, 0.4f, 0.5f, 1f);
            AudioManager.PlaySmartSound3D(SBType.Ability, "haunt", g, 1.0f);
        }

        #endregion

        #region AI Logic

        public override float ShouldActivateUniqueLogic(AIShip ai) {
            // An evasive AI sends the decoy backwards and returns a random score in [0, 1).
            // Raising it to the power 0.75 pushes values upward, so 0.5 becomes about 0.59.
            if (ai.ActiveStrategy == AIStrategy.Evasive) {
                ActivationDirection = -ai.SimulationState.FaceDirection;
                return (float)Math.Pow(ClientManager.Rand.NextDouble(), 0.75);
            }
            if (ai.TargetUID != 0) {
                ActivationDirection = ai.NormalizedVectorToTarget;
                // With a target, the decoy is sent toward it, and Duration*Speed*60, the full
                // distance the decoy travels, is passed as the range.
                return AIShip.DoGenericAvoidanceLogic(this, ai, Duration * Speed * 60);
            }
            return 0;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Makes a deep copy of this ability.
        /// </summary>
        /// <returns>Clone</returns>
        public override Ability Clone() {
            return new ProjectDecoy(Name, Type, Alignment, Cooldown,
                EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Duration, Speed, Force);
        }

        #endregion

        #endregion

    }

}
