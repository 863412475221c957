/*
 * Spawns a faction-styled carrier super entity with six attached turrets and a shield generator.
 * DoUniqueActionLocal sets the carrier hull, loads the ship with equipment and runs the inherited
 * super-entity logic. It then attaches gatling turrets on left1 and right1, longbow turrets on the
 * other four side nodes and a generator on the shield node. Carrier, turret and generator hulls
 * depend on Faction; only Runners and CIR have hulls, and any other faction gets null. A static
 * LoadAssets flag raised by Clone makes the next constructor load that faction's carrier assets.
 */
using Microsoft.Xna.Framework;

using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ASpawnCarrier : ASpawnSuperEntity
    {
        //  Public Members - - - - - - - - - - - -
        static bool LoadAssets;
        public bool OrbitsTarget;
        public bool AmpShields;
        public float PilotingMultiplier;

        //  Constructors - - - - - - - - - - - - - 
        public ASpawnCarrier(

            Vector2 position,
            float rotation,
            FactionType faction,
            float priority = 1,
            string name = "carrier",
            ETargets spawnRelative = null,
            bool orbitsTarget = false,
            bool ampShields = true,
            float pilotingMultiplier = 1f)

            : base(

                   position,
                   rotation,
                   faction,
                   priority,
                   name,
                   name == "carrier",
                   spawnRelative)
        {
            if (LoadAssets)
            {
                // Only CIR and Runners have carrier assets to load; for any other faction the flag
                // is still cleared.
                if (faction == FactionType.CIR)
                    HullManager.LoadAndInitCIRCarrier();
                else if (faction == FactionType.Runners)
                    HullManager.LoadAndInitRunnerCarrier();
                LoadAssets = false;
            }
            OrbitsTarget = orbitsTarget;
            AmpShields = ampShields;
            PilotingMultiplier = pilotingMultiplier;
        }

        protected override void DoUniqueActionLocal()
        {
            EntityManager.SE_Carrier.Hull = GetCarrierHullBasedOnFaction();
            // The hull goes on the SE_Carrier template before the entity is fetched by that
            // template's ID, whereas turrets are fetched first and then given a hull through
            // SetHull.
            AI_Carrier carrierShip = (AI_Carrier)EntityManager.GetLocalEntityByID(EntityManager.SE_Carrier.ID);
            carrierShip.Equip(EquipmentManager.E_AdvancedEngine);
            carrierShip.EquipMultiple(EquipmentManager.E_ThrustModule, 5);
            carrierShip.Equip(EquipmentManager.E_RotationModule);

            carrierShip.Equip(EquipmentManager.HS_AdvancedHeatSink);
            carrierShip.EquipMultiple(EquipmentManager.MN_HeatRegen5, 2);

            carrierShip.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            carrierShip.EquipMultiple(EquipmentManager.MN_EnergyRegen5, 2);

            carrierShip.Equip(EquipmentManager.Aux_MN_BasicDriveNoSBGraphic);
            carrierShip.EquipMultiple(EquipmentManager.Aux_ThrustModule, 5);
            carrierShip.Equip(EquipmentManager.Aux_InertialDampenerOptimizer);
            carrierShip.EquipMultiple(EquipmentManager.MN_QuarterSpeed, 2);

            // OrbitsTarget is copied onto the ship before DoCommonSuperEntityLogic runs with a
            // piloting value of 1.
            carrierShip.OrbitsTarget = OrbitsTarget;
            DoCommonSuperEntityLogic(carrierShip, 1f);

            // Attachments are made only after the carrier has passed through
            // DoCommonSuperEntityLogic. The left and right sides mirror each other, each with one
            // gatling turret followed by two longbow turrets.
            InitGatlingTurret("left1");
            InitLongbowTurret("left2");
            InitLongbowTurret("left3");
            InitGatlingTurret("right1");
            InitLongbowTurret("right2");
            InitLongbowTurret("right3");

            InitShieldGenerator("shield");
        }

        Hull GetCarrierHullBasedOnFaction()
        {
            switch (Faction)
            {

                case FactionType.Runners:
                    return HullManager.Carrier_Heavy;
                case FactionType.CIR:
                    return HullManager.Carrier_Sleek;
                default:
                    // Null reaches EntityManager.SE_Carrier.Hull for factions other than Runners
                    // and CIR.
                    return null;
            }
        }

        Hull GetTurretHullBasedOnFaction()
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

        Hull GetShieldHullBasedOnFaction()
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

        void InitLongbowTurret(string nodeName)
        {

            AI_Turret turret = (AI_Turret)EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);
            // Each turret gets its own Clone result of the faction's turret hull.
            turret.SetHull(GetTurretHullBasedOnFaction().Clone());
            turret.Equip(EquipmentManager.E_M_AttachedEngine);
            // Two medium maneuverability nerfs here, against one on the gatling turret.
            turret.EquipMultiple(EquipmentManager.MN_ManueverabilityNerfMedium, 2);

            turret.Equip(EquipmentManager.HS_BasicHeatSink);

            turret.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);      
            
            turret.Equip(EquipmentManager.W_M_InfiniteLongbows);

            turret.Equip(EquipmentManager.S_MediumShield);
            turret.Equip(EquipmentManager.S_MaxModule);
            
            turret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            // PilotingMultiplier scales the base piloting value: 1.2 gives 0.84 here and 0.87 for
            // the gatling turret.
            DoCommonAttachLogic(turret, 0.7f * PilotingMultiplier, 3, nodeName);
        }

        void InitGatlingTurret(string nodeName)
        {

            AI_Turret turret = (AI_Turret)EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);
            turret.SetHull(GetTurretHullBasedOnFaction().Clone());
            turret.Equip(EquipmentManager.E_M_AttachedEngine);
            turret.Equip(EquipmentManager.MN_ManueverabilityNerfMedium);

            turret.Equip(EquipmentManager.HS_AdvancedHeatSink);

            turret.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);      
            turret.EquipMultiple(EquipmentManager.PH_EnergyRegenModule, 2);

            turret.Equip(EquipmentManager.AW_HeavyGatlingLaserCannon);
            // AmpShields, true by default, picks S_HeavyShield; false picks S_M_HeavyShield.
            if (AmpShields) turret.Equip(EquipmentManager.S_HeavyShield);
            else turret.Equip(EquipmentManager.S_M_HeavyShield);
            turret.EquipMultiple(EquipmentManager.S_MaxModule, 2);
            
            turret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            turret.Equip(EquipmentManager.W_M_InfiniteLongbows);
            DoCommonAttachLogic(turret, 0.725f * PilotingMultiplier, 2, nodeName);
        }       

        void InitShieldGenerator(string nodeName)
        {
            // The generator is built from the AI_Dummy template, cast with as, and given the
            // faction's shield hull.
            AIShip turret = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            turret.SetHull(GetShieldHullBasedOnFaction().Clone());

            turret.Equip(EquipmentManager.HS_BasicHeatSink);
            turret.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            turret.Equip(EquipmentManager.S_M_SuperShieldGenerator2);

            turret.Equip(EquipmentManager.S_M_CarrierModule);
            turret.EquipMultiple(EquipmentManager.MN_HeatMax5, 2);

            turret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            // A piloting value of 0 ignores PilotingMultiplier, unlike the turrets.
            DoCommonAttachLogic(turret, 0f, 3, nodeName);
        }

        public override EventAction Clone()
        {
            LoadAssets = true;
            // The clone carries over every constructor argument, including SpawnRelative.
            return new ASpawnCarrier(Position, Rotation, Faction, Priority, Name, SpawnRelative, OrbitsTarget, AmpShields, PilotingMultiplier);
        }

        public override string ToString()
        {
            return CommonToString("ASpawnCarrier") + ", OrbitsTargets: " + OrbitsTarget +
                   ", AmpShields: " + AmpShields + ", PilotingMultiplier: " + PilotingMultiplier;
        }
    }
}
