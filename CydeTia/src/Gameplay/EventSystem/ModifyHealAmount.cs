using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Ability (null if not ability sourced), amount, healer UID, recipient UID. Returns the amount
    /// that is passed on; the amount may also be changed through the ref.
    /// </summary>
    public delegate float ModifyHealAmount(Ability ability, ref float amount, ushort healerUID, ushort recipientUID);
}
