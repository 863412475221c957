/*
 * Abstract base for effects that make fading after-images of a game model. It stores the model, a
 * lifetime countdown, and the after-image lifetime and alpha power; subclasses supply Update,
 * which returns a byte, and Clone, which rebuilds the generator for another model and lifetime.
 */
using CydeTia.Interfaces;

namespace CydeTia.Graphics.ThreeDimensional.Models.AfterImage
{
    public abstract class GameModelAfterImageGenerator
    {
        protected const float StartAlphaThreshold = 0.05f;

        public IGameModel Model;

        public float Lifetime;
        public float LifetimeRemaining;
        public float AfterImageLifetime;
        public float AfterImageAlphaPower;

        public GameModelAfterImageGenerator(IGameModel model, float lifetime, float afterImageLifetime, float afterImageAlphaPower)
        {
            Model = model;
            Lifetime = lifetime;
            // The countdown starts full, so a new generator begins with its whole lifetime
            // remaining.
            LifetimeRemaining = lifetime;
            AfterImageLifetime = afterImageLifetime;
            AfterImageAlphaPower = afterImageAlphaPower;
        }

        public abstract byte Update();
        public abstract GameModelAfterImageGenerator Clone(IGameModel model, float lifetime);
    }
}
