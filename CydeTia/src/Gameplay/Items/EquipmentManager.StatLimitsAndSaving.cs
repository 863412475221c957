/*
 * Works out, for each stat and sub-stat, the lowest and highest value a player ship can reach,
 * then derives acceleration, top speed and rotation limits from those ranges. It finds each range
 * by sampling rank 1 and rank 5 hulls and filling each equip node greedily with the item that has
 * the highest (or most negative) matching stat cost per unit of size. It then tries one Primary
 * swap per node. The search equips real ships from HullManager and strips them after each stat.
 * The PrimaryEquipped and ArchetypeEquipped flags are shared across these calls to enforce one
 * Primary per node and one Archetype per ship. GetStatBarLerp reads both ranges, so both Calculate
 * methods must run first. The remaining methods save and load equipment wireframes and names as
 * count-prefixed LegacyName pairs, filter and rename equipment, and pass unlock data to
 * StorageManager.
 */
namespace CydeTia.Gameplay.Items;

using System.Collections.Generic;
using System.Linq;
using Equip;
using Enums;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System.Diagnostics;
using Stat;
using System.IO;
using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using Managers;
using Entities.Ships;
using Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities.Ships;

public static partial class EquipmentManager
{
    private static bool DebugMessages = false;
    /// <summary>
    /// Scratch flag passed by ref during a fill. It is cleared per node, so each node takes at most
    /// one Primary-rank item.
    /// </summary>
    private static bool PrimaryEquipped = false;
    /// <summary>
    /// Cleared once per ship rather than per node, so a ship takes at most one Archetype-rank item
    /// across all its nodes.
    /// </summary>
    private static bool ArchetypeEquipped = false;
    /// <summary>
    /// Item IDs, including those from the lookup lists and equip.ID, are used directly as indexes
    /// here, so an item's position must match its ID.
    /// </summary>
    public static List<Equipment> EquipmentByID = new();

    /// <summary>
    /// Handed to StorageManager.LoadUnlockableData together with EquipmentByID whenever unlock data
    /// is loaded.
    /// </summary>
    public static List<Unlockable> UnlockBackup = new();

    public static ushort EquipmentID = 0;
    public static readonly float ValuePerCapacity = 1000;
    public static readonly float MaxNodes = 9;
    public static readonly byte MaxSize = 9;

    /// <summary>
    /// Rebuilds both maximum maps from scratch on each call; Add would throw if stale entries
    /// remained.
    /// </summary>
    public static void CalculateStatMaximums()
    {
        StatAbsoluteMaximums = new Dictionary<StatType, Dictionary<SubStatType, float>>();
        StatEquipMaximums = new Dictionary<StatType, Dictionary<SubStatType, float>>();

        float maxCost;
        float possibleMaxEquip;
        float possibleCost;
        float possibleEquip;

        foreach (StatType type in StatCosts.Keys)
        {
            foreach (SubStatType subType in StatCosts[type].Keys)
            {
                // Starts at float.MinValue so the first sampled ship sets the value. If no ship
                // has hull rank 1 or 5, the stored maximum is float.MinValue divided by the stat
                // cost.
                maxCost = float.MinValue;
                possibleMaxEquip = float.MinValue;

                for (int i = 0; i < HullManager.PlayerShipCount; i++)
                {
                    if (HullManager.PlayerShips[i].Hull.Rank == 5 || HullManager.PlayerShips[i].Hull.Rank == 1)
                    {
                        // The ship's own stat is converted into cost units and read before this
                        // pass equips anything on it.
                        possibleCost = HullManager.PlayerShips[i].Statistics.Stats[(int)type][subType] * StatCosts[type][subType];
                        possibleEquip = MaxEquippableStatCostAchievableByShip(HullManager.PlayerShips[i], type, subType);

                        possibleCost += possibleEquip;

                        maxCost = System.Math.Max(possibleCost, maxCost);
                        possibleMaxEquip = System.Math.Max(possibleEquip, possibleMaxEquip);

                        // Strips everything this pass equipped, so the next stat/sub-stat pass
                        // starts from empty nodes and an unmodified base value.
                        HullManager.PlayerShips[i].UnEquipAll();
                    }
                }

                // The first sub-stat of each stat creates the inner dictionaries for both maps at
                // once.
                if (!StatAbsoluteMaximums.Keys.Contains(type))
                {
                    StatAbsoluteMaximums.Add(type, new Dictionary<SubStatType, float>());
                    StatEquipMaximums.Add(type, new Dictionary<SubStatType, float>());
                }

                // Divides back into stat units. Example: cost 2, base 100 → 200, plus equipment 60
                // → 260 → stored maximum 130.
                StatAbsoluteMaximums[type].Add(subType, (maxCost) / StatCosts[type][subType]);
                StatEquipMaximums[type].Add(subType, (possibleMaxEquip) / StatCosts[type][subType]);
            }
        }

        // These derived limits use only the Max sub-stat. They need EngineThrust,
        // AfterburnerThrust, Mass, Speed, RotationSpeed and Manueverability to be keys of
        // StatCosts, or the lookups throw KeyNotFoundException.
        Stat.Statistics.MaxAcceleration = (StatAbsoluteMaximums[StatType.EngineThrust][SubStatType.Max] + StatAbsoluteMaximums[StatType.AfterburnerThrust][SubStatType.Max]) / StatAbsoluteMaximums[StatType.Mass][SubStatType.Max];
        Stat.Statistics.MaxTopSpeed = StatAbsoluteMaximums[StatType.Speed][SubStatType.Max] + Stat.Statistics.MaxAcceleration / 0.0485f;
        Stat.Statistics.MaxRotationSpeed = StatAbsoluteMaximums[StatType.RotationSpeed][SubStatType.Max] * StatAbsoluteMaximums[StatType.Manueverability][SubStatType.Max];
        EquipIDTempList.Clear();
    }
    /// <summary>
    /// Returns the equipment-only cost total for one stat after greedily filling every node of the
    /// ship. The ship is left equipped; the caller strips it.
    /// </summary>
    private static float MaxEquippableStatCostAchievableByShip(Ship ship, StatType stat, SubStatType subStat)
    {
        float totalMaximum = 0;

        ArchetypeEquipped = false;

        for (int i = 0; i < ship.Hull.EquipNodes.Length; i++)
        {
            PrimaryEquipped = false;
            // A node's equipment type is the first entry of EquipNodeData for that node's ID.
            EquipType type = EquipTypeManager.EquipNodeData[(int)ship.Hull.EquipNodes[i].ID][0];

            bool done = true;

            // Repeats while done is true: each pass equips the best remaining fit. A pass that
            // adds zero triggers a single Primary upgrade attempt and ends the node.
            while(done)
            {
                // Candidates are refetched each pass because CapacityLeft shrinks as items are
                // equipped.
                List<ushort> equips = GetEquipmentIDsByTypeAndSize(type, ship.Hull.EquipNodes[i].CapacityLeft);

                float equipNodeStatCost = EquipHighestStatCostPerSize(ship, ship.Hull.EquipNodes[i], equips, stat, subStat, ref PrimaryEquipped, ref ArchetypeEquipped);

                totalMaximum += equipNodeStatCost;

                if (equipNodeStatCost == 0)
                {
                    totalMaximum += CheckIfPrimaryWithOverallGreaterCostCanBeEquipped(ship, ship.Hull.EquipNodes[i], stat, subStat, ref PrimaryEquipped);

                    done = false;
                }
            }
        }

        return totalMaximum;
    }
    /// <summary>
    /// Scores each candidate by its matching stat cost per unit of size, equips the best one, and
    /// returns its full cost. The shared flags are updated through ref.
    /// </summary>
    private static float EquipHighestStatCostPerSize(Ship ship, EquipNode node, List<ushort> equipIDs, StatType stat, SubStatType subStat, ref bool primaryEquipped, ref bool archetypeEquipped)
    {
        ushort best = ushort.MaxValue;
        float bestScore = 0;

        for (int i = 0; i < equipIDs.Count; i++)
        {
            Equipment equip = EquipmentByID[equipIDs[i]];

            // Only candidates whose CanBeEquipped(ship) result is non-null are scored.
            if (equip.CanBeEquipped(ship) != null)
            {
                if (equip.Rank != EquipRank.Primary || !primaryEquipped)
                {
                    if (equip.Rank != EquipRank.Archetype || !archetypeEquipped)
                    {
                        float current = 0;

                        for (int k = 0; k < equip.StatModifiers.Count; k++)
                        {
                            StatModifier modifier = equip.StatModifiers[k];

                            if (modifier.ModifiedStat == stat && modifier.SubType == subStat)
                            {
                                // Example: StatCost 2, Amount 30, Size 3 → 2*30/3 = 20 per size
                                // unit. If the item wins, the method returns 20*3 = 60.
                                current += StatCosts[stat][subStat] * modifier.Amount / equip.Size;
                            }
                        }

                        // Because the comparison is strictly greater and the score starts at 0,
                        // items with zero or negative contribution are never chosen, and the
                        // earlier item wins a tie.
                        if (current > bestScore)
                        {
                            bestScore = current;
                            best = equipIDs[i];
                        }
                    }
                }
            }
        }

        // best keeps ushort.MaxValue as a sentinel when no candidate qualified, and the method
        // returns 0, which stops the caller's loop.
        if (best != ushort.MaxValue)
        {
            node.Equip(EquipmentByID[best], ship);

            if (EquipmentByID[best].Rank == EquipRank.Primary)
            {
                primaryEquipped = true;
            }

            if (EquipmentByID[best].Rank == EquipRank.Archetype)
            {
                archetypeEquipped = true;
            }

            return bestScore * EquipmentByID[best].Size;
        }

        return 0;
    }
    /// <summary>
    /// Tries to replace the node's Primary with a Primary of higher total cost that fits the
    /// capacity left plus the current Primary's size. Returns the gain, or 0.
    /// </summary>
    private static float CheckIfPrimaryWithOverallGreaterCostCanBeEquipped(Ship ship, EquipNode node, StatType stat, SubStatType subStat, ref bool primaryEquipped)
    {
        float diff = 0;

        if (primaryEquipped)
        {
            Equipment equip = null;
            float currentScore = 0;

            // Scores only the first Primary found on the node, by total cost rather than cost per
            // size.
            for (int i = 0; i < node.EquippedObjectIDs.Count; i++)
            {
                equip = EquipmentByID[node.EquippedObjectIDs[i]];
                if (equip.Rank == EquipRank.Primary)
                {
                    for (int j = 0; j < equip.StatModifiers.Count; j++)
                    {
                        StatModifier modifier = equip.StatModifiers[j];

                        if (modifier.ModifiedStat == stat && modifier.SubType == subStat)
                        {
                            currentScore += modifier.Amount * StatCosts[stat][subStat];
                        }
                    }

                    break;
                }
            }

            // The lookup uses the exact size. Example: Primary size 2 with CapacityLeft 1 searches
            // only size-3 Primaries of the node's type.
            List<ushort> ids = EquipmentIDsByTypeRankAndSize[EquipTypeManager.EquipNodeData[(int)node.ID][0]][EquipRank.Primary][(byte)(node.CapacityLeft + equip.Size)];

            ushort best = ushort.MaxValue;
            // A candidate must beat the current Primary's total. Example: current Amount 10 at
            // cost 3 → 30; a size-3 candidate with Amount 12 → 36, so 6 is returned.
            float bestScore = currentScore;

            for (int i = 0; i < ids.Count; i++)
            {
                equip = EquipmentByID[ids[i]];

                float current = 0;

                for (int j = 0; j < equip.StatModifiers.Count; j++)
                {
                    StatModifier modifier = equip.StatModifiers[j];

                    if (modifier.ModifiedStat == stat && modifier.SubType == subStat)
                    {
                        current += modifier.Amount * StatCosts[stat][subStat];
                    }
                }

                if (current > bestScore)
                {
                    best = equip.ID;
                    bestScore = current;
                }
            }

            if (best != ushort.MaxValue)
            {
                node.Equip(EquipmentByID[best], ship);
                diff = bestScore - currentScore;
            }
        }

        return diff;
    }

    /// <summary>
    /// Mirrors CalculateStatMaximums but keeps the lowest value per stat across the sampled ships
    /// and fills nodes with the most negative contributions.
    /// </summary>
    public static void CalculateStatMinimums()
    {
        StatAbsoluteMinimums = new Dictionary<StatType, Dictionary<SubStatType, float>>();
        StatEquipMinimums = new Dictionary<StatType, Dictionary<SubStatType, float>>();

        float minCost;
        float possibleMaxEquip;
        float possibleCost;
        float possibleEquip;

        foreach (StatType type in StatCosts.Keys)
        {
            foreach (SubStatType subType in StatCosts[type].Keys)
            {
                // Starts at float.MaxValue so the first sampled ship sets the value.
                minCost = float.MaxValue;
                possibleMaxEquip = float.MaxValue;

                for (int i = 0; i < HullManager.PlayerShipCount; i++)
                {
                    if (HullManager.PlayerShips[i].Hull.Rank == 1 || HullManager.PlayerShips[i].Hull.Rank == 5)
                    {
                        possibleCost = HullManager.PlayerShips[i].Statistics.Stats[(int)type][subType] * StatCosts[type][subType];
                        possibleEquip = MinimumEquippableStatCostAchievableByShip(HullManager.PlayerShips[i], type, subType);

                        possibleCost += possibleEquip;

                        minCost = System.Math.Min(possibleCost, minCost);
                        // Holds the smallest equipment-only cost among sampled ships, which
                        // becomes StatEquipMinimums.
                        possibleMaxEquip = System.Math.Min(possibleEquip, possibleMaxEquip);

                        // Strips the ship again so the next pass reads an unmodified base and
                        // starts from empty nodes.
                        HullManager.PlayerShips[i].UnEquipAll();
                    }
                }

                if (!StatAbsoluteMinimums.Keys.Contains(type))
                {
                    StatAbsoluteMinimums.Add(type, new Dictionary<SubStatType, float>());
                    StatEquipMinimums.Add(type, new Dictionary<SubStatType, float>());
                }

                StatAbsoluteMinimums[type].Add(subType, (minCost) / StatCosts[type][subType]);
                StatEquipMinimums[type].Add(subType, (possibleMaxEquip) / StatCosts[type][subType]);
            }
        }

        Stat.Statistics.MinAcceleration = (StatAbsoluteMinimums[StatType.EngineThrust][SubStatType.Max] + StatAbsoluteMinimums[StatType.AfterburnerThrust][SubStatType.Max]) / StatAbsoluteMinimums[StatType.Mass][SubStatType.Max];
        Stat.Statistics.MinTopSpeed = StatAbsoluteMinimums[StatType.Speed][SubStatType.Max] + Stat.Statistics.MinAcceleration / 0.0485f;
        Stat.Statistics.MinRotationSpeed = StatAbsoluteMinimums[StatType.RotationSpeed][SubStatType.Max] * StatAbsoluteMinimums[StatType.Manueverability][SubStatType.Max];
        EquipIDTempList.Clear();
    }
    /// <summary>
    /// Same node-filling loop as the maximum search, but it adds up the most negative
    /// contributions. The result is zero or less.
    /// </summary>
    private static float MinimumEquippableStatCostAchievableByShip(Ship ship, StatType stat, SubStatType subStat)
    {
        float totalMaximum = 0;

        ArchetypeEquipped = false;

        for (int i = 0; i < ship.Hull.EquipNodes.Length; i++)
        {
            PrimaryEquipped = false;
            EquipType type = EquipTypeManager.EquipNodeData[(int)ship.Hull.EquipNodes[i].ID][0];

            bool done = true;

            while (done)
            {
                List<ushort> equips = GetEquipmentIDsByTypeAndSize(type, ship.Hull.EquipNodes[i].CapacityLeft);

                // A zero return means no candidate lowers the stat, so the node stops taking
                // items.
                float equipNodeStatCost = EquipLowestStatCostPerSize(ship, ship.Hull.EquipNodes[i], equips, stat, subStat, ref PrimaryEquipped, ref ArchetypeEquipped);

                totalMaximum += equipNodeStatCost;

                if (equipNodeStatCost == 0)
                {
                    totalMaximum += CheckIfPrimaryWithOverallLesserCostCanBeEquipped(ship, ship.Hull.EquipNodes[i], stat, subStat, ref PrimaryEquipped);

                    done = false;
                }
            }
        }

        return totalMaximum;
    }
    /// <summary>
    /// Same scoring as EquipHighestStatCostPerSize, but it selects the lowest cost per unit of
    /// size.
    /// </summary>
    private static float EquipLowestStatCostPerSize(Ship ship, EquipNode node, List<ushort> equipIDs, StatType stat, SubStatType subStat, ref bool primaryEquipped, ref bool archetypeEquipped)
    {
        ushort best = ushort.MaxValue;
        float bestScore = 0;

        for (int i = 0; i < equipIDs.Count; i++)
        {
            Equipment equip = EquipmentByID[equipIDs[i]];

            if (equip.CanBeEquipped(ship) != null)
            {
                if (equip.Rank != EquipRank.Primary || !primaryEquipped)
                {
                    if (equip.Rank != EquipRank.Archetype || !archetypeEquipped)
                    {
                        float current = 0;

                        for (int k = 0; k < equip.StatModifiers.Count; k++)
                        {
                            StatModifier modifier = equip.StatModifiers[k];

                            if (modifier.ModifiedStat == stat && modifier.SubType == subStat)
                            {
                                current += StatCosts[stat][subStat] * modifier.Amount / equip.Size;
                            }
                        }

                        // Because the comparison is strictly less and the score starts at 0, only
                        // items that lower the stat are chosen; items without a matching modifier
                        // score 0 and are skipped.
                        if (current < bestScore)
                        {
                            bestScore = current;
                            best = equipIDs[i];
                        }
                    }
                }
            }
        }

        if (best != ushort.MaxValue)
        {
            node.Equip(EquipmentByID[best], ship);

            if (EquipmentByID[best].Rank == EquipRank.Primary)
            {
                primaryEquipped = true;
            }

            if (EquipmentByID[best].Rank == EquipRank.Archetype)
            {
                archetypeEquipped = true;
            }

            return bestScore * EquipmentByID[best].Size;
        }

        return 0;
    }
    /// <summary>
    /// Tries to replace the node's Primary with one whose total cost is lower. The returned
    /// difference is zero or negative.
    /// </summary>
    private static float CheckIfPrimaryWithOverallLesserCostCanBeEquipped(Ship ship, EquipNode node, StatType stat, SubStatType subStat, ref bool primaryEquipped)
    {
        float diff = 0;

        if (primaryEquipped)
        {
            Equipment equip = null;
            float currentScore = 0;

            for (int i = 0; i < node.EquippedObjectIDs.Count; i++)
            {
                equip = EquipmentByID[node.EquippedObjectIDs[i]];
                if (equip.Rank == EquipRank.Primary)
                {
                    for (int j = 0; j < equip.StatModifiers.Count; j++)
                    {
                        StatModifier modifier = equip.StatModifiers[j];

                        if (modifier.ModifiedStat == stat && modifier.SubType == subStat)
                        {
                            currentScore += modifier.Amount * StatCosts[stat][subStat];
                        }
                    }

                    break;
                }
            }

            List<ushort> ids = EquipmentIDsByTypeRankAndSize[EquipTypeManager.EquipNodeData[(int)node.ID][0]][EquipRank.Primary][(byte)(node.CapacityLeft + equip.Size)];

            ushort best = ushort.MaxValue;
            float bestScore = currentScore;

            for (int i = 0; i < ids.Count; i++)
            {
                equip = EquipmentByID[ids[i]];

                float current = 0;

                for (int j = 0; j < equip.StatModifiers.Count; j++)
                {
                    StatModifier modifier = equip.StatModifiers[j];

                    if (modifier.ModifiedStat == stat && modifier.SubType == subStat)
                    {
                        current += modifier.Amount * StatCosts[stat][subStat];
                    }
                }

                // Example: current total 30, candidate total 18 → the candidate is equipped and
                // -12 is added to the running minimum.
                if (current < bestScore)
                {
                    best = equip.ID;
                    bestScore = current;
                }
            }

            if (best != ushort.MaxValue)
            {
                node.Equip(EquipmentByID[best], ship);
                diff = bestScore - currentScore;
            }
        }

        return diff;
    }

    /// <summary>
    /// Calls to this method are compiled out unless the DEV symbol is defined where it is called.
    /// </summary>
    [Conditional("DEV")]
    public static void SaveEquipmentWireframes()
    {
        // FileMode.Truncate requires the file to exist already; otherwise File.Open throws
        // FileNotFoundException.
        FileStream filestream = File.Open(StorageManager.DevContentDirectory + @"\Data\equipmentWireframes.bin", FileMode.Truncate);
        BinaryWriter write = new(filestream);

        // File layout: a ushort entry count, then one length-prefixed LegacyName string and one
        // Wireframe string per item, in ID order.
        write.Write((ushort)EquipmentByID.Count);

        for (int i = 0; i < EquipmentByID.Count; i++)
        {
            write.Write(EquipmentByID[i].LegacyName);
            write.Write(EquipmentByID[i].Wireframe);
        }

        write.Close();
        filestream.Close();
    }

    public static void LoadEquipmentWireframes(ContentManager content)
    {
        // Resets every item to the default wireframe first, so items missing from the file, or an
        // empty file, end up with the default.
        for (int i = 0; i < EquipmentByID.Count; i++)
        {
            EquipmentByID[i].Wireframe = SimpleModelManager.EquipmentWireDefault;
        }

        BinaryReader read = content.Load<BinaryReader>("Data\\equipmentWireframes");
        if (read.BaseStream.Length == 0) return;

        // Maps LegacyName to list index. Dictionary.Add throws ArgumentException if two items
        // share a LegacyName.
        Dictionary<string, ushort> dictionary = new(EquipmentByID.Count);
        for (int i = 0; i < EquipmentByID.Count; i++)
        {
            dictionary.Add(EquipmentByID[i].LegacyName, (ushort)i);
        }

        // Uses the count stored in the file, which can differ from the current number of items.
        ushort count = read.ReadUInt16();
        for (int i = 0; i < count; i++)
        {
            // Both strings are read on every iteration, even for skipped entries, so the reader
            // stays aligned with the next pair.
            string name = read.ReadString();
            string wire = read.ReadString();

            // Applies a wireframe only if it names a known wireframe asset and the legacy name
            // matches a current item.
            if (SimpleModelManager.EquipmentWireframeAssetNames.Contains(wire) && dictionary.ContainsKey(name))
            {
                EquipmentByID[dictionary[name]].Wireframe = wire;
            }
        }
    }

    /// <summary>
    /// Maps a stat's value onto 0..1 between its absolute minimum and maximum, so both Calculate
    /// methods must have run. Example: min 10, max 50, value 30 → 0.5. Values outside the range
    /// fall outside 0..1 because nothing clamps them.
    /// </summary>
    public static float GetStatBarLerp(Statistic stat, SubStatType subType = SubStatType.Max)
    {
        float absMax = StatAbsoluteMaximums[stat.Type][subType];
        float absMin = StatAbsoluteMinimums[stat.Type][subType];
        float delta = absMax - absMin;

        // A zero range returns a full bar, which avoids dividing by zero.
        if (delta == 0) return 1;
        return (stat[subType] - absMin) / delta;
    }

    /// <summary>
    /// Returns a new list, in ID order, of the items for which the predicate returns true.
    /// </summary>
    public static List<Equipment> GetEquipment(InstanceBool<Equipment> valid)
    {
        List<Equipment> all = [];

        for (int i = 0; i < EquipmentByID.Count; i++)
        {
            if (valid(EquipmentByID[i]))
            {
                all.Add(EquipmentByID[i]);
            }
        }

        return all;
    }

    [Conditional("DEV")]
    public static void SaveEquipmentNames()
    {
        FileStream filestream = File.Open(StorageManager.DevContentDirectory + @"\Data\equipmentNames.bin", FileMode.Truncate);
        BinaryWriter write = new(filestream);

        // Same count-prefixed layout as the wireframe file, with the display Name as the second
        // string.
        write.Write((ushort)EquipmentByID.Count);

        for (int i = 0; i < EquipmentByID.Count; i++)
        {
            write.Write(EquipmentByID[i].LegacyName);
            write.Write(EquipmentByID[i].Name);
        }

        write.Close();
        filestream.Close();
    }

    public static void LoadEquipmentNames(ContentManager content)
    {
        // Unlike the wireframe loader, this does not reset names first, so items absent from the
        // file keep their current Name.
        BinaryReader read = content.Load<BinaryReader>("Data\\equipmentNames");
        if (read.BaseStream.Length == 0) return;

        Dictionary<string, ushort> dictionary = new(EquipmentByID.Count);
        for (int i = 0; i < EquipmentByID.Count; i++)
        {
            dictionary.Add(EquipmentByID[i].LegacyName, (ushort)i);
        }

        ushort count = read.ReadUInt16();
        for (int i = 0; i < count; i++)
        {
            string name = read.ReadString();
            string newName = read.ReadString();

            // Entries whose legacy name matches no current item are skipped after both strings
            // have been read.
            if(dictionary.ContainsKey(name))
            {
                EquipmentByID[dictionary[name]].Name = newName;
            }
        }
    }

    /// <summary>
    /// Rejects null or empty names and names already used by any item, including the one being
    /// renamed. In each case the method returns without a change.
    /// </summary>
    public static void SetEquipmentName(ushort equipmentID, string newName)
    {
        if (newName == null || newName == "") return;

        for (int i = 0; i < EquipmentByID.Count; i++)
        {
            // string.CompareTo performs a culture-sensitive comparison, so strings that compare as
            // equal under the current culture count as duplicates.
            if (EquipmentByID[i].Name.CompareTo(newName) == 0) return;
        }
        
        // equipmentID is used directly as a list index; an out-of-range value throws
        // ArgumentOutOfRangeException.
        EquipmentByID[equipmentID].Name = newName;
    }

    public static void SaveUnlockData()
    {
        StorageManager.SaveUnlockableData(UnlockDataFileName, EquipmentByID, int.MaxValue);
    }
    public static void LoadUnlockData(bool forceRenitialize = false)
    {
        // forceRenitialize is passed through unchanged to StorageManager.LoadUnlockableData
        // together with the backup list.
        StorageManager.LoadUnlockableData(UnlockDataFileName, EquipmentByID, UnlockBackup, forceRenitialize);
    }

    public static void Reload()
    {
        // Reloads unlock data with forceRenitialize set to true.
        LoadUnlockData(true);
    }

    /// <summary>
    /// Emptied at the end of both Calculate methods; nothing else in this file reads or fills it.
    /// </summary>
    private static List<ushort> EquipIDTempList = new();
}
