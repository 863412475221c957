/*
 * Grants the owner the kinetic harvest buff each time the owner really activates a movement
 * ability. The protected constructor, which Clone uses, turns off cost logic and subscribes to
 * ability activations; Dispose removes that subscription.
 */
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class KineticHarvest : Ability
    {
        public const float DamageBonus = .5f;

        public float Duration;

        public KineticHarvest(string name, AbilityAlignment alignment, float duration)
            : base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0)
        {
            Duration = duration;
        }

        protected KineticHarvest(string name, AbilityAlignment alignment, ushort id, float duration)
            : base(name, AbilityType.Passive, alignment, 0f, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            Duration = duration;
            DoActivationCostLogic = false;
            EventManager.OnAbilityActivation += OnAbilityActivation;
        }

        public void OnAbilityActivation(Ability activatedAbility, bool actualActivation)
        {
            // Calls where actualActivation is false are ignored, as are calls from other ships'
            // abilities and from non-movement abilities.
            if (actualActivation && activatedAbility.OwnerUID == OwnerUID && activatedAbility.IsMovementAbility)
                BuffManager.S_KineticHarvest.Apply(OwnerUID, OwnerUID, Duration - EstimatedLatency, 0f, 0f);
        }

        public override Ability Clone()
        {
            return new KineticHarvest(Name, Alignment, ID, Duration);
        }

        public override void Dispose()
        {
            EventManager.OnAbilityActivation -= OnAbilityActivation;
            base.Dispose();
        }
    }
}
