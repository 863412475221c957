using System;
using CydeTia.Gameplay;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Interfaces;

namespace CydeTia.Graphics.ThreeDimensional.Models.AfterImage {
	/// <summary>
	/// GameModelAfterImageGenerator based on seconds since the last after-image
	/// </summary>
	public class GameModelAfterImageByTime : GameModelAfterImageGenerator {

		/// <summary>
		/// Time between after-images
		/// </summary>
		public float TickInterval;
		/// <summary>
		/// Time since the last AfterImage was created
		/// </summary>
		public float ElapsedTickTime;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="model">the model to follow (should not be null)</param>
		/// <param name="lifetime">how long to spawn AfterImages for</param>
		/// <param name="afterImageLifetime">how long each AfterImage lasts</param>
		/// <param name="afterImageAlphaPower">lerps the Alpha value between the Model's alpha and 0. Should be in 0-1</param>
		/// <param name="tickInterval">minimum sample time in seconds</param>
		public GameModelAfterImageByTime(IGameModel model, float lifetime, float afterImageLifetime,
		                                 float afterImageAlphaPower, float tickInterval)
			: base(model, lifetime, afterImageLifetime, afterImageAlphaPower) {
			// Clamped so no more than one after-image is spawned per 1/60 s, whatever the caller
			// asks for.
			TickInterval = Math.Max(tickInterval, 1.0f / 60.0f);
			// Starting the counter at one full interval makes the first Update spawn an
			// after-image right away, provided the model is visible.
			ElapsedTickTime = tickInterval;
		}

		public override byte Update() {
			LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
			// A return of 0 tells the caller the generator has finished; 1 keeps it alive.
			if (LifetimeRemaining <= 0) return 0;//die
			ElapsedTickTime += ClientManager.ElapsedGameTimeSeconds;
			if (ElapsedTickTime >= TickInterval) {
				if (Model.IsVisibleOnScreen()) {
					float alpha = Model.GetGameModel().Alpha;
					if (alpha > StartAlphaThreshold) {
						TransperencyAndDistortionManager.Instance.AddAfterImage(Model.GetGameModel(),
						                                                        AfterImageLifetime, AfterImageAlphaPower, alpha);
					}
				}
				// Subtracting rather than resetting keeps any overshoot, so the average spacing
				// stays at TickInterval. The counter still advances while the model is off screen
				// or too faint, so no burst of images follows.
				ElapsedTickTime -= TickInterval;
			}
			return 1;
		}

		/// <summary>
		/// The copy keeps this generator's image settings and interval, but takes a new model and
		/// total lifetime.
		/// </summary>
		public override GameModelAfterImageGenerator Clone(IGameModel model, float lifetime) {
			return new GameModelAfterImageByTime(model, lifetime, AfterImageLifetime, AfterImageAlphaPower, TickInterval);
		}
	}
}
