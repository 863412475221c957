/*
 * Shows a list of Chat entries one at a time in a panel near the bottom of the screen, with a name
 * label, an icon, a key hint and a scrolling text area backed by a black shadow copy. Load builds
 * the layout and shows the first entry through DisplayNextDialogue, which advances
 * CurrentDialogueIndex and replaces the text controls. Once the transition in has finished and a
 * grace period has passed, HandleInput either completes the scrolling line, advances to the next
 * one, or skips all that remain after A is held. When the list runs out the screen removes itself.
 * OnExit then releases input focus and raises OnDialogueFinish with Names and the number of
 * dialogue batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Input;
using CydeTia.GUI;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI.Controls;
using CydeTia.GUI.DialogueSystem;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;


namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    /// <summary>
    /// Presents a sequence of dialogue lines with the speaker's name and icon
    /// </summary>
    public class DialogueScreen : UIGameScreen
    {
        public const float TransitionTime = 0.25f;
        private static UITheme DialogueTheme { get { return UIThemes.Dialogue; } }
        /// <summary>
        /// Seconds after TransitionInCompleteTime during which HandleInput ignores every press.
        /// </summary>
        private const float InputGracePeriod = 0.25f;
        /// <summary>
        /// Seconds A must stay held, summed in CurrentSkipHoldTime, before every remaining entry is
        /// skipped.
        /// </summary>
        private const float SkipHoldTime = 0.5f;

        private static Alignment Align = Alignment.Left;
        /// <summary>
        /// Static and shared by all instances; Load overwrites it from the font size, so 0.25 holds
        /// only until the first Load.
        /// </summary>
        public static float ScaleY = 0.25f;
        public const float ScaleX = 0.55f;
        public const float NameScaleRatio = 0.2f;
        /// <summary>
        /// This initialiser sees the default ScaleY; Load recomputes it after changing ScaleY.
        /// </summary>
        public static float NameScaleY = ScaleY * NameScaleRatio;

        public List<Chat> Dialogue;
        public short CurrentDialogueIndex = 0;

        public float ScrollSpeed = 0.01f;

        public UIGrid IconAndTextHolder;

        public UICanvas TextHolder;

        public UIDialogueText DialogueText;
        public UIDialogueText ShadowText;
        public UIShadowedLabel NameLabel;
        public UIGraphic Icon;

        /// <summary>
        /// Starts at 1 for the constructor's batch and gains one per AddAdditionalDialogue call;
        /// OnDialogueFinish receives it.
        /// </summary>
        private ushort NumEvents = 1;

        private float TransitionInCompleteTime;

        /// <summary>
        /// Grows each frame A is down and resets to zero on release.
        /// </summary>
        private float CurrentSkipHoldTime;

        /// <summary>
        /// Passed to OnDialogueFinish; nothing in this class adds to it.
        /// </summary>
        public List<string> Names = new List<string>();

        /// <summary>
        /// Construct a new dialogue screen
        /// </summary>
        public DialogueScreen(Chat[] dialogue)
            : base("Dialogue - Screen", TransitionTime, TransitionTime, TransitionTime, TransitionTime, ScreenUpdatePriority.IfFocused, ScreenInputPriority.IfFocused, true)
        {
            // The array is copied into a list so AddAdditionalDialogue can append to it.
            Dialogue = dialogue.ToList();

            CurrentDialogueIndex = 0;

            NeedsCursor = false;

            this.UnloadOnExit = true;
        }

        /// <summary>
        /// Activate the screen.
        /// </summary>
        public override void Load()
        {
            //Create container canvas
            UICanvas mainContainer = new UICanvas();
            MainControl = mainContainer;

            // Panel height as a fraction of the parent: font height, enlarged when 1.7777778 times
            // InverseAspectRatio exceeds 1 (0.75 gives 1.333), times 1.5, less half a border,
            // divided by the text area's 0.8 share minus the block margin.
            ScaleY = (DialogueTheme.Font.GreatestScreenDimensionY * Math.Max(1.7777778f * ClientManager.InverseAspectRatio, 1f) * 1.5f - UIThemes.Standard.BorderWidth * ClientManager.AspectRatio * 0.5f) / (0.8f - DialogueTheme.BlockYMargin);
            NameScaleY = NameScaleRatio * ScaleY;

            UIGrid nameLabelSizer = new UIGrid(BlendType.Alpha, DialogueTheme,1,1);

            NameLabel = new UIShadowedLabel(BlendType.Alpha, DialogueTheme, "");

            nameLabelSizer.AddUIControl(0, 0, NameLabel);

            Icon = new UIGraphic(Alignment.Center, BlendType.Alpha, "blank", UIThemes.Standard.BorderHighlight, UIThemes.Standard.BorderHighlight, null, false);

            // With ScaleY 0.25, NameScaleY is 0.05, iconSpace 0.2 and partitionFill about 0.2045.
            float iconSpace = ScaleY - NameScaleY;
            float partitionFill = iconSpace / 0.9777778f;

            // partitionFill sets the icon column width here and also the offsets of the name and
            // hint labels below, so they stay aligned with it.
            IconAndTextHolder = new UIGrid(BlendType.Alpha, DialogueTheme, null,
                new GridDefinition[]{
                    new GridDefinition(PartitionType.Row, 1f),
                    new GridDefinition(PartitionType.Column, partitionFill),
                    new GridDefinition(PartitionType.Column, 1f - partitionFill)
                });

            IconAndTextHolder.AddUIControl(0, 0, Icon);

            TextHolder = new UICanvas();

            IconAndTextHolder.AddUIControl(0, 1, TextHolder);

            var highlight = UIThemes.Standard.TextHighlight;

            var continueButtons = InputManager.GetMap("UI - Select");

            //Add container to the screen
            mainContainer.AddUIControl(
                0, 0,
                partitionFill, NameScaleRatio,
                nameLabelSizer);
            // The hint sits right-aligned in the top strip next to the name.
            mainContainer.AddUIControl(
                partitionFill, 0,
                1f - partitionFill, NameScaleRatio,
                new UIShadowedLabel(Alignment.Right, BlendType.Alpha, DialogueTheme.Font, highlight, highlight, "[" + continueButtons + ": Continue] - [Hold " + continueButtons + ": Skip]"));
            // The icon and text grid fills the 0.8 below the 0.2 name strip.
            mainContainer.AddUIControl(0, NameScaleRatio, 1f, 0.8f, IconAndTextHolder);
            
            // Starting at -1 makes the first increment land on entry 0; an empty list removes the
            // screen during Load.
            CurrentDialogueIndex = -1;
            DisplayNextDialogue();

            if (GameScreenManager.ActiveGameplayScreen != null)
                GameScreenManager.ActiveGameplayScreen.AddChildren(this);

            base.Load();
        }

        public override void HandleInput()
        {
            // TransitionPosition is 1 only when the screen is fully transitioned in.
            if (!IsVisible || TransitionPosition != 1f)
                return;

            if (ClientManager.TotalGameTimeSeconds - TransitionInCompleteTime < InputGracePeriod)
                return;

            // A first press completes a scrolling line; the next press advances.
            if (DialogueText.IsFinished)
            {
                if (InputManager.UIController.Buttons.A.State == ButtonWrapperState.JustPressed)
                    DisplayNextDialogue();
            }
            else
            {
                if (InputManager.UIController.Buttons.A.State == ButtonWrapperState.JustPressed)
                {
                    // Both copies jump to the end so the shadow keeps matching the text.
                    DialogueText.GoToEnd();
                    ShadowText.GoToEnd();
                }

            }

            // Runs in the same frame as the checks above, so that frame counts toward the hold
            // time. The skip loop ends when DisplayNextDialogue returns false after removing the
            // screen.
            if (InputManager.UIController.Buttons.A.Current == ButtonState.Pressed)
            {
                CurrentSkipHoldTime += (float) ClientManager.GameTimeSeconds;
                if (CurrentSkipHoldTime >= SkipHoldTime)
                    while (DisplayNextDialogue())
                        ;
            }
            else
                CurrentSkipHoldTime = 0f;
        }

        public override void UpdateTransition()
        {
            // Panel 0.55 wide at x 0.225, with its bottom 0.05 above the parent's bottom; ScaleY
            // gives its height.
            MainControl.UpdateDisplayRectRelativeToParent(0.225f, 1f - ScaleY - 0.05f, ScaleX, ScaleY);

            MainControl.SetAlphaMultiplier(TransitionPosition);
        }

        public override void UpdateLayerTransition()
        {
            MainControl.UpdateDisplayRectRelativeToParent(0.225f, 1f - ScaleY - 0.05f, ScaleX, ScaleY);

            // Same layout as UpdateTransition, faded by LayerChangePosition instead.
            MainControl.SetAlphaMultiplier(LayerChangePosition);
        }

        /// <summary>
        /// Returns true when a new entry is shown. Returns false once no entry is left, after
        /// asking the manager to remove this screen.
        /// </summary>
        public bool DisplayNextDialogue()
        {
            if (CurrentDialogueIndex < Dialogue.Count - 1)
            {
                CurrentDialogueIndex++;
                Chat nextDialogue = Dialogue[CurrentDialogueIndex];
                nextDialogue.OnDisplay();
                NameLabel.SetText(nextDialogue.Persona.Name);
                Icon.SetGraphic(nextDialogue.Persona.Icon);
                DialogueText = new UIDialogueText(nextDialogue, BlendType.Alpha, Align, DialogueTheme, ScrollSpeed, nextDialogue.Text, null);
                // Same Chat and text as DialogueText, drawn in black and shifted by the font's
                // shadow offset.
                ShadowText = new UIDialogueText(nextDialogue, BlendType.Alpha, Align, DialogueTheme, ScrollSpeed, nextDialogue.Text, null, false, true, float.MinValue, 1f, 0f, 0f, Color.Black);
                ShadowText.Offset = DialogueTheme.Font.GetShadowOffset();

                // Clears the previous entry's controls; the shadow is added before the main text.
                TextHolder.RemoveAllChildren();
                TextHolder.AddUIControl(0f, 0f, 1f, 1f, ShadowText);
                TextHolder.AddUIControl(0f, 0f, 1f, 1f, DialogueText);

                return true;
            }

            GameScreenManager.RemoveScreen(this);
            return false;
        }

        /// <summary>
        /// Called immediately before this screen begins its transition in
        /// </summary>
        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();

            // Focus is given back in OnExit.
            InputManager.RequestFocus(this);

            // The predicates on the multipliers below test this value; OnBeginTransitionExit
            // clears it.
            UIManager.ActiveDialogue = this;
            
            //If it's gameplay mode, do the cool effect
            if (GameScreenManager.ActiveGameplayScreen != null)
            {
                // Sound effects head to 0 and music to 0.3333 while a dialogue is active.
                AudioManager.SoundEffectVolume.AddMultiplier(new PD_Spline(1f, 0f, ToBackgroundDuration, 0f, ToForegroundDuration, null, () => UIManager.ActiveDialogue != null));
                AudioManager.MusicVolume.AddMultiplier(new PD_Spline(1f, 0.3333f, ToBackgroundDuration, 0f, ToForegroundDuration, null, () => UIManager.ActiveDialogue != null));
                // Game time drops to zero, which pauses gameplay while the dialogue is shown. The
                // ramp runs on real time (egt false), as game time stops under it.
                ClientManager.GameTimeMultiplier.AddMultiplier(new PD_Spline(1f, 0f, ToBackgroundDuration, 0f, ToForegroundDuration, null, () => UIManager.ActiveDialogue != null, false));
            }
        }

        /// <summary>
        /// Called immediately before this screen begins its transition out
        /// </summary>
        public override void OnBeginTransitionExit()
        {
            base.OnBeginTransitionExit();

            UIManager.ActiveDialogue = null;
        }

        /// <summary>
        /// Called once this screen is removed from its screen manager
        /// </summary>
        public override void OnExit()
        {
            // A is held off until released so the closing press is not also taken by the screen
            // underneath.
            InputManager.PrimaryController.IgnoreTillReleaseUI(ButtonType.A);

            //Naughty
            InputManager.PrimaryController.Buttons.RightStickFlick.IgnoreTillRelease = true;

            SKeyboard.ResetMousePostion();

            InputManager.RelieveFocus(this);

            if (EventManager.OnDialogueFinish != null)
            {
                // Passed by ref through a local copy, so any change made by a handler is not
                // stored back into NumEvents.
                ushort param = NumEvents;
                EventManager.OnDialogueFinish(Names, ref param);
            }

            base.OnExit();
        }

        public override void OnTransitionInComplete()
        {
            // Base time for the InputGracePeriod check in HandleInput.
            TransitionInCompleteTime = (float)ClientManager.TotalGameTimeSeconds;

            base.OnTransitionInComplete();
        }

        /// <summary>
        /// Adds additional dialogue to be presented
        /// </summary>
        public void AddAdditionalDialogue(Chat[] dialogue)
        {
            // DisplayNextDialogue compares against Dialogue.Count, so appended entries follow the
            // current ones without resetting the index.
            for (int i = 0; i < dialogue.Length; i++)
            {
                Dialogue.Add(dialogue[i]);
            }

            NumEvents++;
        }
    }
}
