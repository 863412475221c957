namespace CydeTia.Audio
{
    /// <summary>
    /// Names of sound bank cues, each the cue's own name in its bank.
    /// </summary>
    public static class SoundCueNamesV2
    {
        public const string blinkArrive = "blinkArrive";
        public const string casterVetNova = "casterVetNova";
        public const string growthPulse = "growthPulse";
        public const string miningLaser = "miningLaser";
        public const string overloadZap = "overloadZap";
        public const string repel = "repel";
        public const string staticDischarge = "staticDischarge";
    }
}
