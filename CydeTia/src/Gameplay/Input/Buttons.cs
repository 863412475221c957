/*
 * Turns one frame of controller input into a fixed array of ButtonWrapper objects, one per
 * ButtonType, with named fields that alias the same wrappers. Each frame, Update copies raw button
 * states, turns the analog triggers into press or release, derives virtual flick buttons from both
 * sticks, then calls each wrapper's own Update with whether LB is held. Face buttons, the D-pad,
 * the right stick button and Start are linked to LB_ wrappers as ModifierButton. The left-stick
 * flick behaves as a timed repeat on a gamepad and as a distance accumulator on keyboard and
 * mouse.
 */
using System;

using CydeTia.Gameplay.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CydeTia.Util;

namespace CydeTia.Gameplay.Input
{
    public class Buttons
    {
        #region Constants
        /// <summary>
        /// Compared with the squared stick length, so the stick must reach a magnitude of about
        /// 0.707 (sqrt 0.5) to flick.
        /// </summary>
        private const float RSFlickThresholdMagnitude = 0.5f;
        /// <summary>
        /// Also compared with a squared length; 0.030625 is 0.175 squared, so the left stick must
        /// be pushed about 0.175 to count.
        /// </summary>
        private const float LSFlickThreshold = 0.030624999f;
        /// <summary>
        /// Scales stick magnitude into the target flick rate: full deflection 1.0 gives a target of
        /// 0.2 per unit of ClientManager.TS.
        /// </summary>
        private const float LSFlickTickMultiplier = 0.2f;
        public const float LSFlickTickMultiplierEase = 0.0375f;
        #endregion
        #region Simple Interface Layout
        /// <summary>
        /// Indexed by (int)ButtonType, with length ButtonType.MaxButton.
        /// </summary>
        public ButtonWrapper[] ButtonArray;

        public ButtonWrapper A;
        public ButtonWrapper B;
        public ButtonWrapper X;
        public ButtonWrapper Y;
        public ButtonWrapper LB_A;
        public ButtonWrapper LB_B;
        public ButtonWrapper LB_X;
        public ButtonWrapper LB_Y;
        public ButtonWrapper LB_RightStick;
        public ButtonWrapper LB_Up;
        public ButtonWrapper LB_Down;
        public ButtonWrapper LB_Left;
        public ButtonWrapper LB_Right;
        public ButtonWrapper LB_Start;
        public ButtonWrapper LB;
        public ButtonWrapper RB;
        public ButtonWrapper LeftStick;
        public ButtonWrapper RightStick;
        public ButtonWrapper Up;
        public ButtonWrapper Down;
        public ButtonWrapper Left;
        public ButtonWrapper Right;
        public ButtonWrapper Back;
        public ButtonWrapper Start;
        public ButtonWrapper XboxButton;

        public ButtonWrapper LeftTrigger;
        public ButtonWrapper RightTrigger;

        public ButtonWrapper RightStickFlick;
        public ButtonWrapper ModRightStickFlick;

        public ButtonWrapper LeftStickFlick;
        
        #endregion

        #region Interface Stuff

        /// <summary>
        /// Grows by the eased rate times TS while the left stick is held; each time it passes 1,
        /// the flick reads released for that frame and 1 is taken off.
        /// </summary>
        public float LeftStickFlickElapsedInterval = 0.0f;
        /// <summary>
        /// Eased toward the stick-driven target each frame so the repeat rate ramps up instead of
        /// jumping.
        /// </summary>
        float CurrentLeftStickMultiplier;
        #endregion          
        #region Constructors
        public Buttons() 
        {
            // Must run first, because every named field below is read out of ButtonArray.
            InitButtonArray();

            A = ButtonArray[(int)ButtonType.A];
            B = ButtonArray[(int)ButtonType.B];
            X = ButtonArray[(int)ButtonType.X];
            Y = ButtonArray[(int)ButtonType.Y];
            LB_A = ButtonArray[(int)ButtonType.LB_A];
            LB_B = ButtonArray[(int)ButtonType.LB_B];
            LB_X = ButtonArray[(int)ButtonType.LB_X];
            LB_Y = ButtonArray[(int)ButtonType.LB_Y];
            LB_RightStick = ButtonArray[(int)ButtonType.LB_RightStick];
            // A, B, X, Y, LB_A to LB_Y and the four D-pad wrappers keep their default IsBindable;
            // every other named wrapper is set to false.
            LB_RightStick.IsBindable = false;
            LB_Up = ButtonArray[(int)ButtonType.LB_Up];
            LB_Up.IsBindable = false;
            LB_Down = ButtonArray[(int)ButtonType.LB_Down];
            LB_Down.IsBindable = false;
            LB_Left = ButtonArray[(int)ButtonType.LB_Left];
            LB_Left.IsBindable = false;
            LB_Right = ButtonArray[(int)ButtonType.LB_Right];
            LB_Right.IsBindable = false;
            LB_Start = ButtonArray[(int)ButtonType.LB_Start];
            LB_Start.IsBindable = false;

            // Links each face button to its LB_ variant as ModifierButton; the LB_ wrappers get no
            // Current from the gamepad in Update.
            A.ModifierButton = LB_A;
            B.ModifierButton = LB_B;
            X.ModifierButton = LB_X;
            Y.ModifierButton = LB_Y;

            LB = ButtonArray[(int)ButtonType.LeftBumper];
            LB.IsBindable = false;
            RB = ButtonArray[(int)ButtonType.RightBumper];
            RB.IsBindable = false;
            LeftStick = ButtonArray[(int)ButtonType.LeftStick];
            LeftStick.IsBindable = false;
            RightStick = ButtonArray[(int)ButtonType.RightStickButton];
            RightStick.IsBindable = false;
            RightStick.ModifierButton = LB_RightStick;
            Up = ButtonArray[(int)ButtonType.DPadUp];
            Down = ButtonArray[(int)ButtonType.DPadDown];
            Left = ButtonArray[(int)ButtonType.DPadLeft];
            Right = ButtonArray[(int)ButtonType.DPadRight];
            Up.ModifierButton = LB_Up;
            Down.ModifierButton = LB_Down;
            Left.ModifierButton = LB_Left;
            Right.ModifierButton = LB_Right;
            Back = ButtonArray[(int)ButtonType.Back];
            Back.IsBindable = false;
            Start = ButtonArray[(int)ButtonType.Start];
            Start.IsBindable = false;
            Start.ModifierButton = LB_Start;
            XboxButton = ButtonArray[(int)ButtonType.XboxButton];
            XboxButton.IsBindable = false;

            LeftTrigger = ButtonArray[(int)ButtonType.LeftTrigger];
            LeftTrigger.IsBindable = false;
            
            RightTrigger = ButtonArray[(int)ButtonType.RightTrigger];
            RightTrigger.IsBindable = false;

            RightStickFlick = ButtonArray[(int)ButtonType.RightStickFlick];
            RightStickFlick.IsBindable = false;
            
            ModRightStickFlick = ButtonArray[(int)ButtonType.ModRightStickFlick];
            ModRightStickFlick.IsBindable = false;

            LeftStickFlick = ButtonArray[(int)ButtonType.LeftStickFlick];
            LeftStickFlick.IsBindable = false;
        }
        #endregion

        private void InitButtonArray()
        {
            // MaxButton serves as the count, so every enum value below it gets its own wrapper
            // built with that type.
            int NumButtons = (int)ButtonType.MaxButton;
            ButtonArray = new ButtonWrapper[NumButtons];
            for (int i = 0; i < ButtonArray.Length; i++)
            {
                ButtonArray[i] = new ButtonWrapper((ButtonType)i);
            }
        }

        #region Update Logic
        public void Update(GamepadWrapper gamepad, ref Microsoft.Xna.Framework.Input.GamePadState current, ref Microsoft.Xna.Framework.Input.GamePadState previous)
        {
            A.Current = current.Buttons.A;
            B.Current = current.Buttons.B;
            X.Current = current.Buttons.X;
            Y.Current = current.Buttons.Y;
            LB.Current = current.Buttons.LeftShoulder;
            RB.Current = current.Buttons.RightShoulder;
            LeftStick.Current = current.Buttons.LeftStick;
            RightStick.Current = current.Buttons.RightStick;
            Up.Current = current.DPad.Up;
            Down.Current = current.DPad.Down;
            Left.Current = current.DPad.Left;
            Right.Current = current.DPad.Right;
            Back.Current = current.Buttons.Back;
            Start.Current = current.Buttons.Start;
            XboxButton.Current = current.Buttons.BigButton;

            // Triggers come from the wrapper's analog values rather than from current and become
            // digital at InputManager.TriggerPressThreshold.
            if (gamepad.Triggers.Left >= InputManager.TriggerPressThreshold)
                LeftTrigger.Current = ButtonState.Pressed;
            else
                LeftTrigger.Current = ButtonState.Released;
            if (gamepad.Triggers.Right >= InputManager.TriggerPressThreshold)
                RightTrigger.Current = ButtonState.Pressed;
            else
                RightTrigger.Current = ButtonState.Released;

            // Squared length avoids a square root unless the threshold is met; e.g. (0.6, 0.6)
            // gives 0.72 ≥ 0.5, its root is about 0.849, and the direction becomes about (0.707,
            // 0.707).
            float len = gamepad.ThumbSticks.Right.X * gamepad.ThumbSticks.Right.X + gamepad.ThumbSticks.Right.Y * gamepad.ThumbSticks.Right.Y;
            if (len >= RSFlickThresholdMagnitude)
            {
                len = (float)Math.Sqrt(len);
                RightStickFlick.Direction.X = gamepad.ThumbSticks.Right.X / len;
                RightStickFlick.Direction.Y = gamepad.ThumbSticks.Right.Y / len;
                
                ModRightStickFlick.Direction = RightStickFlick.Direction;
                
                // With LB held the modified flick is pressed instead; this branch sets only the
                // chosen wrapper's Current.
                if (LB.Current == ButtonState.Pressed)
                    ModRightStickFlick.Current = ButtonState.Pressed;
                else
                    RightStickFlick.Current = ButtonState.Pressed;
            }
            else
            {
                ModRightStickFlick.Current = ButtonState.Released;
                RightStickFlick.Current = ButtonState.Released;
            }

            // Runs before the update loop so the left flick's new Current is in place when the
            // wrappers update.
            DoLeftStickLogic(gamepad);

            // Read after this frame's assignments so every wrapper's Update sees the current LB
            // state.
            bool LeftBumperCheck = LB.Current == ButtonState.Pressed;

            // Only wrappers whose ButtonType value is below LB_A are updated here, so the order of
            // the ButtonType enum decides which wrappers get this call.
            for (int i = 0; i < (int)ButtonType.LB_A; i++)
                ButtonArray[i].Update(gamepad, LeftBumperCheck);
        }

        private void DoLeftStickLogic(GamepadWrapper gamepad)
        {
            if (gamepad.Index != SPlayerIndex.KeyboardAndMouse)
                DoGamePadLeftStick(gamepad);
            else
                DoKeyboardLeftStick(gamepad);
        }

        private void DoGamePadLeftStick(GamepadWrapper gamepad)
        {
            // Example: stick magnitude 0.5 gives 0.25 ≥ threshold, a unit direction, and a target
            // rate of 0.1; once eased, the interval passes 1 after about 10 units of TS, giving
            // one released frame before the flick reads pressed again.
            float len = gamepad.ThumbSticks.Left.X * gamepad.ThumbSticks.Left.X + gamepad.ThumbSticks.Left.Y * gamepad.ThumbSticks.Left.Y;
            if (len >= LSFlickThreshold)
            {
                len = (float)Math.Sqrt(len);
                LeftStickFlick.Direction.X = gamepad.ThumbSticks.Left.X / len;
                LeftStickFlick.Direction.Y = gamepad.ThumbSticks.Left.Y / len;

                len *= LSFlickTickMultiplier;
                Util.MathUtil.Ease(ref CurrentLeftStickMultiplier, len, InputManager.GetUILeftStickEase(gamepad), ClientManager.TS);

                LeftStickFlickElapsedInterval += CurrentLeftStickMultiplier * ClientManager.TS;

                if (LeftStickFlickElapsedInterval > 1)
                {
                    LeftStickFlick.Current = ButtonState.Released;
                    LeftStickFlickElapsedInterval--;
                }
                else
                    LeftStickFlick.Current = ButtonState.Pressed;
            }
            else
            {
                // Below the dead zone both the interval and the eased rate reset, so the next push
                // starts with no accumulated time and a zero rate.
                LeftStickFlick.Current = ButtonState.Released;
                LeftStickFlickElapsedInterval = 0.0f;
                CurrentLeftStickMultiplier = 0.0f;
            }
        }

        private void DoKeyboardLeftStick(GamepadWrapper gamepad)
        {
            // Keyboard input builds up in LeftStick.Direction at 22 times the stick value; e.g.
            // 0.05 along X adds 1.1, which reaches length 1, presses the flick and leaves 0.1
            // after one unit is removed.
            LeftStick.Direction += gamepad.ThumbSticks.Left * 22.0f;
            float len = LeftStick.Direction.X * LeftStick.Direction.X + LeftStick.Direction.Y * LeftStick.Direction.Y;
            LeftStickFlick.Direction = SVector2.Normalize(LeftStick.Direction);
            // Length 1 is the threshold, so comparing squared values gives the same result as
            // comparing lengths.
            if (len >= 1.0f)
            {
                LeftStickFlick.Current = ButtonState.Pressed;
                // Removes exactly one unit along the current direction, keeping any remainder for
                // later frames.
                LeftStick.Direction -= Vector2.Normalize(LeftStick.Direction);
                if (LeftStickFlick.State == ButtonWrapperState.JustPressed)
                    LeftStickFlick.Previous = ButtonState.Released;
            }
            else
            {
                LeftStickFlick.Current = ButtonState.Released;
            }
        }
        #endregion
    }
}
