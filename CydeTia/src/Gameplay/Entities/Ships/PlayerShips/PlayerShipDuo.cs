/*
 * Runs a ship crewed by two players: the primary controller flies the hull through the base
 * PlayerShip, and a secondary controller turns a turret. The turret keeps three TurretState
 * values: Simulation is the live state, Previous is where smoothing starts, and Display is what
 * gets drawn. Secondary abilities fire along the turret because the hull's rotation, face
 * direction, global cooldown and active charging ability are swapped out for the turret's copies
 * around each update and then put back. The secondary button bindings are kept in
 * SecondaryAbilityData and applied to nodes once a second controller is present, which may happen
 * late, on its first press. Creation packets carry the secondary ability IDs, so remote copies can
 * split abilities into primary and secondary lists, and update packets carry turret rotation and
 * velocity, which remote copies extrapolate and smooth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Rumble;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CydeTia.Gameplay.Entities.Ships.PlayerShips
{
    public class PlayerShipDuo : PlayerShip
    {
        // Data
        protected Dictionary<ushort, ButtonType> SecondaryAbilityData;

        // This const is based off of a Hull's default Manueverability, AngularVelocity stat values.
        public const float DuoTurretAngularVelocityFactor = 1.75f;
        /// <summary>
        /// 600 vertices. UpdateAimGuides and SetAimGuideColorToFaction use six vertices per dash,
        /// so this yields exactly NumDashes = 100 dashes.
        /// </summary>
        protected static readonly int NumSecondGuideVerts = 200 * 3;
        protected const int NumDashes = 100;
        /// <summary>
        /// 99 gaps, one between each pair of neighbouring dashes.
        /// </summary>
        protected static readonly int NumSpaces = NumDashes - 1;
        protected const float DashSpaceRatio = 1.0f;
        /// <summary>
        /// 1 / (100 + 99 * 1) = 1/199. Scaling the guide length by this gives one dash length, so
        /// 100 dashes plus 99 spaces add up to the full length.
        /// </summary>
        protected static readonly float DashLengthDivider = 1.0f / (NumDashes + NumSpaces * DashSpaceRatio);
        /// <summary>
        /// With DashSpaceRatio at 1, a space is as long as a dash.
        /// </summary>
        protected static readonly float DashSpaceDivider = DashLengthDivider * DashSpaceRatio;

        public AbilityNode[] SecondaryAbilityNodes;
        public List<ushort> UnboundAbilitiesIDs;
        /// <summary>
        /// Smoothed turret state used for drawing and for remote ability logic.
        /// </summary>
        public TurretState DisplayTurret;
        /// <summary>
        /// Live turret state. Local input drives it, and on remote copies it is set from network
        /// updates and extrapolated.
        /// </summary>
        public TurretState SimulationTurret;
        /// <summary>
        /// Starting point of the smoothing interpolation in ApplySmoothing.
        /// </summary>
        public TurretState PreviousTurret;

        /// <summary>
        /// Unit vector (cos r, sin -r) of the turret rotation. It comes from SimulationTurret
        /// locally and from DisplayTurret on remote copies. Secondary abilities use it as their
        /// face direction, and the dashed guide is laid along it.
        /// </summary>
        public Vector2 TurretDirection;

        /// <summary>
        /// Swapped into GlobalCooldown while secondary abilities update, so the turret's cooldown
        /// runs apart from the hull's. TickGlobalCooldown counts it down.
        /// </summary>
        public GlobalCooldownData SecondGlobalCooldown = new GlobalCooldownData();

        /// <summary>
        /// Holds the turret's charging ability between frames, while ActiveChargingAbility holds
        /// the hull's.
        /// </summary>
        protected ChargingAbility TurretChargingAbility;

        /// <summary>
        /// Set only in ReadCreationPacket, so these lists exist only on copies that have read a
        /// creation packet. UpdateAbilityLogic uses them for remote ships.
        /// </summary>
        protected List<ushort> PrimaryAbilityIDs;
        protected List<ushort> SecondaryAbilityIDs;

        public PlayerShipDuo(Hull hull)
            : base(hull)
        {}
        /// <summary>
        /// Used by Clone to build a remote copy (isLocal 0).
        /// </summary>
        protected PlayerShipDuo(Hull hull, int isLocal, ushort id)
            : base(hull, isLocal, id)
        {}
        /// <summary>
        /// Builds a local copy. It records which ability sits on which secondary button, so
        /// LateSecondaryAbilityNodeInitialize can rebind them when the second controller shows up.
        /// </summary>
        protected PlayerShipDuo(Hull hull, AbilityNode[] primaryAbilityNodes, AbilityNode[] secondaryAbilityNodes, ushort id)
            : base(hull, primaryAbilityNodes, id)
        {
            // Copy the AbilityNode abilities into a dictionary
            SecondaryAbilityData = new Dictionary<ushort, ButtonType>(secondaryAbilityNodes.Length);
            // Nodes without an ability are skipped. The same ability ID on two nodes makes
            // Dictionary.Add throw ArgumentException.
            for (int i = 0; i < secondaryAbilityNodes.Length; i++)
            {
                if (secondaryAbilityNodes[i].Ability != null)
                {
                    SecondaryAbilityData.Add(secondaryAbilityNodes[i].Ability.ID, secondaryAbilityNodes[i].Button.Type);
                }
            }

            // Dispose removes both handlers again.
            InputManager.SecondaryControllerChanged += SecondaryControllerChanged;
            InputManager.SecondaryRotationModeHasChanged += RotationModeChanged;
        }

        public override void DoAutomaticBindingLogic(HullTemplateData data = null)
        {
            // Base is given null, so only this override reads the template data.
            base.DoAutomaticBindingLogic(null);
            // This runs before the secondary data is loaded, so secondary abilities still sit in
            // UnboundAbilitiesIDs until LateSecondaryAbilityNodeInitialize removes them.
            InitUnboundAbilities();

            // Copy AbilityNode IDs from data
            if (data != null)
            {
                SecondaryAbilityData = new Dictionary<ushort, ButtonType>(data.SecondaryAbilityIDs.Length);
                for (int i = 0; i < data.SecondaryAbilityIDs.Length; i++)
                {
                    // SecondaryAbilityIDs and SecondaryAbilityButtons are parallel arrays, and the
                    // button array must be at least as long as the ID array.
                    SecondaryAbilityData.Add(data.SecondaryAbilityIDs[i], (ButtonType)data.SecondaryAbilityButtons[i]);
                }
            }
        }

        /// <summary>
        /// Go through each ability in entity's dictionary, check if it is bound, 
        /// for each that isn't bound, add to list to be updated if active.
        /// </summary>
        protected void InitUnboundAbilities()
        {
            UnboundAbilitiesIDs = new List<ushort>();
            foreach (ushort id in Abilities.Keys)
            {
                bool isBound = false;
                // Only primary nodes count as bound here. Secondary ones are taken out of the list
                // later, when they get slotted.
                for (int i = 0; i < PrimaryAbilityNodes.Length; i++)
                {
                    if (PrimaryAbilityNodes[i].Ability != null)
                    {
                        if (PrimaryAbilityNodes[i].Ability.ID == id)
                        {
                            isBound = true;
                            break;
                        }
                    }
                }

                if (!isBound)
                {
                    UnboundAbilitiesIDs.Add(id);
                }
            }
        }

        public override void InitAbilityNodes()
        {
            base.InitAbilityNodes();

            // One node per entry of the secondary controller's ButtonArray. Slot and unslot index
            // this array by a ButtonType's byte value.
            const int LocalArraySize = 30;
            SecondaryAbilityNodes = new AbilityNode[LocalArraySize];

            // Without a second controller every node stays null. Code elsewhere tests
            // SecondaryAbilityNodes[0] == null to mean no second player yet.
            if (InputManager.SecondaryController != null)
            {
                for (int i = 0; i < SecondaryAbilityNodes.Length; i++)
                {
                    SecondaryAbilityNodes[i] = new AbilityNode(InputManager.SecondaryController.Buttons.ButtonArray[i]);
                }
            }
        }

        /// <summary>
        /// Called from UpdateLocalMovement once a second controller press is detected. It reads
        /// InputManager.SecondaryController, so a controller must be set by then. It rebuilds the
        /// nodes, binds each stored secondary ability, and drops it from the unbound list so
        /// UpdatePrimaryAbilityLogic does not also update it.
        /// </summary>
        protected void LateSecondaryAbilityNodeInitialize()
        {
            for (int i = 0; i < SecondaryAbilityNodes.Length; i++)
            {
                SecondaryAbilityNodes[i] = new AbilityNode(InputManager.SecondaryController.Buttons.ButtonArray[i]);
            }

            foreach (var keyValPair in SecondaryAbilityData)
            {
                // Abilities[key] throws KeyNotFoundException if a stored ID is not one of the
                // ship's abilities.
                SlotSecondaryAbility(Abilities[keyValPair.Key], keyValPair.Value);
                UnboundAbilitiesIDs.Remove(keyValPair.Key);
            }

            // Recoloring here raises the turret guide's alpha, which depends on whether a second
            // controller exists.
            SetAimGuideColorToFaction(Faction);
        }

        protected override void InitAimGuides()
        {
            // The turret guide's vertices are stored after the base guide's TotalAimVertices.
            AimGuideVertices = new VertexPositionColor[TotalAimVertices + NumSecondGuideVerts];
            DefaultAimGuideInit();

            // Set the color transparency to target vertices
            for (int i = TotalAimVertices; i < AimGuideVertices.Length; i += 3)
            {
                // Alpha fades across the guide. At offset 0 it is 255, and at offset 300 it is
                // Lerp(255, 0, 0.5) = 127.5, cast to 127. SetAimGuideColorToFaction later
                // overwrites these alphas with a single value.
                AimGuideVertices[i].Color.A = (byte)MathHelper.Lerp(255.0f, 0.0f, (float)(i - TotalAimVertices) / NumSecondGuideVerts);
                // The other two vertices of each triple are black and copy the first one's alpha.
                AimGuideVertices[i + 1].Color = Color.Black;
                AimGuideVertices[i + 2].Color = Color.Black;
                AimGuideVertices[i + 1].Color.A = AimGuideVertices[i].Color.A;
                AimGuideVertices[i + 2].Color.A = AimGuideVertices[i].Color.A;
            }
        }

        protected override void UpdateLocalPlayerAbilityActivations()
        {
            UpdatePrimaryAbilityActivations();
            UpdateSecondaryAbilityActivations();
        }

        protected override void UpdateAbilityLogic()
        {
            // A local ship updates from its own nodes. A remote ship uses the ID lists from its
            // creation packet.
            if (IsLocal == 1)
            {
                UpdatePrimaryAbilityLogic();
                UpdateSecondaryAbilityLogic();
            }
            else
            {
                for (int i = 0; i < PrimaryAbilityIDs.Count; i++)
                {
                    // Primary abilities update with the hull's own orientation.
                    Abilities[PrimaryAbilityIDs[i]].UpdateRemoteAbilityLogic();
                }

                // Saves hull orientation so it can be swapped out for the turret's and restored
                // afterwards.
                float tempRot = SimulationState.Rotation;
                Vector2 tempFaceDirection = SimulationState.FaceDirection;
                float tempDispRot = DisplayState.Rotation;
                Vector2 tempDispFaceDirection = DisplayState.FaceDirection;
                // Remote copies aim secondary abilities with the smoothed DisplayTurret rotation,
                // in both states.
                SimulationState.Rotation = DisplayTurret.Rotation;
                SimulationState.FaceDirection = TurretDirection;
                DisplayState.Rotation = DisplayTurret.Rotation;
                DisplayState.FaceDirection = TurretDirection;

                for (int i = 0; i < SecondaryAbilityIDs.Count; i++)
                {
                    Abilities[SecondaryAbilityIDs[i]].UpdateRemoteAbilityLogic();
                }

                // Restoring the hull values keeps the swap from leaking into movement and drawing.
                SimulationState.Rotation = tempRot;
                SimulationState.FaceDirection = tempFaceDirection;
                DisplayState.Rotation = tempDispRot;
                DisplayState.FaceDirection = tempDispFaceDirection;
            }
        }
        protected void UpdatePrimaryAbilityActivations()
        {
            // Update main ship abilities
            for (int i = 0; i < PrimaryAbilityNodes.Length; i++)
            {
                if (PrimaryAbilityNodes[i].Ability != null)
                {
                    PrimaryAbilityNodes[i].Ability.UpdateLocalPlayerActivation();
                }
            }
        }
        protected void UpdatePrimaryAbilityLogic()
        {
            if (ActiveChargingAbility != null)
            {
                // Marks the hull's charging ability as driven by the first gamepad. The secondary
                // path tags the turret's with GamePad_Two.
                ActiveChargingAbility.ControllerIndex = (byte)SPlayerIndex.GamePad_One;
            }
            for (int i = 0; i < PrimaryAbilityNodes.Length; i++)
            {
                if (PrimaryAbilityNodes[i].Ability != null)
                {
                    PrimaryAbilityNodes[i].Ability.UpdateLocalAbilityLogic();
                }
            }

            // Abilities not on any primary button, including secondary ones not yet slotted, are
            // updated here too.
            for (int i = 0; i < UnboundAbilitiesIDs.Count; i++)
            {
                Abilities[UnboundAbilitiesIDs[i]].UpdateLocalAbilityLogic();
            }
        }

        protected void UpdateSecondaryAbilityActivations()
        {
            // Without a second controller, no secondary ability can be activated.
            if (InputManager.SecondaryController == null)
            {
                return;
            }

            // Update secondary ship abilities
            // Swap rotation mode (tank, 1st, 2nd, etc... ) to be used in special ability calculations.
            float tempRotation = SimulationState.Rotation;
            Vector2 tempFaceDirection = SimulationState.FaceDirection;
            GlobalCooldownData tempGlobalCooldown = GlobalCooldown;
            ChargingAbility tempChargingAbility = ActiveChargingAbility;
            SimulationState.Rotation = SimulationTurret.Rotation;
            SimulationState.FaceDirection = TurretDirection;
            GlobalCooldown = SecondGlobalCooldown;
            // The turret's charge takes the active slot, so abilities see it as the ship's charge.
            ActiveChargingAbility = TurretChargingAbility;
            if (ActiveChargingAbility != null)
            {
                ActiveChargingAbility.ControllerIndex = (byte)SPlayerIndex.GamePad_Two;
            }
            for (int i = 0; i < SecondaryAbilityNodes.Length; i++)
            {
                if (SecondaryAbilityNodes[i].Ability != null)
                {
                    SecondaryAbilityNodes[i].Ability.UpdateLocalPlayerActivation();
                }
            }
            SimulationState.Rotation = tempRotation;
            SimulationState.FaceDirection = tempFaceDirection;
            GlobalCooldown = tempGlobalCooldown;
            // ActiveChargingAbility may have started or ended a charge during the loop. It is
            // stored back into the turret slot before the hull's charge is restored; reversing
            // these two lines would lose the change.
            TurretChargingAbility = ActiveChargingAbility;
            ActiveChargingAbility = tempChargingAbility;
        }
        protected void UpdateSecondaryAbilityLogic()
        {
            // A null first node means the nodes were built without a second controller.
            if (SecondaryAbilityNodes[0] == null)
            {
                return;
            }

            // Swap rotation mode (tank, 1st, 2nd, etc... ) to be used in bullet constructor
            float tempRotation = SimulationState.Rotation;
            Vector2 tempFaceDirection = SimulationState.FaceDirection;
            GlobalCooldownData tempGlobalCooldown = GlobalCooldown;
            ChargingAbility tempChargingAbility = ActiveChargingAbility;
            SimulationState.Rotation = SimulationTurret.Rotation;
            SimulationState.FaceDirection = TurretDirection;
            // Logic also swaps DisplayState, since spawned effects may read it.
            DisplayState.Rotation = SimulationState.Rotation;
            DisplayState.FaceDirection = SimulationState.FaceDirection;
            GlobalCooldown = SecondGlobalCooldown;
            ActiveChargingAbility = TurretChargingAbility;
            for (int i = 0; i < SecondaryAbilityNodes.Length; i++)
            {
                if (SecondaryAbilityNodes[i].Ability != null)
                {
                    SecondaryAbilityNodes[i].Ability.UpdateLocalAbilityLogic();
                }
            }
            SimulationState.Rotation = tempRotation;
            SimulationState.FaceDirection = tempFaceDirection;
            // DisplayState is reset from the restored SimulationState rather than a saved copy, so
            // it leaves matching the hull's simulation values.
            DisplayState.Rotation = SimulationState.Rotation;
            DisplayState.FaceDirection = SimulationState.FaceDirection;
            GlobalCooldown = tempGlobalCooldown;
            TurretChargingAbility = ActiveChargingAbility;
            ActiveChargingAbility = tempChargingAbility;
        }

        protected override void UpdateLocalMovement(float engineAccelerationRatio, float angularVelocityRatio, float spaceBrakeRatio, int isAfterburning)
        {
            // The hull moves first. The turret then turns on top of it.
            base.UpdateLocalMovement(engineAccelerationRatio, angularVelocityRatio, spaceBrakeRatio, isAfterburning);

            // Update the turret
            if (InputManager.SecondaryController != null)
            {
                // The second player's left stick X is the turn input.
                float turretRotationDir = InputManager.SecondaryController.ThumbSticks.Left.X;
                if (InputManager.SecondaryController.Index != SPlayerIndex.KeyboardAndMouse)
                {
                    turretRotationDir = InputManager.CalculateSteerRotation(turretRotationDir, ref InputManager.SecondaryRotation);
                }
                // Twin-stick mode replaces the steer input with a turn toward the stick's
                // direction; Y is negated to match the ship's direction convention.
                if (InputManager.SecondaryController.TwinStickRotation)
                {
                    turretRotationDir = RotateTurretToDirection(new Vector2(InputManager.SecondaryController.ThumbSticks.Left.X, -InputManager.SecondaryController.ThumbSticks.Left.Y));
                }

                UpdateTurretLocal(turretRotationDir, ClientManager.TimeSmoothMultiplier);
            }
            else if (InputManager.CheckForSecondaryControllerPress())
            {
                // Builds secondary nodes when the second player first presses a button.
                LateSecondaryAbilityNodeInitialize();
            }
            if (InputManager.SecondaryController == null)
            {
                // With no second player, the turret turns toward the hull's facing.
                UpdateTurretLocal(RotateTurretToDirection(DisplayState.FaceDirection), ClientManager.TimeSmoothMultiplier);
            }
        }

        /// <summary>
        /// Returns a signed turn ratio in [-1, 1] that turns SimulationTurret toward the given
        /// direction, or 0 inside the dead zone or when already on target.
        /// </summary>
        protected float RotateTurretToDirection(Vector2 direction)
        {
            if (this.Engine == null)
            {
                return 0.0f;
            }

            float turretRotation = 0.0f;
            float len = direction.X * direction.X + direction.Y * direction.Y;
            // The squared length is compared, so inputs shorter than about 0.707 are ignored.
            if (len < 0.5f)
            {
                return turretRotation;
            }
            else
            {
                len = (float)Math.Sqrt(len);
                direction.X /= len;
                direction.Y /= len;
            }

            int lookingLeft = 0;
            float maxAngularVelocityRatioAdjusted = this.Statistics.AngularVelocity.Max * this.Statistics.Manueverability.Max * DuoTurretAngularVelocityFactor;
            // Estimates how far the turret will still coast if input stops now, from its current
            // eased angular velocity, signed by the direction it is turning.
            float distancePresumablyTraveledIfInputStopped = (float)Math.Sign(SimulationTurret.AngularVelocityRatio) * MathUtil.CalculateDistanceForEaseToCompleteInGivenTime2(AngularVelocityRatioEaseSpeed, SimulationTurret.AngularVelocityRatio, MathUtil.Epsilon) * maxAngularVelocityRatioAdjusted;
            // Current turret facing shifted by twice the predicted coasting distance, so the
            // turret starts easing off before it reaches the target instead of overshooting.
            Vector2 tempFaceDirection = MathUtil.RotateVector2(new Vector2((float)Math.Cos(SimulationTurret.Rotation), (float)Math.Sin(-SimulationTurret.Rotation)), -distancePresumablyTraveledIfInputStopped * 2.0f);
            float dot = tempFaceDirection.X * direction.X + tempFaceDirection.Y * direction.Y;
            // Within an eighth of a degree of the target, no turn is requested.
            if (dot < MathUtil.CosEighthDegree) // To open the window to allow some wiggle room. (without this, entity might rotate more than needed because of rotation preemption)
            {
                // Probes the facing turned by an eighth of a degree. If that brings it closer to
                // the target, the turn sign is 1, otherwise -1.
                Vector2 rotEighthDegClockwiseFD = MathUtil.RotateVector2(tempFaceDirection, MathUtil.CosEighthDegree, MathUtil.SinEighthDegree);
                float dotEighthDegCW = rotEighthDegClockwiseFD.X * direction.X + rotEighthDegClockwiseFD.Y * direction.Y;

                if (dotEighthDegCW > dot)
                {
                    lookingLeft = 1;
                }
                else
                {
                    lookingLeft = -1;
                }

                // Angle to target divided by the per-frame turn speed, clamped to 1. Example:
                // angle 0.02 rad at speed 0.05 gives 0.4, which UpdateTurretLocal squares to 0.16,
                // so the turn slows near the target.
                turretRotation = lookingLeft * MathHelper.Clamp(MathUtil.Acos(dot) / Math.Max(maxAngularVelocityRatioAdjusted, MathUtil.Epsilon), 0.0f, 1.0f);
            }

            return turretRotation;
        }

        protected override void UpdateMovementGraphicsAndSound()
        {
            // The turret bone is set before the base updates the hull's movement visuals.
            UpdateTurretGraphic();
            base.UpdateMovementGraphicsAndSound();
        }

        public override void UpdateAimGuides()
        {
            if (AimGuideVertices == null)
            {
                return;
            }

            base.UpdateAimGuides();

            // Example: len 199 gives a dash of 1 and a space of 1.
            float len = AimGuideLength * ScaleMultiplier;
            float dashLength = len * DashLengthDivider;
            float dashSpace = len * DashSpaceDivider;

            VertexPositionColor VPC_1 = new VertexPositionColor();
            VertexPositionColor VPC_2 = new VertexPositionColor();
            Vector3 worldPos = SimulationState.Position;
            // Per-dash and per-space steps along the turret direction. The 2D Y maps to world Z.
            float dDX = TurretDirection.X * dashLength;
            float dDY = TurretDirection.Y * dashLength;
            float sDX = TurretDirection.X * dashSpace;
            float sDY = TurretDirection.Y * dashSpace;

            // Perpendicular to the turret direction, scaled to a one-pixel world offset, so each
            // dash gets edge vertices on both sides.
            Vector2 trueOffset = MathUtil.WorldSpaceOffsetEquivalentToTruePixelOffset(new Vector2(TurretDirection.Y, -TurretDirection.X), 1.0f);

            // Each dash uses six vertices: two center endpoints, the pair shifted by +offset, and
            // the pair shifted by -offset.
            for (int i = TotalAimVertices; i < AimGuideVertices.Length; i += 6)
            {
                AimGuideVertices[i].Position = worldPos;
                worldPos.X += dDX;
                worldPos.Z += dDY;
                int j = i + 1;
                AimGuideVertices[j].Position = worldPos;
                worldPos.X += sDX;
                worldPos.Z += sDY;

                // Copies are taken after both endpoints are placed, so the offset vertices use
                // this dash's ends and not the next one's.
                VPC_1 = AimGuideVertices[i];
                VPC_2 = AimGuideVertices[j];
                j++;
                AimGuideVertices[j].Position.X = VPC_1.Position.X + trueOffset.X;
                AimGuideVertices[j].Position.Z = VPC_1.Position.Z + trueOffset.Y;
                j++;
                AimGuideVertices[j].Position.X = VPC_2.Position.X + trueOffset.X; 
                AimGuideVertices[j].Position.Z = VPC_2.Position.Z + trueOffset.Y;
                j++;
                AimGuideVertices[j].Position.X = VPC_1.Position.X - trueOffset.X;
                AimGuideVertices[j].Position.Z = VPC_1.Position.Z - trueOffset.Y;
                j++;
                AimGuideVertices[j].Position.X = VPC_2.Position.X - trueOffset.X;
                AimGuideVertices[j].Position.Z = VPC_2.Position.Z - trueOffset.Y;
            }
        }

        protected void UpdateTurretLocal(float angularVelocityRatio, float timeSmooth)
        {
            // When the ship may not rotate, the turret gets zero input and eases to a stop.
            if (CanRotate != 1)
            {
                angularVelocityRatio = 0.0f;
            }
            int AVRSignum = Math.Sign(angularVelocityRatio);
            // Signed square: 0.5 becomes 0.25 and -0.5 becomes -0.25, for finer control near the
            // center.
            SimulationTurret.DesiredAngularVelocityRatio = AVRSignum * angularVelocityRatio * angularVelocityRatio;
            UpdateTurretState(ref SimulationTurret, timeSmooth);
            // A local turret has no interpolation, so all three states match after each step.
            PreviousTurret = SimulationTurret;
            DisplayTurret = SimulationTurret;

            TurretDirection.X = (float)Math.Cos(SimulationTurret.Rotation);
            TurretDirection.Y = (float)Math.Sin(-SimulationTurret.Rotation);
        }

        protected void UpdateTurretGraphic()
        {
            // Bone 1 is rotated by the turret angle relative to the hull's display rotation and
            // placed at its original offset scaled by the bounding radius.
            Hull.Model.BoneTransforms[1] = Matrix.Multiply(Matrix.CreateRotationY(-DisplayState.Rotation + DisplayTurret.Rotation), Matrix.CreateTranslation(Hull.Model.OriginalTransforms[1].Translation * BoundingSphere.Radius));
        }
        protected void UpdateTurretState(ref TurretState state, float timeSmooth)
        {
            // The actual ratio eases toward the desired one before it moves the rotation.
            MathUtil.Ease(ref state.AngularVelocityRatio, state.DesiredAngularVelocityRatio, AngularVelocityRatioEaseSpeed, timeSmooth);
            // A positive ratio lowers Rotation. A timeSmooth of 1 is one 1/60 s step, as used in
            // ReadUpdatePacket.
            state.Rotation -= state.AngularVelocityRatio * this.Statistics.AngularVelocity.Max * this.Statistics.Manueverability.Max * timeSmooth * DuoTurretAngularVelocityFactor;
        }

        public override void SlotSecondaryAbility(Ability ability, ButtonType buttonType)
        {
            // Only the local ship binds buttons. Remote copies use the ID lists instead.
            if (IsLocal == 1)
            {
                // No nodes exist yet, so there is nothing to bind.
                if (SecondaryAbilityNodes[0] == null)
                {
                    return;
                }

                if (!Abilities.Keys.Contains(ability.ID))
                {
                    return;
                }

                // The node index is the ButtonType's byte value, so it must be below 30. Ability
                // and node are linked both ways.
                Abilities[ability.ID].Button = SecondaryAbilityNodes[(byte)buttonType].Button;
                SecondaryAbilityNodes[(byte)buttonType].Ability = Abilities[ability.ID];
            }
        }

        public override void UnslotSecondaryAbility(ButtonType button)
        {
            if (IsLocal == 1)
            {
                // Both links are cleared, so the ability no longer reacts to the button.
                if (SecondaryAbilityNodes[(byte)button].Ability != null)
                {
                    SecondaryAbilityNodes[(byte)button].Ability.Button = null;
                    SecondaryAbilityNodes[(byte)button].Ability = null;
                }
            }
        }

        public override bool AbilityNeedsToBeBound(Ability ability)
        {
            for (int i = 0; i < SecondaryAbilityNodes.Length; i++)
            {
                // The null check covers nodes built without a second controller.
                if (SecondaryAbilityNodes[i] != null && SecondaryAbilityNodes[i].Ability != null)
                {
                    if (SecondaryAbilityNodes[i].Ability.ID == ability.ID)
                    {
                        // Already on a turret button, so it needs no binding.
                        return false;
                    }
                }
            }
            return base.AbilityNeedsToBeBound(ability);
        }
        
        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);

            // On spawn the turret faces the hull's direction, with all three states equal.
            SimulationTurret.Rotation = SimulationState.Rotation;
            SimulationTurret.SetToNoInput();
            PreviousTurret = SimulationTurret;
            DisplayTurret = SimulationTurret;

            TurretDirection = SimulationState.FaceDirection;
        }

        public override void OnDeath(bool forcePacket = false)
        {
            base.OnDeath(forcePacket);

            if (TurretChargingAbility != null)
            {
                // The turret's charge is stopped and dropped on death, in addition to whatever the
                // base clears.
                TurretChargingAbility.StopCharging();
                TurretChargingAbility = null;
            }
        }

        /// <summary>
        /// Advances / Ticks down the current cooldown so global cooldown abilities can be activated.
        /// </summary>
        public override void TickGlobalCooldown()
        {
            base.TickGlobalCooldown();

            // Turret cooldown counts down by the same elapsed seconds each tick.
            SecondGlobalCooldown.CooldownRemaining -= ClientManager.ElapsedGameTimeSeconds;
        }

        protected override void SetAimGuideColorToFaction(Faction faction)
        {
            // The turret guide uses the complementary color of the faction's aim tint.
            Color complimentary = DrawUtil.GetComplementeryColor(DrawUtil.GetAimGuideTint(faction));
            // Alpha 0 hides the turret guide while there is no second player.
            byte alpha = (byte)(InputManager.SecondaryController != null ? 255 : 0);
            if (AimGuideVertices != null)
            {
                base.SetAimGuideColorToFaction(faction);

                // Set the target guide vertex colors to the correct color scheme
                for (int i = TotalAimVertices; i < AimGuideVertices.Length; i += 6)
                {
                    // First vertex pair
                    AimGuideVertices[i].Color.R = complimentary.R;
                    AimGuideVertices[i].Color.G = complimentary.G;
                    AimGuideVertices[i].Color.B = complimentary.B;
                    AimGuideVertices[i].Color.A = alpha;
                    int j = i + 1;
                    AimGuideVertices[j].Color.R = complimentary.R;
                    AimGuideVertices[j].Color.G = complimentary.G;
                    AimGuideVertices[j].Color.B = complimentary.B;
                    AimGuideVertices[j].Color.A = alpha;
                    AimGuideVertices[++j].Color.A = alpha;
                    AimGuideVertices[++j].Color.A = alpha;
                    AimGuideVertices[++j].Color.A = alpha;
                    AimGuideVertices[++j].Color.A = alpha;
                }

                // The aim circle takes the turret color when the second player aims directly with
                // keyboard and mouse.
                if (InputManager.SecondaryController != null && InputManager.SecondaryController.Index == SPlayerIndex.KeyboardAndMouse && OptionsManager.Strings["Game"]["Second Player Aim Mode"] == "Direct/Mouse")
                {
                    SetAimCircleTint(complimentary);
                }
            }
        }

        public override void AddRumblePacket(float duration, float slowInit, float fastInit, float slowEnd, float fastEnd, int controllerIndex = 0)
        {
            RumblePacket rp = new RumblePacket(duration, slowInit, fastInit, slowEnd, fastEnd);
            if (IsLocal == 1)
            {
                // Indices at or below GamePad_One rumble the primary controller.
                if (controllerIndex <= (int)SPlayerIndex.GamePad_One)
                {
                    InputManager.PrimaryController.RumblePackets.Add(rp);
                }
                // None and higher indices rumble the secondary controller. If None compares at or
                // below GamePad_One, the packet goes to both controllers.
                if (controllerIndex == (int)SPlayerIndex.None || controllerIndex > (int)SPlayerIndex.GamePad_One)
                {
                    if (InputManager.SecondaryController != null)
                    {
                        InputManager.SecondaryController.RumblePackets.Add(rp);
                    }
                }
            }
        }

        protected override void UpdateTargetLogic()
        {
            if (InputManager.SecondaryController != null)
            {
                // A flick of the second player's right stick picks a target in that direction, and
                // releasing the stick clears it, before the base handles the primary player.
                if (InputManager.SecondaryController.Buttons.RightStickFlick.State == ButtonWrapperState.JustPressed)
                {
                    AcquirePlayerTarget(ref InputManager.SecondaryController.Buttons.RightStickFlick.Direction);
                }

                if (InputManager.SecondaryController.Buttons.RightStick.JustReleased == 1)
                {
                    ClearPlayerTarget();
                }
            }

            base.UpdateTargetLogic();
        }
        
        public override void UnEquipLogic(Equipment equipment)
        {
            base.UnEquipLogic(equipment);

            // Without secondary nodes there is nothing to unslot.
            if (SecondaryAbilityNodes[0] == null)
            {
                return;
            }

            for (int i = 0; i < SecondaryAbilityNodes.Length; i++)
            {
                if (SecondaryAbilityNodes[i].Ability != null)
                {
                    // Only the first matching secondary ability with MaxPayload 0 is unslotted.
                    // Abilities with a payload stay bound.
                    if (equipment.Ability != null && equipment.Ability.ID == SecondaryAbilityNodes[i].Ability.ID && SecondaryAbilityNodes[i].Ability.MaxPayload == 0)
                    {
                        UnslotSecondaryAbility(SecondaryAbilityNodes[i].Button.Type);
                        break;
                    }
                }
            }
        }
        public override void LookAt(Vector2 position)
        {
            base.LookAt(position);

            // Realigns the turret to the new hull facing, as Spawn does.
            SimulationTurret.Rotation = SimulationState.Rotation;
            SimulationTurret.SetToNoInput();
            PreviousTurret = SimulationTurret;
            DisplayTurret = SimulationTurret;
            TurretDirection = SimulationState.FaceDirection;
        }

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            base.WriteCreationPacketWithoutHeader(writer);
            // Layout after the base data: one count byte, then that many ushort IDs. Buttons are
            // not sent. ReadCreationPacket reads the same layout.
            if (SecondaryAbilityData == null)
            {
                writer.Write((byte)0);
                return;
            }
            // Count is cast to byte, so it only holds up to 255.
            writer.Write((byte)SecondaryAbilityData.Count);
            foreach (ushort id in SecondaryAbilityData.Keys)
            {
                writer.Write(id);
            }
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientId)
        {
            base.ReadCreationPacket(reader, uid, clientId);
            byte secondaryAbilityCount = reader.ReadByte();
            SecondaryAbilityIDs = new List<ushort>(secondaryAbilityCount);
            for (int i = 0; i < secondaryAbilityCount; i++)
            {
                SecondaryAbilityIDs.Add(reader.ReadUInt16());
            }
            // Every ability not listed as secondary counts as primary.
            PrimaryAbilityIDs = new List<ushort>(Abilities.Count - SecondaryAbilityIDs.Count);
            foreach (var id in Abilities.Keys)
            {
                if (!SecondaryAbilityIDs.Contains((ushort)id))
                {
                    PrimaryAbilityIDs.Add((ushort)id);
                }
            }
        }

        public override void WriteUpdatePacket()
        {
            base.WriteUpdatePacket();
            // Rotation goes as a full float, and the ratio in [-1, 1] is mapped to [0, 1] for
            // WriteAsAlpha8: -1 becomes 0, 0 becomes 0.5, 1 becomes 1.
            NetManager.ClientUpdateWriter.Write(SimulationTurret.Rotation);
            NetManager.ClientUpdateWriter.WriteAsAlpha8((SimulationTurret.AngularVelocityRatio + 1.0f) * 0.5f);
        }

        public override void ReadUpdatePacket(float estimatedLatency, float packetSendTime, float latency, bool readProjectileUpdate)
        {
            base.ReadUpdatePacket(estimatedLatency, packetSendTime, latency, readProjectileUpdate);
            // Smoothing restarts from what is currently shown.
            PreviousTurret = DisplayTurret;
            SimulationTurret.Rotation = NetManager.Reader.ReadSingle();
            // Undoes the [0, 1] mapping, then applies the same signed square as UpdateTurretLocal.
            float avrTemp = NetManager.ReadAlpha8() * 2.0f - 1.0f;
            int AVRSignum = Math.Sign(avrTemp);
            SimulationTurret.DesiredAngularVelocityRatio = AVRSignum * avrTemp * avrTemp;
            // Extrapolates by the estimated latency in whole 1/60 s steps, then a fractional step.
            // Example: 0.04 s gives two full steps and about 0.0067 s left, so the final
            // timeSmooth is about 0.4.
            for (; estimatedLatency >= 1.0f / 60.0f; estimatedLatency -= 1.0f / 60.0f)
            {
                UpdateTurretState(ref SimulationTurret, 1.0f);
            }
            
            if (estimatedLatency > 0.0f)
            {
                UpdateTurretState(ref SimulationTurret, estimatedLatency * 60.0f);
            }
        }

        public override void UpdateRemote()
        {
            // Both interpolation endpoints advance together, so smoothing keeps moving between
            // packets.
            UpdateTurretState(ref SimulationTurret, ClientManager.TimeSmoothMultiplier);
            UpdateTurretState(ref PreviousTurret, ClientManager.TimeSmoothMultiplier);

            base.UpdateRemote();

            // The direction follows the smoothed turret, which remote ability logic also uses.
            TurretDirection.X = (float)Math.Cos(DisplayTurret.Rotation);
            TurretDirection.Y = (float)Math.Sin(-DisplayTurret.Rotation);
        }

        protected override void ApplySmoothing()
        {
            base.ApplySmoothing();
            // CurrentSmoothing 0 shows Previous and 1 shows Simulation.
            DisplayTurret.Rotation = MathHelper.Lerp(PreviousTurret.Rotation, SimulationTurret.Rotation, CurrentSmoothing);
            DisplayTurret.DesiredAngularVelocityRatio = MathHelper.Lerp(PreviousTurret.DesiredAngularVelocityRatio, SimulationTurret.DesiredAngularVelocityRatio, CurrentSmoothing);
            DisplayTurret.AngularVelocityRatio = MathHelper.Lerp(PreviousTurret.AngularVelocityRatio, SimulationTurret.AngularVelocityRatio, CurrentSmoothing);
        }

        public override Entity Clone(BinaryReader reader)
        {
            // Reads the hull ID from the stream and builds a remote copy.
            return new PlayerShipDuo(HullManager.Hulls[reader.ReadUInt16()], 0, ID);
        }

        public override Entity CloneAsLocal()
        {
            // Passes both node arrays, so the new local copy keeps its secondary bindings in
            // SecondaryAbilityData.
            return new PlayerShipDuo(Hull, PrimaryAbilityNodes, SecondaryAbilityNodes, ID);
        }

        public override void Dispose()
        {
            base.Dispose();
            InputManager.SecondaryControllerChanged -= SecondaryControllerChanged;
            InputManager.SecondaryRotationModeHasChanged -= RotationModeChanged;
        }

        /// <summary>
        /// Rebinds every node to the same-index button of the new gamepad, and gives any slotted
        /// ability that button. It expects all 30 nodes to exist and ButtonArray to be at least
        /// that long.
        /// </summary>
        public void SecondaryControllerChanged(GamepadWrapper gamepad)
        {
            for (int i = 0; i < SecondaryAbilityNodes.Length; i++)
            {
                SecondaryAbilityNodes[i].Button = gamepad.Buttons.ButtonArray[i];
                if (SecondaryAbilityNodes[i].Ability != null)
                {
                    SecondaryAbilityNodes[i].Ability.Button = SecondaryAbilityNodes[i].Button;
                }
            }
        }
    }
}
