/*
 * Makes a UIList whose controls animate in one after another when the list becomes active. Each
 * control takes TransTime seconds and starts i × (TransTime × StaggerAmount + StaggerTime) seconds
 * after activation. AddControlToManager records the start time and resets AnimData. Each Update
 * then compares each control's progress on the previous and current frame to fire begin, per-frame
 * and end hooks, which drive an optional transition sound and a finish sound, and it passes
 * clamped progress to AnimData.UpdateTransition. While controls animate, YOffset scrolls towards
 * MaxYOffset and base.Update is skipped; after the last control finishes, base.Update takes over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Audio;
using CydeTia.Gameplay;

namespace CydeTia.GUI.Controls
{
    public class UIAnimList : UIList
    {
        // Attributes
        public float TransTime;
        /// <summary>
        /// Fraction of TransTime between the starts of neighbouring controls; 1 makes each start
        /// when the previous ends, smaller values overlap them.
        /// </summary>
        public float StaggerAmount;
        /// <summary>
        /// Fixed extra seconds added to each start offset, so it also lengthens GetTotalTime by
        /// (count − 1) × StaggerTime.
        /// </summary>
        public float StaggerTime;

        public UIAnimData AnimData;

        public const String TransitionSoundDef = null;
        public string TransitionSound;
        public const String TransitionFinishSoundDef = null;
        public string TransitionFinishSound;
        /// <summary>
        /// Transition sound per control, created on activation, filled by BeginAnimation and set to
        /// null by DisposeSounds.
        /// </summary>
        private Dictionary<UIControl, Cue3D> Sounds;

        /// <summary>
        /// Game time in seconds at activation; every elapsed time is measured from it.
        /// </summary>
        private float InTime;
        /// <summary>
        /// Elapsed time of the previous animating frame; comparing it with the current one detects
        /// each control's begin and end edges exactly once.
        /// </summary>
        private float LastElapsedTime;
        private int AnimIndex;

        public bool FinishedAnimating;

        // Constructors
        public UIAnimList(UIAnimData animData, float transTime, float staggerAmout, float staggerTime,
            UITheme theme, int maxVisibleElements, float scrollSpeed = 0.03f, String transitionSound = null,
            String transitionFinishSound = null) :
            base(theme, maxVisibleElements, scrollSpeed)
        {
            AnimData = animData;
            TransTime = transTime;
            StaggerAmount = staggerAmout;
            StaggerTime = staggerTime;

            TransitionSound = transitionSound;
            TransitionFinishSound = transitionFinishSound;
        }

        public UIAnimList(UIAnimData animData, float transTime, float staggerAmout, float staggerTime,
            UITheme theme, int maxVisibleElements, float scrollSpeed,
            String transitionSound = null, String transitionFinishSound = null,
            params UIControl[] controls) :
            base(theme, maxVisibleElements, scrollSpeed, controls)
        {
            AnimData = animData;
            TransTime = transTime;
            StaggerAmount = staggerAmout;
            StaggerTime = staggerTime;

            TransitionSound = transitionSound;
            TransitionFinishSound = transitionFinishSound;
        }

        public UIAnimList(UIAnimData animData, float transTime, float staggerAmout, float staggerTime,
            UITheme theme, int maxVisibleElements, float scrollSpeed,
            List<UIControl> controls, String transitionSound = null, String transitionFinishSound = null) :
            base(theme, maxVisibleElements, scrollSpeed, controls)
        {
            AnimData = animData;
            TransTime = transTime;
            StaggerAmount = staggerAmout;
            StaggerTime = staggerTime;

            TransitionSound = transitionSound;
            TransitionFinishSound = transitionFinishSound;
        }

        // Methods
        public override void AddControlToManager()
        {
            if (!IsActive)
            {
                // The clock restarts only on the inactive-to-active change, so adding an already
                // active list does not replay the animation.
                InTime = ClientManager.TotalGameTimeSeconds;
                LastElapsedTime = 0.0f;
                AnimIndex = 0;
                Sounds = new Dictionary<UIControl, Cue3D>();

                AnimData.Reset();
            }
            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            if (IsActive)
            {
                // Stops transition sounds still playing so they do not outlive the list; Hide does
                // the same.
                DisposeSounds();
            }

            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            if (IsActive)
            {
                DisposeSounds();
            }

            base.Hide();
        }
        
        public override void Update()
        {
            // With 3 controls, TransTime 0.5, StaggerAmount 0.4 and StaggerTime 0.1, starts are
            // 0.3 s apart and TotalTime is 0.6 + 0.5 = 1.1 s.
            float TotalTime = GetTotalTime();

            // YOffset stays 0 until TimeUntilLastIndex, then grows linearly to reach MaxYOffset at
            // TotalTimeUntilLastIndex; MaxVisibleElements 5, StaggerAmount 0.5 and TransTime 1
            // give LastIndex 3, a start of 1.0 s and an end of TotalTime − 1.
            float LastIndex = Math.Max(0.0f, MaxVisibleElements - 1.0f / StaggerAmount);
            float TimeUntilLastIndex = LastIndex * StaggerAmount * TransTime;
            TimeUntilLastIndex -= StaggerAmount * TransTime;
            float TotalTimeUntilLastIndex = TotalTime - StaggerAmount * TransTime * 2;

            if (LastElapsedTime < TotalTime)
            {
                float ElapsedTime = ClientManager.TotalGameTimeSeconds - InTime;
                YOffset = Math.Max(0.0f, (ElapsedTime - TimeUntilLastIndex) /
                    (TotalTimeUntilLastIndex - TimeUntilLastIndex) * MaxYOffset);

                UpdateDisplayRect(DisplayRectangle);

                for (int i = 0; i < Controls.Count; i++)
                {
                    // Progress of control i on the previous and this frame, 0 at its start and 1
                    // at its end; a control jumping from ≤ 0 to ≥ 1 in one frame gets
                    // BeginAnimation then EndAnimation without PlayAnimation.
                    float LastTime = (LastElapsedTime - i * (TransTime * StaggerAmount + StaggerTime)) / TransTime;
                    float CurTime = (ElapsedTime - i * (TransTime * StaggerAmount + StaggerTime)) / TransTime;

                    if (LastTime <= 0.0f && CurTime > 0.0f)
                        BeginAnimation(Controls[i]);

                    if (LastTime > 0.0f && CurTime < 1.0f)
                        PlayAnimation(Controls[i], CurTime);

                    if (LastTime < 1.0f && CurTime >= 1.0f)
                        EndAnimation(Controls[i]);

                    float t = MathHelper.Clamp(CurTime, 0.0f, 1.0f);

                    // Each control gets clamped progress up to the frame it reaches 1, so its last
                    // call passes t = 1.
                    if(LastTime < 1.0f)
                        AnimData.UpdateTransition(Controls[i], i, Controls[i].DisplayRectangle, t);
                }

                LastElapsedTime = ElapsedTime;

                FinishedAnimating = false;
            }
            else
            {
                FinishedAnimating = true;
                // Normal list behaviour resumes here, once every control has finished.
                base.Update();
            }
        }

        private void BeginAnimation(UIControl c)
        {
            // Empty-text labels act as spacers: they still animate through AnimData but never
            // enter Sounds, so PlayAnimation and EndAnimation must skip them too.
            if (IsSpacer(c))
                return;

            if (TransitionSound != null)
                Sounds.Add(c, AudioManager.PlaySound(SBType.UI, TransitionSound));
        }

        private void PlayAnimation(UIControl c, float t)
        {
            if (IsSpacer(c))
                return;

            if (TransitionSound != null)
                Sounds[c].SetPowerRatio(t);
        }

        private void EndAnimation(UIControl c)
        {
            if (IsSpacer(c))
                return;

            if (TransitionSound != null)
                Sounds[c].Stop();

            if (TransitionFinishSound != null)
                AudioManager.PlaySound(SBType.UI, TransitionFinishSound);
        }

        private void DisposeSounds()
        {
            foreach (UIControl c in Sounds.Keys)
            {
                Sounds[c].Stop();
            }
            Sounds.Clear();
            Sounds = null;
        }

        private bool IsSpacer(UIControl c)
        {
            return c is UILabel && (c as UILabel).Text == "";
        }

        private float GetTotalTime()
        {
            // Start offset of the last control, (count − 1) × (StaggerAmount × TransTime +
            // StaggerTime), plus its own TransTime.
            return (Controls.Count - 1) * StaggerAmount * TransTime + TransTime +
                        (Controls.Count - 1) * StaggerTime;
        }

        public void FinishAnimation()
        {
            // MaxValue sends Update to the finished branch; begin and end hooks are skipped, so no
            // finish sound plays.
            LastElapsedTime = Single.MaxValue;
            for (int i = 0; i < Controls.Count; i++)
            {
                AnimData.UpdateTransition(Controls[i], i, Controls[i].DisplayRectangle, 1);
            }
            YOffset = MaxYOffset;
            UpdateDisplayRect(DisplayRectangle);
            // Runs the finished branch at once so FinishedAnimating and base state update this
            // frame.
            Update();
        }
    }
}
