/*
 * Keeps player hull data between sessions and supports the hangar screens that use it. Per-hull
 * named templates, the active ship and the auxiliary bay contents are written to one binary file.
 * The order is the template map, then the active hull's legacy name, then one presence entry per
 * bay, then an optional prebuilt flag per bay, and the loader reads them back in that order. Hulls
 * are stored by LegacyName and mapped back to IDs through HullLegacyToID. The same template format
 * also feeds developer templates, which the one-time unlocks copy into the player's map. Reload
 * chains the loads and then the unlocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;

using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay.PowerUps.SubClasses;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Missions;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public static partial class HullManager
    {
        #region Helper Methods
        /// <summary>
        /// Checks only the first PlayerShipCount entries of Hulls, by position. Matching hulls
        /// become both unlocked and owned, and non-matching hulls keep their current flags.
        /// </summary>
        public static void UnlockPlayerHulls(InstanceBool<Hull> valid)
        {
            for (int i = 0; i < PlayerShipCount; i++)
            {
                if (valid(Hulls[i]))
                {
                    Hulls[i].Unlocked = true;
                    Hulls[i].Owned = true;
                }
            }
        }
        /// <summary>
        /// Returns an empty string when the mission check fails, so callers can append the result
        /// without testing it; the trailing separators are part of the returned text.
        /// </summary>
        public static string GetAcquiredInCampaignWarning(ushort id)
        {
            if (MissionManager.UnlockedInMission(Hulls[id]))
                return "[Warning! This can be acquired by playing through the campaign.]||";
            return "";
        }
        /// <summary>
        /// Unlocked hulls get no note; otherwise the forced research cost is formatted through
        /// MathUtil and appended to the description text.
        /// </summary>
        public static string GetResearchCostWarning(ushort id)
        {
            if (Hulls[id].IsUnlocked())
                return "";
            return "|Cost includes a " + MathUtil.AddCommasToNumber(HangerMainUIScreen.ForcedResearchCost) + " plex research fee.";
        }
        #endregion

        #region Saving & Loading

        /// <summary>
        /// Does nothing when no storage device is connected. It first refreshes each player ship's
        /// DefaultHull template and then writes the file in the exact order that
        /// LoadUserHullTemplatesInner reads it.
        /// </summary>
        public static void SaveUserHullTemplates()
        {
            if (StorageManager.DeviceConnected)
            {
                // update hull templates on ship
                var prebuiltStr = Pilot.Strings["Prebuilt"];
                for (int i = 0; i < PlayerShipCount; i++)
                {
                    var currShip = PlayerShips[i];
                    if (!HullTemplates.ContainsKey(currShip.Hull.ID))
                        HullTemplates.Add(currShip.Hull.ID, new Dictionary<string, HullTemplateData>());
                    // Guarantees a DefaultHull entry exists, so the indexer assignments below and
                    // ApplyDefaultHullTemplates after a load always find one.
                    if (!HullTemplates[currShip.Hull.ID].ContainsKey(DefaultHull))
                        HullTemplates[currShip.Hull.ID].Add(DefaultHull, new HullTemplateData(DefaultHull, currShip));
                    // A ship whose hull isn't the prebuilt one has its default refreshed from its
                    // current state. A prebuilt ship takes NonPrebuiltTemplate only when that
                    // template belongs to this hull; otherwise the stored default stays untouched.
                    if (currShip.Hull.LegacyName != prebuiltStr)
                        HullTemplates[currShip.Hull.ID][DefaultHull] = new HullTemplateData(DefaultHull, currShip);
                    else if (Pilot.NonPrebuiltTemplate != null && Pilot.NonPrebuiltTemplate.ID == currShip.Hull.ID)
                        HullTemplates[currShip.Hull.ID][DefaultHull] = Pilot.NonPrebuiltTemplate;
                }
                
                StorageManager.Container.OpenFileWrite(HullDataFileName, FileAccess.Write, FileShare.Write);
                var writer = StorageManager.Container.Writer;

                WriteHullTemplates(writer, HullTemplates);

                // When ShipBeforePrebuilt is set, its hull name is saved instead of the active
                // ship's, so a load restores the ship used before the prebuilt. Otherwise
                // ActiveShip must be non-null here.
                if (Pilot.ShipBeforePrebuilt == null)
                    writer.Write(Hulls[ActiveShip.Hull.ID].LegacyName);
                else
                    writer.Write(Pilot.ShipBeforePrebuilt.Hull.LegacyName);

                UpdateBayData();
                // Each bay entry is a presence flag followed, only when present, by the hull
                // legacy name and the template name.
                writer.Write((byte)AuxBays.Length);
                for (int i = 0; i < AuxBays.Length; i++)
                {
                    writer.Write(AuxBays[i] != null);
                    if (AuxBays[i] != null)
                    {
                        writer.Write(AuxBays[i].LegacyName);
                        writer.Write(AuxBays[i].TemplateName);
                    }
                }

                // Prebuilt version - we just have to describe the prebuilt that's in each aux bay
                for (int i = 0; i < AuxBays.Length; i++)
                {
                    // A second flag per bay is true only when the bay holds one of the Prebuilts
                    // values. The loader treats this whole section as optional by checking for
                    // remaining bytes.
                    bool isPrebuilt = AuxBays[i] != null && 
                        Prebuilts.Values.Contains(AuxBays[i]);
                    writer.Write(isPrebuilt);
                    if (isPrebuilt)
                        writer.Write(AuxBays[i].LegacyName);
                }

                StorageManager.Container.Close(true);
            }
        }
        /// <summary>
        /// clearVariables resets the templates, bays and active ship. With forceRenitialize it runs
        /// before loading, and it is also handed to SmartLoad together with the inner loader.
        /// </summary>
        public static void LoadUserHullTemplates(bool forceRenitialize = false)
        {
            VoidDelegate clearVariables = () =>
            {
                // clear variables first, perhaps in case of load failure
                // [reinitialize]
                HullTemplates.Clear();
                Array.Clear(AuxBays, 0, AuxBays.Length);
                ActiveShip = null;
            };

            if (forceRenitialize)
                clearVariables();

            StorageManager.SmartLoad(HullDataFileName, LoadUserHullTemplatesInner, clearVariables);
        }
        static void LoadUserHullTemplatesInner()
        {
            if (StorageManager.DeviceConnected)
            {
                // With no file yet, each player ship still gets its default template.
                if (!StorageManager.Container.OpenFileRead(HullDataFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    ApplyDefaultHullTemplates();
                    return;
                }

                var reader = StorageManager.Container.Reader;
                // Cleared first because LoadHullTemplatesFromReader uses Add, which throws on a
                // hull ID that is already present.
                HullTemplates.Clear();

                LoadHullTemplatesFromReader(reader, HullTemplates);

                // load hull
                var activeHullName = reader.ReadString();
                // An unknown active hull name leaves ActiveShip as it was, which is null after a
                // forced reinitialize.
                if (HullLegacyToID.Keys.Contains(activeHullName))
                    ActiveShip = PlayerShips[HullLegacyToID[activeHullName]];

                // original aux bay version
                var len = reader.ReadByte();
                for (int i = 0; i < len; i++)
                {
                    int loadIndex = Math.Min(i, AuxBays.Length - 1);
                    if (reader.ReadBoolean())
                    {
                        var hullName = reader.ReadString();
                        var templateName = reader.ReadString();
                        if (HullLegacyToID.ContainsKey(hullName))
                        {
                            var id = HullLegacyToID[hullName];
                            // A template name that the hull no longer has leaves the slot with its
                            // current contents.
                            if (HullTemplates[id].ContainsKey(templateName))
                                AuxBays[loadIndex] = HullTemplates[id][templateName];
                        }
                    }
                }

                // new prebuilt version
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    // This loop uses the same clamped index as above, so extra entries land in
                    // the last slot.
                    for (int i = 0; i < len; i++)
                    {
                        // A prebuilt entry here overwrites whatever the first bay pass placed in
                        // the same slot. It needs both a known hull name and a Prebuilts entry for
                        // that hull.
                        if (reader.ReadBoolean())
                        {
                            var hullName = reader.ReadString();
                            if (HullLegacyToID.ContainsKey(hullName) && Prebuilts.ContainsKey(HullLegacyToID[hullName]))
                                AuxBays[Math.Min(i, AuxBays.Length - 1)] = Prebuilts[HullLegacyToID[hullName]];
                        }
                    }
                }

                StorageManager.Container.Close(true);

                // Runs after the file is closed so the loaded default templates are pushed onto
                // the ships.
                ApplyDefaultHullTemplates();
            }
        }
        /// <summary>
        /// Afterwards every player ship's hull has a DefaultHull entry. An existing one is applied
        /// to the ship, and a missing one is created from the ship's current state without changing
        /// the ship.
        /// </summary>
        static void ApplyDefaultHullTemplates()
        {
            // make sure default hulls apply over the template just loaded
            for (int i = 0; i < PlayerShipCount; i++)
            {
                var currShip = PlayerShips[i];
                if (!HullTemplates.ContainsKey(currShip.Hull.ID))
                    HullTemplates.Add(currShip.Hull.ID, new Dictionary<string, HullTemplateData>());
                if (HullTemplates[currShip.Hull.ID].ContainsKey(DefaultHull))
                    HullTemplates[currShip.Hull.ID][DefaultHull].ApplyDataToPlayerShip(currShip);
                else
                    HullTemplates[currShip.Hull.ID].Add(DefaultHull, new HullTemplateData(DefaultHull, currShip));
            }
        }
        /// <summary>
        /// Developer templates come through the content pipeline as a BinaryReader in the same
        /// layout WriteHullTemplates produces. An empty stream leaves DevHullTemplates unchanged.
        /// </summary>
        public static void LoadDevHullTemplates()
        {
            var reader = ClientManager.Game.Content.Load<BinaryReader>("Data\\hullTemplates");
            if (reader.BaseStream.Length == 0)
                return;

            LoadHullTemplatesFromReader(reader, DevHullTemplates);

            reader.Close();
        }
        /// <summary>
        /// Builds keys of the form "&lt;hull name&gt;_&lt;TunedBalance&gt;". This needs a
        /// TunedBalance developer template for every player ship, or the indexer throws.
        /// </summary>
        public static void DoOneTimeHullTemplateUnlocks()
        {
            string templateName = TunedBalance;

            // get hull template datas
            var hullTemplates = new Dictionary<string, HullTemplateData>();
            for (int i = 0; i < PlayerShipCount; i++)
                hullTemplates.Add(PlayerShips[i].GetHull().Name + "_" + templateName, DevHullTemplates[PlayerShips[i].ID][templateName]);

            HullTemplateData hullData;
            Equipment equip;
            int j = 0;
            foreach (var key in hullTemplates.Keys)
            {
                hullData = hullTemplates[key];
                // name is the text after the last underscore of the key. It differs from
                // templateName only when templateName itself contains an underscore, and only then
                // do the hull unlock and bay steps below run.
                var name = key.Split('_').Last();
                hullData = hullData.Clone(name);
                // Only hulls the player doesn't own yet get the template applied, so an owned ship
                // keeps its current setup.
                if (!Hulls[hullData.ID].IsOwned())
                    hullData.ApplyDataToPlayerShip(PlayerShips[hullData.ID]);
                if (name != templateName)
                {
                    Hulls[hullData.ID].Unlocked = true;
                    Hulls[hullData.ID].Owned = true;
                }
                // Every equipment piece in the template becomes unlocked and owned, whatever the
                // hull's ownership.
                for (int k = 0; k < hullData.EquipmentIDs.Length; k++)
                {
                    equip = EquipmentManager.EquipmentByID[hullData.EquipmentIDs[k]];
                    equip.Unlocked = true;
                    equip.Owned = true;
                }

                // The save callback does nothing here. AddHullTemplate returns false when the hull
                // already has this name, so on a repeat run ActiveShip and the bays stay
                // unchanged, though the unlock flags above are set again. When several templates
                // are added, the last one added becomes active.
                if (AddHullTemplate(PlayerShips[hullData.ID], name, HullTemplates, () => { }, hullData))
                {
                    ActiveShip = PlayerShips[hullData.ID];
                    // load into the aux bays
                    if (name != templateName)
                    {
                        // j advances for every qualifying addition, even when the slot is already
                        // taken, so existing bay contents are never replaced.
                        if (j < AuxBays.Length && AuxBays[j] == null)
                            AuxBays[j] = hullData;
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Layout: a ushort hull count, then for each hull its LegacyName, a ushort template count,
        /// and name-plus-data pairs. Counts above 65535 would be truncated by the casts.
        /// </summary>
        static void WriteHullTemplates(BinaryWriter writer, Dictionary<ushort, Dictionary<string, HullTemplateData>> hullTemplates)
        {
            writer.Write((ushort)hullTemplates.Keys.Count);
            foreach (var key in hullTemplates.Keys)
            {
                writer.Write(Hulls[key].LegacyName);
                writer.Write((ushort)hullTemplates[key].Keys.Count);
                foreach (var templateName in hullTemplates[key].Keys)
                {
                    writer.Write(templateName);
                    // write data on hull templates
                    hullTemplates[key][templateName].WriteData(writer);
                }
            }
        }
        /// <summary>
        /// A legacy name missing from HullLegacyToID throws. A hull stored with zero templates gets
        /// no inner dictionary. Each HullTemplateData constructor consumes its own bytes, so the
        /// pair order must match WriteHullTemplates.
        /// </summary>
        static void LoadHullTemplatesFromReader(BinaryReader reader, Dictionary<ushort, Dictionary<string, HullTemplateData>> hullTemplates)
        {
            var keyCount = reader.ReadUInt16();
            for (int i = 0; i < keyCount; i++)
            {
                var id = HullLegacyToID[reader.ReadString()];
                var count = reader.ReadUInt16();
                if (count > 0)
                    hullTemplates.Add(id, new Dictionary<string, HullTemplateData>());
                for (int j = 0; j < count; j++)
                {
                    var templateName = reader.ReadString();
                    hullTemplates[id].Add(templateName, new HullTemplateData(templateName, reader));
                }
            }
        }

        public static void SaveUnlockData()
        {
            StorageManager.SaveUnlockableData(UnlockDataFileName, Hulls, PlayerShipCount);
        }
        public static void LoadUnlockData(bool forceRenitialize = false)
        {
            StorageManager.LoadUnlockableData(UnlockDataFileName, Hulls, UnlockBackup, forceRenitialize);
        }
        /// <summary>
        /// The one-time unlocks run after both loads, so their ownership checks and template
        /// additions act on the freshly reloaded state.
        /// </summary>
        public static void Reload()
        {
            LoadUserHullTemplates(true);
            LoadUnlockData(true);

            DoOneTimeHullTemplateUnlocks();
        }
        #endregion

        #region Power Up Creation
        /// <summary>
        /// A rank-0 hull never drops. Otherwise the chance is rank times 0.2; for example, rank 2
        /// gives 0.4, and rank 5 or higher always passes.
        /// </summary>
        public static void CreateRandomPowerUpBasedOnShip(Ship ship)
        {
            if (ship.Hull.Rank == 0)
                return;
            if (ClientManager.Rand.NextDouble() > ship.Hull.Rank * 0.2f)
                return; // 20% chance times hull rank to generate a powerup

            var weights = PowerUpWeightsByArchetype[ship.Hull.Archetype];
            // Each list entry is equally likely, so a type that appears twice in an archetype's
            // list is twice as likely. A type missing from the switch produces nothing.
            var weight = weights[ClientManager.Rand.Next(weights.Count)]; // random weight!

            switch (weight)
            {
                case PowerUpType.Mitigate:
                    // Each power-up spawns at the ship's 2D position and receives the ship
                    // faction's enemy factions.
                    ClientManager.AddPowerUp(new PowerUpMitigate(ship.Position2D, ship.Faction.EnemyFactions));
                    break;
                case PowerUpType.Repair:
                    ClientManager.AddPowerUp(new PowerUpRepair(ship.Position2D, ship.Faction.EnemyFactions));
                    break;
                case PowerUpType.Haste:
                    ClientManager.AddPowerUp(new PowerUpHaste(ship.Position2D, ship.Faction.EnemyFactions));
                    break;
                case PowerUpType.Reload:
                    ClientManager.AddPowerUp(new PowerUpReload(ship.Position2D, ship.Faction.EnemyFactions));
                    break;
                case PowerUpType.DamageAmp:
                    ClientManager.AddPowerUp(new PowerUpDamageAmp(ship.Position2D, ship.Faction.EnemyFactions));
                    break;
                case PowerUpType.Plex:
                    ClientManager.AddPowerUp(new PowerUpPlex(ship.Position2D, ship.Faction.EnemyFactions));
                    break;
            }
        }
        #endregion

        #region Hull Modification
        /// <summary>
        /// Null or empty names are rejected. The hull's inner dictionary is created even when the
        /// call then fails on a duplicate name. save runs only after a successful add, and without
        /// a template a new one is built from the ship's current state.
        /// </summary>
        public static bool AddHullTemplate(
            PlayerShip ship, string templateName, 
            Dictionary<ushort, Dictionary<string, HullTemplateData>> hullTemplates, 
            VoidDelegate save,
            HullTemplateData template = null)
        {
            if (templateName == null || templateName.CompareTo("") == 0)
                return false;
            if (!hullTemplates.Keys.Contains(ship.Hull.ID))
                hullTemplates.Add(ship.Hull.ID, new Dictionary<string, HullTemplateData>());
            if (hullTemplates[ship.Hull.ID].Keys.Contains(templateName))
                return false;

            hullTemplates[ship.Hull.ID].Add(templateName, template != null ? template : new HullTemplateData(templateName, ship));
            save();
            return true;
        }
        /// <summary>used for shorthand purposes</summary>
        public static HullTemplateData DH(Hull hull, string templateName)
        {
            // Throws KeyNotFoundException when the hull has no developer templates or the name is
            // absent.
            return DevHullTemplates[hull.ID][templateName];
        }

        public static int GetTotalUnlockable()
        {
            // Every player ship's hull counts as one unlockable, matching the two counters below.
            return PlayerShipCount;
        }
        public static int GetNumberUnlocked()
        {
            int count = 0;
            for (int i = 0; i < PlayerShipCount; i++)
                if (Hulls[PlayerShips[i].Hull.ID].Unlocked)
                    count++;
            return count;
        }
        public static int GetNumberOwned()
        {
            int count = 0;
            for (int i = 0; i < PlayerShipCount; i++)
                if (Hulls[PlayerShips[i].Hull.ID].Owned)
                    count++;
            return count;
        }

        /// <summary>
        /// The per-archetype counts walk the hull IDs listed in HullIDsByArchetype instead of the
        /// player ship list.
        /// </summary>
        public static int GetTotalUnlockable(Archetype archetype)
        {
            return HullIDsByArchetype[archetype].Count;
        }
        public static int GetNumberUnlocked(Archetype archetype)
        {
            int count = 0;
            for (int i = 0; i < HullIDsByArchetype[archetype].Count; i++)
                if (Hulls[HullIDsByArchetype[archetype][i]].Unlocked)
                    count++;
            return count;
        }
        public static int GetNumberOwned(Archetype archetype)
        {
            int owned = 0;
            for (int i = 0; i < HullIDsByArchetype[archetype].Count; i++)
                if (Hulls[HullIDsByArchetype[archetype][i]].Owned)
                    owned++;
            return owned;
        }

        /// <summary>Used for training ship templates</summary>
        public static void SetBays(params HullTemplateData[] hullData)
        {
            // The first template becomes the active ship and is applied to it. The rest fill
            // AuxBays from slot 0, extras beyond the bay count are dropped, and later slots keep
            // their previous contents.
            if (hullData.Length == 0)
                return;
            ActiveShip = PlayerShips[hullData[0].ID];
            hullData[0].ApplyDataToPlayerShip(ActiveShip);
            for (int i = 1; i < hullData.Length; i++)
            {
                if (i - 1 == AuxBays.Length)
                    return;
                AuxBays[i - 1] = hullData[i];
            }
            // note no need to save data
        }
        public static void SetAsActiveHull(HullTemplateData template)
        {
            template.ApplyDataToPlayerShip(PlayerShips[template.ID]);
            ActiveShip = PlayerShips[template.ID];
            // Saves the full template and bay file, so the new active hull persists when a device
            // is connected.
            SaveUserHullTemplates();
        }

        /// <summary>
        /// For each equipment node type found on either hull, capacities are summed per hull and
        /// the difference is reported. For example, nodes of capacity 2 and 1 against one node of
        /// capacity 1 give "+2".
        /// </summary>
        public static List<UIControl> GetHullCompareData(ushort hullId, ushort compareToId, UIGameScreen screen = null)
        {
            var ret = new List<UIControl>();

            // compute bonuses and penalties
            var bonuses = new List<string>();
            var penalties = new List<string>();
            var hull = Hulls[hullId];
            var comparison = Hulls[compareToId];
            var allNodes = new List<EquipType>();
            // get all node types
            for (int i = 0; i < hull.EquipNodes.Length; i++)
                allNodes.AddUnique((EquipType)(byte)hull.EquipNodes[i].ID);
            for (int i = 0; i < comparison.EquipNodes.Length; i++)
                allNodes.AddUnique((EquipType)(byte)comparison.EquipNodes[i].ID);
            for (int i = 0; i < allNodes.Count; i++)
            {
                var ourCount = 0;
                var comparisonCount = 0;
                for (int j = 0; j < hull.EquipNodes.Length; j++)
                    if (hull.EquipNodes[j].ID == (byte)allNodes[i])
                        ourCount += hull.EquipNodes[j].Capacity;
                for (int j = 0; j < comparison.EquipNodes.Length; j++)
                    if (comparison.EquipNodes[j].ID == (byte)allNodes[i])
                        comparisonCount += comparison.EquipNodes[j].Capacity;
                var difference = ourCount - comparisonCount;
                if (difference == 0)
                    continue;
                var differenceStr = difference > 0 ? "+" : "";
                differenceStr = differenceStr + difference + " " + EquipTypeManager.EquipNodeLabels[(byte)allNodes[i]];
                if (difference > 0)
                    bonuses.Add(differenceStr);
                else 
                    penalties.Add(differenceStr);
            }
            // mass
            var massDif = (int)(hull.Mass - comparison.Mass + 0.5f);
            if (massDif != 0)
            {
                var massStr = massDif > 0 ? "+" : "";
                if (massDif > 0)
                    penalties.Add(massStr + massDif + " Mass");
                else
                    bonuses.Add(massStr + massDif + " Mass");
            }
            // scale
            var scaleDif = (int)(hull.DefaultScale - comparison.DefaultScale + 0.5f);
            if (scaleDif != 0)
            {
                var scaleStr = scaleDif > 0 ? "+" : "";
                if (scaleDif > 0)
                    penalties.Add(scaleStr + scaleDif + " Size");
                else
                    bonuses.Add(scaleStr + scaleDif + " Size");
            }
            // maneuverability
            var maneuverDif = MathUtil.RoundToNearestMultipleOf(hull.Maneuverability - comparison.Maneuverability, 0.001f);
            if (maneuverDif != 0)
            {
                var maneuverStr = maneuverDif > 0 ? "+" : "";
                if (maneuverDif > 0)
                    bonuses.Add(maneuverStr + maneuverDif + " Maneuverability");
                else
                    penalties.Add(maneuverStr + maneuverDif + " Maneuverability");
            }
            // integrity
            var integrityDif = (int)MathUtil.RoundToNearestMultipleOf(hull.Integrity - comparison.Integrity, 0.001f);
            if (integrityDif != 0)
            {
                var integrityStr = integrityDif > 0 ? "+" : "";
                if (integrityDif > 0)
                    bonuses.Add(integrityStr + integrityDif + " Base Hulls");
                else
                    penalties.Add(integrityStr + integrityDif + " Base Hulls");
            }

            // sort
            bonuses.Sort((a, b) => -a.CompareTo(b));
            penalties.Sort((a, b) => -a.CompareTo(b));

            // make UIControl data
            var labelMarginWarp = 0.1f;
            var positiveColor = new Color(90, 255, 127);
            var negativeColor = new Color(255, 60, 30);

            // The header comes first, then green bonuses, then red penalties. A blank label
            // separates the two groups only when both are non-empty.
            ret.Add(new UILabel(BlendType.Alpha, UIThemes.Dialogue, "[Compared to " + comparison.Name + "]"));
            for (int i = 0; i < bonuses.Count; i++)
                ret.Add(new UILabel(Alignment.Left, BlendType.Alpha, UIThemes.Standard.Font, positiveColor, positiveColor, bonuses[i], false, screen) 
                    { XMarginRatio = labelMarginWarp });
            if (bonuses.Count > 0 && penalties.Count > 0)
                ret.Add(new UILabel(""));
            for (int i = 0; i < penalties.Count; i++)
                ret.Add(new UILabel(Alignment.Left, BlendType.Alpha, UIThemes.Standard.Font, negativeColor, negativeColor, penalties[i], false, screen)
                    { XMarginRatio = labelMarginWarp });

            return ret;
        }

        public static List<ushort> GetUnlockedPrebuiltIds()
        {
            var ret = new List<ushort>();
            foreach (var key in PrebuiltCosts.Keys)
                if (Pilot.Nums["Plex Collected"] >= PrebuiltCosts[key])
                    ret.Add(key);
            return ret;
        }
        #endregion

        #region Editor Utility
        /// <summary>Also writes templates</summary>
        [Conditional("DEV")]
        public static void SaveHullNames()
        {
            // The Conditional attribute drops calls to this method unless DEV is defined.
            // FileMode.Truncate requires the file to already exist. Layout: a ushort count, then
            // legacy name and display name pairs, which LoadHullNames reads back.
            var str = File.Open(StorageManager.DevContentDirectory + "\\Data\\hullNames.bin", FileMode.Truncate);
            var writer = new BinaryWriter(str);
            writer.Write((ushort)PlayerShips.Count);
            for (int i = 0; i < PlayerShips.Count; i++)
            {
                writer.Write(PlayerShips[i].Hull.LegacyName);
                writer.Write(PlayerShips[i].Hull.Name);
            }
            writer.Close();
            str.Close();
        }

        public static void LoadHullNames(ContentManager content)
        {
            var reader = content.Load<BinaryReader>("Data\\hullNames");
            if (reader.BaseStream.Length == 0)
                return;

            // Entries whose legacy name matches no player ship's hull are skipped; an empty
            // content stream leaves all names unchanged.
            var nameToID = new Dictionary<string, ushort>(PlayerShips.Count);
            for (int i = 0; i < PlayerShips.Count; i++)
                nameToID.Add(PlayerShips[i].Hull.LegacyName, PlayerShips[i].Hull.ID);

            var count = reader.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                var backupName = reader.ReadString();
                var newName = reader.ReadString();
                if (nameToID.ContainsKey(backupName))
                    Hulls[nameToID[backupName]].ChangeName(newName);
            }
        }

        public static void SetHullName(ushort hullId, string newName)
        {
            // Null or empty names are ignored. A name already held by any hull, including this
            // one, is refused with no feedback.
            if (newName == null || newName == "")
                return;
            // Check no similarly named hulls are taken
            for (int i = 0; i < Hulls.Count; i++)
                if (Hulls[i].Name.CompareTo(newName) == 0)
                    return;
            Hulls[hullId].ChangeName(newName);
        }

        #endregion

        #region Unloading
        public static void Unload()
        {
            // Removes from the end down to index MaxDefaultHullCount, so the first
            // MaxDefaultHullCount hulls stay and no remaining indices shift while looping.
            for (int i = Hulls.Count - 1; i >= MaxDefaultHullCount; i--)
                Hulls.RemoveAt(i);
        }
        #endregion
    }
}
