/*
 * Builds and drives the hangar's main menu. It offers buttons for hull selection, customization,
 * prebuilt loadouts, four auxiliary bays and a plex readout, and, when a mission is supplied,
 * mission info, shop and launch controls. Load creates the controls on one canvas, calls
 * HookEvents to attach select and inspection handlers, then picks the default focus;
 * UpdateTransition positions and fades the controls on each transition frame. State is shared
 * through the static HullManager and Pilot, the options tables, and the parent HangarMainScreen,
 * which owns the previewed ship and the reused customize screen. Moving to customize or the shop
 * removes this screen before adding the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI.Controls;
using CydeTia.GUI;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Items;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens
{
    /// <summary>
    /// A null ActiveMission means the hangar is opened outside a mission. It then has no mission
    /// holder, title or shop, keeps the prebuilt button, and Back leaves without asking. With a
    /// mission, bay availability, prebuilt access and launch warnings follow the mission's flags.
    /// </summary>
    public class HangerMainUIScreen : UIGameScreen
    {
        /// <summary>
        /// Fraction of the parent's width that the left-hand buttons slide out to. It is also
        /// reused as a popup height, in the constructor margins and as the 0.25 stacking factor for
        /// ActiveHullName, so changing it moves those too.
        /// </summary>
        const float ButtonWidth = 0.25f;
        /// <summary>
        /// Relative height of one button row; BayList, the help button, the back button and the bay
        /// hull popup height are derived from it.
        /// </summary>
        const float ButtonHeight = 0.05f;
        /// <summary>
        /// Roughly half-intensity grey at half alpha, applied to archetype buttons that have no
        /// hulls available once their owning screen is removed.
        /// </summary>
        private static Color DisabledTint = new Color(127, 127, 127, 127);
        /// <summary>
        /// Static so RefreshTemplateBuyBody, which has no instance, can reach the open prebuilt buy
        /// popup; Buy assigns it when opening that popup and its exit logic resets it to null.
        /// </summary>
        public static UIPopUpScreen PrebuiltBuyScreen;
        /// <summary>
        /// Passed with PrebuiltTemplateCost to GetAllMissingComponents both when the buy body is
        /// built and when the price is recomputed on Buy, so the shown total and the charged total
        /// come from the same inputs.
        /// </summary>
        public static int ForcedResearchCost = 10000;
        public static int PrebuiltTemplateCost = 5000;
        public UIGrid Hulls;
        public UIGrid Prebuilts;
        public UIGrid Customize;
        public UIShadowedLabel ActiveHullName;
        public UIShadowedLabel BayI;
        public UIList BayList;
        public UILabel BayII;
        public UILabel BayIII;
        public UILabel BayIV;
        public UILabel BayV;
        public UIShadowedLabel Plex;
        /// <summary>
        /// Index i in this list pairs with HullManager.AuxBays[i] and with the Roman bay number i +
        /// 2, so index 0 is Bay II.
        /// </summary>
        public List<UILabel> BayControls;
        public Mission ActiveMission;
        public UIShadowedLabel MissionTitle;
        public UIGrid MissionHolder;
        public UIShadowedLabel Shop;
        public UIBar ShopBar;
        public UILabel MissionInfo;
        public UILabel MissionLaunch;
        public ShopScreen ShopScreen;
        public UIShadowedLabel Help;
        /// <summary>
        /// A new list is created each time an archetype is chosen; RefreshArchetypeList fills
        /// whichever list is current, including when it reruns after a purchase.
        /// </summary>
        private UIList ArchetypeList;

        /// <summary>
        /// Each of the four equal base arguments is ButtonWidth + 0.075f, which is 0.325f. The
        /// mission, if any, is stored before Load runs because Load reads it throughout.
        /// </summary>
        public HangerMainUIScreen(Mission activeMission = null)
            : base("Hanger UI Screen", ButtonWidth + 0.075f, ButtonWidth + 0.075f, ButtonWidth + 0.075f, ButtonWidth + 0.075f, ScreenUpdatePriority.IfFocused, ScreenInputPriority.IfFocusedAllowBubbleDown, true)
        {
            ForceCursorTransition = true;
            ActiveMission = activeMission;
        }

        /// <summary>
        /// Order matters here. Controls are created first, HookEvents then attaches handlers to
        /// them, focus defaults are chosen, and base.Load runs last once MainControl is complete.
        /// </summary>
        public override void Load()
        {
            // Controls added to this canvas with a placeholder rectangle are placed for real in
            // UpdateTransition, which runs on every transition frame.
            MainControl = new UICanvas();
            Hulls = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            Hulls.AddUIControl(0, 0, new UILabel(BlendType.Additive, UIThemes.Standard, "Select Hull"));

            Customize = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            Customize.AddUIControl(0, 0, new UILabel(BlendType.Additive, UIThemes.Standard, "Customize Hull"));

            ActiveHullName = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, Fonts.Tahoma_40_Normal_Normal, UIThemes.Standard.TextTint, UIThemes.Standard.TextHighlight, "");
            BayI = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, Fonts.Tahoma_40_Normal_Normal, UIThemes.Standard.TextTint, UIThemes.Standard.TextHighlight, "Bay I");
            Plex = new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.StandardLargeFont.Font, UIManager.HightlightColor, UIManager.HightlightColor, "");

            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1f, Hulls);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1f, Customize);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1f, BayI);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1f, ActiveHullName);
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1f, Plex);

            // Element 0 is the heading. Elements 1 to 4 are one-cell bordered grids, each holding
            // a bay label, while BayControls keeps the labels themselves.
            List<UIControl> bayControlList = new List<UIControl>();
            bayControlList.Add(new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "Auxiliary Bays"));
            UIGrid bayBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1);
            BayII = new UILabel("Bay II", this);
            bayBorder.AddUIControl(0, 0, BayII);
            bayControlList.Add(bayBorder);
            bayBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1);
            BayIII = new UILabel("Bay III", this);
            bayBorder.AddUIControl(0, 0, BayIII);
            bayControlList.Add(bayBorder);
            bayBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1); 
            BayIV = new UILabel("Bay IV", this);
            bayBorder.AddUIControl(0, 0, BayIV);
            bayControlList.Add(bayBorder);
            bayBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1);
            BayV = new UILabel("Bay V", this);
            bayBorder.AddUIControl(0, 0, BayV);
            bayControlList.Add(bayBorder);

            // Missions without auxiliary bays show the bays but disable every one, including the
            // heading.
            if (ActiveMission != null && !ActiveMission.AuxBaysActive)
            {
                for (int i = 0; i < bayControlList.Count; i++)
                {
                    bayControlList[i].Disable();
                }
            }

            // The visible count equals the entry count, five here, so the whole bay list shows
            // without scrolling; UpdateTransition sizes it to five button heights.
            BayList = new UIList(UIThemes.Standard, bayControlList.Count, 0.03f, bayControlList);

            BayControls = new List<UILabel> { BayII, BayIII, BayIV, BayV };
            // RefreshBayLabels walks BayControls and reads ActiveMission, so both must be set
            // before this call.
            RefreshBayLabels();
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, BayList);

            // Set on both this screen and the parent so that either one restores focus to the same
            // control.
            TransitionCompleteDefaultFocus = Hulls;
            Parent.TransitionCompleteDefaultFocus = Hulls;

            if (ActiveMission != null)
            {
                // One row split 1:2 across columns, so the info and shop cell takes a third and
                // Launch two thirds.
                MissionHolder = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Row, 1f), new GridDefinition(PartitionType.Column, 1f), new GridDefinition(PartitionType.Column, 2f));

                // Holds the shop bar canvas and the Info label as its two cells.
                UIGrid infoHolder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 2, 1);
                MissionInfo = new UILabel(BlendType.Alpha, UIThemes.Standard, "Info", false, this);
                Shop = new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "Shop", false, this);
                // Filled each frame by ShopScreen.SetShopButtonData in Update, together with the
                // Shop label.
                ShopBar = new UIBar(Alignment.Left, BlendType.Alpha, "solid", DrawUtil.Gold, DrawUtil.Gold, 0, 1, 0);
                // Outside the unlocked state the Shop label stays in place but is disabled.
                if (!TitleMainScreen.ShopUnlocked())
                    Shop.Disable();
                // The bar and the Shop label are both added over the full cell, one over the
                // other.
                UICanvas barCanvas = new UICanvas();
                barCanvas.AddUIControl(0, 0, 1, 1, ShopBar);
                barCanvas.AddUIControl(0, 0, 1, 1, Shop);

                infoHolder.SetUIControls(barCanvas, MissionInfo);

                MissionLaunch = new UILabel(BlendType.Alpha, UIThemes.StandardLargeFont, "Launch", false, this);

                MissionHolder.SetUIControls(infoHolder, MissionLaunch);
                (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, MissionHolder);

                // The text comes from GetMissionTitleString and is rebuilt by DifficultyChange
                // when the difficulty option changes.
                MissionTitle = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, GetMissionTitleString());
                (MainControl as UICanvas).AddUIControl(0, 0, 1, 0.1f, MissionTitle);
                // Created and added as a child only with a mission; the null check on Shop in
                // Update keeps Update from touching ShopScreen otherwise.
                ShopScreen = new ShopScreen();
                AddChildren(ShopScreen);
            }

            // The help button is ButtonHeight tall and ButtonHeight times the inverse desired
            // aspect ratio wide, placed at the canvas origin inside a thin-bordered grid.
            Help = new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "?", false, this);
            (MainControl as UICanvas).AddUIControl(0, 0, ButtonHeight * ClientManager.InverseDesiredAspectRatio, ButtonHeight, new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, null).SetUIControls(Help));

            // Must follow the creation of Customize, Hulls, the bay labels, Help and, with a
            // mission, MissionLaunch, MissionInfo and Shop, since it assigns handlers to each of
            // them.
            HookEvents();

            // Focus defaults to Hulls, to Customize once a ship exists, and to Launch when a
            // mission is active; later checks override earlier ones.
            if (HullManager.ActiveShip != null)
            {
                // With a prebuilt in use the label reads the hull name followed by the prebuilt
                // name in brackets, e.g. "HullName - [PrebuiltName]". The customize handler later
                // copies this text as its hull label.
                ActiveHullName.SetText(HullManager.ActiveShip.Hull.Name 
                    + (Pilot.UsingPrebuilt ? " - [" + Pilot.PrebuiltName + "]" : ""));
                TransitionCompleteDefaultFocus = Customize;
                Parent.TransitionCompleteDefaultFocus = Customize;
            }
            if (ActiveMission != null)
            {
                TransitionCompleteDefaultFocus = MissionLaunch;
                Parent.TransitionCompleteDefaultFocus = MissionLaunch;
                // Subscribed only with a mission, and Unload unsubscribes under the same condition
                // so the handler is not left on the options table.
                OptionsManager.StringChanges["Game"]["Difficulty"] += DifficultyChange;
            }

            // Back sits at the top right: x = 1 - 0.075 = 0.925, with width 0.075 and one button
            // height.
            UIGrid back = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this).SetUIControls(new UILabel("Back"));
            back.OnSelectLogic = new UIEvent(() =>
                {
                    // Clears LastSelectedControl after backing out, so no control is recorded as
                    // last selected once the screen leaves.
                    Back();
                    LastSelectedControl = null;
                });

            (MainControl as UICanvas).AddUIControl(1 - 0.075f, 0f, 0.075f, ButtonHeight, back);

            // The prebuilt button exists only outside missions or when the mission allows
            // prebuilts; UpdateTransition checks it for null.
            if (ActiveMission == null || ActiveMission.PrebuiltEnabled)
            {
                // Added with an empty rectangle; UpdateTransition puts it to the right of Hulls on
                // the same row.
                Prebuilts = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);

                Prebuilts.AddUIControl(0, 0, new UILabel("Select Prebuilt"));
                (MainControl as UICanvas).AddUIControl(0, 0, 0, 0, Prebuilts);
                // The whole prebuilt picker is rebuilt from current data on each press:
                // thumbnails, side panel and random button. Unlock and ownership state therefore
                // reflect the moment it opens.
                Prebuilts.OnSelectLogic = () =>
                    {
                        Parent.LastSelectedControl = Prebuilts;
                        // These four side-panel controls are shared by every thumbnail's
                        // cursor-over handler, which rewrites their text and tint for the hovered
                        // prebuilt. The shadow copy is offset by the font's shadow offset and
                        // coloured black.
                        UIScrollText sideInfo = new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, "");
                        UIScrollText sideInfoShadow = new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, "") { Offset = UIThemes.Standard.Font.GetShadowOffset() };
                        UIShadowedLabel sideName = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "");
                        UIShadowedLabel sideHullName = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "");

                        // Hovering a prebuilt changes the active ship for preview; previous is
                        // restored on exit unless a Select, Buy or random pick sets it to null to
                        // keep the new choice.
                        PlayerShip previous = HullManager.ActiveShip;
                        // Remember the last non-prebuilt ship only once; if a prebuilt is already
                        // in use, ShipBeforePrebuilt keeps pointing at the ship chosen before any
                        // prebuilt.
                        if (!Pilot.UsingPrebuilt)
                            Pilot.ShipBeforePrebuilt = HullManager.ActiveShip;

                        // The array is sized to the prebuilt count and filled once per key, so
                        // every slot is set.
                        UIControl[] prebuiltArray = new UIControl[HullManager.Prebuilts.Count];
                        // Next free slot in prebuiltArray, advanced once per prebuilt key.
                        int arrayCount = 0;
                        foreach (ushort hullID in HullManager.Prebuilts.Keys)
                        {
                            Hull currentHull = HullManager.Hulls[hullID];
                            // The archetype tint colours the name labels. wTint, the same colour
                            // with alpha set to 0.2, colours the wireframe.
                            Color tint = DrawUtil.ArchetypeTints[currentHull.Archetype];
                            Color wTint = DrawUtil.SetAlpha(tint, 0.2f);
                            UIDynamicWireframe hullModel = new UIDynamicWireframe(Alignment.Center, BlendType.Additive, wTint, wTint, currentHull.Model.Model, false, Vector3.Zero, Vector3.Zero);
                            // Tilted by minus a quarter pi in pitch (45 degrees) and spun about Y
                            // at the hangar's YRotationSpeed * 60f.
                            hullModel.Orientation = Matrix.CreateFromYawPitchRoll(0, -(float)Math.PI / 4, 0);
                            hullModel.AngularVelocities = new Vector3(0, HangarMainScreen.YRotationSpeed * 60f, 0);
                            //instantly set correct y rotation
                            hullModel.CreationTime -= (Parent as HangarMainScreen).ModelYRotation / (HangarMainScreen.YRotationSpeed * 60f);
                            // Each thumbnail canvas is owned by this screen and becomes one cell
                            // of the loadout grid.
                            UIControl canvas = new UICanvas(this);
                            (canvas as UICanvas).AddUIControl(0.1f, 0f, 0.8f, 0.8f, hullModel);
                            // Prebuilts unlock against lifetime plex collected, not current plex;
                            // spending never relocks one.
                            if (Pilot.Nums["Plex Collected"] >= HullManager.PrebuiltCosts[hullID])
                            {
                                // Tinted in the archetype colour for both the normal and
                                // cursor-over states.
                                UIShadowedLabel name = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, tint, tint, HullManager.PrebuiltNames[hullID]);

                                // A saved user template under the prebuilt's name that matches the
                                // prebuilt exactly means it was already bought, so the name is
                                // bracketed.
                                if (HullManager.HullTemplates.ContainsKey(hullID) &&
                                    HullManager.HullTemplates[hullID].ContainsKey(HullManager.PrebuiltNames[hullID]) &&
                                    HullManager.HullTemplates[hullID][HullManager.PrebuiltNames[hullID]].IsSame(HullManager.Prebuilts[hullID]))
                                    name.SetText("[" + name.Text + "]");

                                (canvas as UICanvas).AddUIControl(0, 0.8f, 1, 0.2f, name);
                                (canvas as UICanvas).OnInspectionLogic = new UIEvent(delegate
                                {
                                    // One column split into a title row of 0.111 and a body of
                                    // 0.889, about one ninth and eight ninths.
                                    UIGrid inspectGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Column, 1f),
                                                                                                                new GridDefinition(PartitionType.Row, 0.111f),
                                                                                                                new GridDefinition(PartitionType.Row, 0.889f));
                                    inspectGrid.SetBackgroundColor(Color.Black);
                                    UICanvas inspectCanvas = new UICanvas();
                                    String description = HullManager.PrebuiltDescriptions[hullID];
                                    // The "||" separator is added only when a description exists.
                                    // An empty description leaves just the unlock line, e.g. "-
                                    // Unlocked at [25,000] plex collected."
                                    inspectCanvas.AddUIControl(0, 0, 1, 1, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Dialogue, 0.03f, "- Unlocked at [" + MathUtil.AddCommasToNumber(HullManager.PrebuiltCosts[hullID]) + "] plex collected." + (description != "" ? "||" : "") + description));

                                    // Drawn fainter than the thumbnail, with wTint's alpha set to
                                    // 0.075.
                                    UIDynamicWireframe inspectModel = new UIDynamicWireframe(Alignment.Center, BlendType.Additive, DrawUtil.SetAlpha(wTint, 0.075f), DrawUtil.SetAlpha(wTint, 0.075f), currentHull.Model.Model, false, Vector3.Zero, Vector3.Zero);
                                    inspectModel.Orientation = Matrix.CreateFromYawPitchRoll(0, -(float)Math.PI / 4, 0);
                                    inspectModel.AngularVelocities = new Vector3(0, HangarMainScreen.YRotationSpeed * 60f, 0);
                                    // Same backdating as the grid thumbnails, so the inspected
                                    // model lines up with the hangar model's current yaw.
                                    inspectModel.CreationTime -= (Parent as HangarMainScreen).ModelYRotation / (HangarMainScreen.YRotationSpeed * 60f);
                                    inspectCanvas.AddUIControl(0, 0, 1, 0.9f, inspectModel);

                                    inspectGrid.SetUIControls(new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.StandardLargeFont.Font, tint, tint, HullManager.Hulls[hullID].Name + " - [" + HullManager.PrebuiltNames[hullID] + "]"), inspectCanvas);

                                    // Select applies the prebuilt, Close dismisses the popup and
                                    // Buy opens the purchase popup; canvas is passed as the
                                    // control this popup opens from.
                                    UIPopUpScreen select = GameScreenManager.CreatePopUp(this, inspectGrid, 0.1f, true, canvas, UIManager.SafeArea.ScaleFromCenter(0.45f, 0.9f), "Select", "Close", "Buy").SetAutoTransSpeed(0.1f);

                                    select.Buttons["Select"].OnSelectLogic = new UIEvent(delegate
                                    {
                                        // Clearing previous stops the picker's exit logic from
                                        // restoring the old ship, so the selected prebuilt stays
                                        // active.
                                        previous = null;
                                        Pilot.SetPrebuilt(HullManager.Hulls[hullID], true);
                                        select.ChainBack = true;
                                        select.Back();
                                    });

                                    select.Buttons["Buy"].OnSelectLogic = new UIEvent(delegate
                                    {
                                        // The body lists the missing parts built by
                                        // CreateTemplateBuyBody, with select as their screen. The
                                        // static reference lets RefreshTemplateBuyBody rebuild
                                        // this popup after single parts are bought.
                                        PrebuiltBuyScreen = GameScreenManager.CreatePopUp(this, CreateTemplateBuyBody(HullManager.Prebuilts[hullID], select), 0.1f, true, select.Buttons["Buy"], UIManager.SafeArea.ScaleFromCenter(0.6f, 0.7125f), "Buy", "Cancel");
                                        PrebuiltBuyScreen.SetTransitionEdges();

                                        // On Buy, the missing-parts cost is recomputed. With
                                        // enough current plex a confirm popup opens; otherwise a
                                        // popup states the shortfall, e.g. a cost of 12,000
                                        // against 9,500 current plex asks for "[2,500] more plex".
                                        PrebuiltBuyScreen.Buttons["Buy"].OnSelectLogic = new UIEvent(delegate
                                        {
                                            // Both counts are discarded here and an empty list is
                                            // passed, since only the returned total is needed at
                                            // click time.
                                            int numMissing;
                                            int numOwned;
                                            // The cost is recomputed at click time rather than
                                            // taken from the body shown, so it reflects parts
                                            // bought since the popup opened.
                                            int cost = HullManager.Prebuilts[hullID].GetAllMissingComponents(new List<UIControl>(), ForcedResearchCost, PrebuiltTemplateCost, out numMissing, out numOwned, null);

                                            // Purchase checks current (spendable) plex, unlike
                                            // unlocking which checks plex collected.
                                            if (Pilot.Nums["Current Plex"] >= cost)
                                            {
                                                // The prebuilt's purchase warning text is placed in
                                                // front of the spend question, e.g. a cost of 12000
                                                // reads "Spend [12,000] plex ...".
                                                UIScrollText confirmText = new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, HullManager.Prebuilts[hullID].GetFullPurchaseWarning() + "Spend [" + MathUtil.AddCommasToNumber(cost) + "] plex to purchase remaining parts for [" + HullManager.PrebuiltNames[hullID] + "]?", this);
                                                UIPopUpScreen confirm = GameScreenManager.CreatePopUp(this, confirmText, ButtonWidth, true, PrebuiltBuyScreen.Buttons["Buy"], UIManager.SafeArea.ScaleFromCenter(0.65f, ButtonWidth), "Confirm", "Cancel");
                                                confirm.SetTransitionEdges();

                                                confirm.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate
                                                {
                                                    UIScrollText congratsText = new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "You now own all parts for [" + HullManager.PrebuiltNames[hullID] + "]!|[" + HullManager.PrebuiltNames[hullID] + "] template has been added to [" + HullManager.Hulls[hullID].Name + "].", this);
                                                    // Opened from the confirm popup, so the chain of
                                                    // popups closes back through confirm.
                                                    UIPopUpScreen congrats = GameScreenManager.CreatePopUp(confirm, congratsText, ButtonWidth, true, confirm.Buttons["Confirm"], UIManager.SafeArea.ScaleFromCenter(0.65f, ButtonWidth), "Okay");
                                                    congrats.SetTransitionEdges();
                                                    // An empty input handler keeps the congratulation
                                                    // from being dismissed by back input, so Okay is the
                                                    // only path and the purchase is always applied.
                                                    congrats.HandleInputLogic = new VoidDelegate(() => { });

                                                    congrats.Buttons["Okay"].OnSelectLogic = new UIEvent(delegate
                                                    {
                                                        AudioManager.PlaySound(SBType.UI, "purchase");
                                                        previous = null;
                                                        // The unlock is given the prebuilt's name. The
                                                        // congratulation states the template is added under
                                                        // that name, which is what the bracketed-name and
                                                        // disabled-Buy checks look for on the next opening.
                                                        HullManager.Prebuilts[hullID].DoUnlockLogic(HullManager.PrebuiltNames[hullID], true);
                                                        // Plex is deducted only after the unlock logic runs
                                                        // and only when the congratulation is dismissed;
                                                        // backing out of the confirm costs nothing.
                                                        Pilot.AdjustPlex(-cost);
                                                        // All four saves run together so pilot plex,
                                                        // equipment unlocks, hull unlocks and user templates
                                                        // stay consistent on disk.
                                                        Pilot.Save();
                                                        EquipmentManager.SaveUnlockData();
                                                        HullManager.SaveUnlockData();
                                                        HullManager.SaveUserHullTemplates();
                                                        // ChainBack is set before Back, so the
                                                        // congratulation closes together with the popups it
                                                        // was opened from.
                                                        congrats.ChainBack = true;
                                                        congrats.Back();
                                                    });
                                                });
                                            }
                                            else
                                                GameScreenManager.CreatePopUp(this, new UILabel("You need [" + MathUtil.AddCommasToNumber(cost - Pilot.Nums["Current Plex"]) + "] more plex to purchase [" + HullManager.PrebuiltNames[hullID] + "].", this), ButtonWidth, true, PrebuiltBuyScreen.Buttons["Buy"], UIManager.SafeArea.ScaleFromCenter(0.65f, ButtonWidth));
                                        });

                                        PrebuiltBuyScreen.OnExitLogic = new VoidDelegate(() =>
                                        {
                                            // The static reference is cleared so
                                            // RefreshTemplateBuyBody stops rebuilding a closed
                                            // screen.
                                            PrebuiltBuyScreen = null;
                                            (Parent as HangarMainScreen).InitHullIDs();
                                            // After the buy popup closes, the parent's hull IDs
                                            // are rebuilt and the plex readout is updated, whether
                                            // or not anything was bought.
                                            RefreshPlex();
                                        });
                                    });

                                    // Same owned test as the bracketed name: once the template
                                    // exists and matches, Buy is disabled.
                                    if (HullManager.HullTemplates.ContainsKey(hullID) &&
                                        HullManager.HullTemplates[hullID].ContainsKey(HullManager.PrebuiltNames[hullID]) &&
                                        HullManager.HullTemplates[hullID][HullManager.PrebuiltNames[hullID]].IsSame(HullManager.Prebuilts[hullID]))
                                        select.Buttons["Buy"].Disable();
                                });
                                // Prebuilts at or above the threshold cost replace the inspection
                                // popup with the purchase popup and are drawn greyed out.
                                if (HullManager.PrebuiltCosts[hullID] >= HullManager.PrebuiltCostThreshold)
                                {
                                    (canvas as UICanvas).OnInspectionLogic = GameScreenManager.CreatePurchasePop(this, (canvas as UICanvas));
                                    // Setting 127 on each colour channel with alpha 60 greys out
                                    // the wireframe.
                                    hullModel.SetForegroundColor(new Color(127, 127, 127, 60));
                                }
                                (canvas as UICanvas).OnCursorOverDelegate = new UIEvent(delegate
                                {
                                    (Parent as HangarMainScreen).SetActiveShip(HullManager.PlayerShips[hullID]);

                                    // Hovering first makes this prebuilt's hull the parent's
                                    // active ship, which the picker's exit logic undoes unless
                                    // previous was cleared. The description is then written twice:
                                    // once as tinted text and once as its black shadow.
                                    sideInfo.SetText(HullManager.PrebuiltDescriptions[hullID], UIThemes.Standard);
                                    sideInfoShadow.SetText(HullManager.PrebuiltDescriptions[hullID], UIThemes.Standard);


                                    sideInfo.SetForegroundColor(tint);
                                    sideInfoShadow.SetForegroundColor(Color.Black);

                                    sideName.SetText(HullManager.PrebuiltNames[hullID]);
                                    sideHullName.SetText(HullManager.Hulls[hullID].Name);

                                    sideName.SetForegroundColor(tint);
                                    sideHullName.SetForegroundColor(tint);
                                });
                            }
                            else
                            {
                                (canvas as UICanvas).AddUIControl(0, 0, 1, 1, new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.StandardLargeFont.Font, tint, tint, "?"));
                                // Locked prebuilts keep a faint model: every tint alpha is scaled
                                // to one tenth, e.g. alpha 200 becomes 20.
                                hullModel.ActiveTint.W *= 0.1f;
                                // The byte cast truncates, so an alpha of 127 becomes 12.
                                hullModel.Tint.A = (byte)(hullModel.Tint.A * 0.1f);
                                hullModel.TintCursorOver.A = (byte)(hullModel.TintCursorOver.A * 0.1f);
                                (canvas as UICanvas).OnSelectLogic = new UIEvent(delegate
                                {
                                    // The shortfall is the unlock cost minus lifetime plex
                                    // collected and is positive in this branch, e.g. a cost of
                                    // 50,000 with 32,000 collected shows "[18,000] more plex".
                                    UIScrollText text = new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "Unlocked at [" + MathUtil.AddCommasToNumber(HullManager.PrebuiltCosts[hullID]) + "] plex collected."
                                                                                                                                    + "||You need to collect [" + MathUtil.AddCommasToNumber(HullManager.PrebuiltCosts[hullID] - Pilot.Nums["Plex Collected"]) + "] more plex.", this);
                                    GameScreenManager.CreatePopUp(this, text, ButtonWidth, false, canvas, UIManager.SafeArea.ScaleFromCenter(0.5f, ButtonWidth), "Close");
                                });
                            }
                            prebuiltArray[arrayCount++] = (UIControl)canvas;
                        }

                        // The grid holds at most 30 cells (5 by 6); more prebuilts than that would
                        // not fit.
                        UIGrid loadouts = new UIGrid(BlendType.Alpha, UIThemes.Dialogue, 5, 6, null);

                        // Thumbnails are placed into the 5 by 6 grid in the key order of
                        // HullManager.Prebuilts.
                        loadouts.SetUIControlsColumns(prebuiltArray);

                        UICanvas middleUI = new UICanvas();

                        // The loadout grid takes 0.675 of the width and the side panel the
                        // remaining 0.325.
                        float sideWidth = 0.675f;

                        middleUI.AddUIControl(0f, 0f, sideWidth, 1f, loadouts);

                        UIControl rightSideClosure = new UICanvas();
                        (rightSideClosure as UICanvas).AddUIControl(0f, 0f, 1, 1f, sideInfoShadow);
                        (rightSideClosure as UICanvas).AddUIControl(0f, 0f, 1, 1f, sideInfo);

                        // Rows of 0.1, ButtonHeight (0.05), 0.8 and 0.1 hold, in order, the
                        // prebuilt name, the hull name, the description and the random button.
                        UIGrid rightSide = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, null, new GridDefinition(PartitionType.Row, 0.1f),
                                                                                                          new GridDefinition(PartitionType.Row, ButtonHeight),
                                                                                                          new GridDefinition(PartitionType.Row, 0.8f),
                                                                                                          new GridDefinition(PartitionType.Row, 0.1f),
                                                                                                          new GridDefinition(PartitionType.Column, 1f));


                        UIShadowedLabel randomSelect = new UIShadowedLabel(BlendType.Alpha, UIThemes.StandardLargeFont, "Select Random", false, this);

                        rightSide.SetUIControls(sideName, sideHullName, rightSideClosure, randomSelect);
                        middleUI.AddUIControl(sideWidth, 0f, 1 - sideWidth, 1f, rightSide);

                        randomSelect.OnSelectLogic = new UIEvent(delegate
                        {
                            // The Confirm/Back popup is anchored at the button's top-left, starts
                            // with zero height and opens to the button's own size.
                            UIPopUpScreen randPop = GameScreenManager.CreatePopUp(this, null, 1f, true, randomSelect, randomSelect.DisplayRectangle.TopLeft, new Vector2(randomSelect.DisplayRectangle.Size.X, 0f), randomSelect.DisplayRectangle.TopLeft, randomSelect.DisplayRectangle.Size, "Confirm", "Back");
                            randPop.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate
                                {
                                    // Unlocked prebuilt IDs come from HullManager at confirm time,
                                    // not from the thumbnails built above.
                                    List<ushort> unlockedPrebuiltHulls = HullManager.GetUnlockedPrebuiltIds();

                                    // With no prebuilt unlocked there is nothing to pick, so the
                                    // popup just closes.
                                    if (unlockedPrebuiltHulls.Count == 0)
                                    {
                                        randPop.Back();
                                        return;
                                    }
                                    previous = null;
                                    // Rand.Next(count) returns an index from 0 to count - 1, so
                                    // with three unlocked hulls any of indices 0, 1 and 2 can be
                                    // picked.
                                    ushort selectedHullID = unlockedPrebuiltHulls[ClientManager.Rand.Next(unlockedPrebuiltHulls.Count)];
                    
                                    // The pick is applied both to the pilot and as the parent's
                                    // active ship, so the preview already shows it when the picker
                                    // closes.
                                    Pilot.SetPrebuilt(HullManager.Hulls[selectedHullID], true);

                                    (Parent as HangarMainScreen).SetActiveShip(HullManager.PlayerShips[selectedHullID]);

                                    randPop.ChainBack = true;
                                    randPop.Back();
                                });
                        });

                        // Full safe-area popup with zero margin that returns to the Prebuilts
                        // button.
                        UIPopUpScreen popUp = GameScreenManager.CreatePopUp(this, middleUI, 0f, false, Prebuilts, UIManager.SafeArea.ScaleFromCenter(1f, 1f));
                        popUp.SetTransitionEdges();

                        // The hangar UI is hidden behind the full-screen prebuilt picker once it
                        // has opened, and shown again on exit.
                        popUp.OnTransitionInCompleteLogic = new VoidDelegate(() => { MainControl.SetAlphaMultiplier(0); });

                        popUp.OnExitLogic = new VoidDelegate(() =>
                        {
                            MainControl.SetAlphaMultiplier(1);
                            // Restores the previewed-away ship only when no selection was made;
                            // null means the new choice stands.
                            if (previous != null)
                                (Parent as HangarMainScreen).SetActiveShip(previous);
                        });
                        // A black background at alpha 175 dims the scene behind the picker, while
                        // the loadout grid's own background alpha is set to zero.
                        popUp.MainControl.SetBackgroundColor(Color.Black);
                        popUp.MainControl.SetBackgroundAlpha(175);
                        loadouts.SetBackgroundAlpha(0);
                    };
            }

            base.Load();
        }

        /// <summary>
        /// Unsubscribes under the same mission test Load used to subscribe, so a screen built
        /// without a mission never touches the difficulty event.
        /// </summary>
        public override void Unload()
        {
            if (ActiveMission != null)
            {
                OptionsManager.StringChanges["Game"]["Difficulty"] -= DifficultyChange;
            }
            base.Unload();
        }

        /// <summary>
        /// Handlers close over this screen's controls and read shared manager state when they run,
        /// not when they are assigned, so they see the current ship, plex and bays at that moment.
        /// </summary>
        private void HookEvents()
        {
            // Records itself as the parent's last selected control, then does nothing more without
            // an active ship.
            Customize.OnSelectLogic = delegate
                {
                    Parent.LastSelectedControl = Customize;
                    if (HullManager.ActiveShip != null)
                    {
                        // This screen is removed before the customize screen is added, so only one
                        // of them is on the stack.
                        GameScreenManager.RemoveScreen(this);
                        // CustomizeScreen is the parent's reused instance, so its hull label and
                        // wireframe are set after it is added. A prebuilt shows the combined name
                        // from ActiveHullName; otherwise the plain hull name is shown.
                        GameScreenManager.AddScreen((Parent as HangarMainScreen).CustomizeScreen);
                        (Parent as HangarMainScreen).CustomizeScreen.HullLabel.SetText(Pilot.UsingPrebuilt ?
                                                                                             ActiveHullName.Text
                                                                                             : HullManager.ActiveShip.Hull.Name);
                        (Parent as HangarMainScreen).CustomizeScreen.HullWireframe.SetModel(
                                                                    HullManager.ActiveShip.Hull.Model.Model,
                                                                    true,
                                                                    HullManager.ActiveShip.Hull.Model.OriginalTransforms);
                    }
                };

            Customize.OnInspectionLogic = delegate
                {
                    // Inspection needs an active ship; with none there is nothing to show.
                    if (HullManager.ActiveShip != null)
                        GameScreenManager.CreateHullInspect(HullManager.ActiveShip.ID, this, Customize);
                };

            // Builds a dropdown of the six archetypes below Hulls, each opening a hull list for
            // that archetype.
            Hulls.OnSelectLogic = delegate
                {
                    Parent.LastSelectedControl = Hulls;
                    // Six archetype entries, cast from byte values 0 to 5.
                    int numSubOptions = 6;
                    String[] archetypes = new String[numSubOptions];
                    for (int i = 0; i < archetypes.Length; i++)
                        archetypes[i] = ((Archetype)(byte)i).ToString();

                    // The popup starts at the top-left of Hulls with zero height and grows to the
                    // width of Hulls and six times its height, one row per archetype.
                    UIPopUpScreen archePop = GameScreenManager.CreatePopUp(this, null, 1, false, Hulls, Hulls.DisplayRectangle.TopLeft, new Vector2(Hulls.DisplayRectangle.Size.X, 0), Hulls.DisplayRectangle.TopLeft + new Vector2(0, Hulls.DisplayRectangle.Size.Y * archetypes.Length), new Vector2(Hulls.DisplayRectangle.Size.X, Hulls.DisplayRectangle.Size.Y * archetypes.Length), archetypes);

                    for (int i = 0; i < archetypes.Length; i++)
                    {
                        // Copy of the loop index so each button's handler captures its own
                        // archetype rather than the final value.
                        int j = i;
                        archePop.Buttons[archetypes[i]].OnSelectLogic = new UIEvent(delegate
                        {
                            UIControl chosenControl = archePop.Buttons[archetypes[j]];
                            // Six visible rows, one per archetype count.
                            ArchetypeList = new UIList(UIThemes.Standard, archetypes.Length, 0.03f);
                            RefreshArchetypeList((Archetype)(byte)j);

                            // The hull list opens at the archetype popup's top-right with the same
                            // size.
                            GameScreenManager.CreatePopUp(this, ArchetypeList, 0, false, chosenControl, archePop.MainControl.DisplayRectangle.TopRight, new Vector2(0, archePop.MainControl.DisplayRectangle.Size.Y), archePop.MainControl.DisplayRectangle.TopRight, archePop.MainControl.DisplayRectangle.Size);
                        });

                        // Archetypes with no available hulls stay listed but lose their owning
                        // screen, so they cannot be picked, and are tinted grey.
                        if ((Parent as HangarMainScreen).NumHullsAvailableOfArchetype((Archetype)(byte)i) == 0)
                        {
                            archePop.Buttons[archetypes[i]].OwningScreen = null;
                            archePop.Buttons[archetypes[i]].SetForegroundColor(DisabledTint);
                        }
                        // Called on every pass of the loop; the last call sees every button's
                        // final state.
                        archePop.SetAutoCursorFocusToFirstActiveButton();
                    }
                };
            // The expanded archetype menu assigned just above is discarded here; selecting the
            // hull button does nothing and only the inspection popup is reachable.
            Hulls.OnSelectLogic = null;
            Hulls.OnInspectionLogic = GameScreenManager.CreatePurchasePop(this, Hulls);

            // Indices 0 to 3 tie Bay II to Bay V to AuxBays[0] to AuxBays[3].
            SetBayButtonSelectLogic(BayII, 0);
            SetBayButtonSelectLogic(BayIII, 1);
            SetBayButtonSelectLogic(BayIV, 2);
            SetBayButtonSelectLogic(BayV, 3);
            if (ActiveMission != null)
            {
                MissionLaunch.OnSelectLogic = delegate
                {
                    String launchWarnings = GetLaunchWarningString();
                    // An empty warning string, including when warnings are turned off in options,
                    // skips the warning dialog and asks for plain confirmation.
                    if (launchWarnings == "")
                    {
                        // The plain confirmation opens at the mission holder's top-right, lowered
                        // by one Customize height, and is 1.5 times the holder's height.
                        Vector2 popLoc = MissionLaunch.Parent.DisplayRectangle.TopRight + new Vector2(0, Customize.DisplayRectangle.Size.Y);
                        Vector2 scale = MissionLaunch.Parent.DisplayRectangle.Size;
                        scale *= new Vector2(1, 1.5f);

                        UIPopUpScreen pop = GameScreenManager.CreatePopUp(this, null, 1f, false, MissionLaunch, popLoc, new Vector2(0, scale.Y), popLoc, scale, "Confirm", "Change Difficulty", "Cancel");
                        pop.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate
                        {
                            // The parent unloads on exit and queues the mission's next screen, so
                            // removing it launches the mission.
                            Parent.UnloadOnExit = true;
                            // The next screen is queued before the parent is removed, so it is
                            // added once the parent has unloaded.
                            Parent.ScreensToAddOnUnload.Add(ActiveMission.CreateNextScreen(true, true));
                            GameScreenManager.RemoveScreen(Parent);
                        });
                        pop.Buttons["Change Difficulty"].OnSelectLogic = new UIEvent(delegate
                        {
                            Vector2 diffPopLoc = pop.MainControl.DisplayRectangle.TopRight;
                            // Three difficulty rows, opened to the right of the confirmation popup
                            // with the same size.
                            GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 3, 0.03f, GameScreenManager.CreateDifficultyControls(this)), 0f, false, pop.Buttons["Confirm"], diffPopLoc, new Vector2(0f, scale.Y), diffPopLoc, scale);
                        });
                    }
                    else
                    {
                        UIGrid display = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Column, 1f),
                                                                                              new GridDefinition(PartitionType.Row, 0.15f),
                                                                                              new GridDefinition(PartitionType.Row, 0.7f),
                                                                                              new GridDefinition(PartitionType.Row, 0.15f));
                        UILabel makeChange = new UILabel("Make Changes", this);
                        display.SetUIControls(new UILabel("WARNING"), new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, launchWarnings), makeChange);
                        UIPopUpScreen pop = GameScreenManager.CreatePopUp(this, display, 0.125f, true, MissionLaunch, UIManager.SafeArea.ScaleFromCenter(0.475f, 0.525f), "Confirm", "Change Difficulty", "Cancel");
                        pop.SetTransitionEdges();
                        // The cursor starts on Confirm, so launching despite warnings takes one
                        // press.
                        pop.AutoCursorFocus = pop.Buttons["Confirm"];
                        pop.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate
                            {
                                Parent.UnloadOnExit = true;
                                Parent.ScreensToAddOnUnload.Add(ActiveMission.CreateNextScreen(true, true));
                                GameScreenManager.RemoveScreen(Parent);
                            });
                        pop.Buttons["Change Difficulty"].OnSelectLogic = new UIEvent(delegate
                        {
                            Vector2 diffPopLoc = pop.MainControl.DisplayRectangle.BottomLeft;
                            // Three rows, each as tall as the Change Difficulty button, opening
                            // downward from the popup's bottom-left at the popup's width.
                            Vector2 scale = new Vector2(pop.MainControl.DisplayRectangle.Size.X, pop.Buttons["Change Difficulty"].DisplayRectangle.Size.Y * 3);
                            GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 3, 0.03f, GameScreenManager.CreateDifficultyControls(this)), 0f, false, pop.Buttons["Confirm"], diffPopLoc, new Vector2(scale.X, 0f), diffPopLoc, scale);
                        });

                        makeChange.OnSelectLogic = new UIEvent(delegate
                        {
                            // Option 0 is always Bay I, the active ship. The rest name filled bays
                            // only, e.g. "Bay III - HullName" for AuxBays[1].
                            List<String> bayNames = new List<String>();
                            List<UIEvent> bayEvents = new List<UIEvent>();
                            bayNames.Add("Bay I - " + HullManager.ActiveShip.Hull.Name);
                            if (ActiveMission.AuxBaysActive)
                            {
                                for (int i = 0; i < HullManager.AuxBays.Length; i++)
                                {
                                    if (HullManager.AuxBays[i] != null)
                                    {
                                        bayNames.Add("Bay " + MathUtil.NumberToRoman(i + 2) + " - " + HullManager.Hulls[HullManager.AuxBays[i].ID].Name);
                                        // bayEvents only gets entries for filled bays, so bayIndex
                                        // maps to the n-th filled bay, not to bay index n.
                                        bayEvents.Add(BayControls[i].OnInspectionLogic);
                                    }
                                }
                            }
                            String[] bayOptions = bayNames.ToArray();

                            // Placed at the warning popup's right edge, raised by 13.75% of its
                            // height, at half its width and 12% of its height per option; e.g.
                            // three options give 36%.
                            Vector2 popLoc = new Vector2(pop.MainControl.DisplayRectangle.Right, pop.MainControl.DisplayRectangle.Top - pop.MainControl.DisplayRectangle.Size.Y * 0.1375f);
                            Vector2 scale = new Vector2(pop.MainControl.DisplayRectangle.Size.X * 0.5f, pop.MainControl.DisplayRectangle.Size.Y * 0.12f * bayOptions.Length);

                            UIPopUpScreen changePop = GameScreenManager.CreatePopUp(pop, null, 1f, false, makeChange, popLoc, new Vector2(0, scale.Y), popLoc, scale, bayOptions);
                            changePop.Buttons[bayOptions[0]].OnSelectLogic = new UIEvent(delegate
                            {
                                // Actions run from the warning popup's exit logic so the popup
                                // stack is fully closed before switching screens.
                                pop.OnExitLogic += new VoidDelegate(() =>
                                {
                                    Customize.OnSelectLogic();
                                });
                                changePop.ChainBack = true;
                                changePop.Back();
                            });
                            for (int i = 1; i < bayOptions.Length; i++)
                            {
                                // Captured per iteration so each button calls its own entry in
                                // bayEvents.
                                int bayIndex = i - 1;
                                changePop.Buttons[bayOptions[i]].OnSelectLogic = new UIEvent(delegate
                                {
                                    pop.OnExitLogic += new VoidDelegate(() =>
                                    {
                                        bayEvents[bayIndex]();
                                        // Focus returns to MissionLaunch after the bay handler
                                        // runs.
                                        Parent.LastSelectedControl = MissionLaunch;
                                        LastSelectedControl = MissionLaunch;
                                    });
                                    changePop.ChainBack = true;
                                    changePop.Back();
                                });
                            }
                        });

                        // This replaces the bay-change menu assigned just above, so "Make Changes"
                        // opens the purchase popup instead of the list of bays to edit.
                        makeChange.OnSelectLogic = GameScreenManager.CreatePurchasePop(this, makeChange);
                    }
                };
                // Shows the mission description in a scroll box with ButtonHeight margins.
                MissionInfo.OnSelectLogic = delegate
                {
                    GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Dialogue, 0.03f, ActiveMission.GetDescription()).AdjustMargins(ButtonHeight, ButtonHeight), 0.1f, false, MissionInfo, UIManager.SafeArea.ScaleFromCenter(0.625f, 0.625f));
                };
                // Same swap pattern as customize: this screen is removed before the shop is added.
                Shop.OnSelectLogic = delegate
                {
                    GameScreenManager.RemoveScreen(this);
                    GameScreenManager.AddScreen(ShopScreen);
                };
            }
            // The help text is built at press time, so the key bindings it shows match the current
            // input map.
            Help.OnSelectLogic = delegate
                {
                    GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, GetHelpText(), this), 0.075f, false, Help, UIManager.SafeArea.ScaleFromCenter(0.6666f, 0.9f));
                };
        }

        /// <summary>
        /// Requires ArchetypeList to exist. It replaces the list's controls, then appends the
        /// purchasable hulls, and reruns itself after a purchase made from its own inspection
        /// popup.
        /// </summary>
        private void RefreshArchetypeList(Archetype archetype)
        {
            // The list holds owned-and-available hulls sorted by name first, then purchasable ones
            // appended in their own sorted order.
            List<ushort> hullIds = HullManager.HullIDsByArchetype[archetype];
            List<UIControl> labelControls = new List<UIControl>(hullIds.Count);
            for (int i = 0; i < hullIds.Count; i++)
            {
                ushort hullId = HullManager.HullIDsByArchetype[archetype][i];
                if ((Parent as HangarMainScreen).HullIsAvailable(hullId))
                {
                    UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                    UILabel label = new UILabel(BlendType.Alpha, UIThemes.Standard, HullManager.Hulls[hullId].Name);
                    border.AddUIControl(1, 1, label);
                    // Halves both border widths for a slimmer frame than the standard theme.
                    border.BorderWidth *= 0.5f;
                    border.BorderWidthHorizontal *= 0.5f;
                    border.OnSelectLogic = new UIEvent(delegate
                        {
                            HangarMainScreen p = Parent as HangarMainScreen;
                            // Picking a regular hull clears any prebuilt in use before the hull is
                            // activated.
                            Pilot.SetPrebuilt(null, true);
                            // Choosing the hull that is already active goes straight to
                            // customizing instead of reselecting it.
                            if (HullManager.ActiveShip == HullManager.PlayerShips[hullId])
                                Customize.OnSelectLogic();
                            // Runs even after Customize.OnSelectLogic, so the selected hull is set
                            // active again.
                            p.SetActiveShip(HullManager.PlayerShips[hullId]);
                        });
                    border.OnInspectionLogic = new UIEvent(delegate
                    {
                        GameScreenManager.CreateHullInspect(hullId, this, border);
                    });

                    labelControls.Add(border);
                }
            }

            // Sorting happens before the purchasable hulls are appended, so owned hulls stay in
            // their own block above them.
            ArchetypeList.SetControls(labelControls);
            ArchetypeList.SortByString();

            List<UIControl> purchaseLabelControls = new List<UIControl>();

            for (int i = 0; i < hullIds.Count; i++)
            {
                Hull currentHull = HullManager.Hulls[hullIds[i]];
                if ((Parent as HangarMainScreen).HullIsAvailableForPurchase(currentHull.ID))
                {
                    UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                    UILabel label = new UILabel(BlendType.Alpha, UIThemes.Standard, currentHull.Name);
                    border.AddUIControl(1, 1, label);
                    border.BorderWidth *= 0.5f;
                    border.BorderWidthHorizontal *= 0.5f;

                    // Green means affordable and unlocked, orange affordable but locked, red not
                    // affordable; alpha falls with each.
                    if (Pilot.CurrentPlex >= currentHull.FullCost)
                    {
                        // Affordability compares current plex with the hull's full cost. The alpha
                        // multipliers are 1, 0.666 and 0.333 for green, orange and red.
                        if (currentHull.Unlocked)
                            border.SetForegroundColor(DrawUtil.MultiplyAlpha(DrawUtil.PurchaseGreen, 1));
                        else
                            border.SetForegroundColor(DrawUtil.MultiplyAlpha(DrawUtil.PurchaseOrange, 0.666f));
                    }
                    else
                        border.SetForegroundColor(DrawUtil.MultiplyAlpha(DrawUtil.PurchaseRed, 0.333f));

                    border.OnInspectionLogic = new UIEvent(delegate
                        {
                            UIPopUpScreen popScreen = GameScreenManager.CreateHullInspect(currentHull.ID, this, border, true);

                            // Added with += on each inspection, so a hull inspected several times
                            // attaches several handlers.
                            popScreen.OnRemoveLogic += delegate
                                {
                                    // After a purchase the list is rebuilt to move the hull to the
                                    // owned section and rescrolled to it.
                                    if (currentHull.Owned)
                                    {
                                        RefreshArchetypeList(archetype);
                                        // The rebuilt entries are new controls, so they are given
                                        // the active popup as owning screen before scrolling to
                                        // the bought hull.
                                        ArchetypeList.SetChildrenOwningScreen(GameScreenManager.ActivePopUp);
                                        ArchetypeList.ScrollToLabel(currentHull.Name);
                                        RefreshPlex();
                                        (Parent as HangarMainScreen).InitHullIDs();
                                    }
                                };
                        });
                    purchaseLabelControls.Add(border);
                }
            }

            // This list is used only to sort the purchasable entries, which are then moved into
            // ArchetypeList one by one.
            UIList purchases = new UIList(UIThemes.Standard, 3, 0.03f, purchaseLabelControls).SortByString();

            for (int i = 0; i < purchases.Controls.Count; i++)
                ArchetypeList.Add(purchases.Controls[i]);
        }

        /// <summary>
        /// Returns an empty string when launch warnings are off or nothing is wrong. Otherwise it
        /// returns one block per affected bay, e.g. "----====[Bay I - HullName]====----|", then the
        /// warnings, then "||".
        /// </summary>
        private String GetLaunchWarningString()
        {
            if (OptionsManager.Strings["Game"]["Launch Warnings"] == "Off")
                return "";
            String warningsString = "";

            HullTemplateData templateData = HullManager.HullTemplates[HullManager.ActiveShip.ID]["[Active]"];

            String eWarnings = Pilot.UsingPrebuilt ? "" : HangarMainScreen.HullEquipmentWarnings(templateData, ActiveMission.ValidPlayerHulls);
            if (eWarnings != "")
            {
                warningsString += "----====[Bay I - " + HullManager.Hulls[(int)templateData.ID].Name + "]====----|";
                warningsString += eWarnings + "||";
            }

            if (ActiveMission.AuxBaysActive)
            {
                // j runs over the auxiliary bays and j + 2 gives the Roman bay number, so j = 0 is
                // Bay II.
                for (int j = 0; j < HullManager.AuxBays.Length; j++)
                {
                    // Empty bays and bays holding one of the prebuilt templates are skipped.
                    if (HullManager.AuxBays[j] != null && !HullManager.Prebuilts.Values.Contains(HullManager.AuxBays[j]))
                    {
                        templateData = HullManager.AuxBays[j];
                        eWarnings = HangarMainScreen.HullEquipmentWarnings(templateData, ActiveMission.ValidPlayerHulls);
                        if (eWarnings != "")
                        {
                            warningsString += "----====[Bay " + MathUtil.NumberToRoman(j + 2) + " - " + HullManager.Hulls[templateData.ID].Name + "]====----|";
                            warningsString += eWarnings + "||";
                        }
                    }
                }
            }
            return warningsString;
        }

        /// <summary>
        /// Rewrites each bay label from HullManager.AuxBays and reapplies the active ship. It runs
        /// from Load, on each transition in, and after each bay change.
        /// </summary>
        private void RefreshBayLabels()
        {
            HullTemplateData data;
            for (int i = 0; i < BayControls.Count; i++)
            {
                // Without auxiliary bays in the mission, each bay label loses its owning screen
                // and cannot be interacted with.
                if (ActiveMission != null && !ActiveMission.AuxBaysActive)
                    BayControls[i].OwningScreen = null;

                data = HullManager.AuxBays[i];
                // An empty bay shows its default name, e.g. index 0 reads "Bay II"; a filled one
                // reads "HullName - TemplateName".
                if (data == null)
                    BayControls[i].SetText("Bay " + MathUtil.NumberToRoman(i + 2));
                else
                {
                    BayControls[i].SetText(HullManager.Hulls[data.ID].Name + " - " + data.TemplateName);

                    // Bays holding a hull the mission does not allow are tinted red.
                    if (ActiveMission != null && ActiveMission.AuxBaysActive && !ActiveMission.ValidPlayerHulls(HullManager.Hulls[data.ID]))
                        BayControls[i].SetForegroundColor(new Color(255, 0, 0));
                }
            }
            // Resets the active ship, since bay inspection may have switched it to a bay's hull.
            if (HullManager.ActiveShip != null)
                (Parent as HangarMainScreen).SetActiveShip(HullManager.ActiveShip);
        }

        /// <summary>
        /// Shows current, spendable plex with thousands separators, e.g. 12345 as "Plex: 12,345".
        /// </summary>
        private void RefreshPlex()
        {
            Plex.SetText("Plex: " + MathUtil.AddCommasToNumber(Pilot.CurrentPlex));
        }

        /// <summary>
        /// Wires one auxiliary bay button; index selects the AuxBays slot that it writes and
        /// clears.
        /// </summary>
        private void SetBayButtonSelectLogic(UILabel button, int index)
        {
            button.OnSelectLogic = new UIEvent(delegate
                {
                    Parent.LastSelectedControl = button;

                    // Casts 0 to 5 to the six Archetype values, giving the same names Hulls uses.
                    String[] archetypes = new string[6];
                    for (int i = 0; i < archetypes.Length; i++)
                        archetypes[i] = ((Archetype)i).ToString();

                    String clearString = "[Empty Bay]";

                    // Five visible rows in the hull and template lists; the hull popup height is 5
                    // * ButtonHeight * 2 = 0.5.
                    byte numSubOptions = 5;
                    // Height for seven rows: six archetypes plus the empty-bay option, each
                    // including border on both sides.
                    float archePopHeight = (button.DisplayRectangle.Size.Y + UIThemes.Standard.BorderWidth * 2) * 7;
                    Vector2 archePopLoc = button.Parent.DisplayRectangle.TopRight + new Vector2(0, UIThemes.Standard.BorderWidth);
                    // The clear option is appended after the six archetypes, so it is the seventh
                    // button.
                    UIPopUpScreen archePop = GameScreenManager.CreatePopUp(this, null, 1, false, button, archePopLoc, new Vector2(0, archePopHeight), archePopLoc, new Vector2(button.Parent.DisplayRectangle.Size.X, archePopHeight), archetypes.Concat(new String[] { clearString }).ToArray());
                    for (int i = 0; i < archetypes.Length; i++)
                    {
                        int j = i;
                        archePop.Buttons[archetypes[i]].OnSelectLogic = new UIEvent(delegate
                            {
                                UIControl archeControl = archePop.Buttons[archetypes[j]];
                                // The j copy keeps each handler on its own archetype.
                                List<ushort> IDs = HullManager.HullIDsByArchetype[(Archetype)j];
                                List<UIControl> labelControls = new List<UIControl>(IDs.Count);
                                for (int k = 0; k < IDs.Count; k++)
                                {
                                    ushort hullId = HullManager.HullIDsByArchetype[(Archetype)j][k];
                                    // Lists hulls that are owned or whose prebuilt is unlocked.
                                    if (HullManager.Hulls[hullId].Owned || PrebuiltAvailable(hullId))
                                    {
                                        UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                                        UILabel label = new UILabel(BlendType.Alpha, UIThemes.Standard, HullManager.Hulls[hullId].Name);
                                        border.AddUIControl(1, 1, label);

                                        border.BorderWidth *= 0.5f;
                                        border.BorderWidthHorizontal *= 0.5f;
                                        border.OnSelectLogic = new UIEvent(delegate
                                        {
                                            // Offers every saved template of the hull except one,
                                            // and adds the prebuilt last when it is unlocked.
                                            List<UIControl> templateControls = new List<UIControl>(HullManager.HullTemplates[hullId].Count);
                                            foreach (String templateName in HullManager.HullTemplates[hullId].Keys)
                                            {
                                                // The "Tuned: Balance" template is never offered for
                                                // a bay.
                                                if (templateName != "Tuned: Balance")
                                                    templateControls.Add(CreateBayControl(HullManager.HullTemplates[hullId][templateName], index));
                                            }
                                            if (PrebuiltAvailable(hullId))
                                                templateControls.Add(CreateBayControl(HullManager.Prebuilts[hullId], index));

                                            // The template popup opens at the right edge of the
                                            // hull popup, level with the chosen row, and takes
                                            // that popup's size.
                                            GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, numSubOptions, 0.03f, templateControls), 0, false, border, new Vector2(border.OwningScreen.MainControl.DisplayRectangle.Right, border.DisplayRectangle.Top + border.BorderWidth), new Vector2(0, border.OwningScreen.MainControl.DisplayRectangle.Size.Y), new Vector2(border.OwningScreen.MainControl.DisplayRectangle.Right, border.DisplayRectangle.Top + border.BorderWidth), border.OwningScreen.MainControl.DisplayRectangle.Size);
                                        });

                                        labelControls.Add(border);
                                    }
                                }
                                Vector2 hullPopLoc = new Vector2(archePop.MainControl.DisplayRectangle.Right, archeControl.DisplayRectangle.Top + UIThemes.Standard.BorderWidth);
                                Vector2 hullPopSize = new Vector2(archePop.MainControl.DisplayRectangle.Size.X, numSubOptions * ButtonHeight * 2);
                                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, numSubOptions, 0.03f, labelControls).SortByString(), 0, false, archeControl, hullPopLoc, new Vector2(0, hullPopSize.Y), hullPopLoc, hullPopSize);
                            });

                        if ((Parent as HangarMainScreen).NumHullsAvailableOfArchetype((Archetype)(byte)i) == 0)
                        {
                            archePop.Buttons[archetypes[i]].OwningScreen = null;
                            archePop.Buttons[archetypes[i]].SetForegroundColor(DisabledTint);
                        }
                        archePop.SetAutoCursorFocusToFirstActiveButton();
                    }

                    //add "clear current bay" option (of the empty bay menu screen)
                    UILabel clearBtn = archePop.Buttons[clearString];
                    clearBtn.OnSelectLogic = new UIEvent(delegate
                        {
                            // Clearing sets the slot to null, and RefreshBayLabels then shows the
                            // default bay name.
                            HullManager.AuxBays[index] = null;
                            RefreshBayLabels();
                            // Same Back-then-ChainBack order as in CreateBayControl.
                            archePop.Buttons[clearString].OwningScreen.Back();
                            (archePop.Buttons[clearString].OwningScreen as UIPopUpScreen).ChainBack = true;
                        });
                });

            // Customizing a bay first stores the current ship as PlayerShipToRestore, then makes
            // the bay's hull active and loads the bay template onto it.
            button.OnInspectionLogic = new UIEvent(delegate
                {
                    // Bays with no template or a prebuilt template cannot be customized from here.
                    if (HullManager.AuxBays[index] != null && !HullManager.Prebuilts.Values.Contains(HullManager.AuxBays[index]))
                    {
                        (Parent as HangarMainScreen).CustomizeScreen.PlayerShipToRestore = HullManager.ActiveShip;
                        (Parent as HangarMainScreen).SetActiveShip(HullManager.PlayerShips[HullManager.AuxBays[index].ID]);
                        // The bay template is loaded onto the ship before customizing so edits
                        // start from that template.
                        HullManager.AuxBays[index].ApplyDataToPlayerShip(HullManager.ActiveShip);
                        Parent.LastSelectedControl = button;
                        LastSelectedControl = button;
                        // Same remove-then-add screen swap as the Customize handler; here the
                        // label shows the plain hull name.
                        GameScreenManager.RemoveScreen(this);
                        GameScreenManager.AddScreen((Parent as HangarMainScreen).CustomizeScreen);
                        (Parent as HangarMainScreen).CustomizeScreen.HullLabel.SetText(HullManager.ActiveShip.Hull.Name);
                        (Parent as HangarMainScreen).CustomizeScreen.HullWireframe.SetModel(
                                                                    HullManager.ActiveShip.Hull.Model.Model,
                                                                    true,
                                                                    HullManager.ActiveShip.Hull.Model.OriginalTransforms);
                    }
                });
            // The bay select menu built above is discarded here; a bay button only opens the
            // purchase popup on inspection, so the per-bay archetype and template pickers are
            // never reached.
            button.OnSelectLogic = null;
            button.OnInspectionLogic = GameScreenManager.CreatePurchasePop(this, button);
        }

        /// <summary>
        /// Builds one template entry. Selecting it writes data into AuxBays[index], refreshes the
        /// labels and closes the menus.
        /// </summary>
        private UIControl CreateBayControl(HullTemplateData data, int index)
        {
            String templateName = data.TemplateName;

            UIGrid tBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            UILabel tName = new UILabel(templateName);
            tBorder.AddUIControl(0, 0, tName);

            tBorder.OnSelectLogic = new UIEvent(delegate
                {
                    HullManager.AuxBays[index] = data;
                    RefreshBayLabels();
                    // Back is called before ChainBack is set; the chain flag must apply to this
                    // pop's exit for the parent menus to close too.
                    tBorder.OwningScreen.Back();
                    (tBorder.OwningScreen as UIPopUpScreen).ChainBack = true;
                });

            return tBorder;
        }

        /// <summary>
        /// The string argument is ignored; the title is rebuilt from the current options.
        /// </summary>
        private void DifficultyChange(string s)
        {
            if (MissionTitle != null)
                MissionTitle.SetText(GetMissionTitleString());
        }

        /// <summary>
        /// A mission named "Name" reads "Name - [difficulty]" unless it ignores difficulty, which
        /// leaves just the name.
        /// </summary>
        private string GetMissionTitleString()
        {
            if (ActiveMission == null)
                return "";
            else
                return ActiveMission.Name + (ActiveMission.IgnoreDifficulty ? "" : " - [" + OptionsManager.CurrentDifficulty + "]");
        }

        //right now not placed anywhere
        private UIControl CreatePrebuiltSideGrid()
        {
            // One cell per archetype in DrawUtil.ArchetypeTints, each holding the bracketed
            // archetype name in its tint, in the dictionary's key order.
            UIGrid grid = new UIGrid(BlendType.Alpha, UIThemes.Dialogue, DrawUtil.ArchetypeTints.Count, 1);

            int i = 0;
            foreach (Archetype arch in DrawUtil.ArchetypeTints.Keys)
            {
                grid.AddUIControl(i++, 0, new UILabel(Alignment.Center, BlendType.Alpha, UIThemes.DialogueLargeFont.Font, DrawUtil.ArchetypeTints[arch], DrawUtil.ArchetypeTints[arch], "[" + arch.ToString() + "]"));
            }

            return grid;
        }

        private bool PrebuiltAvailable(ushort id)
        {
            // A prebuilt counts as available only when its hull reports the prebuilt unlocked.
            return HullManager.Hulls[id].PrebuiltUnlocked();
        }

        /// <summary>
        /// Does nothing when no buy popup is open; GameScreenManager.ActivePopUp becomes the screen
        /// passed to the rebuilt body.
        /// </summary>
        public static void RefreshTemplateBuyBody(HullTemplateData template)
        {
            if (PrebuiltBuyScreen != null)
            {
                // Rebuilds the open buy popup after a part purchase, then restores the list scroll
                // position.
                PrebuiltBuyScreen.SetBody(CreateTemplateBuyBody(template, GameScreenManager.ActivePopUp));
                (PrebuiltBuyScreen.Body.GetChildren().First() as UIList).ScrollToLastRemovedScroll();
            }
        }

        /// <summary>
        /// GetAllMissingComponents fills the list with part controls, sets numMissing and numOwned,
        /// and returns the total cost. The layout splits its rows 8:1:1 for the part list, the bar
        /// line and the total line.
        /// </summary>
        public static UIControl CreateTemplateBuyBody(HullTemplateData template, UIGameScreen screen)
        {
            List<UIControl> list = new List<UIControl>();

            int numMissing;
            int numOwned;
            int cost = template.GetAllMissingComponents(list, ForcedResearchCost, PrebuiltTemplateCost, out numMissing, out numOwned, screen);

            UIGrid component = new UIGrid(null, new GridDefinition(PartitionType.Column, 1f), new GridDefinition(PartitionType.Row, 8f), new GridDefinition(PartitionType.Row, 1f), new GridDefinition(PartitionType.Row, 1f));
            UICanvas partsCanvas = new UICanvas();
            UIGrid partsBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1);
            partsBorder.SetUIControls(new UIBar(Alignment.Left, BlendType.Alpha, "solid", UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, 0, numOwned, numMissing));
            partsCanvas.AddUIControl(ButtonHeight, 0.4f, 0.45f, 0.2f, partsBorder);
            // The label shows missing over owned, e.g. 3 missing and 7 owned reads "3 / 7 parts
            // owned."
            partsCanvas.AddUIControl(0.525f, 0f, 0.475f, 1f, new UILabel("" + numMissing + " / " + numOwned + " parts owned."));
            // The part list shows ten rows; the footer shows the total next to current plex.
            component.SetUIControls(new UIList(UIThemes.Standard, 10, 0.03f, list), partsCanvas, new UILabel("Total Cost: " + MathUtil.AddCommasToNumber(cost) + " plex, Current Plex: " + MathUtil.AddCommasToNumber(Pilot.Nums["Current Plex"]) + " plex"));
            return component;
        }

        /// <summary>
        /// Runs each transition frame and lays out every main control. The y positions are fixed,
        /// and ActiveHullName, BayI and Plex are stacked above Customize's current rectangle.
        /// </summary>
        public override void UpdateTransition()
        {
            // Widths grow with TransitionPosition from 0 to 1, so controls slide open to
            // ButtonWidth as the screen enters.
            BayList.UpdateDisplayRectRelativeToParent(0, ButtonHeight, TransitionPosition * ButtonWidth, ButtonHeight * BayList.MaxVisibleElements);
            // Hulls sits at y 0.8 and Customize at y 0.85, one button row apart; Prebuilts starts
            // where Hulls ends, on the Hulls row.
            Hulls.UpdateDisplayRectRelativeToParent(0, 0.8f, TransitionPosition * ButtonWidth, ButtonHeight);
            if (Prebuilts != null)
                Prebuilts.UpdateDisplayRectRelativeToParent(TransitionPosition * ButtonWidth, 0.8f, TransitionPosition * ButtonWidth, ButtonHeight);
            Customize.UpdateDisplayRectRelativeToParent(0, 0.85f, TransitionPosition * ButtonWidth, ButtonHeight);

            // Customize's rectangle in the labels' parent coordinates, used as the anchor for the
            // three stacked labels.
            RectangleF customizeRect = ActiveHullName.GetDisplayRectOfOtherControlRelativeToThisParent(Customize);
            // Labels are stacked above Customize by its height times factors (0.25, 1.75, 3.25).
            ActiveHullName.UpdateDisplayRectRelativeToParent(0.6f, (customizeRect.Top - (customizeRect.Size.Y * ButtonWidth)) + 0.0375f, TransitionPosition * 0.35f, customizeRect.Size.Y * 1.25f);
            BayI.UpdateDisplayRectRelativeToParent(0.6f, (customizeRect.Top - (customizeRect.Size.Y * 1.75f)) + 0.0375f, TransitionPosition * 0.35f, customizeRect.Size.Y * 1.25f);
            // If Customize's rectangle has top 0.85 and height 0.05, Plex's top is 0.85 - 0.1625 +
            // 0.0375 = 0.725 and its height is 0.0625.
            Plex.UpdateDisplayRectRelativeToParent(0.6f, (customizeRect.Top - (customizeRect.Size.Y*3.25f)) + 0.0375f, TransitionPosition * 0.35f, customizeRect.Size.Y * 1.25f);

            // The whole canvas fades in step with the transition.
            MainControl.SetAlphaMultiplier(TransitionPosition);
            // The mission holder takes the bottom 0.1 of the height.
            if (ActiveMission != null)
                MissionHolder.UpdateDisplayRectRelativeToParent(0, 0.9f, TransitionPosition * ButtonWidth, 0.1f);
        }

        /// <summary>
        /// Shop exists only with a mission and ShopScreen is created alongside it, so this check
        /// covers both.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (Shop != null)
                ShopScreen.SetShopButtonData(Shop, ShopBar);
        }

        public override void OnBeginTransitionExit()
        {
            base.OnBeginTransitionExit();
        }

        public override void OnBeginTransitionIn()
        {
            // Bays and plex are refreshed on every entry, since child screens may have changed
            // them.
            RefreshBayLabels();
            RefreshPlex();
            base.OnBeginTransitionIn();
        }

        /// <summary>
        /// InitHullIDs runs after the base completion has been handled.
        /// </summary>
        public override void OnTransitionInComplete()
        {
            DoOneTimeTutorialMessage();
            base.OnTransitionInComplete();
            (Parent as HangarMainScreen).InitHullIDs();
        }

        private void DoOneTimeTutorialMessage()
        {
        }

        /// <summary>
        /// Key names are looked up from the input map each time, so rebinding a key changes the
        /// help text.
        /// </summary>
        private string GetHelpText()
        {
            string retStr = "-=[Hangar]=-|";
            retStr += "Use the [Select Hull] button to browse your collection of ships.||Once desired ship is selected, hit the [Customize Hull] button to begin modifying its loadout.||";
            retStr += "You can name and save your loadout by pressing the [Templates] button on the top left of the [Customize Screen]. Otherwise, your changes will be saved as the [Active] template for that hull.||";
            retStr += "-=[Auxiliary Bays]=-|";
            retStr += "You can switch to any template saved to an auxiliary bay between spawns in most multiplayer matches by pressing [" + InputManager.GetMap("Ability Slot - Sage") + "] and selecting the desired ship.||";
            retStr += "To quickly customize a template in any of the auxiliary bay slots, highlight the bay containing the hull you wish to customize and press [" + InputManager.GetMap("UI - Info") + "].";
            return retStr;
        }

        /// <summary>
        /// Outside a mission, Back closes this screen and then the parent. Inside one, it plays a
        /// sound and asks for confirmation first.
        /// </summary>
        public override void Back(bool doCursorMoveLogic = true)
        {
            // Back does nothing mid-transition or while a popup is open, so one back press never
            // closes two layers.
            if (TransitionPosition == 1 && GameScreenManager.ActivePopUp == null)
            {
                if (ActiveMission == null)
                {
                    // Outside a mission back closes this screen and the hangar parent together.
                    base.Back(true);
                    (Parent as UIGameScreen).Back(true);
                    return;
                }

                AudioManager.PlaySound(SBType.UI, "infoSelect");
                // Inside a mission leaving asks first, because confirming unloads the hangar and
                // returns to the title screen.
                UIPopUpScreen backPop = GameScreenManager.CreatePopUp(this, new UILabel("Return to Main Menu?"), 0.5f, true, UIManager.LastCursorOverControl, UIManager.SafeArea.ScaleFromCenter(0.3f, 0.15f), "Confirm", "Cancel");
                // Confirming unloads the parent and queues a new TitleMainScreen, which is added
                // once the parent has unloaded.
                backPop.Buttons["Confirm"].OnSelectLogic = new UIEvent(() =>
                {
                    AudioManager.PlaySound(SBType.UI, "back");
                    Parent.UnloadOnExit = true;
                    Parent.ScreensToAddOnUnload.Add(new TitleMainScreen());
                    GameScreenManager.RemoveScreen(Parent);
                });
            }
        }
    }
}
