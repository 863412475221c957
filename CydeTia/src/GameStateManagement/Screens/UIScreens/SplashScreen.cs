/*
 * Shows one texture full-screen while a load callback runs, then closes itself. The screen fades
 * in, then starts its stopwatch and calls LoadLogic once the fade-in completes. It exits when
 * MaxTime seconds have passed, or when a gamepad button was pressed and more than MinTime seconds
 * have passed. From the start of the fade-in until OnExit, bloom intensity carries an extra
 * multiplier.
 */
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Graphics.PostProcessing;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay.Input;

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    public class SplashScreen : UIGameScreen
    {
        /// <summary>
        /// Passed as all four timing arguments of the base constructor.
        /// </summary>
        private static float TransitionTime = 0.5f;

        public float MinTime;
        public float MaxTime;
        public Texture2D Texture;

        /// <summary>
        /// Created in OnBeginTransitionIn but only started in OnTransitionInComplete, so MinTime
        /// and MaxTime count from the end of the fade-in, not from construction.
        /// </summary>
        private Stopwatch Timer;

        public VoidDelegate LoadLogic;

        private UITexture UITexture;

        private PD_Lerp BloomDisable;

        /// <summary>
        /// A skip has been requested but the min time has not passed
        /// </summary>
        private bool SkipRequested;

        public SplashScreen(VoidDelegate loadLogic, Texture2D texture, float minTime = 0f, float maxTime = 10.0f, params GameScreen[] screensToAddOnUnload) : 
            base("Splash Screen", TransitionTime, TransitionTime, TransitionTime, TransitionTime, ScreenUpdatePriority.Always, ScreenInputPriority.Always, true)
        {
            LoadLogic = loadLogic;
            Texture = texture;
            MinTime = minTime;
            MaxTime = maxTime;
            // The params array is copied into a list for the base screen.
            ScreensToAddOnUnload = screensToAddOnUnload.ToList();
            UnloadOnExit = true;
            NeedsCursor = false;
        }

        public override void Load()
        {
            MainControl = new UICanvas();

            UITexture = new UITexture(Texture, Alignment.Center, true, false);
            
            (MainControl as UICanvas).AddUIControl(0, 0, 1, 1, UITexture);

            base.Load();
        }

        public override void UpdateTransition()
        {
            base.UpdateTransition();

            // Fade opacity follows TransitionPosition, so the texture fades in and out with the
            // screen transition.
            MainControl.SetAlphaMultiplier(TransitionPosition);
            MainControl.UpdateDisplayRect(new RectangleF(1.6f, 1.6f));
        }
        public override void Update()
        {
            base.Update();

            if (TransitionState == ScreenTransitionState.Active)
            {
                // Checked only while Active; stopping the timer afterwards freezes Elapsed, so
                // later frames see the same value.
                if (Timer.Elapsed.TotalSeconds >= MaxTime)
                {
                    OnBeginTransitionExit();
                    Timer.Stop();
                }
            }
        }

        public override void HandleInput()
        {
            base.HandleInput();

            //check for skip paused
            if (!SkipRequested)
            {
                //check for skip input
                foreach(GamepadWrapper gamepad in InputManager.Gamepads.Values)
                {
                    //some button pressed, skip requested
                    if (gamepad.AnyButtonPressed)
                    {
                        // A press only records the request; the exit happens on a later call. For
                        // example, with MinTime 1, a press at 0.2s exits on the first frame past
                        // 1s.
                        SkipRequested = true;
                        break;
                    }
                }
            }
            //check for exit paused
            else if (Timer.Elapsed.TotalSeconds > MinTime)
            {
                // The comparison is strict and an unstarted stopwatch reads zero, so even with
                // MinTime 0 a skip pressed during the fade-in waits until the timer is started.
                OnBeginTransitionExit();
            }
        }

        public override void Draw()
        {
            base.Draw();

            UITexture.DrawSpecialCase();
        }

        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();

            Timer = new Stopwatch();
            Timer.Stop();

            BloomDisable = new PD_Lerp(0f, 0f, 0f, float.MaxValue, 0f);
            // Kept in a field so OnExit can delete this same multiplier.
            PostProcessManager.Bloom.BloomIntensity.AddMultiplier(BloomDisable);

            Visibility = ScreenVisibilityState.Foreground;
        }

        public override void OnTransitionInComplete()
        {
            base.OnTransitionInComplete();

            //start timer
            Timer.Stop();
            Timer.Start();

            // Runs synchronously on the frame the fade-in finishes, after the timer starts, so a
            // long load counts toward MinTime and MaxTime.
            LoadLogic();
        }

        public override void OnExit()
        {
            base.OnExit();

            // Pairs with the multiplier added in OnBeginTransitionIn.
            BloomDisable.Delete();

            Texture = null;
        }
    }
}
