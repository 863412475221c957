/*
 * Builds and runs the hangar customize screen that lists the active ship's bindable ability nodes.
 * From it the player can unbind a slotted ability, or slot a chosen ability into an empty node.
 * InitializeAbilityNodes rebuilds the whole list each time the screen begins transitioning in: one
 * row per bindable primary node, then a second-player section for Duo hulls, then read-only
 * passive ability rows. Row handlers read the ship's nodes when they fire, while each row's hover
 * text is chosen by IsBinding when the rows are built. Selecting an empty node while abilities are
 * waiting records that node and a gamepad and swaps this screen for the parent's loose-ability
 * screen; in binding mode, selecting a node slots HullManager.ActiveAbility there. The screen
 * relies on its Parent being a CustomizeMainScreen, whose stat, loose-ability and equip screens it
 * reads and opens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Input;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using Microsoft.Xna.Framework.Input;
using CydeTia.GameStateManagement.Screens.UIScreens;


namespace CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens {
    /// <summary>
    /// Parent must be a CustomizeMainScreen: layout, hover text and selection all cast to it and
    /// dereference the result.
    /// </summary>
    public class CustomizeAbilityBindScreen : UIGameScreen {

        /// <summary>
        /// Holds section labels as well as row grids, in display order, so its indexes stop
        /// matching those of AbilityNodeNames and AbilityNodeIcons once a section label has been
        /// added.
        /// </summary>
        public UIList AbilityNodeList;

        /// <summary>
        /// Parallel lists with one entry per bindable node, primary first and then secondary; entry
        /// k is the name label and icon placed in the k-th bindable row, and select handlers update
        /// them through that index.
        /// </summary>
        public List<UILabel> AbilityNodeNames = new List<UILabel>();
        public List<UIGraphic> AbilityNodeIcons = new List<UIGraphic>();

        /// <summary>
        /// Shows the hint for the hovered row and is rewritten by both hover and select handlers.
        /// </summary>
        public UILabel Header;

        /// <summary>
        /// Set, together with ActiveGamepad, to the empty node just selected, right before this
        /// screen hands over to the loose-ability screen. The gamepad is the primary controller for
        /// primary nodes and the likely secondary controller for second-player nodes.
        /// </summary>
        public AbilityNode ActiveAbilityNode;
        public GamepadWrapper ActiveGamepad;

        /// <summary>
        /// False lets rows unbind or ask for an ability; true slots HullManager.ActiveAbility into
        /// the selected row. Hover text takes the mode when rows are built, so the flag has to be
        /// set before InitializeAbilityNodes runs, while select handlers read it at click time.
        /// </summary>
        public bool IsBinding;

        /// <summary>
        /// Updates and input are handled only while this screen has focus.
        /// </summary>
        public CustomizeAbilityBindScreen()
            : base("Customize - Ability", 0.5f, 0.5f, 0.5f, 0.5f, ScreenUpdatePriority.IfFocused, ScreenInputPriority.IfFocused, true) {
        }

        public override void Load() {
            // Two rows, 7.5% for the header and 92.5% for the list, in one full-width column;
            // SetUIControls fills them in that order, Header first and then AbilityNodeList.
            MainControl = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition[] {
                new GridDefinition(PartitionType.Row, 0.075f),
                new GridDefinition(PartitionType.Row, 0.925f),
                new GridDefinition(PartitionType.Column, 1f)
            });

            // Creation
            AbilityNodeList = new UIList(UIThemes.StandardLightBorder, 12, 0.03f);
            Header = new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "", false);
            (MainControl as UIGrid).SetUIControls(Header, AbilityNodeList);
            base.Load();
        }

        public override void UpdateTransition() {
            // Measures the parent's stat panel in this control's parent space; if Parent is not a
            // CustomizeMainScreen the cast yields null and this line throws.
            RectangleF ShipRect = MainControl.GetDisplayRectOfOtherControlRelativeToThisParent((Parent as CustomizeMainScreen).StatScreen.MainControl);
            // Keeps the stat panel's X and width and fills the space below it, growing upward from
            // the bottom edge. With BottomParentSpace 0.6 and TransitionPosition 0.5, Y is 0.8 and
            // the height is 0.2, ending at 1.0; fully in, Y is 0.6 and the height is 0.4.
            MainControl.UpdateDisplayRectRelativeToParent(ShipRect.Position.X, MathHelper.Lerp(1, ShipRect.BottomParentSpace, TransitionPosition), ShipRect.Size.X, (1 - ShipRect.BottomParentSpace) * TransitionPosition);
            // Fades the screen in step with its slide.
            MainControl.SetAlphaMultiplier(TransitionPosition);
        }

        public override void OnBeginTransitionIn() {
            base.OnBeginTransitionIn();

            // Drops focus references to the previous visit's rows before the list is rebuilt, so
            // no discarded grid is focused or restored.
            TransitionCompleteDefaultFocus = null;
            LastSelectedControl = null;

            // Also sets TransitionCompleteDefaultFocus to one of the new rows.
            InitializeAbilityNodes();
        }

        public override void OnTransitionInComplete() {
            base.OnTransitionInComplete();
            // Moves the cursor onto the default row picked in InitializeAbilityNodes; skipped when
            // none was picked.
            if (TransitionCompleteDefaultFocus != null) {
                UIManager.Cursor.Position = TransitionCompleteDefaultFocus.DisplayRectangle.Center;
            }
        }

        /// <summary>
        /// Rebuilds every row from HullManager.ActiveShip. Each bindable row is a grid of icon,
        /// name and button glyph with hover, select and inspect handlers, and the first row still
        /// showing "Empty" becomes the default focus.
        /// </summary>
        public void InitializeAbilityNodes() {
            // Clearing all three together keeps the name and icon lists aligned with the rows
            // added below.
            AbilityNodeList.ClearList();
            AbilityNodeNames.Clear();
            AbilityNodeIcons.Clear();

            // Turns true once the first empty bindable row has been taken as the default focus.
            bool FoundViable = false;

            for (int i = 0; i < HullManager.ActiveShip.PrimaryAbilityNodes.Length; i++) {
                UIEvent OnCursorOverDelegate = null;
                UIEvent OnSelectLogicDelegate = null;
                UIEvent OnInspectionLogicDelegate = null;
                // Non-bindable nodes get no row and no name or icon entry.
                if (HullManager.ActiveShip.PrimaryAbilityNodes[i].Button.IsBindable) {
                    // Per-row copies for the closures: a C# for variable is shared across
                    // iterations, so capturing i directly would give every handler its final
                    // value. In this section n equals the number of rows added so far, which
                    // equals the number of names and icons added.
                    int m = i;
                    int n = AbilityNodeList.Controls.Count;
                    UIGrid BindGrid = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, this, new GridDefinition(PartitionType.Column, 0.0675f),
                                                                                            new GridDefinition(PartitionType.Column, 0.85f),
                                                                                            new GridDefinition(PartitionType.Column, 0.0675f),
                                                                                          new GridDefinition(PartitionType.Row, 1f));
                    BindGrid.SetBackgroundAlpha(0);
                    // "Empty" is both the displayed text and the marker checked further down to
                    // pick the default focus.
                    string AbilityName = "Empty";
                    if (HullManager.ActiveShip.PrimaryAbilityNodes[i].Ability != null) {
                        AbilityName = HullManager.ActiveShip.PrimaryAbilityNodes[i].Ability.Name;
                        // Filled node: the icon comes from the ability and is tinted with its
                        // alignment colour.
                        AbilityNodeIcons.Add(new UIGraphic(Alignment.Center, BlendType.Additive, HullManager.ActiveShip.PrimaryAbilityNodes[i].Ability.GetIcon(), AbilityManager.AbilityAlignmentColors[HullManager.ActiveShip.PrimaryAbilityNodes[i].Ability.Alignment], AbilityManager.AbilityAlignmentColors[HullManager.ActiveShip.PrimaryAbilityNodes[i].Ability.Alignment], null, false));
                    }
                    else {
                        // Empty node: blank graphic in black.
                        AbilityNodeIcons.Add(new UIGraphic(Alignment.Center, BlendType.Additive, "blank", Color.Black, Color.Black, null, false));
                    }
                    AbilityNodeNames.Add(new UILabel(BlendType.Additive, UIThemes.Standard, AbilityName, false));
                    BindGrid.AddUIControl(0, 0, AbilityNodeIcons[n]);
                    BindGrid.AddUIControl(0, 1, AbilityNodeNames[n]);
                    // Third column shows the input glyph for the game command mapped from the
                    // node's button type.
                    BindGrid.AddUIControl(0, 2, InputManager.GetUIControlForCommand(SKeyboard.ButtonTypeToGameCommand[HullManager.ActiveShip.PrimaryAbilityNodes[i].Button.Type]));
                    // The hover handler is picked here by the mode at build time.
                    if (!IsBinding) {
                        UIGrid bindGrid = BindGrid;
                        if (OnCursorOverDelegate == null) {
                            // Outside binding mode, hover says what selecting will do: unbind the
                            // slotted ability, bind one if loose abilities still need binding, or
                            // report that all are bound. It reads the node when hovered, so it
                            // reflects an unbind done since the list was built.
                            OnCursorOverDelegate = new UIEvent(() => {
                                if (HullManager.ActiveShip.PrimaryAbilityNodes[m].Ability != null) {
                                    Header.SetText("UNBIND [" + HullManager.ActiveShip.PrimaryAbilityNodes[m].Ability.Name + "] from [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[HullManager.ActiveShip.PrimaryAbilityNodes[m].Button.Type], null) + "]");
                                }
                                else if ((Parent as CustomizeMainScreen).LooseAbilityScreen.NumberOfAbilitiesThatNeedBinding() > 0)
                                    Header.SetText("BIND an Ability to [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[HullManager.ActiveShip.PrimaryAbilityNodes[m].Button.Type], null) + "]");
                                else
                                    Header.SetText("All Abilities have been bound");
                            });
                        }
                        bindGrid.OnCursorOverDelegate = OnCursorOverDelegate;
                    }
                    else {
                        UIGrid bindGrid = BindGrid;
                        if (OnSelectLogicDelegate == null) {
                            OnSelectLogicDelegate = new UIEvent(() =>
                            {
                                // In binding mode, hover previews the pending ability and the
                                // target button.
                                Header.SetText("BINDING [" + HullManager.ActiveAbility.Name + "] to [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[HullManager.ActiveShip.PrimaryAbilityNodes[m].Button.Type], null) + "]");
                            });
                        }
                        bindGrid.OnCursorOverDelegate = OnSelectLogicDelegate;
                    }
                    BindGrid.OnSelectLogic = new UIEvent(() => {
                        // With a prebuilt loadout, a warning popup anchored on this row is shown
                        // and nothing else changes.
                        if (Pilot.UsingPrebuilt) {
                            GameScreenManager.CreatePopUp(this, new UILabel(Pilot.PrebuiltBindingWarning, this), 0.25f, false, BindGrid, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f), new string[0]);
                            return;
                        }

                        if (IsBinding) {
                            // Slots the pending ability into this node's button, then updates this
                            // row's name, icon and tint in place rather than rebuilding the list.
                            HullManager.ActiveShip.SlotPrimaryAbility(HullManager.ActiveAbility, HullManager.ActiveShip.PrimaryAbilityNodes[m].Button.Type);
                            AbilityNodeNames[n].SetText(HullManager.ActiveAbility.Name);
                            AbilityNodeIcons[n].SetGraphic(HullManager.ActiveAbility.Type.ToString());
                            AbilityNodeIcons[n].Tint = AbilityManager.AbilityAlignmentColors[HullManager.ActiveAbility.Alignment];

                            Back(true);

                            // Reopens the parent's equip screen while the active equip node still
                            // has capacity left.
                            if (HullManager.ActiveEquipNode.CapacityLeft != 0)
                                GameScreenManager.AddScreen((Parent as CustomizeMainScreen).EquipScreen);
                        }
                        else {
                            if (HullManager.ActiveShip.PrimaryAbilityNodes[m].Ability != null) {
                                // The node index m is passed as the ButtonType; the row is then
                                // reset to the empty look, using the border tint rather than the
                                // black used for rows built empty.
                                HullManager.ActiveShip.UnslotPrimaryAbility((ButtonType)(byte)m);
                                Header.SetText("BIND Ability to [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[HullManager.ActiveShip.PrimaryAbilityNodes[m].Button.Type], null) + "]");
                                AbilityNodeNames[n].SetText("Empty");
                                AbilityNodeIcons[n].SetGraphic("blank");
                                AbilityNodeIcons[n].Tint = UIThemes.Standard.BorderTint;
                            }
                            else {
                                // Empty node: acts only when loose abilities are waiting;
                                // otherwise selecting it does nothing.
                                int AbilitiesThatNeedBinding = (Parent as CustomizeMainScreen).LooseAbilityScreen.NumberOfAbilitiesThatNeedBinding();
                                if (AbilitiesThatNeedBinding > 0) {
                                    // Records the gamepad and node, then removes this screen and
                                    // opens the loose-ability screen.
                                    ActiveGamepad = InputManager.PrimaryController;
                                    GameScreenManager.RemoveScreen(this);
                                    ActiveAbilityNode = HullManager.ActiveShip.PrimaryAbilityNodes[m];
                                    GameScreenManager.AddScreen((Parent as CustomizeMainScreen).LooseAbilityScreen);
                                }
                            }
                        }
                    });
                    // Inspection is attached only to nodes filled at build time; the handler
                    // re-checks the node, so after an unbind it opens nothing.
                    if (HullManager.ActiveShip.PrimaryAbilityNodes[i].Ability != null) {
                        UIGrid bindGrid = BindGrid;
                        if (OnInspectionLogicDelegate == null) {
                            OnInspectionLogicDelegate = new UIEvent(() => {
                                if (HullManager.ActiveShip.PrimaryAbilityNodes[m].Ability != null) {
                                    GameScreenManager.CreatePopUp(this, new UIAbilityInfo(HullManager.ActiveShip.PrimaryAbilityNodes[m].Ability.ID, UIThemes.Standard, this), 0.075f, true, BindGrid, BindGrid.DisplayRectangle.Position, BindGrid.DisplayRectangle.Size, MainControl.DisplayRectangle.Position, MainControl.DisplayRectangle.Size, new string[0]);
                                }
                            });
                        }
                        bindGrid.OnInspectionLogic = OnInspectionLogicDelegate;
                    }
                    AbilityNodeList.Add(BindGrid);
                    // The first bindable row showing "Empty" gets the default focus; primary rows
                    // are checked before second-player rows.
                    if (!FoundViable && AbilityName == "Empty") {
                        TransitionCompleteDefaultFocus = AbilityNodeList.Controls[n];
                        FoundViable = true;
                    }
                }
            }

            // Duo hulls get a second-player section whose label takes a slot in AbilityNodeList
            // but adds no name or icon.
            if (HullManager.ActiveShip.Hull.Archetype == Archetype.Duo) {
                AbilityNodeList.Add(new UILabel(BlendType.Additive, UIThemes.StandardLargeFont, "[Second Player]", false));
                PlayerShipDuo ActiveDuo = HullManager.ActiveShip as PlayerShipDuo;
                for (int i = 0; i < ActiveDuo.SecondaryAbilityNodes.Length; i++) {
                    UIEvent OnCursorOverDelegate = null;
                    UIEvent OnSelectLogicDelegate = null;
                    UIEvent OnInspectionLogicDelegate = null;
                    if (ActiveDuo.SecondaryAbilityNodes[i].Button.IsBindable) {
                        int m = i;
                        // Subtracting one for the section label keeps n aligned with the name and
                        // icon lists. With 3 primary rows the label makes Controls.Count 4, so the
                        // first secondary row gets n = 3, the fourth name and icon, and the next
                        // gets 4.
                        int n = AbilityNodeList.Controls.Count - 1;
                        UIGrid BindGrid = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, this, new GridDefinition(PartitionType.Column, 0.0675f),
                                                                                                new GridDefinition(PartitionType.Column, 0.85f),
                                                                                                new GridDefinition(PartitionType.Column, 0.0675f),
                                                                                              new GridDefinition(PartitionType.Row, 1f));
                        BindGrid.SetBackgroundAlpha(0);
                        string AbilityName = "Empty";
                        if (ActiveDuo.SecondaryAbilityNodes[i].Ability != null) {
                            AbilityName = ActiveDuo.SecondaryAbilityNodes[i].Ability.Name;
                            // In this section the icon is named from the ability's type.
                            AbilityNodeIcons.Add(new UIGraphic(Alignment.Center, BlendType.Additive, ActiveDuo.SecondaryAbilityNodes[i].Ability.Type.ToString(), AbilityManager.AbilityAlignmentColors[ActiveDuo.SecondaryAbilityNodes[i].Ability.Alignment], AbilityManager.AbilityAlignmentColors[ActiveDuo.SecondaryAbilityNodes[i].Ability.Alignment], null, false));

                        }
                        else {
                            AbilityNodeIcons.Add(new UIGraphic(Alignment.Center, BlendType.Additive, "blank", Color.Black, Color.Black, null, false));
                        }
                        AbilityNodeNames.Add(new UILabel(BlendType.Additive, UIThemes.Standard, AbilityName, false));
                        BindGrid.AddUIControl(0, 0, AbilityNodeIcons[n]);
                        BindGrid.AddUIControl(0, 1, AbilityNodeNames[n]);
                        // Glyphs and hints in this section use the likely secondary controller.
                        BindGrid.AddUIControl(0, 2, InputManager.GetUIControlForCommand(SKeyboard.ButtonTypeToGameCommand[ActiveDuo.SecondaryAbilityNodes[i].Button.Type], InputManager.GetLikelySecondaryController()));
                        if (!IsBinding) {
                            UIGrid bindGrid = BindGrid;
                            if (OnCursorOverDelegate == null) {
                                OnCursorOverDelegate = new UIEvent(() => {
                                    if (ActiveDuo.SecondaryAbilityNodes[m].Ability != null) {
                                        Header.SetText("UNBIND [" + ActiveDuo.SecondaryAbilityNodes[m].Ability.Name + "] from [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[ActiveDuo.SecondaryAbilityNodes[m].Button.Type], InputManager.GetLikelySecondaryController()) + "]");
                                    }
                                    else if ((Parent as CustomizeMainScreen).LooseAbilityScreen.NumberOfAbilitiesThatNeedBinding() > 0)
                                        Header.SetText("BIND Ability to [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[ActiveDuo.SecondaryAbilityNodes[m].Button.Type], InputManager.GetLikelySecondaryController()) + "]");
                                    else
                                        Header.SetText("All Abilities have been bound");
                                });
                            }
                            bindGrid.OnCursorOverDelegate = OnCursorOverDelegate;
                        }
                        else {
                            UIGrid bindGrid = BindGrid;
                            if (OnSelectLogicDelegate == null) {
                                OnSelectLogicDelegate = new UIEvent(() =>
                                {
                                    Header.SetText("BINDING [" + HullManager.ActiveAbility.Name + "] to [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[ActiveDuo.SecondaryAbilityNodes[m].Button.Type], InputManager.GetLikelySecondaryController()) + "]");
                                });
                            }
                            bindGrid.OnCursorOverDelegate = OnSelectLogicDelegate;
                        }
                        // Same select flow as primary rows, using the duo's secondary slot and
                        // unslot calls.
                        BindGrid.OnSelectLogic = new UIEvent(() => {
                            if (IsBinding) {
                                ActiveDuo.SlotSecondaryAbility(HullManager.ActiveAbility, ActiveDuo.SecondaryAbilityNodes[m].Button.Type);
                                AbilityNodeNames[n].SetText(HullManager.ActiveAbility.Name);
                                AbilityNodeIcons[n].SetGraphic(HullManager.ActiveAbility.Type.ToString());
                                AbilityNodeIcons[n].Tint = AbilityManager.AbilityAlignmentColors[HullManager.ActiveAbility.Alignment];

                                Back(true);

                                if (HullManager.ActiveEquipNode.CapacityLeft != 0)
                                    GameScreenManager.AddScreen((Parent as CustomizeMainScreen).EquipScreen);
                            }
                            else {
                                if (ActiveDuo.SecondaryAbilityNodes[m].Ability != null) {
                                    ActiveDuo.UnslotSecondaryAbility((ButtonType)(byte)m);
                                    Header.SetText("BIND Ability to [" + InputManager.GetHUDMap(SKeyboard.ButtonTypeToGameCommand[ActiveDuo.SecondaryAbilityNodes[m].Button.Type], InputManager.GetLikelySecondaryController()) + "]");
                                    AbilityNodeNames[n].SetText("Empty");
                                    AbilityNodeIcons[n].SetGraphic("blank");
                                    AbilityNodeIcons[n].Tint = UIThemes.Standard.BorderTint;
                                }
                                else {
                                    int AbilitiesThatNeedBinding = (Parent as CustomizeMainScreen).LooseAbilityScreen.NumberOfAbilitiesThatNeedBinding();
                                    if (AbilitiesThatNeedBinding > 0) {
                                        // The second player's likely controller is recorded for
                                        // the loose-ability step.
                                        ActiveGamepad = InputManager.GetLikelySecondaryController();
                                        GameScreenManager.RemoveScreen(this);
                                        ActiveAbilityNode = ActiveDuo.SecondaryAbilityNodes[m];
                                        GameScreenManager.AddScreen((Parent as CustomizeMainScreen).LooseAbilityScreen);
                                    }
                                }
                            }
                        });
                        if (ActiveDuo.SecondaryAbilityNodes[i].Ability != null) {
                            UIGrid bindGrid = BindGrid;
                            if (OnInspectionLogicDelegate == null) {
                                OnInspectionLogicDelegate = new UIEvent(() => {
                                    if (ActiveDuo.SecondaryAbilityNodes[m].Ability != null) {
                                        GameScreenManager.CreatePopUp(this, new UIAbilityInfo(ActiveDuo.SecondaryAbilityNodes[m].Ability.ID, UIThemes.Standard, this), 0.075f, true, BindGrid, BindGrid.DisplayRectangle.Position, BindGrid.DisplayRectangle.Size, MainControl.DisplayRectangle.Position, MainControl.DisplayRectangle.Size, new string[0]);
                                    }
                                });
                            }
                            bindGrid.OnInspectionLogic = OnInspectionLogicDelegate;
                        }
                        AbilityNodeList.Add(BindGrid);
                        if (!FoundViable && AbilityName == "Empty") {
                            TransitionCompleteDefaultFocus = AbilityNodeList.Controls[n];
                            FoundViable = true;
                        }
                    }
                }
            }

            // passive
            bool FirstPassive = false;
            // Lists every passive ability on the ship, looked up by id in
            // AbilityManager.Abilities; the section label is added once, before the first passive
            // row.
            PlayerShip Ship = HullManager.ActiveShip;
            foreach (ushort id in Ship.Abilities.Keys) {
                Ability ability = AbilityManager.Abilities[id];
                if (ability.IsPassiveAbility) {
                    if (!FirstPassive) {
                        AbilityNodeList.Add(new UILabel(BlendType.Additive, UIThemes.StandardLargeFont, "[Passive Abilities]", false));
                        FirstPassive = true;
                    }
                    UILabel abilityName = new UILabel(ability.Name, null) {
                        Blend = BlendType.Additive
                    };
                    // Local copy of the id for the handler below.
                    ushort tempID = id;
                    UIGrid grid = new UIGrid(BlendType.Alpha, UIThemes.StandardLightBorder, 1, 1, this);
                    grid.AddUIControl(0, 0, abilityName);

                    AbilityNodeList.Add(grid);
                    // Selecting and inspecting a passive row both open its ability info popup;
                    // these rows have no bind behaviour.
                    grid.OnSelectLogic = () => GameScreenManager.CreatePopUp(this, new UIAbilityInfo(tempID, UIThemes.Standard, this), 0.075f, true, grid, grid.DisplayRectangle.Position, grid.DisplayRectangle.Size, MainControl.DisplayRectangle.Position, MainControl.DisplayRectangle.Size, new string[0]);
                    grid.OnInspectionLogic = grid.OnSelectLogic;
                }
            }
            // With no empty bindable row, focus falls back to the first control, which may be a
            // section label; this indexing needs the list to hold at least one control.
            if (!FoundViable)
                TransitionCompleteDefaultFocus = AbilityNodeList.Controls[0];
        }
    }
}
