/*
 * Builds the equip panel of the customize screens: one list of the items already in the active
 * equip node and one of items that could go into it. Both lists are rebuilt from HullManager and
 * EquipmentManager each time the screen transitions in and after every equip or unequip, so the
 * rows never hold state of their own. Each row wires delegates that change the ship, then ask the
 * parent CustomizeMainScreen to refresh its node controls, stat bars and node label. Owned items
 * are listed first, followed by unowned ones colored by affordability that can be inspected and
 * bought. The screen must have a CustomizeMainScreen parent whose StatScreen is loaded, because
 * layout and hover feedback go through it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.Util.DataStructures;
using CydeTia.Audio;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens {
    public class CustomizeEquipScreen : UIGameScreen {
        #region Public Fields

        /// <summary>
        /// Rows for the items currently in HullManager.ActiveEquipNode; selecting one unequips it.
        /// </summary>
        public UIList EquippedControls;
        /// <summary>
        /// Owned items that fit the active node, then unowned items that would fit; selecting an
        /// owned row equips it.
        /// </summary>
        public UIList EquippableControls;

        /// <summary>
        /// Name of the item equipped last, used to scroll the equippable list back to it; it is set
        /// to null after an unequip.
        /// </summary>
        public string LastEquippedName;

        public UILabel EquippedHeader;
        public UILabel EquippableHeader;

        /// <summary>
        /// Column layout shared by every row: icon, name, rank and size. The four widths add up to
        /// 1.0 (0.075 + 0.775 + 0.075 + 0.075), so the name column takes most of the row.
        /// </summary>
        public GridDefinition[] GridDefinitions = new GridDefinition[] {
            new GridDefinition(PartitionType.Column, 0.075f),
            new GridDefinition(PartitionType.Column, 0.775f),
            new GridDefinition(PartitionType.Column, 0.075f),
            new GridDefinition(PartitionType.Column, 0.075f),
            new GridDefinition(PartitionType.Row, 1)
        };

        #endregion

        #region Construction and Destruction

        public CustomizeEquipScreen()
            : base("Customize - Equip",
                   0.5f, 0.5f, 0.5f, 0.5f,
                   Enums.ScreenUpdatePriority.IfFocused, Enums.ScreenInputPriority.IfFocused, true) {
        }

        #endregion

        #region Abstract Method Implementations

        public override void Load() {
            // Two side-by-side halves: the equipped column on the left and the equippable column
            // on the right.
            MainControl = new UIGrid(BlendType.Alpha, UIThemes.Standard, 2, 1);
            // Each half has a header taking 15% of its height over a list taking the remaining
            // 85%.
            UIGrid eqpGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition[] {
                new GridDefinition(PartitionType.Row, 0.15f),
                new GridDefinition(PartitionType.Row, 0.85f),
                new GridDefinition(PartitionType.Column, 1)
            });
            UIGrid bleGrid = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition[] {
                new GridDefinition(PartitionType.Row, 0.15f),
                new GridDefinition(PartitionType.Row, 0.85f),
                new GridDefinition(PartitionType.Column, 1)
            });

            // Both lists are empty here; they are filled on every transition in by
            // InitializeEquippedControls and InitializeEquippableControls.
            EquippedControls = new UIList(UIThemes.Standard, 5, 0.03f);
            EquippableControls = new UIList(UIThemes.Standard, 5, 0.03f);


            EquippedHeader = new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "Currently Equipped in Node:");
            EquippableHeader = new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, UIThemes.Standard.TextHighlight, UIThemes.Standard.TextHighlight, "Equippable Items:");

            eqpGrid.AddUIControl(0, 0, EquippedHeader);
            eqpGrid.AddUIControl(1, 0, EquippedControls);
            bleGrid.AddUIControl(0, 0, EquippableHeader);
            bleGrid.AddUIControl(1, 0, EquippableControls);

            (MainControl as UIGrid).SetUIControls(eqpGrid, bleGrid);

            base.Load();
        }

        public override void UpdateTransition() {
            // The panel is placed directly below the stat screen's panel and takes its x position
            // and width. The height grows with the transition: if the stat panel ends at 0.4, the
            // height is 0.6 * TransitionPosition, giving 0.3 at the halfway point.
            RectangleF rect = MainControl.GetDisplayRectOfOtherControlRelativeToThisParent((Parent as CustomizeMainScreen).StatScreen.MainControl);
            MainControl.UpdateDisplayRectRelativeToParent(rect.Position.X,
                                                              rect.BottomParentSpace,
                                                              rect.Size.X,
                                                              (1 - rect.BottomParentSpace) * TransitionPosition);
            MainControl.SetAlphaMultiplier(TransitionPosition);
        }

        public override void OnBeginTransitionIn() {
            base.OnBeginTransitionIn();
            // The header names the active node through its label, looked up by the node's ID.
            EquippedHeader.SetText("Currently Equipped in [" + EquipTypeManager.EquipNodeLabels[HullManager.ActiveEquipNode.ID] + "]");
            InitializeEquippedControls();
            InitializeEquippableControls();
            // The lists were just rebuilt, so an earlier selection would point at a control from
            // before the rebuild.
            LastSelectedControl = null;
            // Default focus goes to the first equippable row, then to the first equipped row, and
            // to nothing when both lists are empty.
            if (EquippableControls.Controls.Count > 0) {
                TransitionCompleteDefaultFocus = EquippableControls.Controls[0];
            }
            else {
                if (EquippedControls.Controls.Count > 0) {
                    TransitionCompleteDefaultFocus = EquippedControls.Controls[0];
                }
                else {
                    TransitionCompleteDefaultFocus = null;
                }
            }
        }

        public override void OnTransitionInComplete() {
            base.OnTransitionInComplete();
            // Scrolling waits until the transition has finished so the list is laid out; with a
            // null LastEquippedName the name matches nothing.
            EquippableControls.ScrollToLabel(LastEquippedName);
            // The parent's highlighted control is told the cursor has left, because focus now
            // moves into this panel.
            Parent.LastSelectedControl.OnCursorOut(false);
            (Parent as CustomizeMainScreen).RefreshActiveEquipNodeLabel();
        }
        #endregion

        /// <summary>
        /// Clears the list and adds one row for each ID in the active node's EquippedObjectIDs. The
        /// rows are built inline rather than through CreateEquipControlCommon because hover here
        /// shows "Unequip" on the equipped header and passes false to the stat preview.
        /// </summary>
        public void InitializeEquippedControls() {
            EquippedControls.ClearList();
            for (int i = 0; i < HullManager.ActiveEquipNode.EquippedObjectIDs.Count; i++) {
                // Declared inside the loop, so each row's delegates capture their own ID.
                ushort equipID = HullManager.ActiveEquipNode.EquippedObjectIDs[i];
                UIGrid grid = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, this, GridDefinitions);
                grid.SetBackgroundAlpha(0);
                if (EquipmentManager.EquipmentByID[equipID].Ability != null) {
                    Ability a = EquipmentManager.EquipmentByID[equipID].Ability;
                    grid.AddUIControl(0, 0, new UIGraphic(Alignment.Center, BlendType.Additive, a.GetIcon(), AbilityManager.AbilityAlignmentColors[a.Alignment], AbilityManager.AbilityAlignmentColors[a.Alignment], null));
                }
                grid.AddUIControl(0, 1, new UILabel(BlendType.Additive, UIThemes.Standard, EquipmentManager.EquipmentByID[equipID].Name));
                grid.AddUIControl(0, 2, new UIGraphic(Alignment.Center, BlendType.Additive, EquipmentManager.EquipmentByID[equipID].Rank.ToString(), UIManager.BorderColor, UIManager.HightlightColor, null));
                grid.AddUIControl(0, 3, new UILabel(BlendType.Additive, UIThemes.Standard, EquipmentManager.EquipmentByID[equipID].Size.ToString()));
                EquippedControls.Add(grid);
                // Selecting unequips the item unless the pilot uses a prebuilt loadout, in which
                // case only the warning pop-up appears. Afterwards both lists are rebuilt, which
                // clears the list that holds this row.
                grid.OnSelectLogic = delegate() {
                    if (Pilot.UsingPrebuilt) {
                        CreatePrebuiltWarning(grid);
                    }
                    else {
                        EquippedHeader.SetText("Currently Equipped in [" + EquipTypeManager.EquipNodeLabels[HullManager.ActiveEquipNode.ID] + "]");
                        (Parent as CustomizeMainScreen).StatScreen.ClearChangeBars();
                        HullManager.ActiveEquipNode.Unequip(equipID, HullManager.ActiveShip);
                        LastEquippedName = null;
                        (Parent as CustomizeMainScreen).RefreshEquipNodeControls();
                        (Parent as CustomizeMainScreen).StatScreen.SetUIBarData();
                        InitializeEquippableControls();
                        InitializeEquippedControls();
                        (Parent as CustomizeMainScreen).RefreshActiveEquipNodeLabel();
                    }
                };
                // Opens the item info as a pop-up anchored on this row and kept inside this
                // screen's panel. If the item has an ability, the cursor starts on its name, and
                // some items go straight on to the ability's own inspection once the pop-up has
                // opened.
                grid.OnInspectionLogic = delegate() {
                    UIEquipmentInfo info = new UIEquipmentInfo(equipID, HullManager.ActiveEquipNode.ID, UIThemes.Standard, this);
                    UIPopUpScreen popUp = GameScreenManager.CreatePopUp(this, info, 0.075f, true, grid, grid.DisplayRectangle.Center, Vector2.Zero, this.MainControl.DisplayRectangle.Position, this.MainControl.DisplayRectangle.Size);
                    if (EquipmentManager.EquipmentByID[equipID].Ability != null) {
                        popUp.AutoCursorFocus = info.AbilityName;
                    }
                    if (EquipmentManager.EquipmentByID[equipID].ShouldAutoTransitionToAbilityInfo()) {
                        popUp.OnTransitionInCompleteLogic = () => (popUp.Body as UIEquipmentInfo).AbilityName.OnInspection();
                    }
                };
                // Hovering previews the stat change of removing the item (false) and names it in
                // the header.
                grid.OnCursorOverDelegate = delegate() {
                    EquippedHeader.SetText("Unequip " + EquipmentManager.EquipmentByID[equipID].Name);
                    (Parent as CustomizeMainScreen).StatScreen.SetChangeBarData(EquipmentManager.EquipmentByID[equipID], false);
                };
                grid.OnCursorOutDelegate = delegate() {
                    EquippedHeader.SetText("Currently Equipped in [" + EquipTypeManager.EquipNodeLabels[HullManager.ActiveEquipNode.ID] + "]");
                    (Parent as CustomizeMainScreen).StatScreen.ClearChangeBars();
                };
            }

            // Scrolling happens here only while the layer is Active; on transition in,
            // OnTransitionInComplete scrolls instead.
            if (LayerTransitionState == Enums.ScreenLayerTransitionState.Active) {
                EquippableControls.ScrollToLabel(LastEquippedName);
            }

            EquippedControls.SortByString(-1);
        }

        /// <summary>
        /// Rebuilds the equippable list in two blocks. Owned items come first, in an order set by
        /// sorting the list; unowned items are sorted on their own and appended after them, so they
        /// always stay at the end.
        /// </summary>
        public void InitializeEquippableControls() {
            EquippableControls.ClearList();
            // Only the unowned filter below uses the node's allowed equip types; owned items are
            // checked through CanEquip alone.
            EquipType[] equippableTypes = EquipTypeManager.EquipNodeData[HullManager.ActiveEquipNode.ID];
            // The node index is captured when the list is built, so a select equips into the node
            // that was active then.
            int nodeIndex = HullManager.ActiveEquipNodeIndex;
            // The loop index is used as the equipment ID, both for lookup and for the info pop-up
            // below.
            for (int i = 0; i < EquipmentManager.EquipmentByID.Count; i++) {
                // An owned item is listed only when CanBeEquipped returns non-null for the active
                // ship and the active node accepts it.
                if (EquipmentManager.EquipmentByID[i].Owned && EquipmentManager.EquipmentByID[i].CanBeEquipped(HullManager.ActiveShip) != null && HullManager.ActiveEquipNode.CanEquip(EquipmentManager.EquipmentByID[i])) {
                    // A copy is needed because all iterations of a C# for loop share the one
                    // variable i; without it, every delegate would read the final value of i.
                    int localIndex = i;
                    UIGrid border = CreateEquipControlCommon(EquipmentManager.EquipmentByID[i]);
                    EquippableControls.Add(border);
                    border.OnSelectLogic = delegate() {
                        if (Pilot.UsingPrebuilt) {
                            CreatePrebuiltWarning(border);
                        }
                        else {
                            EquippableHeader.SetText("Equippable Items:");
                            (Parent as CustomizeMainScreen).StatScreen.ClearChangeBars();
                            // The order matters: the ship is changed first, then the parent's
                            // controls and stat bars are refreshed, and then both lists are
                            // rebuilt from the new state.
                            HullManager.ActiveShip.Equip(EquipmentManager.EquipmentByID[localIndex], nodeIndex);
                            LastEquippedName = EquipmentManager.EquipmentByID[localIndex].Name;
                            (Parent as CustomizeMainScreen).RefreshEquipNodeControls();
                            (Parent as CustomizeMainScreen).StatScreen.SetUIBarData();
                            InitializeEquippableControls();
                            InitializeEquippedControls();
                            // If the new item's ability still has to be bound, this screen is
                            // removed and the parent's ability bind screen is added in binding
                            // mode, with the ability set as HullManager.ActiveAbility.
                            if (EquipmentManager.EquipmentByID[localIndex].Ability != null && HullManager.ActiveShip.AbilityNeedsToBeBound(EquipmentManager.EquipmentByID[localIndex].Ability)) {
                                HullManager.ActiveAbility = EquipmentManager.EquipmentByID[localIndex].Ability;
                                GameScreenManager.RemoveScreen(this);
                                (Parent as CustomizeMainScreen).AbilityBindScreen.IsBinding = true;
                                GameScreenManager.AddScreen((Parent as CustomizeMainScreen).AbilityBindScreen);
                            }
                            (Parent as CustomizeMainScreen).RefreshActiveEquipNodeLabel();
                        }
                    };
                    border.OnInspectionLogic = delegate() {
                        UIEquipmentInfo info = new UIEquipmentInfo((ushort)localIndex, HullManager.ActiveEquipNode.ID, UIThemes.Standard, this, HullManager.ActiveShip);
                        UIPopUpScreen popUp = GameScreenManager.CreatePopUp(this, info, 0.075f, true, border, border.DisplayRectangle.Center, Vector2.Zero, this.MainControl.DisplayRectangle.Position, this.MainControl.DisplayRectangle.Size);
                        if (EquipmentManager.EquipmentByID[localIndex].Ability != null) {
                            popUp.AutoCursorFocus = info.AbilityName;
                        }
                        if (EquipmentManager.EquipmentByID[localIndex].ShouldAutoTransitionToAbilityInfo()) {
                            popUp.OnTransitionInCompleteLogic = () => (popUp.Body as UIEquipmentInfo).AbilityName.OnInspection();
                        }
                    };
                }
            }

            EquippableControls.SortByString(-1);

            // Unowned candidates must match one of the node's equip types and pass the same ship
            // and node checks as owned items.
            List<Equipment> unowned = EquipmentManager.GetEquipment(delegate(Equipment e) { return equippableTypes.ContainsGL(e.EquipSlot, EquipTypeEqualityComparer.Default) && !e.Owned && e.CanBeEquipped(HullManager.ActiveShip) != null && HullManager.ActiveEquipNode.CanEquip(e); });
            List<UIControl> compactUnowned = new List<UIControl>();
            for (int i = 0; i < unowned.Count; i++) {
                Equipment e = unowned[i];
                UIGrid border = CreateEquipControlCommon(e);
                // Unowned rows get no select action here; they can only be inspected. When the
                // inspect pop-up closes and the item is now owned, the list is rebuilt, scrolled
                // to the item, and the parent's plex display is refreshed.
                border.OnInspectionLogic = delegate() {
                    UIPopUpScreen popUp = GameScreenManager.CreateEquipmentInspect(e.ID, this, border, true, false);
                    popUp.OnRemoveLogic += delegate() {
                        if (e.Owned) {
                            InitializeEquippableControls();
                            EquippableControls.ScrollToLabel(e.Name);
                            (Parent as CustomizeMainScreen).RefreshPlex();
                        }
                    };
                };
                // Color shows purchase status: green at full alpha when the pilot can afford it
                // and it is unlocked, orange at 0.666 alpha when it is affordable but locked, and
                // red at 0.333 alpha when FullCost exceeds CurrentPlex.
                if (Pilot.CurrentPlex >= e.FullCost) {
                    if (e.Unlocked) {
                        border.SetForegroundColor(DrawUtil.MultiplyAlpha(DrawUtil.PurchaseGreen, 1f));
                    }
                    else {
                        border.SetForegroundColor(DrawUtil.MultiplyAlpha(DrawUtil.PurchaseOrange, 0.666f));
                    }
                }
                else {
                    border.SetForegroundColor(DrawUtil.MultiplyAlpha(DrawUtil.PurchaseRed, 0.333f));
                }
                compactUnowned.Add(border);
            }

            // A temporary list is used only to sort the unowned rows apart from the owned ones
            // before they are appended.
            UIList compactList = new UIList(UIThemes.Standard, 10, 0.03f, compactUnowned)
                                     .SortByString(-1);

            for (int i = 0; i < compactList.Controls.Count; i++) {
                EquippableControls.Add(compactList.Controls[i]);
            }
        }

        /// <summary>
        /// Builds one item row: an ability icon in column 0 if the item has an ability, then its
        /// name, rank and size. Hovering previews the stat change of equipping it (true) on the
        /// equippable header, and moving the cursor away resets the header and clears the preview.
        /// Both owned and unowned equippable rows use it.
        /// </summary>
        private UIGrid CreateEquipControlCommon(Equipment e) {
            UIGrid border = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, this, GridDefinitions);
            border.SetBackgroundAlpha(0);
            if (e.Ability != null) {
                Ability a = e.Ability;
                border.AddUIControl(0, 0, new UIGraphic(Alignment.Center, BlendType.Additive, a.GetIcon(), AbilityManager.AbilityAlignmentColors[a.Alignment], AbilityManager.AbilityAlignmentColors[a.Alignment], null));
            }
            border.AddUIControl(0, 1, new UILabel(BlendType.Additive, UIThemes.Standard, e.Name));
            border.AddUIControl(0, 2, new UIGraphic(Alignment.Center, BlendType.Additive, e.Rank.ToString(), UIManager.BorderColor, UIManager.HightlightColor, null));
            border.AddUIControl(0, 3, new UILabel(BlendType.Additive, UIThemes.Standard, e.Size.ToString()));
            border.OnCursorOverDelegate = delegate() {
                EquippableHeader.SetText("Equip " + e.Name);
                (Parent as CustomizeMainScreen).StatScreen.SetChangeBarData(e, true);
            };
            border.OnCursorOutDelegate = delegate() {
                EquippableHeader.SetText("Equippable Items:");
                (Parent as CustomizeMainScreen).StatScreen.ClearChangeBars();
            };
            return border;
        }

        /// <summary>
        /// Shows the prebuilt-loadout warning as a pop-up anchored on the row that was selected, in
        /// a box scaled from the center of the safe area.
        /// </summary>
        private void CreatePrebuiltWarning(UIControl creator) {
            GameScreenManager.CreatePopUp(this,
                                          new UILabel(Pilot.PrebuiltEquipWarning, this),
                                          0.25f,
                                          false,
                                          creator,
                                          UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f));
        }
    }
}
