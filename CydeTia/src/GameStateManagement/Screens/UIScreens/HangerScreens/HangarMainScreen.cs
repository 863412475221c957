/*
 * Shows the player's active ship as a spinning 3D model over a background texture and star field,
 * and keeps track of which owned hull is selected. Load builds the background canvas, creates the
 * child UI and customize screens, creates the stars and builds a name-sorted list of selectable
 * hull IDs. Update reads controller or mouse input to set the spin, toggle the faction paint and
 * step through that list, and Draw pushes the model transform and shader parameters each frame.
 * HullIsAvailable applies mission limits and ownership to both the list and the stepping.
 * HullEquipmentWarnings builds a report of gaps in a hull template's loadout, with each message
 * starting with '|'.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items.Equip.Specialized;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics;
using CydeTia.Graphics.ProceduralTextures;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.TwoDimensional.StarField;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.Graphics.ThreeDimensional;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens
{
    public class HangarMainScreen : UIGameScreen
    {
        /// <summary>
        /// Yaw added each Draw, in radians, before scaling by TimeSmoothMultiplier and
        /// RotationSpeedMultiplier.
        /// </summary>
        public static float YRotationSpeed = 0.005f;

        /// <summary>
        /// Written straight into the translation row of the model's world matrix, and also passed
        /// to the shader as Translation.
        /// </summary>
        public static Vector3 ModelPosition = new Vector3(9.895f, -4.75f, -31);
        /// <summary>
        /// -π/12 radians (about -15 degrees), used as the roll of the displayed model.
        /// </summary>
        public static float ModelZRotation = -0.2617993878f * 1;

        /// <summary>
        /// Shared static camera; Draw sends its Position and ViewProjection to the shader.
        /// </summary>
        public static HangerCamera Camera = new HangerCamera(); 

        public SmartEffect HangerModelEffect;

        public Texture2D MainTexture;
        public TextureCube EnvMap;
        public TextureCube LumMap;

        /// <summary>
        /// Reset to 1 at the start of every Update and then changed by triggers or mouse drag;
        /// negative values spin the model backwards, e.g. a full left trigger gives 1 - 8 = -7.
        /// </summary>
        public float RotationSpeedMultiplier;

        public float ModelYRotation;
        public float ModelScale;
        /// <summary>
        /// Computed once in Load from the largest player ship scale and sent to the shader every
        /// frame.
        /// </summary>
        public float MaxScaleReciprocal;

        /// <summary>
        /// Follows TransitionPosition so the model fades in and out with the screen.
        /// </summary>
        public float ModelAlpha;

        /// <summary>
        /// Picks which faction's color and emissive maps the model uses; input toggles it between
        /// Runners and CIR.
        /// </summary>
        public FactionType ShipFaction;

        public HangerMainUIScreen UIScreen;
        public CustomizeMainScreen CustomizeScreen;

        /// <summary>
        /// IDs of the hulls the player may pick, sorted by hull name; Update steps through it with
        /// wrap-around.
        /// </summary>
        public List<ushort> HullIDs;

        public UITexture BG;

        public Mission ActiveMission;

        /// <summary>
        /// A null mission means no mission limits apply; only ownership decides which hulls are
        /// available.
        /// </summary>
        public HangarMainScreen(Mission activeMission = null) : base("HangerMain", 0.5f, 0.5f, 0.5f, 0.5f, ScreenUpdatePriority.Always,
            ScreenInputPriority.Never, true)
        {
            UnloadOnExit = false;

            ActiveMission = activeMission;

            NeedsCursor = false;
        }

        public override void Load()
        {
            MainControl = new UICanvas();

            HangerModelEffect = EffectManager.EnvModel;
            MainTexture = Content.Load<Texture2D>("Textures\\Hanger\\main");
            EnvMap = Content.Load<TextureCube>("Textures\\Hanger\\envMap");
            LumMap = Content.Load<TextureCube>("Textures\\Hanger\\lumMap");

            // The fixed seed gives the same permutation map on every load; Draw passes it to the
            // shader.
            TextureManager.SimplexPermutationMap = SimplexNoiseGenerator.GeneratePermutationMap(new Random(1));

            ModelScale = 10;
            ModelAlpha = 1;

            MaxScaleReciprocal = GetMaxScaleReciprocal();

            BG = new UITexture(
                    MainTexture,
                    Color.White,
                    Alignment.Center);

            ((UICanvas)MainControl).AddUIControl(0, 0, 1, 1, BG);

            // Both child screens must exist before SetActiveShip runs, because SetActiveShip reads
            // UIScreen.ActiveHullName.
            UIScreen = new HangerMainUIScreen(ActiveMission);
            CustomizeScreen = new CustomizeMainScreen();

            AddChildren(UIScreen, CustomizeScreen);

            // ActiveShip can be null, for example on first entry; Draw then shows only the
            // background and stars.
            if (HullManager.ActiveShip != null)
            {
                SetActiveShip(HullManager.ActiveShip);
            }

            // Star count is random between 1000 and 5500, the star color vector is random, and the
            // field spans half the UI display size in each direction.
            StarFieldBatch.CreateStars((int)MathUtil.RandFloat(1000, 5500, 0.5f), new Vector4(MathUtil.RandFloat(0.1f, 1.0f, 3), MathUtil.RandFloat(0.2f, 1.0f, 1), MathUtil.RandFloat(0f, 0.75f, 10), MathUtil.RandFloat(0f, 0.5f, 24)), UIManager.MainControl.DisplayRectangle.Size.X * 0.5f, UIManager.MainControl.DisplayRectangle.Size.Y * 0.5f);

            // Runs after the children are added because it calls SetActiveShip, which touches
            // UIScreen.
            InitHullIDs();

            base.Load();
        }

        /// <summary>
        /// When the mission disallows prebuilt ships, restores the ship used before the prebuilt
        /// and clears the prebuilt. Then it builds HullIDs, falls back to the highest-rank
        /// available hull if the current ship is missing or not allowed, and finally forces the
        /// prebuilt and selects it.
        /// </summary>
        public void InitHullIDs()
        {
            if (ActiveMission != null)
            {
                if (!ActiveMission.PrebuiltEnabled)
                {
                    if (Pilot.ShipBeforePrebuilt != null)
                        SetActiveShip(Pilot.ShipBeforePrebuilt);

                    Pilot.SetPrebuilt(null, true);
                }
            }

            {
                // Capacity covers every player ship; only ships whose hulls pass HullIsAvailable
                // are added.
                HullIDs = new List<ushort>(HullManager.PlayerShips.Count);

                for (int i = 0; i < HullManager.PlayerShips.Count; i++)
                {
                    bool available = HullIsAvailable(HullManager.PlayerShips[i].Hull.ID);

                    if (available)
                        HullIDs.Add(HullManager.PlayerShips[i].Hull.ID);
                }

                // Orders IDs by hull Name with String.Compare, so stepping through hulls follows
                // that name order.
                CollectionUtil.SortIDList(HullIDs, HullManager.Hulls, (a, b) => String.Compare(a.Name, b.Name));

                if (!Pilot.UsingPrebuilt)
                {
                    // Skipped while a prebuilt is in use; otherwise a missing or no-longer-allowed
                    // active ship is replaced.
                    if ((HullManager.ActiveShip == null || !HullIsAvailable(HullManager.ActiveShip.ID)))
                    {
                        // ushort.MaxValue marks "nothing found". Because maxRank starts at 0 and
                        // the test is strict, hulls of rank 0 are never picked and the first hull
                        // in name order wins ties: ranks [2, 3, 3] pick the first rank-3 hull.
                        ushort ship = ushort.MaxValue;
                        byte maxRank = 0;

                        for (int i = 0; i < HullIDs.Count; i++)
                        {
                            byte rank = HullManager.Hulls[HullIDs[i]].Rank;

                            if (rank > maxRank)
                            {
                                maxRank = rank;
                                ship = HullIDs[i];
                            }
                        }

                        if (ship != ushort.MaxValue)
                            SetActiveShip(HullManager.PlayerShips[ship]);
                    }
                }

                // Runs whatever the branches above did, and the ship it produces is always set as
                // active last.
                Pilot.ForcePrebuilt();

                SetActiveShip(Pilot.GetPrebuilt());
            }
        }

        /// <summary>
        /// The mission filter is checked first, so a hull that is owned but not allowed by the
        /// mission is rejected.
        /// </summary>
        public bool HullIsAvailable(ushort id)
        {
            Hull hull = HullManager.Hulls[id];

            if (ActiveMission != null)
            {
                if (!ActiveMission.ValidPlayerHulls(hull))
                    return false;
            }

            return hull.Owned;
        }

        /// <summary>
        /// Same mission filter as HullIsAvailable, but true only for hulls that are not yet owned.
        /// </summary>
        public bool HullIsAvailableForPurchase(ushort id)
        {
            Hull hull = HullManager.Hulls[id];

            if (ActiveMission != null)
            {
                if (!ActiveMission.ValidPlayerHulls(hull))
                    return false;
            }

            return !hull.Owned;
        }

        /// <summary>
        /// Counts only the hulls of this archetype that pass HullIsAvailable.
        /// </summary>
        public int NumHullsAvailableOfArchetype(Archetype type)
        {
            int counter = 0;

            List<ushort> hullIds = HullManager.HullIDsByArchetype[type];

            for (int i = 0; i < hullIds.Count; i++)
            {
                if(HullIsAvailable(hullIds[i]))
                    counter++;
            }

            return counter;
        }

        /// <summary>
        /// Returns an empty string when nothing needs reporting. A hull the validHulls filter
        /// rejects returns that one message at once, and no other checks run.
        /// </summary>
        public static string HullEquipmentWarnings(HullTemplateData template, InstanceBool<Hull> validHulls)
        {
            string ret = "";
            if (!validHulls(HullManager.Hulls[template.ID]))
                return "|Hull is not allowed on current mission.";

            bool hasEngine = false;
            bool hasAuxDrive = false;
            bool hasHeatSink = false;
            bool hasPowerHub = false;
            bool hasShield = false;

            bool hasSageAbility = false;
            bool hasArchetypeAbility = false;
            bool hasVeterancyAbility = false;

            ushort[] equipIDs = template.EquipmentIDs;
            for (int i = 0; i < equipIDs.Length; i++)
            {
                Equipment equip = EquipmentManager.EquipmentByID[equipIDs[i]];

                // Only primary equipment counts toward the engine, shield, power hub, heat sink
                // and auxiliary drive checks.
                if (equip.IsPrimary)
                {
                    if (equip is Engine)
                        hasEngine = true;
                    if (equip is AuxiliaryDrive)
                        hasAuxDrive = true;
                    if (equip.EquipSlot == EquipType.HeatSink || equip.EquipSlot == EquipType.AdvancedHeatSink)
                        hasHeatSink = true;
                    if (equip.EquipSlot == EquipType.PowerHub)
                        hasPowerHub = true;
                    if (equip.EquipSlot == EquipType.Shield)
                        hasShield = true;
                }

                // The ability checks apply to any equipment that has an ability, primary or not;
                // the veterancy check asks whether the item's slot node accepts the Veterancy
                // type.
                if (equip.Ability != null)
                {
                    if (equip.Ability.IsSageAbility)
                        hasSageAbility = true;

                    if (equip.Ability.Type == AbilityType.Archetype)
                        hasArchetypeAbility = true;

                    if (ExtensionsUtil.ContainsGL(EquipTypeManager.EquipNodeData[(byte) equip.EquipSlot], EquipType.Veterancy,
                        EquipTypeEqualityComparer.Default))
                        hasVeterancyAbility = true;
                }
            }

            if(!hasEngine)
                ret += "|No Engine equipped.";
            if (!hasShield)
                ret += "|No Shield equipped.";
            if (!hasPowerHub)
                ret += "|No Power Hub equipped.";
            if (!hasHeatSink)
                ret += "|No Heat Sink equipped.";
            if (!hasAuxDrive)
                ret += "|No Auxiliary Drive equipped.";

            if (!hasSageAbility)
                ret += "|No Sage Ability found.";
            if (!hasArchetypeAbility)
                ret += "|No Archetype Ability found.";
            if (!hasVeterancyAbility)
                ret += "|No Veterancy Ability found.";

            // Before the first message of a group, when text already exists, adds one extra '|',
            // which leaves an empty segment: "|No Shield equipped.||Ability [X] not bound.".
            bool addBuffer = false;

            for (int i = 0; i < equipIDs.Length; i++)
            {
                Equipment equip = EquipmentManager.EquipmentByID[equipIDs[i]];

                // Flags abilities that need a key binding but whose ID is in neither the primary
                // nor the secondary ability list of the template.
                if (equip.Ability != null && equip.Ability.RequiresKeyBind() &&
                        !template.PrimaryAbilityIDs.Contains(equip.Ability.ID) && !template.SecondaryAbilityIDs.Contains(equip.Ability.ID))
                {
                    if (!addBuffer)
                    {
                        if (ret != "")
                            ret += "|";
                        addBuffer = true;
                    }

                    ret += "|Ability [" + equip.Ability.Name + "] not bound.";
                }
            }

            addBuffer = false;

            // Records whether an empty weapons node was reported, so that message appears only
            // once and the capacity check below is skipped.
            bool boolTmp = false;

            Hull hull = HullManager.Hulls[template.ID];

            for (int i = 0; i < hull.EquipNodes.Length; i++)
            {
                // A node counts as empty (hasNode stays true) when no equipped item's slot is
                // among the types the node accepts.
                bool hasNode = true;

                for (int d = 0; d < equipIDs.Length; d++)
                {
                    if (ExtensionsUtil.ContainsGL(EquipTypeManager.EquipNodeData[hull.EquipNodes[i].ID], EquipmentManager.EquipmentByID[equipIDs[d]].EquipSlot,
                        EquipTypeEqualityComparer.Default))
                    {
                        hasNode = false;
                        break;
                    }
                }

                if (hasNode)
                {
                    if (!addBuffer)
                    {
                        if (ret != "")
                            ret += "|";
                        addBuffer = true;
                    }

                    EquipType[] equipNode = EquipTypeManager.EquipNodeData[hull.EquipNodes[i].ID];

                    string tmp = "[" + EquipTypeManager.EquipNodeLabels[hull.EquipNodes[i].ID] + "]";

                    // Nodes whose first accepted type is Weapons share one combined message; other
                    // empty nodes each get their own line.
                    if(equipNode[0] == EquipType.Weapons)
                    {
                        if (!boolTmp)
                        {
                            ret += "|" + tmp + " nodes are empty.";
                            boolTmp = true;
                        }
                    }
                    else
                    {
                        ret += "|" + tmp + " node is empty.";
                    }
                }
            }

            // Runs only when every weapons node holds at least one item. Example: two weapons
            // nodes of capacity 2 give 4 slots; equipped weapon sizes 1 + 2 = 3 is less than 4, so
            // the message is added.
            if (!boolTmp)
            {
                int numHullWeapons = 0;

                int numEquippedWeapons = 0;

                // Count HullNodes
                for (int i = 0; i < hull.EquipNodes.Length; i++)
                {
                    EquipType[] equipNode = EquipTypeManager.EquipNodeData[hull.EquipNodes[i].ID];

                    if (equipNode[0] == EquipType.Weapons)
                    {
                        numHullWeapons += hull.EquipNodes[i].Capacity;
                    }
                }

                // Count Equipped Weapons
                for (int i = 0; i < equipIDs.Length; i++)
                {
                    // Only items whose slot is exactly Weapons add their Size.
                    if (EquipmentManager.EquipmentByID[equipIDs[i]].EquipSlot == EquipType.Weapons)
                        numEquippedWeapons += EquipmentManager.EquipmentByID[equipIDs[i]].Size;
                }

                if (numEquippedWeapons < numHullWeapons)
                    ret += "|[Weapons Bay] nodes are not filled out.";
            }

            return ret;
        }

        public override void UpdateTransition()
        {
            MainControl.UpdateDisplayRect(new RectangleF(2, 2));
            // The canvas and the model fade together with the transition.
            MainControl.SetAlphaMultiplier(TransitionPosition);
            ModelAlpha = TransitionPosition;

            if (TransitionPosition > 0)
                Visibility = ScreenVisibilityState.Background;
        }

        public override void Update()
        {
            // Reset before the dialogue check, so the model keeps its normal spin while a dialogue
            // blocks input.
            RotationSpeedMultiplier = 1;

            if (UIManager.ActiveDialogue != null)
                return;

            int archetypeChange = 0;

            // Controller path. Example: right trigger at 0.5 gives 1 + 0.5 * 7 = 4.5.
            if (InputManager.UIController.Index != SPlayerIndex.KeyboardAndMouse)
            {
                if (InputManager.UIController.Triggers.Left > 0)
                    RotationSpeedMultiplier -= InputManager.UIController.Triggers.Left * 8;
                if (InputManager.UIController.Triggers.Right > 0)
                    RotationSpeedMultiplier += InputManager.UIController.Triggers.Right * 7;

                if (InputManager.UIController.Buttons.X.State == ButtonWrapperState.JustReleased)
                {
                    if (ShipFaction == FactionType.Runners)
                        ShipFaction = FactionType.CIR;
                    else
                        ShipFaction = FactionType.Runners;
                }

                // Hull stepping is turned off while a prebuilt ship is in use.
                if (!Pilot.UsingPrebuilt)
                {
                    if (InputManager.UIController.Buttons.RB.State == ButtonWrapperState.JustReleased)
                        archetypeChange = 1;
                    else if (InputManager.UIController.Buttons.LB.State == ButtonWrapperState.JustReleased)
                        archetypeChange = -1;
                }
            }
            else
            {
                // Mouse input counts only when the cursor's X is above -0.5, no pop-up is open and
                // the UI screen has fully transitioned in.
                if (
                   UIManager.Cursor.Position.X > -.5f &&
                    GameScreenManager.ActivePopUp == null 
                    && UIScreen.TransitionPosition == 1)
                {
                    if (SKeyboard.KeyStates[SKeys.LMB].State == ButtonState.Pressed)
                    {
                        // Holding the left button cancels the base spin (1 - 1 = 0) and spins by
                        // horizontal mouse movement instead: a delta of 10 adds 10 * 2.2 /
                        // ClientManager.TS.
                        RotationSpeedMultiplier--;
                        RotationSpeedMultiplier += SKeyboard.MouseDelta.X * 22 * .1f / ClientManager.TS;
                    }

                    if (SKeyboard.KeyStates[SKeys.RMB].WrapperState == ButtonWrapperState.JustReleased)
                    {
                        if (ShipFaction == FactionType.Runners)
                            ShipFaction = FactionType.CIR;
                        else
                            ShipFaction = FactionType.Runners;
                    }

                    // Only the sign of the wheel delta is used, so any scroll moves one hull.
                    if (SKeyboard.MouseWheelDelta != 0 && !Pilot.UsingPrebuilt)
                        archetypeChange = Math.Sign(SKeyboard.MouseWheelDelta);
                }
            }

            // Stepping happens only while CustomizeScreen's TransitionPosition is 0 and its state
            // is Active, and an active ship and at least one hull ID exist.
            if (CustomizeScreen.TransitionPosition == 0f && CustomizeScreen.TransitionState == ScreenTransitionState.Active
                && HullManager.ActiveShip != null && HullIDs.Count > 0)
            {
                if (archetypeChange == 1)
                {
                    // IndexOf returns -1 if the active ship's ID is not in the list; the forward
                    // step then lands on index 0.
                    int index = HullIDs.IndexOf(HullManager.ActiveShip.ID);

                    index++;
                    // Wraps past the end: with 3 hulls, index 2 becomes 3 % 3 = 0.
                    index %= (ushort)HullIDs.Count;

                    SetActiveShip(HullManager.PlayerShips[HullIDs[index]]);
                }
                else if (archetypeChange == -1)
                {
                    int index = HullIDs.IndexOf(HullManager.ActiveShip.ID);

                    index--;

                    // Wraps before the start; a missing ID (-1) becomes -2 here and so selects the
                    // last hull.
                    if (index < 0)
                        index = HullIDs.Count - 1;

                    SetActiveShip(HullManager.PlayerShips[HullIDs[index]]);
                }
            }
        }

        public override void Draw()
        {
            // The star field fades with the cube of the transition: 0.5 gives 0.125.
            StarFieldBatch.Draw((float)Math.Pow(TransitionPosition, 3));

            BG.DrawSpecialCase();

            if (HullManager.ActiveShip == null)
                return;

            // Rotation builds up in Draw, so the spin rate depends on draw calls scaled by
            // TimeSmoothMultiplier.
            ModelYRotation += YRotationSpeed * ClientManager.TimeSmoothMultiplier * RotationSpeedMultiplier;

            HullManager.ActiveShip.Hull.Model.World = Matrix.CreateFromYawPitchRoll(ModelYRotation, 0, ModelZRotation);
            
            // Overwrites only the translation row of the world matrix and keeps the yaw and roll
            // built above.
            HullManager.ActiveShip.Hull.Model.World.M41 = ModelPosition.X;
            HullManager.ActiveShip.Hull.Model.World.M42 = ModelPosition.Y;
            HullManager.ActiveShip.Hull.Model.World.M43 = ModelPosition.Z;

            // For PlayerShipDuo, bone 1 keeps only the translation of its original transform,
            // scaled by ModelScale.
            if (HullManager.ActiveShip is PlayerShipDuo)
                HullManager.ActiveShip.Hull.Model.BoneTransforms[1] =
                    Matrix.CreateTranslation(HullManager.ActiveShip.Hull.Model.OriginalTransforms[1].Translation * ModelScale);

            // The model is drawn with depth testing, counter-clockwise culling and
            // non-premultiplied blending, so ModelAlpha can fade it.
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.DepthStencilState = DepthStencilState.Default;

            // All parameters are set before the draw call at the end, which uses the effect as set
            // up here.
            HangerModelEffect.Parameters["Scale"].SetValue(ModelScale);
            HangerModelEffect.Parameters["MaxScaleReciprocal"].SetValue(MaxScaleReciprocal);
            HangerModelEffect.Parameters["XAspectRatioCorrection"].SetValue(UIManager.HangarXAspect);
            HangerModelEffect.Parameters["YAspectRatioCorrection"].SetValue(UIManager.HangarYAspect);
            HangerModelEffect.Parameters["Alpha"].SetValue(ModelAlpha);

            // Color and emissive maps are looked up by ShipFaction, so toggling the faction swaps
            // the paint with no other change.
            HangerModelEffect.Parameters["ColorMap"].SetValue(HullManager.ActiveShip.Hull.Model.ColorMaps[ShipFaction]);

            HangerModelEffect.Parameters["EmissiveMap"].SetValue(HullManager.ActiveShip.Hull.Model.EmissiveMaps[ShipFaction]);

            HangerModelEffect.Parameters["EnvMap"].SetValue(EnvMap);
            HangerModelEffect.Parameters["LumMap"].SetValue(LumMap);

            HangerModelEffect.Parameters["SpecularColor"].SetValue(HullManager.ActiveShip.Hull.Model.SpecularColor);
            HangerModelEffect.Parameters["SpecularPower"].SetValue(HullManager.ActiveShip.Hull.Model.SpecularPower);

            HangerModelEffect.Parameters["CameraPosition"].SetValue(HangarMainScreen.Camera.Position);

            HangerModelEffect.Parameters["Translation"].SetValue(ModelPosition);
            HangerModelEffect.Parameters["ViewProjection"].SetValue(Camera.ViewProjection);

            HangerModelEffect.Parameters["PermutationMap"].SetValue(TextureManager.SimplexPermutationMap);
            HangerModelEffect.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);

            HangerModelEffect.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);

            HullManager.ActiveShip.Hull.Model.DrawWithPreviouslySetEffect(HangerModelEffect);
        }

        public override void OnExit()
        {
            // Saves user hull templates first and then creates a storage backup, so the backup
            // holds the saved templates.
            base.OnExit();

            HullManager.SaveUserHullTemplates();

            StorageManager.CreateBackUp();
        }

        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();

            // UIManager.ActiveDialogue is read right after DoActionLocal, so the chat is expected
            // to open it. The UI screen is then added only when the dialogue exits, and Update
            // ignores input while it is open.
            if (ActiveMission != null && ActiveMission.HangarChat != null)
            {
                ActiveMission.HangarChat.DoActionLocal();

                UIManager.ActiveDialogue.OnExitLogic = delegate
                {
                    GameScreenManager.AddScreen(UIScreen);
                };
            }
            else
            {
                GameScreenManager.AddScreen(UIScreen);
            }

            // Resets the yaw to -5π/6 radians (-150 degrees) each time the screen transitions in.
            ModelYRotation = -2.6179938f;
        }

        public override void OnTransitionInComplete()
        {
            base.OnTransitionInComplete();

            // Music starts only after the transition in finishes and stops when the exit
            // transition begins.
            AudioManager.PlaySong("hangarWithAView");
        }

        public override void OnBeginTransitionExit()
        {
            AudioManager.StopMusic();

            base.OnBeginTransitionExit();
        }

        /// <summary>
        /// Changes the global active ship, its display scale and the hull name label; the label
        /// adds the prebuilt name in brackets while a prebuilt is in use.
        /// </summary>
        public void SetActiveShip(PlayerShip ship)
        {
            HullManager.ActiveShip = ship;
            ModelScale = GetModifiedScale(HullManager.ActiveShip.Hull.DefaultScale);

            // The label can be null before the UI screen has built its controls; the text update
            // is skipped then.
            if (UIScreen.ActiveHullName != null)
                UIScreen.ActiveHullName.SetText(ship.Hull.Name + ((Pilot.UsingPrebuilt) ? (" - [" + Pilot.PrebuiltName + "]") : "" ));
        }

        /// <summary>
        /// Square root times 1.75: a scale of 4 gives 2 * 1.75 = 3.5.
        /// </summary>
        public static float GetModifiedScale(float scale)
        {
            return (float)Math.Pow(scale, .5) * 1.75f;
        }

        /// <summary>
        /// Example: a max scale of 16 gives 4 * 1.75 = 7, times 4 = 28, and a reciprocal of about
        /// 0.0357.
        /// </summary>
        public static float GetMaxScaleReciprocal()
        {
            return 1 / (GetModifiedScale(HullManager.PlayerShipMaxScale) * 4);
        }
    }
}
