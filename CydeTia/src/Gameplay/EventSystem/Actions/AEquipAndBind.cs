namespace CydeTia.Gameplay.EventSystem.Actions
{
    using System;
    using CydeTia.Gameplay.Entities.Ships;
    using CydeTia.Gameplay.Input;
    using CydeTia.Gameplay.Items;
    using CydeTia.Gameplay.Items.Equip;

    /// <summary>
    /// Make targeted %ships swap their current equipment for some new other equipment,
    /// replacing the original and storing it as regular cargo in case they happen to bring it on a return trip to the
    /// station.
    /// </summary>
    public class AEquipAndBind : TargetableAction
    {
        /// <summary>
        /// Only the ID is stored, so EquipmentByID must hold this ID whenever the action runs,
        /// clones or prints.
        /// </summary>
        public ushort EquipID;
        public byte NumTimesToEquip;
        public ButtonType Button;

        public AEquipAndBind(ETargets targets, Equipment equipment, ButtonType button, byte numTimesToEquip = 1)
            : base(targets)
        {
            EquipID = equipment.ID;
            NumTimesToEquip = numTimesToEquip;
            Button = button;

            // Always synched, because targets can differ between clients.
            ForceSynch = true;
        }

        public override void DoActionLocal()
        {
            Targets.GetTargets(false);

            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                // Assumes every target resolved by GetTargets is an equipment-capable entity;
                // unlike the remote path there is no Ship check here.
                var target = ClientManager.EByID[Targets.TargetUIDs[i]];
                target.Equip(EquipmentManager.EquipmentByID[EquipID], -1);

                // If the equipment has an ability, the ability might need to be bound to a key (Q)
                if (EquipmentManager.EquipmentByID[EquipID].Ability != null
                    && EquipmentManager.EquipmentByID[EquipID].Ability.RequiresKeyBind()
                    && target is PlayerShip
                    && target.IsLocal == 1)
                {
                    (target as PlayerShip).UnslotPrimaryAbility(Button);
                    // The previous binding on the button is cleared first; the bind event fires
                    // only if slotting succeeded.
                    if ((target as PlayerShip).SlotPrimaryAbility(EquipmentManager.EquipmentByID[EquipID].Ability, Button))
                    {
                        if (EventManager.OnAbilityBind != null)
                        {
                            EventManager.OnAbilityBind(target.Abilities[EquipmentManager.EquipmentByID[EquipID].Ability.ID], Button);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remote path only rebinds for the local player ship and raises no OnAbilityBind event.
        /// </summary>
        public override void DoActionRemote(ushort uid)
        {
            // Equipment as an action can only apply to Ships or subclasses.
            if (ClientManager.EByID[uid] is Ship)
            {
                (ClientManager.EByID[uid] as Ship).Equip(EquipmentManager.EquipmentByID[EquipID], -1);

                // If the equipment has an ability, the ability might need to be bound to a key (Q)
                if (EquipmentManager.EquipmentByID[EquipID].Ability != null
                    && EquipmentManager.EquipmentByID[EquipID].Ability.RequiresKeyBind()
                    && ClientManager.EByID[uid] is PlayerShip
                    && ClientManager.EByID[uid].IsLocal == 1)
                {
                    (ClientManager.EByID[uid] as PlayerShip).UnslotPrimaryAbility(Button);
                    (ClientManager.EByID[uid] as PlayerShip).SlotPrimaryAbility(EquipmentManager.EquipmentByID[EquipID].Ability, Button);
                }
            }
        }

        public override EventAction Clone()
        {
            return new AEquipAndBind(Targets, EquipmentManager.EquipmentByID[EquipID], Button, NumTimesToEquip);
        }

        public override string ToString()
        {
            return String.Format("[AEquipAndBind] - Equipment: {0}, NumTimesToEquip: {1}, Button: {2}",
                EquipmentManager.EquipmentByID[EquipID].Name, NumTimesToEquip, Button);
        }
    }
}
