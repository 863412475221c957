/*
 * Executes a quick evasive move for a ship: one of a forward dash, a sideways barrel roll to
 * either side, or a reversing immelman turn, picked from the flick direction relative to the
 * ship's facing. The local Activate picks the move, stores it in ManueverType, sends it in the
 * activation packet, and then runs the shared effects. A remote copy gets the type, position and
 * direction from ReadActivationPacket and then runs the same CommonActivate. AI ships steer the
 * choice by setting FlickDirection in ShouldActivateUniqueLogic before activation.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;
using CydeTia.Networking;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class Manuever : Ability
    {
        public const float EvasiveDuration = 0.75f;
        public const float PhaseDuration = 0.2f;

        public float DashForce;
        public float ImmelmanForce;
        public float BarrelRollForce;
        public Vector2 PerpendicularDirection;
        public Vector2 FlickDirection;

        /// <summary>
        /// Move picked by Activate or read from the packet: 0 dash, 1 and 3 barrel rolls to
        /// opposite sides, 2 immelman turn. It is a field, so CommonActivate sees the value set
        /// last.
        /// </summary>
        byte ManueverType;

        public Manuever(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
            float shieldCost, float hullCost, byte maxPayload, float dashForce, float immelmanForce, float barrelRollForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.IsMovementAbility = true;
            this.DashForce = dashForce;
            this.ImmelmanForce = immelmanForce;
            this.BarrelRollForce = barrelRollForce;
        }
        protected Manuever(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, 
            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float dashForce, float immelmanForce, float barrelRollForce)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            this.DashForce = dashForce;
            this.ImmelmanForce = immelmanForce;
            this.BarrelRollForce = barrelRollForce;
        }

        /// <summary>
        /// Uses the owner's current facing as ActivationDirection. FlickDirection is overwritten
        /// only when a Button is bound, so without one the value from an earlier activation or from
        /// the AI logic is used.
        /// </summary>
        public override void Activate()
        {
            Entity parent = ClientManager.EByID[OwnerUID];
            ActivationDirection = parent.SimulationState.FaceDirection;
            if(Button != null){
                FlickDirection = Button.Direction;
            }
            // Facing turned a quarter turn: for facing (1,0) this gives (0,1). Barrel rolls push
            // along this vector.
            PerpendicularDirection.X = -parent.SimulationState.FaceDirection.Y;
            PerpendicularDirection.Y = parent.SimulationState.FaceDirection.X;

            Vector2 transformedButtonDir = new Vector2();
            // Expresses the flick, with its Y negated, in the ship's own frame: X along the
            // facing, Y along PerpendicularDirection. Example: facing (1,0), flick (0,-1) gives
            // (0,1), an angle of π/2.
            transformedButtonDir.X = parent.SimulationState.FaceDirection.X * FlickDirection.X + parent.SimulationState.FaceDirection.Y * -FlickDirection.Y;
            transformedButtonDir.Y = PerpendicularDirection.X * FlickDirection.X + PerpendicularDirection.Y * -FlickDirection.Y;
            float angle = (float)Math.Atan2(transformedButtonDir.Y, transformedButtonDir.X);
            // Quadrants of 90° centred on the frame axes. π/2 falls in this first band (type 1),
            // and exactly ±π/4 also goes to a barrel roll because the bounds use >=. A zero flick
            // gives Atan2(0,0) = 0, which is a dash.
            if(angle >= MathHelper.PiOver4 && angle <= MathHelper.Pi - MathHelper.PiOver4){
                ManueverType = 1;
            }else if(angle >= -(MathHelper.Pi - MathHelper.PiOver4) && angle <= -MathHelper.PiOver4){
                ManueverType = 3;
            }else if(angle > -MathHelper.PiOver4 && angle < MathHelper.PiOver4){
                ManueverType = 0;
            }else{
                ManueverType = 2;
            }

            // The packet is written before CommonActivate runs, so it holds the type and direction
            // chosen here, not any state the move itself changes.
            WriteActivationPacket();

            CommonActivate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        /// <summary>
        /// Shared by the local and remote paths, so both sides apply the same buffs, after-image,
        /// sound and impulse. ActivationDirection and PerpendicularDirection must already be set,
        /// either by Activate or by ReadActivationPacket.
        /// </summary>
        private void CommonActivate()
        {
            Entity parent = ClientManager.EByID[OwnerUID];
            //Apply buffs
            BuffManager.S_Evasive.Apply(OwnerUID, OwnerUID, EvasiveDuration - EstimatedLatency, 0f, 0f);
            // Like the evasive buff above, the phase window is shortened by EstimatedLatency.
            // Example: 0.2 − 0.05 gives 0.15 s.
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, PhaseDuration - EstimatedLatency, 0f, 0f);

            //after image
            ClientManager.AddDistanceBasedAfterImageGenerator(parent, GlobalCooldownLong, 0.35f, 1f, parent.BoundingSphere.Radius * 0.75f);
            AudioManager.PlaySmartSound3D(SBType.Ability, "evasionDrive", parent);
            // Records when the move happened on the entity, for logic that reads
            // TimeOfLastManuever.
            parent.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;

            float forceMag;
            switch (ManueverType)
            {
                case 0: //dash
                    // The force is scaled by Mass.MaxReciprocal, so the same DashForce moves a
                    // ship with a larger mass less.
                    forceMag = DashForce * parent.Statistics.Mass.MaxReciprocal;
                    parent.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(ActivationDirection.X * forceMag, ActivationDirection.Y * forceMag), 
                        null, 1f, 0f, ActivationPosition);
                    // Adds two full turns about X as the visual spin for a dash.
                    parent.XRotation += MathHelper.TwoPi * 2;
                    break;
                case 1: //barrel roll
                    forceMag = BarrelRollForce * parent.Statistics.Mass.MaxReciprocal;
                    // The current planar velocity (X and Z of the 3D velocity) is subtracted from
                    // the sideways vector. If the impulse is added to velocity, the ship ends with
                    // a purely sideways velocity of forceMag.
                    parent.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, 
                        new Vector2(PerpendicularDirection.X * forceMag - parent.SimulationState.Velocity.X,
                            PerpendicularDirection.Y * forceMag - parent.SimulationState.Velocity.Z), null, 1f, 0f, ActivationPosition);
                    parent.XRotation -= MathHelper.TwoPi;
                    break;
                case 2: //immelman turn
                    // A negative magnitude pushes backward along ActivationDirection.
                    forceMag = -ImmelmanForce * parent.Statistics.Mass.MaxReciprocal;
                    parent.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(ActivationDirection.X * forceMag, ActivationDirection.Y * forceMag), 
                        null, 1f, 0f, ActivationPosition);
                    parent.XRotation += MathHelper.Pi;
                    parent.ZRotation += MathHelper.Pi;
                    // The facing is flipped outright. PreviousState gets the same rotation and
                    // facing, so the old and new states do not differ in direction.
                    parent.SimulationState.FaceDirection = -ActivationDirection;
                    parent.SimulationState.Rotation = (float)Math.Atan2(-parent.SimulationState.FaceDirection.Y, parent.SimulationState.FaceDirection.X);
                    parent.PreviousState.Rotation = parent.SimulationState.Rotation;
                    parent.PreviousState.FaceDirection = parent.SimulationState.FaceDirection;
                    // The parent must be a Ship here, or the cast throws. Doubling the stiffness
                    // makes the Z rotation settle faster after the flip.
                    parent.ZEaseSpeed = ((Ship)parent).Hull.RotationEaseStiffness * 2f;
                    break;
                case 3: //barrel roll
                    forceMag = -BarrelRollForce * parent.Statistics.Mass.MaxReciprocal;
                    parent.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID,
                        new Vector2(PerpendicularDirection.X * forceMag - parent.SimulationState.Velocity.X,
                            PerpendicularDirection.Y * forceMag - parent.SimulationState.Velocity.Z), null, 1f, 0f, ActivationPosition);
                    parent.XRotation += MathHelper.TwoPi;
                    break;
            }
        }

        public override void WriteUniqueActivationData()
        {
            // ReadActivationPacket reads these fields in the same order: type byte, position,
            // direction, time.
            NetManager.Writer.Write(ManueverType);
            this.WriteActivationPosition();
            this.WriteActivationDirection();
            this.WriteActivationTime();
        }

        public override void ReadActivationPacket()
        {
            ManueverType = NetManager.Reader.ReadByte();
            this.ReadActivationPosition();
            this.ReadActivationDirection();
            // Rebuilds the sideways vector from the received direction, because the remote side
            // has no local facing or flick of its own.
            PerpendicularDirection.X = -ActivationDirection.Y;
            PerpendicularDirection.Y = ActivationDirection.X;
            this.ReadActivationTime();
        }

        /// <summary>
        /// Scores whether an AI should maneuver now and sets FlickDirection for the move it would
        /// make. The return value is the larger of the chase desire and the avoidance pull.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float desireToManuever = 0f;
            float avoidanceInfluence = 0f;
            if (ai.HasMovementLOS)
            {
                FlickDirection = ai.NormalizedVectorToMoveTarget;
                // Cubic in distance: 500 gives 0.125, 1000 gives 1, 2000 gives 8. So only far
                // targets drive a chase dash.
                desireToManuever = (float)Math.Pow(ai.DistanceToTarget * 0.001d, 3d);
            }
            // With OneMinusPiloting 0 the random factor is always 1 (x⁰), so avoidance counts at
            // full weight. Larger values raise the exponent and shrink the random factor on
            // average. The avoidance range runs from 200 to 300 as piloting worsens.
            avoidanceInfluence = 2 * (float)Math.Pow(ClientManager.Rand.NextDouble(), ai.OneMinusPiloting * 3f) * AIShip.DoGenericAvoidanceLogic(this, ai, MathHelper.Lerp(200f, 300f, ai.OneMinusPiloting), false, false, false);
            if (avoidanceInfluence > desireToManuever)
            {
                // A perpendicular of random sign. After the two Y negations it lands on the
                // frame's side axis, so Activate picks barrel roll 1 or 3.
                FlickDirection = new Vector2(-ai.SimulationState.FaceDirection.Y, ai.SimulationState.FaceDirection.X) * Math.Sign(ClientManager.Rand.NextDouble() * 2d - 1d);
            }
            // Pre-negates Y, because Activate negates the flick's Y again. This makes a
            // world-space vector come out unchanged.
            FlickDirection.Y *= -1;
            return Math.Max(desireToManuever, avoidanceInfluence);
        }

        /// <summary>
        /// Uses the protected constructor so that GlobalCooldown and ID are carried over.
        /// </summary>
        public override Ability Clone()
        {
            return new Manuever(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost,
                this.MaxPayload, this.GlobalCooldown, this.ID, DashForce, ImmelmanForce, BarrelRollForce);
        }
    }
}
