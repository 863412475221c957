using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// The activated ability, and whether this is its actual activation (false when a charging
    /// ability only begins its charge).
    /// </summary>
    public delegate void OnAbilityActivationEvent(Ability ability, bool actualActivation);
}
