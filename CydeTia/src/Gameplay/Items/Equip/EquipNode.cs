/*
 * Models one equipment slot on a hull: a list of equipped item IDs limited by a byte capacity,
 * with per-slot rules read from EquipTypeManager tables indexed by ID. CanEquip checks rank, slot
 * type, primary exclusivity, remaining capacity and duplicates. Equip removes conflicting items
 * (one archetype anywhere on the owner's hull, or another primary in this node), then records the
 * ID, runs the item's equip logic and adds its size to CurrentLoad. Unequip and UnEquipAll undo
 * this. Equip does not call CanEquip, so the caller must check first.
 */
using System.Collections.Generic;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models;
using System;

namespace CydeTia.Gameplay.Items.Equip
{
    public class EquipNode
    {
        /// <summary>
        /// Index into the EquipTypeManager tables RequiresPrimary, EquipNodeData and
        /// EquipNodeLabels.
        /// </summary>
        public ushort ID;
        public List<ushort> EquippedObjectIDs;
        public byte Capacity;
        /// <summary>
        /// Sum of the Size of every equipped item; Equip adds to it and both unequip methods
        /// subtract from it.
        /// </summary>
        public byte CurrentLoad;
        public Vector2 Position;

        /// <summary>
        /// Remaining room, e.g. Capacity 4 with CurrentLoad 3 gives 1.
        /// </summary>
        public byte CapacityLeft { get { return (byte)(Capacity - CurrentLoad); } }
        public bool RequiresPrimary { get { return EquipTypeManager.RequiresPrimary[ID]; } }


        /// <summary>
        /// Reads an Int32 ID (truncated to ushort), a byte capacity and a Vector2, in that order,
        /// so the order must match the content writer.
        /// </summary>
        public EquipNode(ContentReader input)
        {
            ID = (ushort)input.ReadInt32();
            Capacity = input.ReadByte();
            Position = input.ReadObject<Vector2>();
            // (v + 1) * 0.5 maps [-1, 1] onto [0, 1]: -1 becomes 0, 0 becomes 0.5 and 1 stays 1.
            Position.X += 1;
            Position.Y += 1;
            Position.X *= .5f;
            Position.Y *= .5f;
            EquippedObjectIDs = new List<ushort>(1);
        }

        /// <summary>
        /// The position is only read, and Vector2 is a struct, so the node keeps its own copy; a
        /// new node starts with zero load.
        /// </summary>
        public EquipNode(ushort equippableTypesID, byte capacity, ref Vector2 position)
        {
            ID = equippableTypesID;
            EquippedObjectIDs = new List<ushort>(1);
            Capacity = capacity;
            Position = position;
        }

        public bool CanEquip(Equipment equipment)
        {
            // A node that requires a primary refuses any non-primary-rank item until a
            // primary-rank item is already in it.
            if (RequiresPrimary && equipment.Rank != EquipRank.Primary && !HasPrimaryEquipped())
                return false;

            bool validSlot = false;
            // The item's slot must match one of the equip types listed for this node.
            for (int i = 0; i < EquipTypeManager.EquipNodeData[ID].Length; i++)
                if (equipment.EquipSlot == EquipTypeManager.EquipNodeData[ID][i])
                {
                    validSlot = true;
                    break;
                }
            if (!validSlot)
                return false;

            // A node whose first type is MasterNode may hold several primaries; any other node
            // accepts a new primary only while it has none.
            if (equipment.IsPrimary && EquipTypeManager.EquipNodeData[ID][0] != EquipType.MasterNode && HasPrimaryEquipped())
                return false;

            if (CapacityLeft < equipment.Size)
                return false;

            // A second copy of the same item ID is refused unless the item allows multiple equips.
            if (!equipment.MultiEquipabble && EquippedObjectIDs.Contains(equipment.ID))
                return false;

            return true;
        }

        public void Equip(Equipment equipment, Ship owner)
        {
            // Keeps one archetype per ship: the first archetype found on any hull node is
            // unequipped, and both loops stop right after, so removing from the list being walked
            // cannot skip entries.
            if (equipment.IsArchetype)
            {
                bool archetypeEquipped = false;
                for (int i = 0; i < owner.Hull.EquipNodes.Length; i++)
                {
                    for (int j = 0; j < owner.Hull.EquipNodes[i].EquippedObjectIDs.Count; j++ )
                    {
                        if (EquipmentManager.EquipmentByID[owner.Hull.EquipNodes[i].EquippedObjectIDs[j]].IsArchetype)
                        {
                            owner.Hull.EquipNodes[i].Unequip(owner.Hull.EquipNodes[i].EquippedObjectIDs[j], owner);
                            archetypeEquipped = true;
                            break;
                        }
                    }
                    if (archetypeEquipped)
                        break;
                }
            }
            // On a non-master node, a new primary replaces the existing primary instead of sitting
            // beside it.
            if (equipment.IsPrimary && EquipTypeManager.EquipNodeData[ID][0] != EquipType.MasterNode)
                for (int i = 0; i < EquippedObjectIDs.Count; i++)
                    if (EquipmentManager.EquipmentByID[EquippedObjectIDs[i]].IsPrimary)
                    {
                        Unequip(EquippedObjectIDs[i], owner);
                        break;
                    }

            EquippedObjectIDs.Add(equipment.ID);

            // Swaps the new primary-rank item to index 0, e.g. [5, 7] plus 9 becomes [5, 7, 9] and
            // then [9, 7, 5].
            if (RequiresPrimary && equipment.Rank == EquipRank.Primary)
            {
                ushort temp = EquippedObjectIDs[0];
                EquippedObjectIDs[0] = equipment.ID;
                EquippedObjectIDs[EquippedObjectIDs.Count - 1] = temp;
            }

            // Equip logic runs on the manager's registered instance for this ID, not on the passed
            // object.
            EquipmentManager.EquipmentByID[equipment.ID].DoEquipLogic(owner);

            CurrentLoad += equipment.Size;
        }

        public void UnEquipAll(Ship owner)
        {
            // Walking backwards means each RemoveAt(i) only shifts entries that were already
            // processed.
            for (int i = EquippedObjectIDs.Count -1; i >= 0; i--)
            {
                EquipmentManager.EquipmentByID[EquippedObjectIDs[i]].DoUnequipLogic(owner);
                owner.UnEquipLogic(EquipmentManager.EquipmentByID[EquippedObjectIDs[i]]);
                CurrentLoad -= EquipmentManager.EquipmentByID[EquippedObjectIDs[i]].Size;
                EquippedObjectIDs.RemoveAt(i);
            }
        }

        public void Unequip(ushort id, Ship owner)
        {
            // Removes only the first matching entry; an ID that is not present leaves the node
            // unchanged.
            for (int i = 0; i < EquippedObjectIDs.Count; i++)
            {
                if (EquippedObjectIDs[i] == id)
                {
                    EquipmentManager.EquipmentByID[id].DoUnequipLogic(owner);
                    owner.UnEquipLogic(EquipmentManager.EquipmentByID[id]);
                    CurrentLoad -= EquipmentManager.EquipmentByID[id].Size;
                    EquippedObjectIDs.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Tests Rank, unlike the IsPrimary checks in CanEquip and Equip.
        /// </summary>
        private bool HasPrimaryEquipped()
        {
            for (int i = 0; i < EquippedObjectIDs.Count; i++)
                if (EquipmentManager.EquipmentByID[EquippedObjectIDs[i]].Rank == EquipRank.Primary)
                    return true;

            return false;
        }

        /// <summary>
        /// The first listed type serves as the node's main type.
        /// </summary>
        public EquipType GetEquipType()
        {
            return EquipTypeManager.EquipNodeData[ID][0];
        }

        public EquipType[] GetEquipTypes()
        {
            return EquipTypeManager.EquipNodeData[ID];
        }

        /// <summary>
        /// Copies ID, capacity and position only; the clone starts with no equipped items and zero
        /// load.
        /// </summary>
        public EquipNode Clone()
        {
            return new EquipNode(ID, Capacity, ref Position);
        }

        public override string ToString()
        {
            // Produces the label followed by load over capacity, e.g. a load of 3 in a capacity of
            // 5 ends in "3/5".
            return EquipTypeManager.EquipNodeLabels[ID] + " " + CurrentLoad + "/" + Capacity;
        }
    }
}
