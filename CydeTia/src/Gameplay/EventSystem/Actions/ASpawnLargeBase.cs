/*
 * Builds a large faction base from one super entity plus many attached AI structures when the
 * action runs locally. DoUniqueActionLocal equips the super entity, then creates the hub, an outer
 * ring of turrets and shield generators, four repulsors, four utility structures and four corner
 * turrets. Each builder takes an entity from EntityManager, gives it a cloned hull and a fixed set
 * of equipment, and attaches it at a named node. The Hub field hands the hub from InitHub to the
 * builders that buff toward it, so the hub is built first. Utilities come from UtilitiesToSpawn
 * first, then from seeded random picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Entities.Ships;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Factions;
using CydeTia.Networking;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem.Triggers;

namespace CydeTia.Gameplay.EventSystem.Actions {
    public class ASpawnLargeBase : ASpawnSuperEntity {
        /// <summary>
        /// Attachment nodes for the four utility structures; entry i of UtilitiesToSpawn is placed
        /// at node i, so at most four requested utilities are used.
        /// </summary>
        private static readonly string[] UtilityNodeNames = new string[4] { "NUtil", "EUtil", "SUtil", "WUtil" };
        /// <summary>
        /// Clone sets this just before it constructs the copy, so only a constructor reached
        /// through Clone loads the large-base and utility hulls. That constructor clears the flag
        /// again, and a direct construction while the flag is false loads nothing.
        /// </summary>
        private static bool LoadAssests = false;
        /// <summary>
        /// Non-null only while DoUniqueActionLocal runs: InitHub sets it, InitShieldGenerator and
        /// InitPowerPlant read its UID, and the method clears it at the end.
        /// </summary>
        public Entity Hub;

        /// <summary>The utilities defined here will be spawned. All other utilities will be chosen at random and spawned. 
        /// If this array has length of 0, then the utilities will be chosen and spawned at random.</summary>
        public UtilityStructureType[] UtilitiesToSpawn;

        /// <summary>
        /// Passing an existing array as utilitiesToSpawn stores that same array rather than a copy,
        /// which is how Clone hands its array to the new instance.
        /// </summary>
        public ASpawnLargeBase(Vector2 position, float rotation, FactionType faction, float priority, params UtilityStructureType[] utilitiesToSpawn)
            : base(position, rotation, faction, priority, "largeBase", false) {
            this.UtilitiesToSpawn = utilitiesToSpawn;

            if(ASpawnLargeBase.LoadAssests) {
                HullManager.LoadAndInitLargeBase();
                HullManager.LoadAndInitBaseUtilities();
                ASpawnLargeBase.LoadAssests = false;
            }
        }

        /// <summary>
        /// Spawns the whole base in a fixed order. The super entity is fetched and equipped first,
        /// then the hub. The hub must come before the shield generators and any power plant chosen
        /// as a utility, because they apply buffs using Hub.UID and would hit a null Hub otherwise.
        /// </summary>
        protected override void DoUniqueActionLocal() {
            AI_LargeBase sE = EntityManager.GetLocalEntityByID(EntityManager.SE_LargeBase.ID) as AI_LargeBase;
            sE.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            sE.Equip(EquipmentManager.E_RotationModule, -1);
            sE.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            sE.Equip(EquipmentManager.PH_AdvancedHub, -1);
            base.DoCommonSuperEntityLogic(sE, 0.5f);
            //hub
            this.InitHub("Hub");

            //outer ring
            this.InitOuterRingTurret("ETopT");
            // Each shield generator call applies a buff toward the hub built above, so these calls
            // must stay after InitHub.
            this.InitShieldGenerator("EShield");
            this.InitOuterRingTurret("EBotT");
            this.InitOuterRingTurret("NRightT");
            this.InitShieldGenerator("NShield");
            this.InitOuterRingTurret("NLeftT");
            this.InitOuterRingTurret("WTopT");
            this.InitShieldGenerator("WShield");
            this.InitOuterRingTurret("WBotT");
            this.InitOuterRingTurret("SRightT");
            this.InitShieldGenerator("SShield");
            this.InitOuterRingTurret("SLeftT");

            //repulsors
            this.InitRepulsor("NERep");
            this.InitRepulsor("NWRep");
            this.InitRepulsor("SWRep");
            this.InitRepulsor("SERep");

            //choose utilities
            this.DoUtililtySpawningLogic();

            //corner turrets
            this.InitInnerTurret("NET");
            this.InitInnerTurret("NWT");
            this.InitInnerTurret("SWT");
            this.InitInnerTurret("SET");

            // Cleared so that the finished action keeps no reference to the hub, and a later run
            // has no hub until InitHub sets it again.
            this.Hub = null;
        }

        /// <summary>
        /// Fills the four utility nodes. A working list holds the seven types from byte values 0 to
        /// 6. The first min(UtilitiesToSpawn.Length, 4) nodes take the requested types in order,
        /// and each spawned type is removed from the list. The remaining nodes draw from what is
        /// left, so random picks never repeat a type already placed. Example: UtilitiesToSpawn = {
        /// MegaTurret } puts a MegaTurret at NUtil and leaves six types. EUtil, SUtil and WUtil
        /// then get three distinct types from those six.
        /// </summary>
        private void DoUtililtySpawningLogic() {
            int size = 7;
            List<UtilityStructureType> utilTypesAvailable = new List<UtilityStructureType>(size);
            for(int i = 0; i < size; i++) {
                utilTypesAvailable.Add((UtilityStructureType)((byte)i));
            }
            // With an empty array this is 0 and all four nodes are random; any entries past the
            // fourth are ignored.
            int mandatoryIDs = Math.Min(UtilitiesToSpawn.Length, UtilityNodeNames.Length);
            for(int i = 0; i < mandatoryIDs; i++) {
                this.SpawnUtilityByType(this.UtilitiesToSpawn[i], ASpawnLargeBase.UtilityNodeNames[i], utilTypesAvailable);
            }
            // Seeded from SatelliteManager.Seed, so the same seed and the same requested types
            // give the same random utilities each time.
            Random random = new Random(SatelliteManager.Seed);
            for(int i = mandatoryIDs; i < ASpawnLargeBase.UtilityNodeNames.Length; i++) {
                // There are at most four removals, which leave at least three of the seven types,
                // so the list is never empty when Next is called.
                this.SpawnUtilityByType(utilTypesAvailable[random.Next(utilTypesAvailable.Count)], ASpawnLargeBase.UtilityNodeNames[i], utilTypesAvailable);
            }
        }

        /// <summary>
        /// Dispatches to the matching builder for nodeName, then removes the type from the shared
        /// available list; a value matching none of the seven cases spawns nothing. Remove deletes
        /// only one entry and does nothing if the type is already gone. A type requested twice is
        /// therefore spawned twice without error.
        /// </summary>
        private void SpawnUtilityByType(UtilityStructureType type, string nodeName, List<UtilityStructureType> utilTypesAvailable) {
            switch(type) {
                case UtilityStructureType.DroneBay:
                    this.InitDroneBay(nodeName);
                    break;
                case UtilityStructureType.Gravector:
                    this.InitGravector(nodeName);
                    break;
                case UtilityStructureType.LaserDefenseRelay:
                    this.InitLaserDefenseRelay(nodeName);
                    break;
                case UtilityStructureType.MegaTurret:
                    this.InitMegaTurret(nodeName);
                    break;
                case UtilityStructureType.PlexCapacitor:
                    this.InitPlexCapacitor(nodeName);
                    break;
                case UtilityStructureType.PowerPlant:
                    this.InitPowerPlant(nodeName);
                    break;
                case UtilityStructureType.Scanner:
                    this.InitScanner(nodeName);
                    break;
            }
            utilTypesAvailable.Remove(type);
        }

        /// <summary>
        /// Picks the turret hull for the base faction: T_Heavy for Runners, T_Sleek for CIR, and
        /// null for any other faction. The turret builders clone the result directly, so they rely
        /// on the base belonging to one of these two factions.
        /// </summary>
        private Hull GetTurretHullBasedOnFaction() {
            switch(this.Faction) {
                case FactionType.Runners:
                    return HullManager.T_Heavy;
                case FactionType.CIR:
                    return HullManager.T_Sleek;
            }
            return null;
        }

        /// <summary>
        /// Builds a ring turret on the AI_Turret template with the faction hull. It differs from
        /// InitInnerTurret in its shield modules, using a medium shield plus S_MaxModule instead of
        /// a heavy shield. Its second attach value is also 3.5f where the inner turret passes
        /// 0.75f.
        /// </summary>
        private void InitOuterRingTurret(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            ai.SetHull(this.GetTurretHullBasedOnFaction().Clone());
            ai.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            ai.EquipMultiple(EquipmentManager.MN_ManueverabilityNerfMedium, 2, -1);
            ai.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            ai.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.W_M_InfiniteLongbows, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.Equip(EquipmentManager.S_MaxModule, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0.5f, 3.5f, nodeName);
        }

        private void InitInnerTurret(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            ai.SetHull(this.GetTurretHullBasedOnFaction().Clone());
            ai.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            ai.EquipMultiple(EquipmentManager.MN_ManueverabilityNerfMedium, 2, -1);
            ai.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            ai.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.W_M_InfiniteLongbows, -1);
            ai.Equip(EquipmentManager.S_HeavyShield, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0.5f, 0.75f, nodeName);
        }

        /// <summary>
        /// Builds a shield generator on the AI_Dummy template with the large shield hull. It then
        /// applies S_ShieldGenBaseHubBuff with the generator's UID and the hub's UID, so Hub must
        /// already be set when this runs.
        /// </summary>
        private void InitShieldGenerator(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.Base_LargeShield.Clone());
            ai.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.S_M_SuperShieldGenerator10, -1);
            ai.Equip(EquipmentManager.S_M_CarrierModule, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, MathUtil.Epsilon, 3.5f, nodeName);

            BuffManager.S_ShieldGenBaseHubBuff.Apply(ai.UID, this.Hub.UID, float.MaxValue, 0f, 0f);
        }

        private void InitRepulsor(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.Base_LargeRepulsor.Clone());
            ai.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.S_M_SuperShieldGenerator4, -1);
            ai.Equip(EquipmentManager.MN_ShieldMax5, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.MN_RepulsorCone, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0.5f, 1.25f, nodeName);
        }

        /// <summary>
        /// Builds the central hub on the AI_Dummy template and applies S_ScaleToDoubleSize with the
        /// hub's own UID in both UID arguments. Only after that does it store the hub in Hub for
        /// the builders that follow.
        /// </summary>
        private void InitHub(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.Base_LargeHub.Clone());
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.Equip(EquipmentManager.S_M_CarrierModule, -1);
            ai.EquipMultiple(EquipmentManager.MN_HeatMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_BaseHubRepulse, -1);
            ai.Equip(EquipmentManager.MN_BaseHubResupply, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0.5f, 2.25f, nodeName);

            BuffManager.S_ScaleToDoubleSize.Apply(ai.UID, ai.UID, float.MaxValue, 0, 0);

            this.Hub = ai;
        }

        /// <summary>
        /// The gravector links its buff to the inherited SuperEntity rather than to Hub, so it does
        /// not depend on the hub having been built.
        /// </summary>
        private void InitGravector(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.Util_Gravector.Clone());
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0f, 2.25f, nodeName);
            BuffManager.S_GravectorBaseBuff.Apply(ai.UID, this.SuperEntity.UID, float.MaxValue, 0f, 0f);
        }

        /// <summary>
        /// Built on the AI_Turret template like the ring turrets, but with its own hull and an
        /// attached engine. Its weapon set includes six swarmer salvos and six missile salvos.
        /// </summary>
        private void InitMegaTurret(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            ai.SetHull(HullManager.Util_MegaTurret.Clone());
            ai.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.PH_EnergyMaxModule, -1);
            ai.Equip(EquipmentManager.PH_EnergyRegenModule, -1);
            ai.Equip(EquipmentManager.W_M_InfiniteLongbows, -1);
            ai.Equip(EquipmentManager.AW_HeavyGatlingLaserCannon, -1);
            ai.EquipMultiple(EquipmentManager.AW_SwarmerSalvos, 6, -1);
            ai.EquipMultiple(EquipmentManager.AW_MissleSalvos, 6, -1);
            ai.Equip(EquipmentManager.FC_BebopBeamCannon, -1);
            ai.Equip(EquipmentManager.T_SalvageDevice, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0.7f, 2.25f, nodeName);
        }

        /// <summary>
        /// Also uses the AI_Turret template. Its modules center on energy, an anti-projectile laser
        /// turret and two nano repair bots.
        /// </summary>
        private void InitLaserDefenseRelay(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            ai.SetHull(HullManager.Util_LaserDefenseRelay.Clone());
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.MN_EnergyMax5, -1);
            ai.EquipMultiple(EquipmentManager.MN_EnergyRegen5, 2, -1);
            ai.Equip(EquipmentManager.MN_EnergyOverMax2, -1);
            ai.Equip(EquipmentManager.MN_LaserDefenseStaticDischarge, -1);
            ai.Equip(EquipmentManager.T_AntiProjectileLaserTurret, -1);
            ai.Equip(EquipmentManager.CD_ArcingReactor, -1);
            ai.Equip(EquipmentManager.CD_AbsorbantShield, -1);
            ai.EquipMultiple(EquipmentManager.U_NanoRepairBots, 2, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0.5f, 2.25f, nodeName);
        }

        /// <summary>
        /// Besides building the structure, this changes state for the whole faction by calling
        /// AdjustMaxSpawnTime(-15) on the spawn timer for this base's faction. Each plex capacitor
        /// placed therefore adds another -15 adjustment.
        /// </summary>
        private void InitPlexCapacitor(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.Util_PlexCapacitor.Clone());
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0f, 2.25f, nodeName);

            ClientManager.SpawnTimers[Faction].AdjustMaxSpawnTime(-15);
        }

        /// <summary>
        /// Applies S_PowerPlantBuff with the plant's UID and the hub's UID, so it needs Hub set. It
        /// is reached only through DoUtililtySpawningLogic, which runs after InitHub.
        /// </summary>
        private void InitPowerPlant(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.Util_PowerPlant.Clone());
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.EquipMultiple(EquipmentManager.MN_EnergyMax5, 2, -1);
            ai.EquipMultiple(EquipmentManager.MN_EnergyRegen5, 2, -1);
            ai.EquipMultiple(EquipmentManager.MN_EnergyOverMax2, 2, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.CD_ArcingReactor, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            this.DoCommonAttachLogic(ai, 0f, 2.25f, nodeName);

            BuffManager.S_PowerPlantBuff.Apply(ai.UID, this.Hub.UID, float.MaxValue, 0f, 0f);
        }

        /// <summary>
        /// The scanner is the only utility on the AI_DummyCW template, and the only one carrying a
        /// basic engine and a scanner relay module.
        /// </summary>
        private void InitScanner(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_DummyCW.ID) as AIShip;
            ai.SetHull(HullManager.Util_Scanner.Clone());
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            ai.Equip(EquipmentManager.MN_ScannerRelay, -1);
            ai.Equip(EquipmentManager.E_BasicEngine, -1);
            this.DoCommonAttachLogic(ai, 0.5f, 2.25f, nodeName);
        }

        /// <summary>
        /// The drone bay's distinct part is the MN_DroneBay module; its attach values match those
        /// of the gravector, plex capacitor and power plant.
        /// </summary>
        private void InitDroneBay(string nodeName) {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.Util_DroneBay.Clone());
            ai.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            ai.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            ai.Equip(EquipmentManager.S_MediumShield, -1);
            ai.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            ai.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            ai.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            ai.Equip(EquipmentManager.MN_DroneBay, -1);
            this.DoCommonAttachLogic(ai, 0f, 2.25f, nodeName);
        }

        /// <summary>
        /// Raises the static LoadAssests flag before constructing the copy so that the copy's
        /// constructor loads the large-base and utility hulls. The copy shares this instance's
        /// UtilitiesToSpawn array.
        /// </summary>
        public override EventAction Clone() {
            ASpawnLargeBase.LoadAssests = true;
            return new ASpawnLargeBase(this.Position, this.Rotation, this.Faction, this.Priority, this.UtilitiesToSpawn);
        }

        public override string ToString() {
            return base.CommonToString("ASpawnLargeBase")+", UtilitiesToSpawn: "+this.UtilitiesToSpawn;
        }
    }
}
