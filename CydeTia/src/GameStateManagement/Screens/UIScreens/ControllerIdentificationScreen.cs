/*
 * Shows a full-screen prompt and waits for the player's first input, then makes the device that
 * sent it the game's controller. Gamepads are polled each frame in HandleInput, while the keyboard
 * reports through an event that Load subscribes and Unload removes. Whichever path fires first
 * assigns that device as primary, secondary and UI controller, sets the cursor tool tips for it,
 * writes its index into the "Game"/"Primary Control" option and sets ControllerFound. Update then
 * starts the exit transition, but only once a storage device is also connected.
 */
using System;
using System.Linq;

using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Util;

using Microsoft.Xna.Framework;
using CydeTia.Util.DataStructures;
using CydeTia.Audio;

namespace CydeTia.GameStateManagement.Screens.UIScreens {
    public class ControllerIdentificationScreen : UIGameScreen {
        #region Public Fields

        /// <summary>
        /// Shared latch between HandleInput and KeyPressed: the first device to report input wins,
        /// and after that both ignore further input.
        /// </summary>
        public bool ControllerFound;

        #endregion

        #region Construction and Destruction

        public ControllerIdentificationScreen(string name,
                                              float transitionInDuration,
                                              float transitionOutDuration,
                                              float toForegroundDuration,
                                              float toBackgroundDuration,
                                              ScreenUpdatePriority updatePriority,
                                              ScreenInputPriority inputPriority)
            : base(name,
                   transitionInDuration,
                   transitionOutDuration,
                   toForegroundDuration,
                   toBackgroundDuration,
                   updatePriority,
                   inputPriority, true) {
            // The prompt needs no pointer, and the screen's resources are released when it leaves.
            NeedsCursor = false;
            UnloadOnExit = true;
        }

        #endregion

        #region Abstract Method Implementations

        public override void Load() {
            MainControl = new UICanvas();
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, new UILabel(Alignment.Center, BlendType.Alpha, Fonts.Tahoma_40_Normal_Normal, new Color(255, 255, 255, 220), new Color(255, 255, 255, 220), "[Press Any Button On Preferred Input Device]"));
            base.Load();
            // The keyboard is not polled in HandleInput; its presses reach this screen only
            // through this event, so the subscription must exist while the screen is loaded.
            SKeyboard.KeyPressed += new Action<SKeys>(KeyPressed);
        }

        public override void Unload() {
            base.Unload();
            // A newly built delegate still removes the one added in Load, because delegates
            // compare equal when their target and method match.
            SKeyboard.KeyPressed -= new Action<SKeys>(KeyPressed);

            // The option-change handler is attached only when the screen goes away, so later edits
            // of "Primary Control" are routed to InputManager.
            OptionsManager.StringChanges["Game"]["Primary Control"] += InputManager.PrimaryControllerChange;
        }

        public override void Update() {
            // A found controller alone does not close the screen; the exit waits until
            // StorageManager also reports a connected device.
            if(StorageManager.DeviceConnected && ControllerFound) {
                // Limiting this to the Active state keeps the exit from being started again on
                // each frame while it is already running.
                if(TransitionState == ScreenTransitionState.Active) {
                    OnBeginTransitionExit();
                }
            }
        }

        public override void HandleInput() {
            if(!ControllerFound) {
                foreach(GamepadWrapper wrapper in InputManager.Gamepads.Values) {
                    // The keyboard-and-mouse entry is skipped because KeyPressed covers it; the
                    // break means the first pressed pad in dictionary order is chosen.
                    if(wrapper.Index != SPlayerIndex.KeyboardAndMouse && wrapper.AnyButtonPressed) {
                        InputManager.PrimaryController = wrapper;
                        InputManager.SecondaryController = wrapper;
                        InputManager.UIController = wrapper;
                        UIManager.Cursor.SetToolTips(wrapper.Index);
                        // The option keeps the enum name of the index, not a number.
                        OptionsManager.Strings["Game"]["Primary Control"] = wrapper.Index.ToString();
                        ControllerFound = true;
                        break;
                    }
                }
            }
        }

        public void KeyPressed(SKeys keys) {
            if (!ControllerFound) {
                // Which key was pressed does not matter; any key selects the keyboard-and-mouse
                // entry.
                GamepadWrapper wrapper = InputManager.Gamepads[SPlayerIndex.KeyboardAndMouse];
                InputManager.PrimaryController = wrapper;
                InputManager.SecondaryController = wrapper;
                InputManager.UIController = wrapper;
                UIManager.Cursor.SetToolTips(wrapper.Index);
                OptionsManager.Strings["Game"]["Primary Control"] = wrapper.Index.ToString();
                ControllerFound = true;
            }
        }

        public override void UpdateTransition() {
            // The whole prompt fades with the transition, from invisible at 0 to full alpha at 1.
            MainControl.SetAlphaMultiplier(TransitionPosition);
        }
        #endregion
    }
}
