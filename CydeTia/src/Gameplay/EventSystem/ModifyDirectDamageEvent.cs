using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Ability (null if not ability sourced), damage, dealer UID, receiver UID, hit direction.
    /// Returns the damage that is passed on; the damage may also be changed through the ref.
    /// </summary>
    public delegate float ModifyDirectDamageEvent(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection);
}
