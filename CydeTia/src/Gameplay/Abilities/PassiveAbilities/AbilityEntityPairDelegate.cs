using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// An effect run for an ability and a pair of entities (A, B), e.g. the killer and the victim.
    /// </summary>
    public delegate void AbilityEntityPairDelegate(Ability ability, Entity entityA, Entity entityB);
}
