/*
 * Implements the player-controlled ship. Each local frame, UpdateLocal turns primary-controller
 * input into movement, ability activations and targeting. It then rebuilds the aim-guide vertex
 * buffer from the simulated state and periodically asks allied AI to help against the current
 * target. Targeting has two sources: manual right-stick flicks, which pick the enemy nearest the
 * flick ray, and optional auto-targeting, which scores nearby entities and can also switch to
 * whatever this ship just damaged. RecentTargetUIDs, TargetsCleared and the target timestamps are
 * shared by all these paths. The aim guides live in one VertexPositionColor array with fixed index
 * ranges; positions are rewritten every frame, colours only at init and on faction or aim-mode
 * changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Rumble;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.Gameplay.Entities.Ships
{
    /// <summary>
    /// A ship whose IsPlayerControlled is always true. CloneAsLocal builds the local version with
    /// ability nodes, aim guides and event subscriptions, while Clone builds bare remote copies.
    /// </summary>
    public class PlayerShip : Ship
    {
        /// <summary>
        /// Seconds between automatic AIAttackAssistRequest raises in RequestAssistance.
        /// SetPlayerTarget restarts this count on every new target.
        /// </summary>
        public const float AssistRequestIntervalDefault = 2.5f;

        /// <summary>
        /// Dividing by NumAimGuideHatches + 2 gives 0.1, so the eight hatches sit at 10%, 20%
        /// through 80% of the main aim line and its last fifth has none.
        /// </summary>
        public static int NumAimGuideHatches = 8;
        public static float AimGuideHatchLerpIncrement = 1f/(NumAimGuideHatches + 2);

        /// <summary>
        /// Vertex layout with these constants: 0-5 target line with its two edge lines, 6-9 edge
        /// lines of the main aim line, 10-57 eight six-vertex hatches, 58-59 the main line itself,
        /// 60-77 three six-vertex hit markers, 78-293 the aim circle as three rings of 72 vertices.
        /// The value 72 is two endpoints for each of 36 segments.
        /// </summary>
        protected static readonly int DoubleCircleRes = 36*2;
        protected static readonly int NumAimVertices = 12 + NumAimGuideHatches*6;
        protected static readonly int CircleGuideIndex = NumAimVertices + 18;
        /// <summary>
        /// 12 + 8 × 6 = 60 vertices before the circle parts, plus 216 for three rings of 72 and 18
        /// for three hit markers, gives 294 in all. CircleGuideIndex is therefore 78.
        /// </summary>
        protected static readonly int TotalAimVertices = NumAimVertices + 216 + 18;
        protected static readonly int MainLineBase = NumAimVertices - 2;
        protected static readonly int MainLineEnd = NumAimVertices - 1;

        protected static readonly float AutoTargetInterval = 1f;
        protected static readonly float NoTargetAutoInterval = 1f;
        /// <summary>
        /// Both intervals are 1 second, so this multiplier is 1 and AutoTargetLogic waits the same
        /// second whether or not it already has a usable target.
        /// </summary>
        protected static readonly float AutoTargetNoTargetMultiplier = AutoTargetInterval/NoTargetAutoInterval;
        /// <summary>
        /// Range factor used when acquiring a target. Being below 1, it means an entity must come
        /// closer to be picked than it must stay to be kept by CheckPlayerTargetLost.
        /// </summary>
        protected static readonly float AcquireTargetDistMultiplier = 0.75f;

        /// <summary>
        /// World length of the main aim line before ScaleMultiplier. At scale 1 the 0.1 hatch step
        /// puts hatches every 250 units, the same as AimGuideHatchDistance.
        /// </summary>
        public const float AimGuideLength = 2500;
        public const float AimGuideHatchDistance = 250f;
        public const float AimGuideHatchLength = 7f;

        public const int AimGuideCircleResolution = 36;
        /// <summary>
        /// The radius is multiplied by ScaleMultiplier. AimGuideCircleAngVel is radians per second
        /// of total elapsed game time and sets how fast the hit markers spin.
        /// </summary>
        public const float AimGuideCircleRadius = 25f;
        public const int AimGuideCircleHashes = 3;
        public const float AimGuideCircleHashLength = 7f;
        public const float AimGuideCircleAngVel = 2.5f;

        /// <summary>
        /// Indexed by (byte)ButtonType; each node pairs one controller button with the ability
        /// slotted on it.
        /// </summary>
        public AbilityNode[] PrimaryAbilityNodes;

        /// <summary>
        /// Last flick direction, stored after AcquirePlayerTarget flips its Y. The next flick is
        /// compared against it to decide whether the recent-target list is reset.
        /// </summary>
        protected Vector2 LastTargetFlickDirection;

        /// <summary>
        /// Time accumulated by RequestAssistance since the last assist request or target change.
        /// </summary>
        public float AssistRequestElapsed = 0f;

        /// <summary>
        /// While true, UpdateTargetLogicWithoutInput keeps running AutoTargetLogic, so a
        /// better-scored entity can replace the target. TimeOfLastAutoTarget uses
        /// TotalElapsedGameTimeSeconds, whereas TimeOfLastTargetAcquire uses TotalGameTimeSeconds.
        /// </summary>
        public bool TargetWasAutoTargetted = false;
        public float TimeOfLastAutoTarget = 0f;

        /// <summary>
        /// Offset from Position2D to the centre of the mouse aim circle and its hit markers. Spawn
        /// resets it to AimGuideHatchDistance along the facing direction.
        /// </summary>
        public Vector2 MouseAimOffset = Vector2.Zero;

        /// <summary>
        /// Precomputed rotation steps for MathUtil.RotateVector2: 10 degrees (360/36) between
        /// circle segment endpoints and 120 degrees (360/3) between hit markers.
        /// </summary>
        protected float AGCircleCos = (float)Math.Cos(MathHelper.ToRadians(360f/AimGuideCircleResolution));
        protected float AGCircleSin = (float)Math.Sin(MathHelper.ToRadians(360f/AimGuideCircleResolution));
        protected float AGCircleHashCos = (float)Math.Cos(MathHelper.ToRadians(360f/AimGuideCircleHashes));
        protected float AGCircleHashSin = (float)Math.Sin(MathHelper.ToRadians(360f/AimGuideCircleHashes));

        public override bool IsPlayerControlled
        {
            get { return true; }
        }
        
        private bool _RemoveRequested;
        public override bool RemoveRequested
        {
            get { return _RemoveRequested; }
            set { _RemoveRequested = value; }
        }

        public List<ushort> RecentTargetUIDs = new List<ushort>(); // UIDs of recent targets. Prevents repeated cycling between two targets.
        protected int TargetsCleared = 1; // True if last target was cleared, meaning the next fresh target should clear RecentTargetUIDs
        /// <summary>
        /// Scratch list reused by AutoTargetLogic. GetTargetable fills it with candidate UIDs, and
        /// it is cleared after each scoring pass.
        /// </summary>
        public List<ushort> AutoTargetable = new List<ushort>();

        /// <summary>
        /// PvP counters updated in OnKill: PlayersDefeated on the killer, DefeatsByPlayers on the
        /// killed PlayerShip.
        /// </summary>
        public ushort PlayersDefeated = 0;
        public ushort DefeatsByPlayers = 0;

        /// <summary>
        /// Creates a fresh Statistics object and raises its maximum hull, mass and maneuverability
        /// by the hull's values. No ability nodes are created and no events are subscribed here.
        /// </summary>
        public PlayerShip(Hull hull):
            base(hull)
        {
            Statistics = new Statistics();
            Statistics.Hull.Max += hull.Integrity;
            Statistics.Mass.Max += hull.Mass;
            Statistics.Manueverability.Max += hull.Maneuverability;
        }

        /// <summary>
        /// Used by Clone for ships of other clients. It passes isLocal through to the base and sets
        /// MaxLives to 0, without nodes, aim guides or subscriptions.
        /// </summary>
        protected PlayerShip(Hull _hull, int isLocal, ushort _id):
            base(_hull, isLocal, _id)
        {
            MaxLives = 0;
        }

        /// <summary>
        /// Local-ship constructor used by CloneAsLocal, which tells the base the ship is local (1).
        /// Order matters: nodes must exist before anything is slotted. Slotting also follows
        /// equipping, because SlotPrimaryAbility rejects any ability whose ID is not yet a key of
        /// Abilities.
        /// </summary>
        protected PlayerShip(Hull _hull, AbilityNode[] primaryAbilityNodes, ushort _id):
            base(_hull, 1, _id)
        {
            InitAbilityNodes();

            // The shared reticle is pointed at this ship before any target is set on it.
            UIManager.TargetReticle.SetOwner(this);

            // Equips every object ID listed on each of the hull's equip nodes, looked up by ID in
            // EquipmentManager.EquipmentByID.
            for (int i = 0; i < _hull.EquipNodes.Length; i++)
            {
                for (int j = 0; j < _hull.EquipNodes[i].EquippedObjectIDs.Count; j++)
                {
                    Equip(EquipmentManager.EquipmentByID[(int)_hull.EquipNodes[i].EquippedObjectIDs[j]]);
                }
            }

            // Copies bindings from the passed nodes by button type; nodes without an ability are
            // skipped.
            for (int i = 0; i < primaryAbilityNodes.Length; i++)
            {
                if (primaryAbilityNodes[i].Ability != null)
                {
                    SlotPrimaryAbility(primaryAbilityNodes[i].Ability, primaryAbilityNodes[i].Button.Type);
                }
            }

            // Runs after the copied bindings, so archetype and sage abilities end up on the
            // right-stick flick and right-stick button nodes even if other bindings were copied
            // there.
            DoAutomaticBindingLogic();

            // Subscribed only in this constructor and removed in Dispose. Without that removal,
            // the event would keep calling this ship's handler after it is disposed.
            EventManager.OnDealDirectDamage += OnDealDirectDamage;

            InitAimGuides();

            // Keeps node buttons in step with controller swaps and refreshes aim-guide colours on
            // rotation mode changes; both are unsubscribed in Dispose.
            InputManager.PrimaryControllerChanged += PrimaryControllerChanged;
            InputManager.RotationModeHasChanged += RotationModeChanged;
        }

        /// <summary>
        /// Creates 30 nodes, with node i bound to ButtonArray[i]. The controller's ButtonArray
        /// needs at least 30 entries, and index i has to equal (byte)ButtonType for the slot
        /// methods to reach the right node.
        /// </summary>
        public virtual void InitAbilityNodes()
        {
            int numAbilNodes = 30;
            PrimaryAbilityNodes = new AbilityNode[numAbilNodes];
            for (int i = 0; i < PrimaryAbilityNodes.Length; i++)
            {
                PrimaryAbilityNodes[i] = new AbilityNode(InputManager.PrimaryController.Buttons.ButtonArray[i]);
            }
        }

        /// <summary>
        /// Allocates all 294 vertices once; afterwards UpdateAimGuides only rewrites positions and
        /// the tint methods only rewrite colours.
        /// </summary>
        protected virtual void InitAimGuides()
        {
            AimGuideVertices = new VertexPositionColor[TotalAimVertices];

            DefaultAimGuideInit();
        }

        protected void DefaultAimGuideInit()
        {
            AimGuideVertices[0].Color = Color.Black;
            AimGuideVertices[1].Color = Color.Black;
            AimGuideVertices[2].Color = Color.Black;
            AimGuideVertices[3].Color = Color.Black;
            AimGuideVertices[4].Color = DrawUtil.TargetReticleGreen;
            AimGuideVertices[5].Color = DrawUtil.TargetReticleGreen;
            AimGuideVertices[6].Color = Color.Black;
            AimGuideVertices[7].Color = Color.Transparent;
            AimGuideVertices[8].Color = Color.Black;
            AimGuideVertices[9].Color = Color.Transparent;

            // The main-line vertices start with all colour channels zero, so only alpha is set
            // here: 255 at the base and 0 at the end. Their RGB comes from
            // SetAimGuideColorToFaction.
            AimGuideVertices[MainLineBase].Color.A = 255;
            AimGuideVertices[MainLineEnd].Color.A = 0;

            float lerpTemp = 0f;
            // Hatch k (k = 0..7) gets alpha 255 − 255 × 0.1k, truncated to a byte, for example
            // 255, about 229, about 204, down to about 76 for the eighth. All six vertices of a
            // hatch share that alpha, while their RGB stays black until tinted.
            for (int i = 10; i < NumAimVertices - 2; i += 6)
            {
                AimGuideVertices[i].Color.A = (byte)(AimGuideVertices[MainLineBase].Color.A - (AimGuideVertices[MainLineBase].Color.A - AimGuideVertices[MainLineEnd].Color.A) * lerpTemp);
                AimGuideVertices[i + 1].Color.A = AimGuideVertices[i].Color.A;
                AimGuideVertices[i + 2].Color.A = AimGuideVertices[i].Color.A;
                AimGuideVertices[i + 3].Color.A = AimGuideVertices[i].Color.A;
                AimGuideVertices[i + 4].Color.A = AimGuideVertices[i].Color.A;
                AimGuideVertices[i + 5].Color.A = AimGuideVertices[i].Color.A;

                lerpTemp += AimGuideHatchLerpIncrement;
            }
            
            // Hit markers and circle start black. SetAimGuideColorToFaction later tints them or
            // makes them transparent, depending on the aim mode.
            for (int i = NumAimVertices; i < TotalAimVertices; i++)
            {
                AimGuideVertices[i].Color = Color.Black;
            }
        }

        /// <summary>
        /// Binds every archetype ability to the right-stick flick node and every sage ability to
        /// the right-stick button node. If several abilities of one kind exist, the last one
        /// visited holds the node.
        /// </summary>
        public virtual void DoAutomaticBindingLogic(HullTemplateData data = null)
        {
            foreach (Ability ability in Abilities.Values)
            {
                if (ability.Type == AbilityType.Archetype)
                {
                    SlotPrimaryAbility(ability, ButtonType.RightStickFlick);
                }
                else if (ability.IsSageAbility)
                {
                    SlotPrimaryAbility(ability, ButtonType.RightStickButton);
                }
            }
        }

        /// <summary>
        /// Buffs and statistics refresh before movement and abilities use them. DisplayState is
        /// copied from SimulationState before the aim guides are rebuilt, and the assist request
        /// runs last so it sees the target chosen this frame.
        /// </summary>
        public override void UpdateLocal()
        {
            /// Statistics / Generic Entity Property changes
            UpdateBuffs();
            Statistics.Update();
            
            /// Movement
            if (InputManager.PrimaryControllerHasFocus)
            {
                float rotation = InputManager.PrimaryController.ThumbSticks.Left.X;
                // Gamepad steering passes through CalculateSteerRotation, which also updates
                // InputManager.PrimaryRotation by ref. Keyboard and mouse use the stick X value as
                // it is.
                if (InputManager.PrimaryController.Index != SPlayerIndex.KeyboardAndMouse)
                {
                    rotation = InputManager.CalculateSteerRotation(rotation, ref InputManager.PrimaryRotation);
                }
                // Twin-stick mode replaces the steering value. The left stick, with Y negated,
                // gives a desired heading, and RotateToDirection turns that into a signed turn
                // fraction in [-1, 1].
                if (InputManager.PrimaryController.TwinStickRotation)
                {

                    rotation = RotateToDirection(new Vector2(InputManager.PrimaryController.ThumbSticks.Left.X, -InputManager.PrimaryController.ThumbSticks.Left.Y));
                }
                float engine = InputManager.PrimaryController.Triggers.Right;
                // Holding RB both passes boost = 1 and forces the engine value to full thrust.
                int boost = (int)InputManager.PrimaryController.Buttons.RB.Current;
                if (boost == 1)
                {
                    engine = 1f;
                }
                UpdateLocalMovement(engine, rotation, InputManager.PrimaryController.Triggers.Left, boost);

                UpdateLocalPlayerAbilityActivations();
                UpdateTargetLogic();
            }
            else
            {
                UpdateLocalMovement(InputManager.PrimaryController.Triggers.Right, 0, InputManager.PrimaryController.Triggers.Left, (int)InputManager.PrimaryController.Buttons.RB.Current);
                UpdateTargetLogicWithoutInput();
            }

            UpdateAbilityLogic();
            UpdateActiveProjectileLifetimes();

            DisplayState = SimulationState;
            UpdateAimGuides();

            RequestAssistance(false);
        }

        /// <summary>
        /// Returns 0 when there is no engine, or when the stick is inside a dead zone of radius 0.5
        /// (squared length below 0.25). Otherwise it predicts where the nose will point once the
        /// current turning has eased out, and returns a turn fraction proportional to the angle
        /// still left.
        /// </summary>
        protected float RotateToDirection(Vector2 direction)
        {
            if (Engine == null)
            {
                return 0f;
            }
            float result = 0f;
            float speed = direction.X * direction.X + direction.Y * direction.Y;
            if (speed < 0.25f)
            {
                return result;
            }
            // Despite its name, this holds the stick length; dividing by it normalizes direction.
            float speedReciprocal = (float)Math.Sqrt(speed);
            direction.X = direction.X / speedReciprocal;
            direction.Y = direction.Y / speedReciprocal;

            int ccw = 0;

            float maxAngRad = Statistics.AngularVelocity.Max * Statistics.Manueverability.Max;

            // The angle still covered while the angular velocity ratio eases to Epsilon, signed
            // like that ratio and converted to radians by maxAngRad. Predict is the facing rotated
            // by −2 × that angle, so turning already under way is counted before deciding.
            float ang = Math.Sign(SimulationState.AngularVelocityRatio) * MathUtil.CalculateDistanceForEaseToCompleteInGivenTime2(AngularVelocityRatioEaseSpeed, SimulationState.AngularVelocityRatio, MathUtil.Epsilon);
            ang *= maxAngRad;

            Vector2 predict = MathUtil.RotateVector2(SimulationState.FaceDirection, -ang * 2f);
            float dot = predict.X * direction.X + predict.Y * direction.Y;

            // When the prediction is already within the CosEighthDegree cone of the goal, result
            // stays 0 and the ship stops steering.
            if (dot < MathUtil.CosEighthDegree)
            {
                // Rotating the prediction by one small step and checking whether the dot product
                // grows tells on which side the goal lies. A larger dot after the step gives ccw =
                // 1.
                Vector2 right = MathUtil.RotateVector2(predict, MathUtil.CosEighthDegree, MathUtil.SinEighthDegree);
                float rightDot = right.X * direction.X + right.Y * direction.Y;

                if (rightDot > dot)
                {
                    ccw = 1;
                }
                else
                {
                    ccw = -1;
                }

                // Example: 0.5 rad left with maxAngRad 2 gives 0.25. With maxAngRad 0 the Epsilon
                // divisor drives the ratio to the clamp limit 1.
                result = ccw * MathHelper.Clamp(MathUtil.Acos(dot)/Math.Max(maxAngRad, MathUtil.Epsilon), 0f, 1f);
            }

            return result;
        }

        /// <summary>
        /// Gives every owned ability its per-frame chance to read controller input.
        /// </summary>
        protected virtual void UpdateLocalPlayerAbilityActivations()
        {
            IEnumerable<ushort> keys = Abilities.Keys;
            
            foreach (ushort key in keys)
            {
                Abilities[key].UpdateLocalPlayerActivation();
            }
        }

        /// <summary>
        /// Writes positions only, since colours persist from the init and tint methods. The ship's
        /// base comes from SimulationState, the target's from its Position2D, and nothing happens
        /// if the vertex array was never allocated.
        /// </summary>
        public virtual void UpdateAimGuides()
        {
            if (AimGuideVertices == null)
            {
                return;
            }

            /// Target hit guides
            if (TargetUID != 0)
            {
                Entity e = ClientManager.EByID[TargetUID];

                Vector2 dir = new Vector2();
                dir.X = e.Position2D.X - Position2D.X;
                dir.Y = e.Position2D.Y - Position2D.Y;
                // Epsilon keeps the division finite when the ship sits on its target. Multiplying
                // dir by dist again puts vertex 5 at the target's position.
                float dist = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) + MathUtil.Epsilon;
                dir.X = dir.X/dist;
                dir.Y = dir.Y/dist;
                Vector2 targetPerp = MathUtil.WorldSpaceOffsetEquivalentToTruePixelOffset(new Vector2(dir.Y, -dir.X));
                // Vertices 0-5 share the reticle's current alpha, so the target line fades with
                // it. It is 0 when no reticle exists.
                byte alpha = UIManager.TargetReticle != null ? UIManager.TargetReticle.GetAlpha() : (byte)0;

                AimGuideVertices[4].Position.X = SimulationState.Position.X;
                AimGuideVertices[4].Position.Z = SimulationState.Position.Z;
                AimGuideVertices[4].Color.A = alpha;
                AimGuideVertices[5].Position.X = SimulationState.Position.X + dir.X * dist;
                AimGuideVertices[5].Position.Z = SimulationState.Position.Z + dir.Y * dist;
                AimGuideVertices[5].Color.A = alpha;

                AimGuideVertices[0].Position.X = AimGuideVertices[4].Position.X + targetPerp.X;
                AimGuideVertices[0].Position.Z = AimGuideVertices[4].Position.Z + targetPerp.Y;
                AimGuideVertices[0].Color.A = alpha;
                AimGuideVertices[1].Position.X = AimGuideVertices[5].Position.X + targetPerp.X;
                AimGuideVertices[1].Position.Z = AimGuideVertices[5].Position.Z + targetPerp.Y;
                AimGuideVertices[1].Color.A = alpha;
                AimGuideVertices[2].Position.X = AimGuideVertices[4].Position.X - targetPerp.X;
                AimGuideVertices[2].Position.Z = AimGuideVertices[4].Position.Z - targetPerp.Y;
                AimGuideVertices[2].Color.A = alpha;
                AimGuideVertices[3].Position.X = AimGuideVertices[5].Position.X - targetPerp.X;
                AimGuideVertices[3].Position.Z = AimGuideVertices[5].Position.Z - targetPerp.Y;
                AimGuideVertices[3].Color.A = alpha;
            }
            else
            {
                // Without a target, all six vertices collapse onto the ship, leaving those lines
                // with zero length.
                for (int i = 0; i <= 5; i++)
                {
                    AimGuideVertices[i].Position = SimulationState.Position;
                }
            }

            /// Aim guides
            Vector2 tangent = new Vector2(SimulationState.FaceDirection.Y, -SimulationState.FaceDirection.X);
            // The tangent is FaceDirection turned 90 degrees. The main line runs from the ship
            // along the facing for AimGuideLength × ScaleMultiplier, for example 2500 × 1.2 = 3000
            // world units.
            AimGuideVertices[MainLineBase].Position.X = SimulationState.Position.X;
            AimGuideVertices[MainLineBase].Position.Z = SimulationState.Position.Z;

            float len = AimGuideLength * ScaleMultiplier;
            AimGuideVertices[MainLineEnd].Position.X = SimulationState.Position.X + SimulationState.FaceDirection.X * len;
            AimGuideVertices[MainLineEnd].Position.Z = SimulationState.Position.Z + SimulationState.FaceDirection.Y * len;

            Vector2 perp = MathUtil.WorldSpaceOffsetEquivalentToTruePixelOffset(tangent);
            AimGuideVertices[6].Position.X = AimGuideVertices[MainLineBase].Position.X + perp.X;
            AimGuideVertices[6].Position.Z = AimGuideVertices[MainLineBase].Position.Z + perp.Y;
            AimGuideVertices[7].Position.X = AimGuideVertices[MainLineEnd].Position.X + perp.X;
            AimGuideVertices[7].Position.Z = AimGuideVertices[MainLineEnd].Position.Z + perp.Y;

            AimGuideVertices[8].Position.X = AimGuideVertices[MainLineBase].Position.X - perp.X;
            AimGuideVertices[8].Position.Z = AimGuideVertices[MainLineBase].Position.Z - perp.Y;
            AimGuideVertices[9].Position.X = AimGuideVertices[MainLineEnd].Position.X - perp.X;
            AimGuideVertices[9].Position.Z = AimGuideVertices[MainLineEnd].Position.Z - perp.Y;

            Vector2 lerpTemp = new Vector2();
            float intervalTemp = AimGuideHatchLerpIncrement;

            // Each hatch spans from +7 to −7 along the tangent, 14 units across, centred on the
            // main line.
            float hatchLength = -7;
            Vector3 tempPos1 = new Vector3();
            Vector3 tempPos2 = new Vector3();

            // The facing converted like the tangent offsets above. Vertices i+2 to i+5 are the
            // hatch endpoints shifted forward and back by it, giving the hatch its black outline.
            Vector2 semiPerp = MathUtil.WorldSpaceOffsetEquivalentToTruePixelOffset(SimulationState.FaceDirection);

            // intervalTemp runs 0.1, 0.2 … 0.8 over the eight passes (i = 10, 16 … 52).
            for (int i = 10; i < NumAimVertices - 2; i += 6)
            {
                lerpTemp.X = MathHelper.Lerp(AimGuideVertices[MainLineBase].Position.X, AimGuideVertices[MainLineEnd].Position.X, intervalTemp);
                lerpTemp.Y = MathHelper.Lerp(AimGuideVertices[MainLineBase].Position.Z, AimGuideVertices[MainLineEnd].Position.Z, intervalTemp);

                AimGuideVertices[i].Position.X = lerpTemp.X + tangent.X * AimGuideHatchLength;
                AimGuideVertices[i].Position.Z = lerpTemp.Y + tangent.Y * AimGuideHatchLength;

                AimGuideVertices[i + 1].Position.X = lerpTemp.X + tangent.X * hatchLength;
                AimGuideVertices[i + 1].Position.Z = lerpTemp.Y + tangent.Y * hatchLength;

                // Add the hatch quad
                tempPos1 = AimGuideVertices[i].Position;
                tempPos2 = AimGuideVertices[i + 1].Position;

                AimGuideVertices[i + 2].Position.X = tempPos1.X + semiPerp.X;
                AimGuideVertices[i + 2].Position.Z = tempPos1.Z + semiPerp.Y;

                AimGuideVertices[i + 3].Position.X = tempPos2.X + semiPerp.X;
                AimGuideVertices[i + 3].Position.Z = tempPos2.Z + semiPerp.Y;

                AimGuideVertices[i + 4].Position.X = tempPos1.X - semiPerp.X;
                AimGuideVertices[i + 4].Position.Z = tempPos1.Z - semiPerp.Y;

                AimGuideVertices[i + 5].Position.X = tempPos2.X - semiPerp.X;
                AimGuideVertices[i + 5].Position.Z = tempPos2.Z - semiPerp.Y;

                intervalTemp += AimGuideHatchLerpIncrement;
            }

            // Runs last; it writes positions only while the mouse aim guide is shown.
            UpdateAimCircle();
        }

        /// <summary>
        /// Places the three hit markers and the 36-segment circle around Position2D +
        /// MouseAimOffset. When the mouse guide is off, nothing is written and these vertices keep
        /// old positions, hidden by the transparent colours from SetAimGuideColorToFaction.
        /// </summary>
        protected void UpdateAimCircle()
        {
            if (ShowMouseAimGuide())
            {
                /// Mouse Hit Markers
                int vQueue;
                // Each hit marker is a radial tick from 18 to 32 units (times ScaleMultiplier) out
                // from the centre.
                float vertexDist = ScaleMultiplier * 32;
                float vertexDist2 = ScaleMultiplier * 18;
                // The starting angle grows with total elapsed time at 2.5 rad/s. After each marker
                // dirTemp turns 120 degrees, so the three stay evenly spaced while spinning.
                float aimHashOffset = ClientManager.TotalElapsedGameTimeSeconds * AimGuideCircleAngVel;
                Vector2 dirTemp = new Vector2((float)Math.Cos(aimHashOffset), (float)Math.Sin(aimHashOffset));
                Vector2 tanTemp;
                tanTemp = new Vector2();
                Vector2 finalMouseAimOffset = MouseAimOffset + Position2D;

                /// The actual hit markers
                for (int i = NumAimVertices; i < CircleGuideIndex; i += 6)
                {
                    vQueue = i;
                    tanTemp = MathUtil.WorldSpaceOffsetEquivalentToTruePixelOffset(new Vector2(dirTemp.Y, -dirTemp.X));

                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + dirTemp.X * vertexDist;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + dirTemp.Y * vertexDist;
                    vQueue++;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + dirTemp.X * vertexDist2;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + dirTemp.Y * vertexDist2;
                    vQueue++;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + dirTemp.X * vertexDist + tanTemp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + dirTemp.Y * vertexDist + tanTemp.Y;
                    vQueue++;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + dirTemp.X * vertexDist2 + tanTemp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + dirTemp.Y * vertexDist2 + tanTemp.Y;
                    vQueue++;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + dirTemp.X * vertexDist - tanTemp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + dirTemp.Y * vertexDist - tanTemp.Y;
                    vQueue++;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + dirTemp.X * vertexDist2 - tanTemp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + dirTemp.Y * vertexDist2 - tanTemp.Y;

                    dirTemp = MathUtil.RotateVector2(dirTemp, AGCircleHashCos, AGCircleHashSin);
                }

                Vector2 currCircleDir;
                Vector2 dirPerp;

                // Each pass writes one segment: start at i and end at i+1 on the middle ring, with
                // the same endpoints pushed outward at +72 and inward at +144. The end direction
                // is the start turned 10 degrees, so 36 passes (i = 78 to 148) close the circle.
                float aimCircleRadius = ScaleMultiplier * AimGuideCircleRadius;
                currCircleDir = Vector2.UnitX;
                dirPerp = MathUtil.WorldSpaceOffsetEquivalentToTruePixelOffset(currCircleDir);
                for (int i = CircleGuideIndex; i < CircleGuideIndex + DoubleCircleRes; i += 2)
                {
                    vQueue = i;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + currCircleDir.X * aimCircleRadius;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + currCircleDir.Y * aimCircleRadius;

                    vQueue += DoubleCircleRes;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + currCircleDir.X * aimCircleRadius + dirPerp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + currCircleDir.Y * aimCircleRadius + dirPerp.Y;

                    vQueue += DoubleCircleRes;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + currCircleDir.X * aimCircleRadius - dirPerp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + currCircleDir.Y * aimCircleRadius - dirPerp.Y;

                    currCircleDir = MathUtil.RotateVector2(currCircleDir, AGCircleCos, AGCircleSin);
                    dirPerp = MathUtil.WorldSpaceOffsetEquivalentToTruePixelOffset(currCircleDir);

                    vQueue = i + 1;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + currCircleDir.X * aimCircleRadius;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + currCircleDir.Y * aimCircleRadius;

                    vQueue += DoubleCircleRes;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + currCircleDir.X * aimCircleRadius + dirPerp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + currCircleDir.Y * aimCircleRadius + dirPerp.Y;

                    vQueue += DoubleCircleRes;
                    AimGuideVertices[vQueue].Position.X = finalMouseAimOffset.X + currCircleDir.X * aimCircleRadius - dirPerp.X;
                    AimGuideVertices[vQueue].Position.Z = finalMouseAimOffset.Y + currCircleDir.Y * aimCircleRadius - dirPerp.Y;
                }
            }
        }

        /// <summary>
        /// A fresh modified right-stick flick picks a target in its direction, and releasing
        /// LB_RightStick clears the target. The input-free checks then run either way.
        /// </summary>
        protected override void UpdateTargetLogic()
        {
            if (InputManager.PrimaryController.Buttons.ModRightStickFlick.State == ButtonWrapperState.JustPressed)
            {
                // Direction is passed by ref, so the Y flip inside AcquirePlayerTarget is written
                // back into the controller's stored flick direction.
                AcquirePlayerTarget(ref InputManager.PrimaryController.Buttons.ModRightStickFlick.Direction);
            }

            if (InputManager.PrimaryController.Buttons.LB_RightStick.State == ButtonWrapperState.JustReleased)
            {
                ClearPlayerTarget();
            }

            UpdateTargetLogicWithoutInput();
        }

        protected void UpdateTargetLogicWithoutInput()
        {
            // Auto-targeting runs with no target, with an auto-picked target, or when the target
            // is ignored by AI. A manually flicked target that is not ignored by AI is never
            // replaced here. The Keys.Contains check keeps the indexer from running on a UID
            // absent from EByID.
            if (TargetUID == 0 || TargetWasAutoTargetted || (ClientManager.EByID.Keys.Contains(TargetUID) && ClientManager.EByID[TargetUID].IgnoredByAI))
            {
                AutoTargetLogic();
            }

            // Once TargetResetTime has passed since the last acquisition, the recent list is reset
            // a single time, because TargetsCleared then stays 1 until the next SetPlayerTarget.
            if (TargetsCleared == 0 && ClientManager.TotalGameTimeSeconds - TimeOfLastTargetAcquire > TargetResetTime)
            {
                ClearRecentTargets();
            }

            // A lost or absent target hides the reticle by setting it to UID 0.
            if (CheckPlayerTargetLost() == 1)
            {
                UIManager.TargetReticle.SetTarget(0);
            }
        }

        /// <summary>
        /// Does nothing unless the "Auto Targeting" option is "On", and runs at most once per
        /// AutoTargetInterval. It scores each UID GetTargetable returns within MaxTargetDistance
        /// and keeps the highest weight above 0. The first of equal weights wins, and
        /// GetTargetWeight's −1 rejection can never win.
        /// </summary>
        protected void AutoTargetLogic()
        {
            if (OptionsManager.Strings["Game"]["Auto Targeting"] != "On")
            {
                return;
            }
            // Because of the || short circuit, the EByID lookup only happens when TargetUID is
            // nonzero.
            if ((ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastAutoTarget) * (TargetUID == 0 || ClientManager.EByID[TargetUID].IgnoredByAI ? AutoTargetNoTargetMultiplier : 1f) > AutoTargetInterval)
            {
                ClientManager.GetTargetable(AutoTargetable, this, MaxTargetDistance);
                ushort bestEntity = 0;
                float bestRank = 0f;
                float outRank;
                for (int i = 0; i < AutoTargetable.Count; i++)
                {
                    outRank = GetTargetWeight(ClientManager.EByID[AutoTargetable[i]]);
                    if (outRank > bestRank)
                    {
                        bestRank = outRank;
                        bestEntity = AutoTargetable[i];
                    }
                }
                if (bestEntity != 0)
                {
                    SetPlayerTarget(bestEntity, true);
                }
                // The timer restarts even when nothing was chosen, so an empty scan waits a full
                // interval before retrying.
                TimeOfLastAutoTarget = ClientManager.TotalElapsedGameTimeSeconds;
                AutoTargetable.Clear();
            }
        }

        /// <summary>
        /// Multiplies independent factors into one score. It returns −1 for entities ignored by AI
        /// or outside the 0.75 acquisition range of TargetLostBasedOnPosAndOrient.
        /// </summary>
        protected float GetTargetWeight(Entity target)
        {
            if(target.IgnoredByAI || TargetLostBasedOnPosAndOrient(target, AcquireTargetDistMultiplier))
            {
                return -1f;
            }

            Vector2 interceptOffset = new Vector2();
            // Distance is measured to where the target would be met when chased at this ship's top
            // speed, not to where it is now.
            interceptOffset = MathUtil.GetInterceptOffset(GetTopSpeed() + MathUtil.Epsilon, Position2D, target.Position2D, target.Velocity2D, 180.0f);

            Vector2 disp = new Vector2();
            disp.X = target.Position2D.X + interceptOffset.X - Position2D.X;
            disp.Y = target.Position2D.Y + interceptOffset.Y - Position2D.Y;
            
            float stealthAmount = 0;
            stealthAmount = StealthAmountOf(target.UID);
            // Distance is normalized by MaxTargetDistance and capped at 1, and stealth pulls it
            // toward 1. Example: dist 0.4 with no stealth gives 1.1; with stealth 0.5, dist
            // becomes 0.7 and the weight 0.8. The range spans 1.5 close to 0.5 far.
            float dist = (float)Math.Sqrt(disp.X * disp.X + disp.Y * disp.Y) * Entity.MaxTargetDistanceReciprocal;
            dist = Math.Min(1f, dist);
            float distWeight = MathHelper.Lerp(0.5f, 1.5f, (1f - MathHelper.Lerp(dist, 1f, stealthAmount)));

            // Damaged, high-priority targets score higher. For example, Priority 2 with
            // InverseHPRatio 0.5 gives 1 + 0.5 × 2^1.8 (about 3.48) × 0.1525, about 1.27.
            float healthRatioWeight = 1f + target.InverseHPRatio * (float)Math.Pow(target.Priority, 1.8f) * 0.1525f;

            float penalty = 1f;
            // Occlusion only counts while the intercept point is within max range. The occlusion
            // ratio is capped at 1 before it is scaled by TargetResetTime.
            if (dist < 1f)
            {
                penalty = 1f - Math.Min(1f, ClientManager.GetTotalOcclusionToTarget(this, target.Position2D, target.Velocity2D)*AIShip.MaxOcclusionAmountReciprocal)*TargetResetTime;
            }

            // disp is reused for the current offset, not the intercept one; vecSpeed holds that
            // distance plus Epsilon.
            disp.X = target.Position2D.X - Position2D.X;
            disp.Y = target.Position2D.Y - Position2D.Y;
            float vecSpeed = (float)Math.Sqrt(disp.X * disp.X + disp.Y * disp.Y) + MathUtil.Epsilon;
            disp.X = disp.X / vecSpeed;
            disp.Y = disp.Y / vecSpeed;
            // Facing weight: 1.7 dead ahead, 1.0 abeam, 0.3 directly behind.
            float angleLerp = MathHelper.Lerp(0.3f, 1.7f, (1f + disp.X*SimulationState.FaceDirection.X + disp.Y*SimulationState.FaceDirection.Y) * 0.5f);

            // Range weight from the current distance: 1.6 at zero range, falling to 0.4 at
            // MaxTargetDistance and beyond.
            float rangweWeight = MathHelper.Lerp(0.4f, 1.6f, 1f - Math.Min(1f, vecSpeed*Entity.MaxTargetDistanceReciprocal));

            // The current target keeps its place unless another entity scores over 1.65 times as
            // high on the remaining factors.
            float targettedBonus = (target.UID == TargetUID) ? 1.65f : 1f;

            // Entities that are not playable archetypes and have an owner that is not a super
            // entity are scaled by EngineRatioEaseSpeed; all others by 1.
            float speedRatio = (!target.IsPlayableArchetype() && target.UIDofOwner != 0 && !ClientManager.EByID[target.UIDofOwner].IsSuperEntity) ? EngineRatioEaseSpeed : 1f;

            // Each beacon on the target adds 0.5, so two beacons give 2.0.
            float beaconWeight = 1f + GetNumberOfBeaconsOnTarget(target.UID)*0.5f;

            return distWeight * (float)Math.Pow(target.Priority, 0.725f) * healthRatioWeight * penalty * angleLerp * rangweWeight * targettedBonus * speedRatio * beaconWeight;
        }
        
        /// <summary>
        /// Picks the enemy nearest the flick ray. Among eligible enemies in front of the flick and
        /// within range, the score is the 2D cross product magnitude divided by Priority, and the
        /// lowest wins. Example: flick (1, 0), enemy offset (300, 40), Priority 2 gives 40 / 2 =
        /// 20.
        /// </summary>
        protected void AcquirePlayerTarget(ref Vector2 direction)
        {
            direction.Y = direction.Y * -1f;
            // A flick whose dot with the previous one is below 0.5 starts a new cycle. Repeated
            // flicks in about the same direction keep skipping UIDs already in RecentTargetUIDs,
            // so they step through new enemies.
            if (direction.X * LastTargetFlickDirection.X + direction.Y * LastTargetFlickDirection.Y < 0.5f)
            {
                ClearRecentTargets();
            }

            float bestScore = Entity.MaxTargetDistanceSquared;
            Vector2 localVec;
            float score;
            int enemiesHit = 0;
            for (int i = 0; i < Faction.EnemyEntities.Count; i++)
            {
                for (int j = 0; j < Faction.EnemyEntities[i].Count; j++)
                {
                    Entity entity = Faction.EnemyEntities[i][j];
                    // Skips untargetable, own or owned, out-of-range, recently taken, too-stealthy
                    // and non-live entities.
                    if (entity.IsTargetable < 1 || ClientManager.SameOrOwned(entity.UID, UID) || TargetLostBasedOnPosAndOrient(entity, AcquireTargetDistMultiplier) || RecentTargetUIDs.Contains(entity.UID) || entity.Statistics.Stealth.Current > TargetStealthThreshold || entity.Live != 1)
                    {
                        continue;
                    }

                    localVec = new Vector2();
                    localVec.X = (entity.DisplayState.Position.X - DisplayState.Position.X);
                    localVec.Y = (entity.DisplayState.Position.Z - DisplayState.Position.Z);
                    
                    // Offsets here use DisplayState positions, while the range check above uses
                    // Position2D. Enemies behind the flick or past MaxTargetDistance are skipped.
                    if (direction.X * localVec.X + direction.Y * localVec.Y < 0f || localVec.X * localVec.X + localVec.Y * localVec.Y > Entity.MaxTargetDistanceSquared)
                    {
                        continue;
                    }

                    score = Math.Abs(direction.X * localVec.Y - direction.Y * localVec.X)/(entity.Priority + MathUtil.Epsilon);

                    if (score < bestScore)
                    {
                        bestScore = score;
                        // TargetUID is overwritten on each improvement, so after the loop it holds
                        // the best candidate. With no candidate it is unchanged and
                        // SetPlayerTarget is not called.
                        TargetUID = entity.UID;
                        enemiesHit++;
                    }
                }
            }

            if (enemiesHit > 0)
            {
                SetPlayerTarget(TargetUID);
            }
            // Stored even when no enemy was found, so the next flick compares against it.
            LastTargetFlickDirection = direction;
        }

        /// <summary>
        /// Every target change here ends in this method. It restarts the assist timer, stamps the
        /// acquire time, appends the UID to RecentTargetUIDs (duplicates are possible), updates the
        /// reticle and marks the recent list as in use. Auto picks also restart the auto-target
        /// interval.
        /// </summary>
        public override void SetPlayerTarget(ushort targetUID, bool wasAutoTarget = false)
        {
            AssistRequestElapsed = 0f;
            TargetUID = targetUID;

            TimeOfLastTargetAcquire = ClientManager.TotalGameTimeSeconds;
            RecentTargetUIDs.Add(TargetUID);
            UIManager.TargetReticle.SetTarget(TargetUID);
            TargetsCleared = 0;
            TargetWasAutoTargetted = wasAutoTarget;
            if (wasAutoTarget)
            {
                TimeOfLastAutoTarget = ClientManager.TotalElapsedGameTimeSeconds;
            }
        }

        /// <summary>
        /// Returns 1 when there is no usable target and 0 when the current one is kept.
        /// OnTargetLost runs for targets that became untargetable, too stealthy, dead, out of range
        /// or absent from EByID, but not when TargetUID is already 0.
        /// </summary>
        protected int CheckPlayerTargetLost()
        {
            if (TargetUID == 0)
            {
                return 1;
            }

            if (ClientManager.EByID.Keys.Contains(TargetUID))
            {
                Entity target = ClientManager.EByID[TargetUID];
                if (target.IsTargetable < 1)
                {
                    OnTargetLost();
                    return 1;
                }

                if (target.Statistics.Stealth.Current > TargetLostStealthThreshold || target.Live == 0 || TargetLostBasedOnPosAndOrient(target))
                {
                    OnTargetLost();
                    return 1;
                }
                return 0;
            }
            OnTargetLost();
            return 1;
        }

        /// <summary>
        /// True beyond TargetLostDistance, or beyond a limit set by facing: from MinTargetDistance
        /// directly behind to TargetLostDistance directly ahead, times distMultiplier. For example,
        /// with 1000 and 3000, a target abeam gets 2000, or 1500 with the 0.75 acquisition factor.
        /// </summary>
        protected bool TargetLostBasedOnPosAndOrient(Entity target, float distMultiplier = 1f)
        {
            Vector2 dispVec;
            dispVec = new Vector2();
            dispVec.X = target.Position2D.X - Position2D.X;
            dispVec.Y = target.Position2D.Y - Position2D.Y;
            float speed = dispVec.X * dispVec.X + dispVec.Y * dispVec.Y;
            
            if (speed > Entity.TargetLostDistanceSquared)
            {
                return true;
            }

            // Here speed is the squared distance and speedReciprocal the distance plus Epsilon.
            float speedReciprocal = ((float)Math.Sqrt(speed)) + MathUtil.Epsilon;
            dispVec.X = dispVec.X / speedReciprocal;
            dispVec.Y = dispVec.Y / speedReciprocal;

            float dot = dispVec.X * SimulationState.FaceDirection.X + dispVec.Y * SimulationState.FaceDirection.Y;
            float dotNorm = (1f + dot) * 0.5f;
            float targLostDist = MathHelper.Lerp(MinTargetDistance, Entity.TargetLostDistance, dotNorm);
            targLostDist *= distMultiplier;

            if (speedReciprocal > targLostDist)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the lost UID from the recent list before base handling. It then restarts the
        /// auto-target timer, so the next automatic pick waits a full AutoTargetInterval.
        /// </summary>
        protected override void OnTargetLost()
        {
            RecentTargetUIDs.Remove(TargetUID);
            base.OnTargetLost();
            TimeOfLastAutoTarget = ClientManager.TotalElapsedGameTimeSeconds;
        }

        /// <summary>
        /// ClearRecentTargets re-adds the current UID and the Remove that follows takes it out
        /// again, leaving the recent list empty before TargetUID is zeroed.
        /// </summary>
        protected void ClearPlayerTarget()
        {
            ClearRecentTargets();
            RecentTargetUIDs.Remove(TargetUID);
            TargetUID = 0;
            UIManager.TargetReticle.SetTarget(0);
            TargetWasAutoTargetted = false;
            TimeOfLastAutoTarget = ClientManager.TotalElapsedGameTimeSeconds;
        }

        /// <summary>
        /// Keeps only the current target, or 0 if none, so the next flick does not land on it
        /// again. TargetsCleared = 1 stops the timed reset from repeating.
        /// </summary>
        protected void ClearRecentTargets()
        {
            RecentTargetUIDs.Clear();
            RecentTargetUIDs.Add(TargetUID);
            TargetsCleared = 1;
        }

        /// <summary>
        /// Binds only on the local ship and only for an ability this ship owns, returning false
        /// otherwise. The node at (byte)buttonType receives the owned Abilities entry, looked up by
        /// ID rather than the passed instance, and that ability takes the node's button.
        /// </summary>
        public bool SlotPrimaryAbility(Ability ability, ButtonType buttonType)
        {
            if (IsLocal != 1 || !Abilities.Keys.Contains(ability.ID))
            {
                return false;
            }
            Abilities[ability.ID].Button = PrimaryAbilityNodes[(byte)buttonType].Button;
            PrimaryAbilityNodes[(byte)buttonType].Ability = Abilities[ability.ID];
            return true;
        }

        public virtual void SlotSecondaryAbility(Ability ability, ButtonType buttonType)
        {
        }

        /// <summary>
        /// Clears both links, the ability's Button and the node's Ability. An empty node is left as
        /// it is.
        /// </summary>
        public void UnslotPrimaryAbility(ButtonType button)
        {
            if (PrimaryAbilityNodes[(byte)button].Ability != null)
            {
                PrimaryAbilityNodes[(byte)button].Ability.Button = null;
                PrimaryAbilityNodes[(byte)button].Ability = null;
            }
        }

        public virtual void UnslotSecondaryAbility(ButtonType button)
        {
        }

        /// <summary>
        /// Archetype, passive and sage abilities never need a manual binding. Any other ability
        /// needs one until some node holds an ability with the same ID.
        /// </summary>
        public virtual bool AbilityNeedsToBeBound(Ability ability)
        {
            if (ability.Type == AbilityType.Archetype || ability.Type == AbilityType.Passive || ability.IsSageAbility)
            {
                return false;
            }

            for (int i = 0; i < PrimaryAbilityNodes.Length; i++)
            {
                if (PrimaryAbilityNodes[i].Ability != null && PrimaryAbilityNodes[i].Ability.ID == ability.ID)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reacts only to damage this ship dealt, and only with auto-targeting on. It switches to
        /// the receiver when there is no target, or when the current target is ignored by AI,
        /// differs from the receiver and was acquired over a second ago. The receiver must be a
        /// live, targetable enemy not owned by this ship, under TargetStealthThreshold and within
        /// acquisition range, and this ship must be alive.
        /// </summary>
        private void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (dealerUID == UID)
            {
                if (OptionsManager.Strings["Game"]["Auto Targeting"] != "On")
                {
                    return;
                }
                
                Entity container = ClientManager.EByID[recieverUID];
                // && binds tighter than ||, so TargetUID == 0 alone satisfies the first group, and
                // EByID[TargetUID] is only read when a target exists.
                if ((TargetUID == 0 || container.UID != TargetUID && ClientManager.EByID[TargetUID].IgnoredByAI && ClientManager.TotalGameTimeSeconds - TimeOfLastTargetAcquire > 1f) && Live == 1 && !ClientManager.SameOrOwned(recieverUID, UID) && Faction.EnemyFactions.Contains(container.Faction.Type) && container.Live == 1 && container.IsTargetable >= 1 && container.Statistics.Stealth.Current <= TargetStealthThreshold && !TargetLostBasedOnPosAndOrient(container, AcquireTargetDistMultiplier))
                {
                    SetPlayerTarget(recieverUID, true);
                }
            }
        }

        /// <summary>
        /// After base death handling, the recent list ends empty, the target is 0 and the reticle
        /// is cleared, the same sequence as ClearPlayerTarget.
        /// </summary>
        public override void OnDeath(bool forcePacket = false)
        {
            base.OnDeath(forcePacket);
            ClearRecentTargets();
            RecentTargetUIDs.Remove(TargetUID);
            TargetUID = 0;
            UIManager.TargetReticle.SetTarget(0);
        }

        /// <summary>
        /// The kill sound plays only on this client's own ship and only for manned enemy kills. The
        /// PvP counters update for any enemy PlayerShip killed by any PlayerShip instance.
        /// </summary>
        public override void OnKill(Entity killed)
        {
            if (this == ClientManager.LocalShip && killed.IsManned() && EntityIsEnemySmart(killed))
            {
                AudioManager.PlayKillSound();
            }

            if (killed is PlayerShip && EntityIsEnemySmart(killed))
            {
                PlayersDefeated++;
                ((PlayerShip)killed).DefeatsByPlayers++;
            }

            base.OnKill(killed);
        }

        /// <summary>
        /// After the base spawn, only the local ship with media enabled gets the spawn
        /// post-process. The mouse aim point is reset to 250 units ahead of the new facing, and the
        /// guides are rebuilt so nothing is drawn at the old position.
        /// </summary>
        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);
            if (doMedia && this == ClientManager.LocalShip)
            {
                PostProcessManager.PlaySpawnPostProcess(this, 2.75f, true);
            }

            MouseAimOffset = SimulationState.FaceDirection*AimGuideHatchDistance;
            UpdateAimGuides();
        }

        /// <summary>
        /// Rumble reaches the primary controller only for the local ship; on other ships the packet
        /// is built and then dropped.
        /// </summary>
        public override void AddRumblePacket(float duration, float slowInit, float fastInit, float slowEnd, float fastEnd, int controllerIndex = 0)
        {
            RumblePacket packet = new RumblePacket(duration, slowInit, fastInit, slowEnd, fastEnd);
            if (IsLocal == 1)
            {
                InputManager.PrimaryController.RumblePackets.Add(packet);
            }
        }

        /// <summary>
        /// Raises OnPlayerJoin with the new UID after the base read, and only when a handler is
        /// attached.
        /// </summary>
        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientId)
        {
            base.ReadCreationPacket(reader, uid, clientId);
            if (EventManager.OnPlayerJoin != null)
            {
                EventManager.OnPlayerJoin(uid);
            }
        }

        /// <summary>
        /// Marks the ship for removal through the RemoveRequested override.
        /// </summary>
        public override void DoNetworkTransferLogic()
        {
            RemoveRequested = true;
        }

        /// <summary>
        /// After base handling, empties every node whose ability has the removed equipment's
        /// ability ID, but only when that ability's MaxPayload is 0.
        /// </summary>
        public override void UnEquipLogic(Equipment equipment)
        {
            base.UnEquipLogic(equipment);

            for (int i = 0; i < PrimaryAbilityNodes.Length; i++)
            {
                if (PrimaryAbilityNodes[i].Ability != null && equipment.Ability != null && equipment.Ability.ID == PrimaryAbilityNodes[i].Ability.ID && PrimaryAbilityNodes[i].Ability.MaxPayload == 0)
                {
                    PrimaryAbilityNodes[i].Ability = null;
                }
            }
        }

        /// <summary>
        /// Reads one hull ID from the stream and builds a non-local copy that keeps this ship's ID,
        /// with no nodes, aim guides or subscriptions.
        /// </summary>
        public override Entity Clone(BinaryReader reader)
        {
            Hull hull = HullManager.Hulls[reader.ReadUInt16()];
            return new PlayerShip(hull, 0, ID);
        }

        /// <summary>
        /// Uses the local constructor, which copies the current bindings by button type.
        /// </summary>
        public override Entity CloneAsLocal()
        {
            return new PlayerShip(Hull, PrimaryAbilityNodes, ID);
        }

        /// <summary>
        /// Removes the three handlers the local constructor added, before the base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (EventManager.OnDealDirectDamage != null)
            {
                EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            }

            InputManager.PrimaryControllerChanged -= PrimaryControllerChanged;
            InputManager.RotationModeHasChanged -= RotationModeChanged;
            
            base.Dispose();
        }

        /// <summary>
        /// UpdateLocal calls this every frame with forceRequest false. Time accumulates until it
        /// passes 2.5 s or a request is forced. The event is raised only for an enemy-faction
        /// target with a handler attached, and only then is the timer reset, so a failed check
        /// keeps the accumulated time.
        /// </summary>
        public void RequestAssistance(bool forceRequest = false)
        {
            AssistRequestElapsed += ClientManager.ElapsedGameTimeSeconds;
            if (forceRequest || AssistRequestElapsed > AssistRequestIntervalDefault)
            {
                if (TargetUID != 0)
                {
                    Entity target = ClientManager.EByID[TargetUID];
                    if (Faction.EnemyFactions.Contains(target.Faction.Type) && EventManager.AIAttackAssistRequest != null)
                    {
                        EventManager.AIAttackAssistRequest(this, target);
                        AssistRequestElapsed = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Tints the centre pair (i, i+1) of each hatch and, on the last pass at 58, both main-line
        /// vertices. Alpha is kept and hatch outlines stay black. Circle and hit markers get the
        /// tint under the mouse guide and become fully transparent otherwise.
        /// </summary>
        protected override void SetAimGuideColorToFaction(Faction faction)
        {
            if (AimGuideVertices != null)
            {
                Color color = DrawUtil.GetAimGuideTint(faction);
                for (int i = 10; i < NumAimVertices; i += 6)
                {
                    AimGuideVertices[i].Color.R = color.R;
                    AimGuideVertices[i].Color.G = color.G;
                    AimGuideVertices[i].Color.B = color.B;
                    AimGuideVertices[i + 1].Color.R = AimGuideVertices[i].Color.R;
                    AimGuideVertices[i + 1].Color.G = AimGuideVertices[i].Color.G;
                    AimGuideVertices[i + 1].Color.B = AimGuideVertices[i].Color.B;
                }

                if (ShowMouseAimGuide())
                {
                    SetAimCircleTint(color);
                }
                else
                {
                    for (int i = NumAimVertices; i < TotalAimVertices; i++)
                    {
                        AimGuideVertices[i].Color = Color.Transparent;
                    }
                }
            }
        }

        /// <summary>
        /// The hit marker centre ticks and the middle circle ring take the tint; their offset
        /// copies become black outlines.
        /// </summary>
        protected void SetAimCircleTint(Color tint)
        {
            for (int i = NumAimVertices; i < CircleGuideIndex; i += 6)
            {
                AimGuideVertices[i].Color = tint;
                AimGuideVertices[i+1].Color = tint;

                AimGuideVertices[i + 2].Color = Color.Black;
                AimGuideVertices[i + 3].Color = Color.Black;
                AimGuideVertices[i + 4].Color = Color.Black;
                AimGuideVertices[i + 5].Color = Color.Black;
            }

            for (int i = CircleGuideIndex; i < CircleGuideIndex + DoubleCircleRes; i++)
            {
                AimGuideVertices[i].Color = tint;
            }
            for (int i = CircleGuideIndex + DoubleCircleRes; i < TotalAimVertices; i++)
            {
                AimGuideVertices[i].Color = Color.Black;
            }
        }

        /// <summary>
        /// Aim-guide colours are reapplied after every faction change so the tint follows the new
        /// faction.
        /// </summary>
        public override void SetFactionLogic(Faction oldFaction, Faction newFaction, bool writeData)
        {
            base.SetFactionLogic(oldFaction, newFaction, writeData);
            SetAimGuideColorToFaction(newFaction);
        }

        /// <summary>
        /// The setter discards any value; the name always comes from GetInMessageName.
        /// </summary>
        public override string Name
        {
            get { return GetInMessageName(); }
            set { }
        }

        /// <summary>
        /// The local ship is shown as "You"; others use the gamertag of the peer whose ID is this
        /// ship's ClientID.
        /// </summary>
        public override string GetInMessageName()
        {
            if (IsLocal == 1)
            {
                return "You";
            }
            return NetManager.Room.PeersByID[ClientID].Gamertag;
        }

        /// <summary>
        /// The local ship never reports pending removal, whatever the base logic decides.
        /// </summary>
        public override bool IsPendingRemoval()
        {
            return ClientManager.LocalShip != this && base.IsPendingRemoval();
        }

        /// <summary>
        /// The local ship is never ready for removal either.
        /// </summary>
        public override bool ReadyForRemoval()
        {
            return ClientManager.LocalShip != this && base.ReadyForRemoval();
        }

        /// <summary>
        /// Only the ship whose UID matches ClientManager.LocalShip rebuilds its guides, so
        /// LocalShip has to be set when this runs.
        /// </summary>
        public override void ResolveTeleport()
        {
            base.ResolveTeleport();
            if (ClientManager.LocalShip.UID == UID)
            {
                /// Fixes glitchy aim guides after a map transition
                UpdateAimGuides();
            }
        }

        /// <summary>
        /// Resets the HUD only for the local ship, and only when a nonzero UID actually changes.
        /// The first assignment from 0 does not reset it.
        /// </summary>
        public override void SetUIDLogic(ushort oldUID)
        {
            base.SetUIDLogic(oldUID);
            
            if (IsLocal == 1)
            {
                if (oldUID != 0 && oldUID != UID)
                {
                    HudMainScreen.Reset();
                }
            }
        }

        /// <summary>
        /// The local UID is taken from the player UIDs in ClientManager.LocalUIDSection.
        /// </summary>
        protected override ushort GetLocalUID()
        {
            return ClientManager.GetPlayerUIDInSection(ClientManager.LocalUIDSection);
        }

        /// <summary>
        /// Returns "N/A" for an empty node.
        /// </summary>
        public virtual string BoundAbilityName(ButtonType button)
        {
            if (PrimaryAbilityNodes[(byte)button].Ability != null)
            {
                return PrimaryAbilityNodes[(byte)button].Ability.Name;
            }
            return "N/A";
        }

        /// <summary>
        /// True when the primary controller is keyboard and mouse with "Aim Mode" set to
        /// "Direct/Mouse", or when a secondary keyboard-and-mouse controller has "Second Player Aim
        /// Mode" set to "Direct/Mouse".
        /// </summary>
        public bool ShowMouseAimGuide()
        {
            return (InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse && 
                    OptionsManager.Strings["Game"]["Aim Mode"] == "Direct/Mouse") ||
                    (InputManager.SecondaryController != null && InputManager.SecondaryController.Index == SPlayerIndex.KeyboardAndMouse && 
                    OptionsManager.Strings["Game"]["Second Player Aim Mode"] == "Direct/Mouse");
        }

        /// <summary>
        /// Rebinds node i to the new gamepad's ButtonArray[i] and moves any slotted ability to that
        /// button, so bindings keyed by slot survive a controller swap.
        /// </summary>
        public void PrimaryControllerChanged(GamepadWrapper gamepad)
        {
            for (int i = 0; i < PrimaryAbilityNodes.Length; i++)
            {
                PrimaryAbilityNodes[i].Button = gamepad.Buttons.ButtonArray[i];
                if (PrimaryAbilityNodes[i].Ability != null)
                {
                    PrimaryAbilityNodes[i].Ability.Button = PrimaryAbilityNodes[i].Button;
                }
            }
        }

        /// <summary>
        /// ShowMouseAimGuide reads the aim mode options, so reapplying the faction colours shows or
        /// hides the circle and hit markers to match.
        /// </summary>
        public void RotationModeChanged()
        {
            SetAimGuideColorToFaction(Faction);
        }
    }
}
