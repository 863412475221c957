using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Predicate over an ability, returning true when it passes.
    /// </summary>
    public delegate bool AbilityBoolDelegate(Ability ability);
}
