/*
 * Cycles through a set of child UI controls one at a time, showing each for a set time with an
 * alpha fade in and out. Update counts down the active slide's time and, once its fade-out ends,
 * calls NextSlide. NextSlide draws from RemainingSlides, in order or at random, and refills it
 * from MasterSlides when it is empty. Adding the control to the manager resets the pool and starts
 * again from the first slide, which uses its own duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GUI.Controls;
using CydeTia.GameStateManagement.Screens;

namespace CydeTia.GUI.Controls
{
    public class UISlides : UIControl
    {
        public bool Shuffle;
        public float FadeTime;
        float CurrentSlideTime;
        float SlideTime;
        float FirstSlideTime;

        public UIControl ActiveSlide;
        List<UIControl> MasterSlides;
        List<UIControl> RemainingSlides;

        float FadeAlpha;
        /// <summary>
        /// Lets Update skip SetAlphaMultiplier calls on frames where the fade value has not
        /// changed.
        /// </summary>
        float LastFadeAlpha;
        float SlideTimeRemaining;

        /// <summary>
        /// MasterSlides.First() throws when no slides are passed, so at least one is required. The
        /// first slide stays in RemainingSlides until PlayFirstSlide removes it.
        /// </summary>
        public UISlides(float firstSlideTime, float slideTime, float fadeTime, bool shuffle, params UIControl[] slides)
        {
            FirstSlideTime = firstSlideTime;
            SlideTime = slideTime;
            CurrentSlideTime = firstSlideTime;
            FadeTime = fadeTime;
            Shuffle = shuffle;
            MasterSlides = slides.ToList();
            RemainingSlides = slides.ToList();
            ActiveSlide = MasterSlides.First();
            SlideTimeRemaining = slideTime;

            UIRectData = new Graphics.TwoDimensional.GUI.Vertices.VertexUIRect[0];
        }

        public override void  Update()
        {
            if (ActiveSlide != null && ActiveSlide.IsActive)
            {
                SlideTimeRemaining -= ClientManager.GameTimeSeconds;
                
                // Fade-in grows with time spent on the slide: with CurrentSlideTime 5 and FadeTime
                // 1, after 0.5 s the remaining time is 4.5 and alpha is 0.5.
                FadeAlpha = MathHelper.Clamp((CurrentSlideTime - SlideTimeRemaining) / FadeTime, 0f, 1f);

                if (SlideTimeRemaining < 0)
                {
                    // Once the slide's time has run out, alpha falls from 1 over FadeTime. With
                    // remaining -0.25 and FadeTime 1, alpha is 0.75, so each slide is on screen
                    // for its own time plus one FadeTime.
                    FadeAlpha = MathHelper.Clamp(1 + SlideTimeRemaining / FadeTime, 0f, 1f);
                    if (-SlideTimeRemaining >= FadeTime)
                        NextSlide();
                }

                if (FadeAlpha != LastFadeAlpha)
                    ActiveSlide.SetAlphaMultiplier(AlphaMultiplier * FadeAlpha);

                LastFadeAlpha = FadeAlpha;
            }

            base.Update();
        }

        public override void AddControlToManager()
        {
            if (!IsActive)
            {
                Reset();
                PlayFirstSlide();
            }

            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            if (ActiveSlide != null && ActiveSlide.IsActive)
                ActiveSlide.RemoveControlFromManager();

            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            if (ActiveSlide != null && ActiveSlide.IsActive)
                ActiveSlide.Hide();

            base.Hide();
        }

        /// <summary>
        /// The slide's alpha combines the parent multiplier with the current fade, the same product
        /// Update applies.
        /// </summary>
        public override void SetAlphaMultiplier(float multiplier)
        {
            if (ActiveSlide != null && ActiveSlide.IsActive)
                ActiveSlide.SetAlphaMultiplier(multiplier * FadeAlpha);
            
            base.SetAlphaMultiplier(multiplier);
        }

        public UIControl NextSlide()
        {
            UIControl slide = null;

            // An emptied pool is refilled in master order, so each round draws every slide once.
            if (RemainingSlides.Count == 0)
                Reset();

            int index = 0;
            if (Shuffle)
                index = ClientManager.Rand.Next(RemainingSlides.Count);

            slide = RemainingSlides[index];
            RemainingSlides.RemoveAt(index);

            if (ActiveSlide != null && ActiveSlide.IsActive)
                ActiveSlide.Hide();

            ActiveSlide = slide;

            // The new slide is only added to the manager while this control is shown. It goes on
            // this control's layer and gets its display rectangle.
            if (IsActive && !ActiveSlide.IsActive)
            {
                AddActiveSlide();
                ActiveSlide.UpdateDisplayRect(DisplayRectangle);
            }

            CurrentSlideTime = SlideTime;
            SlideTimeRemaining = CurrentSlideTime;

            return slide;
        }

        public UIControl PlayFirstSlide()
        {
            if (ActiveSlide != null && ActiveSlide.IsActive)
                ActiveSlide.Hide();

            ActiveSlide = MasterSlides.First();

            if (!ActiveSlide.IsActive)
            {
                AddActiveSlide();
                ActiveSlide.UpdateDisplayRect(DisplayRectangle);
            }

            RemainingSlides.Remove(ActiveSlide);

            CurrentSlideTime = FirstSlideTime;
            SlideTimeRemaining = CurrentSlideTime;

            return ActiveSlide;
        }

        public UIControl AddSlide(UIControl slide)
        {
            MasterSlides.Add(slide);
            RemainingSlides.Add(slide);

            return slide;
        }

        public void RemoveSlide(UIControl slide)
        {
            MasterSlides.Remove(slide);
            RemainingSlides.Remove(slide);
        }

        public void Reset()
        {
            RemainingSlides.Clear();
            for (int i = 0; i < MasterSlides.Count; i++)
                RemainingSlides.Add(MasterSlides[i]);
        }

        /// <summary>
        /// Switches the manager's active layer to this control's layer only while the slide is
        /// added, then restores the previous layer.
        /// </summary>
        void AddActiveSlide()
        {
            byte cachedLayer = UIManager.ActiveLayerIndex;
            UIManager.ActiveLayerIndex = LayerIndex;

            ActiveSlide.AddControlToManager();

            UIManager.ActiveLayerIndex = cachedLayer;
        }
    }
}
