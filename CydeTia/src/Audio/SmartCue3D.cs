using CydeTia.Interfaces;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace CydeTia.Audio
{
    /// <summary>
    /// Cue that follows a moving IAnimated owner and stops once the owner stops being live.
    /// </summary>
    public class SmartCue3D : Cue3D
    {
        public IAnimated Owner;

        public SmartCue3D() : base() {}

		public static new void Initialize(SmartCue3D smartCue)
		{
            smartCue.Owner = AudioManager.Owner;
            Cue3D.Initialize(smartCue);
		}

        public override bool Update(AudioListener listener, bool apply3D)
        {
            Vector3 velocity = new Vector3();
            // Owner liveness is reported as a byte, where 1 means live.
            bool isLive = (Owner.IsLive() == (byte)1);
            Position = Owner.GetPosition();
            if (Cue != null)
            {
                if (isLive)
                {
                    velocity = Owner.GetVelocity();
                }
                else if (!Cue.IsStopping)
                {
                    Cue.Stop(AudioStopOptions.AsAuthored);
                }
                if (apply3D)
                {
                    AudioManager.UpdateEmitter.Position = Position;
                    AudioManager.UpdateEmitter.Velocity = velocity;
                    Cue.Apply3D(listener, AudioManager.UpdateEmitter);
                }
                DoPowerRatioAndStopRequestLogic(listener);
                return Cue.IsStopped;
            }
            // if it's still live, AND we are now ready to play it because we've entered the proper range
            // based on the 'BankType' we will know whether or not to at least play the sound if we have a culling distance or not.
            if (isLive && Cue3D.CheckValid(this))
                Cue3D.OnValid(this);
            // A cue that was never created is finished when its owner dies or a stop is requested.
            return (!isLive || StopRequested);
        }

        public static new bool CheckValid(SmartCue3D instance)
        {
            // Loop and Engine banks skip distance culling and never create a cue here.
            if ((instance.Bank == SBType.Loop) || (instance.Bank == SBType.Engine))
                return true;
            return Cue3D.CheckValid(instance);
        }

        public static new void OnValid(SmartCue3D instance)
		{
            if ((instance.Bank == SBType.Loop) || (instance.Bank == SBType.Engine))
                return;
			Cue3D.OnValid(instance);
		}

        public static new void Clean(SmartCue3D smartCue)
		{
            Cue3D.Clean(smartCue);
		}
    }
}
