/*
 * Spawns afterimages of a model each time it has moved a set distance in 2D, for as long as its
 * own lifetime lasts. Update counts that lifetime down by the elapsed game seconds. Once the model
 * is far enough from the last recorded point, Update asks TransperencyAndDistortionManager for an
 * afterimage, but only if the model is on screen and opaque enough. Clone builds the same
 * generator for another model.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Interfaces;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models.AfterImage
{
    public class GameModelAfterImageByDistance : GameModelAfterImageGenerator
    {
        /// <summary>
        /// Kept squared so Update can compare squared lengths without a square root; a distance of
        /// 4 is stored as 16.
        /// </summary>
        public float DistancePerImageSquared;
        protected Vector2 LastPosition;
        protected IGameModel IGameModel;

        public GameModelAfterImageByDistance(IGameModel model, float lifetime, float afterImageLifetime, float afterImageAlphaPower, float distancePerImage)
            : base(model, lifetime, afterImageLifetime, afterImageAlphaPower)
        {
            IGameModel = model;
            DistancePerImageSquared = distancePerImage * distancePerImage;
            // Starting at the far corner makes the first difference huge, and its square overflows
            // to infinity, which still passes the distance test, so the first update records a
            // position at once.
            LastPosition = new Vector2(float.MaxValue, float.MaxValue);
        }

        /// <summary>
        /// Returns 0 once the lifetime has run out and 1 while it is still running.
        /// </summary>
        public override byte Update()
        {
            LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
            if (LifetimeRemaining <= 0f)
            {
                return 0;
            }

            Vector2 pos = IGameModel.GetPosition2D();

            Vector2 diff = new Vector2();
            diff.X = pos.X - LastPosition.X;
            diff.Y = pos.Y - LastPosition.Y;
            // With a distance of 4, a move of 3 in X and 4 in Y gives 25, which is at least 16, so
            // an image is considered.
            if ((diff.X * diff.X + diff.Y * diff.Y) >= DistancePerImageSquared)
            {
                if (Model.IsVisibleOnScreen())
                {
                    float alpha = Model.GetGameModel().Alpha;
                    if (alpha > StartAlphaThreshold)
                    {
                        TransperencyAndDistortionManager.Instance.AddAfterImage(Model.GetGameModel(), AfterImageLifetime, AfterImageAlphaPower, alpha);
                    }
                }
                // Recorded even when no image was added, so time spent offscreen or too faint
                // still resets the distance count.
                LastPosition = pos;
            }

            return 1;
        }

        public override GameModelAfterImageGenerator Clone(IGameModel model, float lifetime)
        {
            return new GameModelAfterImageByDistance(model, lifetime, AfterImageLifetime, AfterImageAlphaPower, (float)Math.Sqrt(DistancePerImageSquared));
        }
    }
}
