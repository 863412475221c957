/*
 * Event action that gives its target entities an ability and, for the local player's ship, binds
 * it to a button. The ability is stored by ID and looked up in AbilityManager each time it is
 * used. ForceSynch is set in the constructor. OnAbilityBind fires only after a slot succeeds.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ABindAbility: TargetableAction
    {
        public ushort AbilityID;
        public ButtonType Button;

        public ABindAbility(ETargets targets, Ability ability, ButtonType button): base(targets)
        {
            AbilityID = ability.ID;
            Button = button;
            ForceSynch = true;
        }
        /// <summary>
        /// Without a button the ability binds to ButtonType.A.
        /// </summary>
        public ABindAbility(ETargets targets, Ability ability) : this(targets, ability, ButtonType.A) { }

        public override void DoActionLocal()
        {
            // The false argument lets the target query include targets that are not alive.
            Targets.GetTargets(false);

            //Loop through targets
            Entity entity;
            Ability ability;
            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                entity = ClientManager.EByID[Targets.TargetUIDs[i]];

                //Add ability if not already there
                if (!entity.Abilities.ContainsKey(AbilityID))
                    entity.AddAbility(AbilityManager.Abilities[AbilityID]);

                // The entity's own ability instance is slotted, not the shared definition from
                // AbilityManager.
                ability = entity.Abilities[AbilityID];

                //If a local playership, slot primary ability
                if (entity is PlayerShip && entity.IsLocal == 1 && !AbilityManager.Abilities[AbilityID].IsPassiveAbility)
                {
                    //Ensure that the button wasnt used by the passive ability before slotting primary
                    (entity as PlayerShip).UnslotPrimaryAbility(Button);

                    // The bind event is raised only when the slot succeeds, and only if there are
                    // subscribers.
                    if ((entity as PlayerShip).SlotPrimaryAbility(ability, Button))
                    {
                        if (EventManager.OnAbilityBind != null)
                            EventManager.OnAbilityBind(ability, Button);
                    }
                }
            }
        }

        public override EventAction Clone()
        {
            return new ABindAbility(Targets, AbilityManager.Abilities[AbilityID], Button);
        }

        public override string ToString()
        {
            return "[ABindAbility] - Ability: " + AbilityManager.Abilities[AbilityID].Name +
                                      ", Button: " + Button;
        }
    }
}
