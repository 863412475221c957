/*
 * Builds and queries the static equipment catalogue held in EquipmentByID. The setup steps
 * snapshot unlock state into UnlockBackup, attach auto-equip rules and description text, and fill
 * two lookup indexes: IDs by type and rank, and IDs by type, rank and size. The index must be
 * created by InitializeEquipmentDictionaries, then filled by PopulateEquipmentDictionaries, before
 * DoSortingLogic, GetEquipmentIDsByTypeAndSize or the per-type counters are used. The remaining
 * methods scan the catalogue or the indexes to count unlocked and owned items, list research
 * candidates, register stat costs and build warning text.
 */
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.Gameplay.Items.Equip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items.Enums;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement.Screens;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Items
{
    public static partial class EquipmentManager
    {
        /// <summary>
        /// Call BEFORE setting prefixes or load non-issue descriptions any equipment unlocked by default
        /// </summary>
        public static void CreateUnlockBackup()
        {
            // Snapshots the current catalogue by cloning EquipmentByID, passing each entry through
            // the Unlockable constructor. Because the copy reflects state at the moment of the
            // call, any unlocks or name changes made earlier are captured in the backup.
            UnlockBackup = CollectionUtil.Clone(EquipmentByID, (i) => new Unlockable(i));
        }

        /// <summary>
        /// Gives selected items a ShouldEquipDelegate. A lambda returning false keeps that item out
        /// of auto-equip whatever the ship is.
        /// </summary>
        private static void SetShouldEquipLogic()
        {
            //E techs which can't be auto-equipped, I,e. they can make a setup illegal in a way the game can't assume would be prefered
            E_ThermalThrustModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            // E_ThermalThrustModule and E_ChargedThrustModule are the thrust modules whose
            // descriptions list extra Heat or Energy cost. The plain E_ThrustModule gets no
            // delegate here.
            E_ChargedThrustModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            //B techs which can't be auto-equipped, I,e. they can make a setup illegal in a way the game can't assume would be prefered
            Aux_Overthruster.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            //P techs which can't be auto-equipped, I,e. they can make a setup illegal in a way the game can't assume would be prefered
            PH_ThermalEnergyRegenModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            PH_OverclockedReloadModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            // PH_OvercapacityModule is excluded even though its description lists no drawback.
            PH_OvercapacityModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            //S techs which can't be auto-equipped, I,e. they can make a setup illegal in a way the game can't assume would be prefered
            S_ThermalRegenModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            S_ChargedRegenModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            //HS techs which can't be auto-equipped, I,e. they can make a setup illegal in a way the game can't assume would be prefered
            HS_ChargedCoolingModule.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            // HS_CatalyticCoolant's description pairs faster overheat recovery with lower Heat
            // dissipation.
            HS_CatalyticCoolant.ShouldEquipDelegate = (Equipment e, Ship s) => false;
            //Combat techs which can't be auto-equipped, I,e. they can make a setup illegal in a way the game can't assume would be prefered
            CD_AbsorbantShield.ShouldEquipDelegate = (Equipment e, Ship s) => false;

            //C techs which should be equipped if AutoEquipTracker says we have the required abliity
            C_StealthModule.ShouldEquipDelegate = (Equipment e, Ship s) => { return AutoEquipTracker.HasStealthAbility;  };
        }

        /// <summary>
        /// Each description is a run of "- " bullets joined by '|', the same separator the warning
        /// strings at the end of this class use.
        /// </summary>
        private static void SetDescriptions() 
        {
            // Engines. Several share "- Well-balanced", so the text alone does not tell them apart
            // in a list.
            E_AdvancedEngine.Description = "- Well-balanced";
            E_BasicEngine.Description = "- Well-balanced";
            E_TwinIonEngine.Description = "- Low acceleration|- High top speed|- Low Heat generation";
            E_HadesEngine.Description = "- Very high acceleration|- Very high rotation speed|- Very high Heat generation|- High Energy consumption";
            E_VectorEngine.Description = "- Very high rotation";
            E_SpitfireEngine.Description = "- High acceleration|- High rotation speed|- Low top speed|- High Heat generation";
            E_IonEngine.Description = "- Low acceleration|- High top speed|- High Energy consumption";

            // Engine modules. The two entries at the end of this block are the ones
            // SetShouldEquipLogic bars from auto-equip.
            E_RotationModule.Description = "- Slightly increases rotation speed";
            E_RotationRouterModule.Description = "- Increases rotation speed|- Reduces top speed";
            E_SpeedModule.Description = "- Slightly increases top speed";
            E_EfficiencyModule.Description = "- Reduces Energy consumption of applied thrust";
            E_CoolingModule.Description = "- Reduces Heat generation of applied thrust";
            E_ThrustModule.Description = "- Increases acceleration|- Slightly increases Energy consumption of applied thrust|- Slightly increases Heat generation of applied thrust";
            E_ThermalThrustModule.Description = "- Increases acceleration|- Increases Heat generation of applied thrust";
            E_ChargedThrustModule.Description = "- Increases acceleration|- Increases Energy consumption of applied thrust";

            // Auxiliary drives. Brake modules and afterburner modules follow.
            Aux_BasicDrive.Description = "- Well-balanced";
            Aux_InertialStablizer.Description = "- Greatly increases effectiveness of Space Brakes|- Low top speed|- Low acceleration";
            Aux_PlasmaThruster.Description = "- Well-balanced|- High Heat Generation|- No Energy Consumption";
            Aux_PersistentDrive.Description = "- Well-balanced";
            Aux_FalconDrive.Description = "- Well-balanced";
            Aux_MendingDrive.Description = "- Well-balanced";

            Aux_ThermalDampener.Description = "- Greatly increases effectiveness of Space Brakes|- Increases Heat generation of applying Space Brakes";
            Aux_InertialDampenerOptimizer.Description = "- Increases effectiveness of Space Brakes|- Decreases Heat generation of applying Space Brakes";

            Aux_AfterburnerCoolingModule.Description = "- Decreases Heat generation of applying Afterburners";
            Aux_EffeciencyModule.Description = "- Decreases Energy consumption of applying Afterburners";
            Aux_ThrustModule.Description = "- Increases acceleration of Afterburners|- Slightly increases Energy consumption of applying Afterburners|- Slightly increases Heat generation of applying Afterburners";
            Aux_ChargedThrustModule.Description = "- Increases acceleration of Afterburners|- Increase Energy consumption of applying Afterburners";
            Aux_ThermalThrustModule.Description = "- Increases acceleration of Afterburners|- Increase Heat generation of applying Afterburners";
            // Aux_Overthruster raises both Energy and Heat cost and is also barred from
            // auto-equip.
            Aux_Overthruster.Description = "- Greatly increases acceleration of Afterburners|- Increase Energy consumption of applying Afterburners|- Increase Heat generation of applying Afterburners";

            // Power hubs, followed by their modules.
            PH_UberHub.Description = "- Very high capacity|- Very high Overcharge capacity|- Low Energy regen|- Very long Reload time|- Lowers top speed|- Increases mass";
            PH_VolatileHub.Description = "- Very high Energy regen|- Very low Energy capacity|- Very low Overcharge capacity|- Increases amount of time disabled when critically Overloaded|- Increases damage suffered when critically Overloaded|- Cannot Reload";
            PH_BufferedHub.Description = "- High Energy capacity|- High Overcharge capacity|- Low Energy regen|- Long Reload time|- Increases amount of time disabled when critically Overloaded";
            PH_TwinCycleHub.Description = "- Very fast Reload time|- Low Energy capacity|";
            PH_AdvancedHub.Description = "- Well-balanced";
            PH_ShortCycleHub.Description = "- Very high Energy regen|- Increases amount of time disabled when critically Overloaded|- Increases damage suffered when critically Overloaded";
            PH_LongCycleHub.Description = "- High Energy capacity|- Low Energy regen|- Low Overcharge capacity|- Increases amount of time disabled when critically Overloaded|- Increases damage suffered when critically Overloaded";
            PH_BasicHub.Description = "- Well-balanced";

            PH_ReloadSpeedModule.Description = "- Reduces Reload time";
            // PH_OverclockedReloadModule, PH_ThermalEnergyRegenModule and PH_OvercapacityModule
            // are the hub modules excluded from auto-equip.
            PH_OverclockedReloadModule.Description = "- Greatly reduces Reload time|- Decreases Energy regen";
            PH_ThermalEnergyRegenModule.Description = "- Increases Energy regen|- Slightly increases Reload time|- Decreases Heat dissipation";
            PH_OvercapacityModule.Description = "- Greatly increases Overcharge capacity";
            PH_EnergyMaxModule.Description = "- Slightly increases Energy capacity|- Slightly increases Reload time";
            PH_EnergyRegenModule.Description = "- Slightly increases Energy regen|- Slightly increases Reload time";

            // Shields, followed by shield modules. The thermal and charged regen modules trade
            // Heat dissipation or Energy regen for Shield regen.
            S_HeavyShield.Description = "- Well-balanced";
            S_ShellShield.Description = "- Very high Shield max|- Very low Shield regen";
            S_FlexShield.Description = "- Very high Shield regen|- Very low Shield capacity|- Reduces Energy regen";
            S_TurtleShield.Description = "- High Shield regen|- High Shield max|- Lower acceleration|- Lower top speed";
            S_RigidShield.Description = "- High Shield Max|- Low Shield regen";
            S_ElasticShield.Description = "- High Shield regen|- Low Shield max";
            S_MediumShield.Description = "- Well-balanced";
            S_Shield.Description = "- Well-balanced";

            S_RegenModule.Description = "- Slightly increases Shield regen";
            S_ThermalRegenModule.Description = "- Increases Shield regen|- Decreases Heat dissipation";
            S_ChargedRegenModule.Description = "- Increases Shield regen|- Decreases Energy regen";
            S_MaxModule.Description = "- Slightly increases Shield max";

            // Heat sinks, their modules, and the AHS devices. Most AHS entries repeat the same
            // Overheat text.
            HS_AssassinHeatSink.Description = "- Low Heat capacity|- High Heat dissipation";
            HS_OmniCoilHeatSink.Description = "- Well-balanced|- Slightly lowers top speed|- Increases Mass";
            HS_PlasmaCoilHeatSink.Description = "- High Overheat capacity|- Low Heat dissipation";
            HS_HyperVentilatedHeatSink.Description = "- Low Heat capacity|- High Heat dissipation";
            HS_AdvancedHeatSink.Description = "- Well-balanced";
            HS_DualCoilHeatSink.Description = "- High Overheat capacity|- Low Heat dissipation";
            HS_BasicHeatSink.Description = "- Well-balanced";

            HS_OverheatCapacityModule.Description = "- Greatly increases Overheat capacity";
            HS_MaxModule.Description = "- Increases Heat capacity";
            HS_CoolingModule.Description = "- Slightly increases Heat dissipation";
            HS_ChargedCoolingModule.Description = "- Increases Heat dissipation|- Lowers Energy regen";

            AHS_PlasmaExhaustDevice.Description = "- Increases Overheat capacity";
            AHS_FocusedHeatExhaustDevice.Description = "- Increases Overheat capacity";
            AHS_HeatCanisters.Description = "- Slightly increases Overheat capacity";
            AHS_WeaponizedExhaustPorts.Description = "- Slightly increases Overheat capacity";
            AHS_VentilationSystem.Description = "- Slightly increases Overheat capacity";
            AHS_ThermalShieldCore.Description = "- Slightly increases Overheat capacity";
            AHS_ThermalConductor.Description = "- Slightly increases Overheat capacity";
            AHS_HeatShift.Description = "- Slightly increases Overheat capacity";
            AHS_HeatWaveExhaustDevice.Description = "- Decreases amount of time disabled when critically Overheated";
            HS_OverheatRecoveryModule.Description = "- Decreases amount of time disabled when critically Overheated";
            HS_CatalyticCoolant.Description = "- Greatly decreases amount of time disabled when critically Overheated|- Lowers Heat dissipation";

            // U-prefixed items. Many share "- Increases Hull max".
            U_HeavyArmorPlating.Description = "- Increases Hull max|- Increases Mass";
            U_Ventilator.Description = "- Decreases amount of time disabled when critically Overheated";
            U_MaintenanceSystem.Description = "- Increases Hull regen";
            U_StealthScanner.Description = "- Increases Stealth Detection";
            U_BalancingGyro.Description = "- Increases Rotation speed|- Increases Mass";
            U_AuxiliaryCoolant.Description = "- Increases Heat dissipation";
            U_AuxiliaryEnergyTank.Description = "- Increases Energy capacity";
            U_AuxiliaryGenerator.Description = "- Increases Energy regen";
            U_AuxiliaryHeatCoil.Description = "- Increases Heat capacity";
            U_AvoidancePlating.Description = "- Increases Hull max";
            U_CollisionPlating.Description = "- Increases Hull max";
            U_AntiProjectilePlating.Description = "- Increases Hull max";
            U_AntiMinePlating.Description = "- Increases Hull max";
            U_MirroredPlating.Description = "- Increases Hull max";
            U_ArmorPlating.Description = "- Increases Hull max";
            U_MeleePlating.Description = "- Increases Hull max";
            U_NanoRepairBots.Description = "- Increases Hull regen";
            U_DeployableAvoidancePlating.Description = "- Increases Hull max";
            U_HeatDeflectPlating.Description = "- Increases Hull max";

            // W-prefixed items. Each raises a single stat slightly.
            W_SpareCoolantTank.Description = "- Slightly increases Heat dissipation";
            W_SpareEnergyGenerator.Description = "- Slightly increases Energy regen";
            W_SpareEnergyTank.Description = "- Slightly increases Energy capacity";
            W_SpareHeatCoil.Description = "- Slightly increases Heat capacity";
            W_ShieldBattery.Description = "- Slightly increases Shield regen";
            W_ShieldStabilizer.Description = "- Slightly increases Shield max";
            W_EnergyBuffer.Description = "- Slightly increases Energy overcapacity";
            W_HeatBuffer.Description = "- Slightly increases Heat overcapacity";

            // CD, C and the veterancy items (AV, CV, FV, RV) close the list. CV_Ohmwrecker is a
            // stronger version of the CD_EMPDevice effect.
            CD_EMPDevice.Description = "- Decreases duration of Overload state.";

            C_CloakingDevice.Description = "- Grants Stealth";
            C_VanishModule.Description = "- Slightly increases Stealth";
            C_PeriliumSweepers.Description = "- Slightly increases Stealth";
            C_StealthModule.Description = "- Increases Stealth";

            AV_AdvancedScanner.Description = "- Greatly increases Stealth Detection.";
            CV_Ohmwrecker.Description = "- Greatly decreases duration of Overload state.";
            FV_FrictiveShield.Description = "- Sacrfices mobility to greatly increase shield capacity and regen";
            RV_AdvancedStealthModule.Description = "- Greatly increases Stealth.";
        }

        /// <summary>
        /// Re-sorts every list in both indexes by equipment Name. It must run after
        /// PopulateEquipmentDictionaries, otherwise the lists are still empty. The comparison
        /// negates String.Compare, so the order is the reverse of what SortIDList would give with a
        /// plain String.Compare. String.Compare is culture-sensitive.
        /// </summary>
        private static void DoSortingLogic()
        {
            foreach (var type in EquipmentIDsByTypeAndRank.Keys)
            {
                foreach (var r in EquipmentIDsByTypeAndRank[type].Keys)
                {
                    // SortIDList is given EquipmentByID so it can turn each stored ID into an
                    // Equipment whose Name can be compared.
                    CollectionUtil.SortIDList(EquipmentIDsByTypeAndRank[type][r],EquipmentByID, (Equipment a, Equipment b) => -String.Compare(a.Name, b.Name));
                }
            }
            foreach (var type in EquipmentIDsByTypeRankAndSize.Keys)
            {
                foreach (var rank in EquipmentIDsByTypeRankAndSize[type].Keys)
                {
                    foreach (var size in EquipmentIDsByTypeRankAndSize[type][rank].Keys)
                    {
                        // Each size bucket is sorted separately, because an item appears in every
                        // bucket from its own size upward.
                        CollectionUtil.SortIDList(EquipmentIDsByTypeRankAndSize[type][rank][size],EquipmentByID, (Equipment a, Equipment b) => -String.Compare(a.Name, b.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Maps each EquipType to a three-letter code and each EquipRank to one letter. The type
        /// map has 33 entries and the rank map has 4, matching equipTypeCount and equipRankCount in
        /// InitializeEquipmentDictionaries. A duplicate key in either initializer throws on
        /// Dictionary.Add when this runs.
        /// </summary>
        private static void InitPrefixDictionary()
        {
            EquipTypePrefixes = new Dictionary<EquipType, string>(EquipTypeEqualityComparer.Default)
            {
                //Sure this isn't the best way, but hard writing clarity > maintainability
                {EquipType.AdvancedHeatSink, "AHS"},
                {EquipType.AdvancedWeapons, "AWP"},
                {EquipType.AgileDrive, "AGI"},
                {EquipType.AuxiliaryDrives, "AUX"},
                {EquipType.CasterDrive, "CST"},
                {EquipType.Cloak, "CLK"},
                {EquipType.Corona, "CRN"},
                {EquipType.DimensionalArray, "DIM"},
                {EquipType.Engine, "ENG"},
                {EquipType.FixedCannon, "FXC"},
                {EquipType.GeminiArray, "GEM"},
                {EquipType.Generic, "GEN"},
                {EquipType.GravmagPlatform, "GMP"},
                {EquipType.HeatSink, "HSK"},
                {EquipType.HeavyWeaponsPlatform, "HWP"},
                {EquipType.KineticDrive, "KIN"},
                {EquipType.MassEmitter, "MAS"},
                {EquipType.MasterNode, "MST"},
                {EquipType.MiningRig, "MIN"},
                {EquipType.Null, "NUL"},
                {EquipType.PowerHub, "POW"},
                {EquipType.RostrumNode, "RST"},
                {EquipType.Shield, "BAR"},
                {EquipType.SubterfugeSystems, "SBS"},
                {EquipType.Turret, "PIV"},
                {EquipType.Utility, "UTL"},
                {EquipType.Weapons, "WPN"},
                {EquipType.Veterancy, "VET"},
                {EquipType.ArsenalVeterancy, "AVT"},
                {EquipType.CasterVeterancy, "CVT"},
                {EquipType.GrapplerVeterancy, "GVT"},
                {EquipType.FighterVeterancy, "FVT"},
                {EquipType.RogueVeterancy, "RVT"}
            };
            // Only four ranks are listed. Looking up any other EquipRank value in this map would
            // find no key.
            EquipRankPrefixes = new Dictionary<EquipRank, string>(EquipRankEqualityComparer.Default)
            {
                //Sure this isn't the best way, but hard writing clarity > maintainability
                {EquipRank.Archetype, "A"},
                {EquipRank.Component, "C"},
                {EquipRank.Primary, "P"},
                {EquipRank.Unique, "U"},
            };
        }

        /// <summary>
        /// Calls to this method are dropped unless the DEV symbol is defined. It rewrites every
        /// Name as prefix plus the original words, first removing a leading word that looks like an
        /// earlier prefix.
        /// </summary>
        [Conditional("DEV")]
        private static void DoPrefixSettingLogic()
        {
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                Equipment e = EquipmentByID[i];
                string name = e.Name;
                // Splitting on single spaces means "Ion Engine" becomes ["Ion", "Engine"]. An
                // empty name becomes [""], which passes the test below, is removed, and leaves the
                // prefix alone as the new name.
                List<string> names = name.Split(' ').ToList();
                //If stuffed with a prefix, get rid of it automatically
                char[] cs = names[0].ToCharArray();
                bool foundPreReset = true;
                for (int j = 0; j < cs.Length; j++)
                {
                    const char miniSpace = '-';
                    const char leftSquareBracket = '[';
                    const char rightSquareBracket = ']';
                    //Like Roman Numeral, but may also be '-' in some cases so we strip things like "NOI-KN-01"
                    if (!(char.IsUpper(cs[j]) || char.IsNumber(cs[j]) || cs[j] == miniSpace || cs[j] == leftSquareBracket || cs[j] == rightSquareBracket))
                    {
                        foundPreReset = false;
                        break;
                    }
                }
                if (foundPreReset)
                {
                    names.RemoveAt(0);
                }
                
                //Lazy name setting
                name = e.GetPrefix();
                for (int j = 0; j < names.Count; j++)
                {
                    name += " " + names[j];
                }
                e.Name = name;
            }
        }

        [Conditional("DEBUG")]
        private static void GetEquipmentDetails()
        {
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                var equipment = EquipmentByID[i];
                var slot = equipment.EquipSlot;
            }
        }

        /// <summary>
        /// Records how costly a stat is per node. cost = ValuePerCapacity * MaxNodes / (max - min).
        /// For example, with max 150, min 50, ValuePerCapacity 10 and MaxNodes 5, cost is 50 / 100
        /// = 0.5. StatPerCapacity is then 10 / 0.5 = 20, which is always range / MaxNodes when
        /// ValuePerCapacity is nonzero. If max equals min, float division gives an infinite cost
        /// and a StatPerCapacity of 0.
        /// </summary>
        public static void AddStatCost(StatType type, SubStatType subType, float max, float min)
        {
            float range = max - min;
            //Avg. Cost per 100%
            float cost = (ValuePerCapacity*MaxNodes) / range;

            // StatCosts and StatPerCapacity gain the outer key together, so StatPerCapacity is
            // assumed to hold a type whenever StatCosts does.
            if (!StatCosts.Keys.Contains(type))
            {
                StatCosts.Add(type, new Dictionary<SubStatType, float>());
                StatPerCapacity.Add(type, new Dictionary<SubStatType, float>());
            }
            // Both inner maps are Dictionary, so registering the same type and subType pair twice
            // throws an ArgumentException.
            StatCosts[type].Add(subType, cost);
            StatPerCapacity[type].Add(subType, ValuePerCapacity / cost);            
        }

        /// <summary>
        /// This is a direct lookup. It assumes an item's ID is also its key in EquipmentByID, the
        /// same assumption the per-type counters make when they index with stored IDs.
        /// </summary>
        public static Equipment GetEquipmentByID(ushort id)
        {
            return EquipmentByID[id];
        }

	    /// <summary>
	    /// Assigns fresh index dictionaries, so a second call discards any earlier contents. It
	    /// creates every type-by-rank list, and size buckets 1 to MaxSize. Size 0 never gets a
	    /// bucket.
	    /// </summary>
	    private static void InitializeEquipmentDictionaries()
	    {
		    EquipmentIDsByTypeAndRank = new Dictionary<EquipType, Dictionary<EquipRank, List<ushort>>>(EquipTypeEqualityComparer.Default);
		    EquipmentIDsByTypeRankAndSize = new Dictionary<EquipType, Dictionary<EquipRank, Dictionary<byte, List<ushort>>>>(EquipTypeEqualityComparer.Default);

		    // The integers 0 to 32 and 0 to 3 are cast straight to EquipType and EquipRank. Any
		    // enum value outside these ranges has no key in either index.
		    int equipTypeCount = 33;
		    int equipRankCount = 4;

		    for (int type = 0; type < equipTypeCount; type++)
		    {
				EquipmentIDsByTypeAndRank.Add((EquipType)type, new Dictionary<EquipRank, List<ushort>>(EquipRankEqualityComparer.Default));
				EquipmentIDsByTypeRankAndSize.Add((EquipType)type, new Dictionary<EquipRank, Dictionary<byte, List<ushort>>>(EquipRankEqualityComparer.Default));
				for (int rank = 0; rank < equipRankCount; rank++)
				{
					EquipmentIDsByTypeAndRank[(EquipType)type].Add((EquipRank)rank, new List<ushort>());
					EquipmentIDsByTypeRankAndSize[(EquipType)type].Add((EquipRank)rank, new Dictionary<byte, List<ushort>>());
					for (byte size = 1; size <= MaxSize; size++)
					{
						EquipmentIDsByTypeRankAndSize[(EquipType)type][(EquipRank)rank].Add(size, new List<ushort>());
					}
				}
		    }

	    }

		/// <summary>
		/// For each item, scans every row j of EquipTypeManager.EquipNodeData and indexes the item
		/// under type j wherever that row lists the item's EquipSlot. An item can therefore appear
		/// under several types, and twice under one type if a row names its slot twice. Row j must
		/// be below 33 to have a key.
		/// </summary>
		private static void PopulateEquipmentDictionaries()
		{
			for (int i = 0; i < EquipmentByID.Count; i++)
			{
				for (int j = 0; j < EquipTypeManager.EquipNodeData.Count; j++)
				{
					for (int k = 0; k < EquipTypeManager.EquipNodeData[j].Length; k++)
					{
						if (EquipTypeManager.EquipNodeData[j][k] == EquipmentByID[i].EquipSlot)
						{
							EquipmentIDsByTypeAndRank[(EquipType)j][EquipmentByID[i].Rank].Add(EquipmentByID[i].ID);
							// An item is added to every size bucket from its own Size up to
							// MaxSize. For example, a Size 2 item with MaxSize 4 lands in buckets
							// 2, 3 and 4, so bucket b holds everything that fits size b.
							for (byte b = EquipmentByID[i].Size; b <= MaxSize; b++)
							{
								EquipmentIDsByTypeRankAndSize[(EquipType)j][EquipmentByID[i].Rank][b].Add(EquipmentByID[i].ID);
							}
						}
					}
				}
			}
		}


        /// <summary>
        /// Concatenates the size bucket of each rank, in rank order 0 to 3. The result is the
        /// shared EquipIDTempList, which the next call clears, so a caller that keeps the result
        /// must copy it. Size 0 returns the cleared empty list. A size above MaxSize has no bucket,
        /// so the Dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private static List<ushort> GetEquipmentIDsByTypeAndSize(EquipType type, byte size)
        {
            int equipRankCount = 4;

            EquipIDTempList.Clear();
            if (size == 0)
            {
                return EquipIDTempList;
            }
            for (int i = 0; i < equipRankCount; i++)
            {
                // After InitializeEquipmentDictionaries this check always passes, because every
                // type receives all four ranks.
                if (EquipmentIDsByTypeRankAndSize[type].Keys.Contains((EquipRank)i))
                {
                    for (int j = 0; j < EquipmentIDsByTypeRankAndSize[type][(EquipRank)i][size].Count; j++)
                    {
                        EquipIDTempList.Add(EquipmentIDsByTypeRankAndSize[type][(EquipRank)i][size][j]);
                    }                    
                }
            }
            return EquipIDTempList;
        }

        /// <summary>
        /// Calls run only when DEBUG is defined. It counts the items matching criteria, skipping
        /// MasterNode and RostrumNode slots.
        /// </summary>
        [Conditional("DEBUG")]
        private static void WriteEquipBasedOnCriteria(InstanceBool<Equipment> criteria, string criteriaDesc = "N/A", ToStringDelegate<Equipment> data = null)
        {
            int count = 0;
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                if (EquipmentByID[i].EquipSlot != EquipType.MasterNode && EquipmentByID[i].EquipSlot != EquipType.RostrumNode)
                {
                    if (criteria(EquipmentByID[i]))
                    {
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Flags every entry in EquipmentByID, including the slot types that the counters below
        /// leave out.
        /// </summary>
        public static void UnlockAndOwnAll()
        {
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                EquipmentByID[i].Unlocked = true;
                EquipmentByID[i].Owned = true;
            }
        }

        /// <summary>
        /// An item counts only if the numeric value of its EquipSlot is below MasterNode. This
        /// depends on the EquipType declaration order. GetResearchableData uses a different bound,
        /// RogueVeterancy, inclusive.
        /// </summary>
        public static int GetTotalUnlockable()
        {
            int count = 0;
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                if((byte)EquipmentByID[i].EquipSlot < (byte)EquipType.MasterNode)
                {
                    count++;
                }
            }            
            return count;
        }

        /// <summary>
        /// Applies the same MasterNode bound as GetTotalUnlockable, then reads the Unlocked field.
        /// </summary>
        public static int GetNumberUnlocked()
        {
            int count = 0;
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                if ((byte)EquipmentByID[i].EquipSlot < (byte)EquipType.MasterNode)
                {
                    if (EquipmentByID[i].Unlocked)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Applies the same bound and reads the Owned field.
        /// </summary>
        public static int GetNumberOwned()
        {
            int count = 0;
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                if ((byte)EquipmentByID[i].EquipSlot < (byte)EquipType.MasterNode)
                {
                    if (EquipmentByID[i].Owned)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// This overload counts entries in the type-and-rank index rather than scanning slots. An
        /// item indexed twice under a type is counted twice, and type must be one of the 33 created
        /// keys.
        /// </summary>
        public static int GetTotalUnlockable(EquipType type)
        {
            int count = 0;

            foreach (var rank in EquipmentIDsByTypeAndRank[type].Keys)
            {
                count += EquipmentIDsByTypeAndRank[type][rank].Count;
            }
            return count;
        }

        /// <summary>
        /// Each stored ID is resolved through EquipmentByID before reading Unlocked.
        /// </summary>
        public static int GetNumberUnlocked(EquipType type)
        {
            int count = 0;
            foreach (var rank in EquipmentIDsByTypeAndRank[type].Keys)
            {
                for (int i = 0; i < EquipmentIDsByTypeAndRank[type][rank].Count; i++)
                {
                    var equipment = EquipmentByID[EquipmentIDsByTypeAndRank[type][rank][i]];
                    if (equipment.Unlocked)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// This mirrors GetNumberUnlocked(type) but reads Owned.
        /// </summary>
        public static int GetNumberOwned(EquipType type)
        {
            int count = 0;
            foreach (var rank in EquipmentIDsByTypeAndRank[type].Keys)
            {
                for (int i = 0; i < EquipmentIDsByTypeAndRank[type][rank].Count; i++)
                {
                    var equipment = EquipmentByID[EquipmentIDsByTypeAndRank[type][rank][i]];
                    if (equipment.Owned)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Returns a new dictionary on each call, unlike the shared temp list. A null filter falls
        /// back to MissionManager.GetScenarioEQ().
        /// </summary>
        public static Dictionary<EquipType, List<ushort>> GetResearchableData(InstanceBool<Equipment> validResearchable = null)
        {
            Dictionary<EquipType, List<ushort>> researchableData = new Dictionary<EquipType, List<ushort>>(EquipTypeEqualityComparer.Default);
            if (validResearchable == null) validResearchable = MissionManager.GetScenarioEQ();
            for (int i = 0; i < EquipmentByID.Count; i++)
            {
                // An item qualifies only if it is neither owned nor unlocked,
                // CanBeUnlockedByRandomShop is true, and it passes the filter. Short-circuiting
                // means the filter runs only for items that clear the first three checks.
                Equipment eq = EquipmentByID[i];
                //Only ActiveNodes
                if ((byte)eq.EquipSlot <= (byte)EquipType.RogueVeterancy)
                {
                    //Only add valid researables
                    if (!eq.Owned && !eq.Unlocked && eq.CanBeUnlockedByRandomShop && validResearchable(eq))
                    {
                        //Ensure key
                        if (!researchableData.ContainsKey(eq.EquipSlot))
                        {
                            // Keys are created only when a candidate is found, so a type with no
                            // candidates is absent. Callers need ContainsKey or TryGetValue rather
                            // than a direct index. IDs in each list follow the order of
                            // EquipmentByID.
                            researchableData.Add(eq.EquipSlot, new List<ushort>());
                        }
                        researchableData[eq.EquipSlot].Add(eq.ID);
                    }
                }
            }
            return researchableData;
        }

        public static string GetAcquiredInCampaignWarning(ushort id)
        {
            // When no warning applies, an empty string is returned rather than null, so callers
            // can concatenate the result unconditionally.
            if (MissionManager.UnlockedInMission(EquipmentByID[id]))
            {
                return "[Warning! This can be acquired by playing through the campaign.]||";
            }
            return "";
        }

        public static string GetResearchCostWarning(ushort id)
        {
            // This checks the IsUnlocked() method, not the Unlocked field the counters read. An
            // unlocked item adds no fee text.
            if (EquipmentByID[id].IsUnlocked())
            {
                return "";
            }
            // The fee comes from HangerMainUIScreen.ForcedResearchCost and is formatted by
            // MathUtil.AddCommasToNumber. The leading '|' starts the fee text on a new bullet
            // line.
            return "|Cost includes a " + MathUtil.AddCommasToNumber(HangerMainUIScreen.ForcedResearchCost) + " plex research fee.";
        }
    }
}
