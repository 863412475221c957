/*
 * Event action that spawns the management super entity: a carrier body with two mega turrets and a
 * head. DoUniqueActionLocal gives the shared carrier template the management body hull and
 * configures the local carrier found by its ID. It then applies Adrift with a float.MaxValue
 * duration. Finally it builds the left and right turrets and the head from the local entities of
 * the turret and procedural ship templates, handing each to DoCommonAttachLogic with its node
 * name. AmpShieldMegaTurrets adds extra gear to the head and swaps the turrets' shield kit.
 */
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.EventSystem.Actions {
    public class ASpawnManagement : ASpawnSuperEntity {
        /// <summary>
        /// Static and false at start, so the constructor loads the management hulls only after
        /// Clone has set the flag; one load clears it again.
        /// </summary>
        private static bool LoadAssets;
        public float PilotingMultiplier;
        public bool AmpShieldMegaTurrets;
        public ASpawnManagement(Vector2 position, float rotation, FactionType faction, float priority = 1, string name = "management", ETargets spawnRelative = null, float pilotingMultiplier = 1f, bool ampShieldMegaTurrets = false) 
            : base(position, rotation, faction, priority, name, name == "management", spawnRelative) {
            if (LoadAssets) {
                HullManager.LoadManagement();
                LoadAssets = false;
            }
            PilotingMultiplier = pilotingMultiplier;
            AmpShieldMegaTurrets = ampShieldMegaTurrets;
        }

        protected override void DoUniqueActionLocal() {
            EntityManager.SE_Carrier.Hull = HullManager.Management_Body;
            AI_Carrier carrier = EntityManager.GetLocalEntityByID(EntityManager.SE_Carrier.ID) as AI_Carrier;
            carrier.HasShield = false;
            carrier.Hostility = 0f;
            carrier.Equip(EquipmentManager.E_AdvancedEngine);
            carrier.Equip(EquipmentManager.HS_AdvancedHeatSink);
            carrier.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            DoCommonSuperEntityLogic(carrier, 0.2f);
            // The carrier is both source and target of Adrift, and the buff is marked as added
            // through an event.
            BuffManager.State_Adrift.Apply(carrier.UID, carrier.UID, float.MaxValue, 0f).AddedThroughEvent = true;
            InitMegaTurret("left");
            InitMegaTurret("right");
            InitHead("head");
        }

        private void InitHead(string nodeName) {
            AIShip head = EntityManager.GetLocalEntityByID(EntityManager.AI_ProceduralShip.ID) as AIShip;
            // The head is given a Clone of the template hull rather than the template itself.
            head.SetHull(HullManager.Management_Head.Clone());
            head.Equip(EquipmentManager.E_AdvancedEngine);
            head.Equip(EquipmentManager.HS_AdvancedHeatSink);
            head.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            head.Equip(EquipmentManager.S_HeavyShield);
            head.EquipMultiple(EquipmentManager.S_M_CarrierModule, 3);
            head.Equip(EquipmentManager.MN_BebopNonPen);
            // The amped head stacks a repulse hub, heat plating and more weapons and devices on
            // top of the base loadout.
            if (AmpShieldMegaTurrets) {
                head.Equip(EquipmentManager.MN_BaseHubRepulse);
                head.Equip(EquipmentManager.AW_NX180360);
                head.Equip(EquipmentManager.U_HeatDeflectPlating);
                head.Equip(EquipmentManager.W_RapidRockets);
                head.Equip(EquipmentManager.AW_HostileQuicken);
                head.Equip(EquipmentManager.T_ContraNova);
            }
            DoCommonAttachLogic(head, 1f, 2f, nodeName);
        }

        private void InitMegaTurret(string nodeName) {
            AIShip turret = EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID) as AIShip;
            turret.SetHull(HullManager.Util_MegaTurret.Clone());
            turret.Equip(EquipmentManager.E_M_AttachedEngine);
            turret.Equip(EquipmentManager.HS_AdvancedHeatSink);
            turret.Equip(EquipmentManager.MN_PowerHubWithoutReload);
            turret.Equip(EquipmentManager.PH_EnergyMaxModule);
            turret.Equip(EquipmentManager.PH_EnergyRegenModule);
            turret.Equip(EquipmentManager.W_M_InfiniteLongbows);
            turret.Equip(EquipmentManager.AW_HeavyGatlingLaserCannon);
            turret.EquipMultiple(EquipmentManager.AW_SwarmerSalvos, 6);
            turret.EquipMultiple(EquipmentManager.AW_MissleSalvos, 6);
            turret.Equip(EquipmentManager.MN_BebopNonPen);
            turret.Equip(EquipmentManager.T_SalvageDevice);
            // Without amping, each turret gets a medium shield and a maintenance beam; with it, a
            // heavy shield and a carrier module.
            if (!AmpShieldMegaTurrets) {
                turret.Equip(EquipmentManager.S_MediumShield);
                turret.Equip(EquipmentManager.T_MaintenanceBeamDevice);
            } else {
                turret.Equip(EquipmentManager.S_HeavyShield);
                turret.Equip(EquipmentManager.S_M_CarrierModule);
            }
            turret.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            turret.Equip(EquipmentManager.MN_ShieldRegen5);
            turret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            turret.MaxLives = 0;
            // Any node name other than "left" is named "Right Arm".
            if (nodeName == "left") {
                turret.Name = "Left Arm";
            } else {
                turret.Name = "Right Arm";
            }
            DoCommonAttachLogic(turret, 0.7f, 3f, nodeName);
        }

        public override EventAction Clone() {
            // Sets the static flag so that the constructor called on the next line loads the
            // management hulls.
            LoadAssets = true;
            return new ASpawnManagement(Position, Rotation, Faction, Priority, Name, SpawnRelative, PilotingMultiplier, AmpShieldMegaTurrets);
        }

        public override string ToString() {
            return CommonToString("ASpawnGunboat") + " PilotingMultiplier: " + PilotingMultiplier;
        }
    }
}
