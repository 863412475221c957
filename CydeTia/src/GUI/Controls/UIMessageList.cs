/*
 * Keeps a queue of at most MaxActiveMessages message controls, each paired with its creation time,
 * and fades every message out linearly until it reaches MaxMessageLifetime. When a message is
 * added past capacity, the oldest is removed first. UpdateDisplayRect splits the list's rectangle
 * into equal rows, and UpdateMessageRects places the newest message in row 0 and older ones after
 * it. Update recomputes each message's age, fades the live ones through the virtual
 * UpdateMessageDisplay, and removes as many messages from the front as have expired. Registration
 * with the UI manager, unregistration and hiding are passed on to every queued message.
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
    public class UIMessageList : UIControl
    {
        protected int MaxActiveMessages;
        protected float MaxActiveReciprocal;

        protected float MaxMessageLifetime;
        protected float MaxMessageLifetimeReciprocal;

        protected Queue<UIControl> Messages;
        /// <summary>
        /// There is one row rectangle per allowed message, and it is rebuilt on each
        /// UpdateDisplayRect.
        /// </summary>
        protected RectangleF[] ControlRects;
        protected Queue<float> MessageCreationTimes;
        /// <summary>
        /// Holds ages in seconds, in the same order as Messages. It is refilled at the start of
        /// each Update.
        /// </summary>
        protected List<float> ActiveMessageLifetimes;

        protected bool ScrollUpdward;

        public bool UseEGT;
        protected float Time
        {
            get
            {
                // UseEGT picks TotalElapsedGameTimeSeconds instead of TotalGameTimeSeconds.
                // Creation times and ages must be measured on the same clock.
                return !UseEGT ? ClientManager.TotalGameTimeSeconds : ClientManager.TotalElapsedGameTimeSeconds;
            }
        }


        public UIMessageList(int maxActiveMessages, float maxMessageLifetime, bool scrollUpward = true)
        {
            MaxActiveMessages = maxActiveMessages;
            MaxActiveReciprocal = 1f / maxActiveMessages;

            MaxMessageLifetime = maxMessageLifetime;
            MaxMessageLifetimeReciprocal = 1f / MaxMessageLifetime;

            ScrollUpdward = scrollUpward;
            Messages = new Queue<UIControl>(maxActiveMessages);
            ControlRects = new RectangleF[maxActiveMessages];
            MessageCreationTimes = new Queue<float>(maxActiveMessages);
            ActiveMessageLifetimes = new List<float>(maxActiveMessages);
            UIRectData = new VertexUIRect[0];
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            base.UpdateDisplayRect(rect);

            float start;
            float dest;
            int index;
            // Each row's Position is its top edge. Going upward, an extra one-row offset is added,
            // so row 0 sits flush against the bottom. For example, with Top 0, Bottom 100 and 4
            // rows, row 0 starts at lerp(100,0,0.25)=75 and row 3 at 0. Going downward, row 0
            // starts at 0 and row 3 at 75, each 25 high.
            if (ScrollUpdward)
            {
                start = DisplayRectangle.Bottom;
                dest = DisplayRectangle.Top;
                index = 1;
            }
            else
            {
                start = DisplayRectangle.Top;
                dest = DisplayRectangle.Bottom;
                index = 0;
            }

            for (int i = 0; i < ControlRects.Length; i++)
            {
                ControlRects[i].Position.X = DisplayRectangle.Position.X;
                ControlRects[i].Position.Y = MathHelper.Lerp(start, dest, (index + i) * MaxActiveReciprocal);
                ControlRects[i].Size.X = DisplayRectangle.Size.X;
                ControlRects[i].Size.Y = DisplayRectangle.Size.Y * MaxActiveReciprocal;
            }
            
            UpdateMessageRects();
        }

        protected virtual void UpdateMessageRects()
        {
            // The queue enumerates from oldest to newest, so the oldest message gets the highest
            // row and the newest gets row 0.
            int index = Messages.Count - 1;
            foreach (UIControl control in Messages)
            {
                control.UpdateDisplayRect(ControlRects[index]);
                index--;
            }
        }

        public override void Update()
        {
            //Fade out old messages.
            int numOldMessages = 0;
            int index = 0;

            ActiveMessageLifetimes.Clear();
            foreach (float creationTime in MessageCreationTimes)
            {
                // Ages are rebuilt from creation times on every call, so the index here matches
                // the queue position used below.
                float diff = Time - creationTime;
                ActiveMessageLifetimes.Add(diff);
            }

            float oldestMessageLifetime;

            foreach (UIControl control in Messages)
            {
                oldestMessageLifetime = ActiveMessageLifetimes[index];
                if (oldestMessageLifetime < MaxMessageLifetime)
                {
                    UpdateMessageDisplay(control, index);
                }
                else
                {
                    // Expired messages are only counted here. Removing them inside the foreach
                    // would change the queue during enumeration, which throws
                    // InvalidOperationException.
                    ++numOldMessages;
                }
                ++index;
            }

            //Remove all old messages.
            for(int i = 0; i < numOldMessages; ++i)
            {
                // RemoveMessage always dequeues from the front, so this removes the first
                // numOldMessages entries in queue order.
                RemoveMessage();
            }
        }

        protected virtual void UpdateMessageDisplay(UIControl control, int index)
        {
            // Alpha falls linearly to 0 at the lifetime limit. For example, a lifetime of 4 s and
            // an age of 1 s give 0.75 times AlphaMultiplier.
            control.SetAlphaMultiplier(AlphaMultiplier * (1 - ActiveMessageLifetimes[index] * MaxMessageLifetimeReciprocal));
        }

        public void AddMessage(UIControl control, float? creationTime = null)
        {
            if (IsActive)
            {
                // The list's own layer is made active while the message registers, so the message
                // lands on that layer. The caller's layer is then restored.
                byte temp = UIManager.ActiveLayerIndex;
                UIManager.ActiveLayerIndex = LayerIndex;
                control.AddControlToManager();
                UIManager.ActiveLayerIndex = temp;
            }
            Messages.Enqueue(control);
            // Without an explicit time the message is stamped now. CopyTo passes the old stamp so
            // the fade carries on.
            MessageCreationTimes.Enqueue(creationTime == null ? Time : creationTime.Value);

            // The queue may exceed capacity by only one, and only until this check removes the
            // oldest entry.
            if (Messages.Count > MaxActiveMessages)
            {
                RemoveMessage();
            }
            else
            {
                UpdateMessageRects();
            }
        }
        /// <summary>
        /// Dequeue throws on an empty queue. The removed control is returned so overrides can drop
        /// their own per-message data.
        /// </summary>
        protected virtual UIControl RemoveMessage()
        {
            UIControl control = Messages.Dequeue();
            control.RemoveControlFromManager();
            MessageCreationTimes.Dequeue();

            UpdateMessageRects();

            return control;
        }

        public override void AddControlToManager()
        {
            base.AddControlToManager();
            foreach(UIControl control in Messages)
            {
                control.AddControlToManager();
            }
        }
        public override void RemoveControlFromManager()
        {
            base.RemoveControlFromManager();
            foreach (UIControl control in Messages)
            {
                control.RemoveControlFromManager();
            }
        }
        public override void Hide()
        {
            base.Hide();
            foreach (UIControl control in Messages)
            {
                control.Hide();
            }
        }

        public void SetMaxMessageTime(float max)
        {
            MaxMessageLifetime = max;
            // The reciprocal is kept in step with the limit because UpdateMessageDisplay
            // multiplies by it.
            MaxMessageLifetimeReciprocal = 1f / max;
        }

        /// <summary>
        /// Drains this list into copy in the same order with the original creation times, leaving
        /// this list empty. UseEGT is copied first so the copy reads those times on the same clock.
        /// If copy has fewer slots, its AddMessage evicts the oldest.
        /// </summary>
        public void CopyTo(UIMessageList copy)
        {
            copy.UseEGT = UseEGT;
            while (Messages.Count > 0)
            {
                copy.AddMessage(Messages.Dequeue(), MessageCreationTimes.Dequeue());
            }
        }
    }
}
