/*
 * Central static hub for player input. Initialize maps each player index to a GamepadWrapper, and
 * Update polls the keyboard and the connected pads every frame. The class tracks which wrappers
 * act as the primary, secondary and UI controller, and swaps them when options change or when a
 * free pad presses a button. Helpers turn commands into device-specific prompt strings and HUD
 * controls, and compute gradual steering rotation. The second half builds an on-screen text entry
 * popup whose state lives in static fields, shared by ShowKeyboard, its key listeners, its button
 * delegates and DisposeShowKeyboard; a second ShowKeyboard call replaces the first popup's
 * references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Input;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI.Controls;
using CydeTia.GUI;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Networking.Enums;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;

namespace CydeTia.Gameplay
{
    public static class InputManager
    {
        #region Constants

        /// <summary>
        /// Keys in the "Game" options section whose string values choose the aim mode for the
        /// primary player and the second player; Initialize subscribes to changes of both.
        /// </summary>
        public const String ROTATION_MODE = "Aim Mode";
        public const String GUNNER_ROTATION = "Second Player Aim Mode";

        /// <summary>
        /// Aim mode option values; only RM_Steer is tested in this class, and any other value turns
        /// on twin-stick rotation.
        /// </summary>
        public const String RM_Steer = "Steer/Keyboard";
        public const String RM_Direction = "Direct/Mouse";
        public const String RM_DirectionAlt = "Gesture";

        #endregion

        #region Fields

        /// <summary>
        /// State of the text entry popup, set by ShowKeyboard and read by the key listeners and
        /// button delegates; DisposeShowKeyboard nulls the control references when the popup exits.
        /// </summary>
        private static bool IsChatMessage;
        /// <summary>
        /// Index of the character under the cursor; ConcatToInputText inserts after it and
        /// TextBackspace removes it.
        /// </summary>
        private static int InputTextIndex;
        /// <summary>
        /// Upper bound on the text length, never below the length of the default text passed to
        /// ShowKeyboard.
        /// </summary>
        private static int MaxCharacters;
        private static UIShadowedLabel InputText;
        private static UIGrid LetterGrid;
        public static UIPopUpScreen ShowKeyboardPop;

        private static UIShadowedLabel DoneButton;
        /// <summary>
        /// Translucent box that InsureValidTextIndex moves over the character at InputTextIndex to
        /// show the cursor.
        /// </summary>
        private static UIGrid KeyHighlight;

        /// <summary>
        /// Chat channel and partner id of the log shown by ShowKeyboardWithLog; OnChat and
        /// RefreshChatLog read them.
        /// </summary>
        private static ChatType LogType;
        private static int ChatId;

        #endregion

        #region Properties

        public static bool PrimaryControllerHasFocus
        {
            get
            {
                // True only when a gameplay screen is active and no object holds a focus request,
                // so any requester takes focus away from the primary controller.
                if (GameScreenManager.ActiveGameplayScreen == null)
                { return false; }
                return FocusRequesters.Count == 0;
            }
        }
        /// <summary>
        /// Vibration counts as enabled only when the option string is exactly "On".
        /// </summary>
        public static bool RumbleEnabled { get { return OptionsManager.Strings["Game"]["Vibration"] == "On"; } }

        #endregion

        #region Dictionaries
        /// <summary>
        /// Filled by Initialize with one wrapper per index; PrimaryControllerChange and
        /// CheckForSecondaryControllerPress set the controller fields below to wrappers taken from
        /// it.
        /// </summary>
        public static Dictionary<SPlayerIndex, GamepadWrapper> Gamepads;
        /// <summary>
        /// UIController drives menus and the text entry popup; PrimaryControllerChange sets it to
        /// the same wrapper as the primary.
        /// </summary>
        public static GamepadWrapper UIController;
        public static GamepadWrapper PrimaryController;
        public static GamepadWrapper SecondaryController;

        /// <summary>
        /// Maps each index's ToString name back to the value, so option strings such as "Primary
        /// Control" can be turned into an index.
        /// </summary>
        public static Dictionary<String, SPlayerIndex> StringToPlayerIndex;
        #endregion

        #region Events

        /// <summary>
        /// The controller delegates receive the new wrapper after a switch; the rotation delegates
        /// are raised after an aim mode is applied.
        /// </summary>
        public static InstanceMethod<GamepadWrapper> PrimaryControllerChanged;
        public static InstanceMethod<GamepadWrapper> SecondaryControllerChanged;
        public static VoidDelegate RotationModeHasChanged;
        public static VoidDelegate SecondaryRotationModeHasChanged;

        #endregion

        public static float PrimaryRotation;
        public static float SecondaryRotation;

        /// <summary>
        /// Objects that currently hold input focus; RequestFocus keeps entries unique, so one
        /// RelieveFocus call fully releases a requester.
        /// </summary>
        private static List<object> FocusRequesters = new List<object>();

        public static float TriggerPressThreshold = .1f;

        #region Initialization and Switching
        /// <summary>
        /// Must run before Update, which enumerates the dictionaries built here, and before aim
        /// mode changes are expected to reach the controllers, since the option handlers are hooked
        /// here.
        /// </summary>
        public static void Initialize()
        {
            StringToPlayerIndex = new Dictionary<string, SPlayerIndex>();
            foreach (SPlayerIndex spi in SEnum.GetValues(typeof(SPlayerIndex)))
            {
                StringToPlayerIndex.Add(spi.ToString(), spi);
            }
            Gamepads = new Dictionary<SPlayerIndex,GamepadWrapper>(SPlayerIndexEqualityComparer.Default);
            // Indices 0 to 4 inclusive give five wrappers, created whether or not a device is
            // connected.
            for (int i = 0; i <= 4; i++)
            {
                Gamepads.Add((SPlayerIndex)i, new GamepadWrapper((SPlayerIndex)i));
            }
            SKeyboard.Initialize();
            OptionsManager.StringChanges["Game"][ROTATION_MODE] += PrimaryRotationModeChange;
            OptionsManager.StringChanges["Game"][GUNNER_ROTATION] += SecondaryRotationModeChange;
        }

        /// <summary>
        /// Per-frame poll: keyboard first, then each connected gamepad, and the switching check
        /// last so it reads the pads after their update this frame.
        /// </summary>
        public static void Update()
        {
            SKeyboard.Update();
            foreach (GamepadWrapper gw in Gamepads.Values)
            {
                if (gw.IsConnected())
                { gw.Update(); }
            }
            DoAutomaticInputSwitching();
        }
        private static void DoAutomaticInputSwitching()
        {
            // Switching runs only when "Auto Input Switch" is "On" and a primary controller
            // exists.
            if (OptionsManager.Strings["Game"]["Auto Input Switch"] != "On")
            { return; }
            if (PrimaryController == null)
            { return; }
            // A two-seat ship also needs its secondary controller assigned first; otherwise a
            // second player's first press would take the primary seat.
            if (ClientManager.LocalShip != null && ClientManager.LocalShip is PlayerShipDuo)
            {
                if (SecondaryController == null)
                { return; }
            }
            foreach (GamepadWrapper gw in Gamepads.Values)
            {
                // A connected pad other than the two assigned ones that has any button down claims
                // primary by writing its index name into the "Primary Control" option; if several
                // press in one frame, each is written in turn and the last one enumerated stays in
                // the option.
                if (gw.IsConnected() && gw != PrimaryController && gw != SecondaryController && gw.AnyButtonPressed)
                {
                    String s = gw.Index.ToString();
                    OptionsManager.Strings["Game"]["Primary Control"] = s;
                    // The option's change delegate is raised by hand, and only when something is
                    // subscribed to it.
                    if (OptionsManager.StringChanges["Game"]["Primary Control"] != null)
                    { OptionsManager.StringChanges["Game"]["Primary Control"](s); }
                }
            }
        }
        /// <summary>
        /// Any mode other than RM_Steer sets twin-stick rotation; with no primary controller only
        /// the notification is raised.
        /// </summary>
        private static void PrimaryRotationModeChange(String mode)
        {
            if (PrimaryController != null)
            { PrimaryController.TwinStickRotation = mode != InputManager.RM_Steer; }
            if (RotationModeHasChanged != null)
            { RotationModeHasChanged(); }
        }
        private static void SecondaryRotationModeChange(String mode)
        {
            // Skipped when both roles share one wrapper, so the gunner setting cannot overwrite
            // the primary aim mode.
            if (SecondaryController != null && SecondaryController != PrimaryController)
            { SecondaryController.TwinStickRotation = mode != InputManager.RM_Steer; }
            if (SecondaryRotationModeHasChanged != null)
            { SecondaryRotationModeHasChanged(); }
        }
        /// <summary>
        /// Takes an index name as produced by ToString of SPlayerIndex; a name missing from
        /// StringToPlayerIndex throws from the dictionary lookup.
        /// </summary>
        public static void PrimaryControllerChange(String controller)
        {
            GamepadWrapper spindex = Gamepads[StringToPlayerIndex[controller]];
            // Only a connected pad that differs from the current primary is swapped in; when the
            // pad is connected, PrimaryController must already be set because its Index is read
            // here.
            if (spindex.IsConnected() && PrimaryController.Index != spindex.Index)
            {
                // Taking the secondary pad as primary hands the old primary to the secondary seat,
                // so the two seats swap instead of sharing one pad.
                if (SecondaryController != null && spindex.Index == SecondaryController.Index)
                {
                    SecondaryController = PrimaryController;
                    if (SecondaryControllerChanged != null)
                    { SecondaryControllerChanged.Invoke(SecondaryController); }
                }
                PrimaryController = spindex;
                // The UI controller follows the primary, and cursor tooltips are refreshed for the
                // new device.
                UIController = spindex;
                if (UIManager.Cursor != null)
                { UIManager.Cursor.SetToolTips(PrimaryController.Index); }
                if (PrimaryControllerChanged != null)
                { PrimaryControllerChanged(PrimaryController); }
            }
            // Both aim modes are reapplied even when nothing was swapped, so the flags on the
            // current wrappers match the options.
            PrimaryRotationModeChange(OptionsManager.Strings["Game"][ROTATION_MODE]);
            SecondaryRotationModeChange(OptionsManager.Strings["Game"][GUNNER_ROTATION]);
        }
        /// <summary>
        /// Clears all focus requesters.
        /// </summary>
        public static void ResetFocus()
        {
            FocusRequesters.Clear();
        }
        /// <summary>
        /// Adds a focus requester unless it is already present.
        /// </summary>
        public static void RequestFocus(object focusRequester)
        {
            if (!FocusRequesters.Contains(focusRequester))
            { FocusRequesters.Add(focusRequester); }
        }
        public static void RelieveFocus(object relieveRequester)
        {
            // Removes the requester if present; an object that never requested focus is ignored.
            FocusRequesters.Remove(relieveRequester);
        }
        /// <summary>
        /// Assigns as secondary the first wrapper in dictionary order, other than the primary, that
        /// has any button down, and applies the gunner aim mode to it; returns false when no such
        /// press exists.
        /// </summary>
        public static bool CheckForSecondaryControllerPress()
        {
            foreach (GamepadWrapper gw in Gamepads.Values)
            {
                if (gw != PrimaryController && gw.AnyButtonPressed)
                {
                    SecondaryController = gw;
                    SecondaryRotationModeChange(OptionsManager.Strings["Game"][GUNNER_ROTATION]);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Rumble
        /// <summary>
        /// Feeds the same delta to both seats; the secondary receives delta.Clone() rather than the
        /// instance given to the primary.
        /// </summary>
        public static void SlowRumble(ParamDelta delta)
        {
            if (PrimaryController != null)
            { PrimaryController.SlowRumble.AddDelta(delta); }
            if (SecondaryController != null)
            { SecondaryController.SlowRumble.AddDelta(delta.Clone()); }
        }

        public static void FastRumble(ParamDelta delta)
        {
            if (PrimaryController != null)
            { PrimaryController.FastRumble.AddDelta(delta); }
            if (SecondaryController != null)
            { SecondaryController.FastRumble.AddDelta(delta.Clone()); }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Returns the full ease of 1 only when the gamepad is the UI controller and SKeyboard
        /// reports itself as the UI controller; every other case gets .0375.
        /// </summary>
        public static float GetUILeftStickEase(GamepadWrapper gamepad)
        {
            if (gamepad == UIController && SKeyboard.IsUIController())
            { return 1f; }
            return .0375f;
        }
        /// <summary>
        /// Index names of connected wrappers in dictionary order, in the form
        /// PrimaryControllerChange accepts.
        /// </summary>
        public static String[] GetConnectedControllerStrings()
        {
            List<String> output = new List<string>();
            foreach(GamepadWrapper gw in Gamepads.Values)
            {
                if (gw.IsConnected())
                {
                    output.Add(gw.Index.ToString());
                }
            }
            return output.ToArray();
        }
        /// <summary>
        /// First connected wrapper other than the primary, or the primary itself when none is
        /// connected, so a wrapper is returned whenever PrimaryController is set.
        /// </summary>
        public static GamepadWrapper GetLikelySecondaryController()
        {
            GamepadWrapper output = null;
            foreach (GamepadWrapper gw in InputManager.Gamepads.Values)
            {
                if (gw.Index != InputManager.PrimaryController.Index && gw.IsConnected())
                {
                    output = gw;
                    break;
                }
            }
            if (output == null)
            { return output = InputManager.PrimaryController; }
            return output;
        }
        /// <summary>
        /// Eases steering toward targetRotation and writes the result back through currentRotation,
        /// scaled by the "Gamepad Acceleration" option.
        /// </summary>
        public static float CalculateSteerRotation(float targetRotation, ref float currentRotation)
        {
            float curRot = currentRotation;
            // When the signs differ, including one side being zero and the other not, the rotation
            // jumps straight to target times acceleration; for example target -.8 with current .3
            // and acceleration 2 gives -1.6.
            if (Math.Sign(curRot) != Math.Sign(targetRotation))
            { currentRotation = targetRotation * OptionsManager.Numbers["Game"]["Gamepad Acceleration"]; }
            else
            {
                // With matching signs the rotation grows by target times acceleration times the
                // frame step TS, clamped to plus or minus the target's size; target .8, current
                // .3, acceleration 2 and TS .1 give .3 + .16 = .46, inside ±.8.
                currentRotation += targetRotation * OptionsManager.Numbers["Game"]["Gamepad Acceleration"] * ClientManager.TS;
                float max = Math.Abs(targetRotation);
                currentRotation = MathHelper.Clamp(currentRotation, -max, max);
            }
            return currentRotation;
        }
        /// <summary>
        /// Command NOT Map.
        /// </summary>
        public static UIControl GetUIControlForCommand(String command, GamepadWrapper gamepad = null)
        {
            // Defaults to the primary controller; keyboard and mouse get a text label of the key
            // binding, every other device a graphic named after the button type mapped to the
            // command.
            if (gamepad == null) { gamepad = PrimaryController; }
            UIControl output = null;
            if (gamepad.Index != SPlayerIndex.KeyboardAndMouse)
            { output = new UIGraphic(Alignment.Center, BlendType.Additive, SKeyboard.CommandToButtonType[command].ToString(), UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint, null, false); }
            else
            { output = new UILabel(Alignment.Center, BlendType.Additive, UIThemes.Standard.Font, UIThemes.Standard.BorderTint, UIThemes.Standard.BorderHighlight, SKeyboard.GetKeyMapHUDFromCommand(command), false); }
            return output; 
        }
        /// <summary>
        /// Command TO Map.
        /// </summary>
        public static String GetMap(String command)
        {
            // Decided by the primary controller alone; gamepads read the command map directly,
            // keyboards ask SKeyboard for the key name.
            if(PrimaryController.Index != SPlayerIndex.KeyboardAndMouse)
            { return SKeyboard.CommandToGamepadMap[command]; }
            else
            { return SKeyboard.GetKeyMapFromCommand(command); }
        }
        public static String GetHUDMap(String command, GamepadWrapper gamepad = null)
        {
            if (gamepad == null) { gamepad = PrimaryController; }
            if (gamepad.Index != SPlayerIndex.KeyboardAndMouse)
            {
                // A HUD-specific label is used when one exists; otherwise the plain gamepad map is
                // used.
                if (SKeyboard.CommandToGamepadMapHUD.ContainsKey(command)) { return SKeyboard.CommandToGamepadMapHUD[command]; }
                return SKeyboard.CommandToGamepadMap[command]; }
            else
            { return SKeyboard.GetKeyMapHUDFromCommand(command); }
        }
        /// <summary>
        /// Steering mode names the turn keys; twin-stick mode names the mouse or the left stick,
        /// depending on the primary device.
        /// </summary>
        public static String GetRotationMap()
        {
            if (!PrimaryController.TwinStickRotation)
            { return "Use [" + GetMap("Turn Left") + "] to steer left and [" + GetMap("Turn Right") + "] to steer right."; }
            if (PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
            { return "Use the [Mouse] to aim your ship."; }
            return "Use the [Left Stick] to aim your ship.";
        }
        public static String GetRotationModeHelp()
        {
            if (PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
            { return "You can switch between having the keyboard or mouse control your ship's rotation under Options->Game->Aim Mode."; }
            return "You can switch between Steering and Directional rotation modes under Options->Game->Aim Mode.";
        }
        /// <summary>
        /// Keyboard players see the mapped key; gamepad players are told to flick the left stick
        /// toward the command's name.
        /// </summary>
        public static String GetAICommandHelp(String command)
        {
            if (PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
            { return "Press [" + InputManager.GetMap(command) + "]"; }
            return "Press the [Left Stick] and then flick it in the direction that corresponds to [" + command + "]";
        }
        #endregion

        #region Unload
        /// <summary>
        /// The primary reference is kept after unloading, while the secondary is also cleared, so
        /// CheckForSecondaryControllerPress has to assign one again.
        /// </summary>
        public static void Unload()
        {
            if (PrimaryController != null)
            { PrimaryController.Unload(); }
            if (SecondaryController != null)
            {
                SecondaryController.Unload();
                SecondaryController = null; 
            }
        }
        #endregion

        #region ShowKeyboard

        #region Popup Chat Log
        /// <summary>
        /// Chat history list shown with a popup opened by ShowKeyboardWithLog; built by
        /// RefreshChatLog and cleared when that popup is removed.
        /// </summary>
        private static UIList ChatLog = null;
        #endregion

        /// <summary>
        /// Displays a popup screen in which the user is able to input some text.<br />
        /// The string parameter of the given logic delegate represents the output.
        /// </summary>
        public static UIPopUpScreen ShowKeyboard(UIGameScreen owningScreen, UIControl popUpCreator,
                String title, StringInDelegate logic, String defaultText = "", int maxCharacters = 16, bool chatMessage = false, bool? openedByGamepad = null)
        {
            // Initialize variables
            bool openedWithGamepad = openedByGamepad != null ? openedByGamepad.Value && UIController.Index != SPlayerIndex.KeyboardAndMouse
                                                             : UIController.Index != SPlayerIndex.KeyboardAndMouse;
            // All popup state is static, so opening a second keyboard popup replaces the
            // references of the first.
            IsChatMessage = chatMessage;
            // The cursor starts on the last default character so typing appends; with empty
            // default text it is -1, and the first insert lands at position 0.
            InputTextIndex = defaultText.Length - 1;
            // The limit is raised to the default text length so the default text itself never
            // exceeds it.
            MaxCharacters = Math.Max(maxCharacters, defaultText.Length);
            // Add Keyboard Logic
            SKeyboard.AddKeyTypedLogic(KeyboardPopUpTypeListen);
            // Both listeners stay attached until DisposeShowKeyboard, apart from the time a
            // KeyboardDone confirm popup is up, and they ignore keys while the popup lacks focus.
            SKeyboard.KeyPressed += KeyboardPopUpSpecialListen;
            // Wrapper Base
            UICanvas wrapperBase = new UICanvas();
            // Wrapper
            UIGrid wrapper = null;
            Vector2 bgResize = new Vector2();
            // The gamepad layout is one column with rows weighted 1, 1, 4 and 2 for title, text,
            // letter grid and action buttons; the PC layout holds only title and text in two rows.
            if (openedWithGamepad)
            {
                wrapper = new UIGrid(BlendType.Alpha, UIThemes.Standard, null,
                    new GridDefinition(PartitionType.Column, 1), 
                    new GridDefinition(PartitionType.Row, 1),
                    new GridDefinition(PartitionType.Row, 1),
                    new GridDefinition(PartitionType.Row, 4),
                    new GridDefinition(PartitionType.Row, 2));
            }
            else
            { wrapper = new UIGrid(BlendType.Alpha, UIThemes.Standard, 2, 1); }
            wrapper.SetForegroundColor(UIThemes.Dialogue.TextHighlight);
            wrapper.SetBackgroundAlpha(255);
            KeyHighlight = new UIGrid(BlendType.Additive, UIThemes.StandardThinBorder, 1, 1);
            KeyHighlight.SetForegroundColor(UIThemes.Standard.BorderHighlight);
            KeyHighlight.SetBackgroundColor(UIThemes.Standard.BorderHighlight);
            KeyHighlight.SetBackgroundAlpha(65);
            wrapperBase.AddUIControl(0, 0, 1, 1, wrapper);
            // The highlight is placed over the wrapper and later sized by InsureValidTextIndex
            // through UpdateDisplayRect.
            wrapperBase.AddUIControl(0, 0, 0, 0, KeyHighlight);
            // Title Label
            UIShadowedLabel titleLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont,
                title, false);
            // Input Text Display
            InputText = new UIShadowedLabel(Alignment.Center, BlendType.Alpha,
                chatMessage ? UIThemes.Dialogue.Font : UIThemes.DialogueLargeFont.Font, UIThemes.DialogueLargeFont.TextHighlight, UIThemes.DialogueLargeFont.TextHighlight, // Type came from Chat; for some reason the large font is still too big so I added this ternary
                defaultText, false).SetMargins(.015f, 0);
            // Gamepad UI additional controls, Letters, Done Button
            UIShadowedLabel caps = null;
            if (openedWithGamepad)
            {
                #region Gamepad UI
                // Four rows of ten hold the forty keys returned by GetKeyboardLetterControls.
                LetterGrid = new UIGrid(4, 10, null);
                LetterGrid.SetUIControls(GetKeyboardLetterControls(owningScreen, false));
                UIGrid actions = new UIGrid(BlendType.Alpha, UIThemes.Standard, 2, 3);
                actions.SetForegroundColor(UIThemes.Dialogue.TextHighlight);
                UIShadowedLabel backspace = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Backspace [B]", false, owningScreen);
                // The on-screen action buttons call the same helpers as the gamepad shortcuts in
                // ShowKeyboardHandleInputLogic, but without sound.
                backspace.OnSelectLogic = delegate { TextBackspace(); };
                UIShadowedLabel space = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Space [X]", false, owningScreen);
                space.OnSelectLogic = delegate { ConcatToInputText(" "); };
                caps = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Caps [Y]", false, owningScreen);
                UIShadowedLabel left = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Left [LB]", false, owningScreen);
                left.OnSelectLogic = delegate { TextIndexLeft(); };
                DoneButton = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Done [Start]", false, owningScreen);
                UIShadowedLabel right = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "Right [RB]", false, owningScreen);
                right.OnSelectLogic = delegate { TextIndexRight(); };
                actions.SetUIControls(backspace, space, caps, left, DoneButton, right);

                wrapper.SetUIControls(titleLabel, InputText, LetterGrid, actions);
                // Popup size as fractions of the safe area, taller for the gamepad layout because
                // it holds the keys.
                bgResize = new Vector2(.5f, .711f);
                #endregion
            }
            else
            {
                #region PC UI
                InputText.OwningScreen = owningScreen;
                wrapper.SetUIControls(titleLabel, InputText);
                bgResize = new Vector2(.5f, .177f);
                #endregion
            }
            // Background
            RectangleF pop;
            // Both branches use the same size; a chat popup is also moved so its Y position is -1
            // plus its height in the [-1,+1] logic space.
            if (!chatMessage)
            { pop = UIManager.SafeArea.ScaleFromCenter(bgResize.X, bgResize.Y); }
            else
            {
                pop = UIManager.SafeArea.ScaleFromCenter(bgResize.X, bgResize.Y);
                pop.Position.Y = -1 + pop.Size.Y;
            }
            ShowKeyboardPop = GameScreenManager.CreatePopUp(owningScreen, wrapperBase, 
                0, false,
                popUpCreator, pop);
            if (chatMessage)
            {
                // Chat popups get shorter transitions and are foreground exclusive; other popups
                // keep what CreatePopUp set.
                ShowKeyboardPop.TransitionInDuration = .125f;
                ShowKeyboardPop.TransitionOutDuration = .25f;
            }
            ShowKeyboardPop.IsForegroundExclusive = chatMessage;
            // Logic
            ShowKeyboardPop.OnTransitionInCompleteLogic = InsureValidTextIndex;
            // On exit the current text is handed to the caller's logic before the state is
            // cleared; KeyboardDone's Disregard replaces this delegate so the logic is skipped.
            ShowKeyboardPop.OnExitLogic = delegate 
            { 
                logic(InputText.Text); 
                DisposeShowKeyboard(); 
            };
            // Gamepad button shortcuts are wired in both layouts.
            ShowKeyboardPop.HandleInputLogic = ShowKeyboardHandleInputLogic;
            if (openedWithGamepad)
            {
                // caps and DoneButton exist only in the gamepad layout, so their delegates are set
                // only there.
                caps.OnSelectLogic = delegate { ToggleCaps(); };
                DoneButton.OnSelectLogic = delegate { KeyboardDone(); };
            }
            return ShowKeyboardPop.SetTransitionEdges(new EdgeType[0]) as UIPopUpScreen;
        }
        /// <summary>
        /// Opens the same popup with a chat history for one channel; LogType and ChatId are stored
        /// first because RefreshChatLog and OnChat read them.
        /// </summary>
        public static void ShowKeyboardWithLog(ChatType type, int id, UIGameScreen owningScreen, UIControl popUpCreator,
                String title, StringInDelegate logic, String defaultText = "", int maxCharacters = 16, bool chatMessage = false, bool? openedByGamepad = null)
        {
            LogType = type;
            ChatId = id;
            UIPopUpScreen pop = ShowKeyboard(owningScreen, popUpCreator, title, logic, defaultText, maxCharacters, chatMessage, openedByGamepad);
            // Added alongside the InsureValidTextIndex handler set by ShowKeyboard; the log is
            // built only after the transition in, because RefreshChatLog positions it from the
            // popup's display rectangle.
            pop.OnTransitionInCompleteLogic += delegate
            {
                RefreshChatLog();
                EventManager.OnChat += OnChat;
                // On removal the chat subscription and the list are torn down, and if the popup
                // was opened from a control on another popup, that popup is closed as well.
                pop.OnRemoveLogic += delegate
                {
                    EventManager.OnChat -= OnChat;
                    ChatLog.RemoveControlFromManager();
                    ChatLog = null;
                    if (pop.PopUpCreator != null && pop.PopUpCreator.OwningScreen is UIPopUpScreen)
                    { (pop.PopUpCreator.OwningScreen as UIPopUpScreen).Back(true); }
                };
            };
        }
        /// <summary>
        /// Refreshes only for the channel on show: every All message, Team messages from the local
        /// ship's faction, and Private messages whose sender is the stored ChatId.
        /// </summary>
        private static void OnChat(int sender, FactionType faction, ChatType type, string message, int recipient)
        {
            if (type != LogType)
            { return; }
            switch (type)
            {
                case ChatType.All:
                    RefreshChatLog();
                    break;
                case ChatType.Team:
                    if (ClientManager.LocalShip != null && ClientManager.LocalShip.Faction.Type == faction)
                    { RefreshChatLog(); }
                    break;
                case ChatType.Private:
                    if (sender == ChatId)
                    { RefreshChatLog(); }
                    break;
            }
        }
        private static void RefreshChatLog()
        {
            // The old list is removed before a new one is built, so each refresh replaces the log
            // instead of stacking lists.
            if (ChatLog != null && ChatLog.IsActive)
            { ChatLog.RemoveControlFromManager(); }
            Queue<String> log = NetManager.GetChatLog(LogType, ChatId);
            Color c = NetManager.GetChatTint(LogType);
            UIPopUpScreen showKeyboard = ShowKeyboardPop;
            // The count is taken before the loop below empties the queue by dequeuing, because the
            // sizing needs it afterwards.
            int count = log.Count;
            List<UIControl> logToAdd = new List<UIControl>(log.Count);
            while (log.Count > 0)
            {
                logToAdd.Add(new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.Standard.Font, c, c, log.Dequeue(), false));
            }
            // Height is the line count times the font height plus ten percent, capped by the space
            // from the popup's top edge to 1.
            float height = Math.Min( 1 - showKeyboard.MainControl.DisplayRectangle.Top,
                                count * UIThemes.Standard.Font.GreatestScreenDimensionY * 1.1f);
            float width = 1 - showKeyboard.MainControl.DisplayRectangle.Left;
            // Logic is in [-1,+1] scale; display rects are [0,1] scale.
            RectangleF rect = new RectangleF(showKeyboard.MainControl.DisplayRectangle.Left, showKeyboard.MainControl.DisplayRectangle.Top + height, width, height);
            // Maps position from [-1,+1] to [0,1] and halves the size; for example Top .2 and
            // height .3 give Y .5, which becomes (.5 + 1) * .5 = .75, with height .15.
            rect = new RectangleF((rect.Position.X + 1) * .5f, (rect.Position.Y + 1) * .5f, rect.Size.X * .5f, rect.Size.Y * .5f);
            ChatLog = new UIList(UIThemes.Standard, count, 0, logToAdd);
            // Y is flipped with 1 - Y when the list is added to the main control, so in the
            // example the list goes in at .25.
            UIManager.MainControl.AddUIControl(rect.Position.X, 1 - rect.Position.Y, rect.Size.X, rect.Size.Y, ChatLog);
        }
        /// <summary>
        /// Gamepad shortcuts fire on release: B erases, RB and LB move the cursor, Y toggles case,
        /// X adds a space and Start finishes.
        /// </summary>
        private static void ShowKeyboardHandleInputLogic()
        {
            if (UIController.Buttons.B.State == ButtonWrapperState.JustReleased)
            { TextBackspace(true); }
            if (UIController.Buttons.RB.State == ButtonWrapperState.JustReleased)
            { TextIndexRight(true); }
            if (UIController.Buttons.LB.State == ButtonWrapperState.JustReleased)
            { TextIndexLeft(true); }
            if (UIController.Buttons.Y.State == ButtonWrapperState.JustReleased)
            { ToggleCaps(); }
            if (UIController.Buttons.X.State == ButtonWrapperState.JustReleased)
            {
                AudioManager.PlaySound(SBType.UI, "select");
                ConcatToInputText(" ");
            }
            if (UIController.Buttons.Start.State == ButtonWrapperState.JustReleased)
            { KeyboardDone(true); }
        }
        private static void KeyboardPopUpTypeListen(char c)
        {
            // Typed keys are ignored while the popup lacks focus.
            if (!ShowKeyboardPop.HasFocus)
            { return; }
            byte charVal = (byte)c;
            // Character 8 is the ASCII backspace; other characters are inserted only inside the
            // font's accepted glyph range.
            if (charVal == 8)
            { TextBackspace(true); }
            else if (charVal >= UIFont.MinAcceptedGlyph && charVal <= UIFont.MaxAcceptedGlyph)
            {
                ConcatToInputText(c.ToString());
                AudioManager.PlaySound(SBType.UI, "select");
            }
        }
        private static void KeyboardPopUpSpecialListen(Input.Keyboards.SKeys key)
        {
            // Left and right arrows move the cursor, and SKeys.Entr finishes the input.
            if (!ShowKeyboardPop.HasFocus)
            { return; }
            if (key == Input.Keyboards.SKeys.Left)
            { TextIndexLeft(true); }
            else if (key == Input.Keyboards.SKeys.Right)
            { TextIndexRight(true); }
            else if (key == Input.Keyboards.SKeys.Entr)
            { KeyboardDone(true); }
        }
        private static void ConcatToInputText(String s)
        {
            // An insert that would exceed MaxCharacters is dropped whole, never cut to fit.
            if (InputText.Text.Length + s.Length > MaxCharacters)
            { return; }
            // Text goes after the cursor character: "abc" with the cursor on 'b' (index 1) plus
            // "x" gives "abxc", with the cursor moved to the 'x' at index 2.
            InputText.SetText(InputText.Text.Insert(Math.Min(InputTextIndex + 1, InputText.Text.Length), s));
            InputTextIndex += s.Length;
            InsureValidTextIndex();
        }
        private static void TextBackspace(bool doAudio = false)
        {
            // Nothing happens on empty text; otherwise the character under the cursor is removed
            // and the cursor steps left, so "abc" at index 2 becomes "ab" at index 1.
            if (InputText.Text.Length == 0)
            { return; }
            InputText.SetText(InputText.Text.Remove(InputTextIndex, 1));
            InputTextIndex--;
            InsureValidTextIndex();
            if (doAudio)
            { AudioManager.PlaySound(SBType.UI, "back"); }
        }
        /// <summary>
        /// Moves the cursor one step; InsureValidTextIndex clamps it to the text, so it stops at
        /// either end.
        /// </summary>
        private static void TextIndexRight(bool doAudio = false)
        {
            InputTextIndex++;
            InsureValidTextIndex();
            if (doAudio)
            { AudioManager.PlaySound(SBType.UI, "select"); }
        }
        private static void TextIndexLeft(bool doAudio = false)
        {
            InputTextIndex--;
            InsureValidTextIndex();
            if (doAudio)
            { AudioManager.PlaySound(SBType.UI, "select"); }
        }
        private static void ToggleCaps()
        {
            // Rebuilds the letter grid in the opposite case; without a letter grid, as in the PC
            // layout or after disposal, nothing happens.
            if (LetterGrid != null)
            { LetterGrid.SetUIControls(GetKeyboardLetterControls(ShowKeyboardPop, !CapsActive)); }
        }
        private static void KeyboardDone(bool doAudio = false)
        {
            // Chat messages close at once, so OnExitLogic sends the text without a confirmation
            // step.
            if (IsChatMessage)
            { ShowKeyboardPop.Back(true); return; }
            // Confirm popup
            Vector2 textPos = ShowKeyboardPop.MainControl.DisplayRectangle.BottomLeft;
            // The confirm popup is anchored at the keyboard popup's bottom-left and spans its
            // width; its height matches the Done button, or half the popup when there is none.
            UIPopUpScreen confirmDone = GameScreenManager.CreatePopUp(ShowKeyboardPop, null, 1, true,
                DoneButton != null ? DoneButton : InputText as UIControl, textPos, new Vector2(ShowKeyboardPop.MainControl.DisplayRectangle.Size.X, 0),
                    textPos, new Vector2(ShowKeyboardPop.MainControl.DisplayRectangle.Size.X, DoneButton != null ? DoneButton.DisplayRectangle.Size.Y : ShowKeyboardPop.MainControl.DisplayRectangle.Size.Y * .5f),
                    "Confirm", "Make Change", "Disregard");
            confirmDone.SetTransitionEdges(new EdgeType[0]);
            confirmDone.HandleInputLogic = delegate { };
            confirmDone.OnTransitionInCompleteLogic = delegate // fix inputText caps problem, now that we have a focusRequester (this prevents double input in two spots)
            {
                // While the confirm popup is up, typed and special keys are detached so they
                // cannot edit the text or trigger Done again behind it.
                SKeyboard.KeyPressed -= KeyboardPopUpSpecialListen;
                SKeyboard.RemoveKeyTypedLogic(KeyboardPopUpTypeListen);
            };
            // Confirm closes the keyboard popup, which runs OnExitLogic and hands the text to the
            // caller.
            confirmDone.Buttons["Confirm"].OnSelectLogic = delegate { ShowKeyboardPop.Back(true); };
            // Make Change reattaches the key listeners and closes only the confirm popup,
            // returning to editing.
            confirmDone.Buttons["Make Change"].OnSelectLogic = delegate
            {
                SKeyboard.KeyPressed += KeyboardPopUpSpecialListen;
                SKeyboard.AddKeyTypedLogic(KeyboardPopUpTypeListen);
                confirmDone.Back(true);
            };
            confirmDone.Buttons["Disregard"].OnSelectLogic = delegate
            {
                // Disregard swaps OnExitLogic for DisposeShowKeyboard alone, so the caller's logic
                // is not called.
                ShowKeyboardPop.OnExitLogic = DisposeShowKeyboard;
                ShowKeyboardPop.Back(true);
            };
            if (doAudio)
            { AudioManager.PlaySound(SBType.UI, "select"); }
        }
        private static void InsureValidTextIndex()
        {
            // Clamps the cursor to the last character; the highlight then copies that character's
            // rectangle from the label's vertex data, and empty text shrinks it to an empty
            // rectangle.
            InputTextIndex = (int)MathHelper.Clamp(InputTextIndex, 0, InputText.Text.Length - 1);
            if (InputText.Text.Length > 0)
            {
                VertexUIRect chara = InputText.Label.UIRectData[InputTextIndex];
                KeyHighlight.UpdateDisplayRect(new RectangleF(chara.Position.X, chara.Position.Y, chara.Length, chara.Height));
            }
            else
            { KeyHighlight.UpdateDisplayRect(new RectangleF(0, 0)); }
        }
        /// <summary>
        /// Builds forty keys for the 4 by 10 grid: digits 0 to 9, the 26 letters in the requested
        /// case, then comma, period, question mark and exclamation mark; it also records the case
        /// in CapsActive for ToggleCaps.
        /// </summary>
        private static UIControl[] GetKeyboardLetterControls(UIGameScreen owningScreen, bool upperCase = false)
        {
            CapsActive = upperCase;
            UIControl[] output = new UIControl[40];
            int nextIndex = 0;
            char startingLetter = !upperCase ? 'a' : 'A';
            char endingLetter = !upperCase ? 'z' : 'Z';
            for (char letter = '0'; letter <= '9'; letter++) 
            {
                output[nextIndex] = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, letter.ToString(), false, owningScreen);
                // A fresh local per iteration lets each delegate capture its own character;
                // capturing the shared for-loop variable would give every key the value left after
                // the loop.
                char c = letter;
                output[nextIndex].OnSelectLogic = delegate { ConcatToInputText(c.ToString()); };
                nextIndex++;
            }
            for (char letter = startingLetter; letter <= endingLetter; letter++)
            {
                output[nextIndex] = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, letter.ToString(), false, owningScreen);
                char c = letter;
                output[nextIndex].OnSelectLogic = delegate { ConcatToInputText(c.ToString()); };
                nextIndex++;
            }
            output[nextIndex] = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, ",", false, owningScreen);
            output[nextIndex].OnSelectLogic = delegate { ConcatToInputText(","); };
            nextIndex++;
            output[nextIndex] = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, ".", false, owningScreen);
            output[nextIndex].OnSelectLogic = delegate { ConcatToInputText("."); };
            nextIndex++;
            output[nextIndex] = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "?", false, owningScreen);
            output[nextIndex].OnSelectLogic = delegate { ConcatToInputText("?"); };
            nextIndex++;
            output[nextIndex] = new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "!", false, owningScreen);
            output[nextIndex].OnSelectLogic = delegate { ConcatToInputText("!"); };
            nextIndex++;
            return output;
        }
        /// <summary>
        /// Clears the popup references and detaches both key listeners; runs from OnExitLogic after
        /// the caller's logic, or alone after Disregard.
        /// </summary>
        private static void DisposeShowKeyboard()
        {
            InputText = null;
            LetterGrid = null;
            DoneButton = null;
            ShowKeyboardPop = null;
            KeyHighlight = null;
            SKeyboard.RemoveKeyTypedLogic(KeyboardPopUpTypeListen);
            SKeyboard.KeyPressed -= KeyboardPopUpSpecialListen;
        }
        /// <summary>
        /// Case of the current letter grid, set by GetKeyboardLetterControls and flipped through
        /// ToggleCaps.
        /// </summary>
        private static bool CapsActive = false;
        #endregion
    }
}
