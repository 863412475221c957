/*
 * Builds the hangar's ship customization screen. It shows a canvas with the active ship's hull
 * wireframe and one selectable marker per equip node, plus buttons for unequipping, binding
 * abilities, statistics, the plex balance and hull templates. Load builds the fixed layout once
 * and registers four child screens. The per-node markers and the template button are built each
 * time the screen begins to transition in and torn down in OnExit, so they follow whatever
 * HullManager.ActiveShip is at that moment. Selecting a node stores it in HullManager and swaps
 * the equip screen in for the ability screens. Template popups save, load, delete and publish
 * HullTemplateData, grouped by hull ID and then by template name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.EventSystem;
using GameScreenManager = CydeTia.GameStateManagement.GameScreenManager;
using GameScreen = CydeTia.GameStateManagement.GameScreen;
using ScreenUpdatePriority = CydeTia.GameStateManagement.Enums.ScreenUpdatePriority;
using ScreenInputPriority = CydeTia.GameStateManagement.Enums.ScreenInputPriority;
using CommunityExpressNS.UserGeneratedContent;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Gameplay.Entities;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens
{
    /// <summary>
    /// Customization screen titled "Customize" that updates and takes input only while focused. It
    /// owns the node canvas and four side screens, and it reaches the hangar through Parent when it
    /// exits.
    /// </summary>
    public class CustomizeMainScreen : UIGameScreen
    {
        // Equip node hull layout stuff:
        public static readonly float EquipNodeScale = 0.035f;
        /// <summary>
        /// Holds the Unequip All button, the hull wireframe, the labels, the node markers and the
        /// template buttons. Each is placed with fractional x, y, width and height values passed to
        /// AddUIControl, where 0 to 1 spans the canvas.
        /// </summary>
        public UICanvas EquipNodeCanvas;
        public UIWireframe HullWireframe;
        /// <summary>
        /// One marker grid per hull equip node, in the same order as Hull.EquipNodes. The next
        /// three lists share these indexes, so all four must be added to and removed from together.
        /// </summary>
        public List<UIControl> EquipNodeControls;
        /// <summary>
        /// Capacity bar inside each marker, ranging from 0 to the node's Capacity and showing its
        /// CurrentLoad.
        /// </summary>
        public List<UIBar> EquipNodeCapacityBars;
        /// <summary>
        /// Notch grid behind each bar with one row per unit of capacity. It is replaced when the
        /// node's capacity changes.
        /// </summary>
        public List<UIGrid> EquipNodeCapacityNotches;
        /// <summary>
        /// Background-less canvas in each marker's right column that stacks the notch grid and the
        /// capacity bar over the same area.
        /// </summary>
        public List<UICanvas> EquipNodeBarCanvases;
        public UILabel UnequipAll;
        public UILabel HullLabel;
        public UILabel ActiveEquipNodeLabel;
        /// <summary>
        /// Template buttons placed on the node canvas. They are cleared together with the node
        /// markers on exit.
        /// </summary>
        public List<UIGrid> TemplateButtons;

        public UILabel BindAbilitiesButton;
        public UILabel InfoButton;
        public UILabel Plex;

        /// <summary>
        /// Side screens registered as children in Load. StatScreen opens when the transition in
        /// completes; the other three are swapped in and out by button and node selections.
        /// </summary>
        public CustomizeStatScreen StatScreen = new CustomizeStatScreen();
        public CustomizeEquipScreen EquipScreen = new CustomizeEquipScreen();
        public CustomizeAbilityBindScreen AbilityBindScreen = new CustomizeAbilityBindScreen();
        public CustomizeLooseAbilityScreen LooseAbilityScreen = new CustomizeLooseAbilityScreen();

        /// <summary>
        /// When set, OnExit hands this ship back to the hangar through SetActiveShip and then
        /// clears the field, so the restore happens only once.
        /// </summary>
        public PlayerShip PlayerShipToRestore;

        /// <summary>
        /// ForceCursorTransition is set before anything loads, so it is in place for the first
        /// transition.
        /// </summary>
        public CustomizeMainScreen() : base("Customize", 0.325f, 0.325f, 0.325f, 0.325f, ScreenUpdatePriority.IfFocused, ScreenInputPriority.IfFocused, true)
        {
            ForceCursorTransition = true;
        }

        /// <summary>
        /// Builds the layout that does not depend on the ship's node count. It creates the per-node
        /// lists with capacity for the current ship's nodes but leaves them empty;
        /// OnBeginTransitionIn fills them.
        /// </summary>
        public override void Load()
        {
            // Init Equip Node Controls
            Ship playerShip = HullManager.ActiveShip;

            // Unequip All goes into the canvas's top-left corner. The other labels start with
            // empty text that is filled later with the hull name and hover details.
            UnequipAll = new UILabel(BlendType.Additive, UIThemes.Standard, "Unequip All", false, this);
            HullLabel = new UILabel(Alignment.Right, BlendType.Additive, UIThemes.StandardLargeFont.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "", false);
            ActiveEquipNodeLabel = new UILabel(Alignment.Right, BlendType.Additive, UIThemes.StandardLargeFont.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "", false);

            // Bottom button row, with a quarter-width column for the plex and statistics stack and
            // a three-quarter-width column for Bind Abilities.
            var abilityColumnOption = new UIGrid(BlendType.Alpha, UIThemes.Standard, null
                , new GridDefinition(PartitionType.Column, 0.25f)
                , new GridDefinition(PartitionType.Column, 0.75f)
                , new GridDefinition(PartitionType.Row, 1));

            BindAbilitiesButton = new UILabel(BlendType.Additive, UIThemes.StandardLargeFont, "Bind Abilities", false, this);
            InfoButton = new UILabel(BlendType.Additive, UIThemes.Standard, "Statistics", false, this);
            Plex = new UILabel(BlendType.Additive, UIThemes.Standard, "", false, this);
            // Two-row, one-column grid holding the plex readout and the Statistics button.
            var verticalPlexAndInfoButton = new UIGrid(BlendType.Alpha, UIThemes.Standard, 2, 1, null);
            verticalPlexAndInfoButton.SetUIControls(Plex, InfoButton);
            abilityColumnOption.SetUIControls(verticalPlexAndInfoButton, BindAbilitiesButton);

            // Transparent background, so the MainControl background alpha (80) shows through
            // behind the wireframe.
            EquipNodeCanvas = new UICanvas(BlendType.Additive, UIThemes.Standard, null);
            EquipNodeCanvas.SetBackgroundColor(Color.Transparent);

            // Create Hull Wireframe
            Matrix[] transforms = playerShip.Hull.Model.OriginalTransforms;
            // The wireframe border colour keeps the UI border RGB but uses alpha 28, making it
            // faint. It is built from the hull model and the model's original bone transforms.
            HullWireframe = new UIDynamicWireframe(Alignment.Center, BlendType.Alpha, new Color(UIManager.BorderColor.R, UIManager.BorderColor.G, UIManager.BorderColor.B, (byte)28), UIManager.HightlightColor, playerShip.Hull.Model.Model, false, Vector3.Zero, new Vector3(-.25f, 0f, 0f), true, true, null, "Wireframe", transforms);
            
            // The lists are sized from the node count at Load time only; later hulls with more
            // nodes simply grow them.
            EquipNodeControls = new List<UIControl>(playerShip.Hull.EquipNodes.Length);
            EquipNodeCapacityBars = new List<UIBar>(playerShip.Hull.EquipNodes.Length);
            EquipNodeBarCanvases = new List<UICanvas>(playerShip.Hull.EquipNodes.Length);
            EquipNodeCapacityNotches = new List<UIGrid>(playerShip.Hull.EquipNodes.Length);

            // A 6 by 6 grid drawn over the hull as a faint reference mesh, with no outer border
            // and a transparent fill.
            UIGrid hullDarkTransparentOverlay = new UIGrid(BlendType.Additive, UIThemes.Standard, 6, 6);
            hullDarkTransparentOverlay.CenterBorderWidth = .003f;
            // The horizontal line width is scaled by the inverse aspect ratio so vertical and
            // horizontal lines look equally thick. For example, at 16:9 the ratio is 0.5625, so
            // 0.003 becomes 0.0016875.
            hullDarkTransparentOverlay.CenterBorderWidthHorizontal = hullDarkTransparentOverlay.CenterBorderWidth * ClientManager.InverseAspectRatio;
            // Center lines get alpha 15 out of 255, which is barely visible.
            hullDarkTransparentOverlay.CenterBorderTint.A = 15;

            hullDarkTransparentOverlay.BorderWidth = 0;
            hullDarkTransparentOverlay.BorderWidthHorizontal = 0;
            hullDarkTransparentOverlay.SetCursorOutTint();
            hullDarkTransparentOverlay.SetBackgroundColor(Color.Transparent);

            // Unequip All takes 20% by 7.5% in the top-left corner. Template buttons are later
            // placed at y 0.075, just below it.
            EquipNodeCanvas.AddUIControl(0f, 0f, .2f, 0.075f, UnequipAll, UIThemes.Standard.BorderWidth);
            // The overlay and the wireframe both fill the whole canvas.
            EquipNodeCanvas.AddUIControl(0f, 0f, 1f, 1f, hullDarkTransparentOverlay);
            EquipNodeCanvas.AddUIControl(0f, 0f, 1f, 1f, HullWireframe);
            // The hull label is a strip 8% tall at the bottom (y 0.92). The node label below is
            // the same strip at the top. Both end at 0.99 of the width and are right-aligned.
            EquipNodeCanvas.AddUIControl(0f, 0.92f, 0.99f, 0.08f, HullLabel);
            EquipNodeCanvas.AddUIControl(0f, 0f, 0.99f, 0.08f, ActiveEquipNodeLabel);

            // Init MainControl grid
            MainControl = new UIGrid(BlendType.Alpha, UIThemes.Standard, null
                , new GridDefinition(PartitionType.Row, 0.8888889f)
                , new GridDefinition(PartitionType.Row, 0.1111111111f)
                , new GridDefinition(PartitionType.Column, 1f));

            ((MainControl as UIGrid) as UIControl).SetBackgroundAlpha(80);

            // Starts empty and is filled by AddTemplateButton each time the screen transitions in.
            TemplateButtons = new List<UIGrid>();

            ((MainControl as UIGrid) as UIGrid).SetUIControls(EquipNodeCanvas, abilityColumnOption);

            // MainControl gives the node canvas 8/9 of its height and the button row 1/9. The
            // child screens are only registered here; none is shown until a transition or a button
            // adds it.
            AddChildren(StatScreen, EquipScreen, AbilityBindScreen, LooseAbilityScreen);

            // HookEvents dereferences BindAbilitiesButton, UnequipAll and InfoButton, so it must
            // run after they are created above.
            HookEvents();

            base.Load();
        }

        /// <summary>
        /// Attaches select handlers to the three fixed buttons. Each handler builds its popup fresh
        /// on every press, so its content reflects the ship at that moment.
        /// </summary>
        private void HookEvents()
        {
            // Bind Abilities 
            BindAbilitiesButton.OnSelectLogic = () =>
            {
                // Removes the loose-ability and equip screens before the bind screen is added, so
                // only the bind screen occupies that slot. IsBinding is reset to false on each
                // open.
                GameScreenManager.RemoveScreen(LooseAbilityScreen);
                GameScreenManager.RemoveScreen(EquipScreen);
                AbilityBindScreen.IsBinding = false;
                GameScreenManager.AddScreen(AbilityBindScreen);
            };

            UnequipAll.OnSelectLogic = () =>
            {
                // While a prebuilt hull is in use, pressing the button only shows
                // Pilot.PrebuiltEquipWarning and leaves the equipment untouched.
                if(Pilot.UsingPrebuilt)
                {
                    GameScreenManager.CreatePopUp(this, new UILabel(Pilot.PrebuiltEquipWarning, this), .25f, false, UnequipAll, UIManager.SafeArea.ScaleFromCenter(.5f, .25f));
                }
                else
                {
                    // Confirmation popup anchored at the button's top-right corner. It is given a
                    // zero-width size and then a full-width size, both twice the button's height.
                    // The "Confirm" key used below must match the button name passed here.
                    var result = GameScreenManager.CreatePopUp(this, null, 1f, false, UnequipAll, UnequipAll.DisplayRectangle.TopRight, new Vector2(0, UnequipAll.DisplayRectangle.Size.Y * 2f), UnequipAll.DisplayRectangle.TopRight, new Vector2(UnequipAll.DisplayRectangle.Size.X, UnequipAll.DisplayRectangle.Size.Y * 2f), "Confirm", "Close");

                    result.Buttons["Confirm"].OnSelectLogic = () =>
                    {
                        // After unequipping, the stat bars, the side screens and the node markers
                        // are all refreshed or closed, so none keeps showing the old loadout.
                        HullManager.ActiveShip.UnEquipAll();
                        StatScreen.SetUIBarData();
                        GameScreenManager.RemoveScreen(AbilityBindScreen);
                        GameScreenManager.RemoveScreen(LooseAbilityScreen);
                        GameScreenManager.RemoveScreen(EquipScreen);
                        // Updates the bar values to the new, empty loads before the popup closes.
                        RefreshEquipNodeControls();
                        result.Back();
                    };
                }
            };

            // Stats
            InfoButton.OnSelectLogic = () =>
            {
                // Short data screen:
                ushort shortHeight = 22;
                // Both heights are passed to UIList as the item count for each list. shortHeight
                // is also the weight of the lower grid row, so the header row gets 2/24, about 8%,
                // of the popup's height.
                ushort infoHeight = 12;
                // A 2 by 2 grid whose rows hold the headers and then the lists. Column weights of
                // 1 and 2 give the statistics one third of the width and the legend two thirds.
                UIGrid infoScreen = new UIGrid(
                    BlendType.Alpha, UIThemes.Standard, null
                    , new GridDefinition(PartitionType.Row, 2)
                    , new GridDefinition(PartitionType.Row, shortHeight)
                    , new GridDefinition(PartitionType.Column, 1)
                    , new GridDefinition(PartitionType.Column, 2));
                // Opaque black with alpha 255, so the game is hidden behind the statistics popup.
                infoScreen.SetBackgroundColor(Color.Black);
                infoScreen.SetBackgroundAlpha(255);
                // The detail rows come from the active ship's Statistics at the moment the button
                // is pressed.
                UIList statScreenData = new UIList(UIThemes.Standard, shortHeight, 0.03f, HullManager.ActiveShip.Statistics.CreateDetailControls(this));
                // Icon legend:
                List<UIControl> iconLegendControls = CreateIconLegendList();
                // The legend items include one row per icon plus a header and three colour-code
                // labels.
                UIList iconLegend = new UIList(UIThemes.Standard, infoHeight, 0.03f, iconLegendControls);

                // A one-cell grid wraps the legend list so it fills the lower-right cell like the
                // statistics list does.
                UIGrid iconContainer = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, null);
                iconContainer.SetUIControls(iconLegend);

                // Apply info screen to UI.
                infoScreen.SetUIControls(
                    new UILabel(BlendType.Additive, UIThemes.DialogueLargeFont, "Statistics", false, null),
                    new UILabel(BlendType.Additive, UIThemes.DialogueLargeFont, "Icon Legend", false, null),
                    statScreenData, iconContainer
                );
                // The popup covers 95% of the safe area and returns to the Statistics button when
                // closed.
                GameScreenManager.CreatePopUp(this, infoScreen, 0f, false, InfoButton, UIManager.SafeArea.ScaleFromCenter(.95f,.95f));
            };
        }

        /// <summary>
        /// Creates one marker per equip node of HullManager.ActiveShip and places it at the node's
        /// Position on the canvas. Each marker gets select, inspect and hover handlers, and the
        /// template button is added at the end. Called from OnBeginTransitionIn after OnExit has
        /// emptied the lists, so indexes line up with Hull.EquipNodes.
        /// </summary>
        private void InitEquipNodeControls()
        {
            Ship playerShip = HullManager.ActiveShip;

            // The x half-size is 0.035 × 1.1764706 ≈ 0.0412 and the y half-size is 0.035. A marker
            // is therefore about 0.0824 wide by 0.07 tall in canvas fractions.
            float equipNodeScaleX = EquipNodeScale * 1.1764706f;
            float equipNodeScaleY = EquipNodeScale;

            for (int i = 0; i < playerShip.Hull.EquipNodes.Length; i++)
            {
                // Each marker splits into an 85% column for the node-type icon and a 15% column
                // for the capacity bar.
                UIGrid enC = new UIGrid(BlendType.Alpha, UIThemes.Standard, this
                    , new GridDefinition(PartitionType.Column, .85f)
                    , new GridDefinition(PartitionType.Column, .15f)
                    , new GridDefinition(PartitionType.Row, 1));

                // The icon is chosen by casting the node's ID to an index into
                // EquipTypeManager.EquipNodeAnimationKeys.
                enC.AddUIControl(0, 0, new UIGraphic(Alignment.Center, BlendType.Additive, EquipTypeManager.EquipNodeAnimationKeys[(int)playerShip.Hull.EquipNodes[i].ID], UIThemes.Standard.BorderTint, UIThemes.Standard.BorderHighlight, this, false));
                enC.SetBackgroundColor(new Color(0, 0, 0, 220));

                UICanvas noBgCanvas = new UICanvas(null);

                this.EquipNodeBarCanvases.Add(noBgCanvas);

                // One notch row per unit of capacity; for example, capacity 4 gives 4 rows.
                // Capacity is cast to int for the row count.
                EquipNodeCapacityNotches.Add(new UIGrid(BlendType.Additive, UIThemes.StandardThinBorder, (int)playerShip.Hull.EquipNodes[i].Capacity, 1, null));
                noBgCanvas.AddUIControl(0f, 0f, 1f, 1f, EquipNodeCapacityNotches[i]);

                // The bar runs from 0 to Capacity and starts at CurrentLoad. It is added to the
                // canvas after the notch grid at the same full-canvas rectangle.
                EquipNodeCapacityBars.Add(new UIBar(Alignment.Bottom, BlendType.Additive, "solid", UIThemes.Standard.BorderTint, UIThemes.Standard.BorderHighlight, 0, (float)playerShip.Hull.EquipNodes[i].Capacity, (float)playerShip.Hull.EquipNodes[i].CurrentLoad));
                noBgCanvas.AddUIControl(0f, 0f, 1f, 1f, EquipNodeCapacityBars[i]);

                enC.AddUIControl(0, 1, noBgCanvas);

                // Zero-capacity nodes still get a marker, at alpha 0, so list indexes stay aligned
                // with Hull.EquipNodes. RefreshEquipNodeControls and UpdateTransition keep them
                // hidden.
                if(playerShip.Hull.EquipNodes[i].Capacity == 0)
                {
                    enC.SetAlphaMultiplier(0);
                }

                this.EquipNodeControls.Add(enC);
                // Centers the marker on the node's position. For example, Position (0.5, 0.4)
                // gives a left edge of 0.4588, a top edge of 0.365 and a size of 0.0824 by 0.07.
                this.EquipNodeCanvas.AddUIControl(playerShip.Hull.EquipNodes[i].Position.X - equipNodeScaleX, playerShip.Hull.EquipNodes[i].Position.Y - equipNodeScaleY, equipNodeScaleX * 2f, equipNodeScaleY * 2f, enC);

                // A for loop shares one variable i across iterations, so each lambda captures its
                // own copy of the index to select the right node.
                int index = i;
                EquipNodeControls[i].OnSelectLogic = () =>
                {
                    // Selecting a marker makes its node the active one and opens the equip screen
                    // for it.
                    this.SetActiveEquipNode(playerShip.Hull.EquipNodes[index], index);
                };

                // Inspection behaviour is chosen per node ID by EquipTypeManager.
                EquipNodeControls[i].OnInspectionLogic = EquipTypeManager.GetInspectionLogic(this, EquipNodeControls[i], playerShip.Hull.EquipNodes[index].ID);

                EquipNodeControls[i].OnCursorOverDelegate = () =>
                {
                    // The label reads "<node label> : [load/capacity]", for example "... : [3/5]".
                    // The values are read live on each hover.
                    ActiveEquipNodeLabel.SetText(EquipTypeManager.EquipNodeLabels[(int)playerShip.Hull.EquipNodes[index].ID] + " : ["
                        + playerShip.Hull.EquipNodes[index].CurrentLoad + "/" + playerShip.Hull.EquipNodes[index].Capacity + "]");
                };
                EquipNodeControls[i].OnCursorOutDelegate = () =>
                {
                    // Leaving a marker clears the label, so only the node under the cursor is
                    // described.
                    ActiveEquipNodeLabel.SetText("");
                };
            }

            // Clears any remembered selection and points default focus at the first marker. This
            // needs at least one equip node, since index 0 is read.
            LastSelectedControl = null;
            TransitionCompleteDefaultFocus = EquipNodeControls[0];

            // Adds one template button at y 0.075. The "[Active]" entry is passed as the cull
            // string, so that key is never listed in the template popups.
            AddTemplateButton(playerShip as PlayerShip, "Templates", HullManager.HullTemplates, HullManager.SaveUserHullTemplates, .075f, "[Active]");
        }

        /// <summary>
        /// Undoes InitEquipNodeControls: each marker, bar, canvas and notch grid is removed from
        /// the UI manager and from its list, and then the template buttons go too.
        /// </summary>
        private void RemoveEquipNodeControls()
        {
            // Walks backwards so each RemoveAt(i) takes the last element and never shifts the
            // indexes still to be visited.
            for (int i = EquipNodeControls.Count - 1; i >= 0; i--)
            {
                EquipNodeControls[i].RemoveControlFromManager();
                EquipNodeCapacityBars[i].RemoveControlFromManager();
                EquipNodeBarCanvases[i].RemoveControlFromManager();
                EquipNodeCapacityNotches[i].RemoveControlFromManager();

                EquipNodeControls.RemoveAt(i);
                EquipNodeCapacityBars.RemoveAt(i);
                EquipNodeBarCanvases.RemoveAt(i);
                EquipNodeCapacityNotches.RemoveAt(i);
            }

            RemoveTemplateButtons();
        }

        /// <summary>
        /// Syncs the markers with the active hull's nodes: visibility from Capacity, the notch
        /// count from Capacity, and the bar range and fill from Capacity and CurrentLoad. It
        /// indexes EquipNodes by the bar list, so it expects the same hull that
        /// InitEquipNodeControls built.
        /// </summary>
        public void RefreshEquipNodeControls()
        {
            for (int i = 0; i < EquipNodeCapacityBars.Count; i++)
            {
                if (HullManager.ActiveShip.Hull.EquipNodes[i].Capacity == 0)
                {
                    EquipNodeControls[i].SetAlphaMultiplier(0f);
                }
                else
                {
                    EquipNodeControls[i].SetAlphaMultiplier(1f);
                }
                // The notch grid is rebuilt only when its row count differs from the capacity. For
                // example, capacity going from 3 to 5 replaces a 3-row grid with a 5-row one.
                if (EquipNodeCapacityNotches[i].NumRows != HullManager.ActiveShip.Hull.EquipNodes[i].Capacity)
                {
                    EquipNodeCapacityNotches[i].RemoveControlFromManager();
                    // The old grid is removed from the manager first, then the replacement is
                    // stored at the same index and added to the same bar canvas.
                    EquipNodeCapacityNotches[i] = new UIGrid(BlendType.Additive, UIThemes.StandardThinBorder, (int)HullManager.ActiveShip.Hull.EquipNodes[i].Capacity, 1, null);
                    EquipNodeBarCanvases[i].AddUIControl(0f, 0f, 1f, 1f, EquipNodeCapacityNotches[i]);
                }
                // Max is set before Current, so the new load is applied against the new capacity.
                EquipNodeCapacityBars[i].Max = HullManager.ActiveShip.Hull.EquipNodes[i].Capacity;
                EquipNodeCapacityBars[i].Current = HullManager.ActiveShip.Hull.EquipNodes[i].CurrentLoad;
            }
        }

        /// <summary>
        /// Reads Pilot.CurrentPlex at call time. OnBeginTransitionIn calls it on each visit.
        /// </summary>
        public void RefreshPlex()
        {
            Plex.SetText("Plex: " + MathUtil.AddCommasToNumber(Pilot.CurrentPlex));
        }

        /// <summary>
        /// Adds a button that opens a Save/Load/Delete popup, plus Publish/Unpublish when Steam
        /// features are on. The popup works on hullTemplates, which maps a hull ID to template
        /// names and their data. Every change made through these popups calls the given save
        /// delegate, directly or through AddHullTemplate. yPos sets the button's vertical place on
        /// the node canvas, and entries named cullString are left out of every list.
        /// </summary>
        public void AddTemplateButton(PlayerShip pShip, string label, Dictionary<ushort, Dictionary<string, HullTemplateData>> hullTemplates, VoidDelegate save, float yPos, string cullString = "")
        {
            var templateButton = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, 1, this);
            templateButton.AddUIControl(0, 0, new UILabel(BlendType.Additive, UIThemes.Standard, label));

            templateButton.OnSelectLogic = () =>
            {
                // Templates are blocked while a prebuilt hull is in use; only a notice popup
                // appears.
                if (Pilot.UsingPrebuilt)
                {
                    GameScreenManager.CreatePopUp(this, new UILabel("Cannot access templates while using Prebuilt hull.", this), .25f, false, templateButton, UIManager.SafeArea.ScaleFromCenter(.5f, .25f));
                }
                else
                {
                    // Create confirm object:

                    Vector2 borderOffset = new Vector2(UIThemes.Standard.BorderWidth * ClientManager.InverseDesiredAspectRatio, UIThemes.Standard.BorderWidth);
                    // The template dictionary for this hull is looked up once per press of the
                    // button.
                    ushort hullId = pShip.ID;
                    Dictionary<string, HullTemplateData> data = null;

                    // If the hull has no templates, data stays null. Load, Delete and Publish then
                    // open nothing, while Save still offers the new-template entry.
                    if (hullTemplates.Keys.Contains(hullId))
                    {
                        data = hullTemplates[hullId];
                    }

                    List<string> buttonList = new List<string>();
                    buttonList.Add("Save");
                    buttonList.Add("Load");
                    buttonList.Add("Delete");
                    // Publish and Unpublish appear only with Steam features enabled; the code
                    // below checks for these keys before wiring them.
                    if (ClientManager.SteamFeaturesEnabled)
                    {
                        buttonList.Add("Publish");
                        buttonList.Add("Unpublish");
                    }

                    // Opens below the button at its width. The height is one button-height per
                    // option, for example 5 heights with Steam and 3 without.
                    var confirm = GameScreenManager.CreatePopUp(this, null, 1f, false, templateButton, templateButton.DisplayRectangle.BottomLeft, new Vector2(templateButton.DisplayRectangle.Size.X, 0), templateButton.DisplayRectangle.BottomLeft, new Vector2(templateButton.DisplayRectangle.Size.X, templateButton.DisplayRectangle.Size.Y * buttonList.Count), buttonList.ToArray());

                    // Opens a list of a "~New Template~" entry followed by each existing template
                    // name except the cull string.
                    var saveButton = confirm.Buttons["Save"];
                    saveButton.OnSelectLogic = () =>
                    {
                        // Create +New+ 
                        var newButton = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, 1, this);
                        newButton.AddUIControl(1, 1, new UILabel(BlendType.Additive, UIThemes.Standard, "~New Template~"));
                        newButton.OnSelectLogic = () =>
                        {
                            // Asks for a name on the on-screen keyboard and passes it with the
                            // ship to HullManager.AddHullTemplate. It then backs out of the list
                            // popup with ChainBack set.
                            InputManager.ShowKeyboard(this, newButton, "Please Enter Desired Name of Template", s =>
                            {
                                HullManager.AddHullTemplate(pShip, s, hullTemplates, save);
                                newButton.OwningScreen.Back();
                                ((newButton.OwningScreen as UIPopUpScreen)).ChainBack = true;
                            }, "", 16);
                        };
                        // The new-template entry comes first and receives the cursor focus below.
                        List<UIControl> controlList = new List<UIControl>();
                        controlList.Add(newButton);
                        if (data != null)
                            foreach (string key in data.Keys)
                            {
                                // The culled name, "[Active]" for the hangar button, cannot be
                                // overwritten from this list.
                                if (key != cullString)
                                {
                                    var presetNameGrid = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, 1, this);
                                    presetNameGrid.AddUIControl(1, 1, new UILabel(BlendType.Additive, UIThemes.Standard, key));
                                    // Captured by the override lambda, which runs later when that
                                    // entry is chosen.
                                    string tempKeyValue = key;
                                    presetNameGrid.OnSelectLogic = () =>
                                    {
                                        // Confirm overwrite.

                                        var saveConfirm = GameScreenManager.CreatePopUp(this, null, 1f, false, presetNameGrid, presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 2f), presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(presetNameGrid.DisplayRectangle.Size.X, templateButton.DisplayRectangle.Size.Y * 2f), "Override", "Close");

                                        saveConfirm.Buttons["Override"].OnSelectLogic = () =>
                                        {
                                            // Replaces the stored entry with a HullTemplateData
                                            // built from the current ship under the same name,
                                            // then saves.
                                            data[tempKeyValue] = new HullTemplateData(tempKeyValue, pShip);
                                            save();
                                            saveConfirm.Back();
                                            saveConfirm.ChainBack = true;
                                        };
                                    };
                                    controlList.Add(presetNameGrid);
                                }
                            }
                        // The list popup sits two border offsets right of the Save button. It is
                        // twice that button's width and four template-button heights tall.
                        var saveScreen = GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 4, .03f, controlList), 0f, false, saveButton, saveButton.DisplayRectangle.TopRight + borderOffset + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 4f), saveButton.DisplayRectangle.TopRight + borderOffset + borderOffset, new Vector2(saveButton.DisplayRectangle.Size.X * 2f, templateButton.DisplayRectangle.Size.Y * 4f));
                        saveScreen.AutoCursorFocus = newButton;
                    };

                    var loadButton = confirm.Buttons["Load"];
                    loadButton.OnSelectLogic = () =>
                    {
                        // Loading lists every stored name except the cull string, each behind its
                        // own Load/Close confirmation.
                        if (data != null)
                        {
                            List<UIControl> controlList = new List<UIControl>();
                            foreach (string key in data.Keys)
                            {
                                if (key != cullString)
                                {
                                    var presetNameGrid = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, 1, this);
                                    presetNameGrid.AddUIControl(1, 1, new UILabel(BlendType.Additive, UIThemes.Standard, key));
                                    string tempKeyValue = key;
                                    presetNameGrid.OnSelectLogic = () =>
                                    {
                                        // Confirm load.

                                        var loadConfirm = GameScreenManager.CreatePopUp(this, null, 1f, false, presetNameGrid, presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 2f), presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(presetNameGrid.DisplayRectangle.Size.X, templateButton.DisplayRectangle.Size.Y * 2f), "Load", "Close");

                                        loadConfirm.Buttons["Load"].OnSelectLogic = () =>
                                        {
                                            // Applies the saved template to the ship, then
                                            // refreshes the node markers and stat bars so
                                            // capacities, loads and stats match the new loadout.
                                            data[tempKeyValue].ApplyDataToPlayerShip(pShip);
                                            RefreshEquipNodeControls();
                                            StatScreen.SetUIBarData();
                                            loadConfirm.Back();
                                            loadConfirm.ChainBack = true;
                                        };
                                    };
                                    controlList.Add(presetNameGrid);
                                }
                            }
                            // If the only stored name is the culled one, the list is empty and no
                            // popup opens.
                            if (controlList.Count > 0)
                            {
                                var loadScreen = GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 4, .03f, controlList), 0f, false, loadButton, loadButton.DisplayRectangle.TopRight + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 4f), loadButton.DisplayRectangle.TopRight + borderOffset, new Vector2(loadButton.DisplayRectangle.Size.X * 2f, templateButton.DisplayRectangle.Size.Y * 4f));
                                loadScreen.AutoCursorFocus = controlList[0];
                            }
                        }
                    };

                    var deleteButton = confirm.Buttons["Delete"];
                    deleteButton.OnSelectLogic = () =>
                    {
                        if (data != null)
                        {
                            List<UIControl> controlList = new List<UIControl>();

                            foreach (string key in data.Keys)
                            {
                                if (key != cullString)
                                {
                                    var presetNameGrid = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, 1, this);
                                    presetNameGrid.AddUIControl(1, 1, new UILabel(BlendType.Additive, UIThemes.Standard, key));
                                    string tempKeyValue = key;
                                    presetNameGrid.OnSelectLogic = () =>
                                    {
                                        // Confirm delete.

                                        var deleteConfirm = GameScreenManager.CreatePopUp(this, null, 1f, false, presetNameGrid, presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 2f), presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(presetNameGrid.DisplayRectangle.Size.X, templateButton.DisplayRectangle.Size.Y * 2f), "Delete", "Close");

                                        deleteConfirm.Buttons["Delete"].OnSelectLogic = () =>
                                        {
                                            // Removes the name. Once the hull has no names left,
                                            // its whole entry is dropped from hullTemplates before
                                            // saving.
                                            data.Remove(tempKeyValue);
                                            if (data.Keys.Count == 0)
                                            {
                                                hullTemplates.Remove(pShip.ID);
                                            }
                                            save();
                                            deleteConfirm.Back();
                                            deleteConfirm.ChainBack = true;
                                        };
                                    };
                                    controlList.Add(presetNameGrid);
                                }
                            }
                            if (controlList.Count > 0)
                            {
                                var deleteScreen = GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 4, .03f, controlList), 0f, false, deleteButton, deleteButton.DisplayRectangle.TopRight + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 4f), deleteButton.DisplayRectangle.TopRight + borderOffset, new Vector2(deleteButton.DisplayRectangle.Size.X * 2f, templateButton.DisplayRectangle.Size.Y * 4f));
                                deleteScreen.AutoCursorFocus = controlList[0];
                            }
                        }
                    };

                    // If Steam is enabled, Then
                    if (confirm.Buttons.ContainsKey("Publish"))
                    {
                        // Create Publish button functionality
                        var publish = confirm.Buttons["Publish"];
                        // Lists each publishable template. Each row captures the HullTemplateData
                        // object itself, not its name.
                        publish.OnSelectLogic = () =>
                        {
                            if (data != null)
                            {
                                List<UIControl> controlList = new List<UIControl>();
                                foreach (string key in data.Keys)
                                {
                                    if (key != cullString)
                                    {
                                        var presetNameGrid = new UIGrid(BlendType.Additive, UIThemes.Standard, 1, 1, this);
                                        presetNameGrid.AddUIControl(1, 1, new UILabel(BlendType.Additive, UIThemes.Standard, key));
                                        HullTemplateData template = data[key];
                                        presetNameGrid.OnSelectLogic = () =>
                                        {
                                            // Confirm publish.
                                            var publishConfirm = GameScreenManager.CreatePopUp(this, null, 1f, false, presetNameGrid, presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 2f), presetNameGrid.DisplayRectangle.TopRight + borderOffset, new Vector2(presetNameGrid.DisplayRectangle.Size.X, templateButton.DisplayRectangle.Size.Y * 2f), "Publish", "Cancel");
                                            // Confirming asks for a description and publishes the
                                            // template with public visibility.
                                            publishConfirm.Buttons["Publish"].OnSelectLogic = PublishTemplate(publishConfirm.Buttons["Publish"], ERemoteStoragePublishedFileVisibility.Public, template);
                                        };
                                        controlList.Add(presetNameGrid);
                                    }
                                }
                                if (controlList.Count > 0)
                                {
                                    var publishScreen = GameScreenManager.CreatePopUp(this, new UIList(UIThemes.Standard, 4, .03f, controlList), 0f, false, publish, publish.DisplayRectangle.TopRight + borderOffset, new Vector2(0, templateButton.DisplayRectangle.Size.Y * 4f), publish.DisplayRectangle.TopRight + borderOffset, new Vector2(publish.DisplayRectangle.Size.X * 2f, templateButton.DisplayRectangle.Size.Y * 4f));
                                    publishScreen.AutoCursorFocus = controlList[0];
                                }
                            }
                        };

                        // Inspecting Publish shows a scrolling explanation of Workshop publishing
                        // in a popup half the safe area's size.
                        publish.OnInspectionLogic = () =>
                        {
                            var publishDesc = new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, .03f, "Publish your favorite templates to the Steam Workshop." +
                                "||Other players will be able to subscribe to your templates. Once subscribed, players will receive updates you make to the template so long as its name doesn't change.|" +
                                "|Players will be able to purchase and use your templates once they have subscribed to them.", this);
                            GameScreenManager.CreatePopUp(this, publishDesc, 0f, false, publish, UIManager.SafeArea.ScaleFromCenter(.5f,.5f));
                        };
                    }

                    if (confirm.Buttons.ContainsKey("Unpublish"))
                    {
                        UILabel unpublish = confirm.Buttons["Unpublish"];
                        // Unpublishing is delegated entirely to
                        // GameScreenManager.CreateUnpublishScreen.
                        unpublish.OnSelectLogic = GameScreenManager.CreateUnpublishScreen(confirm, unpublish);
                    }
                }
            };

            // Tracked so RemoveTemplateButtons can take it off the canvas on exit.
            this.TemplateButtons.Add(templateButton);

            // Same 0.2 by 0.075 size as Unequip All, at the given vertical position.
            this.EquipNodeCanvas.AddUIControl(0, yPos, .2f, .075f, templateButton);
        }

        /// <summary>
        /// Returns a handler that opens the keyboard with a prompt naming the template's hull (from
        /// HullManager.Hulls by template.ID) and the template. Publishing runs only in the keyboard
        /// callback, with the typed text as the description.
        /// </summary>
        private UIEvent PublishTemplate(UIControl creator, ERemoteStoragePublishedFileVisibility visibility, HullTemplateData template)
        {
            return () =>
            {
                InputManager.ShowKeyboard(this, creator, "Description for " + HullManager.Hulls[template.ID].Name + " - " + template.TemplateName, s =>
               {
                   template.PublishToSteam(description: s, visibility: visibility);
               }, "", 128);
            };
        }
        /// <summary>
        /// Removes each template button from the UI manager, then empties the list so the next
        /// AddTemplateButton starts fresh.
        /// </summary>
        public void RemoveTemplateButtons()
        {
            for (int i = 0; i < TemplateButtons.Count; i++)
            {
                TemplateButtons[i].RemoveControlFromManager();
            }
            TemplateButtons.Clear();
        }

        /// <summary>
        /// This returns a list of equipment descriptions to be used in an information popup.
        /// </summary>
        private List<UIControl> CreateIconLegendList()
        {
            // Builds the legend rows: one icon-and-text row per map entry, then a header and three
            // labels coloured by ability alignment.
            List<UIControl> uiControls = new List<UIControl>();
            // Define equip icon / description map.
            Dictionary<string, string> iconMap = new Dictionary<string, string>();
            // Map keys are the graphic names given to UIGraphic, so they must match the icon asset
            // names exactly. Dictionary.Add throws on a duplicate key. The Archetype text shows
            // the key currently mapped to "Ability Slot - Archetype".
            iconMap.Add("Archetype", "Archetype - One per ship; bound to [" + InputManager.GetMap("Ability Slot - Archetype") + "]");
            iconMap.Add("Primary", "Primary - One per node.");
            iconMap.Add("Unique", "Unique - One of its kind per ship.");
            iconMap.Add("Component", "Component - No amount restrictions.");
            iconMap.Add("Passive", "Passive Ability - Does NOT require manual activation.");
            iconMap.Add("Projectile", "Projectile Ability");
            iconMap.Add("Rocket", "Rocket Ability");
            iconMap.Add("Mine", "Mine Ability");
            iconMap.Add("Laser", "Laser Ability");
            iconMap.Add("Cone", "Cone Ability");
            iconMap.Add("Melee", "Melee Ability");
            iconMap.Add("Field", "Field Ability");
            iconMap.Add("Movement", "Movement Ability");
            iconMap.Add("Defense", "Defensive Ability");
            iconMap.Add("GeminiBuild", "Gemini Beacon Adding Ability");
            iconMap.Add("GeminiConsume", "Gemini Beacon Consuming Ability");
            iconMap.Add("Subterfuge", "Stealth Ability");
            iconMap.Add("subterfugeSystems", "Hologram Ability");
            iconMap.Add("Deploy", "Deployment Ability");
            iconMap.Add("Reload", "Reload Ability - Refills Energy");
            iconMap.Add("restock", "Restock Ability - Refills Payloads");
            iconMap.Add("Misc", "Miscellaneous Ability");
            iconMap.Add("corona", "Sage Ability");

            // Create map uicontrol list.
            GridDefinition[] rowLayoutDefinition = new GridDefinition[]
            {
                new GridDefinition(PartitionType.Column, 0.065f)
                , new GridDefinition(PartitionType.Column, 0.935f)
                , new GridDefinition(PartitionType.Row, 1f)
            };
            // Each row gives 6.5% of its width to the icon and 93.5% to the description. All rows
            // share the same definition array.
            foreach (string iconName in iconMap.Keys)
            {
                UIGrid iconRowContainer = new UIGrid(BlendType.Alpha, UIThemes.Standard, this, rowLayoutDefinition);
                iconRowContainer.SetUIControls(new UIGraphic(Alignment.Center, BlendType.Alpha, iconName, UIThemes.Standard.BorderTint, UIThemes.Standard.BorderHighlight), new UILabel(iconMap[iconName], null));
                uiControls.Add(iconRowContainer);
            }

            // Define ability alignment color / description map.
            uiControls.Add(new UILabel(BlendType.Additive, UIThemes.DialogueLargeFont, "Ability Alignment Color Codes", false, null));
            // Each label uses the alignment's colour from AbilityManager for both its tint and its
            // highlight, so its colour does not change when highlighted.
            uiControls.Add(new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, AbilityManager.AbilityAlignmentColors[AbilityAlignment.Hostile], AbilityManager.AbilityAlignmentColors[AbilityAlignment.Hostile], "[Red] Hostile Ability - Ability that deals damage to enemies.", false, this));
            uiControls.Add(new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, AbilityManager.AbilityAlignmentColors[AbilityAlignment.Neutral], AbilityManager.AbilityAlignmentColors[AbilityAlignment.Neutral], "[Blue] Utility Ability.", false, this));
            uiControls.Add(new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, AbilityManager.AbilityAlignmentColors[AbilityAlignment.Friendly], AbilityManager.AbilityAlignmentColors[AbilityAlignment.Friendly], "[Green] Support Ability - Ability that can aid allies.", false, this));

            // The list is given to a UIList in the Statistics popup.
            return uiControls;
        }

        /// <summary>
        /// As TransitionPosition goes from 0 to 1, MainControl widens from 0 to half the screen and
        /// fades in. For example, at 0.5 it is 0.25 wide at alpha 0.5.
        /// </summary>
        public override void UpdateTransition()
        {
            MainControl.UpdateDisplayRectRelativeToParent(0f, 0f, TransitionPosition * .5f, 1f);
            MainControl.SetAlphaMultiplier(TransitionPosition);

            // Applied after MainControl's alpha on every transition step, so zero-capacity markers
            // stay at 0.
            for (int i = 0; i < EquipNodeControls.Count; i++)
            {
                if (HullManager.ActiveShip.Hull.EquipNodes[i].Capacity == 0)
                {
                    EquipNodeControls[i].SetAlphaMultiplier(0f);
                }
            }
        }

        /// <summary>
        /// The statistics side screen is added only once the screen is fully in.
        /// </summary>
        public override void OnTransitionInComplete()
        {
            base.OnTransitionInComplete();
            GameScreenManager.AddScreen(StatScreen);
        }

        /// <summary>
        /// Rebuilds the node markers and template button for the current active ship, and refreshes
        /// the plex text, before the screen becomes visible.
        /// </summary>
        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();
            
            InitEquipNodeControls();
            RefreshPlex();

            if(EquipNodeControls.Count > 0)
            {
                TransitionCompleteDefaultFocus = EquipNodeControls[0];
            }

            // The fade to background lasts while the condition holds: the screen is not exiting
            // and its position is above 0.
            PostProcessManager.PlayFadeToBackground(this.ToBackgroundDuration, this.ToForegroundDuration, () => TransitionState != ScreenTransitionState.Exiting && TransitionPosition > 0f);
        }

        /// <summary>
        /// Tears down the per-visit controls and restores the hangar. It re-adds the hangar UI
        /// screen if the parent is active, hands back PlayerShipToRestore, and saves the user hull
        /// templates.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            RemoveEquipNodeControls();

            // Parent is cast to HangarMainScreen here and below, so this screen expects to be a
            // child of that hangar screen.
            if (Parent.TransitionState == ScreenTransitionState.Active)
            {
                GameScreenManager.AddScreen((Parent as HangarMainScreen).UIScreen);
            }

            if (PlayerShipToRestore != null)
            {
                (Parent as HangarMainScreen).SetActiveShip(PlayerShipToRestore);
                PlayerShipToRestore = null;
            }

            HullManager.SaveUserHullTemplates();
        }

        /// <summary>
        /// Back input is ignored until the transition is fully complete (TransitionPosition exactly
        /// 1). The base call always skips the cursor move logic.
        /// </summary>
        public override void Back(bool doCursorMoveLogic = true)
        {
            if (TransitionPosition == 1f)
            {
                base.Back(false);
            }
        }

        /// <summary>
        /// Stores the node and its index in HullManager before adding EquipScreen, so the equip
        /// screen can read them. The two ability screens are removed because the equip screen takes
        /// their place.
        /// </summary>
        public void SetActiveEquipNode(EquipNode node, int equipNodeIndex)
        {
            HullManager.ActiveEquipNode = node;
            HullManager.ActiveEquipNodeIndex = equipNodeIndex;

            GameScreenManager.AddScreen(EquipScreen);
            GameScreenManager.RemoveScreen(AbilityBindScreen);
            GameScreenManager.RemoveScreen(LooseAbilityScreen);
        }

        /// <summary>
        /// Reads HullManager.ActiveEquipNode, so a node must already have been selected through
        /// SetActiveEquipNode. The text format matches the hover label.
        /// </summary>
        public void RefreshActiveEquipNodeLabel()
        {
            ActiveEquipNodeLabel.SetText(EquipTypeManager.EquipNodeLabels[(int)HullManager.ActiveEquipNode.ID] + " : ["
                        + HullManager.ActiveEquipNode.CurrentLoad + "/" + HullManager.ActiveEquipNode.Capacity + "]");
        }
    }
}
