/*
 * Gives each message its own motion path instead of a fixed slot. Each message's velocity and
 * acceleration are stored when it is added and dropped when it is removed. On every Update the
 * message is placed at the list's display rectangle, shifted by how far it has moved at its age,
 * and the base class still fades it out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia;
using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;

namespace CydeTia.GUI.Controls
{
    public class UIAnimMessageList : UIMessageList
    {
        public Dictionary<UIControl, Vector2> Velocities;
        public Dictionary<UIControl, Vector2> Accelerations;

		public UIAnimMessageList(int maxActiveMessages, float maxMessageLifetime)
			: base(maxActiveMessages, maxMessageLifetime, true)
		{
            Velocities = new Dictionary<UIControl, Vector2>();
            Accelerations = new Dictionary<UIControl, Vector2>();
		}

        /// <summary>
        /// The base AddMessage runs first and may evict the oldest message through the
        /// RemoveMessage override. Dictionary.Add throws if this control is already a key.
        /// </summary>
        public void AddMessage(Vector2 velocity, UIControl control, Vector2? acceleration = null)
        {
            AddMessage(control);
            Velocities.Add(control, velocity);
            Accelerations.Add(control, acceleration == null ? Vector2.Zero : acceleration.Value);
        }

        protected override UIControl RemoveMessage()
        {
            UIControl control = base.RemoveMessage();
            Velocities.Remove(control);
            Accelerations.Remove(control);

            return control;
        }

        protected override void UpdateMessageDisplay(UIControl control, int index)
        {
            base.UpdateMessageDisplay(control, index);

            float time = ActiveMessageLifetimes[index];
            RectangleF rect = DisplayRectangle;
            // The offset is v*t + a*t²/2. For example, velocity (0,-40), no acceleration and an
            // age of 0.5 s give (0,-20).
            control.UpdateDisplayRect(rect.AdjustPosition(Velocities[control] * time + Accelerations[control] * time * time * .5f));
        }

        /// <summary>
        /// Left empty because positions come from motion in UpdateMessageDisplay, not from the slot
        /// rectangles.
        /// </summary>
        protected override void UpdateMessageRects()
        {}
    }
}
