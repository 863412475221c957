/*
 * Pairs an input button with the ability bound to it, which may be unset; ToString shows the
 * button type and the ability name, or "empty" when none is bound.
 */
using CydeTia.Gameplay.Input;
using System;

namespace CydeTia.Gameplay.Abilities
{
    public class AbilityNode
    {
        public ButtonWrapper Button;
        public Ability Ability;

        public AbilityNode(ButtonWrapper button)
        {
            Button = button;
        }

        public void BindAbility(Ability ability)
        {
            Ability = ability;
        }

        public override string ToString()
        {
            return Button.Type + ": " + (Ability != null ? Ability.Name : "empty");
        }
    }
}
