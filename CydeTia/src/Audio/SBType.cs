namespace CydeTia.Audio
{
    /// <summary>
    /// The sound banks that AudioManager loads, one SoundBanks entry each.
    /// </summary>
    public enum SBType
    {
        Ability,
        Ambient,
        Explosion,
        Music,
        Shot,
        UI,
        Rostrum,
        Loop,
        Engine,
        Dialogue,
        KillStreaks
    }
}
