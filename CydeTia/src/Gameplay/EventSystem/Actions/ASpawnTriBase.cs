/*
 * Spawns a tri base: a super entity with a hub, six outer-ring turrets, three shield generators,
 * three repulsors and three utility structures, each attached at a named model node.
 * DoUniqueActionLocal equips the base, runs the shared super-entity logic, then builds the parts
 * in a fixed order. InitHub comes first because shield generators and power plants apply buffs to
 * the hub through the Hub field, which is cleared once every part is placed. Utility slots are
 * filled first from the constructor's list and then by seeded random picks, and each placed type
 * is taken out of the pool. Clone raises a static flag so the next constructor loads the base and
 * utility hulls.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// Spawns a Tri Base
    /// </summary>
    public class ASpawnTriBase : ASpawnSuperEntity
    {
        /// <summary>
        /// Set by InitHub and read by InitShieldGenerator and InitPowerPlant as the target of their
        /// buffs. Outside DoUniqueActionLocal it is null, because the method clears it at the end.
        /// </summary>
        public Entity Hub;
        /// <summary>
        /// Utility types placed in slot order. Entries past the third are ignored, and an empty
        /// array leaves all three slots to random picks.
        /// </summary>
        public UtilityStructureType[] UtilitiesToSpawn;
        /// <summary>
        /// Because of params, callers can list types one by one or pass an array, which is stored
        /// as it is.
        /// </summary>
        public ASpawnTriBase(Vector2 position, float rotation, FactionType faction, float priority, params UtilityStructureType[] utilitiesToSpawn) : base(position, rotation, faction, priority, "triBase", false)
        {
            UtilitiesToSpawn = utilitiesToSpawn;

            // Loads assets only after a Clone has raised the static flag, then lowers the flag so
            // later constructions skip the load.
            if (LoadAssests)
            {
                HullManager.LoadAndInitTriBase();
                HullManager.LoadAndInitBaseUtilities();

                LoadAssests = false;
            }
        }

        /// <summary>
        /// One node per utility slot. Its length of three caps how many utilities a base gets.
        /// </summary>
        private static readonly string[] UtilityNodeNames = new[] { "utility0", "utility1", "utility2" };
        private static bool LoadAssests = false;

        protected override void DoUniqueActionLocal()
        {
            AI_TriBase triBase = EntityManager.GetLocalEntityByID(EntityManager.SE_TriBase.ID) as AI_TriBase;

            triBase.Equip(EquipmentManager.E_M_AttachedEngine);
            triBase.Equip(EquipmentManager.E_RotationModule);
            triBase.Equip(EquipmentManager.HS_AdvancedHeatSink);
            triBase.Equip(EquipmentManager.PH_AdvancedHub);
            DoCommonSuperEntityLogic(triBase, 0.5f);

            // Order matters: the shield generators below, and any power plant placed by the
            // utility logic, read Hub.UID, so the hub must be built first.
            InitHub("hub");
            InitOuterRingTurret("turret0");
            InitOuterRingTurret("turret1");
            InitOuterRingTurret("turret2");
            InitOuterRingTurret("turret3");
            InitOuterRingTurret("turret4");
            InitOuterRingTurret("turret5");
            InitShieldGenerator("shield0");
            InitShieldGenerator("shield1");
            InitShieldGenerator("shield2");
            InitRepulsor("repulsor0");
            InitRepulsor("repulsor1");
            InitRepulsor("repulsor2");

            // Utilities are placed while Hub is still set, because InitPowerPlant needs it.
            DoUtililtySpawningLogic();

            // Clears the reference once every buff that needs the hub has been applied.
            Hub = null;
        }

        private void DoUtililtySpawningLogic()
        {
            //Make the list of possible utilities
            const int numUtilityTypes = 7;
            // The candidate pool holds whatever enum values 0 to 6 are. Placed types are removed
            // from it, so random picks never repeat a type already on this base.
            List<UtilityStructureType> utilTypesAvailable = new List<UtilityStructureType>(numUtilityTypes);
            for (int i = 0; i < numUtilityTypes; i++)
            {
                utilTypesAvailable.Add((UtilityStructureType)(byte)i);
            }
            //Spawn utilities specified by the starting condition
            int numSpawnsFromSetting = Math.Min(UtilitiesToSpawn.Length, UtilityNodeNames.Length);
            for (int i = 0; i < numSpawnsFromSetting; i++)
            {
                SpawnUtilityByType(UtilitiesToSpawn[i], UtilityNodeNames[i], utilTypesAvailable);
            }

            //Spawn random utilities
            Random rand = new Random(SatelliteManager.Seed);
            for (int i = numSpawnsFromSetting; i < UtilityNodeNames.Length; i++)
            {
                // Next(Count) returns an index from 0 to Count - 1. At most three types are
                // removed from seven, so the pool never runs empty. With no given types, the draws
                // come from 7, then 6, then 5 candidates.
                SpawnUtilityByType(utilTypesAvailable[rand.Next(utilTypesAvailable.Count)], UtilityNodeNames[i], utilTypesAvailable);
            }
        }
        private void SpawnUtilityByType(UtilityStructureType type, string nodeName, List<UtilityStructureType> utilTypesAvailable)
        {
            // A type that matches none of the cases spawns nothing, but it is still removed from
            // the pool.
            switch (type)
            {
                case UtilityStructureType.DroneBay:
                    InitDroneBay(nodeName);
                    break;
                case UtilityStructureType.Gravector:
                    InitGravector(nodeName);
                    break;
                case UtilityStructureType.LaserDefenseRelay:
                    InitLaserDefenseRelay(nodeName);
                    break;
                case UtilityStructureType.MegaTurret:
                    InitMegaTurret(nodeName);
                    break;
                case UtilityStructureType.PlexCapacitor:
                    InitPlexCapacitor(nodeName);
                    break;
                case UtilityStructureType.PowerPlant:
                    InitPowerPlant(nodeName);
                    break;
                case UtilityStructureType.Scanner:
                    InitScanner(nodeName);
                    break;
            }
            // Remove takes out only the first match and does nothing if the type is already gone.
            // A type listed twice in the settings is therefore placed twice, while random picks
            // cannot repeat it.
            utilTypesAvailable.Remove(type);
        }

        /// <summary>
        /// Only Runners and CIR have a turret hull here; any other faction gets null.
        /// </summary>
        private Hull GetTurretHullBasedOnFaction()
        {
            switch (Faction)
            {
                case (FactionType.Runners):
                    return HullManager.T_Heavy;
                case (FactionType.CIR):
                    return HullManager.T_Sleek;
            }

            return null;
        }

        /// <summary>
        /// Outer-ring turrets carry a medium shield plus a max module and are attached with
        /// priority 3.5, the highest used on this base together with the shield generators.
        /// </summary>
        private void InitOuterRingTurret(string nodeName)
        {
            AIShip turret = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            turret.SetHull(GetTurretHullBasedOnFaction().Clone());

            turret.Equip(EquipmentManager.E_M_AttachedEngine);
            turret.EquipMultiple(EquipmentManager.MN_ManueverabilityNerfMedium, 2);
            turret.Equip(EquipmentManager.HS_BasicHeatSink);
            turret.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            turret.Equip(EquipmentManager.W_M_InfiniteLongbows);
            turret.Equip(EquipmentManager.S_MediumShield);
            turret.Equip(EquipmentManager.S_MaxModule);
            turret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(turret, 0.5f, priority: 3.5f, nodeName: nodeName);
        }

        /// <summary>
        /// Same loadout as an outer-ring turret except a heavy shield in place of the medium shield
        /// and max module, and a lower attach priority of 0.75.
        /// </summary>
        private void InitInnerTurret(string nodeName)
        {
            AIShip turret = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            turret.SetHull(GetTurretHullBasedOnFaction().Clone());

            turret.Equip(EquipmentManager.E_M_AttachedEngine);
            turret.EquipMultiple(EquipmentManager.MN_ManueverabilityNerfMedium, 2);
            turret.Equip(EquipmentManager.HS_BasicHeatSink);
            turret.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            turret.Equip(EquipmentManager.W_M_InfiniteLongbows);
            turret.Equip(EquipmentManager.S_HeavyShield);
            turret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(turret, 0.5f, priority: 0.75f, nodeName: nodeName);
        }

        private void InitShieldGenerator(string nodeName)
        {
            AIShip shieldGen = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            shieldGen.SetHull(HullManager.Base_LargeShield.Clone());

            shieldGen.Equip(EquipmentManager.HS_BasicHeatSink);
            shieldGen.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            shieldGen.Equip(EquipmentManager.S_M_SuperShieldGenerator10);
            shieldGen.Equip(EquipmentManager.S_M_CarrierModule);
            shieldGen.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            // Attached with MathUtil.Epsilon as the second argument, where most other parts pass
            // 0.5 or 0.
            DoCommonAttachLogic(shieldGen, MathUtil.Epsilon, priority: 3.5f, nodeName: nodeName);

            // Links this generator to the hub through a buff, with float.MaxValue as the last
            // argument. Hub must already be set by InitHub.
            BuffManager.S_ShieldGenBaseHubBuff.Apply(shieldGen.UID, Hub.UID, float.MaxValue);
        }

        private void InitRepulsor(string nodeName)
        {
            AIShip repulsor = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            repulsor.SetHull(HullManager.Base_LargeRepulsor.Clone());

            repulsor.Equip(EquipmentManager.HS_BasicHeatSink);
            repulsor.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            repulsor.Equip(EquipmentManager.S_M_SuperShieldGenerator4);
            repulsor.Equip(EquipmentManager.MN_ShieldMax5);
            repulsor.Equip(EquipmentManager.MN_ShieldRegen5);
            repulsor.Equip(EquipmentManager.MN_RepulsorCone);
            repulsor.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(repulsor, 0.5f, priority: 1.25f, nodeName: nodeName);

            // Adds a cone obstacle shaped like the repulsor's cone at 85% of its radius (a radius
            // of 100 becomes 85). It is registered against the repulsor faction's enemies and
            // marked as a pathfinding obstruction.
            ClientManager.AddObstacle(new O_Cone(repulsor, AbilityManager.Def_RepulsorCone.Radius * 0.85f, AbilityManager.Def_RepulsorCone.ConeAngle, ObstacleMaterialType.Metal),
                                      FactionManager.FactionEnemies[repulsor.Faction.Type], true, ObstructType.Pathfinding);
        }

        private void InitHub(string nodeName)
        {
            AIShip hub = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            hub.SetHull(HullManager.Base_TriHub.Clone());

            hub.Equip(EquipmentManager.HS_AdvancedHeatSink);
            hub.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            hub.Equip(EquipmentManager.S_MediumShield);
            hub.Equip(EquipmentManager.S_M_CarrierModule);
            hub.EquipMultiple(EquipmentManager.MN_HeatMax5, 2);
            hub.Equip(EquipmentManager.MN_BaseHubRepulse);
            hub.Equip(EquipmentManager.MN_BaseHubResupply);
            hub.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(hub, 0.5f, priority: 2.25f, nodeName: nodeName);
            // Stored only after the hub is attached, for the buffs applied later in the build.
            Hub = hub;
        }

        private void InitGravector(string nodeName)
        {
            AIShip gravector = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            gravector.SetHull(HullManager.Util_Gravector.Clone());

            gravector.Equip(EquipmentManager.HS_AdvancedHeatSink);
            gravector.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            gravector.Equip(EquipmentManager.S_MediumShield);
            gravector.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            gravector.Equip(EquipmentManager.MN_ShieldRegen5);
            gravector.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(gravector, 0f, priority: 2.25f, nodeName: nodeName);

            // Unlike the shield generator and power plant, the gravector buff targets the super
            // entity itself rather than the hub, so it does not depend on Hub.
            BuffManager.S_GravectorBaseBuff.Apply(gravector.UID, SuperEntity.UID, float.MaxValue);
        }

        private void InitMegaTurret(string nodeName)
        {
            AIShip megaTurret = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            megaTurret.SetHull(HullManager.Util_MegaTurret.Clone());

            megaTurret.Equip(EquipmentManager.E_M_AttachedEngine);
            megaTurret.Equip(EquipmentManager.HS_AdvancedHeatSink);
            megaTurret.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            megaTurret.Equip(EquipmentManager.PH_EnergyMaxModule);
            megaTurret.Equip(EquipmentManager.PH_EnergyRegenModule);
            megaTurret.Equip(EquipmentManager.W_M_InfiniteLongbows);
            megaTurret.Equip(EquipmentManager.AW_HeavyGatlingLaserCannon);
            // Six swarmer salvos and six missile salvos are stacked on top of the gatling and beam
            // cannons.
            megaTurret.EquipMultiple(EquipmentManager.AW_SwarmerSalvos, 6);
            megaTurret.EquipMultiple(EquipmentManager.AW_MissleSalvos, 6);
            megaTurret.Equip(EquipmentManager.FC_BebopBeamCannon);
            megaTurret.Equip(EquipmentManager.T_SalvageDevice);
            megaTurret.Equip(EquipmentManager.S_MediumShield);
            megaTurret.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            megaTurret.Equip(EquipmentManager.MN_ShieldRegen5);
            megaTurret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(megaTurret, 0.7f, priority: 2.25f, nodeName: nodeName);
        }

        private void InitLaserDefenseRelay(string nodeName)
        {
            AIShip relay = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            relay.SetHull(HullManager.Util_LaserDefenseRelay.Clone());

            relay.Equip(EquipmentManager.HS_AdvancedHeatSink);
            relay.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            relay.Equip(EquipmentManager.MN_EnergyMax5);
            relay.EquipMultiple(EquipmentManager.MN_EnergyRegen5, 2);
            relay.Equip(EquipmentManager.MN_EnergyOverMax2);
            relay.Equip(EquipmentManager.MN_LaserDefenseStaticDischarge);
            relay.Equip(EquipmentManager.T_AntiProjectileLaserTurret);
            relay.Equip(EquipmentManager.CD_ArcingReactor);
            relay.Equip(EquipmentManager.CD_AbsorbantShield);
            relay.EquipMultiple(EquipmentManager.U_NanoRepairBots, 2);
            relay.Equip(EquipmentManager.S_MediumShield);
            relay.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            relay.Equip(EquipmentManager.MN_ShieldRegen5);
            relay.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(relay, 0.5f, priority: 2.25f, nodeName: nodeName);
        }

        private void InitPlexCapacitor(string nodeName)
        {
            AIShip capacitor = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            capacitor.SetHull(HullManager.Util_PlexCapacitor.Clone());

            capacitor.Equip(EquipmentManager.HS_AdvancedHeatSink);
            capacitor.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            capacitor.Equip(EquipmentManager.S_MediumShield);
            capacitor.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            capacitor.Equip(EquipmentManager.MN_ShieldRegen5);
            capacitor.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(capacitor, 0f, priority: 2.25f, nodeName: nodeName);

            // Each plex capacitor lowers this faction's maximum spawn time by 15; a base given two
            // capacitors lowers it by 30.
            ClientManager.SpawnTimers[Faction].AdjustMaxSpawnTime(-15f);
        }

        private void InitPowerPlant(string nodeName)
        {
            AIShip plant = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            plant.SetHull(HullManager.Util_PowerPlant.Clone());

            plant.Equip(EquipmentManager.HS_AdvancedHeatSink);
            plant.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            plant.EquipMultiple(EquipmentManager.MN_EnergyMax5, 2);
            plant.EquipMultiple(EquipmentManager.MN_EnergyRegen5, 2);
            plant.EquipMultiple(EquipmentManager.MN_EnergyOverMax2, 2);
            plant.Equip(EquipmentManager.S_MediumShield);
            plant.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            plant.Equip(EquipmentManager.MN_ShieldRegen5);
            plant.Equip(EquipmentManager.CD_ArcingReactor);
            plant.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            DoCommonAttachLogic(plant, 0f, priority: 2.25f, nodeName: nodeName);

            // Needs Hub, which is still set because utilities are placed before
            // DoUniqueActionLocal clears it.
            BuffManager.S_PowerPlantBuff.Apply(plant.UID, Hub.UID, float.MaxValue);
        }

        private void InitScanner(string nodeName)
        {
            // The only part built from the AI_DummyCW template, and the only utility here that
            // gets an engine.
            AIShip scanner = EntityManager.GetLocalEntityByID(EntityManager.AI_DummyCW.ID) as AIShip;
            scanner.SetHull(HullManager.Util_Scanner.Clone());

            scanner.Equip(EquipmentManager.HS_AdvancedHeatSink);
            scanner.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            scanner.Equip(EquipmentManager.S_MediumShield);
            scanner.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            scanner.Equip(EquipmentManager.MN_ShieldRegen5);
            scanner.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            scanner.Equip(EquipmentManager.MN_ScannerRelay);
            scanner.Equip(EquipmentManager.E_BasicEngine);

            DoCommonAttachLogic(scanner, 0.5f, priority: 2.25f, nodeName: nodeName);
        }

        private void InitDroneBay(string nodeName)
        {
            AIShip droneBay = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            droneBay.SetHull(HullManager.Util_DroneBay.Clone());

            droneBay.Equip(EquipmentManager.HS_AdvancedHeatSink);
            droneBay.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            droneBay.Equip(EquipmentManager.S_MediumShield);
            droneBay.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            droneBay.Equip(EquipmentManager.MN_ShieldRegen5);
            droneBay.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            droneBay.Equip(EquipmentManager.MN_DroneBay);

            DoCommonAttachLogic(droneBay, 0f, priority: 2.25f, nodeName: nodeName);
        }

        public override EventAction Clone()
        {
            LoadAssests = true;

            // Passing the array to the params parameter hands over the same array, so the clone
            // shares UtilitiesToSpawn with this action.
            return new ASpawnTriBase(Position, Rotation, Faction, Priority, UtilitiesToSpawn);
        }

        public override string ToString()
        {
            return CommonToString("ASpawnTriBase") + ", UtilitiesToSpawn: " + UtilitiesToSpawn;
        }
    }
}
