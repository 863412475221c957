/*
 * Turns keyboard and mouse input into the shape of a gamepad, so the rest of the game can read one
 * kind of controller. Initialize builds a KeyWrapper for every SKeys value and the lookup tables
 * between commands, keys and button types. RefreshMappings rebuilds the bound-key tables from the
 * "Key Binds" option strings whenever options change. Each frame, Update samples the keyboard and
 * mouse, advances every key wrapper and computes a recentred mouse delta. RemapTriggersAndSticks
 * and RemapButtons then write those results into the keyboard-and-mouse GamepadWrapper, using game
 * bindings while the primary controller has focus and UI bindings otherwise, and typed characters
 * reach listeners separately through the window's TextInput event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.Util;
using System.Net.NetworkInformation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Managers;
using System.Runtime.InteropServices;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace CydeTia.Gameplay.Input
{
    /// <summary>
    /// All state is static, so one set of key states, mappings and listeners serves the whole
    /// process, and Initialize must run before any other member is used.
    /// </summary>
    public static class SKeyboard
    {
        #region Key Bind Strings
        /* Rules for changing names:
         *      First part is UI or Game depending on what the key will do (N/A if theres no types)
         *      Second part is the action within that type (unless there are no types)
         *      
         *      Examples:    "UI - Scroll Up"
         *                   "Target" - Target has no main sub dvision of "Game", so it nono "Game" in it.
         */

        #region System Command
        //Map Prefix UI Commmands Here
        public const string UI_UP = "UI - Up";
        /// <summary>
        /// Every UI command name begins with "UI" and a space; RefreshMappings splits each bound
        /// command name on spaces and sends it to UIMapping when the first word is "UI", and to
        /// GameMapping otherwise.
        /// </summary>
        public const string UI_DOWN = "UI - Down";
        public const string UI_LEFT = "UI - Left";
        public const string UI_RIGHT = "UI - Right";
        public const string UI_SCROLL_UP = "UI - Scroll Up";
        public const string UI_SCROLL_DOWN = "UI - Scroll Down";
        public const string UI_SELECT = "UI - Select";
        public const string UI_INFO = "UI - Info";
        public const string UI_BACK = "UI - Back";
        /// <summary>
        /// The zoom commands share RightTrigger and LeftTrigger with THRUST and DAMPENERS in
        /// CommandToButtonType; they never collide because UI and game bindings are kept in
        /// separate dictionaries.
        /// </summary>
        public const string UI_MAP_ZOOM_IN = "UI - Universe Map Zoom In";
        public const string UI_MAP_ZOOM_OUT = "UI - Universe Map Zoom Out";
        #endregion System Command
        #region Game Commands
        //Map Prefix GameCommands Here
        public const string THRUST = "Thrust";
        public const string AFTERBURNER = "Afterburners";
        public const string DAMPENERS = "Dampeners";
        /// <summary>
        /// The turn commands have no ButtonType, so RefreshMappings skips them;
        /// CalculateSteerRotation reads their keys through GetKey, and
        /// InitCommandToGamepadMapDictionary gives them their own text descriptions.
        /// </summary>
        public const string TURN_LEFT = "Turn Left";
        public const string TURN_RIGHT = "Turn Right";
        /// <summary>
        /// Also without a ButtonType: RemapTriggersAndSticks and SetDirectRotation read this key's
        /// state to choose between mouse-driven right stick and direct mouse aiming.
        /// </summary>
        public const string ARCHETYPE_MOD = "Archetype Modifier";
        public const string MAP = "Map";
        public const string PAUSE = "Pause Menu";
        /// <summary>
        /// Ability slots reuse button types that UI commands also use (A here and UI_SELECT both
        /// map to ButtonType.A); the UI and game split is what keeps these from clashing.
        /// </summary>
        public const string A = "Ability Slot - A";
        public const string B = "Ability Slot - B";
        public const string X = "Ability Slot - X";
        public const string Y = "Ability Slot - Y";
        public const string LB_A = "Ability Slot - LB_A";
        public const string LB_B = "Ability Slot - LB_B";
        public const string LB_X = "Ability Slot - LB_X";
        public const string LB_Y = "Ability Slot - LB_Y";
        public const string UP = "Ability Slot - Up";
        public const string DOWN = "Ability Slot - Down";
        public const string LEFT = "Ability Slot - Left";
        public const string RIGHT = "Ability Slot - Right";
        public const string SAGE = "Ability Slot - Sage";
        public const string ARCHETYPE = "Ability Slot - Archetype";
        /// <summary>
        /// TARGET has no ButtonType; DoTargetingLogic reads its key and maps it onto a stick-flick
        /// button chosen per controller.
        /// </summary>
        public const string TARGET = "Target";
        public const string ATTACK = "Command - Attack";
        public const string DEFEND = "Command - Defend";
        public const string ATTACK_TARGET = "Command - Attack Target";
        public const string FOLLOW = "Command - Follow";
        /// <summary>
        /// The chat and vote commands map to ButtonType values MB5, MB4, ECK, F13 and F14 instead
        /// of face buttons, so a key bound to one of them writes into that slot of the button
        /// array.
        /// </summary>
        public const string CHAT_ALL = "Chat: All";
        public const string CHAT_TEAM = "Chat: Faction";
        public const string CHAT_PRIVATE = "Chat: Private";
        public const string VOTE_YES = "Vote Yes";
        public const string VOTE_NO = "Vote No";
        #endregion Game
        #endregion Key Bind Strings
        #region System Constants
        public const int SHIFT = 1000;
        #endregion System
        #region Options Txt Constants
        /// <summary>
        /// These three strings are keys into OptionsManager.Numbers["Game"]; the UI sensitivity and
        /// mouse sensitivity scale MouseDelta in RemapTriggersAndSticks and SetDirectRotation, and
        /// rotation acceleration drives CalculateSteerRotation.
        /// </summary>
        public const string UI_MOUSE_SENSE = "UI Mouse Sensitivity";
        public const string MOUSE_SENSE = "Mouse Sensitivity";
        public const string ROTATION_ACCEL = "Rotation Acceleration";
        public const float UI_MOUSE_SENSE_DEF = 0.001f;
        public const float MOUSE_SENSE_DEF = 0.004f;
        /// <summary>
        /// Scales the raw scroll-wheel difference in Update: a difference of 120 gives 120 * 0.0125
        /// = 1.5, before division by the square root of TS.
        /// </summary>
        public const float MOUSE_WHEEL_SENSE = 0.0125f;
        public const float ROTATION_ACCEL_DEF = 1f / 9f;
        #endregion Options Txt
        #region Other Constants
        public const float UI_MOUSE_SENSE_MODIFIER = 22f;
        /// <summary>
        /// Multiplies MouseDelta in SetDirectRotation before the mouse sensitivity option is
        /// applied.
        /// </summary>
        public const float DIRECT_MOUSE_SENSE_MODIFIER = 75;
        #endregion Other
        #region System Members
        /// <summary>
        /// These three shape the held-button scroll ramp in RemapTriggersAndSticks. After
        /// PressThreshold seconds held, the added stick value rises linearly (PressPower 1) to 1
        /// over PressAccel seconds: held 1.0 s gives (1.0 - 0.25) / 1.5 = 0.5.
        /// </summary>
        private static float PressAccel = 1.5f;
        private static float PressPower = 1f;
        public static float PressThreshold = .25f;
        /// <summary>
        /// Key into OptionsManager.Numbers["Game"] for the aim radius that SetDirectRotation uses
        /// while the HUD locks the aim point.
        /// </summary>
        public const string MaxMouseDistance = "Max Mouse Distance";
        #endregion System

        #region Type Filtering
        /// <summary>
        /// Non-null exactly while KeyFilter.OnTextInput is attached to the window; AddKeyTypedLogic
        /// tests it to attach the handler only once.
        /// </summary>
        private static KeyFilter Filter;
        #endregion Key Filtering

        #region Key Wrapper Registration
        /// <summary>
        /// Holds the XNA Keys whose integer value also exists in SKeys; Update polls only these, so
        /// keys outside SKeys never get a state.
        /// </summary>
        private static List<Keys> KeysEnum;
        /// <summary>
        /// One wrapper per SKeys value, created in Initialize; mouse buttons such as LMB and MB4
        /// are SKeys entries too, but Update feeds them from MouseState instead of the keyboard.
        /// </summary>
        public static Dictionary<SKeys, KeyWrapper> KeyStates;
        #endregion Key Wrapper Registration

        #region Keyboard States
        /// <summary>
        /// The previous frame's keyboard state, paired with the current one so each wrapper sees
        /// both; both states advance only on frames when the game is active.
        /// </summary>
        static KeyboardState KeyboardState;
        static KeyboardState KeyboardLastState;
        #endregion Keyboard States
        #region Mouse States
        /// <summary>
        /// Keyboard steering value carried across frames and kept in [-1, 1];
        /// RemapTriggersAndSticks copies it to the left stick when twin-stick rotation is off.
        /// </summary>
        static float Rotation = 0f;
        static MouseState MouseState;
        static MouseState MouseLastState;
        /// <summary>
        /// Cursor offset from the window centre for this frame, with Y flipped so that moving up is
        /// positive.
        /// </summary>
        public static Vector2 MouseDelta;
        public static float MouseWheelDelta;
        #endregion Mouse States

        #region Bind Dictionaries
        /// <summary>
        /// Keyed by each SKeys name as ToString gives it; the binding strings in options must use
        /// these exact names, because the lookups index this dictionary directly.
        /// </summary>
        public static Dictionary<string, SKeys> StringToSKey;
        /// <summary>
        /// Fixed command-to-button table; commands absent from it, such as the turn keys and
        /// TARGET, never enter UIMapping or GameMapping.
        /// </summary>
        public static Dictionary<string, ButtonType> CommandToButtonType;
        public static Dictionary<string, string> CommandToGamepadMap;
        /// <summary>
        /// Created empty; GetKeyMapFromCommand and GetKeyMapHUDFromCommand consult it for commands
        /// that have no key binding.
        /// </summary>
        public static Dictionary<string, string> CommandToSpecialKeyMap;
        /// <summary>
        /// Reverse of CommandToButtonType, split in two because the same button means a UI command
        /// in one and a game command in the other.
        /// </summary>
        public static Dictionary<ButtonType, string> ButtonTypeToUICommand;
        public static Dictionary<ButtonType, string> ButtonTypeToGameCommand;
        /// <summary>
        /// Bound key to button type for each group, rebuilt by RefreshMappings; the Reverse tables
        /// hold the same pairs keyed by button.
        /// </summary>
        public static Dictionary<SKeys, ButtonType> UIMapping;
        public static Dictionary<ButtonType, SKeys> ReverseUIMapping;
        public static Dictionary<SKeys, ButtonType> GameMapping;
        public static Dictionary<ButtonType, SKeys> ReverseGameMapping;
        /// <summary>
        /// Fixed UI fallback keys that do not depend on options; RemapButtons applies the same keys
        /// directly as fallbacks.
        /// </summary>
        public static Dictionary<SKeys, string> ReservedUIMappings;
        /// <summary>
        /// Command to all of its reserved keys; several keys can share one command, so UI_BACK ends
        /// up with MB4, Esc and RCtrl.
        /// </summary>
        public static Dictionary<string, List<SKeys>> ReverseReservedUIMappings;
        public static Dictionary<SKeys, string> ReservedGameMappings;
        /// <summary>
        /// Short labels for the HUD, used by GetKeyMapHUDFromCommand when a command has no key
        /// binding.
        /// </summary>
        public static Dictionary<string, string> CommandToSpecialKeyMapHUD;
        public static Dictionary<string, string> CommandToGamepadMapHUD;
        /// <summary>
        /// Display text for keys whose SKeys name is not the printed symbol, such as D5 shown as
        /// "5".
        /// </summary>
        public static Dictionary<SKeys, string> SKeyToSpecialString;
        #endregion Mapping Dictionaries

        #region Helpers
        /// <summary>
        /// True as soon as any press, release or typed listener is attached. RemapButtons then
        /// skips bound UI keys and the keyboard fallbacks, so only LMB, RMB and MB4 can still drive
        /// UI buttons and typed keys do not also press menu buttons.
        /// </summary>
        private static bool IgnoreAllButMouseUIDefaults
        {
            get { return KeyPressed != null || KeyReleased != null || KeyTyped != null; }
        }
        /// <summary>
        /// Records whether the window was active on the previous Update. On the first active frame
        /// after focus returns, the cursor is centred before it is read, so the first delta is not
        /// measured from wherever the cursor was left.
        /// </summary>
        static bool WasActive = false;
        /// <summary>
        /// Seconds the UI Up and Down buttons have been held; reset to zero on any frame the button
        /// is Released.
        /// </summary>
        public static float UpPressTime;
        public static float DownPressTime;
        #endregion Helpers

        #region Type Matching
        /// <summary>
        /// Multicast listener for typed characters; null means no listener, which
        /// RemoveKeyTypedLogic uses to detach the window handler.
        /// </summary>
        static Action<char> KeyTyped;
        #endregion Key Mathcing
        #region Keyboard Logic
        /// <summary>
        /// Within this class they are only tested for null, by IgnoreAllButMouseUIDefaults, so
        /// attaching either one switches RemapButtons to mouse-only UI defaults.
        /// </summary>
        public static Action<SKeys> KeyPressed;
        public static Action<SKeys> KeyReleased;
        #endregion Keyboard Logic

        #region Initializers
        /// <summary>
        /// This registers each and every key
        /// each frame we will query
        /// </summary>
        public static void Initialize()
        {
            KeyStates = new Dictionary<SKeys, KeyWrapper>(SKeysEqualityComparer.Default);
            StringToSKey = new Dictionary<string, SKeys>();
            KeysEnum = new List<Keys>();
            // Integer values of SKeys; a Keys value is polled only when its integer is in this
            // list.
            List<int> vals = SEnum.GetValuesAsIntList(typeof(SKeys));

            foreach (Keys v in SEnum.GetValues(typeof(Keys)))
            {
                if (vals.Contains((int)v))
                {
                    KeysEnum.Add(v);
                }
            }
            foreach (SKeys key in SEnum.GetValues(typeof(SKeys)))
            {
                KeyStates.Add(key, new KeyWrapper(key));
                StringToSKey.Add(key.ToString(), key);
            }

            // Runs last because RefreshMappings, called at its end, indexes StringToSKey, which
            // must already be filled.
            InitMappingDictionaries();
        }

        /// <summary>
        /// Builds the fixed tables, then subscribes RefreshMappings to
        /// OptionsManager.OptionsChanged and calls it once, so the bound-key tables exist before
        /// the first frame.
        /// </summary>
        static void InitMappingDictionaries()
        {
            //Command to button type
            CommandToButtonType = new Dictionary<string, ButtonType>();
            // Several commands share a button here (UI_SELECT and A both use ButtonType.A); that
            // is allowed because the dictionary key is the command.
            CommandToButtonType.Add(UI_BACK, ButtonType.B);
            CommandToButtonType.Add(UI_DOWN, ButtonType.DPadDown);
            CommandToButtonType.Add(UI_INFO, ButtonType.Y);
            CommandToButtonType.Add(UI_LEFT, ButtonType.DPadLeft);
            CommandToButtonType.Add(UI_MAP_ZOOM_IN, ButtonType.RightTrigger);
            CommandToButtonType.Add(UI_MAP_ZOOM_OUT, ButtonType.LeftTrigger);
            CommandToButtonType.Add(UI_RIGHT, ButtonType.DPadRight);
            CommandToButtonType.Add(UI_SELECT, ButtonType.A);
            CommandToButtonType.Add(UI_UP, ButtonType.DPadUp);
            CommandToButtonType.Add(THRUST, ButtonType.RightTrigger);
            CommandToButtonType.Add(AFTERBURNER, ButtonType.RightBumper);
            CommandToButtonType.Add(DAMPENERS, ButtonType.LeftTrigger);
            CommandToButtonType.Add(MAP, ButtonType.Back);
            CommandToButtonType.Add(PAUSE, ButtonType.Start);
            CommandToButtonType.Add(A, ButtonType.A);
            CommandToButtonType.Add(B, ButtonType.B);
            CommandToButtonType.Add(X, ButtonType.X);
            CommandToButtonType.Add(Y, ButtonType.Y);
            CommandToButtonType.Add(LB_A, ButtonType.LB_A);
            CommandToButtonType.Add(LB_B, ButtonType.LB_B);
            CommandToButtonType.Add(LB_X, ButtonType.LB_X);
            CommandToButtonType.Add(LB_Y, ButtonType.LB_Y);
            CommandToButtonType.Add(UP, ButtonType.DPadUp);
            CommandToButtonType.Add(DOWN, ButtonType.DPadDown);
            CommandToButtonType.Add(LEFT, ButtonType.DPadLeft);
            CommandToButtonType.Add(RIGHT, ButtonType.DPadRight);
            CommandToButtonType.Add(SAGE, ButtonType.RightStickButton);
            CommandToButtonType.Add(ARCHETYPE, ButtonType.ModRightStickFlick);
            CommandToButtonType.Add(CHAT_ALL, ButtonType.MB5);
            CommandToButtonType.Add(CHAT_TEAM, ButtonType.MB4);
            CommandToButtonType.Add(CHAT_PRIVATE, ButtonType.ECK);
            CommandToButtonType.Add(VOTE_YES, ButtonType.F13);
            CommandToButtonType.Add(VOTE_NO, ButtonType.F14);
            // Must follow the CommandToButtonType entries, because the gamepad descriptions are
            // built by copying them.
            InitCommandToGamepadMapDictionary();

            //buttontype to control name reverse dictionary
            ButtonTypeToUICommand = new Dictionary<ButtonType, string>(ButtonTypeEqualityComparer.Default);
            // A single button-keyed dictionary would throw on the second Add for ButtonType.A,
            // which is both UI_SELECT and the A slot; two dictionaries avoid that.
            ButtonTypeToGameCommand = new Dictionary<ButtonType, string>(ButtonTypeEqualityComparer.Default);
            ButtonTypeToUICommand.Add(ButtonType.B, UI_BACK);
            ButtonTypeToUICommand.Add(ButtonType.DPadDown, UI_DOWN);
            ButtonTypeToUICommand.Add(ButtonType.Y, UI_INFO);
            ButtonTypeToUICommand.Add(ButtonType.DPadLeft, UI_LEFT);
            ButtonTypeToUICommand.Add(ButtonType.RightTrigger, UI_MAP_ZOOM_IN);
            ButtonTypeToUICommand.Add(ButtonType.LeftTrigger, UI_MAP_ZOOM_OUT);
            ButtonTypeToUICommand.Add(ButtonType.DPadRight, UI_RIGHT);
            ButtonTypeToUICommand.Add(ButtonType.A, UI_SELECT);
            ButtonTypeToUICommand.Add(ButtonType.DPadUp, UI_UP);
            ButtonTypeToGameCommand.Add(ButtonType.RightTrigger, THRUST);
            ButtonTypeToGameCommand.Add( ButtonType.RightBumper ,AFTERBURNER);
            ButtonTypeToGameCommand.Add(ButtonType.LeftTrigger, DAMPENERS);
            ButtonTypeToGameCommand.Add(ButtonType.Back, MAP);
            ButtonTypeToGameCommand.Add(ButtonType.Start, PAUSE);
            ButtonTypeToGameCommand.Add(ButtonType.A, A);
            ButtonTypeToGameCommand.Add(ButtonType.B, B);
            ButtonTypeToGameCommand.Add(ButtonType.X, X);
            ButtonTypeToGameCommand.Add(ButtonType.Y, Y);
            ButtonTypeToGameCommand.Add(ButtonType.LB_A, LB_A);
            ButtonTypeToGameCommand.Add(ButtonType.LB_B, LB_B);
            ButtonTypeToGameCommand.Add(ButtonType.LB_X, LB_X);
            ButtonTypeToGameCommand.Add(ButtonType.LB_Y, LB_Y);
            ButtonTypeToGameCommand.Add(ButtonType.DPadUp, UP);
            ButtonTypeToGameCommand.Add(ButtonType.DPadDown, DOWN);
            ButtonTypeToGameCommand.Add(ButtonType.DPadLeft, LEFT);
            ButtonTypeToGameCommand.Add(ButtonType.DPadRight, RIGHT);
            ButtonTypeToGameCommand.Add(ButtonType.RightStickButton, SAGE);
            ButtonTypeToGameCommand.Add(ButtonType.ModRightStickFlick, ARCHETYPE);
            ButtonTypeToGameCommand.Add(ButtonType.MB4, CHAT_TEAM);
            ButtonTypeToGameCommand.Add(ButtonType.MB5, CHAT_ALL);
            ButtonTypeToGameCommand.Add(ButtonType.ECK, CHAT_PRIVATE);
            ButtonTypeToGameCommand.Add(ButtonType.F13, VOTE_YES);
            ButtonTypeToGameCommand.Add(ButtonType.F14, VOTE_NO);

            //mapping dictionaries
            UIMapping = new Dictionary<SKeys, ButtonType>(SKeysEqualityComparer.Default);
            ReverseUIMapping = new Dictionary<ButtonType, SKeys>(ButtonTypeEqualityComparer.Default);
            GameMapping = new Dictionary<SKeys, ButtonType>(SKeysEqualityComparer.Default);
            ReverseGameMapping = new Dictionary<ButtonType, SKeys>(ButtonTypeEqualityComparer.Default);
            ReservedUIMappings = new Dictionary<SKeys,string>(SKeysEqualityComparer.Default);
            ReverseReservedUIMappings = new Dictionary<string,List<SKeys>>();
            ReservedGameMappings = new Dictionary<SKeys,string>(SKeysEqualityComparer.Default);


            // Each reserved key maps to one command, but a command may have several keys: Esc,
            // RCtrl and MB4 all mean UI_BACK.
            ReservedUIMappings.Add(SKeys.LMB, UI_SELECT);
            ReservedUIMappings.Add(SKeys.RMB, UI_INFO);
            ReservedUIMappings.Add(SKeys.MB4, UI_BACK);
            ReservedUIMappings.Add(SKeys.Up, UI_UP);
            ReservedUIMappings.Add(SKeys.Down, UI_DOWN);
            ReservedUIMappings.Add(SKeys.Left, UI_LEFT);
            ReservedUIMappings.Add(SKeys.Right, UI_RIGHT);
            ReservedUIMappings.Add(SKeys.Esc, UI_BACK);
            ReservedUIMappings.Add(SKeys.Entr, UI_SELECT);
            ReservedUIMappings.Add(SKeys.RShft, UI_INFO);
            ReservedUIMappings.Add(SKeys.RCtrl, UI_BACK);
            // Inverts ReservedUIMappings, creating each command's list on its first key and
            // appending after that.
            foreach (var skey in ReservedUIMappings.Keys)
            {
                if (!ReverseReservedUIMappings.ContainsKey(ReservedUIMappings[skey]))
                {
                    ReverseReservedUIMappings.Add(ReservedUIMappings[skey], new List<SKeys>());
                }

                ReverseReservedUIMappings[ReservedUIMappings[skey]].Add(skey);
            }

            // The subscription rebuilds the bound-key tables on every later option change; the
            // direct call fills them now.
            OptionsManager.OptionsChanged += RefreshMappings;
            RefreshMappings();
        }

        /// <summary>
        /// Clears and rebuilds both bound-key tables and their reverses from the "Key Binds"
        /// strings. A bound name that is not an SKeys name throws KeyNotFoundException, and two
        /// commands of one group bound to the same key make Add throw ArgumentException.
        /// </summary>
        public static void RefreshMappings()
        {
            UIMapping.Clear();
            ReverseUIMapping.Clear();
            GameMapping.Clear();
            ReverseGameMapping.Clear();


            foreach (var key in OptionsManager.Strings["Key Binds"].Keys)
            {
                if (CommandToButtonType.ContainsKey(key))
                {
                    // "Thrust" has first word "Thrust" and goes to GameMapping; "UI - Select" goes
                    // to UIMapping. "UI - Scroll Up" never reaches here because it has no
                    // ButtonType.
                    if (key.Split(' ')[0] == "UI")
                    {
                        UIMapping.Add(StringToSKey[OptionsManager.Strings["Key Binds"][key]], CommandToButtonType[key]);
                    }
                    else
                    {
                        GameMapping.Add(StringToSKey[OptionsManager.Strings["Key Binds"][key]], CommandToButtonType[key]);
                    }
                }
            }

            // Each group's commands all have distinct button types, so every button appears at
            // most once and these Adds cannot collide.
            foreach (var key in UIMapping.Keys)
            {
                ReverseUIMapping.Add(UIMapping[key], key);
            }

            foreach (var key in GameMapping.Keys)
            {
                ReverseGameMapping.Add(GameMapping[key], key);
            }
        }



        /// <summary>
        /// Builds the text shown for each command on a gamepad, the HUD short labels and the key
        /// display symbols.
        /// </summary>
        static void InitCommandToGamepadMapDictionary()
        {
            CommandToGamepadMap = new Dictionary<string, string>();
            foreach (var key in CommandToButtonType.Keys)
            {
                // Default description is the ButtonType's enum name as text.
                CommandToGamepadMap.Add(key, CommandToButtonType[key].ToString());
            }
            CommandToGamepadMap.Add(TURN_LEFT, "Left Stick - Left");
            CommandToGamepadMap.Add(TURN_RIGHT, "Left Stick - Right");
            // ARCHETYPE was already added by the loop above, so the indexer overwrites it where
            // Add would throw.
            CommandToGamepadMap[ARCHETYPE] = "Flick the Right Stick";
            CommandToGamepadMap.Add(TARGET, "Hold LB and Flick the Right Stick");

            CommandToSpecialKeyMap = new Dictionary<string, string>();

            // Short gamepad labels for the HUD; only these six commands have one.
            CommandToGamepadMapHUD = new Dictionary<string, string>();
            CommandToGamepadMapHUD.Add(ARCHETYPE, "FRS");
            CommandToGamepadMapHUD.Add(SAGE, "RS");
            CommandToGamepadMapHUD.Add(UP, "^");
            CommandToGamepadMapHUD.Add(DOWN, "v");
            CommandToGamepadMapHUD.Add(LEFT, "<");
            CommandToGamepadMapHUD.Add(RIGHT, ">");

            CommandToSpecialKeyMapHUD = new Dictionary<string, string>();
            CommandToSpecialKeyMapHUD.Add(ARCHETYPE, "FM");

            // Maps symbol and digit keys to the character printed on them for display.
            SKeyToSpecialString = new Dictionary<SKeys, string>(SKeysEqualityComparer.Default);
            SKeyToSpecialString.Add(SKeys.Semicolon, ";");
            SKeyToSpecialString.Add(SKeys.Question, "?");
            SKeyToSpecialString.Add(SKeys.Quotes, "\"");
            SKeyToSpecialString.Add(SKeys.Tilde, "~");
            SKeyToSpecialString.Add(SKeys.Period, ".");
            SKeyToSpecialString.Add(SKeys.OpenBrackets, "[");
            SKeyToSpecialString.Add(SKeys.CloseBrackets, "]");
            SKeyToSpecialString.Add(SKeys.Pipe,"|");
            SKeyToSpecialString.Add(SKeys.Plus, "+");
            SKeyToSpecialString.Add(SKeys.Minus, "-");
            SKeyToSpecialString.Add(SKeys.Comma, ",");
            SKeyToSpecialString.Add(SKeys.D0, "0");
            SKeyToSpecialString.Add(SKeys.D1, "1");
            SKeyToSpecialString.Add(SKeys.D2, "2");
            SKeyToSpecialString.Add(SKeys.D3, "3");
            SKeyToSpecialString.Add(SKeys.D4, "4");
            SKeyToSpecialString.Add(SKeys.D5, "5");
            SKeyToSpecialString.Add(SKeys.D6, "6");
            SKeyToSpecialString.Add(SKeys.D7, "7");
            SKeyToSpecialString.Add(SKeys.D8, "8");
            SKeyToSpecialString.Add(SKeys.D9, "9");
        }
        /// <summary>
        /// The Conditional attribute removes every call to this method from builds without DEBUG
        /// defined; it collects the Keys values missing from KeysEnum into a local list.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void GetKeysIgnoredBySKeys()
        {
            List<Keys> keys = SEnum.GetValues(typeof(Keys)).Cast<Keys>().ToList();
            List<Keys> list = new List<Keys>();

            for (int i = 0; i < keys.Count; ++i)
            {
                if (!(KeysEnum.Contains(keys[i])))
                {
                    list.Add(keys[i]);
                }
            }
        }
        #endregion Initializers
        #region Updaters
        /// <summary>
        /// Samples input once per frame. RemapTriggersAndSticks and RemapButtons read the deltas
        /// and key states it sets, so it should run before them in a frame. While the window is
        /// inactive nothing is sampled or advanced, and only WasActive changes.
        /// </summary>
        public static void Update()
        {
            if (ClientManager.Game.IsActive)
            {
                Rectangle clientRec = ClientManager.Game.Window.ClientBounds;
                // Centre in client coordinates: a 1280 by 720 window gives (640, 360).
                Point center = new Point(clientRec.Width / 2, clientRec.Height / 2);
                if (!WasActive)
                {
                    Microsoft.Xna.Framework.Input.Mouse.SetPosition(center.X, center.Y);
                }

                KeyboardState = Keyboard.GetState();//current state
                MouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
                Keys key;
                SKeys skey;
                for (int i = 0; i < KeysEnum.Count; ++i)
                {
                    key = KeysEnum[i];
                    // SKeys shares the integer values of Keys, and KeysEnum holds only values
                    // whose integer is also an SKeys value, so the cast names the same key.
                    skey = (SKeys)key;
                    // Each wrapper gets this frame's state and last frame's state, so it can tell
                    // a new press from a hold.
                    KeyStates[skey].Update(KeyboardState.IsKeyDown(key) ? ButtonState.Pressed : ButtonState.Released,
                                            KeyboardLastState.IsKeyDown(key) ? ButtonState.Pressed : ButtonState.Released);
                }

                // Mouse buttons are not in Keys, so they are fed from MouseState separately.
                KeyStates[SKeys.LMB].Update(MouseState.LeftButton, MouseLastState.LeftButton);
                KeyStates[SKeys.RMB].Update(MouseState.RightButton, MouseLastState.RightButton);
                KeyStates[SKeys.MMB].Update(MouseState.MiddleButton, MouseLastState.MiddleButton);
                KeyStates[SKeys.MB4].Update(MouseState.XButton1, MouseLastState.XButton1);
                KeyStates[SKeys.MB5].Update(MouseState.XButton2, MouseLastState.XButton2);
                // Cursor at (650, 350) with centre (640, 360) gives (10, 10): right and up are
                // positive.
                MouseDelta = new Vector2(MouseState.X - center.X, center.Y - MouseState.Y);
                // A wheel difference of 120 with TS at 1 gives 1.5; with TS at 4 the divisor is 2
                // and the result is 0.75.
                MouseWheelDelta = (MouseState.ScrollWheelValue - MouseLastState.ScrollWheelValue) * MOUSE_WHEEL_SENSE / (float)Math.Sqrt(ClientManager.TS);

                // Re-centring after the read keeps the next frame's delta relative to the centre,
                // and keeps the cursor inside the window while the game is active.
                Microsoft.Xna.Framework.Input.Mouse.SetPosition(center.X, center.Y);
                
                // Stored only after all comparisons, so next frame's wrappers see this frame as
                // the previous state.
                KeyboardLastState = KeyboardState;
                MouseLastState = MouseState;
                WasActive = true;
            }
            else
            {
                WasActive = false;
            }
        }

        /// <summary>
        /// Fills the triggers and sticks of the keyboard-and-mouse wrapper only, and only while the
        /// window is active. With primary focus it drives triggers from THRUST and DAMPENERS and
        /// the sticks from steering or mouse; otherwise it turns the mouse, wheel and keys into
        /// menu navigation.
        /// </summary>
        public static void RemapTriggersAndSticks(GamepadWrapper gamepad)
        {
            if (gamepad.Index != SPlayerIndex.KeyboardAndMouse)
            {
                return;
            }
            if (!ClientManager.Game.IsActive)
            {
                return;
            }
            if (InputManager.PrimaryControllerHasFocus)
            {
                gamepad.Triggers.Right = GetKey(THRUST).ToFloat();
                gamepad.Triggers.Left = GetKey(DAMPENERS).ToFloat();
                // Without twin-stick rotation, turn keys steer through the ramped Rotation value;
                // with it, the mouse aim offset sets the whole left stick.
                if (!gamepad.TwinStickRotation)
                {
                    CalculateSteerRotation();
                    gamepad.ThumbSticks.Left.X = Rotation;
                    
                }
                else
                {
                    SetDirectRotation(gamepad);
                }
                // The mouse moves the right stick unless twin-stick mode is on and the modifier is
                // held, in which case SetDirectRotation has used the mouse for aiming.
                if (!gamepad.TwinStickRotation || GetKey(ARCHETYPE_MOD).WrapperState == ButtonWrapperState.Released)
                {
                    // Clamped to [-1, 1] before the 7.5 factor, so in twin-stick mode values reach
                    // 7.5. MouseDelta (20, 0) with sensitivity 0.004 and TS 1 gives 0.08, or 0.6
                    // in twin-stick mode.
                    gamepad.ThumbSticks.Right = Vector2.Clamp(MouseDelta * OptionsManager.Numbers["Game"][MOUSE_SENSE] / ClientManager.TS, new Vector2(-1, -1), new Vector2(1, 1)) * (gamepad.TwinStickRotation ? 7.5f : 1);
                }
            }
            else
            {
                //Ok so this will attempt to isolate the keyboardmouse controller to act like a menu controller.
                //This is for multi controller compatibility.
                gamepad.ThumbSticks.Left = MouseDelta * OptionsManager.Numbers["Game"][UI_MOUSE_SENSE];
                // Scroll combines the scroll keys, the wheel and, below, the held-button ramp, all
                // added into right stick Y.
                gamepad.ThumbSticks.Right.Y = GetKey(UI_SCROLL_UP).ToFloat() - GetKey(UI_SCROLL_DOWN).ToFloat();
                gamepad.ThumbSticks.Right.Y += MouseWheelDelta;
                gamepad.Triggers.Right = GetKey(UI_MAP_ZOOM_IN).ToFloat();
                gamepad.Triggers.Left = GetKey(UI_MAP_ZOOM_OUT).ToFloat();
                //Add special scrolling logic for UI
                if (gamepad.Buttons.Up.State != ButtonWrapperState.Released)
                {
                    // This counts time while the button is not Released and resets it otherwise, so it
                    // measures time spent held.
                    UpPressTime += ClientManager.GameTimeSeconds;
                }
                else
                {
                    UpPressTime = 0;
                }
                if (gamepad.Buttons.Down.State != ButtonWrapperState.Released)
                {
                    DownPressTime += ClientManager.GameTimeSeconds;
                }
                else
                {
                    DownPressTime = 0;
                }
                // Held 1.0 s: (1.0 - 0.25) / 1.5 = 0.5, so 0.5 is added; from 1.75 s on the ramp
                // stays at 1.
                if (UpPressTime > PressThreshold)
                {
                    gamepad.ThumbSticks.Right.Y += (float)Math.Pow(Math.Min(1, ((UpPressTime - PressThreshold) / PressAccel)), PressPower);
                }
                if (DownPressTime > PressThreshold)
                {
                    gamepad.ThumbSticks.Right.Y -= (float)Math.Pow(Math.Min(1, ((DownPressTime - PressThreshold) / PressAccel)), PressPower);
                }
            }
        }

        /// <summary>
        /// Writes key states into the keyboard-and-mouse wrapper's buttons, only while the window
        /// is active. With primary focus each bound game key drives its button; otherwise bound UI
        /// keys come first, followed by fixed fallback keys.
        /// </summary>
        public static void RemapButtons(GamepadWrapper gamepad)
        {
            if (gamepad.Index != SPlayerIndex.KeyboardAndMouse)
            {
                return;
            }
            if (!ClientManager.Game.IsActive)
            {
                return;
            }
            var buttons = gamepad.Buttons.ButtonArray;
            if (InputManager.PrimaryControllerHasFocus)
            {
                foreach (var skey in GameMapping.Keys)
                {
                    // Indexes ButtonArray by the ButtonType's integer value, which relies on the
                    // array being ordered by those values.
                    var b = buttons[(int)GameMapping[skey]];
                    KeyStates[skey].MapToButtonWrapper(b);
                }
                //Targetting Logic
                DoTargetingLogic(gamepad);
            }
            else
            {
                //DEFAULT BEHAVIOR (Continue to use s keys for controls that dont interfere with default behaviors
                //Important
                //A (default)
                //X
                //Select (Enter)
                //Exit (ESC and Right Click)
                if (!IgnoreAllButMouseUIDefaults)
                {
                    foreach (var skey in UIMapping.Keys)
                    {
                        var b = buttons[(int)UIMapping[skey]];
                        KeyStates[skey].MapToButtonWrapper(b);
                    }
                }
                //Left click is always the default behavior for select
                if (GetKey(UI_SELECT).WrapperState == ButtonWrapperState.Released)
                {
                    KeyStates[SKeys.LMB].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_SELECT]]);
                }
                if (GetKey(UI_INFO).WrapperState == ButtonWrapperState.Released)
                {
                    KeyStates[SKeys.RMB].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_INFO]]);
                }
                if (GetKey(UI_BACK).WrapperState == ButtonWrapperState.Released)
                {
                    KeyStates[SKeys.MB4].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_BACK]]);
                }


                if (!IgnoreAllButMouseUIDefaults)
                {
                    //Enter button is always the default behavior for select
                    if (GetKey(UI_SELECT).WrapperState == ButtonWrapperState.Released &&
                        KeyStates[SKeys.LMB].WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.Entr].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_SELECT]]);
                    }
                    //Left ESC is always default behavior for back
                    if (GetKey(UI_BACK).WrapperState == ButtonWrapperState.Released &&
                        KeyStates[SKeys.MB4].WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.Esc].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_BACK]]);
                    }
                    //RCtrl
                    if (GetKey(UI_BACK).WrapperState == ButtonWrapperState.Released &&
                        KeyStates[SKeys.MB4].WrapperState == ButtonWrapperState.Released &&
                        KeyStates[SKeys.Esc].WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.RCtrl].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_BACK]]);
                    }
                    //Up
                    if (GetKey(UI_UP).WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.Up].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_UP]]);
                    }
                    //Down
                    if (GetKey(UI_DOWN).WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.Down].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_DOWN]]);
                    }
                    //Left
                    if (GetKey(UI_LEFT).WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.Left].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_LEFT]]);
                    }
                    //Right
                    if (GetKey(UI_RIGHT).WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.Right].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_RIGHT]]);
                    }
                    //RShft
                    if (GetKey(UI_INFO).WrapperState == ButtonWrapperState.Released &&
                        KeyStates[SKeys.Q].WrapperState == ButtonWrapperState.Released &&
                        KeyStates[SKeys.RMB].WrapperState == ButtonWrapperState.Released)
                    {
                        KeyStates[SKeys.RShft].MapToButtonWrapper(buttons[(int)CommandToButtonType[UI_INFO]]);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Does nothing without a local ship. For the primary controller the flick direction comes
        /// from the ship's facing, with Y negated; for the secondary controller on a duo ship it is
        /// the turret angle as (cos, sin), so angle 0 gives (1, 0) and pi/2 gives (0, 1).
        /// </summary>
        private static void DoTargetingLogic(GamepadWrapper gamepad)
        {
            if (ClientManager.LocalShip != null)
            {
                var targetKey = GetKey(TARGET);
                if (gamepad == InputManager.PrimaryController)
                {
                    gamepad.Buttons.ModRightStickFlick.Direction.X = ClientManager.LocalShip.SimulationState.FaceDirection.X;
                    gamepad.Buttons.ModRightStickFlick.Direction.Y = -ClientManager.LocalShip.SimulationState.FaceDirection.Y;
                    targetKey.MapToButtonWrapper(gamepad.Buttons.ModRightStickFlick);
                }
                else if (gamepad == InputManager.SecondaryController && ClientManager.LocalShip is PlayerShipDuo)
                {
                    PlayerShipDuo duo = ClientManager.LocalShip as PlayerShipDuo;
                    gamepad.Buttons.RightStickFlick.Direction.X = (float)Math.Cos(duo.SimulationTurret.Rotation);
                    gamepad.Buttons.RightStickFlick.Direction.Y = (float)Math.Sin(duo.SimulationTurret.Rotation);
                    targetKey.MapToButtonWrapper(gamepad.Buttons.RightStickFlick);
                }
            }
        }


        /// <summary>
        /// We are only messing with the primary controller.
        /// </summary>
        private static void CalculateSteerRotation()
        {
            // When the current and target signs differ, including when either is zero, Rotation
            // jumps to the target sign times the acceleration; otherwise it grows by dest * accel
            // * TS and is clamped to [-1, 1]. With accel 1/9 and TS 1, holding right gives 0.111,
            // then 0.222, and reaches 1 on the ninth frame. Releasing gives dest 0, which resets
            // Rotation to 0 at once, and holding both turn keys does the same.
            float right = Rotation;
            float dest = GetKey(TURN_RIGHT).ToFloat() - GetKey(TURN_LEFT).ToFloat();
            if (Math.Sign(right) != Math.Sign(dest))
            {
                Rotation = Math.Sign(dest) * OptionsManager.Numbers["Game"][ROTATION_ACCEL];
            }
            else
            {
                Rotation += dest * OptionsManager.Numbers["Game"][ROTATION_ACCEL] * ClientManager.TS;
                Rotation = MathHelper.Clamp(Rotation,-1, 1);
            }
        }
        /// <summary>
        /// We are only messing with the primary controller.
        /// </summary>
        /// <param name="gamepad"></param>
        private static void SetDirectRotation(GamepadWrapper gamepad)
        {
            // Moves the ship's stored aim offset with the mouse while the modifier is held, then
            // points the left stick along that offset whether the modifier is held or not.
            if (ClientManager.LocalShip != null)
            {
                //If the game archetype_mod button is not released we need hard mouse aim other wise we treat the screen like a giant gesture pad
                if (GetKey(ARCHETYPE_MOD).WrapperState != ButtonWrapperState.Released)
                {
                    // Locked mode (HUD visible and aim mode not "Gesture") keeps the aim point
                    // inside the camera view and the MaxMouseDistance radius. Gesture mode boosts
                    // motion against the current offset and uses a radius of 150.
                    bool lockInterface = HudMainScreen.Alpha > 0 && OptionsManager.Strings["Game"]["Aim Mode"] != "Gesture";
                    Vector2 deltaPos = MouseDelta * DIRECT_MOUSE_SENSE_MODIFIER;
                    // Undoes the Y flip made in Update, giving the delta screen-style Y again.
                    deltaPos.Y *= -1;
                    if (!lockInterface)
                    {
                        // Moving exactly opposite the offset: the dot product is -1 and negates to
                        // 1, (1 + 1) * 0.5 = 1, 1 to the 12th is 1, and the lerp gives 6. Moving
                        // at a right angle gives 0.5 to the 12th, about 0.00024, which barely
                        // changes the delta, and moving the same way gives 0, so only
                        // near-reversals are amplified.
                        float totalDif = -Vector2.Dot(SVector2.Normalize(ClientManager.LocalShip.MouseAimOffset), SVector2.Normalize(deltaPos));
                        totalDif = (totalDif + 1) * .5f;
                        totalDif = MathHelper.Lerp(1, 6, (float)Math.Pow(totalDif, 12));
                        deltaPos *= totalDif;
                    }
                    ClientManager.LocalShip.MouseAimOffset += deltaPos * OptionsManager.Numbers["Game"][MOUSE_SENSE];

                    Vector2 newOffset = ClientManager.LocalShip.MouseAimOffset + ClientManager.LocalShip.Position2D;
                    Vector2 result = new Vector2();
                    if (lockInterface)
                    {
                        result = MathUtil.FindPointInCircleClosestToPoint(MathUtil.ClampPointInCamera(newOffset, CameraManager.ActiveCamera), ClientManager.LocalShip.Position2D, OptionsManager.Numbers["Game"][MaxMouseDistance]);
                    }
                    else
                    {
                        result = MathUtil.FindPointInCircleClosestToPoint(newOffset, ClientManager.LocalShip.Position2D, 150f);
                    }
                    // The offset is replaced only when the limited point is more than one unit
                    // from the unlimited one, measured by squared length.
                    if ((result - newOffset).LengthSquared() > 1)
                    {
                        ClientManager.LocalShip.MouseAimOffset = result - ClientManager.LocalShip.Position2D;
                    }
                }
                

                // Normalizing a zero offset gives NaN in XNA, so a zero offset leaves the stick
                // centred. Y is negated to match the stick's up-positive convention.
                gamepad.ThumbSticks.Left = ClientManager.LocalShip.MouseAimOffset == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(ClientManager.LocalShip.MouseAimOffset);
                gamepad.ThumbSticks.Left.Y *= -1;

            }
            else
            {
                // Without a local ship the stick is centred.
                gamepad.ThumbSticks.Left = Vector2.Zero;
            }
        }
        #endregion Updaters

        #region Helpers
        /// <summary>
        /// Throws KeyNotFoundException if the command has no "Key Binds" entry or its bound string
        /// is not an SKeys name.
        /// </summary>
        static SKeys GetSKey(string command)
        {
            return StringToSKey[OptionsManager.Strings["Key Binds"][command]];
        }
        /// <summary>
        /// Builds menu text for a command. A bound command shows its key name, or its symbol for
        /// keys in SKeyToSpecialString. An unbound command falls back to CommandToSpecialKeyMap,
        /// then the ARCHETYPE wording, then "N/A". When ARCHETYPE_MOD itself is unbound and not in
        /// the special map, the twin-stick text becomes "Hold [N/A] and Flick the Mouse".
        /// </summary>
        public static string GetKeyMapFromCommand(string command)
        {
            if (OptionsManager.Strings["Key Binds"].ContainsKey(command))
            {
                var map = OptionsManager.Strings["Key Binds"][command];
                if (SKeyToSpecialString.ContainsKey(StringToSKey[map]))
                {
                    return SKeyToSpecialString[StringToSKey[map]];
                }
                return map;
            }
            else
            {
                if (CommandToSpecialKeyMap.ContainsKey(command))
                {
                    return CommandToSpecialKeyMap[command];
                }
                else if(command == ARCHETYPE)
                {
                    if (InputManager.PrimaryController.TwinStickRotation)
                    {
                        return ("Hold [" + GetKeyMapFromCommand(ARCHETYPE_MOD) + "] and Flick the Mouse");
                    }
                    else
                    {
                        return ("Flick the Mouse");
                    }
                }
                else
	            {
                    return "N/A";
                }
            }
        }
        /// <summary>
        /// Same lookup as GetKeyMapFromCommand for bound commands. Unbound ones try the HUD labels,
        /// then CommandToSpecialKeyMap through its indexer, which throws KeyNotFoundException for a
        /// command in neither.
        /// </summary>
        public static string GetKeyMapHUDFromCommand(string command)
        {
            if (OptionsManager.Strings["Key Binds"].ContainsKey(command))
            {
                var map = OptionsManager.Strings["Key Binds"][command];
                SKeys key = StringToSKey[map];
                if (SKeyToSpecialString.ContainsKey(key))
                {
                    return SKeyToSpecialString[key];
                }
                return map;
            }
            else
            {
                if (CommandToSpecialKeyMapHUD.ContainsKey(command))
                {
                    return CommandToSpecialKeyMapHUD[command];
                }
                else
                {
                    return CommandToSpecialKeyMap[command];
                }
            }
        }
        /// <summary>
        /// Returns the live wrapper for the key bound to a command, so its state reflects the
        /// latest Update; failure cases follow GetSKey.
        /// </summary>
        public static KeyWrapper GetKey(string command)
        {
            return KeyStates[GetSKey(command)];
        }
        #endregion Helpers

        /// <summary>
        /// This function is used when you want to "listen" for ALL keys being typed by the user. Each keystroke is denoted by their actual literal values. 
        /// Ex. Keys.S typed with Shift would yield 'S', however typed without shift would yield 's'. Use this function when you want to make your text entry be not bounded by only SKeys.
        /// </summary>
        /// <param name="typeLogic"></param>
        public static void AddKeyTypedLogic(Action<char> typeLogic)
        {
            // The window's text input handler is installed only for the first listener, and
            // RemoveKeyTypedLogic removes it when the last listener is gone. Because of that, adds
            // and removes must be paired with the same delegate.
            if (Filter == null)
            {
                BeginFilteringType();
            }
            KeyTyped += typeLogic;
        }

        /// <summary>
        /// Removes the text entry logic, and if no more text entries exists globally after this removal, then the KeyFilter text input handler is released and all job are balanced.
        /// </summary>
        /// <param name="typeLogic"></param>
        public static void RemoveKeyTypedLogic(Action<char> typeLogic)
        {
            // Removing a delegate that was never added still reaches EndFilteringType if the list
            // is empty, and it then removes a handler that is not installed, which does nothing.
            KeyTyped -= typeLogic;
            if (KeyTyped == null)
            {
                EndFilteringType();
            }
        }

        /// <summary>
        /// True only when a UI controller exists and it is the keyboard-and-mouse one.
        /// </summary>
        public static bool IsUIController()
        {
            if (InputManager.UIController != null && InputManager.UIController.Index == SPlayerIndex.KeyboardAndMouse)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unbound keys give the text "Command Not Found" instead of throwing; GetUICommandFromKey
        /// below does the same for UI bindings.
        /// </summary>
        public static string GetGameCommandFromKey(SKeys key)
        {
            if (GameMapping.ContainsKey(key))
            {
                return ButtonTypeToGameCommand[GameMapping[key]];
            }
            return "Command Not Found";
        }
        public static string GetUICommandFromKey(SKeys key)
        {
            if (UIMapping.ContainsKey(key))
            {
                return ButtonTypeToUICommand[UIMapping[key]];
            }
            return "Command Not Found";
        }

        /// <summary>
        /// Centres the cursor with the same client-bounds arithmetic Update uses.
        /// </summary>
        public static void ResetMousePostion()
        {
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(ClientManager.Game.Window.ClientBounds.Width / 2, ClientManager.Game.Window.ClientBounds.Height / 2);
        }
        /// <summary>
        /// Pulls in key chord information, ie shift+seven = '&' as opposed to Q+seven = '/', which the keyboard state alone
        /// cannot give: the window's TextInput event carries each typed character with its chord already applied.
        /// </summary>
        static void BeginFilteringType()
        {
            Filter = new KeyFilter();
            // OnTextInput is a static method, so the same handler is named here and in
            // EndFilteringType, which is what lets the removal there detach it.
            ClientManager.Game.Window.TextInput += KeyFilter.OnTextInput;
        }
        static void EndFilteringType()
        {
            ClientManager.Game.Window.TextInput -= KeyFilter.OnTextInput;
            Filter = null;
        }

        //Marks that text entry is being listened for; the window's text input is passed on only while it exists
        public class KeyFilter
        {
            /// <summary>
            /// Passes each typed character, with its chord already applied by the window, to every
            /// KeyTyped listener; the null check skips the call when none are attached.
            /// </summary>
            public static void OnTextInput(object sender, TextInputEventArgs e)
            {
                if (KeyTyped != null)
                {
                    KeyTyped(e.Character);
                }
            }
        }
    }
}
