/*
 * Shows a list of dialogue choices as a UI screen attached as a child of the active gameplay
 * screen, with one button per option string built in Load. Choosing a button raises the
 * dialogue-select event. If the current mission and the screen's Name already have a slot in
 * Pilot.Choices, the chosen string is stored there, and then the screen backs out. On
 * transition-in the screen takes input focus, registers itself as UIManager.ActiveDialogueOption,
 * and adds sound-volume and game-time spline multipliers whose delegates test that registration;
 * exit clears it. Size, placement and alpha are recomputed from the transition position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Input;

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    public class DialogueOptionScreen : UIGameScreen
    {
        public const float TransitionTime = 0.50f;

        public string[] Options;
        /// <summary>
        /// ScaleX is static, so every instance shares it and Load overwrites it. Height is
        /// ScaleYPerOption per row: three options at t = 1 give 3 * 0.0666 = 0.1998 of the parent.
        /// </summary>
        private static float ScaleX = 0.25f, ScaleYPerOption = 0.0666f;

        public Alignment HAlign, VAlign;

        public string Name;

        public DialogueOptionScreen(string[] options, Alignment hAlign, Alignment vAlign, string name)
            : base("Dialogue Option - Screen", TransitionTime, TransitionTime, TransitionTime, TransitionTime, ScreenUpdatePriority.IfVisible, ScreenInputPriority.IfFocused, true)
        {
            this.ForceCursorTransition = true;
            this.Options = options;
            this.HAlign = hAlign;
            this.VAlign = vAlign;
            this.UnloadOnExit = true;
            this.Name = name;
        }

        public override void Load()
        {
            List<UIControl> controlList = new List<UIControl>();
            float maxWidth = 0;

            // Generate a button for each option
            for (int i = 0; i < Options.Length; i++)
            {
                UIGrid button = new UIGrid(BlendType.Alpha, UIThemes.Dialogue, 1, 1, this);
                UIShadowedLabel label = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, Options[i], false, null);
                // Tracks the widest label so the list width set after the loop fits the longest
                // option.
                maxWidth = Math.Max(label.Label.TotalDesiredWidth, maxWidth);
                button.AddUIControl(0, 0, label);

                // C# shares one loop variable across iterations, so each delegate captures its own
                // copy; capturing i would read Options.Length when a button fires and index past
                // the array.
                int localIndex = i;
                button.OnSelectLogic = delegate()
                {
                    if (EventManager.OnDialogueSelect != null)
                    {
                        EventManager.OnDialogueSelect(Options[localIndex]);
                    }
                    // Only overwrites an entry that already exists. A null Name, no current
                    // mission, or a missing mission or name key leaves Pilot.Choices untouched,
                    // although the select event above still fires.
                    if (Name != null && MissionManager.CurrentMission != null && Pilot.Choices.ContainsKey(MissionManager.CurrentMission.LegacyName) && Pilot.Choices[MissionManager.CurrentMission.LegacyName].ContainsKey(Name))
                    {
                        Pilot.Choices[MissionManager.CurrentMission.LegacyName][Name] = Options[localIndex];
                    }
                    // Runs after the choice is recorded, so the stored value is in place before
                    // the screen backs out.
                    this.Back(true);
                };
                button.OnCursorOverDelegate = delegate()
                {
                    if (EventManager.OnDialogueCursor != null)
                    {
                        EventManager.OnDialogueCursor(Options[localIndex]);
                    }
                };
                controlList.Add(button);
            }

            MainControl = new UIList(UIThemes.Dialogue, Options.Length, 0.03f, controlList);
            // LINQ First throws on an empty list, so Options must hold at least one entry.
            TransitionCompleteDefaultFocus = ((MainControl as UIList).Controls).First<UIControl>();
            GameScreenManager.ActiveGameplayScreen.AddChildren(new GameScreen[] { this });
            // Half the widest label plus the standard margin, capped at 1. For example, maxWidth
            // 0.6 with a margin of 0.05 gives 0.35.
            ScaleX = Math.Min(1, maxWidth * 0.5f + UIThemes.Standard.BlockXMargin);

            base.Load();
        }

        public override void HandleInput()
        {
        }

        public override void UpdateTransition()
        {
            UpdatePosition(TransitionPosition);
        }

        public override void UpdateLayerTransition()
        {
            UpdatePosition(LayerChangePosition);
        }

        /// <summary>
        /// Scales width, height and alpha together by t, and centres the list unless an alignment
        /// pins it to an edge. With t = 1, ScaleX = 0.35 and three options, w = 0.35 and h =
        /// 0.1998, so left = 0.325 and top = 0.4001. Alignments other than Left/Right or Top/Bottom
        /// keep the centred value.
        /// </summary>
        private void UpdatePosition(float t)
        {
            float w = t * ScaleX;
            float h = t * Options.Length * ScaleYPerOption;
            float left = 0.5f - w * 0.5f;
            float top = 0.5f - h * 0.5f;
            switch (HAlign)
            {
                case Alignment.Left:
                    left = 0;
                    break;
                case Alignment.Right:
                    left = 1 - w;
                    break;
            }
            switch (VAlign)
            {
                case Alignment.Bottom:
                    top = 1 - h;
                    break;
                case Alignment.Top:
                    top = 0;
                    break;
            }
            MainControl.UpdateDisplayRectRelativeToParent(left, top, w, h);
            MainControl.SetAlphaMultiplier(t);
        }

        public override void Update()
        {
            base.Update();

            // While the screen is fully in place and in the foreground, the cursor is removed and
            // re-added to the UI manager on every update, the same pair of calls made when the
            // transition-in completes.
            if (LayerChangePosition == 1 && Visibility == ScreenVisibilityState.Foreground)
            {
                UIManager.Cursor.RemoveControlFromManager();
                UIManager.Cursor.AddControlToManager();
            }
        }

        public override void OnTransitionInComplete()
        {
            base.OnTransitionInComplete();

            UIManager.Cursor.RemoveControlFromManager();
            UIManager.Cursor.AddControlToManager();
        }

        /// <summary>
        /// Puts the cursor back on the last selected control, or on the first button if nothing was
        /// selected yet. An inactive target leaves the cursor where it is.
        /// </summary>
        public override void OnBecomeForeground()
        {
            base.OnBecomeForeground();
            if (TransitionCompleteDefaultFocus != null)
            {
                if (LastSelectedControl == null)
                {
                    if (TransitionCompleteDefaultFocus.IsActive)
                    {
                        UIManager.Cursor.SetPosition(TransitionCompleteDefaultFocus.DisplayRectangle.CenterX, TransitionCompleteDefaultFocus.DisplayRectangle.CenterY, false);
                    }
                }
                else if (LastSelectedControl.IsActive)
                {
                    UIManager.Cursor.SetPosition(LastSelectedControl.DisplayRectangle.CenterX, LastSelectedControl.DisplayRectangle.CenterY, false);
                }
            }
        }

        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();
            InputManager.RequestFocus(this);
            UIManager.ActiveDialogueOption = this;
            // Both multipliers get a delegate that stays true only while ActiveDialogueOption is
            // set, which ties them to the window between this call and OnBeginTransitionExit.
            AudioManager.SoundEffectVolume.AddMultiplier(new Util.SmartParams.PD_Spline(1, 0f, ToBackgroundDuration, 0, ToForegroundDuration, null, delegate() { return UIManager.ActiveDialogueOption != null; }, false));
            ClientManager.GameTimeMultiplier.AddMultiplier(new Util.SmartParams.PD_Spline(1, 0f, ToBackgroundDuration, 0, ToForegroundDuration, null, delegate() { return UIManager.ActiveDialogueOption != null; }, false));
        }

        public override void OnBeginTransitionExit()
        {
            base.OnBeginTransitionExit();
            // Clearing this makes the delegates handed to the volume and game-time multipliers
            // return false.
            UIManager.ActiveDialogueOption = null;
            UIManager.Cursor.Hide();
        }

        public override void OnExit()
        {
            // Called before RelieveFocus, so the A-button ignore is set while this screen still
            // holds focus.
            InputManager.PrimaryController.IgnoreTillReleaseUI(ButtonType.A);
            InputManager.RelieveFocus(this);
            base.OnExit();
        }
    }
}
