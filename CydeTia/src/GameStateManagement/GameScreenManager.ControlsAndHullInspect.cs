/*
 * Builds pop-up screens for the static screen manager: a key-binding list for one options
 * category, a tutorial notice with a "Don't Show Again" choice, a private chat list that follows
 * room peer events, and a hull inspection view with equip-node hotspots and an optional purchase
 * flow. Each method assembles its controls and hands them to CreatePopUp with a creator control
 * and start and end placement. It then wires lambdas onto the pop-up's select, inspection, exit or
 * transition hooks. Several methods change shared static state, namely OptionsManager's label
 * dictionaries, the SKeyboard.KeyPressed event, InputManager.UIController and SmartRoom's peer
 * events, and some of it is undone again in the pop-up's exit logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GUI.Controls;

using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay.Items.Equip;

using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Keyboards;
using XnaKeyboard = Microsoft.Xna.Framework.Input.Keyboard;
using XnaGamepad = Microsoft.Xna.Framework.Input.GamePad;
using XnaMouse = Microsoft.Xna.Framework.Input.Mouse;
using XnaGamePadCapabilities = Microsoft.Xna.Framework.Input.GamePadCapabilities;
using XnaGamePadState = Microsoft.Xna.Framework.Input.GamePadState;
using XnaButtonState = Microsoft.Xna.Framework.Input.ButtonState;
using XnaKeys = Microsoft.Xna.Framework.Input.Keys;

using CydeTia.Gameplay.Managers;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.GameStateManagement
{
    public static partial class GameScreenManager
    {
        /// <summary>
        /// Builds one list row per entry in OptionsManager.Strings[category], plus a reset row at
        /// the end, and returns a pop-up that fills frame's rectangle. Each row is a two-cell grid
        /// holding the command name and its current binding text. Selecting a binding text waits
        /// for the next keyboard key and binds it to that command.
        /// </summary>
        static UIPopUpScreen CreateControlCategoryPopUp(UIControl popCreator, UIControl frame, GameScreen creatingScreen, string category)
        {
            // The as-cast gives null for any screen that is not a UIGameScreen, and that null is
            // what the value labels and nested pop-ups then receive.
            UIGameScreen screen = creatingScreen as UIGameScreen;

            List<UIControl> controlControls = new List<UIControl>();

            Dictionary<string, string> controllerStrings = OptionsManager.Strings[category];
            // Fresh dictionaries are made on every open, so the Add calls below never meet keys
            // left from an earlier open. Only KeyBindLabelDictionary is cleared again on exit.
            OptionsManager.KeyBindLabelDictionary = new Dictionary<string, UIShadowedLabel>();
            OptionsManager.UIKeyBindLabelDictionary = new Dictionary<string, UIShadowedLabel>();

            foreach (string key in controllerStrings.Keys)
            {
                UIGrid keyBindGrid = new UIGrid(1, 2);
                UIShadowedLabel controlNameLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, key);
                // Only the value label is given the screen; the name label is display text only.
                UIShadowedLabel valueLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, controllerStrings[key], false, screen);
                valueLabel.OnSelectLogic =
                    () =>
                    {
                        // The "Press Key" pop-up starts at the label's top edge with zero height
                        // and grows to cover the label's full rectangle.
                        UIPopUpScreen pressPop = CreatePopUp(
                            screen,
                            new UIShadowedLabel(
                                BlendType.Alpha,
                                UIThemes.Standard,
                                "Press Key", false, screen),
                            0f,
                            false,
                            valueLabel,
                            valueLabel.DisplayRectangle.TopLeft,
                            new Vector2(valueLabel.DisplayRectangle.Size.X, 0f),
                            valueLabel.DisplayRectangle.TopLeft,
                            new Vector2(valueLabel.DisplayRectangle.Size.X, valueLabel.DisplayRectangle.Size.Y)
                        );
                        // Closing the prompt without pressing a key assigns null to KeyPressed,
                        // which drops every handler on the event, including the one added below.
                        pressPop.OnExitLogic =
                            () =>
                            {
                                CydeTia.Gameplay.Input.SKeyboard.KeyPressed = null;
                            };
                        // The handler is added with += but then clears the whole event after the
                        // first key, so each selection binds exactly one key. That key goes to
                        // BindKeyToCommand along with the prompt, this row's label and the command
                        // name.
                        CydeTia.Gameplay.Input.SKeyboard.KeyPressed +=
                            (SKeys skey) =>
                            {
                                OptionsManager.BindKeyToCommand(
                                    pressPop,
                                    valueLabel,
                                    key,
                                    skey
                                );

                                CydeTia.Gameplay.Input.SKeyboard.KeyPressed = null;
                            };
                    };
                // Only commands that have a tooltip entry in this category get inspection logic;
                // the rest keep none.
                if (OptionsManager.ToolTips[category].ContainsKey(key))
                {
                    valueLabel.OnInspectionLogic = new UIEvent(
                        () =>
                        {
                            // The tooltip opens from a zero position and zero size and grows to a
                            // box sized from the main control's dimensions.
                            CreatePopUp(
                                screen,
                                new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, OptionsManager.ToolTips[category][key], screen),
                                0f,
                                false,
                                valueLabel,
                                Vector2.Zero,
                                Vector2.Zero,
                                new Vector2(-screen.MainControl.DisplayRectangle.Size.Y * 0.25f, screen.MainControl.DisplayRectangle.Size.X * 0.25f),
                                new Vector2(screen.MainControl.DisplayRectangle.Size.Y * 0.5f, screen.MainControl.DisplayRectangle.Size.X * 0.5f)
                            );
                        }
                    );
                }

                // The first space-separated word of the command name chooses the dictionary. For
                // example "UI Select" goes to UIKeyBindLabelDictionary and "Thrust Forward" goes
                // to KeyBindLabelDictionary. The keys come from one dictionary, so Add never sees
                // a duplicate.
                if(key.Split(' ')[0] != "UI")
                {
                    OptionsManager.KeyBindLabelDictionary.Add(key, valueLabel);
                }
                else
                {
                    OptionsManager.UIKeyBindLabelDictionary.Add(key, valueLabel);
                }
                keyBindGrid.SetUIControls(controlNameLabel, valueLabel);
                controlControls.Add(keyBindGrid);
            }

            // The reset entry is added after every binding row, so it is always last in the list.
            UIShadowedLabel defaults = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "[Reset To Defaults]", false, screen);
            defaults.OnSelectLogic =
                () =>
                {
                    // The confirmation grows from the reset label's centre with zero size out to
                    // the label's rectangle. Only Confirm gets logic here; Cancel just closes it.
                    UIPopUpScreen defaultConfirmPop = CreatePopUp(
                        screen,
                        null,
                        1f,
                        true,
                        defaults,
                        defaults.DisplayRectangle.Center,
                        Vector2.Zero,
                        defaults.DisplayRectangle.TopLeft,
                        defaults.DisplayRectangle.Size,
                        "Confirm", "Cancel");
                    defaultConfirmPop.Buttons["Confirm"].OnSelectLogic =
                        () =>
                        {
                            // After resetting the category, the confirmation's out transition is
                            // cut to a quarter of its length and it is backed out. The reset
                            // label's owning screen is then backed out as well, closing the list
                            // that shows the old bindings.
                            OptionsManager.ResetToDefaults(category);
                            
                            defaultConfirmPop.TransitionOutDuration *= 0.25f;
                            defaultConfirmPop.Back(true);
                            defaults.OwningScreen.Back(true);
                        };
                };
            controlControls.Add(defaults);

            // The list pop-up slides down from the frame's top edge at zero height to the frame's
            // full rectangle, with a top transition edge and a single Back button.
            UIPopUpScreen controlsPop = CreatePopUp(
                creatingScreen,
                new UIList(
                    UIThemes.Standard,
                    12,
                    0.03f,
                    controlControls),
                0.08f,
                false,
                popCreator,
                frame.DisplayRectangle.TopLeft,
                new Vector2(frame.DisplayRectangle.Size.X, 0f),
                frame.DisplayRectangle.TopLeft,
                frame.DisplayRectangle.Size,
                "Back")
                .SetTransitionEdges(EdgeType.Top);
            // Only the gameplay dictionary is nulled here; UIKeyBindLabelDictionary keeps its
            // labels after the pop-up closes.
            controlsPop.OnExitLogic =
                () =>
                {
                    OptionsManager.KeyBindLabelDictionary = null;
                };
            return controlsPop;
        }

        /// <summary>
        /// Shows text in a scrolling box with Close and "Don't Show Again" buttons. Only the second
        /// button runs the caller's save callback, and it then persists the pilot and closes.
        /// </summary>
        public static UIPopUpScreen CreateTutorialPopUp(
            UIControl popCreator,
            UIGameScreen screen,
            string text,
            VoidDelegate save,
            Vector2? s = null)
        {
            // If no size is specified, default to a 1x1 square box

            Vector2 size = (!s.HasValue ? new Vector2(1f, 1f * ClientManager.AspectRatio) : s.Value);
            // The title height is scaled by the inverse of the box height so it keeps the same
            // absolute size. With the default height of AspectRatio it is 0.075. A box with s.Y =
            // 0.5 × AspectRatio gets 0.075 × 2 = 0.15.
            float titleHeight = 0.075f
                * ((1f * ClientManager.AspectRatio)
                / size.Y);

            // The end position is half the width back on X and half the height forward on Y from
            // zero, the same half-size offset the hull view uses.
            UIPopUpScreen pop = CreatePopUp(
                screen,
                new UIScrollText(
                    BlendType.Alpha,
                    Alignment.Left,
                    UIThemes.Standard,
                    0.03f,
                    text,
                    screen),
                titleHeight,
                true,
                popCreator,
                Vector2.Zero,
                Vector2.Zero,
                new Vector2(size.X * -0.5f, size.Y * 0.5f),
                size,
                "Close", "Don't Show Again");

            pop.Buttons["Don't Show Again"].OnSelectLogic =
                () =>
                {
                    // The callback runs before Pilot.Save, so whatever it changes is already in
                    // place when the save happens.
                    save();
                    Pilot.Save();
                    pop.Back(true);
                };

            return pop;
        }

        /// <summary>
        /// Returns null when the room has no private messages for this screen, so callers must
        /// handle a null result. In that case no events are subscribed and the UI controller is
        /// left alone.
        /// </summary>
        public static UIPopUpScreen CreatePrivateChatPopUp(UIGameScreen screen, bool openedByGamepad)
        {
            float xScale = 0.25f;
            float yPerControl = 0.075f;
            List<UIControl> messageControls = NetManager.Room.GetPrivateMessageList(screen, openedByGamepad);
            if (messageControls.Count == 0)
            {
                return null;
            }
            // The visible row count equals the message count, so every message shows at once
            // without scrolling.
            UIList list = new UIList(UIThemes.Standard, messageControls.Count, 0.03f);
            list.SetControls(messageControls);
            // temporarily control the ui controller
            SPlayerIndex uiController = InputManager.UIController.Index;
            // When the pop-up is opened by mouse or keyboard, the keyboard-and-mouse entry becomes
            // the UI controller. The index saved above is used to put the previous controller back
            // on exit.
            if (!openedByGamepad)
            {
                InputManager.UIController = InputManager.Gamepads[SPlayerIndex.KeyboardAndMouse];
            }
            // The box is 0.25 of the safe area wide and 0.075 tall per message. For example, four
            // messages give 0.25 × 0.3, scaled from the safe area's centre.
            UIPopUpScreen pop = CreatePopUp(
                screen,
                list,
                0f,
                false,
                null,
                UIManager.SafeArea.ScaleFromCenter(xScale, yPerControl * messageControls.Count));
            // The pop-up appears instantly, takes 0.25 to close, and is marked
            // foreground-exclusive.
            pop.SetTransitionTimes(0f);
            pop.TransitionOutDuration = 0.25f;
            pop.IsForegroundExclusive = true;
            // On any peer joining or leaving, the list is rebuilt and resized only while this
            // pop-up is the active one. Events that arrive while another pop-up is on top are
            // ignored until the next one. Once no messages remain, the pop-up closes itself.
            InstanceMethod<Networking.SmartClasses.SmartPeer> peerEvent =
                (Networking.SmartClasses.SmartPeer p) =>
                {
                    if (pop == ActivePopUp)
                    {
                        list.SetControls(NetManager.Room.GetPrivateMessageList(screen, openedByGamepad));
                        pop.MainControl.UpdateDisplayRect(
                            UIManager.SafeArea.ScaleFromCenter(xScale, yPerControl * list.Controls.Count));
                        if (list.Controls.Count == 0)
                        {
                            pop.Back(true);
                        }
                    }
                };
            // These are static events, so the exit logic below must unsubscribe the handler.
            // Otherwise it would keep running against a closed pop-up.
            Networking.SmartClasses.SmartRoom.PeerJoined += peerEvent;
            Networking.SmartClasses.SmartRoom.PeerLeft += peerEvent;
            pop.OnExitLogic =
                () =>
                {
                    Networking.SmartClasses.SmartRoom.PeerJoined -= peerEvent;
                    Networking.SmartClasses.SmartRoom.PeerLeft -= peerEvent;
                    // restore the ui controller
                    InputManager.UIController = InputManager.Gamepads[uiController];
                    // make sure the UI doesn't care about where the mouse was
                    UIManager.ResetCursorOvers();
                };
            return pop;
        }

        /// <summary>
        /// Builds a full-height inspection view of one hull. It contains a faint wireframe over an
        /// 8×8 grid, with equip-node hotspots, stat labels, a description, comparison data against
        /// the active ship and, when purchase is true, a buy button. The returned pop-up holds
        /// mainCanvas; mainForeground is built over the same grid definitions.
        /// </summary>
        public static UIPopUpScreen CreateHullInspect(ushort hullId, GameScreen creatingScreen, UIControl popUpCreator, bool purchase = false)
        {
            Hull hull = HullManager.Hulls[hullId];
            UICanvas hullCanvas = new UICanvas(BlendType.Alpha, UIThemes.Standard);
            hullCanvas.SetBackgroundAlpha(235);
            UIDynamicWireframe wireFrame = new UIDynamicWireframe(
                Alignment.Center,
                BlendType.Additive,
                UIThemes.Standard.BorderTint,
                UIThemes.Standard.BorderTint,
                hull.Model.Model,
                false,
                Vector3.Zero,
                Vector3.Right * 0.25f,
                true,
                true,
                null,
                "Wireframe",
                hull.Model.OriginalTransforms,
                default(Rectangle?));
            // The alpha is lowered on ActiveTint before the foreground colour is built from it, so
            // the wireframe draws at 0.2 opacity.
            wireFrame.ActiveTint.W = 0.2f;
            wireFrame.SetForegroundColor(new Color(wireFrame.ActiveTint));
            hullCanvas.AddUIControl(0f, 0f, 1f, 1f, wireFrame);
            // The grid has a transparent background and border-tinted lines at alpha 30, so it
            // reads as a faint backdrop behind the wireframe.
            UIGrid gridHullBG = new UIGrid(
                BlendType.Alpha,
                UIThemes.StandardThinBorder,
                8, 8);
            gridHullBG.SetBackgroundAlpha(0);
            gridHullBG.SetForegroundColor(
                new Color(
                    (int)UIThemes.Standard.BorderTint.R,
                    (int)UIThemes.Standard.BorderTint.G,
                    (int)UIThemes.Standard.BorderTint.B,
                    30
                ));
            hullCanvas.AddUIControl(0f, 0f, 1f, 1f, gridHullBG);
            // Both layout grids share these definitions: one row and two columns weighted 1.5 to
            // 1. That gives the first column 1.5 / 2.5 = 60% of the width and the second 40%.
            GridDefinition[] definitions = new GridDefinition[]
            {
                new GridDefinition(PartitionType.Row, 1f),
                new GridDefinition(PartitionType.Column, 1.5f),
                new GridDefinition(PartitionType.Column, 1f),
            };
            UIGrid mainCanvas = new UIGrid(null, definitions);
            mainCanvas.AddUIControl(0, 0, hullCanvas);
            // The pop-up is 95% of the safe area's width and its full height, centred by the
            // half-size offsets in the end position.
            Vector2 scale = UIManager.SafeArea.Size * new Vector2(0.95f, 1f);
            UIPopUpScreen bg = CreatePopUp(
                creatingScreen,
                mainCanvas,
                0f,
                false,
                popUpCreator,
                Vector2.Zero,
                Vector2.Zero,
                new Vector2(-scale.X * 0.5f, scale.Y * 0.5f),
                scale
            ).SetTransitionEdges();
            UICanvas foreoutline = new UICanvas();
            UILabel bottomRightEquipNodeLabel = new UILabel(BlendType.Alpha, UIThemes.StandardLargeFont, "")
            {
                Tint = UIThemes.StandardLargeFont.TextHighlight,
                Alignment = Alignment.Right
            };
            List<UIControl> infoLabels = new List<UIControl>();
            infoLabels.Add(
                new UILabel("Size: " + hull.DefaultScale)
                {
                    Alignment = Alignment.Center
                });
            infoLabels.Add(
                new UILabel("Mass: " + hull.Mass)
                {
                    Alignment = Alignment.Center
                });
            infoLabels.Add(
                new UILabel("Handling: " + hull.Maneuverability)
                {
                    Alignment = Alignment.Center
                });
            infoLabels.Add(
                new UILabel("Integrity: " + hull.Integrity)
                {
                    Alignment = Alignment.Center
                });
            UIList infoList = new UIList(
                UIThemes.Standard,
                2,
                0.03f,
                infoLabels)
            {
                ForceCursorInput = true,
                ScrollBarWidthRatio = 0f
            };
            // Each node gets a 0.06-square hotspot centred on its position. For example, a node at
            // (0.5, 0.4) gets a box from (0.47, 0.37). A capacity strip sits against its right
            // edge at x + 0.03, 0.06 × 0.16 = 0.0096 wide, with one cell per unit of capacity.
            float miniEquipDim = 0.06f;
            float miniEquipOffset = miniEquipDim * 0.5f;
            for (int i = 0; i < hull.EquipNodes.Length; ++i)
            {
                int id = hull.EquipNodes[i].ID;

                EquipNode node = hull.EquipNodes[i];
                UICanvas hit = new UICanvas(BlendType.Alpha, UIThemes.StandardThinBorder, bg);
                hit.SetBackgroundColor(Color.Black);
                hit.SetBackgroundAlpha(255);
                hit.AddUIControl(0f, 0f, 1f, 1f,
                    new UIGraphic(
                        Alignment.Center,
                        BlendType.Alpha,
                        EquipTypeManager.EquipNodeAnimationKeys[id],
                        UIThemes.Standard.BorderTint,
                        UIThemes.Standard.BorderTint));
                // canvas and hit are the same object, so the delegates set on either land on one
                // control.
                UICanvas canvas = hit;
                // Selecting and inspecting a node run the same logic. Hovering shows the node's
                // label in the corner label, and leaving clears it.
                canvas.OnSelectLogic =
                    EquipTypeManager.GetInspectionLogic(creatingScreen as UIGameScreen, canvas, (ushort)id);
                canvas.OnInspectionLogic = canvas.OnSelectLogic;
                canvas.OnCursorOverDelegate =
                    () =>
                    {
                        bottomRightEquipNodeLabel.SetText(EquipTypeManager.EquipNodeLabels[id]);
                    };
                hit.OnCursorOutDelegate =
                    () =>
                    {
                        bottomRightEquipNodeLabel.SetText("");
                    };
                foreoutline.AddUIControl(node.Position.X - miniEquipOffset, node.Position.Y - miniEquipOffset, miniEquipDim, miniEquipDim, hit);

                UIGrid container = new UIGrid(
                    BlendType.Alpha,
                    UIThemes.StandardThinBorder,
                    (int)node.Capacity, 1);
                container.SetBackgroundColor(Color.Black);
                container.SetBackgroundAlpha(255);
                foreoutline.AddUIControl(
                    node.Position.X + miniEquipOffset,
                    node.Position.Y - miniEquipOffset,
                    miniEquipDim * 0.16f,
                    miniEquipDim,
                    container);
            }
            // The node label sits in the top-right area, starting at x = 0.4, 0.6 wide and 0.1
            // tall. The hull name goes in the matching area at y = 0.9.
            float bottomRightLabelWidth = 0.6f;
            float bottomRightLabelHeight = 0.1f;
            foreoutline.AddUIControl(1f - bottomRightLabelWidth, 0f, bottomRightLabelWidth, bottomRightLabelHeight, bottomRightEquipNodeLabel);

            UILabel topRightHullName = new UILabel(
                BlendType.Alpha,
                UIThemes.StandardLargeFont,
                hull.Name,
                false)
            {
                Alignment = Alignment.Right
            };
            topRightHullName.SetForegroundColor(UIThemes.StandardLargeFont.TextHighlight);
            foreoutline.AddUIControl(
                1f - bottomRightLabelWidth,
                1f - bottomRightLabelHeight,
                bottomRightLabelWidth,
                bottomRightLabelHeight, topRightHullName);
            // The buy button appears only for unowned hulls in purchase mode. The name label is
            // reused for it: it is given an owning screen so it can be selected, and its text is
            // replaced with "Purchase".
            if (purchase && !hull.Owned)
            {
                topRightHullName.OwningScreen = creatingScreen as UIGameScreen;
                topRightHullName.SetText("Purchase");
                // Affordability counts pending plex along with current plex. For example, 300
                // current plus 200 pending allows a 450 cost.
                if (Pilot.Nums["Current Plex"] + Pilot.GetPendingPlex() >= hull.FullCost)
                {
                    topRightHullName.OnSelectLogic =
                        () =>
                        {
                            UIPopUpScreen confirm = CreatePopUp(
                                topRightHullName.OwningScreen,
                                new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f,
                                    "Purchase hull #" + hull.ID + " " + hull.Name + " for " + hull.FullCost + " plex?", topRightHullName.OwningScreen),
                                0.25f, true, topRightHullName, UIManager.SafeArea.ScaleFromCenter(0.65f, 0.25f), "Confirm", "Cancel");
                            confirm.Buttons["Confirm"].OnSelectLogic =
                                () =>
                                {
                                    // Pilot.Buy charges at once; the charge may draw on plex still
                                    // pending from the current mission, which is banked when the
                                    // mission is left.
                                    Pilot.Buy(hull.ID);

                                    // Closing the notice backs out of the confirm pop-up and then
                                    // of the inspection, whose remove logic sees the hull owned.
                                    CreatePopUp(confirm, new UILabel("Hull purchase pending."), 0.25f, true, confirm.Buttons["Confirm"], UIManager.SafeArea.ScaleFromCenter(0.65f, 0.25f)).SetRemoveLogic(
                                        () =>
                                        {
                                            // The confirmation's remove logic is set before it is
                                            // backed out, so removing it also backs out of the
                                            // whole inspection view.
                                            confirm.OnRemoveLogic = () => bg.Back(true);
                                            confirm.Back(true);
                                        });
                                };
                        };

                }
                else
                {
                    // With too little plex, the button is tinted as disabled but still selectable,
                    // and selecting it opens a notice instead of the purchase.
                    topRightHullName.SetForegroundColor(DrawUtil.UIDisableTint);
                    topRightHullName.OnSelectLogic =
                        () =>
                        {
                            CreatePopUp(topRightHullName.OwningScreen, new UILabel("You don't have enough plex to purchase " + hull.Name + "!"), 0.25f, true, topRightHullName, UIManager.SafeArea.ScaleFromCenter(0.65f, 0.25f));
                        };
                }
                // The label is removed and added again so it moves to the right third (x = 0.667,
                // width 0.333), centred, keeping the bottom band.
                topRightHullName.Alignment = Alignment.Center;
                foreoutline.RemoveChild(topRightHullName);
                foreoutline.AddUIControl(
                    0.667f,
                    1f - bottomRightLabelHeight,
                    0.333f,
                    bottomRightLabelHeight,
                    topRightHullName);
            }
            // The stat list sits near the top-left corner, (1 − 0.6) × 0.5 = 0.2 wide.
            foreoutline.AddUIControl(0.02f, 0.02f, (1f - bottomRightLabelWidth) * 0.5f, 0.1f, infoList);
            UIGrid mainForeground = new UIGrid(null, definitions);
            mainForeground.AddUIControl(0, 0, foreoutline);
            string hullDescription = HullManager.HullDescriptions[hull.ID];
            // The info column's rows are weighted 0.25 : 1.25 : 2 out of 3.5. That gives about 7%
            // to the title, 36% to the description and 57% to the comparison list.
            UIGrid infoScreen = new UIGrid(
                BlendType.Alpha,
                UIThemes.Standard,
                null,
                new GridDefinition(PartitionType.Column, 1f),
                new GridDefinition(PartitionType.Row, 0.25f),
                new GridDefinition(PartitionType.Row, 1.25f),
                new GridDefinition(PartitionType.Row, 2f)
            );
            infoScreen.SetUIControls(
                new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "[" + hull.Name + "]"),
                new UIScrollText(
                    BlendType.Alpha,
                    Alignment.Left,
                    UIThemes.Standard,
                    0.03f,
                    hullDescription),
                new UIList(
                    UIThemes.Standard,
                    18,
                    0.03f,
                    HullManager.GetHullCompareData(hull.ID, HullManager.ActiveShip.ID, bg))
            );
            mainForeground.AddUIControl(0, 1, infoScreen);
            // The tutorial is offered only once the slide-in finishes and only while the pilot
            // flag is set. Choosing "Don't Show Again" clears the flag so it is not offered again.
            bg.OnTransitionInCompleteLogic =
                () =>
                {
                    if (Pilot.ShowSelectTutorial)
                    {
                        CreateTutorialPopUp(
                            mainForeground,
                            bg,
                            "This is your ship's structure and customization terminal. All of your hull's equipment points are shown here, and you can click on an equip node to see the parts that are available.",
                            () =>
                            {
                                Pilot.ShowSelectTutorial = false;
                            });
                    }
                };
            return bg;
        }
    }
}
