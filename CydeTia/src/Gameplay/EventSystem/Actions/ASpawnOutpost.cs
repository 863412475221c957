/*
 * Spawns a fortified outpost super entity and builds the structures attached to it.
 * DoUniqueActionLocal fetches the outpost entity, equips it and runs the shared super-entity
 * setup. It then attaches three turrets (gatling or mega, depending on UseMegaTurrets), a shield
 * generator and one utility structure. Each of these comes from its own Init method, which fetches
 * an entity, sets a cloned hull, equips a fixed loadout and calls DoCommonAttachLogic with a node
 * name. Turret and shield hulls are chosen by faction. The static LoadAssets flag ties asset
 * loading to cloning: Clone raises it, and the constructor of the copy loads the outpost hulls and
 * lowers it again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ASpawnOutpost : ASpawnSuperEntity
    {
        /// <summary>
        /// Shared by all instances and false until Clone sets it. The constructor that runs next
        /// consumes it, so the outpost hulls load once per clone rather than on every construction.
        /// </summary>
        public static bool LoadAssets;

        /// <summary>
        /// Picks the shield on gatling turrets: S_HeavyShield when true, S_M_HeavyShield when
        /// false. It has no effect on mega turrets, which take their shield from InitMegaTurret's
        /// own argument.
        /// </summary>
        public bool AmpShields;
        /// <summary>
        /// The single utility structure attached at node NWB. A value with no case in
        /// SpawnUtilityByType attaches nothing.
        /// </summary>
        public UtilityStructureType Utility;
        /// <summary>
        /// When true, the three turret nodes get mega turrets with heavy shields instead of gatling
        /// turrets.
        /// </summary>
        public bool UseMegaTurrets;
        /// <summary>
        /// When true, the outpost gets a default spawn point after its shared setup.
        /// </summary>
        public bool AddSpawnPoint;

        public ASpawnOutpost(Vector2 position, float rotation, FactionType faction, float priority = 1f, bool ampShields = true,
            UtilityStructureType utility = UtilityStructureType.Scanner, bool useMegaTurrets = false, bool addSpawnPoint = false)
            : base(position, rotation, faction, priority, "outpost", false, null)
        {
            // Consumes the flag raised by Clone so the hull load and init run before this copy is
            // used. Clearing it makes later constructions skip the load until the next Clone.
            if (LoadAssets)
            {
                HullManager.LoadAndInitOutpost();
                LoadAssets = false;
            }
            AmpShields = ampShields;
            Utility = utility;
            UseMegaTurrets = useMegaTurrets;
            AddSpawnPoint = addSpawnPoint;
        }

        protected override void DoUniqueActionLocal()
        {
            // Fetches the outpost by the SE_Outpost ID. The four items equipped below are the same
            // for every outpost, whatever the settings.
            AI_Outpost entity = EntityManager.GetLocalEntityByID(EntityManager.SE_Outpost.ID) as AI_Outpost;
            entity.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            entity.Equip(EquipmentManager.E_RotationModule, -1);
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.PH_AdvancedHub, -1);
            // Runs the shared super-entity setup with 0.5f once the outpost's own equipment is in
            // place, and before the spawn point or any attachment is added.
            DoCommonSuperEntityLogic(entity, 0.5f);
            if (AddSpawnPoint)
            {
                entity.CreateDefaultSpawnPoint();
            }
            if (UseMegaTurrets)
            {
                // These calls always pass true, so turret-node mega turrets take S_HeavyShield
                // whatever AmpShields says.
                InitMegaTurret("NET", true);
                InitMegaTurret("NWT", true);
                InitMegaTurret("ST", true);
            }
            else
            {
                // Gatling turrets take their hull from the faction and their shield from
                // AmpShields.
                InitGatlingTurret(entity, "NET");
                InitGatlingTurret(entity, "NWT");
                InitGatlingTurret(entity, "ST");
            }
            // The shield generator always goes on NEB, whatever turret choice was made.
            InitShieldGenerator(entity, "NEB");
            // The list holds only the chosen utility. SpawnUtilityByType removes it after
            // spawning, which leaves the list empty.
            List<UtilityStructureType> utilities = new List<UtilityStructureType>() { Utility };
            SpawnUtilityByType(Utility, "NWB", utilities);
        }

        /// <summary>
        /// Maps the faction to a turret hull: Runners get T_Heavy, CIR get T_Sleek, and any other
        /// faction gets null.
        /// </summary>
        private Hull GetTurretHullBasedOnFaction()
        {
            switch (Faction)
            {
                case FactionType.Runners:
                    return HullManager.T_Heavy;

                case FactionType.CIR:
                    return HullManager.T_Sleek;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Same mapping for the shield generator: Runners get Carrier_HeavyShield, CIR get
        /// Carrier_SleekShield, and other factions get null.
        /// </summary>
        private Hull GetShieldHullBasedOnFaction()
        {
            switch (Faction)
            {
                case FactionType.Runners:
                    return HullManager.Carrier_HeavyShield;

                case FactionType.CIR:
                    return HullManager.Carrier_SleekShield;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a turret on the faction hull with two medium maneuverability nerfs, infinite
        /// longbows, a medium shield and one max module. It is attached at nodeName with 0.7f and
        /// 3f.
        /// </summary>
        private void InitLongbowTurret(Entity carrier, string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            entity.SetHull(GetTurretHullBasedOnFaction().Clone());
            entity.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            entity.EquipMultiple(EquipmentManager.MN_ManueverabilityNerfMedium, 2, -1);
            entity.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            entity.Equip(EquipmentManager.PH_BasicHub, -1);
            entity.Equip(EquipmentManager.W_M_InfiniteLongbows, -1);
            entity.Equip(EquipmentManager.S_MediumShield, -1);
            entity.Equip(EquipmentManager.S_MaxModule, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            DoCommonAttachLogic(entity, 0.7f, 3f, nodeName);
        }

        /// <summary>
        /// Builds one gatling turret at nodeName with the faction hull, one maneuverability nerf, a
        /// heavy gatling laser cannon, a shield chosen by AmpShields and two max modules. It is
        /// attached with 0.725f and 3f.
        /// </summary>
        private void InitGatlingTurret(Entity carrier, string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            entity.SetHull(GetTurretHullBasedOnFaction().Clone());
            entity.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            entity.Equip(EquipmentManager.MN_ManueverabilityNerfMedium, -1);
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.PH_AdvancedHub, -1);
            entity.Equip(EquipmentManager.AW_HeavyGatlingLaserCannon, -1);
            if (AmpShields)
            {
                entity.Equip(EquipmentManager.S_HeavyShield, -1);
            }
            else
            {
                entity.Equip(EquipmentManager.S_M_HeavyShield, -1);
            }
            entity.EquipMultiple(EquipmentManager.S_MaxModule, 2, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            DoCommonAttachLogic(entity, 0.725f, 3f, nodeName);
        }

        /// <summary>
        /// Builds the shield generator on the faction's carrier shield hull with a super shield
        /// generator and a carrier module. It gets no engine or weapon, takes the display name
        /// "Shield Generator" and attaches with 0f and 2.5f.
        /// </summary>
        private void InitShieldGenerator(Entity carrier, string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            entity.SetHull(GetShieldHullBasedOnFaction().Clone());
            entity.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            entity.Equip(EquipmentManager.PH_AdvancedHub, -1);
            entity.Equip(EquipmentManager.S_M_SuperShieldGenerator4, -1);
            entity.Equip(EquipmentManager.S_M_CarrierModule, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            entity.Name = "Shield Generator";
            DoCommonAttachLogic(entity, 0f, 2.5f, nodeName);
        }

        /// <summary>
        /// Dispatches to the Init method for the given type at nodeName, then removes that type
        /// from utilTypesAvailable. A type with no case spawns nothing but is still removed. A type
        /// not in the list leaves the list unchanged, because List.Remove just returns false.
        /// </summary>
        private void SpawnUtilityByType(UtilityStructureType type, string nodeName, List<UtilityStructureType> utilTypesAvailable)
        {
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

                case UtilityStructureType.Scanner:
                    InitScanner(nodeName);
                    break;
            }
            utilTypesAvailable.Remove(type);
        }

        /// <summary>
        /// Gravector: a shielded structure on an AI_Dummy entity with no engine or weapon, attached
        /// with 0f and 2.25f.
        /// </summary>
        private void InitGravector(string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            entity.SetHull(HullManager.Util_Gravector.Clone());
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            entity.Equip(EquipmentManager.S_MediumShield, -1);
            entity.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            entity.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            DoCommonAttachLogic(entity, 0f, 2.25f, nodeName);
            // The buff is applied after attaching. It takes the gravector's UID, the outpost super
            // entity's UID and float.MaxValue as its third argument.
            BuffManager.S_GravectorBaseBuff.Apply(entity.UID, SuperEntity.UID, float.MaxValue, 0, 0);
        }

        /// <summary>
        /// Builds a mega turret with longbows, a gatling cannon, six swarmer and six missile
        /// salvos, a beam cannon and a salvage device. ampShields defaults to false, so a mega
        /// turret in the utility slot gets S_MediumShield, while the three from UseMegaTurrets pass
        /// true and get S_HeavyShield.
        /// </summary>
        private void InitMegaTurret(string nodeName, bool ampShields = false)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            entity.SetHull(HullManager.Util_MegaTurret.Clone());
            entity.Equip(EquipmentManager.E_M_AttachedEngine, -1);
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            entity.Equip(EquipmentManager.PH_EnergyMaxModule, -1);
            entity.Equip(EquipmentManager.PH_EnergyRegenModule, -1);
            entity.Equip(EquipmentManager.W_M_InfiniteLongbows, -1);
            entity.Equip(EquipmentManager.AW_HeavyGatlingLaserCannon, -1);
            entity.EquipMultiple(EquipmentManager.AW_SwarmerSalvos, 6, -1);
            entity.EquipMultiple(EquipmentManager.AW_MissleSalvos, 6, -1);
            entity.Equip(EquipmentManager.FC_BebopBeamCannon, -1);
            entity.Equip(EquipmentManager.T_SalvageDevice, -1);
            if (!ampShields)
            {
                entity.Equip(EquipmentManager.S_MediumShield, -1);
            }
            else
            {
                entity.Equip(EquipmentManager.S_HeavyShield, -1);
            }
            entity.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            entity.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            DoCommonAttachLogic(entity, 0.7f, 2.25f, nodeName);
        }

        /// <summary>
        /// Laser defense relay: an energy-heavy loadout with an anti-projectile laser turret, two
        /// nano repair bots and shield modules, attached with 0.5f and 2.25f.
        /// </summary>
        private void InitLaserDefenseRelay(string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            entity.SetHull(HullManager.Util_LaserDefenseRelay.Clone());
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            entity.Equip(EquipmentManager.MN_EnergyMax5, -1);
            entity.EquipMultiple(EquipmentManager.MN_EnergyRegen5, 2, -1);
            entity.Equip(EquipmentManager.MN_EnergyOverMax2, -1);
            entity.Equip(EquipmentManager.MN_LaserDefenseStaticDischarge, -1);
            entity.Equip(EquipmentManager.T_AntiProjectileLaserTurret, -1);
            entity.Equip(EquipmentManager.CD_ArcingReactor, -1);
            entity.Equip(EquipmentManager.CD_AbsorbantShield, -1);
            entity.EquipMultiple(EquipmentManager.U_NanoRepairBots, 2, -1);
            entity.Equip(EquipmentManager.S_MediumShield, -1);
            entity.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            entity.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            DoCommonAttachLogic(entity, 0.5f, 2.25f, nodeName);
        }

        /// <summary>
        /// Plex capacitor: the same defensive loadout as the gravector, but its effect goes to the
        /// faction's spawn timer instead of a buff.
        /// </summary>
        private void InitPlexCapacitor(string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            entity.SetHull(HullManager.Util_PlexCapacitor.Clone());
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            entity.Equip(EquipmentManager.S_MediumShield, -1);
            entity.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            entity.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            DoCommonAttachLogic(entity, 0f, 2.25f, nodeName);
            // Lowers the maximum spawn time of this outpost's faction by 15, through the
            // per-faction timer in ClientManager.SpawnTimers. Each plex capacitor spawned adds
            // another -15.
            ClientManager.SpawnTimers[Faction].AdjustMaxSpawnTime(-15f);
        }

        /// <summary>
        /// Scanner: unlike the other passive utilities, it uses AI_DummyCW, carries a basic engine
        /// and a scanner relay, and attaches with 0.5f rather than 0f.
        /// </summary>
        private void InitScanner(string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_DummyCW.ID) as AIShip;
            entity.SetHull(HullManager.Util_Scanner.Clone());
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            entity.Equip(EquipmentManager.S_MediumShield, -1);
            entity.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            entity.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            entity.Equip(EquipmentManager.MN_ScannerRelay, -1);
            entity.Equip(EquipmentManager.E_BasicEngine, -1);
            DoCommonAttachLogic(entity, 0.5f, 2.25f, nodeName);
        }

        /// <summary>
        /// Drone bay: the shared utility defences plus the drone bay module, on an AI_Dummy entity.
        /// </summary>
        private void InitDroneBay(string nodeName)
        {
            AIShip entity = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            entity.SetHull(HullManager.Util_DroneBay.Clone());
            entity.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            entity.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            entity.Equip(EquipmentManager.S_MediumShield, -1);
            entity.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2, -1);
            entity.Equip(EquipmentManager.MN_ShieldRegen5, -1);
            entity.Equip(EquipmentManager.C_AdvancedAvoidancePlating, -1);
            entity.Equip(EquipmentManager.MN_DroneBay, -1);
            DoCommonAttachLogic(entity, 0f, 2.25f, nodeName);
        }

        /// <summary>
        /// Raises the static LoadAssets before constructing, so the copy's constructor loads and
        /// initialises the outpost hulls. All four outpost settings carry over to the copy.
        /// </summary>
        public override EventAction Clone()
        {
            LoadAssets = true;
            return new ASpawnOutpost(Position, Rotation, Faction, Priority, AmpShields, Utility, UseMegaTurrets, AddSpawnPoint);
        }

        /// <summary>
        /// Reports Utility and AmpShields only; UseMegaTurrets and AddSpawnPoint are not included.
        /// </summary>
        public override string ToString()
        {
            return CommonToString("ASpawnOutpost") + ", Utility: " + Utility + ", AmpShields: " + AmpShields;
        }
    }
}
