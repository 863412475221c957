/*
 * Event action that plays the cue named CueName from the given sound bank through AudioManager
 * when run locally. Clone builds a new action with the same bank and cue, and ToString formats
 * both for display.
 */
using System;
using CydeTia.Audio;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ACue : EventAction
    {
        public SBType SoundBank;

        public string CueName;

        public ACue(SBType soundBank, string cueName)
        {
            SoundBank = soundBank;
            CueName = cueName;
        }

        public override void DoActionLocal()
        {
            AudioManager.PlaySound(SoundBank, CueName);
        }

        public override EventAction Clone()
        {
            return new ACue(SoundBank, CueName);
        }

        #region String Operators/Formatting

        public override string ToString()
        {
            return "[ACue] - SBank: " + SoundBank + ", CueName: " + CueName; ;
        }

        #endregion
    }
}
