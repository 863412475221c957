/*
 * Pairs a 3D cue with a SmartParam, and on each Update feeds the parameter's current value into
 * the cue as its power ratio.
 */
namespace CydeTia.Audio
{
    using CydeTia.Util;

    public class ControlCue
    {
        public Cue3D Cue;

        public SmartParam PowerRatio;

        public ControlCue(SmartParam power)
        {
            this.PowerRatio = power;
        }

        public ControlCue(SBType sb, string cue, SmartParam power)
        {
            this.Cue = AudioManager.PlaySound(sb, cue);
            this.PowerRatio = power;
        }

        public virtual bool Update()
        {
            if (Cue.Cue != null)
            {
                this.Cue.SetPowerRatio((float)this.PowerRatio);
                // True once the sound stops, so callers can drop it; a null inner cue reads as
                // still playing.
                return this.Cue.Cue.IsStopped;
            }
            else
            {
                return false;
            }
        }

        // a forced stop
        public virtual void Stop()
        {
            this.Cue.Stop();
        }

        public void Reset()
        {
            this.PowerRatio.Reset();
        }
    }
}
