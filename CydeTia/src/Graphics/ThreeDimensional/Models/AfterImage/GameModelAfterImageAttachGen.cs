/*
 * Emits after-image copies of a model at a fixed interval for a limited lifetime, placing each at
 * the position, yaw and radius of a separate IAnimated image rather than the model. Update returns
 * 0 once the lifetime has run out and 1 while it is still running.
 */
using System;
using System.Linq;

using CydeTia.Gameplay;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Interfaces;

using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.ThreeDimensional.Models.AfterImage
{
    public class GameModelAfterImageAttachGen : GameModelAfterImageGenerator
    {
        public float TickInterval;
        public float ElapsedTickTime;
        public IAnimated Image;

        public GameModelAfterImageAttachGen(IGameModel model, IAnimated image, float lifetime, float afterImageLifetime, float afterImageAlphaPower, float tickInterval)
            : base(model, lifetime, afterImageLifetime, afterImageAlphaPower)
        {
            // The interval is floored at 1/60 s, but ElapsedTickTime starts at the raw value, so
            // an interval of 1/60 or more emits on the first Update.
            this.TickInterval = Math.Max(tickInterval, 1.0f / 60.0f);
            this.ElapsedTickTime = tickInterval;
            this.Image = image;
        }

        public override byte Update()
        {
            LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
            if (LifetimeRemaining <= 0.0f) { return 0; }
            ElapsedTickTime += ClientManager.ElapsedGameTimeSeconds;

            // At most one copy is made per Update; subtracting keeps the remainder, so a long
            // frame's overshoot carries into later frames, and the timer advances even while the
            // model is off screen.
            if (ElapsedTickTime >= TickInterval)
            {
                if (Model.IsVisibleOnScreen())
                {
                    TransperencyAndDistortionManager.Instance.AddAfterImage(Model.GetGameModel(), this.Image.GetPosition(), new Vector3(0, this.Image.GetRotation(), 0), Vector3.Zero, AfterImageLifetime, AfterImageAlphaPower, false, 1f).Scale = Image.GetRadius();
                }
                ElapsedTickTime -= TickInterval;
            }
            return 1;
        }

        public override GameModelAfterImageGenerator Clone(IGameModel model, float lifetime)
        {
            // The clone shares this Image but takes the new model and lifetime.
            return new GameModelAfterImageAttachGen(model, this.Image, lifetime, this.AfterImageLifetime, this.AfterImageAlphaPower, this.TickInterval);
        }
    }
}
