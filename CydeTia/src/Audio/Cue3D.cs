/*
 * Plays an XACT cue at a point in 3D space, reusing one instance for several sounds through a
 * static lifecycle. Initialize reads the pending sound settings from AudioManager's static fields.
 * CheckValid then tests whether the listener is within Distance, and OnValid fetches the cue,
 * positions it and plays it. On each frame, Update moves the emitter, carries out any queued stop
 * and throttles writes of the "PowerRatio" variable; it returns true once the cue has stopped.
 * Stop and SetPowerRatio only queue values for the next Update, and Clean disposes the cue and
 * resets state.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace CydeTia.Audio
{
	public class Cue3D
	{
		public Cue Cue;
		public Vector3 Position;
		protected bool StopRequested;
		protected float PowerRatio;
		/// <summary>
		/// The float.MinValue sentinels make the first interval and delta checks pass, because
		/// subtracting MinValue gives a huge difference.
		/// </summary>
		protected float LastPowerRatio = float.MinValue;
		protected float TimeOfLastPowerRatioSet = float.MinValue;
		
		// information needed to construct this correctly in the pool
		public SBType Bank;
		public string CueName;
		public float Distance; // used for culling
		public bool Apply3D;

		public Cue3D() { }

        public static void Initialize(Cue3D cue3D)
		{
			// Clean runs first, so a reused instance disposes its old cue and drops its old flags
			// before taking the new values.
			Clean(cue3D);
			cue3D.Position = AudioManager.Position;
			cue3D.Bank = AudioManager.Bank;
			cue3D.CueName = AudioManager.CueName;
			cue3D.Distance = AudioManager.Distance;
			cue3D.Apply3D = AudioManager.Apply3D;
		}		

		public virtual bool Update(AudioListener listener, bool apply3D)
		{
			if (apply3D && Apply3D)
			{
				AudioManager.UpdateEmitter.Position = Position;
				AudioManager.UpdateEmitter.Velocity = Vector3.Zero;
				Cue.Apply3D(listener, AudioManager.UpdateEmitter);
			}
			DoPowerRatioAndStopRequestLogic(listener);
			return Cue.IsStopped;
		}

		public void DoPowerRatioAndStopRequestLogic(AudioListener listener)
		{
            // The IsStopping and IsStopped checks mean Stop is issued only once, although
            // StopRequested stays true.
            if (StopRequested && !Cue.IsStopping && !Cue.IsStopped)
			{
				Cue.Stop(AudioStopOptions.AsAuthored);
			}
			// A negative PowerRatio means no value is pending. Once the interval has passed, the
			// pending value is consumed and reset to -1 even when it is not written, because the
			// change was too small or the listener was out of range.
			if (PowerRatio >= 0f)
			{
				if (CydeTia.Gameplay.ClientManager.TotalGameTimeSeconds - TimeOfLastPowerRatioSet >= AudioManager.SetVariableInterval)
				{
					if (Math.Abs(PowerRatio - LastPowerRatio) >= AudioManager.SetVariableDelta)
					{
						Vector3 vec = new Vector3();
						vec.X = listener.Position.X - Position.X;
						vec.Y = listener.Position.Y - Position.Y;
						vec.Z = listener.Position.Z - Position.Z;
						// Squared lengths are compared, so no square root is needed. For example,
						// with Distance 100 and an offset of (60, 80, 0), 3600 + 6400 = 10000 ≤
						// 10000, so the variable is set.
						if (vec.X * vec.X + vec.Y * vec.Y + vec.Z * vec.Z <= Distance * Distance) // within distance
						{
							Cue.SetVariable("PowerRatio", PowerRatio);
							LastPowerRatio = (float)PowerRatio;
							TimeOfLastPowerRatioSet = CydeTia.Gameplay.ClientManager.TotalGameTimeSeconds;
						}
					}
					PowerRatio = -1;
				}
			}
		}

		public static bool CheckValid(Cue3D instance)
		{
			if (AudioManager._AudioEngine == null)
				return false;
			// if we are in range of this audio, we should create the object
			Vector3 pos = AudioManager.Listener.Position;
			Vector3 vec = new Vector3();
			vec.X = instance.Position.X - pos.X;
			vec.Y = instance.Position.Y - pos.Y;
			vec.Z = instance.Position.Z - pos.Z;
			// The test is inclusive: a listener exactly Distance away counts as in range.
			if (vec.X * vec.X + vec.Y * vec.Y + vec.Z * vec.Z <= instance.Distance * instance.Distance)
				return true; // valid
			return false;
		}

		public static void OnValid(Cue3D instance)
		{
			instance.Cue = AudioManager.SoundBanks[instance.Bank].GetCue(instance.CueName);
			AudioManager.SetEmitter.Position = instance.Position;
			AudioManager.SetEmitter.Velocity = Vector3.Zero;
			if (instance.Apply3D)
				instance.Cue.Apply3D(AudioManager.Listener, AudioManager.SetEmitter);
			instance.Cue.Play();
		}
		
		public static void Clean(Cue3D cue3D)
		{
			cue3D.StopRequested = false;
			if (cue3D.Cue != null)
				cue3D.Cue.Dispose();
			cue3D.Cue = null;
			// -1 marks "no pending ratio" for DoPowerRatioAndStopRequestLogic.
			cue3D.PowerRatio = -1;
			cue3D.LastPowerRatio = float.MinValue;
			cue3D.TimeOfLastPowerRatioSet = float.MinValue;
		}

		public void SetPowerRatio(float value)
		{
			PowerRatio = value;
		}

		public void Stop()
		{
			StopRequested = true;
		}
	}
}
