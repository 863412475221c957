/*
 * Drives a ship entity through the Hull it owns. The Hull supplies the model, equip nodes,
 * emitters and attach nodes, and this class handles movement input, energy and heat costs, visual
 * and sound effects, equipment and network sync. Local ships run UpdateLocalMovement each frame:
 * input ratios are gated by installed parts and movement permissions, charged against energy and
 * heat, written as desired ratios onto SimulationState, stepped, and copied to DisplayState.
 * Remote ships run UpdateRemote instead, stepping SimulationState and PreviousState and blending
 * them with CurrentSmoothing, which ReadUpdatePacket resets on every packet. Both paths end in
 * UpdateMovementGraphicsAndSound, which refreshes bounds, eases tilt, rebuilds the world matrix
 * and feeds emitters only while the ship is near the camera view. The update and creation packet
 * writers and readers must keep their fields in identical order, and the static AutoEquip scratch
 * lists are shared by every ship.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics.PackedVector;

using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Items.Enums;
using CydeTia.Networking;
using CydeTia.Gameplay.Items.Equip.Specialized;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.Cameras;

#endregion

namespace CydeTia.Gameplay.Entities.Ships
{
    public abstract class Ship : Entity
    {
        /// <summary>
        /// Minimum seconds between starting new engine, space brake or afterburner cues. This stops
        /// an input hovering around the trigger threshold from launching a fresh cue every frame.
        /// UpdatePoolStateGraphics also reuses the value as the lower clamp of the heat smoke speed
        /// factor.
        /// </summary>
        public const float MinTimeBetweenNewMovementSound = 0.2f;
        /// <summary>
        /// The frame rate that per-frame speeds are tuned for.
        /// </summary>
        public const float IdealOperatingFramerate = 60f;
        /// <summary>
        /// Seconds after an afterburner failure during which UpdateLocalMovement forces
        /// IsAfterburning to 0, whatever the input asks for.
        /// </summary>
        protected const float AfterburnerShutdownTime = 2f;
        
        #region Public Members

        /// <summary>
        /// The ship's hull, read for the model, equip nodes, emitters, attach nodes and archetype
        /// throughout this class, so nearly every method expects it to be non-null.
        /// </summary>
        public Hull Hull;
        /// <summary>
        /// Engine, Afterburner and SpaceBrake are null when that part is not equipped. A null part
        /// forces its matching input ratio and desired ratio to zero in the movement code.
        /// </summary>
        public Engine Engine;
        public Afterburner Afterburner;
        public SpaceBrake SpaceBrake;

        /// <summary>
        /// Pitch target recomputed every frame as AngularVelocityRatio * Hull.MaxXRotation. For
        /// example, a ratio of 0.5 with a MaxXRotation of 0.4 gives a target of 0.2.
        /// </summary>
        private float TargetXRotation;

        public VertexPositionColor[] AimGuideVertices;

        /// <summary>
        /// Current command inputs after gating by parts, permissions and energy.
        /// AngularVelocityRatio is signed within [-1, 1], and IsAfterburning is an int flag holding
        /// 0 or 1. The update packet sends these values and ReadUpdatePacket overwrites them on
        /// remote copies.
        /// </summary>
        public float EngineAccelerationRatio;
        public float AngularVelocityRatio;
        public float SpaceBrakeRatio;
        public int IsAfterburning;
        /// <summary>
        /// Game time of the last frame on which energy could not cover the afterburner. It starts
        /// at 0 and is compared against AfterburnerShutdownTime.
        /// </summary>
        protected float TimeOfLastAfterburnerFailure = 0f;

        /// <summary>
        /// Forwards the incineration flag straight to the hull model, so the ship holds no state of
        /// its own for it.
        /// </summary>
        public override bool IsIncinerating
        {
            get
            {
                return Hull.Model.IsIncinerating;
            }
            set
            {
                Hull.Model.IsIncinerating = value;
            }
        }

        public override string Name
        {
            get
            {
                return Hull.Name;
            }
            set
            {
                // The handler fires before Hull.Name is stored, so while it runs the Name getter
                // still returns the old name. It fires only for entities already registered in
                // ClientManager.EByID.
                if (EventManager.OnNameChange != null && ClientManager.EByID.ContainsKey(this.UID))
                {
                    EventManager.OnNameChange(this.UID, value);
                }

                Hull.Name = value;
            }
        }

        #endregion

        #region Protected Members
                
        /// <summary>
        /// A null cue means nothing is playing. UpdateMovementGraphicsAndSound assigns each cue
        /// when it starts and nulls it when it stops, and the matching TimeOfLast field records the
        /// start time for the restart throttle.
        /// </summary>
        protected SmartCue3D EngineSound;
        protected string EngineSoundName;
        private float TimeOfLastEngineSound = 0f;

        protected SmartCue3D SpaceBrakeSound;
        protected string SpaceBrakeSoundName;
        private float TimeOfLastSpaceBrakeSound = 0f;

        protected SmartCue3D AfterburnerSound;
        protected string AfterburnerSoundName;
        private float TimeOfLastAfterburnerSound = 0f;
        
        /// <summary>
        /// Latch flag for DeactivateEmitters: 1 once the emitters were shut off while the ship is
        /// out of view. It is reset to 0 on the next frame the ship is back in range, so the
        /// shutdown runs once per out-of-view stretch.
        /// </summary>
        protected int EmittersDeactivated = 0;

        /// <summary>
        /// Smoke emitter used to show heat above Heat.Max. It is built in InitPoolEmitters, hooked
        /// to the hull's OriginEmitter by SetHull, and removed from the particle system in Dispose.
        /// </summary>
        protected Emitter HeatIndicatorEmitter;

        /// <summary>
        /// Looping overload sprite whose alpha tracks CurrentOverChargeRatio. Its alpha is 0, and
        /// so it is invisible, while energy is at or below Energy.Max.
        /// </summary>
        protected AnimatedSprite EnergyIndicatorSprite;

        /// <summary>
        /// Eased fraction of the overcharge band, that is, how far Energy.Current sits between
        /// Energy.Max and Energy.AbsoluteMax. UpdatePoolStateGraphics moves it 9.75% of the way
        /// toward its target on each call.
        /// </summary>
        protected float CurrentOverChargeRatio;
                
        #endregion
        
        /// <summary>
        /// Stores the given hull as is, without cloning it, and runs OneTimeInit. Unlike the
        /// protected constructor, it does not create Statistics or the pool emitters here.
        /// </summary>
        public Ship(Hull hull)
        {
            Hull = hull;
            
            OneTimeInit();
        }

        /// <summary>
        /// Step order matters here. Statistics must exist before SetHull adds the hull's integrity,
        /// mass and maneuverability to it. InitPoolEmitters must run before SetHull so the heat
        /// emitter is non-null when SetHull registers it. The ship receives hull.Clone() rather
        /// than the passed hull.
        /// </summary>
        protected Ship(Hull hull, int isLocal, ushort id)
        {
            IsLocal = isLocal;
            Statistics = new Statistics();

            InitPoolEmitters();
            SetHull(hull.Clone());            
                        
            Init();                        

            ID = id;
        }

        /// <summary>
        /// Clones the shared ship-break template so the overrides below apply only to this ship's
        /// copy. It turns the copy into a spherical, alpha-blended smoke emitter whose particles
        /// grow from about 0.5–0.95 to 6.75–8.35 scale and fade to zero alpha. Color, rate and
        /// scale multipliers are set per frame in UpdatePoolStateGraphics.
        /// </summary>
        protected virtual void InitPoolEmitters()
        {
            HeatIndicatorEmitter = EmitterManager.F_ShipBreaks_Generic.Clone();
            HeatIndicatorEmitter.Type = EmitterType.Sphere;
            HeatIndicatorEmitter.SizeMax = BoundingSphere.Radius;
            HeatIndicatorEmitter.SizeMin = 0f;
            HeatIndicatorEmitter.Animation = SpriteSheetManager.ParticleSheet.Animations["smoke"];
            HeatIndicatorEmitter.BlendType = BlendType.Alpha;
            HeatIndicatorEmitter.InitScaleMin = 0.495f;
            HeatIndicatorEmitter.InitScaleMax = 0.95f;
            HeatIndicatorEmitter.FinalScaleMin = 6.75f;
            HeatIndicatorEmitter.FinalScaleMax = 8.35f;
            HeatIndicatorEmitter.InitColorMin = new Color(200, 190, 180, 65);
            HeatIndicatorEmitter.InitColorMax = new Color(215, 210, 200, 82);
            HeatIndicatorEmitter.FinalColorMin = new Color(150, 140, 130, 0);
            HeatIndicatorEmitter.FinalColorMax = new Color(140, 130, 120, 0);
            HeatIndicatorEmitter.RotationVelocityMin = -3f;
            HeatIndicatorEmitter.RotationVelocityMax = 3f;
            HeatIndicatorEmitter.EndRotationVelocityRatio = 0f;
            HeatIndicatorEmitter.EndVelocityRatio = 0f;
            HeatIndicatorEmitter.FadeInPower = EngineRatioEaseSpeed;

            // Creates a looping, additive overload sprite that follows this ship as its IAnimated
            // target, with a random start frame from 0 to 254. DeactivateOnTargetDeath = 0 keeps
            // the sprite through deaths and respawns, and Dispose sets it back to 1. Alpha starts
            // at 0 so the sprite shows only once overcharge builds.
            EnergyIndicatorSprite = ClientManager.AddAnimatedSprite("overload", AnimationType.Loop, BlendType.Additive, new Color(235, 245, 255), 255, ref TDManager.ScaleAlphaRotationZero, 1.0f, ref TDManager.ScaleAlphaRotationZero, 1.0f, float.MaxValue, 0f, 0f, 0f, 0f, MathUtil.OneOverRootTwo, 0f, 0.0145f, this as IAnimated, (byte)ClientManager.Rand.Next(255));
            EnergyIndicatorSprite.DeactivateOnTargetDeath = 0;
            EnergyIndicatorSprite.Tint.A = 0;
        }

        /// <summary>
        /// Per-frame path for ships driven by network updates. Buffs and statistics update first,
        /// then the smoothing blend advances, then both states step, then effects and abilities
        /// run. Energy and heat costs and pool logic are not applied here, because remote overloads
        /// and overheats arrive through RemoteOverload and RemoteOverheat.
        /// </summary>
        public override void UpdateRemote()
        {
            UpdateBuffs();
                      
            Statistics.Update();

            // CurrentSmoothing climbs from 0, where ReadUpdatePacket resets it, up to a cap of 1.
            // For example, a step of 0.25 per frame at a time multiplier of 1 completes the blend
            // in four frames.
            CurrentSmoothing += NetManager.SmoothingStep * ClientManager.TimeSmoothMultiplier;
            if (CurrentSmoothing > 1f)
            {
                CurrentSmoothing = 1f;
            }

            #region State Updates

            // Both the target SimulationState and the PreviousState it blends from are stepped by
            // the same time, so the blend stays between two states that advance together.
            // ApplySmoothing then consumes CurrentSmoothing.
            UpdateState(ref SimulationState, ClientManager.TimeSmoothMultiplier);
            UpdateState(ref PreviousState, ClientManager.TimeSmoothMultiplier, true, false);
            ApplySmoothing();

            #endregion

            #region Graphics & Sounds

            UpdateMovementGraphicsAndSound();
            
            #endregion

            #region Abilities

            UpdateAbilityLogic();
            
            UpdateActiveProjectileLifetimes();

            #endregion
        }

        /// <summary>
        /// Per-frame movement for locally controlled ships, fed with raw input ratios. It also
        /// updates visuals, sound and pool logic, so it is the only local per-frame path shown for
        /// movement.
        /// </summary>
        protected virtual void UpdateLocalMovement(float engineAccelerationRatio, float angularVelocityRatio, float spaceBrakeRatio, int isAfterburning)
        {
            #region Command Input

            // Without an engine both thrust and turning are zeroed, so a ship cannot rotate
            // without an engine.
            if (Engine != null)
            {
                EngineAccelerationRatio = engineAccelerationRatio;
                AngularVelocityRatio = angularVelocityRatio;
            }
            else
            {
                EngineAccelerationRatio = 0f;
                AngularVelocityRatio = 0f;
            }

            if(SpaceBrake != null)
            {
                SpaceBrakeRatio = spaceBrakeRatio;
            }
            else
            {
                SpaceBrakeRatio = 0f;
            }

            if (Afterburner != null)
            {
                IsAfterburning = isAfterburning;
            }
            else
            {
                IsAfterburning = 0;
            }
                
            // Movement and rotation locks are applied after the part checks, so they override any
            // input.
            if (CanMove != 1)
            {
                EngineAccelerationRatio = 0f;
                IsAfterburning = 0;
                SpaceBrakeRatio = 0f;
            }
            if (CanRotate != 1)
            {
                AngularVelocityRatio = 0f;
            }

            #endregion

            #region Energy Handling

            // Keeps the afterburner off for AfterburnerShutdownTime seconds after a failure. For
            // example, a failure at t=10 keeps it off until t=12, even while energy recovers.
            if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastAfterburnerFailure < AfterburnerShutdownTime)
            {
                IsAfterburning = 0;
            }

            // All costs are scaled by TimeSmoothMultiplier so the drain per second does not depend
            // on frame length. Brake heat also scales with speed divided by 6: at speed 6, a full
            // brake adds SpaceBrakeHeat.Max per time unit, and at speed 3 it adds half that.
            float totalEnergyCost = Statistics.EngineEnergy.Max * EngineAccelerationRatio * ClientManager.TimeSmoothMultiplier;
            float engineHeat = Statistics.EngineHeat.Max * EngineAccelerationRatio * ClientManager.TimeSmoothMultiplier;
            float spaceBrakeHeat = Statistics.SpaceBrakeHeat.Max * SpaceBrakeRatio * VelocityMagnitude * (1f / 6f) * ClientManager.TimeSmoothMultiplier;

            // When energy cannot cover the thrust, the ratio is cut to what remains and energy
            // drops to 0. For example, with 3 energy left and EngineEnergy.Max at 10, the ratio
            // becomes 0.3. engineHeat was already computed from the requested ratio, so heat is
            // still added at that level.
            if (Statistics.Energy.Current - totalEnergyCost < 0f)
            {
                EngineAccelerationRatio = Statistics.Energy.Current * Statistics.EngineEnergy.MaxReciprocal;
                Statistics.Energy.Current = 0f;
            }
            else
            {
                Statistics.Energy.Current -= totalEnergyCost;            
            }
            Statistics.Heat.Current += engineHeat;
            Statistics.Heat.Current += spaceBrakeHeat;

            // The afterburner needs one full AfterburnerEnergy.Max in reserve. If that is missing,
            // it switches off and stamps the failure time that starts the lockout. Afterburner
            // heat is still added on that frame, because the heat line sits inside the outer
            // check.
            if (IsAfterburning == 1)
            {
                if (Statistics.Energy.Current - Statistics.AfterburnerEnergy.Max < 0f)
                {
                    IsAfterburning = 0;

                    TimeOfLastAfterburnerFailure = ClientManager.TotalElapsedGameTimeSeconds;
                }
                else
                {
                    Statistics.Energy.Current -= Statistics.AfterburnerEnergy.Max * ClientManager.TimeSmoothMultiplier;
                }

                Statistics.Heat.Current += Statistics.AfterburnerHeat.Max * ClientManager.TimeSmoothMultiplier;
            }

            #endregion

            #region Ease Data

            // Desired ratios are written onto SimulationState so that UpdateState eases the actual
            // ratios toward them. CalculateSimStateInputs does the same work for remote copies, so
            // the two must stay in step.
            SimulationState.DesiredEngineRatio = 0f;
            SimulationState.DesiredAfterburnerRatio = 0f;
            if (Engine != null)
            {
                SimulationState.DesiredEngineRatio = EngineAccelerationRatio;
            }
            if (Afterburner != null)
            {
                SimulationState.DesiredAfterburnerRatio = IsAfterburning;
            }

            // Squares the turn input while keeping its sign, which gives finer control near
            // center. For example, 0.5 becomes 0.25 and -0.5 becomes -0.25.
            int sign = Math.Sign(AngularVelocityRatio);
            SimulationState.DesiredAngularVelocityRatio = sign * AngularVelocityRatio * AngularVelocityRatio;
            
            if (SpaceBrake != null)
            {
                SimulationState.DesiredSpaceBrakeRatio = SpaceBrakeRatio;
            }
            else
            {
                SimulationState.DesiredSpaceBrakeRatio = 0f;
            }
            
            // The correction is applied before stepping, so the stepped state already includes the
            // nudge.
            DoPositionCorrectionLogic();

            UpdateState(ref SimulationState, ClientManager.TimeSmoothMultiplier);
            // A local ship shows its own simulation directly, with no smoothing toward
            // PreviousState.
            DisplayState = SimulationState;

            #endregion
            
            #region Graphics & Sounds

            UpdateMovementGraphicsAndSound();
            
            #region Pool Logic

            // Overload and overheat checks run only on this local path. Remote copies learn of
            // them from packets.
            UpdatePoolLogic();

            #endregion

            #endregion
        }

        /// <summary>
        /// Moves the ship by a fixed fraction of the pending correction and subtracts what was
        /// applied, so the correction decays geometrically. For example, a correction of 10 with
        /// stiffness 0.1 applies 1, leaves 9, then applies 0.9. PositionCorrection.Y maps onto
        /// world Z.
        /// </summary>
        protected void DoPositionCorrectionLogic()
        {
            float xAmt = PositionCorrection.X * ClientManager.EntityCorrectionEaseStiffTS;
            float zAmt = PositionCorrection.Y * ClientManager.EntityCorrectionEaseStiffTS;
            SimulationState.Position.X += xAmt;
            SimulationState.Position.Z += zAmt;
            PositionCorrection.X -= xAmt;
            PositionCorrection.Y -= zAmt;
        }

        protected virtual void UpdateMovementGraphicsAndSound()
        {
            #region Dead Ship ShouldDraw Return

            // Dead ships skip all bounds, sound, tilt and matrix work. OnDeath has already zeroed
            // their inputs and shut off their emitters.
            if(Live == 0)
            { 
                return;
            }
            
            #endregion

            #region Attached Node Updating

            // Attached ships are snapped to their node first, so the bounds and matrix built below
            // use the node's position.
            DoAttachedNodeLogic();
            
            #endregion

            #region Sounds

            // Start and stop checks per cue: a cue starts when its input reaches the trigger
            // threshold, no cue is playing, and MinTimeBetweenNewMovementSound has passed since
            // its last start. It stops as soon as the input drops below the threshold. The
            // afterburner uses its 0/1 flag instead of a threshold.
            if (EngineAccelerationRatio >= InputManager.TriggerPressThreshold && EngineSound == null && ClientManager.TotalGameTimeSeconds - TimeOfLastEngineSound > MinTimeBetweenNewMovementSound)
            {
                EngineSound = AudioManager.PlaySmartSound3D(SBType.Engine, EngineSoundName, this);
                TimeOfLastEngineSound = ClientManager.TotalGameTimeSeconds;
            }
            else if (EngineAccelerationRatio < InputManager.TriggerPressThreshold && EngineSound != null)
            {
                EngineSound.Stop();
                EngineSound = null;
            }

            if (SpaceBrakeRatio >= InputManager.TriggerPressThreshold && SpaceBrakeSound == null && ClientManager.TotalGameTimeSeconds - TimeOfLastSpaceBrakeSound > MinTimeBetweenNewMovementSound)
            {
                SpaceBrakeSound = AudioManager.PlaySmartSound3D(SBType.Loop, SpaceBrakeSoundName, this);
                TimeOfLastSpaceBrakeSound = ClientManager.TotalGameTimeSeconds;
            }
            else if (SpaceBrakeRatio < InputManager.TriggerPressThreshold && SpaceBrakeSound != null)
            {
                SpaceBrakeSound.Stop();
                SpaceBrakeSound = null;
            }

            if (IsAfterburning == 1 && AfterburnerSound == null && ClientManager.TotalGameTimeSeconds - TimeOfLastAfterburnerSound > MinTimeBetweenNewMovementSound)
            {
                AfterburnerSound = AudioManager.PlaySmartSound3D(SBType.Engine, AfterburnerSoundName, this);
                TimeOfLastAfterburnerSound = ClientManager.TotalGameTimeSeconds;
            }
            else if (IsAfterburning == 0 && AfterburnerSound != null)
            {
                AfterburnerSound.Stop();
                AfterburnerSound = null;
            }

            #endregion

            // Bounds must be refreshed before the frustum test below, which reads BoundingSphere.
            DoPhysicStateAndBoundingUpdate();

            #region X Rotation            

            // RotationEaseEnabled gates both eases. ZRotation eases back to 0 at ZEaseSpeed, which
            // SpinOutOfControl sets when it adds roll.
            TargetXRotation = AngularVelocityRatio * Hull.MaxXRotation;

            if (RotationEaseEnabled == 1)
            {
                MathUtil.Ease(ref XRotation, TargetXRotation, Hull.RotationEaseStiffness, ClientManager.TimeSmoothMultiplier);            
                MathUtil.Ease(ref ZRotation, 0, ZEaseSpeed, ClientManager.TimeSmoothMultiplier);
            }

            #endregion

            #region Model World Matrix Full-Value Updates
                        
            // Full updates use FrustumWithDollyOut, while ShouldDrawLogic decides drawing with
            // Frustum, so updating and drawing can disagree.
            if (CameraManager.ActiveCamera.FrustumWithDollyOut.Contains(BoundingSphere) != ContainmentType.Disjoint)
            {
                #region In Range

                if(IsDynamic)
                {
                    // Builds the world matrix with yaw from the facing rotation, pitch from the
                    // tilt and roll from ZRotation, then writes the translation straight into
                    // M41–M43. Only dynamic ships are rebuilt.
                    Matrix.CreateFromYawPitchRoll(DisplayState.Rotation, XRotation, ZRotation, out Hull.Model.World);
                    Hull.Model.World.M41 = DisplayState.Position.X;
                    Hull.Model.World.M42 = DisplayState.Position.Y;
                    Hull.Model.World.M43 = DisplayState.Position.Z;

                    DoEmitterInputUpdate();
                    SetEmitterInertias();

                    Hull.Update(true);
                }

                ShouldDrawLogic();
                // Clears the latch so the next trip out of range shuts the emitters off again.
                EmittersDeactivated = 0;

                #endregion
            }
            #region Out of Range

            else
            {
                // Out of range: the ship is not drawn and its emitters are shut off once. Super
                // entities still keep their hull matrix current, but receive no emitter inputs.
                ShouldDraw = 0;
                DeactivateEmitters();

                if (IsSuperEntity && IsDynamic)
                {
                    Matrix.CreateFromYawPitchRoll(DisplayState.Rotation, XRotation, ZRotation, out Hull.Model.World);
                    Hull.Model.World.M41 = DisplayState.Position.X;
                    Hull.Model.World.M42 = DisplayState.Position.Y;
                    Hull.Model.World.M43 = DisplayState.Position.Z;
                    
                    Hull.Update(true);
                }
            }

            #endregion            
            
            #endregion

        }

        /// <summary>
        /// Speed is measured on the XZ plane only. For example, a velocity of (3, y, 4) gives a
        /// magnitude of 5 and a direction of (0.6, 0.8). With zero velocity, the direction falls
        /// back to the facing direction, and both the magnitude and its square are set to
        /// MathUtil.Epsilon instead of 0.
        /// </summary>
        protected void DoPhysicStateAndBoundingUpdate()
        {
            #region Other Physics Data & Bounding

            VelocityMagnitude = (float)Math.Sqrt(DisplayState.Velocity.X * DisplayState.Velocity.X + DisplayState.Velocity.Z * DisplayState.Velocity.Z);
            VelocityMagnitudeSquared = VelocityMagnitude * VelocityMagnitude;
            if (VelocityMagnitude != 0)
            {
                VelocityDirection.X = DisplayState.Velocity.X / VelocityMagnitude;
                VelocityDirection.Y = DisplayState.Velocity.Z / VelocityMagnitude;
            }
            else
            {
                VelocityDirection = SimulationState.FaceDirection;
                
                VelocityMagnitude = MathUtil.Epsilon;
                VelocityMagnitudeSquared = MathUtil.Epsilon; 
            }

            Position2D.X = DisplayState.Position.X;
            Position2D.Y = DisplayState.Position.Z;

            Velocity2D.X = DisplayState.Velocity.X;
            Velocity2D.Y = DisplayState.Velocity.Z;
            
            // The scale eases toward the stat value, and Math.Max keeps Hull.Scale from ever
            // reaching zero. The bounding radius equals the hull scale, so every size-based effect
            // follows this ease.
            MathUtil.Ease(ref ScaleMultiplier, Statistics.ScaleMultiplier.Max, ClientManager.CollisionRadiusEaseTS);
            Hull.Scale = Hull.DefaultScale * Math.Max(MathUtil.Epsilon, ScaleMultiplier);
            BoundingSphere.Radius = Hull.Scale;
            BoundingSphere.Center = DisplayState.Position;
            CollisionSphere.Center = BoundingSphere.Center;
            // The collision multiplier eases toward a blend between 1 at an empty shield and the
            // stat maximum at a full shield. For example, a stat of 1.5 with the shield at 0.5
            // gives a target of 1.25. It enlarges the collision sphere only while CanShield is
            // positive.
            CollisionRadiusMultiplier += (MathHelper.Lerp(1f, Statistics.CollisionRadiusMultiplier.Max, MathHelper.Clamp(Statistics.Shield.CurrentRatio, 0, 1)) - CollisionRadiusMultiplier) * ClientManager.CollisionRadiusEaseTS;
            if (CanShield > 0)
            {
                CollisionSphere.Radius = BoundingSphere.Radius * Math.Max(0f, CollisionRadiusMultiplier);
            }
            else
            {
                CollisionSphere.Radius = BoundingSphere.Radius;
            }

            #endregion

        }

        /// <summary>
        /// When attached, all three states take the node's position and velocity, so neither
        /// smoothing nor prediction can pull the ship off the node.
        /// </summary>
        protected void DoAttachedNodeLogic()
        {
            if (AttachNode != null)
            {
                SimulationState.Position = AttachNode.Position;
                DisplayState.Position = SimulationState.Position;
                PreviousState.Position = SimulationState.Position;

                SimulationState.Velocity = AttachNode.GetVelocity();
                DisplayState.Velocity = SimulationState.Velocity;
                PreviousState.Velocity = SimulationState.Velocity;
            }
        }

        protected virtual void ShouldDrawLogic()
        {
            if(CameraManager.ActiveCamera.Frustum.Contains(BoundingSphere) != ContainmentType.Disjoint)
            {
                ShouldDraw = 1;
            }
            else
            {
                ShouldDraw = 0;
            }
        }

        /// <summary>
        /// Feeds the current inputs into the hull's stream widths, the brake emitters and the sound
        /// power. A positive turn ratio drives RightTurn, and a negative one drives LeftTurn as a
        /// positive width.
        /// </summary>
        protected void DoEmitterInputUpdate(bool updatePoolMedia = true)
        {                            
            Hull.SetStreamWidths(VStreamNode.RightTurn, AngularVelocityRatio);
            Hull.SetStreamWidths(VStreamNode.LeftTurn, -AngularVelocityRatio);
                        
            // Engine cue power is adjusted only for the local player's own ship.
            if (UID == ClientManager.LocalShip.UID)
            {
                if (EngineSound != null)
                {
                    EngineSound.SetPowerRatio(EngineAccelerationRatio);
                }
            }

            Hull.SetStreamWidths(VStreamNode.Engine, EngineAccelerationRatio);
            Hull.SetStreamWidths(VStreamNode.Afterburner, IsAfterburning);

            #region Space Brake
            if (SpaceBrake != null)
            {
                // Brake intensity grows with the square of speed, divided by 36 and capped at 4.
                // For example, speed 3 gives 0.25, speed 6 gives 1, and speed 12 or more gives 4.
                float accelerationMultiplier = VelocityMagnitudeSquared * (1f / 36f);
                if (accelerationMultiplier > 4f)
                {
                    accelerationMultiplier = 4f;
                }

                if (SpaceBrakeSound != null)
                {
                    // Brake sound power is the square root of the brake ratio times the intensity.
                    // For example, a ratio of 0.25 at speed 6 gives 0.5.
                    SpaceBrakeSound.SetPowerRatio((float)Math.Pow(SpaceBrakeRatio, .5) * accelerationMultiplier);
                }
                
                // Brake particles run only while braking above 0.35 speed. For example, a full
                // brake at speed 6 gives a scale of 1×4×1+5.25 = 9.25, with velocity and lifetime
                // multipliers of 1.25.
                if (SpaceBrakeRatio > 0 && VelocityMagnitude > 0.35f)
                {
                    for (int i = 0; i < Hull.SpaceBrakeEmitter.Emitters.Count; i++)
                    {
                        Hull.SpaceBrakeEmitter.Emitters[i].IsActive = 1;
                        Hull.SpaceBrakeEmitter.Emitters[i].Radius = BoundingSphere.Radius;

                        Hull.SpaceBrakeEmitter.Emitters[i].ScaleMultiplier = SpaceBrakeRatio * 4f * accelerationMultiplier + 5.25f;
                        Hull.SpaceBrakeEmitter.Emitters[i].VelocityMultiplier = accelerationMultiplier + 0.25f;
                        Hull.SpaceBrakeEmitter.Emitters[i].LifetimeMultiplier = accelerationMultiplier + 0.25f;
                    }
                }
                else
                {
                    for (int i = 0; i < Hull.SpaceBrakeEmitter.Emitters.Count; i++)
                    {
                        Hull.SpaceBrakeEmitter.Emitters[i].IsActive = 0;
                    }
                }
            }
            #endregion

            // ForceEngineEmitters passes false so that a forced preview does not run damage, heat
            // or overload effects.
            if(updatePoolMedia)
            {
                UpdatePoolStateGraphics();
            }
        }

        /// <summary>
        /// Gives the brake and heat particles the ship's XZ velocity, so the emitted smoke moves
        /// along with the ship.
        /// </summary>
        protected void SetEmitterInertias()
        {
            if (SpaceBrake != null)
            {
                for (int i = 0; i < Hull.SpaceBrakeEmitter.Emitters.Count; i++)
                {
                    Hull.SpaceBrakeEmitter.Emitters[i].Inertia.X = DisplayState.Velocity.X;
                    Hull.SpaceBrakeEmitter.Emitters[i].Inertia.Z = DisplayState.Velocity.Z;
                }
            }

            if (HeatIndicatorEmitter != null)
            {
                HeatIndicatorEmitter.Inertia.X = DisplayState.Velocity.X;
                HeatIndicatorEmitter.Inertia.Z = DisplayState.Velocity.Z;
            }
        }

        /// <summary>
        /// Runs its body at most once until EmittersDeactivated is reset: it zeroes every stream,
        /// stops the brake and heat emitters, and hides the overload sprite. OnDeath and
        /// PrepareEntityForRemoval call it directly, so the latch also guards those calls.
        /// </summary>
        protected void DeactivateEmitters()
        {
            if (EmittersDeactivated == 0)
            {
                Hull.SetStreamWidths(0f);

                if (SpaceBrake != null)
                {
                    for (int i = 0; i < Hull.SpaceBrakeEmitter.Emitters.Count; i++)
                    {
                        Hull.SpaceBrakeEmitter.Emitters[i].IsActive = 0;
                    }
                }

                if (HeatIndicatorEmitter != null)
                {
                    HeatIndicatorEmitter.IsActive = 0;
                }

                if (EnergyIndicatorSprite != null)
                {
                    EnergyIndicatorSprite.Tint.A = 0;
                    EnergyIndicatorSprite.LiveTransition.Scale.X = 0f;
                    EnergyIndicatorSprite.LiveTransition.Scale.Y = 0f;
                }

                EmittersDeactivated = 1;
            }
        }

        /// <summary>
        /// Runs the emitter update with temporary input values, then restores the real ones, so
        /// only the visuals see the forced state. For the local ship, the engine cue power is also
        /// set from the forced engine ratio during the call.
        /// </summary>
        public void ForceEngineEmitters(float engineRatio, int isAfterburning, float spaceBrakeRatio, float angularRatio)
        {
            float savedEngineRatio = EngineAccelerationRatio;
            int savedAfterburning = IsAfterburning;
            float savedSpaceBrakeRatio = SpaceBrakeRatio;
            float savedAngularRatio = AngularVelocityRatio;

            EngineAccelerationRatio = engineRatio;
            IsAfterburning = isAfterburning;
            SpaceBrakeRatio = spaceBrakeRatio;
            AngularVelocityRatio = angularRatio;

            DoEmitterInputUpdate(false);

            EngineAccelerationRatio = savedEngineRatio;
            IsAfterburning = savedAfterburning;
            SpaceBrakeRatio = savedSpaceBrakeRatio;
            AngularVelocityRatio = savedAngularRatio;
        }

        /// <summary>
        /// Damage effects scale with radius^0.65 × 1.5. For example, a radius of 10 gives about
        /// 6.7.
        /// </summary>
        protected override void UpdatePoolStateGraphics()
        {
            float damageScale = (float)Math.Pow(BoundingSphere.Radius, .65f) * 1.5f;

            #region Damage Graphics

            if (Statistics.Hull.CurrentRatio <= 0.8f)
            {
                // Holds the chance of no burst on this frame. The hull ratio^0.0225 is floored at
                // 0.9475 and raised to TimeSmoothMultiplier, so the burst rate stays the same per
                // unit of time. For example, at 50% hull the burst chance is about 1.6% per frame,
                // at 10% it is about 5%, and it never exceeds 5.25%.
                float fireChance = (float)Math.Pow(Math.Max((float)Math.Pow(Statistics.Hull.CurrentRatio, 0.0225f), 0.9475f), ClientManager.TimeSmoothMultiplier);
                if (ClientManager.Rand.NextDouble() > (float)fireChance)
                {
                    ParticleCreator.Burst(ref Position2D, ref DisplayState.Velocity, BurstDataManager.E_Fire, Color.White, Statistics.Hull.InverseCurrentRatio * damageScale * .625f, 1f, 0, 0.7f, false);

                    // Damage tiers: fire starts at 80% hull or less, dark smoke is added below
                    // 50%, and sparks below 30%. Each burst's size grows with the inverse hull
                    // ratio.
                    if (Statistics.Hull.CurrentRatio < 0.5f)
                    {
                        ParticleCreator.Burst(ref Position2D, ref DisplayState.Velocity, BurstDataManager.E_DarkSmoke, Color.White, Statistics.Hull.InverseCurrentRatio * damageScale * TargetResetTime, 1f, 0, 0.7f, false);
                    }
                    if (Statistics.Hull.CurrentRatio < 0.3f)
                    {
                        ParticleCreator.Burst(ref Position2D, ref DisplayState.Velocity, BurstDataManager.E_Sparks, Color.White, Statistics.Hull.InverseCurrentRatio * damageScale * .875f, 1f, 1, TargetResetTime, false);
                    }
                }
            }

            #endregion

            #region Heat Indicator

            if (AttachNode == null)
            { 
                float vInQ1 = 1f / 6f;
                // Only heat above Heat.Max shows, as a fraction of the band up to AbsoluteMax. For
                // example, with Max 100, AbsoluteMax 150 and 125 heat, the fraction is 0.5.
                // Attached ships never show heat smoke.
                float heatRatio = MathHelper.Clamp((Statistics.Heat.Current - Statistics.Heat.Max) / (Statistics.Heat.AbsoluteMax - Statistics.Heat.Max), 0f, 1f);
                if (heatRatio > 0f)
                {
                    // A speed factor of speed/6, clamped to [0.2, 1]: it divides the emission
                    // intervals and scales alpha, so slow ships smoke less often and more faintly.
                    // For example, at speed 3 the intervals double and the alpha halves.
                    // localHeatRatio maps the heat fraction from 0..1 into 0.5..1.
                    float alphaMultiplier = MathHelper.Clamp((VelocityMagnitude * vInQ1), MinTimeBetweenNewMovementSound, 1f);
                    float localHeatRatio = heatRatio * .5f + .5f;

                    HeatIndicatorEmitter.IsActive = 1;
                    // At heat fraction 0.5 and full speed, particles are emitted every 40 to 53
                    // ms. At full heat this shrinks to 25 to 36 ms.
                    HeatIndicatorEmitter.MsPerEmissionMin = (MathHelper.Lerp(55f, 25f, heatRatio) / alphaMultiplier);
                    HeatIndicatorEmitter.MsPerEmissionMax = (MathHelper.Lerp(70f, 36f, heatRatio) / alphaMultiplier);
                    HeatIndicatorEmitter.ScaleMultiplier = localHeatRatio * damageScale * 1.2f;
                    HeatIndicatorEmitter.LifetimeMultiplier = localHeatRatio * 2.85f;
                    HeatIndicatorEmitter.ColorMultiplier = Color.Lerp(new Color(225, 230, 235, 160), new Color(235, 240, 250, 255), localHeatRatio);
                    HeatIndicatorEmitter.ColorMultiplier.A = (byte)(alphaMultiplier * HeatIndicatorEmitter.ColorMultiplier.A);
                    DrawUtil.MultiplyColorIntensity(ref HeatIndicatorEmitter.ColorMultiplier, SatelliteManager.SpriteLightIntensityValue);
                    HeatIndicatorEmitter.VelocityMultiplier = heatRatio * 21f;
                }
                else
                {
                    HeatIndicatorEmitter.IsActive = 0;
                }
            }
            else
            {
                HeatIndicatorEmitter.IsActive = 0;                
            }
            
            #endregion

            #region Overload Graphic

            if (Statistics.Energy.Current > Statistics.Energy.Max)
            {
                // Moves 9.75% of the way toward the overcharge fraction per call, with no time
                // scaling. Once energy falls back to Max, it decays by the same 9.75% per call, so
                // a ratio of 1 drops to about 0.36 after ten calls.
                CurrentOverChargeRatio += ((Statistics.Energy.Current - Statistics.Energy.Max)/(Statistics.Energy.AbsoluteMax - Statistics.Energy.Max) - CurrentOverChargeRatio) * 0.0975f;
                EnergyIndicatorSprite.Tint.A = (byte)(CurrentOverChargeRatio * 0xFF);                
            }
            else
            {
                CurrentOverChargeRatio -= CurrentOverChargeRatio * 0.0975f;
                EnergyIndicatorSprite.Tint.A = (byte)(CurrentOverChargeRatio * 0xFF);
            }

            // The sprite is sized only while visible. Its scale goes from SqrtTwo toward
            // AfterburnerRatioEaseSpeed as the radius grows, reaching the far end at a radius of
            // 200 or more. A hidden sprite is collapsed to zero scale.
            if (EnergyIndicatorSprite.Tint.A > MathUtil.Epsilon)
            {
                float factor = (float)Math.Min(BoundingSphere.Radius * 0.005f, 1f);
                float targetScale = MathHelper.Lerp(MathUtil.SqrtTwo, AfterburnerRatioEaseSpeed, factor);
                EnergyIndicatorSprite.LiveTransition.Scale.X = targetScale;
                EnergyIndicatorSprite.LiveTransition.Scale.Y = targetScale;
            }
            else
            {
                EnergyIndicatorSprite.LiveTransition.Scale.X = 0f;
                EnergyIndicatorSprite.LiveTransition.Scale.Y = 0f;
            }
        }

        #endregion

        #region Pool Logic

        /// <summary>
        /// The ReachedMax flags trigger a local overload or overheat with no latency. The
        /// Overpowered and RunningHot flags simply mirror whether the current value sits above its
        /// Max.
        /// </summary>
        protected override void UpdatePoolLogic()
        {
            if (Statistics.Energy.ReachedMax == 1)
            {
                OverloadLogic(0f);
            }
            if (Statistics.Heat.ReachedMax == 1)
            {
                OverheatLogic(0f);
            }


            if (Statistics.Energy.Current > Statistics.Energy.Max)
            {
                Overpowered = true;
            }
            else
            {
                Overpowered = false;
            }
            if (Statistics.Heat.Current > Statistics.Heat.Max)
            {
                RunningHot = true;
            }
            else
            {
                RunningHot = false;
            }
        }

        /// <summary>
        /// The IsOverloaded check keeps repeated triggers during an overload from stacking.
        /// Subtracting the latency makes remote copies end at the same moment; for example, a 3 s
        /// overload received 0.1 s late lasts 2.9 s. The buff and its attached particles are
        /// grouped between BeginPackage and EndPackage.
        /// </summary>
        protected void OverloadLogic(float latency)
        {
            if (IsOverloaded == 0)
            {
                float overloadDuration = Statistics.OverloadDuration.Max - latency;

                #region Buff & Particles Sent as Subpackages
                BuffManager.BeginPackage();

                // The particle emitter is tied to the state buff that Apply returns and lasts the
                // overload duration. Its size grows with radius^0.625.
                ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, overloadDuration, TempEmitterDataManager.StarShot, new Color(180, 220, 255), BuffManager.State_Overload.Apply(UID, UID, overloadDuration), (float)Math.Pow(BoundingSphere.Radius, .625f) * 3.45f, 1.25f);
                BuffManager.Gen_Overload.Apply(UID, UID, overloadDuration);

                BuffManager.EndPackage();
                #endregion

                // Overload damage is a fraction of base hull, credited to the last hitter if that
                // entity is still registered and to this ship otherwise. It is dealt locally on
                // every copy that runs this logic.
                ushort causerUID = (ClientManager.EByID.Keys.Contains(LastHitterUID)) ? LastHitterUID : UID;
                DealHullDamage(null, (Statistics.Hull._BaseMax * Statistics.OverloadHullDamage.Max), causerUID, Vector2.Zero, true);

                if (EventManager.OnOverload != null)
                {
                    EventManager.OnOverload(UID, causerUID, overloadDuration);
                }

                // Only the owning client, with packet writing enabled, broadcasts the event. The
                // message is the packet type byte followed by the UID.
                if (IsLocal == 1 && NetManager.ShouldWritePackets == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.Overload);
                    NetManager.Writer.Write(UID);
                }
            }
        }

        public override void RemoteOverload(float latency)
        {
            OverloadLogic(latency);
        }

        /// <summary>
        /// Same guard-and-latency pattern as OverloadLogic. The overheat adds a state buff with
        /// particles, an F_Medium buff, and a Gen_OverHeat buff. Unlike an overload, it deals no
        /// hull damage, and here the packet is written before the event handler fires.
        /// </summary>
        protected void OverheatLogic(float latency)
        {
            if (IsOverheated == 0)
            {                
                float overheatDuration = Statistics.OverheatDuration.Max - latency;

                #region Buff & Particles Sent as Subpackages
                BuffManager.BeginPackage();

                    ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat, overheatDuration, TempEmitterDataManager.Overheat, Color.White, BuffManager.State_Overheat.Apply(UID, UID, overheatDuration), (float)Math.Pow(BoundingSphere.Radius, .625f) * 1.585f, 1.25f);
                    BuffManager.F_Medium.Apply(UID, UID, overheatDuration);

                    #region Overheat Gen Buff Effect Logic

                    Buff genOverheatBuff = BuffManager.Gen_OverHeat.Apply(UID, UID, overheatDuration);

                    // The power-up particle appears only when the Gen_OverHeat buff was actually
                    // applied. It lasts for that buff's remaining duration rather than the full
                    // overheat duration.
                    if (genOverheatBuff != null)
                    {
                        TempEmitter powerUpParticle = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, genOverheatBuff.DurationLeft, TempEmitterDataManager.StarShotShards, new Color(255, 220, 160), genOverheatBuff, BoundingSphere.Radius * 1.75f, 1.25f);
                        powerUpParticle.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["flare"];
                    }

                    #endregion

                BuffManager.EndPackage();
                #endregion

                if (IsLocal == 1 && NetManager.ShouldWritePackets == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.Overheat);
                    NetManager.Writer.Write(UID);
                }

                if (EventManager.OnOverheat != null)
                {
                    EventManager.OnOverheat(UID, overheatDuration);
                }
            }
        }

        public override void RemoteOverheat(float latency)
        {
            OverheatLogic(latency);
        }

        /// <summary>
        /// In stealth, alpha is (1 − stealth)², so 0.5 stealth gives 0.25 alpha, and the ship joins
        /// the stealth list every frame to be drawn there. Otherwise alpha eases back toward 1 and
        /// snaps to 1 above 0.995, so the ease actually finishes.
        /// </summary>
        public override void Draw()
        {
            if (ShouldDraw == 1 && Live == 1)
            {
                if (InStealth > 0)
                {
                    float inverseStealth = 1f - Statistics.Stealth.Current;
                    Hull.Model.Alpha = inverseStealth * inverseStealth;

                    TransperencyAndDistortionManager.Instance.StealthEntities.Add(this);
                }
                else
                {
                    MathUtil.Ease(ref Hull.Model.Alpha, 1f, ClientManager.EntityAlphaEaseTS);

                    if(Hull.Model.Alpha > 0.995f)
                    {
                        Hull.Model.Alpha = 1f;
                    }
                }

                Hull.Model.Draw();
            }
        }

        public override void DrawDepth()
        {
            // Fully transparent ships write no depth. Attached ships write depth only when their
            // node allows it.
            if(ShouldDraw == 1 && Live == 1 && Hull.Model.Alpha > 0f)
            {
                if (AttachNode == null || AttachNode.DrawDepth)
                {
                    Hull.Model.DrawDepth();
                }
            }
        }

        public override void DrawStealth()
        {
            Hull.Model.DrawStealth(Statistics.Stealth.Current);
        }

        #endregion

        #region Equipment            

        /// <summary>
        /// With index -1 the equipment chooses a node through CanBeEquipped. An explicit index
        /// skips that check and equips straight into Hull.EquipNodes at that index, so the index
        /// must be in range. Returns false only when no node is found.
        /// </summary>
        public override bool Equip(Equipment equipment, int equipNodeIndex = -1)
        {
            EquipNode node;
            if (equipNodeIndex == -1)
            {
                node = equipment.CanBeEquipped(this);
            }
            else
            {
                node = Hull.EquipNodes[equipNodeIndex];
            }

            if (node != null)
            {
                node.Equip(equipment, this);

                return true;
            }

            return false;
        }     
        
        /// <summary>
        /// Results are ignored, so every attempt still runs after one fails.
        /// </summary>
        public void EquipMultiple(Equipment equipment, int numTimes = 1, int equipNodeIndex = -1)
        {
            for (int i = 0; i < numTimes; i++)
            {
                Equip(equipment, equipNodeIndex);
            }
        }

        public virtual void UnEquipLogic(Equipment equipment)
        {

        }

        public virtual void UnEquipNode(EquipNode node)
        {
            node.UnEquipAll(this);
        }
        /// <summary>
        /// Clears every equip node on the hull, passing this ship so each node can undo the
        /// equipment's effect on it.
        /// </summary>
        public virtual void UnEquipAll()
        {
            for (int i = 0; i < Hull.EquipNodes.Length; i++)
            {
                Hull.EquipNodes[i].UnEquipAll(this);
            }
        }

        /// <summary>
        /// Inserting the engine adds streams to the hull, so the streams are re-tinted afterwards
        /// to the faction's bright tint.
        /// </summary>
        public void EquipEngine(Engine engine)
        {
            Engine = engine;
            Hull.InsertEngine();
            Hull.SetStreamTints(Faction.BrightTint);
        }
        public void UnEquipEngine()
        {
            Hull.RemoveEngine();
            Engine = null;
        }

        public void EquipAfterburner(Afterburner afterburner)
        {
            Afterburner = afterburner;
            Hull.InsertAfterburner();
            Hull.SetStreamTints(Faction.BrightTint);
        }
        public void UnEquipAfterburner()
        {
            Hull.RemoveAfterburner();
            Afterburner = null;
        }

        /// <summary>
        /// Unlike the engine and afterburner, the brake object itself is handed to the hull, and no
        /// stream tint is set.
        /// </summary>
        public void EquipSpaceBrake(SpaceBrake spaceBrake)
        {
            SpaceBrake = spaceBrake;
            Hull.InsertSpaceBrake(SpaceBrake);
        }
        public void UnEquipSpaceBrake()
        {
            Hull.RemoveSpaceBrake();
            SpaceBrake = null;
        }

        #endregion

        #region AutoEquip

        /// <summary>
        /// Scratch lists shared by every ship. AutoEquipIDs collects the raw candidates and is
        /// cleared after each filtering pass, and FilteredProjectiles is filled and cleared within
        /// one WriteUpdatePacket call.
        /// </summary>
        private static List<ushort> AutoEquipIDs = new List<ushort>();
        private static List<ushort> EquippedUniqueIDs = new List<ushort>();
        private static List<ushort> EquippableIDs = new List<ushort>();
        private static List<ushort> FilteredProjectiles = new List<ushort>();
        /// <summary>
        /// Fills equip nodes at random. For each node it tries an archetype or primary item, then
        /// one non-passive ability, then repeats unique- and component-rank picks until an attempt
        /// fails. isSage and isVeteran control whether Corona and Veterancy nodes, judged by each
        /// node's first equip type, are filled at all.
        /// </summary>
        public override void AutoEquip(bool isSage = false, bool isVeteran = false)
        {
            #region Setup
            AutoEquipTracker.Reset();
            EquippedUniqueIDs.Clear();
            EquippableIDs.Clear();

            List<ushort> equippedUniqueIDs = EquippedUniqueIDs;
            List<ushort> equippableIDs = EquippableIDs;
            bool archetypeEquipped = false;
            bool primaryEquipped = false;
            bool uniqueEquipped = false;
            bool componentEquipped = false;

            InstanceOut<int, int> indexIncr;
            InstanceBool<int> continuePredicate;
            int startIndex;
            // A 50/50 choice between walking the nodes forward or backward, so it varies which end
            // of the hull gets the first chance at the single archetype item.
            if (ClientManager.Rand.NextDouble() > 0.5)
            {
                startIndex = 0;
                indexIncr = new InstanceOut<int, int>((int i) => { return i + 1; });
                continuePredicate = new InstanceBool<int>((int x) => { return x < Hull.EquipNodes.Length; });
            }
            else
            {
                startIndex = Hull.EquipNodes.Length - 1;
                indexIncr = new InstanceOut<int, int>((int i) => { return i - 1; });
                continuePredicate = new InstanceBool<int>((int x) => { return x >= 0; });
            }
            #endregion

            #region Equip Passive Abilities & Others
            for (int i = startIndex; continuePredicate(i); i = indexIncr(i))
            {
                primaryEquipped = false;
                uniqueEquipped = false;
                componentEquipped = false;

                EquipType[] equipTypes = EquipTypeManager.EquipNodeData[Hull.EquipNodes[i].ID];
                EquipType equipType = equipTypes[0];

                if (!isSage && equipType == EquipType.Corona)
                {
                    continue;
                }
                if (!isVeteran && equipType == EquipType.Veterancy)
                {
                    continue;
                }

                #region Passive Abilities - Archetype & Primary

                   #region Archetype
                    // The archetype is tried with a 75% chance on each node until one succeeds,
                    // after which no further archetype is tried. A successful archetype also
                    // counts as that node's primary.
                    if (!archetypeEquipped && ClientManager.Rand.NextDouble() > 0.25)
                    {
                            if (DoAutoEquipEquippingLogic(i, equipTypes, EquipRank.Archetype, equippedUniqueIDs, equippableIDs))
                            {
                                archetypeEquipped = true;
                                primaryEquipped = true;
                            }
                    }
                   #endregion

                   #region Primary

                    if (!primaryEquipped && DoAutoEquipEquippingLogic(i, equipTypes, EquipRank.Primary, equippedUniqueIDs, equippableIDs))
                    {
                        primaryEquipped = true;
                    }

                    // After the passive picks, one non-passive ability from any non-archetype rank
                    // may be added to the same node if capacity remains.
                    AttemptToEquipNonPassiveAbility(i, equipTypes, equippableIDs, equippedUniqueIDs);

                    #endregion

                #endregion               

                #region Unique or Component

                // Each pass picks a rank by coin flip, and the loop keeps going while picks
                // succeed. When one rank fails, the other is tried once and the failed rank's flag
                // is set, so later passes try only the remaining rank. The loop ends on a failure
                // with no fallback left, such as a full node or empty pools.
                bool trying = true;
                while (trying)
                {
                    if (componentEquipped || ClientManager.Rand.NextDouble() > 0.5)
                    {
                        if (!uniqueEquipped)
                        {
                            trying = DoAutoEquipEquippingLogic(i, equipTypes, EquipRank.Unique, equippedUniqueIDs, equippableIDs);
                            if (!trying && !componentEquipped)
                            {
                                uniqueEquipped = true;
                                trying = DoAutoEquipEquippingLogic(i, equipTypes, EquipRank.Component, equippedUniqueIDs, equippableIDs);
                            }
                            continue;
                        }
                    }
                    trying = DoAutoEquipEquippingLogic(i, equipTypes, EquipRank.Component, equippedUniqueIDs, equippableIDs);
                    if (!trying && !uniqueEquipped)
                    {
                        componentEquipped = true;
                        trying = DoAutoEquipEquippingLogic(i, equipTypes, EquipRank.Unique, equippedUniqueIDs, equippableIDs);
                    }

                }

                #endregion

            }
            #endregion

        }

        /// <summary>
        /// Gathers the candidate IDs for each of the node's equip types at this rank, keyed by the
        /// node's remaining capacity as the size. Unique items already chosen in this run and items
        /// whose ShouldAutoEquip rejects this ship are dropped, and one is picked uniformly.
        /// Returns false on zero capacity or when no candidates remain.
        /// </summary>
        protected bool DoAutoEquipEquippingLogic(int equipNodeIndex, EquipType[] equipTypes, EquipRank rank, List<ushort> equippedUniqueIDs, List<ushort> equippableIDs)
        {
            byte size = Hull.EquipNodes[equipNodeIndex].CapacityLeft;
            if (size == 0)
            {
                return false;
            }


            List<ushort> list;
            for (int j = 0; j < equipTypes.Length; j++)
            {
                list = EquipmentManager.EquipmentIDsByTypeRankAndSize[equipTypes[j]][rank][size];
                for (int i = 0; i < list.Count; i++)
                {
                    AutoEquipIDs.Add(list[i]);
                }
            }

            equippableIDs.Clear();
            for (int i = 0; i < AutoEquipIDs.Count; i++)
            {
                if (!equippedUniqueIDs.Contains(AutoEquipIDs[i]) && EquipmentManager.EquipmentByID[AutoEquipIDs[i]].ShouldAutoEquip(this))
                {
                    equippableIDs.Add(AutoEquipIDs[i]);
                }
            }
            AutoEquipIDs.Clear();
            if (equippableIDs.Count == 0)
            {
                return false;
            }

            ushort id = equippableIDs[ClientManager.Rand.Next(equippableIDs.Count)];

            // Equips by explicit node index, so CanBeEquipped is not consulted. Chosen unique IDs
            // are recorded so the same unique cannot be picked again during this AutoEquip run.
            this.Equip(EquipmentManager.EquipmentByID[id], equipNodeIndex);
            AutoEquipTracker.TrackEquipped(EquipmentManager.EquipmentByID[id]);
            if (EquipmentManager.EquipmentByID[id].Unique)
            {
                equippedUniqueIDs.Add(id);
            }

            return true;
        }

        /// <summary>
        /// Like DoAutoEquipEquippingLogic, but it pools every rank except Archetype and keeps only
        /// items with a non-passive ability. The ranks are enumerated from the first equip type's
        /// table and then looked up for every type. It returns nothing and simply stops when
        /// capacity or candidates run out.
        /// </summary>
        protected void AttemptToEquipNonPassiveAbility(int equipNodeIndex, EquipType[] equipTypes, List<ushort> equippableIDs, List<ushort> equippedUniqueIDs)
        {
            byte size = Hull.EquipNodes[equipNodeIndex].CapacityLeft;
            if (size == 0)
            {
                return;
            }

            equippableIDs.Clear();
            #region Equipment ID Gathering

            foreach (EquipRank rank in EquipmentManager.EquipmentIDsByTypeRankAndSize[equipTypes[0]].Keys)
            {
                if (rank != EquipRank.Archetype)
                {
                    List<ushort> list;
                    for (int j = 0; j < equipTypes.Length; j++)
                    {
                        list = EquipmentManager.EquipmentIDsByTypeRankAndSize[equipTypes[j]][rank][size];
                        for (int i = 0; i < list.Count; i++)
                        {
                            AutoEquipIDs.Add(list[i]);
                        }
                    }
                }
            }

            #endregion

            #region Filtering

            Equipment equip;
            for (int i = 0; i < AutoEquipIDs.Count; i++)
            {
                equip = EquipmentManager.EquipmentByID[AutoEquipIDs[i]];
                if (!equippedUniqueIDs.Contains(equip.ID) && equip.Ability != null && equip.Ability.Type != AbilityType.Passive && equip.ShouldAutoEquip(this))
                {
                    equippableIDs.Add(equip.ID);
                }
            }
            AutoEquipIDs.Clear();

            #endregion

            #region Final Step

            if (equippableIDs.Count == 0)
            {
                return;
            }

            ushort id = equippableIDs[ClientManager.Rand.Next(equippableIDs.Count)];

            this.Equip(EquipmentManager.EquipmentByID[id], equipNodeIndex);
            AutoEquipTracker.TrackEquipped(EquipmentManager.EquipmentByID[id]);
            if (EquipmentManager.EquipmentByID[id].Unique)
            {
                equippedUniqueIDs.Add(id);
            }

            #endregion
        }

        #endregion  

        #region Entity Methods

        /// <summary>
        /// Swaps hulls while keeping Statistics consistent. The old hull's equipment and origin
        /// emitters are removed and its integrity, mass and maneuverability subtracted before the
        /// new hull's values are added. For example, Hull.Max 500 with an old integrity of 200 and
        /// a new one of 300 becomes 600.
        /// </summary>
        public override void SetHull(Hull hull)
        {
            if (Hull != null)
            {
                for (int j = 0; j < Hull.EquipNodes.Length; j++)
                {
                    Hull.EquipNodes[j].UnEquipAll(this);
                }

                // Iterates back to front so RemoveAt does not shift entries that are still to be
                // visited. This also removes HeatIndicatorEmitter, which is added back to the new
                // hull below.
                for (int i = Hull.OriginEmitter.Emitters.Count - 1; i >= 0; i--)
                {
                    ParticleCreator.RemoveEmitter(Hull.OriginEmitter.Emitters[i]);
                    Hull.OriginEmitter.Emitters.RemoveAt(i);
                }

                Statistics.Hull.Max -= Hull.Integrity;
                Statistics.Mass.Max -= Hull.Mass;
                Statistics.Manueverability.Max -= Hull.Maneuverability;
            }

            Hull = hull;

            // Bounds restart at the hull's default scale. DoPhysicStateAndBoundingUpdate then
            // eases them toward the stat-driven scale.
            BoundingSphere.Radius = hull.DefaultScale;
            CollisionSphere.Radius = BoundingSphere.Radius;

            Statistics.Hull.Max += hull.Integrity;
            Statistics.Mass.Max += hull.Mass;
            Statistics.Manueverability.Max += hull.Maneuverability;

            // The local player's own ship uses the "In" sound tables for engine and afterburner.
            // All other ships use the regular ones.
            if ((this as PlayerShip) != null && IsLocal == 1)
            {
                EngineSoundName = HullManager.EngineSoundsInByArchetype[hull.Archetype];
                AfterburnerSoundName = HullManager.AfterburnerSoundsInByArchetype[hull.Archetype];
                SpaceBrakeSoundName = "spaceBrake";
            }
            else
            {
                EngineSoundName = HullManager.EngineSoundsByArchetype[hull.Archetype];
                AfterburnerSoundName = HullManager.AfterburnerSoundsByArchetype[hull.Archetype];
                SpaceBrakeSoundName = "spaceBrake";
            }

            if (HeatIndicatorEmitter != null)
            {
                Hull.OriginEmitter.Emitters.Add(HeatIndicatorEmitter);
                ParticleCreator.AddEmitter(HeatIndicatorEmitter);
            }

            AngularVelocityRatioEaseSpeed = hull.AngularVelocityRatioEaseSpeed;
        }
        /// <summary>
        /// Base death handling runs first. Then inputs are zeroed so no movement cues restart,
        /// velocity is cleared in every state, emitters go dark, and attached nodes are marked not
        /// live until Spawn restores them.
        /// </summary>
        public override void OnDeath(bool forcePacket = false)
        {
            base.OnDeath(forcePacket);

            EngineAccelerationRatio = 0f;
            SpaceBrakeRatio = 0f;
            IsAfterburning = 0;

            DoDeathMedia();

            SimulationState.Velocity = Vector3.Zero;
            PreviousState.Velocity = Vector3.Zero;
            DisplayState.Velocity = Vector3.Zero;
            Velocity2D = Vector2.Zero;

            DeactivateEmitters();

            SetAttachNodesLiveValue(0);
        }

        public override void DoDeathMedia()
        {
            #region Boss Fight Death Loop Sound Suppression            

            // Skips sound and particles when the death happens at the same game time as the spawn.
            if(TimeOfSpawn == ClientManager.TotalElapsedGameTimeSeconds)
            {
                return;
            }

            #endregion

            AudioManager.PlaySound3D(SBType.Explosion, HullManager.DeathSoundCuesByArchetype[Hull.Archetype], ref DisplayState.Position);

            Vector3 vel = new Vector3();

            vel = DisplayState.Velocity;
            // The XZ velocity is normalized, with Epsilon preventing division by zero when the
            // ship is still. The burst then moves along that direction at speed^0.85, so a speed
            // of 100 gives about 50. The burst size is √radius × 2.75, so a radius of 16 gives 11.
            float mag = (float)Math.Sqrt(vel.X * vel.X + vel.Z * vel.Z) + MathUtil.Epsilon;
            vel.X = vel.X / mag;
            vel.Z = vel.Z / mag;

            ParticleCreator.Burst(DisplayState.Position, vel * (float)Math.Pow(mag, .85f), HullManager.DeathBurstsByArchetype[Hull.Archetype], Faction.BrightTint, (float)Math.Pow(BoundingSphere.Radius, 0.5) * 2.75f, 1f, 0, 1f, false);
        }

        public override void DoPowerUpDropLogic()
        {
            #region New Power Up Logic

            // Only unowned, non-super ships drop power-ups.
            if (UIDofOwner == 0 && !IsSuperEntity)
            {
                HullManager.CreateRandomPowerUpBasedOnShip(this);
            }

            #endregion
        }

        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);

            // The arrival burst and sound play only for unowned, unattached, non-super ships whose
            // archetype is not WObject, and only when doMedia is set. Attach nodes are made live
            // again either way, undoing OnDeath.
            if(doMedia && UIDofOwner == 0 && AttachNode == null && (!IsSuperEntity) && Hull.Archetype != Archetype.WObject)
            {
                ParticleCreator.Burst(SimulationState.Position, new Vector3(0f, 1650f, 0f), BurstDataManager.L_ShipSpawn, Faction.Tint, BoundingSphere.Radius, 1f);
                AudioManager.PlaySound3D(SBType.Ability, "blinkArrive", ref SimulationState.Position);
            }

            SetAttachNodesLiveValue(1);
        }

        protected void SetAttachNodesLiveValue(int value)
        {
            foreach (string nodeName in Hull.EntityAttachNodes.Keys)
            {
                Hull.EntityAttachNodes[nodeName].Live = value;
            }
        }

        /// <summary>
        /// Field order here must match ReadUpdatePacket exactly, because the reader consumes the
        /// attached-only block and the stats block under the same conditions. Ratios are quantized
        /// to one byte with WriteAsAlpha8, and velocity to half precision.
        /// </summary>
        public override void WriteUpdatePacket()
        {
            NetManager.ClientUpdateWriter.Write(this.UID);

            NetManager.ClientUpdateWriter.Write(IsAttached);

            if (!IsAttached) //Already can't write those things for attached Ships;
            {
                NetManager.ClientUpdateWriter.Write(HasTeleportedSinceUpdate);
                // The teleport flag is cleared once written, so it is sent in only one packet.
                HasTeleportedSinceUpdate = false;

                NetManager.ClientUpdateWriter.Write(new Vector2(SimulationState.Position.X, SimulationState.Position.Z));
                NetManager.ClientUpdateWriter.WriteAsHalfVector2(new Vector2(SimulationState.Velocity.X, SimulationState.Velocity.Z));
                
                NetManager.ClientUpdateWriter.WriteAsAlpha8(SpaceBrakeRatio);                
                NetManager.ClientUpdateWriter.Write((byte)IsAfterburning);
            }

            NetManager.ClientUpdateWriter.Write(SimulationState.Rotation);

            NetManager.ClientUpdateWriter.WriteAsAlpha8(EngineAccelerationRatio);
            NetManager.ClientUpdateWriter.WriteAsAlpha8((AngularVelocityRatio + 1f) * 0.5f); //Shifts from [-1, 1] to [0, 1]

            if(!IsSuperEntity)
            {
                NetManager.ClientUpdateWriter.WriteAsAlpha8(Statistics.Shield.CurrentRatio);
                NetManager.ClientUpdateWriter.WriteAsAlpha8(Statistics.Hull.CurrentRatio);
                NetManager.ClientUpdateWriter.WriteAsAlpha8(Statistics.Heat.CurrentRatio);
                NetManager.ClientUpdateWriter.WriteAsAlpha8(Statistics.Energy.CurrentRatio);
            }

            // Only projectiles that send periodic updates, outlive the duration threshold and have
            // changed enough are included. The count is written first, then each ID, position and
            // velocity. The sent values are stored as the previous values so the next deltas are
            // measured against what peers received.
            if(NetManager.WritingProjectileUpdate)
            {
                foreach (Projectile projectile in ActiveProjectiles.Values)
                {
                    if (projectile.WritesPeriodicUpdatePacket && projectile.LifetimeRemaining > NetManager.DurationThreshold)
                    {
                        projectile.CalculatePeriodicUpdateDeltas();
                        if (projectile.ShouldWritePeriodicUpdateBasedOnDeltas())
                        {
                            FilteredProjectiles.Add(projectile.ID);
                        }
                    }
                }

                NetManager.ClientUpdateWriter.WriteDynamicUInt(FilteredProjectiles.Count);

                for (int i = 0; i < FilteredProjectiles.Count; i++)
                {
                    Projectile p = ActiveProjectiles[FilteredProjectiles[i]];

                    NetManager.ClientUpdateWriter.Write(p.ID);

                    p.PreviousUpdatePosition = p.Position;
                    NetManager.ClientUpdateWriter.WriteAsHalfVector2(p.Position);

                    p.PreviousUpdateVelocity = p.Velocity;
                    NetManager.ClientUpdateWriter.WriteAsHalfVector2(p.Velocity);
                }

                FilteredProjectiles.Clear();
            }
        }

        /// <summary>
        /// PreviousState takes the state currently on screen and CurrentSmoothing restarts at 0, so
        /// UpdateRemote blends from the displayed state to the new one without a jump.
        /// </summary>
        public override void ReadUpdatePacket(float bestGuessLatency, float packetSendTime, float latency, bool readProjectileUpdate)
        {
            PreviousState = DisplayState;

            CurrentSmoothing = 0f;

            if (!NetManager.Reader.ReadBoolean()) //Attached bool
            {
                HasTeleportedSinceUpdate = NetManager.Reader.ReadBoolean();

                NetManager.Reader.ReadVector2Safe(ref SimulationState.Position);
                NetManager.Reader.ReadHalfVector2Safe(ref SimulationState.Velocity);

                SpaceBrakeRatio = NetManager.ReadAlpha8();
                IsAfterburning = NetManager.Reader.ReadByte();
            }

            NetManager.Reader.ReadSingleSafe(ref SimulationState.Rotation);

            EngineAccelerationRatio = NetManager.ReadAlpha8();
            // Undoes the writer's shift from [0, 1] back to [-1, 1]. For example, a byte value of
            // 0.75 becomes 0.5.
            AngularVelocityRatio = NetManager.ReadAlpha8() * 2f - 1f;

            if(!IsSuperEntity)
            {
                ReadStatUpdate();
            }

            // Desired ratios are rebuilt from the received inputs before prediction, which
            // advances the new state by the estimated latency.
            CalculateSimStateInputs();
            ApplyPrediction(bestGuessLatency);            

            #region Teleport Check

            // After a teleport, all three states take the new state so the ship jumps instead of
            // sliding across the map.
            if (HasTeleportedSinceUpdate)
            {
                PreviousState = SimulationState;
                DisplayState = SimulationState;

                HasTeleportedSinceUpdate = false;
            }

            #endregion
            
            if (readProjectileUpdate)
            {
                ReadProjectileUpdate(packetSendTime, latency);
            }
        }

        /// <summary>
        /// Mirrors the desired-ratio step in UpdateLocalMovement, including the signed squaring of
        /// the turn ratio, so remote copies ease exactly as the owner does.
        /// </summary>
        private void CalculateSimStateInputs()
        {
            SimulationState.DesiredEngineRatio = 0f;
            SimulationState.DesiredAfterburnerRatio = 0f;

            if (Engine != null)
            {
                SimulationState.DesiredEngineRatio = EngineAccelerationRatio;
            }
            
            if (Afterburner != null)
            {
                SimulationState.DesiredAfterburnerRatio = IsAfterburning;
            }
            
            int sign = Math.Sign(AngularVelocityRatio);
            SimulationState.DesiredAngularVelocityRatio = sign * AngularVelocityRatio * AngularVelocityRatio;

            SimulationState.DesiredSpaceBrakeRatio = SpaceBrake != null ? SpaceBrakeRatio : 0f;
        }

        /// <summary>
        /// Reads in shield, hull, heat, energy order to match WriteUpdatePacket, scaling each byte
        /// ratio by its AbsoluteMax.
        /// </summary>
        private void ReadStatUpdate()
        {
            Statistics.Shield.Current = Statistics.Shield.AbsoluteMax * NetManager.ReadAlpha8();
            Statistics.Hull.Current = Statistics.Hull.AbsoluteMax * NetManager.ReadAlpha8();
            Statistics.Heat.Current = Statistics.Heat.AbsoluteMax * NetManager.ReadAlpha8();
            Statistics.Energy.Current = Statistics.Energy.AbsoluteMax * NetManager.ReadAlpha8();
        }

        /// <summary>
        /// Writes the full ship state for a newly joining peer. After ID, Hull.ID, UID and
        /// ClientID, the remaining fields must keep the order ReadCreationPacket reads them in,
        /// starting from Age. Counts are written before their items, so the equipment and buff
        /// loops count with the same test they use when writing.
        /// </summary>
        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        { 
            writer.Write(ID);
            writer.Write(Hull.ID);
            writer.Write(UID);
            writer.Write(ClientID);

            writer.WriteAsHalfSingle(Age);

            writer.Write((byte)Faction.ID);

            NetManager.WriteAsHalfSingle(Statistics.Priority._BaseMax, writer);
            NetManager.WriteAsHalfSingle(Statistics.Hostility._BaseMax, writer);

            NetManager.WriteAsHalfSingle(Leadership, writer);

            writer.Write(MaxLives);
            writer.Write(LivesRemaining);

            writer.Write(IsSuperEntity);

            // The name is sent only when it differs from the template hull's name at this Hull.ID.
            bool isCustomHullName = (string.Compare(Hull.Name, HullManager.Hulls[(int)Hull.ID].Name) != 0);
            writer.Write(isCustomHullName);
            if(isCustomHullName)
            {
                writer.Write(Hull.Name);
            }
                                    
            #region Equip Node Equipment

            // Only the equipment IDs are written, not which node each was in, so the reader
            // re-equips them with automatic node choice.
            ushort equipCount = 0;
            for (int j = 0; j < Hull.EquipNodes.Length; j++)
            {
                for (int k = 0; k < Hull.EquipNodes[j].EquippedObjectIDs.Count; k++)
                {
                    equipCount++;
                }
            }                        

            writer.WriteDynamicUInt(equipCount);
            for (int j = 0; j < Hull.EquipNodes.Length; j++)
            {
                for(int k = 0; k < Hull.EquipNodes[j].EquippedObjectIDs.Count; k++)
                {
                    writer.Write(Hull.EquipNodes[j].EquippedObjectIDs[k]);
                }
            }

            #endregion

            #region Position & Rotation

            // Position and rotation are packed as 16-bit halves, so they lose precision compared
            // with the update packet's full-width position.
            HalfVector2 simPos = new HalfVector2(SimulationState.Position.X, SimulationState.Position.Z);
            writer.Write(simPos.PackedValue);

            HalfSingle simRot = new HalfSingle(SimulationState.Rotation);
            writer.Write(simRot.PackedValue);

            #endregion

            #region Live

            writer.Write((byte)Live);
            
            #endregion


            #region Buffs

            ushort numBuffs = 0;
            for (int i = 0; i < Buffs.Count; i++)
            {
                if (Buffs[i].ShouldWriteCreation())
                {
                    numBuffs++;
                }
            }
            for (int i = 0; i < Debuffs.Count; i++)
            {
                if (Debuffs[i].ShouldWriteCreation())
                {
                    numBuffs++;
                }
            }

            #region Write

            writer.WriteDynamicUInt(numBuffs);

            for (int i = 0; i < Buffs.Count; i++)
            {
                if (Buffs[i].ShouldWriteCreation())
                {
                    Buffs[i].WriteCreationPacketFromWithinEntityCreation(writer);
                }
            }
            for (int i = 0; i < Debuffs.Count; i++)
            {
                if (Debuffs[i].ShouldWriteCreation())
                {
                    Debuffs[i].WriteCreationPacketFromWithinEntityCreation(writer);
                }
            }

            #endregion

            #endregion
            
            #region Projectiles

            // Each projectile's ability ID is written before its data so the reader can create the
            // projectile from that ability.
            writer.WriteDynamicUInt(ActiveProjectiles.Count);
            foreach (Projectile projectile in ActiveProjectiles.Values)
            {
                writer.Write(projectile.AbilityID);
                projectile.WriteCreationPacket(writer);
            }

            #endregion

            #region Gemini Data

            writer.Write(NumBeacons);
            for (int i = 0; i < NumBeacons; i++)
            {
                writer.Write(BeaconTargetUIDS[i]);
            }

            #endregion

            #region Attachments

            writer.Write(!(AttachNode == null));
            if (AttachNode != null)
            {
                writer.Write(AttachNode.OwnerUID);
                writer.Write(AttachNode.Name);
            }
            
            #endregion

            #region Stats

            writer.WriteAsAlpha8(Statistics.Energy.CurrentRatio);
            writer.WriteAsAlpha8(Statistics.Heat.CurrentRatio);
            writer.WriteAsAlpha8(Statistics.Shield.CurrentRatio);
            writer.WriteAsAlpha8(Statistics.Hull.CurrentRatio);

            #endregion

            #region Lifetime Stats

            writer.Write(KillCount);
            writer.Write(StructuresDestroyed);
            writer.Write(ObjectsDestroyed);
            writer.Write(DeathCount);

            writer.WriteAsHalfSingle(DamageDealt);
            writer.WriteAsHalfSingle(HealingDealt);
            
            #endregion

            #region First Processing & Synching

            // Marks the creation as written and asks for a sync, so regular updates follow it.
            HasWrittenCreation = true;
            SynchRequested();
            
            #endregion            
        }

        /// <summary>
        /// Reads a creation packet from just after the header fields, with uid and clientId
        /// supplied by the caller. Age is advanced by half the round-trip time to cover transit;
        /// for example, 10 s with a 0.2 s round trip becomes 10.1 s. References to entities that
        /// may not exist yet, such as buff sources, beacons and attachments, are queued as pending
        /// work.
        /// </summary>
        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientId)
        {
            UID = uid;
            ClientID = clientId;
            

            Age = reader.ReadHalfSingle() + (float)(NetManager.Sender.RoundtripTime.TotalSeconds * .5);

            Faction = FactionManager.Factions[reader.ReadByte()];

            Priority = reader.ReadHalfSingle();
            Hostility = reader.ReadHalfSingle();

            Leadership = reader.ReadHalfSingle();

            MaxLives = reader.ReadByte();
            LivesRemaining = reader.ReadByte();

            #region Kill Any Existing Respawn Timers

            // Unsubscribes any respawn handler left over on an entity that is removed on death.
            if (RemovedFromGameOnDeath)
            {
                EventManager.OnSpawnPulse -= OnSpawnPulse;
            }

            #endregion

            IsSuperEntity = reader.ReadBoolean();

            bool isCustomHullName = reader.ReadBoolean();
            if(isCustomHullName)
            {
                Hull.Name = reader.ReadString();
            }

            #region Equip Node Equipment
                        
            ushort numEquipment = reader.ReadDynamicUInt16();
            for (int j = 0; j < numEquipment; j++)
            {
                // Re-equips each item with automatic node choice, since the writer does not record
                // nodes.
                Equip(EquipmentManager.GetEquipmentByID(reader.ReadUInt16()));
            }            

            #endregion
            
            #region Position & Rotation

            reader.ReadHalfVector2Safe(ref SimulationState.Position);
            reader.ReadHalfSingleSafe(ref SimulationState.Rotation);

            // All three states take the received position and rotation so the ship appears in
            // place without smoothing from the origin.
            PreviousState = SimulationState;
            DisplayState = SimulationState;

            Position2D = SimulationState.Position.ToV2();
            #endregion            

            Live = reader.ReadByte();

            #region Buffs

            PreviousState = SimulationState;
            DisplayState = SimulationState;
            
            ushort numBuffs = reader.ReadDynamicUInt16();
            for (int i = 0; i < numBuffs; i++)
            {
                NetManager.PendingBuffApplies.Add(new PendingBuffApply(this.UID, reader)); //Pending because we don't necessarily have seen the Caster or Subject entity yet.
                                                                                           //Need to apply the stat effects of the buffs after we've seen all entites in the creation packet and can thus guarantee they exist in client
            }
                        
            // The entity is registered before the pending buffs are applied, so that buffs
            // targeting this ship can find it.
            ClientManager.DoUniqueUIDEntityCreationLogic(this);            

            ClientManager.AddEntity(this, false, false);

            #region Now that Creation Packet Is All Read - We Can Apply Buffs
            NetManager.DoPendingBuffApplyLogic();
            
            #endregion
            
            #endregion

            #region Load Projectiles

            ushort numProjectiles = reader.ReadDynamicUInt16();
            for (int i = 0; i < numProjectiles; i++)
            {
                ushort abilityID = reader.ReadUInt16();

                // The projectile is created through this ship's Abilities entry for abilityID, so
                // that ability must already exist on the ship.
                Projectile projectile = Abilities[abilityID].CreateRemoteProjectile();
                projectile.OwnerUID = UID;

                projectile.ReadCreationPacket(reader);
                ClientManager.AddProjectile(projectile);                
            }

            #endregion

            #region Add Pending Temporal Gemini Attachement

            byte numBeacons = reader.ReadByte();
            for (int i = 0; i < numBeacons; i++)
            {
                NetManager.PendingGeminiAttachments.Add(new PendingGeminiAttachment(UID, reader.ReadUInt16()));
            }

            #endregion

            #region Add Pending Attachment

            if (reader.ReadBoolean() == true)
            {
                IsAttached = true;
                // The attachment is queued and the pending list processed at once. IsAttached is
                // set immediately either way.
                NetManager.PendingEntityAttachments.Add(new PendingEntityAttachment(UID, reader.ReadUInt16(), reader.ReadString()));
                NetManager.DoPendingEntityAttachnments();
            }

            #endregion

            #region Final Local Init (Network Transfer, Buff Media, Matrix Recalculations, etc.)

            // Extra setup runs only when this client owns the ship.
            if (ClientID == ClientManager.LocalClientID)
            {
                DoNetworkTransferLogic();
            }
            
            #endregion

            #region Stats

            Statistics.Energy.Current = reader.ReadAlpha8() * Statistics.Energy.AbsoluteMax;
            Statistics.Heat.Current = reader.ReadAlpha8() * Statistics.Heat.AbsoluteMax;
            Statistics.Shield.Current = reader.ReadAlpha8() * Statistics.Shield.AbsoluteMax;
            Statistics.Hull.Current = reader.ReadAlpha8() * Statistics.Hull.AbsoluteMax;

            #endregion

            #region Lifetime Stats

            KillCount = reader.ReadUInt16();
            StructuresDestroyed = reader.ReadUInt16();
            ObjectsDestroyed = reader.ReadUInt16();
            DeathCount = reader.ReadUInt16();

            DamageDealt = reader.ReadHalfSingle();
            HealingDealt = reader.ReadHalfSingle();

            #endregion
        }
        
        /// <summary>
        /// Rotation is sent for free ships and for attached ships whose hull uses no attached
        /// rotation type.
        /// </summary>
        public override bool ShouldWriteRotation()
        {
            return (!this.IsAttached || Hull.AttachedRotType == AttachedRotationType.None);
        }

        public override void SetFactionLogic(Faction oldFaction, Faction newFaction, bool writeData)
        {
            base.SetFactionLogic(oldFaction, newFaction, writeData);

            // Keeps the model's faction and the stream colors in step with the new faction after
            // base handling.
            Hull.Model.CurrentFaction = newFaction.Type;
            Hull.SetStreamTints(newFaction.BrightTint);
        }

        public override void SetUIDLogic(ushort oldUID)
        {
            // Attach nodes are given the new UID before base handling runs.
            foreach (string nodeName in Hull.EntityAttachNodes.Keys)
            {
                Hull.EntityAttachNodes[nodeName].OwnerUID = this.UID;
            }

            base.SetUIDLogic(oldUID);
        }

        public override void SpinOutOfControl(float duration)
        {
            // Adds whole turns of roll: the greater of 1 and the rounded duration ×
            // maneuverability. For example, a duration of 2 with maneuverability 1.3 gives 3
            // turns, or 6π. ZEaseSpeed is then derived from the duration, the new roll and π/6,
            // and the per-frame ease unwinds the roll at that speed.
            ZRotation += Math.Max(1, (int)(duration * Hull.Maneuverability + 0.5f)) * MathHelper.TwoPi;

            ZEaseSpeed = MathUtil.CalculateEaseStiffnessToCompleteEaseOfGivenTimeAndDistance(duration, ZRotation, MathHelper.Pi / 6f);

            // The extra pitch is rounded to whole turns, so it adds full flips and leaves no
            // lasting tilt once the ease settles.
            XRotation += MathUtil.RoundToNearestMultipleOf(MathUtil.CalculateDistanceForEaseToCompleteInGivenTime(Hull.RotationEaseStiffness, duration, MathHelper.Pi / 2f), MathHelper.TwoPi);            
        }

        public override byte GetRank()
        {
            return Hull.Rank;
        }
        public override void SetRank(byte rank)
        {
            Hull.Rank = rank;
        }
        public override Archetype GetArchetype()
        {
            return Hull.Archetype;
        }

        public override void AttachEntity(Entity entity, string nodeName, bool addToClient = false)
        {
            // An unknown node name throws before the base call, so base handling runs only after a
            // successful attach.
            if (Hull.EntityAttachNodes.Keys.Contains(nodeName))
            {
                Hull.EntityAttachNodes[nodeName].AttachEntity(entity);

                AddActiveEntity(entity, addToClient);
            }
            else
            {
                throw new ArgumentException("Node [" + nodeName + "] not found in [" + Hull.Name + "]'s EntityAttachNode Dictionary.");
            }
            base.AttachEntity(entity, nodeName, addToClient);
        }
        public override Entity GetAttachedEntity(string nodeName)
        {
            // Returns null when the node's attached UID is not a registered entity, including
            // after that entity has been removed.
            ushort uid = Hull.EntityAttachNodes[nodeName].AttachedUID;
            if (ClientManager.EByID.Keys.Contains(uid))
            {
                return ClientManager.EByID[uid];
            }
            else
            {
                return null;
            }
        }

        public override Hull GetHull()
        {
            return Hull;
        }
        public override string GetInMessageName()
        {
            return Hull.Name;
        }

        public override void PrepareEntityForRemoval(bool calledLocally = true, bool doMedia = false, BinaryWriter writer = null)
        {
            // Emitters are shut off before base removal runs.
            DeactivateEmitters();
            base.PrepareEntityForRemoval(calledLocally, doMedia, writer);
        }

        public override GameModel GetGameModel()
        {
            return Hull.Model;
        }                
        public override Ray GetSurfaceRay()
        {
            // Picks a random hull triangle when the model has triangle data, and otherwise a
            // random ray on the bounding sphere.
            if(Hull.Model.Triangles != null)
            {
                return Hull.Model.Triangles[ParticleCreator.Rand.Next(Hull.Model.Triangles.Length)].GetRandomSurfaceEmissionData(ref Hull.Model.World, Hull.Model.Scale);
            }
            else
            {
                return MathUtil.GetRandomRayOnSphere(BoundingSphere, ParticleCreator.Rand);
            }
        }
        public override float GetApproximateVolume()
        {
            // Scales the model's unit-size estimates by the radius cubed for volume and squared
            // for area. For example, a radius of 2 gives 8 × RoughVolume.
            return Hull.Model.RoughVolume * BoundingSphere.Radius * BoundingSphere.Radius * BoundingSphere.Radius;
        }
        public override float GetApproximateSurfaceArea()
        {
            return Hull.Model.RoughSurfaceArea * BoundingSphere.Radius * BoundingSphere.Radius;
        }

        /// <summary>
        /// Unequips the movement parts, pulls the heat emitter out of the particle system, and lets
        /// the overload sprite end with its target, since it was created with
        /// DeactivateOnTargetDeath = 0. Every emitter node is marked not live before base disposal
        /// runs.
        /// </summary>
        public override void Dispose()
        {
            UnEquipEngine();
            UnEquipAfterburner();
            UnEquipSpaceBrake();

            if (HeatIndicatorEmitter != null)
            {
                ParticleCreator.RemoveEmitter(HeatIndicatorEmitter);
            }

            if (EnergyIndicatorSprite != null)
            {
                EnergyIndicatorSprite.DeactivateOnTargetDeath = 1;
            }

            int i;
            for (i = 0; i < Hull.EmitterNodes.Length; i++)
            {
                Hull.EmitterNodes[i].Live = 0;
            }

            base.Dispose();
        }

        #endregion
    }    
}
