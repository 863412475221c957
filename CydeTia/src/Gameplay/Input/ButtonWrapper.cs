/*
 * Tracks one button from update to update, turning raw Current and Previous states into one-update
 * edge flags, press and release times, and a State. Update never writes Current, so it has to be
 * set before each call; Update copies it into Previous at the end. When a modifier is held and a
 * ModifierButton is linked, changes can be routed into ModifierButton.State while this button
 * reports Released. WasPressedAsModifier keeps that routing until release. IgnoreTillRelease
 * silences a non-keyboard button until it reads released.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Input
{
    public class ButtonWrapper
    {
        public ButtonType Type;
        public ButtonState Current;
        public ButtonState Previous;
        public int JustPressed;
        public int JustReleased;
        public float TimeAtPress;
        public float TimeAtRelease;
        public Vector2 Direction;
        public string Name;

        public ButtonWrapperState State = ButtonWrapperState.Released;

        public ButtonWrapper ModifierButton = null;
        public bool WasPressedAsModifier = false;
        public bool IgnoreTillRelease = false;
        public bool IsBindable = true;

        public ButtonWrapper(ButtonType type)
        {
            this.Type = type;
            this.Current = ButtonState.Released;
            this.Previous = ButtonState.Released;
            this.JustPressed = 0;
            this.JustReleased = 0;
            // Until the first release, TimeHeld is float.MaxValue minus the press time.
            this.TimeAtRelease = float.MaxValue;
            this.Name = type.ToString();
        }

        public virtual void Update(GamepadWrapper gamepad, bool modifierPressed)
        {
            // The edge flags are cleared on every call, so each lasts exactly one Update.
            JustPressed = 0;
            JustReleased = 0;

            // Applies only to gamepads. Resetting Previous once the button reads released keeps
            // that release from counting as an edge, so the next press is fresh.
            if (IgnoreTillRelease && gamepad.Index != SPlayerIndex.KeyboardAndMouse)
            {
                State = ButtonWrapperState.Released;
                if (ModifierButton != null)
                    ModifierButton.State = ButtonWrapperState.Released;
                if (Current == ButtonState.Released)
                {
                    Previous = ButtonState.Released;
                    IgnoreTillRelease = false;
                }
                return;
            }

            // Normal path: no modifier is held, no button is linked, or this button currently
            // reads Released, and no press is being routed as a modifier press.
            if ((modifierPressed == false || ModifierButton == null || State == ButtonWrapperState.Released) && WasPressedAsModifier == false)
            {
                if (ModifierButton != null)
                    ModifierButton.State = ButtonWrapperState.Released;

                if (Current == ButtonState.Pressed && Previous == ButtonState.Released)
                {
                    JustPressed = 1;
                    TimeAtPress = ClientManager.TotalGameTimeSeconds;
                }
                else if (Current == ButtonState.Released && Previous == ButtonState.Pressed)
                {
                    JustReleased = 1;
                    TimeAtRelease = ClientManager.TotalGameTimeSeconds;
                }

                if (JustPressed == 1)
                    State = ButtonWrapperState.JustPressed;
                else if (JustReleased == 1)
                    State = ButtonWrapperState.JustReleased;
                else if (Current == ButtonState.Pressed)
                    State = ButtonWrapperState.Pressed;
                else
                    State = ButtonWrapperState.Released;
            }
            else if (modifierPressed == true && State != ButtonWrapperState.Released || WasPressedAsModifier == true)
            {
                // While routed, this button always reads Released; its transitions are written
                // into ModifierButton.State instead.
                State = ButtonWrapperState.Released;
                if (Current == ButtonState.Pressed && Previous == ButtonState.Released)
                {
                    JustPressed = 1;
                    TimeAtPress = ClientManager.TotalGameTimeSeconds;
                }
                else if (Current == ButtonState.Released && Previous == ButtonState.Pressed)
                {
                    JustReleased = 1;
                    TimeAtRelease = ClientManager.TotalGameTimeSeconds;
                }

                if (JustPressed == 1)
                {
                    ModifierButton.State = ButtonWrapperState.JustPressed;
                    // Keeps later updates on this routed path until release, even if the modifier
                    // is let go.
                    WasPressedAsModifier = true;
                }
                else if (JustReleased == 1)
                {
                    ModifierButton.State = ButtonWrapperState.JustReleased;
                    WasPressedAsModifier = false;
                }
                else if (Current == ButtonState.Pressed)
                    ModifierButton.State = ButtonWrapperState.Pressed;
                else
                    ModifierButton.State = ButtonWrapperState.Released;
            }

            // Stored last, so the next call finds its edges against this update's reading.
            Previous = Current;
        }

        /// <summary>
        /// Example: a press at 10 and a release at 12.5 give 2.5. While the button is held after an
        /// earlier release, the press time is later, so the result is negative.
        /// </summary>
        public float TimeHeld { get { return TimeAtRelease - TimeAtPress; } }
    }
}
