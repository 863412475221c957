using Microsoft.Xna.Framework;

namespace CydeTia.GUI
{
    using CydeTia.GUI.Controls;
    using CydeTia.Util;

    /// <summary>
    /// Basic implementation of basic transition data.
    /// </summary>
    public class UIAnimData
    {
        /// <summary>
        /// Translation value
        /// </summary>
        public Vector2 Translation;

        /// <summary>
        /// Scale value
        /// </summary>
        public Vector2 Scale;

        /// <summary>
        /// Alpha value
        /// </summary>
        public float Alpha;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIAnimData"/> class.
        /// </summary>
        /// <param name="translation">Translation value</param>
        /// <param name="scale">scale value</param>
        /// <param name="alpha">alpha value</param>
        public UIAnimData(Vector2 translation, Vector2 scale, float alpha)
        {
            Translation = translation;
            Scale = scale;
            Alpha = alpha;
        }

        /// <summary>
        /// Applies this UI Data to the controls given the transition data provided.
        /// </summary>
        /// <param name="control">control to apply this to.</param>
        /// <param name="index">child index of control</param>
        /// <param name="desiredRect">desired rectangle to use</param>
        /// <param name="transition">transition value</param>
        public virtual void UniqueTransition(UIControl control, int index, RectangleF desiredRect, float transition)
        {
            // RectangleF is copied by value here, so desiredRect itself is not changed.
            RectangleF lerpedRect = desiredRect;

            // Offset and scale shrink to nothing as transition goes from 0 to 1. At 0.25, with
            // Translation.X = 100, the rect is shifted by 75.
            float lessTransition = 1f - transition;

            lerpedRect.Position.X += Translation.X * lessTransition;
            lerpedRect.Position.Y += Translation.Y * lessTransition;

            // At transition 0 the size is the desired size times Scale, and at 1 it is the desired
            // size. With Scale.X = 0.5 and transition 0.5, width is multiplied by 0.75.
            lerpedRect.Size.X *= MathHelper.Lerp(Scale.X, 1f, transition);
            lerpedRect.Size.Y *= MathHelper.Lerp(Scale.Y, 1f, transition);

            control.UpdateDisplayRect(lerpedRect);
            // Alpha moves from Alpha to 1 and is applied as a multiplier on the control.
            control.SetAlphaMultiplier(MathHelper.Lerp(Alpha, 1f, transition));
        }

        /// <summary>
        /// Applies this UI Data to the controls given the transition data provided.
        /// </summary>
        /// <param name="control">control to apply this to.</param>
        /// <param name="index">child index of control</param>
        /// <param name="desiredRect">desired rectangle to use</param>
        /// <param name="transition">transition value</param>
        public void UpdateTransition(UIControl control, int index, RectangleF desiredRect, float transition)
        {
            // this control is about to be moved away, hide it immediately
            if (transition <= 0)
            {
                // UniqueTransition still runs after this and sets the display rect again. In this
                // base class the zero-size rect therefore doesn't last past this call.
                control.UpdateDisplayRect(new RectangleF(0, 0));
            }

            // Virtual, so subclasses can use index to vary the animation for each child.
            UniqueTransition(control, index, desiredRect, transition);
        }

        /// <summary>
        /// Resets this Uiinfo.
        /// </summary>
        public virtual void Reset()
        {
        }
    }
}
