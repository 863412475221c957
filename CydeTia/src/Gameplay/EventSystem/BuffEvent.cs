using CydeTia.Gameplay.Buffs.BaseTypes;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// The buff that was applied or unapplied.
    /// </summary>
    public delegate void BuffEvent(Buff buff);
}
