using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Networking;

using Microsoft.Xna.Framework.Input;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    /// <summary>
    /// Represents the Grappling Hook buff which an owner can inflict on an effected
    /// </summary>
    public class SpringGrappleBuff : Buff
    {
        //Minimum Distance Differential Required to Sychronize Break
        private const float BreakDistanceSynchThreshold = 0.5f;

        #region Spring Definition

        /// <summary>
        /// Spring Constant
        /// </summary>
        public float SpringConstant;

        /// <summary>
        /// Distance at which the effected and owner are in a non-moving equilibrium
        /// </summary>
        public float SpringOffset;

        /// <summary>
        /// Allow effected to be pulled len(u) duration chances
        /// </summary>
        public byte Pulls;

        /// <summary>
        /// Allow effected to be pushed len(u) duration chances
        /// </summary>
        public byte Pushes;

        /// <summary>
        /// Allow effected to move while under the grapple hold. The direction is still controlled by the grapple
        /// </summary>
        public bool MakesEffectedAdrift;

        /// <summary>
        /// Disallow controlling direction
        /// </summary>
        public bool DisableEffected;

        /// <summary>
        /// Friction to applied on effected object while under attack. Value of one causes no effect... Value less than one begins to
        /// slow the speed of the object
        /// </summary>
        public float Friction;

        /// <summary>
        /// Distance from owner at which the grapple breaks. If zero, not is applied (Infinity)
        /// </summary>
        public float BreakDistance;

        /// <summary>
        /// Used in place Friction to signal that the friction should be caluclated at through a smart procedure
        /// </summary>
        public bool SmartFriction;
        #endregion

        public SpringGrappleBuff() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="emitter">If specified, particles are emitted from this emitter definition</param>
        /// <param name="tempEmitterData">If specified, an artifact temp emitter is created from this setup</param>
        /// <param name="lineData">If specified, lines are created from this setup</param>
        /// <param name="sprite">If specified, a sprite is created from this setup</param>
        /// <param name="tint">Tint color of the effect</param>
        /// <param name="soundCueName">Sound name that is played for this buff</param>
        /// <param name="springConstant">Spring constant</param>
        /// <param name="springOffset">Distance at which the effected and owner are in equilibrium</param>
        /// <param name="pulls">Pull chances</param>
        /// <param name="pushes">Push chances</param>
        /// <param name="makesEffectedAdrift">Allow effected to move while held</param>
        /// <param name="disableEffected">Disallow effected from controlling direction</param>
        /// <param name="friction">Friction applied on the effected. Negative values use smart friction</param>
        /// <param name="breakDistance">Distance at which the grapple breaks</param>
        public SpringGrappleBuff(
            Emitter emitter,
            TempEmitterData tempEmitterData,
            LineData[] lineData,
            AnimatedSprite sprite,
            Color tint,
            string soundCueName,
            float springConstant, float springOffset, byte pulls = 1, byte pushes = 1, bool makesEffectedAdrift = true, bool disableEffected = false, float friction = 1f, float breakDistance = 0f)
            : base(1, 0, 1, 1, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            // Grapple is the only buff type this buff reports.
            this.BuffTypes = new BuffType[] { BuffType.Grapple };
            this.SpringConstant = springConstant;
            this.SpringOffset = springOffset;
            this.Pulls = pulls;
            this.Pushes = pushes;
            this.MakesEffectedAdrift = makesEffectedAdrift;
            this.DisableEffected = disableEffected;
            this.Friction = friction;
            this.BreakDistance = breakDistance;
            // A negative friction turns on SmartFriction. The stored Friction value is then
            // replaced every update by the value FrictionSmart computes, and the spring offset
            // becomes the sum of the two bounding radii.
            if (friction < 0) { this.SmartFriction = true; }
        }
        #region Template
        /// <summary>
        /// Determines if this buff should be applied to the specified entity
        /// </summary>
        /// <param name="effected">Entity applying to</param>
        /// <returns>Should buff be applicalbe to specified entity</returns>
        protected override bool ShouldApply(Entity effected)
        {
            // Immovable entities never receive the grapple, so the spring code can assume the
            // effected can be moved.
            return !effected.IsImmovable;
        }
        /// <summary>
        /// Does special logic for applying, such as incrementing multiple waves if applicable
        /// </summary>
        /// <param name="effected">Entity applying to</param>
        protected override void DoSpecialApplyLogic(Entity effected)
        {
            // CanMove, CanUseShipAbility, CanStealth and CanRotate are counters rather than flags,
            // so several buffs can stack their locks. Each decrement here must be matched by the
            // increment in DoSpecialUnapplyLogic.
            if (MakesEffectedAdrift) { effected.CanMove--; }
            if (DisableEffected)
            {
                effected.CanMove--;
                effected.CanUseShipAbility--;
                effected.CanStealth--;
                effected.CanRotate--;
            }
        }
        /// <summary>
        /// Does special logic for unapplying, such as decrementing multiple waves if applicable
        /// </summary>
        /// <param name="effected">Entity unapplying from</param>
        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            // This mirrors DoSpecialApplyLogic exactly. If one flag changes between apply and
            // unapply, the counters are left unbalanced.
            if (MakesEffectedAdrift) { effected.CanMove++; }
            if (DisableEffected)
            {
                effected.CanMove++;
                effected.CanUseShipAbility++;
                effected.CanStealth++;
                effected.CanRotate++;
            }
        }
        #endregion

        #region Predictive Behavior

        /// <summary>
        /// Does the unique logic for preditcing that the applier has applied to the effected entity
        /// </summary>
        /// <param name="position">Position of effected when ability was activated</param>
        /// <param name="applierUID">UID of applier</param>
        /// <param name="latency">Amoount of seconds this buff will be into the past at start of algorithm</param>
        public override void OnApplyPrediction(Vector2 position, ushort applierUID, float latency)
        {
            #region Register
            Entity e = ClientManager.EByID[applierUID];
            Entity r = ClientManager.EByID[this.EffectedEntityUID];
            #endregion

            //If the effected is not local
            if (r.IsLocal != 1)
            {
                //If the applier is local, we claim a synchronize skip on the
                //remote effected entity and wait for its synchronize update.
                if (e.IsLocal == 1)
                {
                    // Our client drove this grapple on a remote ship. Its next synchronize update
                    // is skipped, so it does not snap the ship back before the owner's
                    // authoritative state arrives.
                    r.LocalEffectRemoteUpdateSkip();
                }
                else
                {
                    // Both sides are remote. The effected is re-simulated from the activation
                    // position across the latency.
                    r.Repredict(position, latency);
                }
            }
            else
            {
                //If the applier is local and the effected is local this is ok, because
                //the complete application has happened soley on our client/installation.
                //Otherwise the applier is remote, so the missed time is simulated
                //and added as a position correction.
                if (e.IsLocal != 1)
                {
                    Entity a = ClientManager.EByID[this.OwnerUID];
                    this.OState = r.SimulationState;
                    // Latency is in seconds and Duration is in 60 Hz ticks, so the value is scaled
                    // by 60 and capped at the duration. For example, 0.1 s of latency simulates 6
                    // ticks. OState is borrowed as scratch for the effected state here.
                    this.DoCommonUpdate(a, r, ref this.OState, ref a.SimulationState, (float)Math.Min(this.Duration, latency * 60));
                    // Only the velocity gained during the missed time is added to
                    // PositionCorrection, not a position. The state's Z axis maps to the
                    // correction's Y.
                    r.PositionCorrection.X += (this.OState.Velocity.X - r.SimulationState.Velocity.X);
                    r.PositionCorrection.Y += (this.OState.Velocity.Z - r.SimulationState.Velocity.Z);
                }
            }
            // The latency already elapsed on the sender is taken off the remaining duration, so
            // both machines end the grapple together.
            DurationLeft -= latency;
        }

        #endregion

        #region Update

        /// <summary>
        /// Performs the unique logic execution for this buff every update tick, over its entire lifetime
        /// </summary>
        /// <remarks>
        /// This method should operate under the assumption that this specfic buff is the ONLY BUFF OF IT'S KIND
        /// applied to the entity. The result of multiple instances of the same buff applied to the same entity will
        /// produce unknown and possibly undesirable behavior if the unique logic is not implemented to protect against
        /// it or to work around it. A good way to ensure singular behavior is to use the entity tags in your algorithm.
        /// </remarks>
        public override void UniqueUpdate()
        {

            Entity a = ClientManager.EByID[this.OwnerUID];
            Entity e = ClientManager.EByID[this.EffectedEntityUID];
            DoCommonUpdate(a, e, ref e.SimulationState, ref a.SimulationState, ClientManager.TimeSmoothMultiplier);
            if (e.IsLocal != 1)
            {
                // For remote effecteds, PreviousState gets the same spring force. Otherwise
                // interpolation between the previous and the simulated state would show a jump.
                DoCommonUpdate(a, e, ref e.PreviousState, ref a.SimulationState, ClientManager.TimeSmoothMultiplier);
            }
        }

        #region Prediction

        float PDurationLeft;
        EntityState OState; //Owner state
        public override void BeginPrediction()
        {
            // DurationLeft is in seconds and prediction steps in 60 Hz ticks. For example, 0.5 s
            // gives 30 ticks.
            PDurationLeft = DurationLeft * 60;
            OState = ClientManager.EByID[OwnerUID].SimulationState;
        }
        public override void PredictionUpdate(Entity entity, ref EntityState state, float timeSmooth)
        {
            PDurationLeft -= timeSmooth;
            if (PDurationLeft <= 0) return;
            Entity owner = ClientManager.EByID[this.OwnerUID];
            // The owner's state is advanced outside prediction mode, then the flag is restored to
            // true. This assumes PredictionUpdate only runs while IsPredictionUpdate is true.
            ClientManager.IsPredictionUpdate = false;
            owner.UpdateState(ref OState, timeSmooth, true, true);
            ClientManager.IsPredictionUpdate = true;
            DoCommonUpdate(owner, entity, ref state, ref OState, timeSmooth);
        }
        #endregion

        /// <summary>
        /// The effected's velocity is pulled by a spring toward the owner's position plus Direction
        /// rotated by the owner's rotation. Game X/Z map to the 2D X/Y.
        /// </summary>
        private void DoCommonUpdate(Entity owner, Entity effected, ref EntityState eState, ref EntityState oState, float timeSmooth)
        {
            float distance;
            float distanceDiff;
            Vector2 ownerPosition = new Vector2(oState.Position.X, oState.Position.Z);
            Vector2 destination = ownerPosition;
            Vector2 ownerOffset = MathUtil.RotateVector2(this.Direction, oState.Rotation);
            destination.X += ownerOffset.X;
            destination.Y += ownerOffset.Y;
            Vector2 position = new Vector2(eState.Position.X, eState.Position.Z);
            Vector2 velocity = new Vector2(eState.Velocity.X, eState.Velocity.Z);
            float sOffset = this.SpringOffset;
            float friction = Friction;
            if (SmartFriction)
            {
                sOffset = owner.BoundingSphere.Radius + effected.BoundingSphere.Radius;
                MathUtil.FrictionSmart(ownerPosition, new Vector2(oState.Velocity.X, oState.Velocity.Z), owner.BoundingSphere.Radius, position, velocity, effected.BoundingSphere.Radius, out friction);
            }
            Vector2 deltaVelocity = MathUtil.GetSpringVelocityDelta(position, velocity, destination, sOffset, this.SpringConstant, effected.Statistics.Mass.MaxReciprocal, timeSmooth, out distance, out distanceDiff);
            // If pulls exceed pushes by exactly one, the force is dropped when distance is
            // negative. If pushes exceed pulls by one, it is dropped when distance is positive.
            // Any other difference, including equal counts, keeps the force both ways.
            if (Pulls - Pushes == 1)
            {
                if (distance < 0)
                {
                    deltaVelocity = Vector2.Zero;
                }
            }
            else if (Pushes - Pulls == 1)
            {
                if (distance > 0)
                {
                    deltaVelocity = Vector2.Zero;
                }
            }
            eState.Velocity.X += deltaVelocity.X;
            eState.Velocity.Z += deltaVelocity.Y;
            // Friction is scaled by mass and then by timeSmooth, so the damping per second stays
            // the same at any frame rate.
            friction = MathUtil.FrictionSubjectToTimeSmooth(MathUtil.FrictionBasedOnMass(friction, effected.Statistics.Mass.MaxReciprocal), timeSmooth);
            eState.Velocity.X *= friction;
            eState.Velocity.Z *= friction;
            // A BreakDistance of zero means the grapple never breaks.
            if (BreakDistance != 0 && distanceDiff >= BreakDistance)
            {
                // If little duration is left, each machine unapplies on its own without a network
                // message. Otherwise only the machine that owns the effected sends the
                // synchronized unapply, so the break is announced once.
                if (this.DurationLeft < NetManager.DurationThreshold)
                {
                    this.Unapply();
                }
                else if (effected.IsLocal == 1)
                {
                    BuffManager.BeginSynchedUnapply();
                    Unapply();
                    BuffManager.EndSynchedUnapply();
                }
                return;
            }
        }
        #endregion
        #region Clone
        /// <summary>
        /// Deep copy this class onto supplied
        /// </summary>
        /// <param name="copyTo">The object to copy the data of this instance into</param>
        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);

            // copyTo must be a SpringGrappleBuff. Any other type makes sg null and the assignments
            // below throw.
            SpringGrappleBuff sg = copyTo as SpringGrappleBuff;

            sg.SpringConstant = this.SpringConstant;
            sg.SpringOffset = this.SpringOffset;
            sg.Pulls = this.Pulls;
            sg.Pushes = this.Pushes;
            sg.MakesEffectedAdrift = this.MakesEffectedAdrift;
            sg.DisableEffected = this.DisableEffected;
            sg.Friction = this.Friction;
            sg.BreakDistance = this.BreakDistance;
            sg.SmartFriction = this.SmartFriction;
        }
        #endregion

        #region Public Interface

        /// <summary>
        /// Gets the maxmimum distance from source that this buff can reach
        /// </summary>
        /// <returns>Break distance</returns>
        public override float GetBreakLength()
        {
            return this.BreakDistance;
        }

        #endregion
    }
}
