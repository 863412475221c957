using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// The ability bound (null when the button is cleared) and the button it is bound to.
    /// </summary>
    public delegate void AbilityBoundEvent(Ability ability, ButtonType button);
}
