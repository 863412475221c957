/*
 * Runs the shop screen, where the player buys unowned equipment and hull schematics with plex and
 * manages timed research that unlocks new ones. Load builds every control once and wires selection
 * lambdas, which open chains of pop-ups built by the *OnSelectLogic and Create* helpers. Research
 * state is kept in the Pilot's string and long dictionaries, and the static helpers read it so
 * other screens can query or advance research. Update calls UpdateResearch about once a second.
 * UpdateResearch finishes any elapsed research items, rolls leftover time into the queued item,
 * saves, and builds a chain of result pop-ups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Util;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    /// <summary>
    /// Research lives in Pilot.Strings under "Research Type", "Specific Research", "Next Research
    /// Type" and "Next Specific Research", and in Pilot.Longs["Research Began"] as a UTC file time.
    /// The plex balance is Pilot.Nums["Current Plex"]. Progress is always worked out again from the
    /// current UTC clock, so research moves on while the game is closed.
    /// </summary>
    public class ShopScreen : UIGameScreen
    {
        /// <summary>
        /// Width factor for list pop-ups, relative to the Buy Equipment or Buy Hulls label.
        /// Category lists are 2.5 label widths wide, and item lists are 2.5 × 1.7 = 4.25 label
        /// widths wide.
        /// </summary>
        private const float PopXScale = 2.5f;
        public static Vector2 InfoScale = new Vector2(0.9f, 1.8f);
        /// <summary>
        /// Layout unit in screen fractions. For example, the message list takes 3 × 0.125 = 0.375
        /// of the height, starting at y = 1 − 0.375 = 0.625.
        /// </summary>
        public const float RowHeight = 0.125f;
        public const float ColumnWidth = 0.5f;
        /// <summary>
        /// Visible row count for every list pop-up built here, and the size passed to the message
        /// list.
        /// </summary>
        private const int NumElements = 6;
        /// <summary>
        /// These type strings are written to and compared against Pilot.Strings, so changing one
        /// breaks the match with profiles saved under the old value.
        /// </summary>
        private const string RType_Equipment = "Equipment";
        private const string RType_Hull = "Hull";
        public const string RType_Paid = "Paid";
        public const string RType_None = "None";
        /// <summary>
        /// Stored in "Specific Research" to mean that any category of the chosen type may be
        /// unlocked.
        /// </summary>
        private const string RSType_All = "All";
        /// <summary>
        /// Multiplier for "All" research. Generic equipment research starts at 7200 s × 0.75 = 5400
        /// s before the scarcity and lab multipliers are applied.
        /// </summary>
        private const float GenericEquipmentResearchMod = 0.75f;
        private const float GenericHullResearchMod = 0.75f;
        /// <summary>
        /// Scarcity scaling. The time is multiplied by Lerp(1, 4, fractionUnlocked^6), which gives
        /// 1.047 at 50 % unlocked, about 2.594 at 90 % and 4 when everything is unlocked.
        /// </summary>
        private const int ResearchAmountLeftMaxMod = 4;
        private const float ResearchAmountLeftPower = 6f;
        /// <summary>
        /// Cap on how many completions UpdateResearch processes in one pass. Past this cap,
        /// research is switched off instead of continuing to roll over.
        /// </summary>
        public const int MaxQueuedResearch = 10;
        /// <summary>
        /// Tint used to mark list entries that cannot be selected.
        /// </summary>
        private static Color Gray = new Color(128, 128, 128, 175);
        /// <summary>
        /// Model preview that shows the hovered item. It starts transparent and becomes visible
        /// only while the cursor is over a list entry.
        /// </summary>
        private UIDynamicWireframe Wireframe;
        private Color WireframeTint;
        /// <summary>
        /// Spin rate written into the wireframe's angular velocity on hover: about Z for equipment
        /// and about Y for hulls.
        /// </summary>
        private readonly float WireframeSpeed = 0.5f;
        /// <summary>
        /// Set each time an equipment category is opened. After a purchase, these let the confirm
        /// handler rebuild the open list and grey out the category once nothing in it is left to
        /// buy.
        /// </summary>
        private UIPopUpScreen EquipListPop;
        private UIList EquipList;
        private UIControl LastEquipTypeControl;
        /// <summary>
        /// Hull counterparts of the equipment pop-up, list and last category fields, used the same
        /// way by the hull purchase handler.
        /// </summary>
        private UIPopUpScreen HullListPop;
        private UIList HullList;
        private UIControl LastArchetypeControl;
        private UIShadowedLabel PlexCounter;
        /// <summary>
        /// Base durations in seconds: 7200 for equipment, 10800 for hulls and 21600 for paid
        /// research. GetResearchCompletionTime scales these further.
        /// </summary>
        private static readonly float DefaultEquipmentResearchTime = (float)TimeSpan.FromHours(2).TotalSeconds;
        private static readonly float DefaultHullResearchTime = (float)TimeSpan.FromHours(3).TotalSeconds;
        private static readonly float DefaultPaidResearchTime = (float)TimeSpan.FromHours(6).TotalSeconds;

        protected UILabel LabLabel;
        protected UIGrid LabButton;
        protected UIShadowedLabel CancelResearchButton, FundResearchButton, CurrentResearchLabel;
        protected UIBar CurrentResearchProgressBar;
        /// <summary>
        /// Paid research lump sum. DoResearchCompleteLogic adds it to the balance when a paid item
        /// finishes.
        /// </summary>
        private const float DefaultPaidResearchPay = 10000;
        /// <summary>
        /// Funding rate: 10000 / 21600 × 1.1 ≈ 0.509 plex per second, about 1833 plex per research
        /// hour. Buying time costs 10 % more per second than paid research earns.
        /// </summary>
        private static readonly float FundPlexPerSecond = DefaultPaidResearchPay / DefaultPaidResearchTime * 1.1f;
        /// <summary>
        /// Starts at float.MaxValue so that the subtraction in Update is negative. Update therefore
        /// does nothing until UpdateResearch has run once and stored a real time.
        /// </summary>
        private float LastResearchUpdateTime = float.MaxValue;
        /// <summary>
        /// Static value shared by the fund slider and the Invest exit logic.
        /// GetResearchProgressAfterInvestment reads it to preview the effect of the chosen amount.
        /// </summary>
        private static float InvestedPlex = 0;
        /// <summary>
        /// Lab level is mapped linearly onto a time multiplier from 1 (level 0) to MaxLabMod (level
        /// 10). See GetLabLvlMod.
        /// </summary>
        public const int MaxLabLevel = 10;
        private const float MaxLabMod = 0.5f;
        private static readonly float LabModPerLevel = 0.05f;
        public const int LabUpgradeCostPerLevel = 4000;
        /// <summary>
        /// Fraction of a plex amount converted into research time by DoDataCollectedLogic. This
        /// constant is also passed as the height of the AcquiredInMission label in Load.
        /// </summary>
        public const float DataCollectedInvestPlexRatio = 0.1f;
        /// <summary>
        /// Marker appended to item names that MissionManager reports as obtainable in a mission.
        /// AcquiredInMissionText explains the marker on hover.
        /// </summary>
        private const string UnlockedInMission = "*";
        private UIMessageList Messager;
        private static string AcquiredInMissionText = "(" + UnlockedInMission + ") - Can be acquired in a mission.";
        private UIShadowedLabel AcquiredInMission;

        /// <summary>
        /// The base call passes the screen name and screen settings. The two flags set below keep
        /// cursor transitions forced and tell the screen manager not to unload this screen on exit.
        /// </summary>
        public ShopScreen()
            : base("ShopScreen", 0.35f, 0.35f, 0, 0, ScreenUpdatePriority.Always, ScreenInputPriority.IfFocusedAllowBubbleDown, true)
        {
            ForceCursorTransition = true;
            UnloadOnExit = false;
        }

        public override void Load()
        {
            // Holds the Buy Equipment and Buy Hulls labels. The handlers use its rectangle as the
            // anchor for their category pop-ups.
            var main = new UIGrid(BlendType.Alpha, UIThemes.Standard, 2, 1);
            main.SetBackgroundColor(Color.Black);
            main.SetBackgroundAlpha(255);
            MainControl = new UICanvas();

            var equipment = new UILabel("Buy Equipment", this) { Blend = BlendType.Additive };
            var hulls = new UILabel("Buy Hulls", this) { Blend = BlendType.Additive };
            // The lambdas capture the controls, so the pop-ups are placed from the rectangles at
            // selection time rather than at load time.
            equipment.OnSelectLogic = () => EquipOnSelectLogic(main, equipment);
            hulls.OnSelectLogic = () => HullOnSelectLogic(hulls);
            // Two border widths, corrected for aspect ratio. The research branch and list helpers
            // add this to the parent button's height so that nested pop-ups clear the border.
            var borderHeight = UIThemes.Standard.BorderWidth * ClientManager.InverseAspectRatio * 2;

            var labBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            labBorder.SetBackgroundColor(Color.Black);
            labBorder.SetBackgroundAlpha(255);
            LabLabel = new UILabel(BlendType.Alpha, UIThemes.Standard, "Lab");
            labBorder.SetUIControls(new UIControl[] { LabLabel });
            // Stored in a field because the help pop-ups and result pop-ups anchor to the Lab
            // button, and OnBeginTransitionIn gives it the default focus.
            LabButton = labBorder;
            labBorder.OnSelectLogic = () => LabOnSelectLogic(labBorder, borderHeight);
            (MainControl as UICanvas).AddUIControl(0, 0.8375f, RowHeight, RowHeight / 2, labBorder);

            var researchBG = new UIGrid(BlendType.Alpha, UIThemes.Dialogue, 2, 1);
            researchBG.SetForegroundColor(UIThemes.Standard.BorderTint);

            // Five weighted columns with a total weight of 6.5. The controls go in as an empty
            // slot, Fund, the progress container at weight 2 (about 31 % of the width) and Cancel,
            // so the fifth column gets no control.
            var researchGrid = new UIGrid(null, new GridDefinition(PartitionType.Column, 1.25f),
                new GridDefinition(PartitionType.Column, 1.0f),
                new GridDefinition(PartitionType.Column, 2.0f),
                new GridDefinition(PartitionType.Column, 1.0f),
                new GridDefinition(PartitionType.Column, 1.25f),
                new GridDefinition(PartitionType.Row, 1.0f));
            CurrentResearchLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "Current Research Progress");
            CancelResearchButton = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextTint, UIThemes.Standard.TextHighlight, "Cancel Research", false, this);
            FundResearchButton = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextTint, UIThemes.Standard.TextHighlight, "Fund Research", false, this);
            CurrentResearchProgressBar = new UIBar(Alignment.Left, BlendType.Alpha, UIThemes.Dialogue, 0, 1, 0);

            var progressContainer = new UICanvas();
            var progressGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1);
            // Puts the progress bar in the middle third of its cell, so the bar is a third as tall
            // as the buttons beside it.
            progressContainer.AddUIControl(0, 0.3333f, 1, 0.3333f, progressGrid);
            progressGrid.AddUIControl(0, 0, CurrentResearchProgressBar);
            researchGrid.SetUIControls(null, FundResearchButton, progressContainer,
                CancelResearchButton);
            researchBG.SetUIControls(CurrentResearchLabel, researchGrid);
            (MainControl as UICanvas).AddUIControl(0, 0.9f, 1, 0.1f, researchBG);

            // Cancelling needs confirmation because SetResearch with None throws away the elapsed
            // time held in "Research Began".
            CancelResearchButton.OnSelectLogic = () =>
                {
                    // With no active research there is nothing to cancel, so the player is sent to
                    // the Lab button instead.
                    if (Pilot.Strings["Research Type"] == ShopScreen.RType_None)
                    {
                        CreateBeginResearchHelp(LabButton);
                        return;
                    }
                    var confirmMsg = "Are you sure you wish to cancel [" + GetCurrentResearchString() + "] research? All progress will be lost [" + GetResearchTimeInvestedString() + "].";
                    var cancelConfirm = GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, 0.03f, confirmMsg), 0.25f, true, CancelResearchButton, UIManager.SafeArea.ScaleFromCenter(0.375f, 0.296f), "Confirm", "Cancel");
                    cancelConfirm.Buttons["Confirm"].OnSelectLogic = () =>
                        {
                            // A non-queued SetResearch also sets the next research to None and
                            // restarts the clock at the current time, so nothing is left queued
                            // after a cancel.
                            SetResearch(RType_None, RType_None, false);
                            cancelConfirm.Back(true);
                        };
                };

            // Funding buys research time with plex by moving the start time back. Paid research is
            // excluded so it cannot be turned into plex faster.
            FundResearchButton.OnSelectLogic = () =>
                {
                    if (Pilot.Strings["Research Type"] == RType_Paid)
                    {
                        GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "Paid research cannot be funded.", this), 0.25f, false, FundResearchButton, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f));
                        return;
                    }
                    if (Pilot.Strings["Research Type"] == ShopScreen.RType_None)
                    {
                        CreateBeginResearchHelp(LabButton);
                        return;
                    }
                    // Defaults the investment to the full amount that can be afforded.
                    // GetClampedPlexToFinish already caps it at the balance, so the outer Min
                    // changes nothing.
                    InvestedPlex = Math.Min(Pilot.Nums["Current Plex"], GetClampedPlexToFinish());
                    
                    var investGrid = new UIGrid(3, 1);
                    var plexInvest = new UILabel("Plex Investment: 0");
                    // The slider runs from 0 to the smaller of the balance and the plex needed to
                    // finish. The initial value is the default investment.
                    var investSlider = new UISlider(BlendType.Alpha, UIThemes.Standard, 0, GetClampedPlexToFinish(), InvestedPlex, 0, this);
                    var timeRemaining = new UILabel("Time Remaining After Investment: " + GetResearchProgressString());
                    investGrid.SetUIControls(plexInvest, investSlider, timeRemaining);
                    investSlider.ValueChanged = (v) =>
                        {
                            // Rounds the slider's float value to whole plex. For example, 1234.6
                            // becomes (int)1235.1 = 1235.
                            InvestedPlex = (int)((investSlider.Current) + 0.5f);
                            // Refreshes the slider's maximum from the clock on each change, since
                            // the plex needed to finish keeps falling while the pop-up is open.
                            investSlider.Max = GetClampedPlexToFinish();
                            plexInvest.SetText("Plex Investment: " + MathUtil.AddCommasToNumber(InvestedPlex));
                            timeRemaining.SetText("Time Remaining After Investment: " + GetResearchProgressAfterInvestment());
                        };
                    // Calls the handler once by hand so that the labels show the default
                    // investment before the player moves the slider.
                    investSlider.ValueChanged(InvestedPlex);

                    var fundPop = GameScreenManager.CreatePopUp(this, investGrid, 0.25f, true, FundResearchButton, UIManager.SafeArea.ScaleFromCenter(0.375f, 0.296f), "Invest", "Cancel");
                    fundPop.SetTransitionEdges();
                    fundPop.AutoCursorFocus = fundPop.Buttons["Invest"];
                    fundPop.Buttons["Invest"].OnSelectLogic = () =>
                        {
                            // Back is called before the exit logic is set. The charge and the time
                            // shift run from OnExitLogic, not in this handler.
                            fundPop.Back(true);
                            fundPop.OnExitLogic = () =>
                                {
                                    Pilot.AdjustPlex(-InvestedPlex);
                                    PlexCounter.SetText(GetPlexString());
                                    // Turns the plex into seconds at the lab-adjusted rate and
                                    // moves the start earlier by that amount. At lab level 0, 1000
                                    // plex ÷ 0.509 ≈ 1964 s, about 33 minutes.
                                    Pilot.Longs["Research Began"] = DateTime.FromFileTimeUtc(Pilot.Longs["Research Began"]).Subtract(TimeSpan.FromSeconds(InvestedPlex / GetFundPlexPerSecond())).ToFileTimeUtc();
                                    Pilot.Save();
                                };
                        };
                };

            WireframeTint = DrawUtil.SetAlpha(UIThemes.Standard.BorderHighlight, 0.175f);
            main.SetUIControls(equipment, hulls);
            (MainControl as UICanvas).AddUIControl(0, RowHeight, RowHeight, RowHeight, main);
            
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, new UITexture(Content.Load<Texture2D>("Textures\\Images\\shopBackground"), Alignment.Center, true, true));
            // Chooses which keyboard image is drawn, depending on whether the FringeBenefits
            // mission is completed.
            var kb = MissionManager.FringeBenefits.Completed ? "dvorakBoard" : "qwertyBoard";
            (MainControl as UICanvas).AddUIControl(0.16f, 0, 0.4f, 0.32f, new UITexture(Content.Load<Texture2D>("Textures\\Images\\" + kb), Alignment.Center, true, true));
            (MainControl as UICanvas).AddUIControl(0.655f, 0.3685f, 0.188f, 0.53f, new UITextureGNoise(BlendState.Additive, Content.Load<Texture2D>("Textures\\Images\\shopProjection"),
                DrawUtil.SetAlpha(WireframeTint, 1f), 1, 0.9f, shiftSpeed: 0.04f, colorPower: 1, alphaPower: 2, lacunarity: 2.12f, 
                gain: 0.5f, technique: "Turbulence", octaves: 2f, alignment: Alignment.Stretch, isBackground: true));

            // The User Templates button is built only when Steam is enabled. Without Steam, the
            // shop offers only the built-in lists.
            if (ClientManager.SteamEnabled)
            {
                var templates = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                templates.SetBackgroundColor(Color.Black);
                templates.SetBackgroundAlpha(255);
                templates.SetUIControls(new UILabel("User Templates"));
                (MainControl as UICanvas).AddUIControl(0, RowHeight / 2, RowHeight, RowHeight / 2, templates);
                templates.OnSelectLogic = () => TemplatesOnSelectLogic(templates);
                templates.OnInspectionLogic = () =>
                    {
                        GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "Browse the Steam Workshop for hull templates submitted by other players.||You can search templates for specific hulls and subscribe to them.||Once subscribed, you can view them and purchase parts, or the entire template.", this), 0, false, templates, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.5f));
                    };
                // This assignment replaces the handler set two statements above. Selecting the
                // button runs the delegate returned by CreatePurchasePop, not
                // TemplatesOnSelectLogic.
                templates.OnSelectLogic = GameScreenManager.CreatePurchasePop(this, templates);
            }
            // Kept in a field because purchases, funding, completed paid research and
            // UpdatePlexCounter all rewrite its text.
            PlexCounter = new UIShadowedLabel(BlendType.Alpha, UIThemes.StandardLargeFont, GetPlexString());
            (MainControl as UICanvas).AddUIControl(0, 0, 1, RowHeight, PlexCounter);
            Messager = new UIMessageList(NumElements, 10f, false);
            (MainControl as UICanvas).AddUIControl(0, 1 - 3 * RowHeight, 1, 3 * RowHeight, Messager);

            AcquiredInMission = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "");
            (MainControl as UICanvas).AddUIControl(0.5f, 0.8f, 0.5f, DataCollectedInvestPlexRatio, AcquiredInMission);

            // Built with the comet model as a placeholder and made transparent straight away.
            // Hover handlers replace the model and the tint for each item.
            Wireframe = new UIDynamicWireframe(Alignment.Center,
                BlendType.Alpha,
                WireframeTint,
                WireframeTint,
                SimpleModelManager.Comet.Model,
                false,
                Vector3.Zero,
                new Vector3(0, 0, 0.25f),
                true,
                true,
                null,
                "Wireframe");
            Wireframe.SetForegroundColor(Color.Transparent);
            (MainControl as UICanvas).AddUIControl(0.6075f, 0.22f, 0.28f, 0.33f, Wireframe);

            // Equipment gets the focus for the first transition. OnBeginTransitionIn later
            // switches the default focus to the Lab button.
            TransitionCompleteDefaultFocus = equipment;

            var backMain = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            backMain.SetUIControls(new UILabel("Back"));
            backMain.OnSelectLogic = () =>
                {
                    Back(true);
                };

            (MainControl as UICanvas).AddUIControl(0.925f, 0, 0.075f, 0.05f, backMain);
            // Runs after MainControl is fully filled, so the base class sees the finished control
            // tree.
            base.Load();
        }

        /// <summary>
        /// Builds one button per equipment type that still has an unowned item and opens them in a
        /// list beside the Buy buttons. If no type qualifies, a message appears instead.
        /// </summary>
        private void EquipOnSelectLogic(UIGrid main, UILabel equipment)
        {
            var eqTypeBorders = new List<UIControl>();
            // Walks the EquipType values 1 through 29 by casting the loop counter. Types outside
            // that range never show up in the shop.
            for (int i = 1; i <= 29; ++i)
            {
                var equipType = (EquipType)i;
                var eqTypeBorder = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, this);
                eqTypeBorder.SetUIControls(new UILabel(EquipTypeManager.GetSmartEquipNodeLabel(equipType)) { Blend = BlendType.Additive });
                // A type is offered only while at least one of its items is unowned. Ownership is
                // the only filter here: unaffordable or locked items still count.
                if (CreateFilteredEquipList(equipType).Count > 0)
                {
                    eqTypeBorder.OnSelectLogic = () =>
                    {
                        LastEquipTypeControl = eqTypeBorder;
                        EquipListPop = GameScreenManager.CreatePopUp(this, CreateEquipList(equipType), 0, false, eqTypeBorder,
                            eqTypeBorder.DisplayRectangle.BottomLeft,
                            new Vector2(equipment.DisplayRectangle.Size.X * PopXScale * 1.7f, 0),
                            eqTypeBorder.DisplayRectangle.BottomLeft,
                            new Vector2(equipment.DisplayRectangle.Size.X * PopXScale * 1.7f, equipment.DisplayRectangle.Size.Y * NumElements));
                    };
                    // The inspection handler comes from EquipTypeManager and receives the type
                    // number as a ushort.
                    eqTypeBorder.OnInspectionLogic = EquipTypeManager.GetInspectionLogic(this, eqTypeBorder, (ushort)i);
                    // Types that fit a slot on the active ship are drawn green so the player can
                    // spot parts they can use.
                    if (HullManager.ActiveShip != null && HullManager.ActiveShip.Hull.HasEquipSlot(equipType))
                        eqTypeBorder.SetForegroundColor(DrawUtil.TargetReticleGreen);
                }
                else
                {
                    // Detaching the owning screen and greying the tint, including every child
                    // through CheckCondition, makes the button inert.
                    eqTypeBorder.OwningScreen = null;
                    eqTypeBorder.SetForegroundColor(Gray);
                    eqTypeBorder.CheckCondition((control) =>
                    {
                        control.Tint = Gray;
                        control.TintCursorOver = Gray;
                        return false;
                    });
                }
                // Only buttons that received select logic are kept, so the greyed buttons above
                // are never added to the list.
                if (eqTypeBorder.OnSelectLogic != null)
                    eqTypeBorders.Add(eqTypeBorder);
            }

            if (eqTypeBorders.Count > 0)
            {
                // Opens at the top right of the Buy grid. The pop-up is six label rows tall and
                // 2.5 label widths wide, and its rows are passed through SortByString.
                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, NumElements, 0.03f, eqTypeBorders).SortByString(1), 0, false, equipment,
                    main.DisplayRectangle.TopRight,
                    new Vector2(0, equipment.DisplayRectangle.Size.Y * NumElements),
                    main.DisplayRectangle.TopRight,
                    new Vector2(equipment.DisplayRectangle.Size.X * PopXScale, equipment.DisplayRectangle.Size.Y * NumElements));
                return;
            }
            // Reached when every listed equipment type is fully owned.
            GameScreenManager.CreatePopUp(this, new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "No new Equipment available.", false, this), 0.3333f, false, equipment, UIManager.SafeArea.ScaleFromCenter(0.35f, 0.175f));
        }

        /// <summary>
        /// Same pattern as the equipment menu, but over the Archetype values 0 through 5 and
        /// filtered by unowned hulls.
        /// </summary>
        private void HullOnSelectLogic(UILabel hulls)
        {
            var archetypeBorders = new List<UIControl>();
            for (int i = 0; i <= 5; ++i)
            {
                var archetype = (Archetype)i;
                var archetypeBorder = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, this);
                archetypeBorder.SetUIControls(new UILabel(archetype.ToString()) { Blend = BlendType.Additive });
                if (CreateFilteredHullList(archetype).Count > 0)
                {
                    archetypeBorder.OnSelectLogic = () =>
                    {
                        LastArchetypeControl = archetypeBorder;
                        HullListPop = GameScreenManager.CreatePopUp(this, CreateHullList(archetype), 0, false, archetypeBorder,
                            archetypeBorder.DisplayRectangle.BottomLeft,
                            new Vector2(hulls.DisplayRectangle.Size.X * PopXScale * 1.7f, 0),
                            archetypeBorder.DisplayRectangle.BottomLeft,
                            new Vector2(hulls.DisplayRectangle.Size.X * PopXScale * 1.7f, hulls.DisplayRectangle.Size.Y * NumElements));
                    };
                }
                else
                {
                    archetypeBorder.OwningScreen = null;
                    archetypeBorder.SetForegroundColor(Gray);
                    archetypeBorder.CheckCondition((control) =>
                    {
                        control.Tint = Gray;
                        control.TintCursorOver = Gray;
                        return false;
                    });
                }
                if (archetypeBorder.OnSelectLogic != null)
                    archetypeBorders.Add(archetypeBorder);
            }

            // Moves the anchor past one border width, corrected for aspect ratio, so the list does
            // not cover the Buy Hulls frame.
            var position = hulls.DisplayRectangle.TopRight + new Vector2(UIThemes.Standard.BorderWidth * ClientManager.InverseAspectRatio, UIThemes.Standard.BorderWidth);
            if (archetypeBorders.Count > 0)
            {
                GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, NumElements, 0.03f, archetypeBorders).SortByString(1), 0, false, hulls,
                    position,
                    new Vector2(0, hulls.DisplayRectangle.Size.Y * NumElements),
                    position,
                    new Vector2(PopXScale * hulls.DisplayRectangle.Size.X, hulls.DisplayRectangle.Size.Y * NumElements));
                return;
            }
            GameScreenManager.CreatePopUp(this, new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "No new Hulls available.", false, this), 0.3333f, false, hulls, UIManager.SafeArea.ScaleFromCenter(0.35f, 0.175f));
        }

        /// <summary>
        /// Opens the first lab menu with Research and Paid Research. Research is enabled only when
        /// some equipment or hull can still be researched.
        /// </summary>
        private void LabOnSelectLogic(UIGrid labBorder, float borderHeight)
        {
            var disableTint = new Color(127, 127, 127, 255);
            var labFirstBranch = GameScreenManager.CreatePopUp(this, null, 1f, false, labBorder,
                labBorder.DisplayRectangle.TopRight + new Vector2(0, labBorder.DisplayRectangle.Size.Y),
                new Vector2(0, labBorder.DisplayRectangle.Size.Y * 2),
                labBorder.DisplayRectangle.TopRight + new Vector2(0, labBorder.DisplayRectangle.Size.Y),
                new Vector2(labBorder.DisplayRectangle.Size.X, labBorder.DisplayRectangle.Size.Y * 2),
                "Research", "Paid Research");
            // The researchable data is read once, when the Lab menu opens, and passed down to the
            // nested menus. Those menus reflect the state at that moment.
            var researchableEquipment = EquipmentManager.GetResearchableData();
            var researchableHulls = HullManager.GetResearchableData();

            if (researchableEquipment.Keys.Count + researchableHulls.Keys.Count > 0)
                labFirstBranch.Buttons["Research"].OnSelectLogic = () =>
                {
                    CreateResearchBranch(labFirstBranch.Buttons["Research"], borderHeight, disableTint, researchableEquipment, researchableHulls);
                };
            else
                labFirstBranch.Buttons["Research"].SetForegroundColor(disableTint);

            labFirstBranch.Buttons["Research"].OnInspectionLogic = () =>
            {
                var text = "[Research]||";
                text += "Researching allows you to unlock new Equipment and Hulls to be purchased in the shop. Research progresses in real world time, even when you are not playing the game.";
                text += " You can choose to spend plex to help complete research more quickly by pressing the [Fund Research] button on the bottom left of the screen.";
                GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, text, this), 0, false, labFirstBranch.Buttons["Research"], UIManager.SafeArea.ScaleFromCenter(0.375f, 0.444f));
            };
            labFirstBranch.Buttons["Paid Research"].OnSelectLogic = () =>
            {
                // Paid research has no category, so None is passed as its subtype.
                ResearchOnSelectLogic(labFirstBranch.Buttons["Paid Research"], RType_Paid, RType_None);
            };
            labFirstBranch.Buttons["Paid Research"].OnInspectionLogic = () =>
            {
                var text = "[Paid Research]||";
                text += "Paid Research allows you to take on research contracts from external clients. Plex is transferred to your bank on successful completion of a contract. ";
                text += "Paid Research progresses in real world time, even when you are not playing the game.";
                GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, text, this), 0, false, labFirstBranch.Buttons["Paid Research"], UIManager.SafeArea.ScaleFromCenter(0.375f, 0.444f));
            };
        }

        /// <summary>
        /// Second lab level, offering equipment or hulls. Each button is enabled only when its
        /// dictionary has at least one key, and the greyed one stays inspectable.
        /// </summary>
        private void CreateResearchBranch(UIControl creator, float borderHeight, Color disableTint,
            Dictionary<EquipType, List<ushort>> researchableEquipment, Dictionary<Archetype, List<ushort>> researchableHulls)
        {
            var parentRect = creator.DisplayRectangle;
            // Enlarges the local copy of the parent rectangle by the border height, so each nested
            // pop-up steps down by a full framed row.
            parentRect.Size.Y += borderHeight;
            var researchBranch = GameScreenManager.CreatePopUp(this, null, 1f, false, creator,
                parentRect.TopRight + new Vector2(0, parentRect.Size.Y),
                new Vector2(0, parentRect.Size.Y * 2),
                parentRect.TopRight + new Vector2(0, parentRect.Size.Y),
                new Vector2(parentRect.Size.X, parentRect.Size.Y * 2),
                RType_Equipment, "Hulls");

            if (researchableEquipment.Keys.Count > 0)
                researchBranch.Buttons[RType_Equipment].OnSelectLogic = () =>
                {
                    CreateEquipmentResearchList(researchBranch.Buttons[RType_Equipment], borderHeight, researchableEquipment);
                };
            else
                researchBranch.Buttons[RType_Equipment].SetForegroundColor(disableTint);

            researchBranch.Buttons[RType_Equipment].OnInspectionLogic = () =>
            {
                var text = "[Equipment Research]||";
                text += "You can research any specific node type, or choose to open research to all node types. Researching a specific node type takes longer than generic research. ";
                text += "Researching a node type with only a few schematics left to be discovered takes longer than researching a node with plenty of undiscovered schematics.";
                GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, text, this), 0, false, researchBranch.Buttons[RType_Equipment], UIManager.SafeArea.ScaleFromCenter(0.375f, 0.444f));
            };

            if (researchableHulls.Keys.Count > 0)
                researchBranch.Buttons["Hulls"].OnSelectLogic = () =>
                {
                    CreateHullResearchList(researchBranch.Buttons["Hulls"], borderHeight, researchableHulls);
                };
            else
                researchBranch.Buttons["Hulls"].SetForegroundColor(disableTint);

            researchBranch.Buttons["Hulls"].OnInspectionLogic = () =>
            {
                var text = "[Hull Research]||";
                text += "You can research any specific archetype, or choose to open research to all archetypes. Researching a specific archetype takes longer than generic research. ";
                text += "Researching an archetype with only a few schematics left to be discovered takes longer than researching an archetype with plenty of undiscovered schematics.";
                GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, text, this), 0, false, researchBranch.Buttons["Hulls"], UIManager.SafeArea.ScaleFromCenter(0.375f, 0.444f));
            };
        }

        /// <summary>
        /// Lists "All Node Types" first and then one entry per equipment type that has researchable
        /// items. Each entry starts or queues research through ResearchOnSelectLogic.
        /// </summary>
        private void CreateEquipmentResearchList(UIControl creator, float borderHeight, Dictionary<EquipType, List<ushort>> researchableEquipment)
        {
            var parentRect = creator.DisplayRectangle;
            parentRect.Size.Y += borderHeight;
            var typeBorders = new List<UIControl>();
            var allBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            allBorder.SetUIControls(new UILabel("All Node Types"));
            // Generic research uses the "All" subtype, which takes the 0.75 time multiplier and
            // picks a random type when it completes.
            allBorder.OnSelectLogic = () => ResearchOnSelectLogic(allBorder, RType_Equipment, RSType_All);
            typeBorders.Add(allBorder);
            foreach (var key in researchableEquipment.Keys)
            {
                var equipType = key;
                var typeBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                typeBorder.AddUIControl(0, 0, new UILabel(EquipTypeManager.GetSmartEquipNodeLabel(equipType)));
                // The subtype is stored as the enum name. EquipTypeManager.GetEnum and GetLabel
                // turn it back into a type and a label wherever research is read.
                typeBorder.OnSelectLogic = () => ResearchOnSelectLogic(typeBorder, RType_Equipment, equipType.ToString());
                typeBorder.OnInspectionLogic = EquipTypeManager.GetInspectionLogic(this, typeBorder, (byte)equipType);
                typeBorders.Add(typeBorder);
                if (HullManager.ActiveShip != null && HullManager.ActiveShip.Hull.HasEquipSlot(equipType))
                    typeBorder.SetForegroundColor(DrawUtil.TargetReticleGreen);
            }

            int rows = NumElements;
            // The list is anchored five rows below the parent's top right, six rows tall and three
            // parent widths wide.
            GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, rows, 0.03f, typeBorders), 0, false, creator,
                parentRect.TopRight + new Vector2(0, parentRect.Size.Y * (rows - 1)),
                new Vector2(0, parentRect.Size.Y * rows),
                parentRect.TopRight + new Vector2(0, parentRect.Size.Y * (rows - 1)),
                new Vector2(parentRect.Size.X * 3, parentRect.Size.Y * rows));
        }

        /// <summary>
        /// Hull version of the research list. Archetype names are stored directly as the subtype,
        /// and HullManager.StringToArchetype maps them back.
        /// </summary>
        private void CreateHullResearchList(UIControl creator, float borderHeight, Dictionary<Archetype, List<ushort>> researchableHulls)
        {
            var parentRect = creator.DisplayRectangle;
            parentRect.Size.Y += borderHeight;
            var archetypeBorders = new List<UIControl>();
            var allBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
            allBorder.SetUIControls(new UILabel("All Archetypes"));
            allBorder.OnSelectLogic = () => ResearchOnSelectLogic(allBorder, RType_Hull, RSType_All);
            archetypeBorders.Add(allBorder);
            foreach (var key in researchableHulls.Keys)
            {
                var archetypeName = key.ToString();
                var archetypeBorder = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, this);
                archetypeBorder.AddUIControl(0, 0, new UILabel(key.ToString()));
                archetypeBorder.OnSelectLogic = () => ResearchOnSelectLogic(archetypeBorder, RType_Hull, archetypeName);
                archetypeBorders.Add(archetypeBorder);
            }

            int rows = NumElements;
            GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, rows, 0.03f, archetypeBorders), 0, false, creator,
                parentRect.TopRight + new Vector2(0, parentRect.Size.Y * (rows - 1)),
                new Vector2(0, parentRect.Size.Y * rows),
                parentRect.TopRight + new Vector2(0, parentRect.Size.Y * (rows - 1)),
                new Vector2(parentRect.Size.X * 3, parentRect.Size.Y * rows));
        }

        /// <summary>
        /// Steam template browser. It goes from archetype to every hull of that archetype, owned or
        /// not, and then to View Subscribed or Search for that hull.
        /// </summary>
        private void TemplatesOnSelectLogic(UIGrid templates)
        {
            var archetypeBorders = new List<UIControl>();
            for (int i = 0; i <= 5; ++i)
            {
                var archetype = (Archetype)i;
                var border = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, this);
                border.SetUIControls(new UILabel(archetype.ToString()));
                border.OnSelectLogic = () =>
                {
                    var hullBorders = new List<UIControl>();
                    // Uses the unfiltered HullIDsByArchetype list, because templates can be
                    // browsed for any hull.
                    for (int h = 0; h < HullManager.HullIDsByArchetype[archetype].Count; ++h)
                    {
                        var hull = HullManager.Hulls[HullManager.HullIDsByArchetype[archetype][h]];
                        var hBorder = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, this);
                        hBorder.SetUIControls(new UILabel(hull.Name));
                        hBorder.OnSelectLogic = () =>
                        {
                            var optionPosition = hBorder.DisplayRectangle.TopRight + new Vector2(0, UIThemes.StandardThinBorder.BorderWidth);
                            var optionSize = new Vector2(0.5f, 0.25f);
                            var options = new UIList(UIThemes.Standard, 2, 0.03f, new List<UIControl>());
                            var view = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, this);
                            view.SetUIControls(new UILabel("View Subscribed"));
                            view.OnSelectLogic = GameScreenManager.CreateTemplateView(this, view, hull);
                            options.Add(view);
                            var search = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, this);
                            search.SetUIControls(new UILabel("Search"));
                            options.Add(search);
                            search.OnSelectLogic = GameScreenManager.CreateTemplateSearch(this, search, hull);
                            // Both template options are built by GameScreenManager from the chosen
                            // hull, so this screen only lays out the two-row option list.
                            GameScreenManager.CreatePopUp(this, options, 0, true, hBorder, optionPosition, new Vector2(0, optionSize.Y), optionPosition, optionSize);
                        };
                        hullBorders.Add(hBorder);
                    }
                    var listPosition = border.DisplayRectangle.TopRight + new Vector2(UIThemes.Standard.BorderWidth * ClientManager.InverseAspectRatio, UIThemes.StandardThinBorder.BorderWidth);
                    var listSize = new Vector2(0.5f, 0.625f);
                    var hullList = new UIList(UIThemes.Standard, 5, 0.03f, hullBorders);
                    hullList.SortByString(-1);
                    GameScreenManager.CreatePopUp(this, hullList, 0, true, border, listPosition, new Vector2(0, listSize.Y), listPosition, listSize);
                };
                archetypeBorders.Add(border);
            }
            var position = templates.DisplayRectangle.TopRight;
            var scale = new Vector2(0.25f, 0.75f);
            GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, NumElements, 0.03f, archetypeBorders), 0, true, templates, position, new Vector2(0, scale.Y), position, scale);
        }

        /// <summary>
        /// Keeps the new list in EquipList so the purchase handler can check, after rebuilding,
        /// whether the category is empty.
        /// </summary>
        private UIList CreateEquipList(EquipType equipType)
        {
            var titles = CreateEquipListList(equipType);
            EquipList = new UIList(UIThemes.Standard, NumElements, 0.03f, titles);
            return EquipList;
        }

        /// <summary>
        /// Builds one row per unowned item of the type. Each row has a name cell and a price cell,
        /// and its handlers cover purchase, inspection and wireframe preview.
        /// </summary>
        private List<UIControl> CreateEquipListList(EquipType equipType)
        {
            var titles = new List<UIControl>();
            var typeEquipment = CreateFilteredEquipList(equipType);
            // Sorts cheapest first by FullCost and breaks ties alphabetically, so items of equal
            // cost keep a stable order between rebuilds.
            typeEquipment.Sort((a, b) =>
                a.FullCost - b.FullCost != 0 ?
                    a.FullCost - b.FullCost : 
                    a.Name.CompareTo(b.Name));
            var gray = new Color(128, 128, 128, 175);
            // One border thickness, with X corrected for aspect ratio. The confirm pop-up uses it
            // to drop below the row's frame and to pad its height.
            Vector2 offset = new Vector2(UIThemes.Standard.BorderWidth * ClientManager.InverseAspectRatio, UIThemes.Standard.BorderWidth);
            for (int i = 0; i < typeEquipment.Count; ++i)
            {
                var equipId = typeEquipment[i].ID;
                // Worked out once per row, when the list is built. The hover handler uses it to
                // show the mission note.
                var uInMission = MissionManager.UnlockedInMission(typeEquipment[i]);
                var border = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, this,
                    new GridDefinition(PartitionType.Row, 1f), 
                    new GridDefinition(PartitionType.Column, 1.4f), 
                    new GridDefinition(PartitionType.Column, 1f));
                // The price cell shows Cost. Items that are not unlocked also show the forced
                // research charge, while affordability below is checked against FullCost.
                border.SetUIControls(
                    new UILabel(typeEquipment[i].GetPrettyName() + (uInMission ? UnlockedInMission : "")) { Blend = BlendType.Additive },
                    new UILabel(MathUtil.AddCommasToNumber(typeEquipment[i].Cost) + (typeEquipment[i].Unlocked ? "" : " + (" + MathUtil.AddCommasToNumber(HangerMainUIScreen.ForcedResearchCost) + " Research)")) { Blend = BlendType.Additive }
                    );
                // Affordability is checked when the list is built. Every purchase rebuilds the
                // list, so rows are gated again against the new balance.
                if (Pilot.Nums["Current Plex"] >= typeEquipment[i].FullCost)
                    border.OnSelectLogic = () =>
                        {
                            Vector2 offsetOptionAddition = new Vector2(0, offset.Y);
                            // A two-button confirm pop-up at the row's top right, 0.4 of the row's
                            // width and two rows plus a border tall.
                            var purchaseConfirm = GameScreenManager.CreatePopUp(this, null, 1f, false, border,
                                border.DisplayRectangle.TopRight + offsetOptionAddition,
                                new Vector2(0, 2 * border.DisplayRectangle.Size.Y + offset.X),
                                border.DisplayRectangle.TopRight + offsetOptionAddition,
                                new Vector2(border.DisplayRectangle.Size.X * 0.4f, 2 * border.DisplayRectangle.Size.Y + offset.X),
                                new string[] { "Confirm Purchase", "Cancel" });

                            purchaseConfirm.Buttons["Confirm Purchase"].OnSelectLogic = () =>
                                {
                                    // The item is reloaded by ID instead of using the sorted list
                                    // entry, because the list may have been rebuilt since this
                                    // lambda was made.
                                    EquipmentManager.EquipmentByID[equipId].Owned = true;
                                    Pilot.AdjustPlex(-EquipmentManager.EquipmentByID[equipId].FullCost);
                                    // The confirm pop-up is removed at once rather than
                                    // transitioned out, so the list below can be rebuilt in the
                                    // same frame.
                                    GameScreenManager.ImmediateRemoveScreen(purchaseConfirm);
                                    StorageManager.SaveProfileData();
                                    (EquipListPop.Body as UIList).SetControls(CreateEquipListList(equipType));
                                    EquipListPop.OverrideOwningScreenOfBody();
                                    EquipListPop.UpdateTransition();
                                    PlexCounter.SetText(GetPlexString());
                                    AudioManager.PlaySound(SBType.UI, "purchase");
                                    var confirm = new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, EquipmentManager.EquipmentByID[equipId].Name + " Schematic Downloaded!");
                                    confirm.SetForegroundColor(DrawUtil.TargetReticleGreen);
                                    Messager.AddMessage(confirm);
                                    // When the purchase emptied the category, the list closes and
                                    // the category button is greyed and detached, as if it had
                                    // been built with nothing to buy.
                                    if (EquipList.Controls.Count == 0)
                                    {
                                        EquipListPop.Back(true);
                                        LastEquipTypeControl.SetForegroundColor(gray);
                                        LastEquipTypeControl.CheckCondition((control) => { control.Tint = gray; control.TintCursorOver = gray; return false; });
                                        LastEquipTypeControl.OnSelectLogic = null;
                                        LastEquipTypeControl.OwningScreen = null;
                                    }
                                };
                        };
                else
                {
                    border.SetForegroundColor(gray);
                    border.CheckCondition((control) =>
                    {
                        control.Tint = gray;
                        control.TintCursorOver = gray;
                        return false;
                    });
                }
                border.OnInspectionLogic = () =>
                {
                    var eqInspect = GameScreenManager.CreatePopUp(this, new UIEquipmentInfo(equipId, (byte)equipType, UIThemes.Standard, this, null), 0.075f, false, border, 
                        UIManager.SafeArea.ScaleFromCenter(0.5f, 1f));
                    // For some items the inspection continues into the ability details once the
                    // pop-up has finished opening.
                    if (EquipmentManager.EquipmentByID[equipId].ShouldAutoTransitionToAbilityInfo())
                    {
                        eqInspect.OnTransitionInCompleteLogic = () =>
                        {
                            (eqInspect.Body as UIEquipmentInfo).AbilityName.OnInspection();
                        };
                    }
                };
                border.OnCursorOverDelegate = () =>
                {
                    // Resets the orientation and the X/Y rotation so that each equipment preview
                    // starts level and spins only about Z.
                    Wireframe.Orientation = Matrix.Identity;
                    Wireframe.CurrentRotation.X = 0;
                    Wireframe.CurrentRotation.Y = 0;
                    Wireframe.AngularVelocities = new Vector3(0, 0, WireframeSpeed);
                    Wireframe.SetForegroundColor(WireframeTint);
                    Wireframe.SetModel(EquipmentManager.EquipmentByID[equipId].GetWireframeModel());
                    if (uInMission)
                        AcquiredInMission.SetText(AcquiredInMissionText);
                };
                // Hides the preview and clears the mission note, so nothing is left showing once
                // the cursor leaves all rows.
                border.OnCursorOutDelegate = () =>
                {
                    Wireframe.SetForegroundColor(Color.Transparent);
                    AcquiredInMission.SetText("");
                };

                titles.Add(border);
            }
            return titles;
        }

        /// <summary>
        /// Scans EquipmentByID by integer index from 0 to Count − 1 and keeps unowned items whose
        /// slot matches the requested type.
        /// </summary>
        private List<Equipment> CreateFilteredEquipList(EquipType equipType)
        {
            var typeEquipment = new List<Equipment>();
            for (int i = 0; i < EquipmentManager.EquipmentByID.Count; ++i)
            {
                var equip = EquipmentManager.EquipmentByID[i];
                if (!equip.Owned && equip.EquipSlot == equipType)
                    typeEquipment.Add(equip);
            }
            return typeEquipment;
        }

        private UIList CreateHullList(Archetype archetype)
        {
            var titles = CreateHullListList(archetype);
            HullList = new UIList(UIThemes.Standard, NumElements, 0.03f, titles);
            return HullList;
        }

        /// <summary>
        /// Mirrors CreateEquipListList for hulls. It uses hull IDs,
        /// HullList/HullListPop/LastArchetypeControl, CreateHullInspect for inspection and a tilted
        /// preview.
        /// </summary>
        private List<UIControl> CreateHullListList(Archetype archetype)
        {
            var titles = new List<UIControl>();
            var typeHulls = CreateFilteredHullList(archetype);
            typeHulls.Sort((a, b) =>
                a.FullCost - b.FullCost != 0 ?
                    a.FullCost - b.FullCost : 
                    a.Name.CompareTo(b.Name));
            var gray = new Color(128, 128, 128, 175);
            Vector2 offset = new Vector2(UIThemes.Standard.BorderWidth * ClientManager.InverseAspectRatio, UIThemes.Standard.BorderWidth);
            for (int i = 0; i < typeHulls.Count; ++i)
            {
                var hullID = typeHulls[i].ID;
                var uInMission = MissionManager.UnlockedInMission(typeHulls[i]);
                var border = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, this,
                    new GridDefinition(PartitionType.Row, 1f), 
                    new GridDefinition(PartitionType.Column, 1.4f), 
                    new GridDefinition(PartitionType.Column, 1f));
                border.SetUIControls(
                    new UILabel(typeHulls[i].Name + (uInMission ? UnlockedInMission : "")) { Blend = BlendType.Additive },
                    new UILabel(MathUtil.AddCommasToNumber(typeHulls[i].Cost) + (typeHulls[i].Unlocked ? "" : " + (" + MathUtil.AddCommasToNumber(HangerMainUIScreen.ForcedResearchCost) + " Research)")) { Blend = BlendType.Additive }
                    );
                if (Pilot.Nums["Current Plex"] >= typeHulls[i].FullCost)
                    border.OnSelectLogic = () =>
                        {
                            Vector2 offsetOptionAddition = new Vector2(0, offset.Y);
                            var purchaseConfirm = GameScreenManager.CreatePopUp(this, null, 1f, false, border,
                                border.DisplayRectangle.TopRight + offsetOptionAddition, 
                                new Vector2(0, 2 * border.DisplayRectangle.Size.Y + offset.X), 
                                border.DisplayRectangle.TopRight + offsetOptionAddition, 
                                new Vector2(border.DisplayRectangle.Size.X * 0.4f, 2 * border.DisplayRectangle.Size.Y + offset.X), 
                                new string[] { "Confirm Purchase", "Cancel" });

                            purchaseConfirm.Buttons["Confirm Purchase"].OnSelectLogic = () =>
                                {
                                    HullManager.Hulls[hullID].Owned = true;
                                    Pilot.AdjustPlex(-HullManager.Hulls[hullID].FullCost);
                                    GameScreenManager.ImmediateRemoveScreen(purchaseConfirm);
                                    StorageManager.SaveProfileData();
                                    (HullListPop.Body as UIList).SetControls(CreateHullListList(archetype));
                                    HullListPop.OverrideOwningScreenOfBody();
                                    HullListPop.UpdateTransition();
                                    PlexCounter.SetText(GetPlexString());
                                    AudioManager.PlaySound(SBType.UI, "purchase");
                                    var confirm = new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, HullManager.Hulls[hullID].Name + " Schematic Downloaded!");
                                    confirm.SetForegroundColor(DrawUtil.TargetReticleGreen);
                                    Messager.AddMessage(confirm);
                                    if (HullList.Controls.Count == 0)
                                    {
                                        HullListPop.Back(true);
                                        LastArchetypeControl.SetForegroundColor(gray);
                                        LastArchetypeControl.CheckCondition((control) => { control.Tint = gray; control.TintCursorOver = gray; return false; });
                                        LastArchetypeControl.OnSelectLogic = null;
                                        LastArchetypeControl.OwningScreen = null;
                                    }
                                };
                        };
                else
                {
                    border.SetForegroundColor(gray);
                    border.CheckCondition((control) =>
                    {
                        control.Tint = gray;
                        control.TintCursorOver = gray;
                        return false;
                    });
                }
                border.OnInspectionLogic = () =>
                {
                    // Passes the row's current owning screen, which is null once the row has been
                    // greyed out.
                    GameScreenManager.CreateHullInspect(hullID, border.OwningScreen, border, false);
                };
                border.OnCursorOverDelegate = () =>
                {
                    // Pitches the model back 45° and spins it about Y. Only the Z rotation is
                    // reset here, unlike the equipment preview.
                    Wireframe.Orientation = Matrix.CreateFromYawPitchRoll(0, -MathHelper.PiOver4, 0);
                    Wireframe.CurrentRotation.Z = 0;
                    Wireframe.AngularVelocities = new Vector3(0, WireframeSpeed, 0);
                    Wireframe.SetForegroundColor(WireframeTint);
                    // Passes the hull model's original transforms so the preview keeps the model's
                    // part layout.
                    Wireframe.SetModel(HullManager.Hulls[hullID].Model.Model, false, HullManager.Hulls[hullID].Model.OriginalTransforms);
                    if (uInMission)
                        AcquiredInMission.SetText(AcquiredInMissionText);
                };
                border.OnCursorOutDelegate = () =>
                {
                    Wireframe.SetForegroundColor(Color.Transparent);
                    AcquiredInMission.SetText("");
                };

                titles.Add(border);
            }
            return titles;
        }

        /// <summary>
        /// Collects the hulls of one archetype through HullIDsByArchetype that are not owned yet.
        /// </summary>
        private List<Hull> CreateFilteredHullList(Archetype archetype)
        {
            var typeHull = new List<Hull>();
            var ids = HullManager.HullIDsByArchetype[archetype];
            for (int i = 0; i < ids.Count; ++i)
            {
                var hull = HullManager.Hulls[ids[i]];
                if (!hull.Owned)
                    typeHull.Add(hull);
            }
            return typeHull;
        }

        private string GetPlexString()
        {
            return "Plex: " + MathUtil.AddCommasToNumber(Pilot.Nums["Current Plex"]);
        }

        public override void HandleInput()
        {
            base.HandleInput();
        }

        public override void UpdateTransition()
        {
            // Rescales the whole tree to fill the screen and fades it with the transition. At
            // TransitionPosition 0.5 every control is drawn at half alpha.
            MainControl.UpdateDisplayRectRelativeToParent(0, 0, 1, 1);
            MainControl.SetAlphaMultiplier(TransitionPosition);

            base.UpdateTransition();
        }

        public override void Update()
        {
            // Research is updated only while the screen is fully active and at least one second
            // after the last update, so the label text and progress bar change about once a
            // second.
            if (TransitionState == ScreenTransitionState.Active && TransitionPosition == 1 &&
                ClientManager.TotalGameTimeSeconds - LastResearchUpdateTime >= 1)
            {
                UpdateResearch();
            }
            base.Update();
        }

        public override void Draw()
        {
            base.Draw();
        }

        /// <summary>
        /// Refreshes the research label and progress bar, processes every finished item, saves and
        /// offers a results pop-up. It returns at once while any pop-up is open.
        /// </summary>
        private void UpdateResearch()
        {
            // This early return skips the timestamp update at the bottom, so Update retries every
            // frame until the pop-up closes.
            if (GameScreenManager.ActivePopUp != null)
            {
                return;
            }
            string researchType = Pilot.Strings["Research Type"];
            string subResearchType = Pilot.Strings["Specific Research"];
            switch (researchType)
            {
                case ShopScreen.RType_Equipment:
                    if (subResearchType == RSType_All)
                        CurrentResearchLabel.SetText("Researching [" + ShopScreen.RType_Equipment + "]. (" + GetResearchProgressString() + ") Next: [" + GetNextResearchString() + "]");
                    else
                        CurrentResearchLabel.SetText("Researching [" + EquipTypeManager.GetLabel(subResearchType) + "]. (" + GetResearchProgressString() + ") Next: [" + GetNextResearchString() + "]");
                    break;
                case ShopScreen.RType_Hull:
                    if (subResearchType == RSType_All)
                        CurrentResearchLabel.SetText("Researching [" + ShopScreen.RType_Hull + "s]. (" + GetResearchProgressString() + ") Next: [" + GetNextResearchString() + "]");
                    else
                        CurrentResearchLabel.SetText("Researching [" + subResearchType + "]. (" + GetResearchProgressString() + ") Next: [" + GetNextResearchString() + "]");
                    break;
                case ShopScreen.RType_Paid:
                    CurrentResearchLabel.SetText("Conducting Paid Research. (" + GetResearchProgressString() + ") Next: [" + GetNextResearchString() + "]");
                    break;
                case ShopScreen.RType_None:
                    CurrentResearchLabel.SetText("No Research Active. (Press Lab button to the left to begin researching.)");
                    break;
            }

            // A None research uses a completion time near float.MaxValue, so its progress would be
            // close to 0 anyway. The bar is set to zero directly.
            if (researchType != ShopScreen.RType_None)
                CurrentResearchProgressBar.Current = GetResearchProgress();
            else
                CurrentResearchProgressBar.Current = 0;

            if (GetResearchProgress() >= 1 && GameScreenManager.ActivePopUp == null)
            {
                int researchCount = 0;
                var completionControls = new List<OutDelegate<UIPopUpScreen>>();
                // A trace: an item takes 7200 s and 16000 s have passed, so progress is 2.22.
                // After the first completion the start moves 7200 s forward, giving 8800 s and
                // about 1.22. After the second, about 1600 s remain and the loop stops with two
                // items done.
                while (GetResearchProgress() >= 1)
                {
                    // The duration is cached before completion because unlocking an item raises
                    // the unlocked fraction and would change this item's computed duration.
                    float cachedCompletionTime = GetResearchCompletionTime();
                    // At most ten completions are processed. The eleventh finished item switches
                    // research to None and ends the loop, and no further rollover happens.
                    if (researchCount < MaxQueuedResearch)
                    {
                        completionControls.Add(DoResearchCompleteLogic(completionControls));
                        ++researchCount;
                    }
                    else
                    {
                        SetResearch(ShopScreen.RType_None, ShopScreen.RType_None, false);
                        break;
                    }
                    // Starts the queued research exactly where the finished one ended, so extra
                    // elapsed time carries over. If the next type is None, its huge duration keeps
                    // progress below 1 and the loop ends.
                    StartNextResearch(cachedCompletionTime);
                }
                // Unlocks, the plex balance and the new start time are saved once after the loop,
                // not per item.
                EquipmentManager.SaveUnlockData();
                HullManager.SaveUnlockData();
                Pilot.Save();
                // The count includes failed completions, which still add a result pop-up to the
                // chain.
                var pop = GameScreenManager.CreatePopUp(this, new UILabel("You have completed research on [" + researchCount + "] item(s)."), 0.25f, true, FundResearchButton, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f), "Show Research", "Close");
                pop.Buttons["Show Research"].OnSelectLogic = () =>
                    {
                        pop.Back(true);
                        pop.OnRemoveLogic = () =>
                            {
                                // Opens the newest result. Each result's remove logic opens the
                                // one made before it, so the player steps through results newest
                                // first.
                                completionControls.Last().Invoke();
                            };
                    };
            }

            LastResearchUpdateTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Works out the full duration of the current research in seconds. For example, generic
        /// equipment at 90 % unlocked and lab level 4 gives 7200 × 0.75 × 2.594 × 0.8 ≈ 11207 s. A
        /// None type keeps float.MaxValue times the lab multiplier.
        /// </summary>
        private static float GetResearchCompletionTime()
        {
            float completionTime = float.MaxValue;
            string researchType = Pilot.Strings["Research Type"];
            string subResearchType = Pilot.Strings["Specific Research"];
            switch (researchType)
            {
                case ShopScreen.RType_Equipment:
                    completionTime = ShopScreen.DefaultEquipmentResearchTime;
                    float percentUnlocked = 0f;
                    if (subResearchType == RSType_All)
                    {
                        completionTime *= ShopScreen.GenericEquipmentResearchMod;
                        // The generic case uses the unlocked fraction across all equipment. The
                        // specific case uses only the chosen type's fraction, so a nearly finished
                        // type grows slow even if others are wide open.
                        percentUnlocked = (float)EquipmentManager.GetNumberUnlocked() / (float)EquipmentManager.GetTotalUnlockable();
                    }
                    else
                        percentUnlocked = (float)EquipmentManager.GetNumberUnlocked(EquipTypeManager.GetEnum(subResearchType)) / (float)EquipmentManager.GetTotalUnlockable(EquipTypeManager.GetEnum(subResearchType));
                    // At 50 % unlocked the multiplier is 1 + 3 × 0.5^6 = 1.047, so the time barely
                    // rises until a category is nearly exhausted.
                    completionTime *= MathHelper.Lerp(1, ShopScreen.ResearchAmountLeftMaxMod, (float)Math.Pow(percentUnlocked, ShopScreen.ResearchAmountLeftPower));
                    break;
                case ShopScreen.RType_Hull:
                    completionTime = ShopScreen.DefaultHullResearchTime;
                    float percentUnlocked2 = 0f;
                    if (subResearchType == RSType_All)
                    {
                        completionTime *= ShopScreen.GenericHullResearchMod;
                        percentUnlocked2 = (float)HullManager.GetNumberUnlocked() / (float)HullManager.GetTotalUnlockable();
                    }
                    else
                        percentUnlocked2 = (float)HullManager.GetNumberUnlocked(HullManager.StringToArchetype[subResearchType]) / (float)HullManager.GetTotalUnlockable(HullManager.StringToArchetype[subResearchType]);
                    completionTime *= MathHelper.Lerp(1, ShopScreen.ResearchAmountLeftMaxMod, (float)Math.Pow(percentUnlocked2, ShopScreen.ResearchAmountLeftPower));
                    break;
                case ShopScreen.RType_Paid:
                    completionTime = ShopScreen.DefaultPaidResearchTime;
                    break;
            }
            // The lab multiplier is applied last to every type, so at lab level 10 paid research
            // takes 21600 × 0.5 = 10800 s.
            completionTime *= GetLabLvlMod();
            return completionTime;
        }

        /// <summary>
        /// Progress is the elapsed seconds since the start (or since the given date) divided by the
        /// full duration. A value of 1 or more means finished, and the value is not clamped.
        /// </summary>
        public static float GetResearchProgress(DateTime? date = null)
        {
            return (float)(DateTime.UtcNow.Subtract(date == null ? DateTime.FromFileTimeUtc(Pilot.Longs["Research Began"]) : date.Value).TotalSeconds) / GetResearchCompletionTime();
        }

        /// <summary>
        /// Remaining time is (1 − progress) × duration. Durations of a day or more get a day field,
        /// and negative values (already finished) show as zero.
        /// </summary>
        private string GetResearchProgressString()
        {
            float percentRemaining = 1f - GetResearchProgress();
            float timeRemainingSeconds = percentRemaining * GetResearchCompletionTime();
            var timeSpan = TimeSpan.FromSeconds(timeRemainingSeconds);

            if (timeSpan.TotalDays >= 1)
                return timeSpan.ToString("d\\:hh\\:mm\\:ss");
            else if (timeSpan.TotalSeconds < 0)
                return "00:00:00";
            return timeSpan.ToString("hh\\:mm\\:ss");
        }

        /// <summary>
        /// Progress × duration gives the elapsed seconds since the start. The cancel and override
        /// prompts show it as the work that would be lost.
        /// </summary>
        private string GetResearchTimeInvestedString()
        {
            float percentRemaining = GetResearchProgress();
            float timeRemainingSeconds = percentRemaining * GetResearchCompletionTime();
            var timeSpan = TimeSpan.FromSeconds(timeRemainingSeconds);
            if (timeSpan.TotalDays >= 1)
                return timeSpan.ToString("d\\:hh\\:mm\\:ss");
            return timeSpan.ToString("hh\\:mm\\:ss");
        }

        public static string GetCurrentResearchString()
        {
            string currentType = Pilot.Strings["Research Type"];
            string currentSubType = Pilot.Strings["Specific Research"];
            return _GetResString(currentType, currentSubType);
        }

        /// <summary>
        /// Reads the queued entry instead of the current one. A non-queued SetResearch sets both to
        /// the same value, so the two usually match.
        /// </summary>
        public string GetNextResearchString()
        {
            string currentType = Pilot.Strings["Next Research Type"];
            string currentSubType = Pilot.Strings["Next Specific Research"];
            return _GetResString(currentType, currentSubType);
        }

        /// <summary>
        /// Turns a stored type and subtype into display text. A specific equipment type goes
        /// through EquipTypeManager.GetLabel, a hull archetype is shown as stored, and an unknown
        /// or None type gives an empty string.
        /// </summary>
        private static string _GetResString(string type, string subtype)
        {
            switch (type)
            {
                case ShopScreen.RType_Equipment:
                    if (subtype == RSType_All)
                        return ShopScreen.RType_Equipment;
                    else
                        return EquipTypeManager.GetLabel(subtype);
                case ShopScreen.RType_Hull:
                    if (subtype == RSType_All)
                        return ShopScreen.RType_Hull + "s";
                    else
                        return subtype;
                case ShopScreen.RType_Paid:
                    return ShopScreen.RType_Paid + " Research";
                default:
                    return "";
            }
        }

        private void ResearchOnSelectLogic(UIControl control, string type, string subtype)
        {
            // Does nothing when the choice matches the current type and subtype and also the
            // queued subtype, since choosing it again would change nothing.
            if (type == Pilot.Strings["Research Type"] && subtype == Pilot.Strings["Specific Research"]
                && subtype == Pilot.Strings["Next Specific Research"])
                return;

            // With research already running, the player must choose between queueing the choice
            // after it or overriding it and losing the elapsed time.
            if (Pilot.Strings["Research Type"] != RType_None)
            {
                var msg = "Would you like to queue [" + _GetResString(type, subtype) + "] to research after [" + GetCurrentResearchString() +
                    "] research is complete, or override [" + GetCurrentResearchString() + "] research. Overriding will discard " +
                    "all current research progress [" + GetResearchTimeInvestedString() + "].";
                var confirm = GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Dialogue, 0.03f, msg), 0.25f, true, control, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.296f), "Queue", "Override", "Cancel");

                confirm.Buttons["Queue"].OnSelectLogic = () =>
                    {
                        SetResearch(type, subtype, true);
                        // ChainBack lets the Back call close the lab menu pop-ups underneath as
                        // well.
                        confirm.ChainBack = true;
                        confirm.Back(true);
                    };
                confirm.Buttons["Override"].OnSelectLogic = () =>
                    {
                        SetResearch(type, subtype);
                        confirm.ChainBack = true;
                        confirm.Back(true);
                    };
                // Overriding with the same research would only reset its clock, so that button is
                // greyed and detached and only Queue stays available.
                if (type == Pilot.Strings["Research Type"] &&
                    subtype == Pilot.Strings["Specific Research"])
                {
                    confirm.Buttons["Override"].SetForegroundColor(new Color(127, 127, 127, 255));
                    confirm.Buttons["Override"].OwningScreen = null;
                }
            }
            else
            {
                // With nothing running, the choice starts at once and the whole lab pop-up chain
                // is closed from the button's owning pop-up.
                SetResearch(type, subtype);
                (control.OwningScreen as UIPopUpScreen).ChainBack = true;
                (control.OwningScreen as UIPopUpScreen).Back(true);
            }
        }

        /// <summary>
        /// Writes research state and, unless told not to, refreshes the display and saves. Queueing
        /// changes only the Next fields. A direct start also copies the choice into Next, so the
        /// same research repeats after each completion.
        /// </summary>
        private void SetResearch(string type, string subtype, bool queue = false, DateTime? start = null, bool update = true)
        {
            if (!queue)
            {
                Pilot.Strings["Research Type"] = type;
                Pilot.Strings["Specific Research"] = subtype;
                Pilot.Strings["Next Research Type"] = type;
                Pilot.Strings["Next Specific Research"] = subtype;
                // The start defaults to now. StartNextResearch passes the previous end time
                // instead, so that leftover time carries over.
                Pilot.Longs["Research Began"] = start == null ? DateTime.UtcNow.ToFileTimeUtc() : start.Value.ToFileTimeUtc();
            }
            else
            {
                Pilot.Strings["Next Research Type"] = type;
                Pilot.Strings["Next Specific Research"] = subtype;
            }

            // StartNextResearch passes false because it runs inside UpdateResearch's loop, and the
            // loop saves once at the end.
            if (update)
            {
                UpdateResearch();
                Pilot.Save();
            }
        }

        /// <summary>
        /// Unlocks one random item for the current research, or pays out for paid research, and
        /// returns a delegate that later shows the result. The delegate is linked to the previously
        /// returned one so that the results play in sequence.
        /// </summary>
        private OutDelegate<UIPopUpScreen> DoResearchCompleteLogic(List<OutDelegate<UIPopUpScreen>> pops)
        {
            OutDelegate<UIPopUpScreen> ret = null;

            string researchType = Pilot.Strings["Research Type"];
            string subResearchType = Pilot.Strings["Specific Research"];

            VoidDelegate onRemove = () => { };
            if (pops.Count > 0)
            {
                // The previous delegate is captured now, so closing this result opens the one made
                // before it.
                var chain = pops.Last();
                onRemove = () =>
                    {
                        chain.Invoke();
                    };
            }

            // Added after the chain call, so the plex counter is refreshed each time a result
            // pop-up is removed.
            onRemove += () =>
                {
                    PlexCounter.SetText(GetPlexString());
                };

            switch (researchType)
            {
                case ShopScreen.RType_Equipment:
                    var researchableEquipment = EquipmentManager.GetResearchableData();
                    Equipment unlockedEq;
                    // A specific type that no longer has anything to research falls back to a
                    // random type, so the completed time still unlocks something when possible.
                    if (subResearchType == RSType_All || !researchableEquipment.ContainsKey(EquipTypeManager.GetEnum(subResearchType)))
                    {
                        if (researchableEquipment.Keys.Count == 0)
                        {
                            ret = () =>
                                {
                                    return GameScreenManager.CreatePopUp(this, new UILabel("[Research Failed]: All Equipment Schematics have been Discovered."), 0.25f, true, LabButton, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f)).SetRemoveLogic(onRemove);
                                };
                            break;
                        }

                        var equipTypes = researchableEquipment.Keys.ToArray();
                        // Picks uniformly among the researchable types and then uniformly within
                        // that type. Items in small types are therefore more likely to be drawn
                        // than items in large ones.
                        var eqType = equipTypes[ClientManager.Rand.Next(equipTypes.Length)];
                        unlockedEq = EquipmentManager.EquipmentByID[researchableEquipment[eqType][ClientManager.Rand.Next(researchableEquipment[eqType].Count)]];
                    }
                    else
                    {
                        unlockedEq = EquipmentManager.EquipmentByID[researchableEquipment[EquipTypeManager.GetEnum(subResearchType)][ClientManager.Rand.Next(researchableEquipment[EquipTypeManager.GetEnum(subResearchType)].Count)]];
                    }
                    // The unlock happens now, while the loop runs. The pop-up delegate only
                    // displays it later.
                    unlockedEq.Unlocked = true;

                    ret = () =>
                        {
                            return GameScreenManager.CreateEquipmentInspect(unlockedEq.ID, this, FundResearchButton, true, false).SetRemoveLogic(onRemove);
                        };
                    break;
                case ShopScreen.RType_Hull:
                    var researchableHull = HullManager.GetResearchableData();
                    Hull unlockedHull;
                    if (subResearchType == RSType_All ||
                        !researchableHull.ContainsKey(HullManager.StringToArchetype[subResearchType]))
                    {
                        if (researchableHull.Keys.Count == 0)
                        {
                            ret = () =>
                                {
                                    return GameScreenManager.CreatePopUp(this, new UILabel("[Research Failed]: All Hull Schematics have been Discovered."), 0.25f, true, LabButton, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f)).SetRemoveLogic(onRemove);
                                };
                            break;
                        }

                        var archTypes = researchableHull.Keys.ToArray();
                        var archType = archTypes[ClientManager.Rand.Next(archTypes.Length)];
                        unlockedHull = HullManager.Hulls[researchableHull[archType][ClientManager.Rand.Next(researchableHull[archType].Count)]];
                    }
                    else
                    {
                        unlockedHull = HullManager.Hulls[researchableHull[HullManager.StringToArchetype[subResearchType]][ClientManager.Rand.Next(researchableHull[HullManager.StringToArchetype[subResearchType]].Count)]];
                    }
                    unlockedHull.Unlocked = true;

                    ret = () =>
                        {
                            return GameScreenManager.CreateHullInspect(unlockedHull.ID, this, FundResearchButton, true).SetRemoveLogic(onRemove);
                        };
                    break;
                case ShopScreen.RType_Paid:
                    // Paid research pays out right away. The pop-up only reports the transfer.
                    Pilot.AdjustPlex(DefaultPaidResearchPay);
                    PlexCounter.SetText(GetPlexString());
                    ret = () =>
                    {
                        return GameScreenManager.CreatePopUp(this, new UILabel("[Paid Research Completed]: " + MathUtil.AddCommasToNumber(DefaultPaidResearchPay)
                            + " plex transferred to your account."), 0.25f, true, LabButton, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f)).SetRemoveLogic(onRemove);
                    };
                    break;
            }
            // Both checks run after the unlock. If that unlock exhausted the chosen category, the
            // queued follow-up is cleared, and StartNextResearch then starts None.
            SwitchResearchSubtypeIfNecessary();
            CancelResearchIfNecessary();
            return ret;
        }

        /// <summary>
        /// When the current specific category has nothing left to research, the queued entry is set
        /// to None, whatever it holds. "All" research is left to CancelResearchIfNecessary.
        /// </summary>
        private void SwitchResearchSubtypeIfNecessary()
        {
            string currentType = Pilot.Strings["Research Type"];
            string currentSubType = Pilot.Strings["Specific Research"];
            if (currentSubType == RSType_All)
                return;

            switch (currentType)
            {
                case ShopScreen.RType_Equipment:
                    var researchableEquipment = EquipmentManager.GetResearchableData();
                    var eqType = EquipTypeManager.GetEnum(currentSubType);
                    if (!researchableEquipment.ContainsKey(eqType))
                    {
                        Pilot.Strings["Next Research Type"] = ShopScreen.RType_None;
                        Pilot.Strings["Next Specific Research"] = ShopScreen.RType_None;
                    }
                    break;
                case ShopScreen.RType_Hull:
                    var researchableHull = HullManager.GetResearchableData();
                    var archType = HullManager.StringToArchetype[currentSubType];
                    if (!researchableHull.ContainsKey(archType))
                    {
                        Pilot.Strings["Next Research Type"] = ShopScreen.RType_None;
                        Pilot.Strings["Next Specific Research"] = ShopScreen.RType_None;
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears a queued "All" research when its whole type has nothing left. Other queued
        /// entries and paid research are left alone.
        /// </summary>
        private void CancelResearchIfNecessary()
        {
            string nextType = Pilot.Strings["Next Research Type"];
            string nextSubType = Pilot.Strings["Next Specific Research"];

            if (nextSubType != RSType_All)
                return;

            switch (nextType)
            {
                case ShopScreen.RType_Equipment:
                    var researchableEquipment = EquipmentManager.GetResearchableData();
                    if (researchableEquipment.Keys.Count == 0)
                    {
                        Pilot.Strings["Next Research Type"] = ShopScreen.RType_None;
                        Pilot.Strings["Next Specific Research"] = ShopScreen.RType_None;
                    }
                    break;
                case ShopScreen.RType_Hull:
                    var researchableHull = HullManager.GetResearchableData();
                    if (researchableHull.Keys.Count == 0)
                    {
                        Pilot.Strings["Next Research Type"] = ShopScreen.RType_None;
                        Pilot.Strings["Next Specific Research"] = ShopScreen.RType_None;
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Runs when the screen opens. If the current research category is exhausted and nothing
        /// valid is queued, research is stopped and the player is told why. Paid research gets an
        /// empty message.
        /// </summary>
        private void SmartCancelResearch()
        {
            string researchType = Pilot.Strings["Research Type"];
            if (researchType != ShopScreen.RType_None)
            {
                string msg = "";
                switch (researchType)
                {
                    case ShopScreen.RType_Equipment:
                        msg = "[Research Failed]: All [" + GetEquipmentCategory() + "] Schematics have been Discovered.";
                        break;
                    case ShopScreen.RType_Hull:
                        msg = "[Research Failed]: All [" + GetHullCategory() + "] Schematics have been Discovered.";
                        break;
                }

                SwitchResearchSubtypeIfNecessary();
                CancelResearchIfNecessary();
                // Only a cleared queue ends research here. A valid queued entry stays and takes
                // over at the next completion.
                if (Pilot.Strings["Next Research Type"] == ShopScreen.RType_None)
                {
                    SetResearch(ShopScreen.RType_None, ShopScreen.RType_None, false);
                    GameScreenManager.CreatePopUp(this, new UILabel(msg, this), 0.25f, false, LabButton, UIManager.SafeArea.ScaleFromCenter(0.75f, 0.25f));
                }
            }
        }

        private string GetEquipmentCategory()
        {
            return Pilot.Strings["Specific Research"] == RSType_All ? 
                ShopScreen.RType_Equipment :
                EquipTypeManager.GetLabel(Pilot.Strings["Specific Research"]);
        }

        private string GetHullCategory()
        {
            return Pilot.Strings["Specific Research"] == RSType_All ? 
                ShopScreen.RType_Hull : Pilot.Strings["Specific Research"];
        }

        /// <summary>
        /// The next research begins at the previous start plus the cached duration. A start of
        /// 10:00 with a 7200 s duration makes the next item start at 12:00, even if the loop runs
        /// at 13:30.
        /// </summary>
        private void StartNextResearch(float completionTime)
        {
            var researchStart = DateTime.FromFileTimeUtc(Pilot.Longs["Research Began"]);
            var nextResearchStart = researchStart.Add(TimeSpan.FromSeconds(completionTime));
            SetResearch(Pilot.Strings["Next Research Type"], Pilot.Strings["Next Specific Research"], false, nextResearchStart, false);
        }

        /// <summary>
        /// Remaining fraction × duration × plex per second. The lab multiplier cancels out, so the
        /// cost depends only on the fraction left. For example, fresh specific equipment with
        /// nothing unlocked needs 7200 × 0.509 ≈ 3666.7, rounded to 3667.
        /// </summary>
        private int GetPlexToFinishCurrentResearch()
        {
            //Average rounding.
            return (int)(((1f - GetResearchProgress()) * GetResearchCompletionTime() * GetFundPlexPerSecond()) + 0.5f);
        }
        /// <summary>
        /// Caps the cost at the balance, so the slider cannot ask for more plex than the player
        /// has.
        /// </summary>
        private int GetClampedPlexToFinish()
        {
            return (int)Math.Min(Pilot.Nums["Current Plex"], GetPlexToFinishCurrentResearch());
        }
        /// <summary>
        /// Previews the remaining time as if InvestedPlex had already moved the start back. A
        /// preview below zero shows up as a negative span.
        /// </summary>
        private string GetResearchProgressAfterInvestment()
        {
            float percentRemaining = 1f -
                /*hypothetical percent as if start time was moved forward based on how much the value of the invest is in terms of time.*/
                GetResearchProgress(DateTime.FromFileTimeUtc(Pilot.Longs["Research Began"]).Subtract(
                TimeSpan.FromSeconds(InvestedPlex / GetFundPlexPerSecond())));
            float timeRemainingSeconds = percentRemaining * GetResearchCompletionTime();
            var timeSpan = TimeSpan.FromSeconds(timeRemainingSeconds);

            if (timeSpan.TotalDays >= 1)
                return timeSpan.ToString("d\\:hh\\:mm\\:ss");
            return timeSpan.ToString("hh\\:mm\\:ss");
        }

        /// <summary>
        /// Linear from 1 at level 0 to 0.5 at level 10. Level 4 gives 1 − 0.5 × 0.4 = 0.8.
        /// </summary>
        private static float GetLabLvlMod()
        {
            return MathHelper.Lerp(1, MaxLabMod, Pilot.GetLabLevel() / (float)MaxLabLevel);
        }

        /// <summary>
        /// Dividing by the lab multiplier raises the price per second as research speeds up. At
        /// level 10 the rate is about 1.019 plex per second, so finishing a given fraction costs
        /// the same at any lab level.
        /// </summary>
        private static float GetFundPlexPerSecond()
        {
            return FundPlexPerSecond / GetLabLvlMod();
        }

        private void CreateBeginResearchHelp(UIControl creator)
        {
            GameScreenManager.CreatePopUp(this, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "To begin researching, press the [Lab] button on the bottom left of the screen.", this), 0.25f, false, creator, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f));
        }

        /// <summary>
        /// Collected data counts toward research only while some research, including paid research,
        /// is active.
        /// </summary>
        public static bool DataCollectEnabled()
        {
            return Pilot.Strings["Research Type"] != RType_None;
        }

        /// <summary>
        /// Converts 10 % of the given plex into research time at the funding rate. For example,
        /// 2000 plex → 200 → 200 ÷ 0.509 ≈ 393 s at lab level 0. The method then moves the start
        /// back, saves, and returns a status line.
        /// </summary>
        public static string DoDataCollectedLogic(int plex)
        {
            float plexToProgress = ShopScreen.DataCollectedInvestPlexRatio * plex;
            TimeSpan timeProgressed = TimeSpan.FromSeconds(plexToProgress / GetFundPlexPerSecond());
            TimeSpan timeRemaining = GetResearchRemaining();
            string retString = "[" + ShopScreen.GetCurrentResearchString() + "] Data Collected: Progress " +
                "[" + timeProgressed.ToFormatString() + "], ";
            TimeSpan timeLeft = timeRemaining.Subtract(timeProgressed);
            // The completed message is only reported here. The actual completion is processed by
            // UpdateResearch the next time the shop screen runs.
            if (timeLeft < TimeSpan.FromSeconds(0))
            {
                retString += "Research Completed! Visit shop to view results.";
            }
            else
            {
                retString += "Remaining [" + timeLeft.ToFormatString() + "]";
            }

            Pilot.Longs["Research Began"] = DateTime.FromFileTimeUtc(Pilot.Longs["Research Began"]).Subtract(timeProgressed).ToFileTimeUtc();
            Pilot.Save();

            return retString;
        }

        /// <summary>
        /// Remaining seconds as a TimeSpan, worked out as in GetResearchProgressString but without
        /// the clamp at zero.
        /// </summary>
        private static TimeSpan GetResearchRemaining()
        {
            var researchprogress = GetResearchProgress();
            float percentRemaining = 1f - researchprogress;
            float timeRemainingSeconds = percentRemaining * GetResearchCompletionTime();
            return TimeSpan.FromSeconds(timeRemainingSeconds);
        }

        public override void OnExit()
        {
            base.OnExit();
            // A backup is made each time the player leaves the shop, after purchases or research
            // changes may have been saved.
            StorageManager.CreateBackUp();
        }

        public override void OnBeginTransitionIn()
        {
            // Clears the remembered control and moves the default focus to the Lab button for
            // every later entry. The balance may have changed elsewhere, so the counter is
            // rebuilt.
            LastSelectedControl = null;
            TransitionCompleteDefaultFocus = LabButton;
            PlexCounter.SetText(GetPlexString());
            base.OnBeginTransitionIn();
        }

        public override void OnTransitionInComplete()
        {
            // SmartCancelResearch runs before UpdateResearch, so exhausted research is stopped
            // before any completions are processed against it.
            DoOneTimeTutorialMessage();
            SmartCancelResearch();
            UpdateResearch();
            base.OnTransitionInComplete();
        }

        private void DoOneTimeTutorialMessage()
        {
        }

        public override void Back(bool doCursorMoveLogic = true)
        {
            // Leaving the screen is blocked while a pop-up is open, so Back first closes pop-ups
            // rather than the whole shop.
            if (GameScreenManager.ActivePopUp == null)
                base.Back(doCursorMoveLogic);
        }

        public bool IsResearchComplete()
        {
            return GetResearchProgress() >= 1;
        }

        /// <summary>
        /// Lets another screen show research status on its own shop button. The label turns gold
        /// when research is finished and otherwise follows the hover state.
        /// </summary>
        public void SetShopButtonData(UIShadowedLabel label, UIBar bar)
        {
            var progress = GetResearchProgress();
            if (progress >= 1)
                label.SetForegroundColor(DrawUtil.Gold);
            else if (UIManager.LastCursorOverControl == label && label.DisplayRectangle.Intersects(UIManager.Cursor.Position))
                label.SetForegroundColor(UIThemes.Standard.TextHighlight);
            else
                label.SetForegroundColor(UIThemes.Standard.TextTint);
            bar.Current = progress;
            // The bar's first rectangle fades in as progress rises. At progress 0.5 the alpha is
            // (byte)127.5 = 127.
            bar.UIRectData[0].Tint.A = (byte)(bar.Current * 255);
        }

        public void UpdatePlexCounter()
        {
            PlexCounter.SetText(GetPlexString());
        }
    }
}
