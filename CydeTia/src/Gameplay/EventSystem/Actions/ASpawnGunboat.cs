/*
 * Event action that spawns a gunboat. It fits the carrier super-entity template with the gunboat
 * hull and a fixed loadout, then builds four turrets from the turret template and attaches them at
 * named nodes. A static LoadAssets flag links Clone and the constructor: Clone sets it, and the
 * constructor it calls loads the gunboat assets and clears it again. Spawning runs through the
 * base's DoCommonSuperEntityLogic and DoCommonAttachLogic.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ASpawnGunboat : ASpawnSuperEntity
    {
        /// <summary>
        /// Static, so it is shared by all instances; it is true only between Clone setting it and
        /// the next constructor run.
        /// </summary>
        private static bool LoadAssets = false;
        public bool OrbitsTarget;
        public float PilotingMultiplier;

        public ASpawnGunboat(Vector2 position, float rotation, FactionType faction, float priority = 1.0f,
            string name = "gunboat", ETargets spawnRelative = null, bool orbitsTarget = false, float pilotingMultiplier = 1f)
            : base(position, rotation, faction, priority, name, name == "gunboat", spawnRelative)
        {
            // Reached only through Clone, which sets the flag; a direct construction skips the
            // asset load.
            if (LoadAssets)
            {
                HullManager.LoadAndInitGunBoat();
                LoadAssets = false;
            }
            OrbitsTarget = orbitsTarget;
            PilotingMultiplier = pilotingMultiplier;
        }

        protected override void DoUniqueActionLocal()
        {
            // The hull is set on SE_Carrier before GetLocalEntityByID is called with its ID.
            EntityManager.SE_Carrier.Hull = HullManager.Carrier_Gunboat;
            var carrier = EntityManager.GetLocalEntityByID(EntityManager.SE_Carrier.ID) as AI_Carrier;
            carrier.Equip(EquipmentManager.E_AdvancedEngine);
            carrier.EquipMultiple(EquipmentManager.E_ThrustModule, 5);
            carrier.Equip(EquipmentManager.E_RotationModule);
            carrier.Equip(EquipmentManager.HS_AdvancedHeatSink);
            carrier.EquipMultiple(EquipmentManager.MN_HeatRegen5, 3);
            carrier.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            carrier.EquipMultiple(EquipmentManager.MN_EnergyRegen5, 3);
            carrier.Equip(EquipmentManager.Aux_MN_BasicDriveNoSBGraphic);
            carrier.EquipMultiple(EquipmentManager.Aux_ThrustModule, 5);
            carrier.Equip(EquipmentManager.Aux_InertialDampenerOptimizer);
            carrier.Equip(EquipmentManager.Aux_ThermalDampener);
            carrier.EquipMultiple(EquipmentManager.MN_QuarterSpeed, 2);
            // The carrier takes OrbitsTarget from this action and is spawned without a shield.
            carrier.OrbitsTarget = this.OrbitsTarget;
            carrier.HasShield = false;
            DoCommonSuperEntityLogic(carrier, 1f);

            // Four turrets are built, one for each named attach node.
            InitMegaTurret("left");
            InitMegaTurret("right");
            InitMegaTurret("front");
            InitMegaTurret("center");
        }

        /// <summary>
        /// Each turret gets its own Clone of the mega-turret hull, a fixed loadout of engine,
        /// power, weapons, shield and plating, and is then attached at nodeName through
        /// DoCommonAttachLogic with the values 0.7 and 2.25.
        /// </summary>
        private void InitMegaTurret(string nodeName)
        {
            var t = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            t.SetHull(HullManager.Util_MegaTurret.Clone());
            t.Equip(EquipmentManager.E_M_AttachedEngine);
            t.Equip(EquipmentManager.HS_AdvancedHeatSink);
            t.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            t.Equip(EquipmentManager.PH_EnergyMaxModule);
            t.Equip(EquipmentManager.PH_EnergyRegenModule);

            t.Equip(EquipmentManager.W_M_InfiniteLongbows);
            t.Equip(EquipmentManager.AW_HeavyGatlingLaserCannon);
            t.EquipMultiple(EquipmentManager.AW_SwarmerSalvos, 6);
            t.EquipMultiple(EquipmentManager.AW_MissleSalvos, 6);
            t.Equip(EquipmentManager.FC_BebopBeamCannon);

            t.Equip(EquipmentManager.T_SalvageDevice);

            t.Equip(EquipmentManager.S_HeavyShield);
            t.EquipMultiple(EquipmentManager.MN_ShieldMax5, 1);
            t.Equip(EquipmentManager.C_AdvancedAvoidancePlating);

            t.Equip(EquipmentManager.W_EmergencyPayload);

            DoCommonAttachLogic(t, 0.7f, 2.25f, nodeName);
        }

        public override EventAction Clone()
        {
            // Set before the constructor call below so that it loads the gunboat assets and then
            // clears the flag.
            LoadAssets = true;
            return new ASpawnGunboat(Position, Rotation, Faction, Priority, Name, SpawnRelative, OrbitsTarget, PilotingMultiplier);
        }

        public override string ToString()
        {
            return CommonToString("ASpawnGunboat") + string.Format(", OrbitsTargets: {0}, PilotingMultiplier: {1}", OrbitsTarget, PilotingMultiplier);
        }
    }
}
