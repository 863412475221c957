/*
 * Equipment that combines an afterburner and a space brake into one item. Its size is their sizes
 * added together. Their stat modifiers and any extra ones are merged into this item's own list.
 * Equip and unequip call the base logic first, then forward to each component in turn.
 */
using System.Linq;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Stat;

namespace CydeTia.Gameplay.Items.Equip.Specialized
{
    public class AuxiliaryDrive : Equipment
    {
        public Afterburner Afterburner;
        public SpaceBrake SpaceBrake;

        public AuxiliaryDrive(string name, float potency, Ability ability, Afterburner afterBurner, SpaceBrake spaceBrake, params StatModifier[] statModifiers) :
            base(name, EquipType.AuxiliaryDrives, potency, (byte)(afterBurner.Size + spaceBrake.Size), ability, true, afterBurner.StatModifiers.Concat(spaceBrake.StatModifiers).Concat(statModifiers).ToArray())
        {
            Afterburner = afterBurner;
            SpaceBrake = spaceBrake;

            // The merged array was built before these calls, so the item keeps the modifiers while
            // the components hold none.
            Afterburner.StatModifiers.Clear();
            SpaceBrake.StatModifiers.Clear();

            RemoveZeroStatMods();
        }

        public override void DoEquipLogic(Ship ship)
        {
            base.DoEquipLogic(ship);
            Afterburner.DoEquipLogic(ship);
            SpaceBrake.DoEquipLogic(ship);
        }

        public override void DoUnequipLogic(Ship ship)
        {
            base.DoUnequipLogic(ship);
            Afterburner.DoUnequipLogic(ship);
            SpaceBrake.DoUnequipLogic(ship);
        }
    }
}
