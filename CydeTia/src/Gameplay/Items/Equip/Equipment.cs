/*
 * Describes one item that can be fitted to a ship: its stat modifiers, optional ability, slot,
 * size, rank, value, price, and its unlocked and owned flags. When the slot is not Null, the
 * public constructor registers the item with EquipmentManager under the next ID. For any slot
 * above zero, it scales potency by size and primary status, then rescales the stat amounts through
 * the auto-balance steps so the item's value follows its capacity and potency, and finally sets
 * uniqueness and rank. CanBeEquipped finds a hull node for the item. DoEquipLogic and
 * DoUnequipLogic apply and undo the modifiers and add or remove the ability. Ordering and equality
 * go by ID.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Enums;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Items.Equip
{
    public class Equipment : IComparable<Equipment>, IEquatable<Equipment>, IDable, IUnlockable
    {
        /// <summary>Auto-balance will use this to calculate the final value, should only affect levelling up.</summary>
        public const float PrimaryValueBoost = 1000f;
        public const bool DefaultUnlockState = false;
        public static readonly float DefaultWeaponCostMultiplier = 1.25f;
        public const float DefaultCostMultiplier = 5f;
        
        /// <summary>
        /// Set only by the public constructor, to the name it was given, and returned by GetKey, so
        /// later changes to Name leave the unlock key unchanged. The protected ID constructor
        /// leaves it null.
        /// </summary>
        private string _LegacyName;

        public string Name;
        public List<StatModifier> StatModifiers;

        public Ability Ability;

        public EquipType EquipSlot;
        public byte Size;

        public EquipRank Rank;
        public bool IsArchetype;
        public bool IsPrimary;
        public bool Unique;

        public byte UnlockRank;
		public ushort ID;

        public float Value;
        public float Potency;
        protected float AutoBalanceMultiplier;
        public string Description;

        /// <summary>
        /// Value times CostMultiplier, rounded by MathUtil to a multiple of 10: Value 123.4 with
        /// the default multiplier 5 gives 617, which rounds to 620.
        /// </summary>
        public int Cost
        {
            get { return (int)MathUtil.RoundToNearestMultipleOf(Value * CostMultiplier, 10f); }
        }
        public int FullCost
        {
            // While the item is locked, HangerMainUIScreen.ForcedResearchCost is added; once
            // Unlocked is set, FullCost equals Cost.
            get { return Cost + (Unlocked ? 0 : HangerMainUIScreen.ForcedResearchCost); }
        }
        public float CostMultiplier = DefaultCostMultiplier;

        public bool CanBeUnlockedByRandomShop = true;
        /// <summary>
        /// Optional per-item check that ShouldAutoEquip calls with this item and the ship; when
        /// null, the item itself never blocks auto-equip.
        /// </summary>
        public ShouldEquipEquipmentDelegate ShouldEquipDelegate;

        public string LegacyName
        {
            get { return _LegacyName; }
        }
        public string Wireframe;

        public bool Unlocked;
        public bool Owned;

        protected Equipment(bool addToManager)
        {
            // Only registered items get default flags and take the post-incremented
            // EquipmentManager.EquipmentID before being appended to EquipmentByID. A Null-slot
            // item from the public constructor keeps ID 0 and is not listed.
            if (addToManager)
            {
                Unlocked = DefaultUnlockState;
                Owned = false;
                ID = EquipmentManager.EquipmentID++;
                EquipmentManager.EquipmentByID.Add(this);
            }
        }
        public Equipment(string name, EquipType equipSlot, float potency, byte size, Ability ability, bool isPrimary, params StatModifier[] statModifiers)
            : this(equipSlot != EquipType.Null)
        {
            IsPrimary = isPrimary;
            _LegacyName = name;
            Name = name;
            Ability = ability;
            CheckArchetype();
            EquipSlot = equipSlot;
            Size = size;
            // Size must be assigned first because both multipliers read it, and the primary
            // multiplier also reads Potency after this size scaling. Example: potency 1 with Size
            // 5 gives 1.2 before the primary factor.
            Potency = potency * GetSizePotencyMultiplier();
            Potency *= GetPrimaryPotencyMultiplier();
            // StatModifiers is a new list, while the params array keeps the caller's raw amounts;
            // Autobalance reads those raw amounts for their signs.
            StatModifiers = statModifiers.ToList();
            // Order matters: the multiplier is taken from raw amounts, amounts are divided by stat
            // cost, CalculateValue multiplies the costs back in, Autobalance rescales and
            // recomputes Value, and ClampValue runs last so its floor applies to the final Value.
            if (EquipSlot > 0)
            {
                CalculateAutoBalanceMultiplier();
                ConvertStatModifierAmountsToCosts();
                CalculateValue();
                Autobalance(statModifiers);
                // CheckUnique only ever sets Unique to true, so an archetype's Unique from
                // CheckArchetype survives; both must precede SetRank, which reads them.
                CheckUnique();
                SetRank();
                ClampValue();
            }

            if (Ability != null)
            {
                Ability.EquipType = EquipSlot;
            }
        }
        /// <summary>
        /// Rebuilds an item from precomputed values under a given ID. It skips manager
        /// registration, the potency multipliers, auto-balance, CheckArchetype and SetRank, so
        /// IsArchetype stays false and Rank keeps its default.
        /// </summary>
        protected Equipment(string name, EquipType equipSlot, float potency, byte size, Ability ability,
            List<StatModifier> statModifiers, bool isPrimary, float value, ushort id)
        {
            IsPrimary = isPrimary;
            Name = name;
            Ability = ability;
            EquipSlot = equipSlot;
            Potency = potency;
            Size = size;
            StatModifiers = statModifiers;
            Value = value;
            CheckUnique();
            ID = id;
            if (Ability != null)
            {
                Ability.EquipType = EquipSlot;
            }
        }

        /// <summary>
        /// Returns the first hull node whose CanEquip accepts this item. It returns null when none
        /// does, or when a Unique item's ID already appears in any node's EquippedObjectIDs.
        /// </summary>
        public EquipNode CanBeEquipped(Ship ship)
        {
            //Must be used before equip node loop
            if (Unique)
            {
                for (int i = 0; i < ship.Hull.EquipNodes.Length; i++)
                {
                    for (int j = 0; j < ship.Hull.EquipNodes[i].EquippedObjectIDs.Count; j++)
                    {
                        if (ID == ship.Hull.EquipNodes[i].EquippedObjectIDs[j])
                        {
                            return null;
                        }
                    }
                }
            }
            for (int k = 0; k < ship.Hull.EquipNodes.Length; k++)
            {
                if (ship.Hull.EquipNodes[k].CanEquip(this))
                {
                    return ship.Hull.EquipNodes[k];
                }
            }
            return null;
        }
        public virtual void DoEquipLogic(Ship ship)
        {
            // DoUnequipLogic undoes whatever StatModifiers holds at that time, so the list must be
            // the same one applied here for the ship's statistics to return to their prior values.
            for (int i = 0; i < StatModifiers.Count; i++)
            {
                StatModifiers[i].Apply(ship.Statistics);
            }
            if (Ability != null)
            {
                ship.AddAbility(Ability);
            }
        }
        public virtual void DoUnequipLogic(Ship ship)
        {
            for (int i = 0; i < StatModifiers.Count; i++)
            {
                StatModifiers[i].Undo(ship.Statistics);
            }
            if (Ability != null)
            {
                // The ability is removed only while the ship still holds its ID, so a second
                // unequip does not call RemoveAbility.
                if (ship.Abilities.Keys.Contains(Ability.ID))
                {
                    ship.RemoveAbility(Ability);
                }
            }
        }
        /// <summary>
        /// True only when the item's delegate, the ability's delegate and, for items with an
        /// ability, the current mission's ValidAutoEquipCheck all allow it; a missing check counts
        /// as allowing.
        /// </summary>
        public virtual bool ShouldAutoEquip(Ship ship)
        {
            bool abilityAllows = true;
            bool itemAllows = true;
            if (ShouldEquipDelegate != null)
            {
                itemAllows = ShouldEquipDelegate(this, ship);
            }
            if (Ability != null)
            {
                if (Ability.ShouldEquipDelegate != null)
                {
                    abilityAllows = Ability.ShouldEquipDelegate(Ability, ship);
                }
                if (MissionManager.CurrentMission != null)
                {
                    abilityAllows &= MissionManager.CurrentMission.ValidAutoEquipCheck(this);
                }
            }
            if (!abilityAllows)
            {
                return false;
            }
            return itemAllows;
        }

        public override string ToString()
        {
            return "[" + Name + ", Slot: " + EquipSlot + "]";
        }
        #region Comparable Interface
        public int CompareTo(Equipment other)
        {
            // Both IDs are promoted from ushort to int before subtracting, so the difference
            // cannot overflow; a negative result means this ID is lower.
            return ID - other.ID;
        }
        #endregion
        #region Equatable Interface
        public bool Equals(Equipment other)
        {
            return (ID == other.ID);
        }
        #endregion
        #region IUnlockable Implementation
        public string GetKey()
        {
            return LegacyName;
        }
        public bool IsUnlocked()
        {
            return Unlocked;
        }
        public bool IsOwned()
        {
            return Owned;
        }
        public void SetUnlocked(bool unlocked)
        {
            Unlocked = unlocked;
        }
        public void SetOwned(bool owned)
        {
            Owned = owned;
        }
        #endregion
        #region IDable Interface
        public ushort GetID()
        {
            return ID;
        }
        #endregion

        public float GetSizePotencyMultiplier()
        {
            // 1 + 0.1 × sqrt(Size − 1): Size 1 gives 1, Size 5 gives 1.2, Size 10 gives 1.3. With
            // Size 0 the argument is −1, for which Math.Sqrt returns NaN.
            return 1f + (float)(Math.Sqrt(Size - 1) * .10f);
        }
        public float GetPrimaryPotencyMultiplier()
        {
            if (IsPrimary)
            {
                // The boost shrinks as base worth Size × ValuePerCapacity × Potency grows: a
                // product of 1000 doubles potency, and 4000 multiplies it by 1.25.
                return 1f + (PrimaryValueBoost / (float)(Size * EquipmentManager.ValuePerCapacity * Potency));
            }
            return 1f;
        }

        protected void CalculateAutoBalanceMultiplier()
        {
            // Multiplier = (1 + sum of negative amounts' magnitudes) / (sum of positive amounts) ×
            // Potency; amounts 3, 1 and −1 with Potency 1 give 2 / 4 = 0.5. Zero amounts go to the
            // else branch and change nothing. With no positive amounts the division is non-finite,
            // but Autobalance applies this value only to positive modifiers.
            float addons = 1.0f;
            float positiveModifiers = 0.0f;
            for (int i = 0; i < StatModifiers.Count; i++) if (StatModifiers[i].Amount > 0) positiveModifiers += StatModifiers[i].Amount; else addons -= StatModifiers[i].Amount;
            AutoBalanceMultiplier = (addons / positiveModifiers) * Potency;

            //Subtract the ability if there is one
            if (positiveModifiers > 0 && Ability != null && Ability.Value > 0)
            {
                // The multiplier scales each positive amount, so the ability's value is spread
                // over their sum: the stats shrink to leave room for the ability, and the item's
                // worth stays its capacity times potency. The multiplier is kept at zero or above.
                float totalWorth = Size * positiveModifiers;
                AutoBalanceMultiplier -= Ability.Value / totalWorth;
                AutoBalanceMultiplier = Math.Max(0, AutoBalanceMultiplier);
            }
        }

        public void ConvertStatModifierAmountsToCosts()
        {
            for (int i = 0; i < StatModifiers.Count; i++) StatModifiers[i] = new StatModifier(StatModifiers[i].ModifiedStat, StatModifiers[i].SubType, StatModifiers[i].Amount / EquipmentManager.StatCosts[StatModifiers[i].ModifiedStat][StatModifiers[i].SubType]);
        }
        /// <summary>
        /// Sum of amount × stat cost plus ability Value × ValuePerCapacity. Right after
        /// ConvertStatModifierAmountsToCosts the costs cancel, so Value is the sum of the raw
        /// signed amounts plus the ability term.
        /// </summary>
        public void CalculateValue()
        {
            Value = 0.0f;
            for (int i = 0; i < StatModifiers.Count; i++) Value += StatModifiers[i].Amount * EquipmentManager.StatCosts[StatModifiers[i].ModifiedStat][StatModifiers[i].SubType];
            if (Ability != null)
            {
                Value += Ability.Value * EquipmentManager.ValuePerCapacity;
            }
        }
        private void ClampValue()
        {
            // Floors Value at the base worth Size × ValuePerCapacity × Potency, so large negative
            // modifiers cannot price the item below it.
            Value = Math.Max(Value, Size * EquipmentManager.ValuePerCapacity * Potency);
        }
        /// <summary>
        /// originalModifiers must line up index for index with StatModifiers, because its signs
        /// pick each multiplier. Since amounts were already divided by stat cost, each positive
        /// modifier ends up contributing raw amount × Size × ValuePerCapacity ×
        /// AutoBalanceMultiplier to Value. With no ability, the positives sum to Size ×
        /// ValuePerCapacity × Potency × (1 + sum of negative magnitudes).
        /// </summary>
        public void Autobalance(StatModifier[] originalModifiers)
        {
            float positiveMultiplier = Size * EquipmentManager.ValuePerCapacity * AutoBalanceMultiplier;
            float negativeMultiplier = Size * EquipmentManager.ValuePerCapacity * Math.Max(1f, Potency);
            for (int i = 0; i < StatModifiers.Count; i++)
            {
                if (originalModifiers[i].Amount > 0)
                {
                    StatModifiers[i] = new StatModifier(StatModifiers[i].ModifiedStat, StatModifiers[i].SubType, StatModifiers[i].Amount * positiveMultiplier);
                }
                else
                {
                    StatModifiers[i] = new StatModifier(StatModifiers[i].ModifiedStat, StatModifiers[i].SubType, StatModifiers[i].Amount * negativeMultiplier);
                }
            }
            CalculateValue();
        }

        protected void SetRank()
        {
            // Each later check overwrites the earlier one, so precedence is Archetype, then
            // Primary, then Unique, then Component.
            Rank = EquipRank.Component;
            if (Unique)
                Rank = EquipRank.Unique;
            if (IsPrimary)
                Rank = EquipRank.Primary;
            if (IsArchetype)
                Rank = EquipRank.Archetype;
        }
        public void CheckArchetype()
        {
            if (Ability != null && Ability.Type == AbilityType.Archetype)
            {
                IsArchetype = true;
                Unique = true;
            }
        }
        public void CheckUnique()
        {
            // Primary items and items with an ability become unique.
            if (IsPrimary)
            {
                Unique = true;
                return;
            }
            if (Ability != null)
            {
                Unique = true;
            }
        }
        public bool MultiEquipabble
        {
            // CanBeEquipped refuses a unique item already fitted to the ship, so only non-unique
            // items can be fitted more than once.
            get { return !Unique; }
        }
        public void MakeUnique()
        {
            Unique = true;
            // Rerunning SetRank moves Rank to Unique unless the item is primary or archetype,
            // which keep their higher rank.
            SetRank();
        }
        public Model GetWireframeModel()
        {
            return SimpleModelManager.GetEquipWireframe(Wireframe);
        }
        protected void RemoveZeroStatMods()
        {
            // Walking backwards keeps removals from shifting unvisited entries; after removal the
            // list no longer lines up with the original array Autobalance expects.
            for (int i = StatModifiers.Count - 1; i >= 0; i--)
            {
                if (StatModifiers[i].Amount == 0)
                {
                    StatModifiers.RemoveAt(i);
                }
            }
        }
        public string GetPrefix()
        {
            // Builds "[", slot prefix, "-", Size, rank prefix, then "-" and ability type prefix
            // when there is an ability, then "]"; the char '-' plus a string concatenates.
            return "[" + EquipmentManager.EquipTypePrefixes[EquipSlot] + '-' +
                Size + EquipmentManager.EquipRankPrefixes[Rank] +
                (Ability != null ? '-' + AbilityManager.AbilityTypePrefixes[Ability.Type] : "") + ']';
        }
        public bool ShouldAutoTransitionToAbilityInfo()
        {
            // True for pure ability items, which have no stat modifiers to show.
            return StatModifiers.Count == 0 && Ability != null;
        }
        public byte GetUnlockRank()
        {
            byte rank = UnlockRank;
            if (Ability != null)
            {
                rank = Math.Max(rank, Ability.Rank);
            }
            return rank;
        }

        public Equipment SetCost(int cost)
        {
            // Makes Value × CostMultiplier equal cost, so Cost returns cost rounded to a multiple
            // of 10; Value must already be final and nonzero. Returns this so it chains with
            // SetUnlockRank.
            CostMultiplier = cost / (float)Value;
            return this;
        }
        public Equipment SetUnlockRank(byte rank)
        {
            UnlockRank = rank;
            return this;
        }

        public string GetPrettyName()
        {
            var trueName = Name;
            var split = trueName.Split(' ');
            // Drops the first word and its following space: "Mk2 Heavy Laser" gives "Heavy Laser".
            // A name with no space makes the count exceed the length and Remove throws
            // ArgumentOutOfRangeException.
            return trueName.Remove(0, split[0].Length + 1);
        }

        [Conditional("DEBUG")]
        public void GetDetails()
        {
            for (int i = 0; i < StatModifiers.Count; i++)
            {
            }
        }
    }
}
