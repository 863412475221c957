using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.GUI.DialogueSystem;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using Microsoft.Xna.Framework;

namespace CydeTia.GameStateManagement.Screens.UIScreens
{
    /// <summary>
    /// Overlay that plays a list of Chat lines in order, one at a time, fading each in and fading
    /// out after it finishes, then removes itself.
    /// </summary>
    public class CommentScreen : UIGameScreen
    {
        private const float FadeInTime = 0.5f;

        /// <summary>
        /// Static, so every instance shares the height computed by the most recent Load.
        /// </summary>
        private static float ScaleY;

        //Data

        //The dialogue
        public List<Chat> Dialogue;

        //Where we are
        public short CurrentDialogueIndex;

        //Display
        public float ScrollSpeed = 0.01f;
        public UIGrid ScrollTextHolder;
        public UIGrid ShadowTextHolder;
        public UIDialogueText DialogueText;
        public UIDialogueText ShadowText;
        public UIShadowedLabel NameLabel;

        //Extra things
        private float TimeOfLastDialogue;

        /// <summary>
        /// The array is copied into a list so AddAdditionalDialogue can append to it later.
        /// </summary>
        public CommentScreen(Chat[] dialogue)
            : base("Dialogue - Screen",
                   0.25f, 0.25f,
                   0.25f, 0.25f,
                   ScreenUpdatePriority.Always, ScreenInputPriority.Never, true)
        {
            //We need dialogue to show
            Dialogue = dialogue.ToList<Chat>();
            //We'll start at the first index
            CurrentDialogueIndex = 0;

            // Input priority is Never and no cursor is shown, so the dialogue advances only by its
            // own timing.
            NeedsCursor = false;

            UnloadOnExit = true;
        }

        public override void Load()
        {
            //The scale in the y direction.
            //We take the text lines we would like to display @ max scale, and determine what the Y size should be in screen relative units
            //And remove all the borders because this is Y scale relative
            ScaleY = (UIThemes.Dialogue.Font.GreatestScreenDimensionY * System.Math.Max(16f / 9f * ClientManager.InverseAspectRatio, 1f) * 1.5f - UIThemes.Standard.BorderWidth * ClientManager.AspectRatio * .5f) /
                (.8f - UIThemes.Dialogue.BlockYMargin);

            //Create the control
            MainControl = new UICanvas(null);

            NameLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "", false, null);
            ScrollTextHolder = new UIGrid(1, 1, null);
            ShadowTextHolder = new UIGrid(1, 1, null);

            (MainControl as UICanvas).AddUIControl(0f, 0f, 1f, .2f, NameLabel);
            (MainControl as UICanvas).AddUIControl(0f, .2f, 1f, .8f, ShadowTextHolder);
            (MainControl as UICanvas).AddUIControl(0f, .2f, 1f, .8f, ScrollTextHolder);

            //Show the next dialogue
            CurrentDialogueIndex = -1;
            // The index was set to -1 just above, so this call shows entry 0. An empty dialogue
            // removes the screen at once.
            DisplayNextDialogue();

            //Add to the active gameplay screen, not as a child though, we don't leave towns, and don't need to worry about passing control to towns
            GameScreenManager.ActiveGameplayScreen.AddChildren(this);

            base.Load();
        }

        public override void Update()
        {
            //Fading in
            MainControl.SetAlphaMultiplier(Math.Min(TransitionPosition, LayerChangePosition) *
                //Fade In (after dialogue starts) - 0->1 over FadeInTime
                Math.Min(1, (ClientManager.TotalGameTimeSeconds - TimeOfLastDialogue) / FadeInTime) *
                //After Dialogue is Complete, we reset the timeline, we fade out over the grace period (Grace - X -> 0)
                (DialogueText != null && DialogueText.IsFinished ? MathHelper.Clamp((DialogueText.FinishGracePeriod - DialogueText.ElapsedTime) / 1f, 0, 1) : 1)
                );

            // The alpha is product of three factors: the screen transition, a fade in from 0 to 1
            // over FadeInTime, and a fade out once the text is finished. For example, 0.25s after
            // a line starts the middle factor is 0.25 / 0.5 = 0.5.
            base.Update();
        }

        public override void UpdateTransition()
        {
            // The box is 0.55 wide, centered horizontally (0.225 + 0.55 + 0.225 = 1), and sits
            // 0.05 above the bottom edge.
            MainControl.UpdateDisplayRectRelativeToParent(.225f, 1 - ScaleY - .05f, .55f, ScaleY);
        }

        public override void UpdateLayerTransition()
        {
            MainControl.UpdateDisplayRectRelativeToParent(.225f, 1 - ScaleY - .05f, .55f, ScaleY);
        }

        public void DisplayNextDialogue()
        {
            //We still have more to display
            if (CurrentDialogueIndex < Dialogue.Count - 1)
            {
                // Leaving the current line on screen when the list is exhausted, the else branch
                // removes the whole screen instead.
                CurrentDialogueIndex++;

                //Get the next dialogue
                Chat currentDialogue = Dialogue[CurrentDialogueIndex];

                //Pass through any events associated with displaying a given chat
                currentDialogue.OnDisplay();

                //Set portrait and name
                NameLabel.SetText(currentDialogue.Persona.Name);

                //Create the finished dialogue
                DialogueText = new UIDialogueText(currentDialogue, BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, ScrollSpeed, currentDialogue.Text, null, true, false, 0, 1, 0, 0, null);
                // Each finished line chains straight into the next, so the dialogue plays through
                // without any input.
                DialogueText.OnFinish += new VoidDelegate(DisplayNextDialogue);

                //Create the shadow
                ShadowText = new UIDialogueText(currentDialogue, BlendType.Alpha, Alignment.Center, UIThemes.Dialogue, ScrollSpeed, currentDialogue.Text, null, false, false, 0, 1, 0, 0, Color.Black);
                // The shadow holder was added to the canvas before the text holder, so it draws
                // underneath, shifted by the font's shadow offset.
                ShadowText.Offset = UIThemes.Dialogue.Font.GetShadowOffset();

                //Add to the text area
                ShadowTextHolder.AddUIControl(0, 0, ShadowText);
                // Both holders are 1x1 grids filled at cell 0,0, so the new text goes into the
                // same cell the previous line used.
                ScrollTextHolder.AddUIControl(0, 0, DialogueText);

                //Update the timing information
                TimeOfLastDialogue = ClientManager.TotalGameTimeSeconds;

                //Call to make sure we update reliably
                Update();
            }
            //All dialogue is done, remove the screen
            else
            {
                // This also runs when the final line's OnFinish fires, closing the overlay once
                // the last line is done.
                GameScreenManager.RemoveScreen(this);
            }
        }

        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();

            // Registered on transition in and cleared on exit, so UIManager holds this screen only
            // while it is visible.
            UIManager.ActiveComment = this;
        }

        public override void OnBeginTransitionExit()
        {
            base.OnBeginTransitionExit();

            UIManager.ActiveComment = null;
        }

        /// <summary>
        /// Interrupts current dialogue and adds a new set to show directly afterwards
        /// </summary>
        /// <param name="dialogue">Dialogue to add</param>
        public void AddAdditionalDialogue(Chat[] dialogue)
        {
            // Appended lines are shown after the ones already queued, because DisplayNextDialogue
            // just walks on to the end of the list.
            for (int i = 0; i < dialogue.Length; i++)
            {
                Dialogue.Add(dialogue[i]);
            }
        }
    }
}
