/*
 * Shows on-screen notices one at a time, each made of a primary label, a secondary label and a
 * progress bar. AddMessage feeds six parallel queues, and Update drains them together. Update
 * takes the next entry once the current one has run its time and any tracked sound cue has
 * stopped, then fades the labels and bar in and out by game time. A message without progress logic
 * shows a fixed bar and lasts a time based on its text length. One with progress logic polls its
 * delegate each frame and ends when the bar reaches 1 or MaxMessageTime passes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Util;

namespace CydeTia.GUI.Controls
{
    public class UIMessageQueue : UIControl
    {
        public UIFont Font;
        public Alignment Alignment;
        public Color Tint;

        public UIShadowedLabel CurrentMessage;
        public UIShadowedLabel CurrentSecondaryMessage;
        /// <summary>
        /// This queue, SecondaryMessageQueue, ProgressLogics, CompletionAmounts, SoundBanks and
        /// Cues hold one entry per message at matching positions; AddMessage enqueues to all six
        /// and Update dequeues from all six.
        /// </summary>
        public Queue<UIShadowedLabel> MessageQueue;
        public Queue<UIShadowedLabel> SecondaryMessageQueue;
        /// <summary>
        /// Not a hard cap: once the queue holds this many, AddMessage marks the current message as
        /// expired so the queue moves faster, but it still enqueues the new one.
        /// </summary>
        public int MaxMessages;
        public float StartTimeOfCurrentMessage;
        public float DurationOfCurrentMessage;
        public float DurationPerCharacter;
        public float MinMessageTime;
        public float MaxMessageTime;
        public float FadeTime;
        /// <summary>
        /// Cached 1 / FadeTime so the per-frame fade factors multiply instead of divide.
        /// </summary>
        private float FadeTimeReciprocal;
        public string SoundCueName;
        /// <summary>
        /// When set, it returns the bar fill each frame and makes the current message a progress
        /// message; null means the bar stays at CurrentCompletionAmount.
        /// </summary>
        public FloatDelegate CurrentProgressLogic;
        public float CurrentCompletionAmount;
        public Queue<FloatDelegate> ProgressLogics;
        public Queue<float> CompletionAmounts;
        public float BarHeightRatio;
        public float BarWidthRatio;
        public UIGrid BarBorder;
        public UIBar Bar;
        /// <summary>
        /// Read only by CanAddMessage; AddMessage itself never checks the spacing.
        /// </summary>
        public float TimeOfLastMessageAdd;
        public float MinTimeBetweenMessageAdd;
        public Queue<SBType> SoundBanks;
        public Queue<string> Cues;
        /// <summary>
        /// Cue started for the current message from an explicit cue name; Update holds back the
        /// next message until it has stopped. The default SoundCueName sound is not tracked here.
        /// </summary>
        private Cue3D ActiveCue;

        public UIMessageQueue(UIFont font, Alignment alignment, Color tint, int maxMessages = 10, float durationPerCharacter = 0.05f, float fadeTime = 0.25f, string soundCueName = null,
            float barWidthRatio = 0.5f, float barHeightRatio = 0.075f, float minTimeBetweenMessageAdd = 0, float minMessageTime = 2.5f, float maxMessageTime = 10)
        {
            Font = font;
            Alignment = alignment;
            Tint = tint;
            MessageQueue = new Queue<UIShadowedLabel>(maxMessages);
            SecondaryMessageQueue = new Queue<UIShadowedLabel>(maxMessages);
            ProgressLogics = new Queue<FloatDelegate>(maxMessages);
            CompletionAmounts = new Queue<float>(maxMessages);
            SoundBanks = new Queue<SBType>(maxMessages);
            Cues = new Queue<string>(maxMessages);
            MaxMessages = maxMessages;
            DurationPerCharacter = durationPerCharacter;
            MinMessageTime = minMessageTime;
            MaxMessageTime = maxMessageTime;
            FadeTime = fadeTime;
            FadeTimeReciprocal = 1 / FadeTime;
            SoundCueName = soundCueName;
            BarHeightRatio = barHeightRatio;
            BarWidthRatio = barWidthRatio;
            float BarBorderWidth = UIThemes.Standard.BorderWidth * 0.6666f;
            var BarBorderColor = new Color(75, 75, 75);
            // The border frames the bar and stays hidden until a message is shown.
            BarBorder = new UIGrid(BlendType.Alpha, BarBorderWidth, BarBorderColor, BarBorderColor, BarBorderWidth, BarBorderColor, BarBorderColor,
                "solid", "solid", "solid", "solid", "solid", new Color(0, 0, 0, 100), null, 1, 1);
            // Bar range is 0 to 1, so completion amounts and progress results are fractions, and
            // Update tests for exactly 1.
            Bar = new UIBar(Alignment.Left, BlendType.Alpha, "solid", Tint, Tint, 0, 1, 1, null);
            BarBorder.SetUIControls(Bar);
            BarBorder.Hide();
            MinTimeBetweenMessageAdd = minTimeBetweenMessageAdd;
            // No rectangles of its own: everything visible comes from the child labels, border and
            // bar.
            UIRectData = new VertexUIRect[0];
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);
            if (CurrentMessage != null)
            {
                // Stacks primary label, bar and secondary label top to bottom, and the two labels
                // share what the bar leaves; with height 100 and BarHeightRatio 0.075 the bar gets
                // 7.5 and each label 46.25.
                float labelHeight = rect.Size.Y * (1 - BarHeightRatio) * 0.5f;
                CurrentMessage.UpdateDisplayRect(new RectangleF(rect.Position.X, rect.Position.Y, rect.Size.X, labelHeight));
                // With the default ratio 0.5 and width 200, the bar runs from 50 to 150.
                BarBorder.UpdateDisplayRect(new RectangleF(rect.Position.X + rect.Size.X * BarWidthRatio * 0.5f,
                    CurrentMessage.DisplayRectangle.Bottom, rect.Size.X * BarWidthRatio, rect.Size.Y * BarHeightRatio));
                CurrentSecondaryMessage.UpdateDisplayRect(new RectangleF(rect.Position.X, BarBorder.DisplayRectangle.Bottom, rect.Size.X, labelHeight));
            }
        }

        public override void Update()
        {
            // With no message showing, the last start and duration are usually long past, so the
            // next entry appears at once. The duration test ignores CurrentProgressLogic, so a
            // queued message also replaces a progress message once its text-based duration has
            // run.
            if (MessageQueue.Count > 0 && (ActiveCue == null || ActiveCue.Cue == null || ActiveCue.Cue.IsStopped) &&
                ClientManager.TotalGameTimeSeconds - StartTimeOfCurrentMessage >= DurationOfCurrentMessage)
            {
            	// Cleared before SetCurrentMessage so only a cue given for the new message is
            	// tracked.
            	ActiveCue = null;
                SetCurrentMessage(MessageQueue.Dequeue(), SecondaryMessageQueue.Dequeue(),
                    SoundBanks.Dequeue(), Cues.Dequeue());
                CurrentProgressLogic = ProgressLogics.Dequeue();
                CurrentCompletionAmount = CompletionAmounts.Dequeue();
                if (CurrentProgressLogic == null)
                    Bar.Current = CurrentCompletionAmount;
            }
            if (CurrentMessage != null)
            {
                float elapsedTime = ClientManager.TotalGameTimeSeconds - StartTimeOfCurrentMessage;
                // Fade-in factor rises from 0 to 1 over FadeTime; the control's own
                // AlphaMultiplier scales the result.
                float alpha = AlphaMultiplier * System.Math.Min(elapsedTime * FadeTimeReciprocal, 1);
                if (CurrentProgressLogic == null)
                    alpha *= MathHelper.Min((DurationOfCurrentMessage - elapsedTime) * FadeTimeReciprocal, 1);
                CurrentMessage.SetAlphaMultiplier(alpha);
                CurrentSecondaryMessage.SetAlphaMultiplier(alpha);
                BarBorder.SetAlphaMultiplier(alpha);
                if (CurrentProgressLogic != null)
                    Bar.Current = CurrentProgressLogic();
                // Progress messages end when the bar is exactly 1 or MaxMessageTime has passed;
                // timed messages end when their duration has run.
                if ((CurrentProgressLogic != null && (Bar.Current == 1 || ClientManager.TotalGameTimeSeconds - StartTimeOfCurrentMessage > MaxMessageTime)) ||
                    (CurrentProgressLogic == null && elapsedTime >= DurationOfCurrentMessage))
                {
                    if (CurrentProgressLogic == null)
                    {
                        // Timed message finished: its labels leave the manager and the bar border
                        // is hidden.
                        SetCurrentMessage(null, null, SBType.UI, null);
                        CurrentProgressLogic = null;
                    }
                    else
                    {
                        // Progress message finished: it becomes a timed message that is already
                        // fully faded in. Start moves back by FadeTime and the duration becomes
                        // twice FadeTime, so the fade-out factor starts at (2F - F) / F = 1 and
                        // reaches 0 one FadeTime later, when the timed branch clears it.
                        CurrentProgressLogic = null;
                        StartTimeOfCurrentMessage = ClientManager.TotalGameTimeSeconds - FadeTime;
                        DurationOfCurrentMessage = FadeTime + FadeTime;
                    }
                }
            }
        }

        private void SetCurrentMessage(UIShadowedLabel label, UIShadowedLabel secondaryLabel, SBType soundBank, string cue)
        {
            if (CurrentMessage != null)
            {
                // The secondary label is non-null whenever the primary is, because AddMessage
                // substitutes UIManager.NullSecondaryLabel.
                CurrentMessage.RemoveControlFromManager();
                CurrentSecondaryMessage.RemoveControlFromManager();
            }
            CurrentMessage = label;
            CurrentSecondaryMessage = secondaryLabel;
            if (label != null)
            {
                StartTimeOfCurrentMessage = ClientManager.TotalGameTimeSeconds;
                // At 0.05 per character, 40 characters give 2 seconds, raised to MinMessageTime
                // 2.5; 300 characters give 15, cut to MaxMessageTime 10.
                DurationOfCurrentMessage = MathHelper.Clamp(label.Label.Text.Length * DurationPerCharacter, MinMessageTime, MaxMessageTime);
                // An explicit cue is tracked so Update waits for it; otherwise the default UI
                // sound plays untracked, or nothing plays when SoundCueName is null.
                if (cue != null)
                    ActiveCue = AudioManager.PlaySound(soundBank, cue);
                else if (SoundCueName != null)
                    AudioManager.PlaySound(SBType.UI, SoundCueName);
                label.AddControlToManager();
                secondaryLabel.AddControlToManager();
                BarBorder.AddControlToManager();
                // Lays out again now, since UpdateDisplayRect places children only while a message
                // is current.
                UpdateDisplayRect(DisplayRectangle);
            }
            if (label == null)
                BarBorder.Hide();
        }

        public void AddMessage(UIShadowedLabel label, FloatDelegate barProgressLogic = null, float completionAmount = 0, UIShadowedLabel secondaryLabel = null, string cue = null, SBType soundBank = SBType.KillStreaks)
        {
            // Full queue: moves the start time back so the current message counts as expired and
            // the next Update can advance, unless a tracked cue is still playing.
            if (MessageQueue.Count >= MaxMessages)
            	StartTimeOfCurrentMessage = ClientManager.TotalGameTimeSeconds - DurationOfCurrentMessage;
            MessageQueue.Enqueue(label);
            // The placeholder keeps CurrentSecondaryMessage non-null, which the overrides below
            // rely on without checks.
            SecondaryMessageQueue.Enqueue(secondaryLabel != null ? secondaryLabel : UIManager.NullSecondaryLabel);
            ProgressLogics.Enqueue(barProgressLogic);
            CompletionAmounts.Enqueue(completionAmount);
            SoundBanks.Enqueue(soundBank);
            Cues.Enqueue(cue);
            TimeOfLastMessageAdd = ClientManager.TotalGameTimeSeconds;
        }
        /// <summary>
        /// Builds both labels from the queue's Font, Alignment and Tint; the secondary label is
        /// built only when its text is given.
        /// </summary>
        public void AddMessage(string message, FloatDelegate barProgressLogic = null, float completionAmount = 0, string secondaryMessage = null, string cue = null, SBType soundBank = SBType.KillStreaks)
        {
            AddMessage(new UIShadowedLabel(Alignment, BlendType.Alpha, Font, Tint, Tint, message, false, null), barProgressLogic, completionAmount,
                secondaryMessage == null ? null : new UIShadowedLabel(Alignment, BlendType.Alpha, Font, Tint, Tint, secondaryMessage, false, null), cue, soundBank);
        }
        /// <summary>
        /// Lets callers space messages by MinTimeBetweenMessageAdd; it changes no state.
        /// </summary>
        public bool CanAddMessage()
        {
            return ClientManager.TotalGameTimeSeconds - TimeOfLastMessageAdd >= MinTimeBetweenMessageAdd;
        }
        public override void AddControlToManager()
        {
            base.AddControlToManager();
            // The child labels exist only while a message is current, so this guard repeats in
            // each override below.
            if (CurrentMessage != null)
            {
                CurrentMessage.AddControlToManager();
                CurrentSecondaryMessage.AddControlToManager();
                BarBorder.AddControlToManager();
            }
        }
        public override void RemoveControlFromManager()
        {
            base.RemoveControlFromManager();
            if (CurrentMessage != null)
            {
                CurrentMessage.RemoveControlFromManager();
                CurrentSecondaryMessage.RemoveControlFromManager();
                BarBorder.RemoveControlFromManager();
            }
        }
        public override void Hide()
        {
            base.Hide();
            if (CurrentMessage != null)
            {
                CurrentMessage.Hide();
                CurrentSecondaryMessage.Hide();
                BarBorder.Hide();
            }
        }
        public override void SetAlphaMultiplier(float multiplier)
        {
            base.SetAlphaMultiplier(multiplier);
            if (CurrentMessage != null)
            {
                CurrentMessage.SetAlphaMultiplier(multiplier);
                CurrentSecondaryMessage.SetAlphaMultiplier(multiplier);
                BarBorder.SetAlphaMultiplier(multiplier);
            }
        }
        /// <summary>
        /// Feeds the current message and pending entries into copy through its AddMessage without
        /// cues, so copy's full-queue rule applies; this instance's label queue ends empty.
        /// </summary>
        public void CopyTo(UIMessageQueue copy)
        {
            if (CurrentMessage != null)
                copy.AddMessage(CurrentMessage, CurrentProgressLogic, CurrentCompletionAmount, CurrentSecondaryMessage, null, SBType.KillStreaks);
            while (MessageQueue.Count > 0)
                copy.AddMessage(MessageQueue.Dequeue(), ProgressLogics.Dequeue(), CompletionAmounts.Dequeue(), SecondaryMessageQueue.Dequeue(), null, SBType.KillStreaks);
            // Carried over so copy's CanAddMessage keeps the same spacing.
            copy.TimeOfLastMessageAdd = TimeOfLastMessageAdd;
        }
    }
}
