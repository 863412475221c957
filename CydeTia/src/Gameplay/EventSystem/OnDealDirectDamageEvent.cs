using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Ability (null if not ability sourced), damage dealt, dealer UID, receiver UID, hit direction.
    /// </summary>
    public delegate void OnDealDirectDamageEvent(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection);
}
