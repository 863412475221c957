using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// The ability the event is about.
    /// </summary>
    public delegate void OnAbilityEvent(Ability ability);
}
