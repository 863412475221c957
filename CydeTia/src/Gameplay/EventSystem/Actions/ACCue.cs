/*
 * An event action that makes sure an audio control cue with a given key exists, creating it from
 * its sound bank, cue name and starting power ratio, then applies a copy of an optional parameter
 * delta. When DoFinishOnJoin is set, the same steps run for a player joining after the event has
 * finished.
 */
using CydeTia.Audio;
using CydeTia.Gameplay.Managers;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ACCue : EventAction
    {
        public string Key;
        public SBType SoundBank;
        public string CueName;
        public float InitPowerRatio;
        public ParamDelta Delta; //Adjust after construction and initialization.
        public bool DoFinishOnJoin;

        public ACCue(string key, ParamDelta delta = null, string cueName = "select", SBType soundBank = SBType.UI, float initPowerRatio = 0, bool doFinishOnJoin = true)
            : base()
        {
            Key = key;
            SoundBank = soundBank;
            CueName = cueName;
            InitPowerRatio = initPowerRatio;
            Delta = delta;
            DoFinishOnJoin = doFinishOnJoin;
        }

        public override void DoActionLocal()
        {
            // The cue is created only on the first run for a key; later runs reuse it and ignore
            // SoundBank, CueName and InitPowerRatio.
            if (!AudioManager.ControlCueExists(Key))
            {
                AudioManager.AddControlCue(Key, new ControlCue(SoundBank, CueName, new SmartParam(InitPowerRatio, 0, 1)));
            }
            if (Delta != null)
            {
                // A clone is passed each time, so the stored Delta is not handed to the audio
                // manager and every run adjusts the cue again.
                AudioManager.AdjustControlCue(Key, Delta.Clone());
            }
        }

        public override void FinishedOnJoinLogic()
        {
            if (DoFinishOnJoin) DoActionLocal();
        }

        public override EventAction Clone()
        {
            // The clone shares the same Delta instance, which is safe to share only because
            // DoActionLocal clones it at use.
            return new ACCue(Key, Delta, CueName, SoundBank, InitPowerRatio, DoFinishOnJoin);
        }

        public override string ToString()
        {
            return "[ACCue] - Key: " + Key + ", SBank: " + SoundBank + ", Cue: " + CueName + ", InitPowerRatio: " + InitPowerRatio + ", DoFinishOnJoin: " + DoFinishOnJoin;
        }
    }
}
