using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Ability (null if not ability sourced), amount healed, healer UID, recipient UID.
    /// </summary>
    public delegate void OnHealEvent(Ability ability, float amount, ushort healerUID, ushort recipientUID);
}
