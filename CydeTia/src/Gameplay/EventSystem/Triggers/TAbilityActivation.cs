/*
 * Counts ability activations that pass two optional filters, one on who activated the ability and
 * one on which ability it was, and advances the counter trigger for each match. Initialize
 * subscribes to EventManager.OnAbilityActivation and Dispose unsubscribes, so matches are counted
 * only between those calls. Clone rebuilds the trigger from its filters, required count and
 * progress message.
 */
using CydeTia.Gameplay.Abilities;
using CydeTia.Networking.Enums;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TAbilityActivation : CounterTrigger
    {
        public ETargets Activators;
        public EAbilities Abilities;

        public TAbilityActivation(ETargets validActivators, EAbilities abilities, ushort numActivationsNeeded = 1, string message = null)
            : base(numActivationsNeeded, message)
        {
            this.Activators = validActivators;
            this.Abilities = abilities;
        }

        public override void Initialize()
        {
            EventManager.OnAbilityActivation += OnActivation;

            base.Initialize();
        }

        public override void Dispose()
        {
            EventManager.OnAbilityActivation -= OnActivation;

            base.Dispose();
        }

        /// <summary>
        /// Events whose actualActivation flag is false are dropped at once.
        /// </summary>
        public void OnActivation(Ability ability, bool actualActivation)
        {
            if (!actualActivation)
            {
                return;
            }

            // A null filter leaves its flag true, so that filter accepts any value.
            bool activatorPass = true;
            bool abilityPass = true;

            if (this.Activators != null)
            {
                // The activator is found by looking up the ability's OwnerUID in
                // ClientManager.EByID.
                activatorPass = this.Activators.CheckValid(ClientManager.EByID[ability.OwnerUID], false);
            }

            if (this.Abilities != null)
            {
                abilityPass = this.Abilities.CheckValid(ability);
            }

            // Both filters must pass before the counter moves.
            if (activatorPass && abilityPass)
            {
                Increment();
            }
        }

        public override EventTrigger Clone()
        {
            return new TAbilityActivation(this.Activators, this.Abilities, this.CountRequired, this.ProgressMessage);
        }

        public override string ToString()
        {
            return "[TAbilityActivation] - Activators: " + ETargets.ToString(this.Activators) + ", Abilities: " + EAbilities.ToString(this.Abilities) + ", " + this.ProgressString();
        }
    }
}
