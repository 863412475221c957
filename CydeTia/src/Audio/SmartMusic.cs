/*
 * Plays a music track through a ControlCue, with an optional intro-then-loop split. When
 * MusicTimeStamps gives 0, the plain cue plays and the track finishes when it stops. Otherwise
 * cue+"_intro" plays while a stopwatch runs, and the track switches to cue+"_loop" when the
 * elapsed time reaches TimeStamp or the intro stops first. Update forwards PowerRatio to the cue
 * each frame and returns true when the track is finished.
 */
using CydeTia.Interfaces;
using CydeTia.Util;
using System.Diagnostics;
using CydeTia.Gameplay;

namespace CydeTia.Audio
{
    public class SmartMusic : ControlCue
    {
        public string CueName;
        public float TimeStamp;
        public Stopwatch ElapsedTime;
        public bool ForcedStop;

        public SmartMusic(string cue, SmartParam power) : base(power)
        {
            CueName = cue;
            TimeStamp = AudioManager.MusicTimeStamps[cue];
            if (TimeStamp == 0)
            {
                Cue = AudioManager.PlaySound(SBType.Music, cue);
                return;
            }
            // The stopwatch exists only for split tracks; Update reads it only when TimeStamp > 0.
            ElapsedTime = new Stopwatch();
            ElapsedTime.Start();
            Cue = AudioManager.PlaySound(SBType.Music, cue + "_intro");
        }

        public override bool Update()
        {
            if (TimeStamp > 0)
            {
                if(ElapsedTime.Elapsed.TotalSeconds >= TimeStamp)
                {
                    PlayLoopingPortion();
                }
            }
            if (Cue.Cue != null)
            {
                Cue.SetPowerRatio((float)PowerRatio);
                if (Cue.Cue.IsStopped)
                {
                    return CheckValidStop();
                }
            }
            return false;
        }

        private bool CheckValidStop()
        {
            if (ForcedStop)
                return true;
            // A stopped split intro is treated as ended early, so the loop starts instead of the
            // track finishing.
            if (TimeStamp == 0)// regular music tracks always stop naturally
                return true;
            // stop the 'intro', and begin playing the 'loop'
            PlayLoopingPortion();
            return false;
        }

        private void PlayLoopingPortion()
        {
            // IsRunning is a one-time guard. After the first switch, Reset and Stop leave the
            // stopwatch not running, so later calls from either the timer path or CheckValidStop
            // do nothing.
            if (ElapsedTime.IsRunning)// sometimes slight inaccuricies can cause this to be 'double' called, which we want to protect against
            {
                Cue = AudioManager.PlaySound(SBType.Music, CueName + "_loop");
                ElapsedTime.Reset();
                ElapsedTime.Stop();
            }
        }

        public override void Stop()
        {
            base.Stop();
            // With ForcedStop set, CheckValidStop reports the track as finished instead of
            // starting the loop portion.
            ForcedStop = true;
        }
    }
}
