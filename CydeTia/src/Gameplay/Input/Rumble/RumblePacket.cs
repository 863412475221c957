namespace CydeTia.Gameplay.Input.Rumble {
	using System;

	// STRUCT RULES:
	// can't: have parameterless default constructor, field initializers, destructors/finalizers
	// Copy on assignment (don't change to reference type)
	// Don't use virtual/abstract/protected/protected internal members
	// If you have the choice, use a class instead of a struct
	// Make instance of structs readonly (immutable)
	public struct RumblePacket {
		/// <summary>
		/// Longer requested durations are clamped to this many seconds in the constructor.
		/// </summary>
		public const float MaxRumbleDuration = 4f;

		private float CreationTime;
		private float Duration;

		private float SlowStrengthInit;
		private float FastStrengthInit;

		private float SlowStrengthEnd;
		private float FastStrengthEnd;

		/// <summary>
		/// Strengths are interpolated from the Init values at creation to the End values when
		/// Duration has elapsed.
		/// </summary>
		public RumblePacket(float duration, float slowStrengthInit, float fastStrengthInit, float slowStrengthEnd, float fastStrengthEnd) {
			this.CreationTime = ClientManager.TotalGameTimeSeconds;
			this.Duration = Math.Min(duration, MaxRumbleDuration);

			this.SlowStrengthInit = slowStrengthInit;
			this.FastStrengthInit = fastStrengthInit;

			this.SlowStrengthEnd = slowStrengthEnd;
			this.FastStrengthEnd = fastStrengthEnd;
		}

		/// <summary>
		/// Returns 0 once the packet has outlived its duration, 1 while it is still active.
		/// </summary>
		public int Update() {
			float currentAmt = (Duration + CreationTime) - ClientManager.TotalGameTimeSeconds;

			if (currentAmt < 0) {
				return 0;
			}

			return 1;
		}

		public float SlowStrength {
			get {
				// The remaining-time fraction runs from 1 down to 0, so with Init 1, End 0 and
				// Duration 2, one second in gives 0 - (0 - 1) * 0.5 = 0.5.
				return SlowStrengthEnd - (SlowStrengthEnd - SlowStrengthInit) * (((Duration + CreationTime) - ClientManager.TotalGameTimeSeconds) / Duration);
			}
		}

		public float FastStrength {
			get {
				return FastStrengthEnd - (FastStrengthEnd - FastStrengthInit) * (((Duration + CreationTime) - ClientManager.TotalGameTimeSeconds) / Duration);
			}
		}
	}
}
