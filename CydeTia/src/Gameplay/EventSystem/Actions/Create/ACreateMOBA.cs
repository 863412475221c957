/*
 * Builds a MOBA-style arena in one local action. Level pieces are placed by reassigning the hull
 * of the shared EntityManager.LevelPiece or ActiveLevelPiece template and then fetching a local
 * entity by that template's ID. Spawn paths are then registered for FreeLancers and CIR. The
 * active ring's attach node keys are walked to spawn bases, outposts, towers, boss pieces and mega
 * turrets. Only afterwards are priorities adjusted, buffs applied and mitigation linked, since
 * those steps act on the ETargets groups the spawns fill. A static flag lets Clone make the next
 * constructed instance load the MOBA hulls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.EventSystem.Actions.Create;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Actions.Create
{
    public class ACreateMOBA : ASpawnSuperEntity
    {
        #region Declarations
        public const float BossDamageAmp = 1.3f;

        public const float BossDamageMit = 0.7f;

        public const float StructureStandingMitigation = 0.8f;

        /// <summary>
        /// Unit for the structure priorities set below: base-spawn mega turrets get 0.5 * 7 = 3.5,
        /// ring mega turrets 0.5 * 3 = 1.5, and the InitMegaTurret default is 0.5 * 4.5 = 2.25.
        /// </summary>
        public const float PriorityPerStructureKill = 0.5f;

        /// <summary>
        /// Works out to 0.5 * 2.5 = 1.25.
        /// </summary>
        public const float PriorityPerStructureKillBaseMod = PriorityPerStructureKill * 2.5f;

        public const float TowerPathPriority = 2.5f;

        public const float TowerPathRadius = 500;

        public const float TowerPathHostility = 0;

        /// <summary>
        /// Static, so it is shared by every instance. It starts false, so an instance constructed
        /// directly does not load the MOBA hulls; only an instance built right after Clone sets the
        /// flag does.
        /// </summary>
        private static bool LoadAssets;
        #endregion

        #region Construction
        public ACreateMOBA()
            : base(Vector2.Zero, 0, FactionType.FreeLancers, 0, "mobaArena", false, null)
        {
            // The flag is cleared right after loading, so the hulls are loaded once per Clone call
            // rather than on every construction.
            if (LoadAssets)
            {
                HullManager.LoadMOBA();
                LoadAssets = false;
            }
        }
        #endregion

        #region Logic
        protected override void DoUniqueActionLocal()
        {
            #region Declarations
            #region Central Arena Ring
            // Each pass sets the shared template's Hull first and then fetches a local entity by
            // the template's ID. The assignment has to come before the fetch and before
            // DoCommonSuperEntityLogic for the piece to use that hull.
            for (int i = 0; i < HullManager.MobaPieces.Count; i++)
            {
                EntityManager.LevelPiece.Hull = HullManager.MobaPieces[i];

                LevelPiece outerRing = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                DoCommonSuperEntityLogic(outerRing, 0);
            }

            // The collision hull is placed last, through the same template.
            EntityManager.LevelPiece.Hull = HullManager.MobaCollisions;

            LevelPiece centerRing = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            DoCommonSuperEntityLogic(centerRing, 0);
            #endregion

            #region Paths
            // Both spawn paths below use radius 1.5 and hostility 1, not the TowerPath constants.
            float pathRadius = 1.5f;
            float pathHostility = 1;

            #region Neutral Spawn
            EntityManager.LevelPiece.Hull = HullManager.MobaPath;

            LevelPiece neutralSpawn = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            DoCommonSuperEntityLogic(neutralSpawn, 0);

            // Waypoints are taken from the piece's attach nodes in SortedAttachNodeKeys order.
            ClientManager.AddPath(new Path(FactionManager.OFactions[FactionType.FreeLancers], pathRadius, pathHostility, true,
                Obstacle.ParseWaypointsFromAttachNodes(neutralSpawn.Hull.SortedAttachNodeKeys, neutralSpawn.Hull.EntityAttachNodes)), null, true);


            #endregion

            #region CIR Spawn
            EntityManager.LevelPiece.Hull = HullManager.MobaPath;

            LevelPiece cirSpawn = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            // Rotation is set to half a turn only around this DoCommonSuperEntityLogic call, so
            // only the CIR path piece is placed turned. It is reset to 0 so later pieces keep
            // rotation 0.
            Rotation = (float)(Math.PI);
            DoCommonSuperEntityLogic(cirSpawn, 0);
            Rotation = 0;

            ClientManager.AddPath(new Path(FactionManager.OFactions[FactionType.CIR], pathRadius, pathHostility, true,
                Obstacle.ParseWaypointsFromAttachNodes(cirSpawn.Hull.SortedAttachNodeKeys, cirSpawn.Hull.EntityAttachNodes)), null, true);
            #endregion
            #endregion

            #region Attachments
            #region Active Ring
            // The active ring is equipped before DoCommonSuperEntityLogic runs. Its attach nodes
            // drive the content spawn below and it is the parent for boss turrets and mega
            // turrets.
            EntityManager.ActiveLevelPiece.Hull = HullManager.MobaAttachNodes;

            ActiveLevelPiece attachNodes = EntityManager.GetLocalEntityByID(EntityManager.ActiveLevelPiece.ID) as ActiveLevelPiece;
            attachNodes.Equip(EquipmentManager.MN_AttachSmoke);
            DoCommonSuperEntityLogic(attachNodes, 0);
            #endregion

            #region Content Spawn
            // The text before the first '_' picks the case. For base, outpost, tower and turret,
            // the second segment picks the faction: "cir" gives CIR and anything else gives
            // Runners, so a key like tower_cir_2 spawns a CIR tower. Those cases need a second
            // segment. Keys that match no case are skipped.
            foreach (string key in attachNodes.Hull.SortedAttachNodeKeys)
            {
                string name = key.Split(new char[] { '_' }, 2)[0];
                EntityAttachNode node = attachNodes.Hull.EntityAttachNodes[key];

                switch (name)
                {
                    case "base":
                        {
                            string type = key.Split('_')[1];

                            Vector2 position = node.GetPosition2D();
                            float rotation = 0;
                            FactionType faction = type == "cir" ? FactionType.CIR : FactionType.Runners;

                            ///boss struct outpost
                            ASpawnLargeBase dockingBase = new ASpawnLargeBase(position, rotation, faction, 1, new UtilityStructureType[] { UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret, UtilityStructureType.MegaTurret });

                            dockingBase.DoActionLocal();
                            
                            // Runs once per base key and sets every entity ETargets.MegaTurret
                            // yields at that moment to 3.5. Any earlier value is overwritten, not
                            // added to.
                            ETargets.MegaTurret.EffectAllTargets((e) => { e.Priority = PriorityPerStructureKill * 7; });
                            break;
                        }
                    case "outpost":
                        {
                            string type = key.Split('_')[1];

                            Vector2 position = node.GetPosition2D();
                            // Outposts and towers get a random rotation in [0, 2π), while bases
                            // always use rotation 0.
                            float rotation = ClientManager.Rand.NextFloat() * (float)Math.PI * 2;
                            FactionType faction = type == "cir" ? FactionType.CIR : FactionType.Runners;

                            ///outposts
                            ASpawnOutpost outposts = new ASpawnOutpost(position, rotation, faction, 1.333f, true, UtilityStructureType.Scanner, true, true);

                            outposts.DoActionLocal();
                            break;
                        }
                    case "tower":
                        {
                            string type = key.Split('_')[1];

                            Vector2 position = node.GetPosition2D();
                            float rotation = ClientManager.Rand.NextFloat() * (float)Math.PI * 2;
                            FactionType faction = type == "cir" ? FactionType.CIR : FactionType.Runners;

                            ///towers
                            ASpawnTower rTower = new ASpawnTower(position, rotation, faction, 1);

                            rTower.DoActionLocal();
                            break;
                        }
                    case "boss":
                        {
                            ///oniontor
                            bool mirror = node.GetPosition2D().Y < 0;

                            if (mirror)
                            {
                                ASpawnManagement guardean = new ASpawnManagement(node.GetPosition2D(), node.GetPosition2D().X <= 0 ? (float)Math.PI : 0, FactionType.FreeLancers, .02f, "management", null, 1, mirror);

                                guardean.DoActionLocal();
                            }
                            else
                            {
                                ///turret
                                ASpawnTemplateEntity turret = new ASpawnTemplateEntity(null, null, node.GetPosition2D(), FactionType.FreeLancers, true, 1, .02f, 1, 0.5f, 0.5f, 0.5f, 1, 1, 0, 0, EntityManager.AI_Turret, HullManager.DH(HullManager.D_Bull, "MOBA"));

                                turret.DoActionLocal();

                                // Every entity in LastCaretakerSpawn is attached to this same node
                                // key on the ring. This is passed false, while InitMegaTurret
                                // attaches with true.
                                ETargets.LastCaretakerSpawn.EffectAllTargets((e) =>
                                {
                                    attachNodes.AttachEntity(e, key, false);
                                });
                            }
                            break;
                        }
                    case "turret":
                        {
                            string type = key.Split('_')[1];

                            FactionType faction = type == "cir" ? FactionType.CIR : FactionType.Runners;

                            ///mega turret
                            InitMegaTurret(attachNodes, key, faction, priority: PriorityPerStructureKill * 3);
                            break;
                        }
                }
            }
            #endregion

            #region Support
            // These run after the loop so that the base hub and large base groups already hold the
            // spawned entities.
            ETargets.LargeBaseHub.EffectAllTargets((e) => 
            { 
                e.Equip(EquipmentManager.MN_TowerLaser); 
            });

            ETargets.RunnerLargeBase.EffectAllTargets((e) =>
            {
                BuffManager.S_GravectorBaseBuff.Apply(e.UID, e.UID);
            });

            ETargets.CIRLargeBase.EffectAllTargets((e) =>
            {
                BuffManager.S_GravectorBaseBuff.Apply(e.UID, e.UID);
            });
            #endregion

            #region Boss
            // Each front tower's owned entities get 0.5 added to their current priority. This is
            // added, not assigned, so running the block twice would stack it.
            float frontTowerPriority = PriorityPerStructureKill;

            ETargets.BottomFrontTowerCIR.EffectAllTargets((e) => {e.EffectOwned((p) => { p.Priority += frontTowerPriority; }); });
            ETargets.MiddleFrontTowerCIR.EffectAllTargets((e) => { e.EffectOwned((p) => { p.Priority += frontTowerPriority; }); });
            ETargets.TopFrontTowerCIR.EffectAllTargets((e) => { e.EffectOwned((p) => { p.Priority += frontTowerPriority; }); });
            ETargets.BottomFrontTowerRunners.EffectAllTargets((e) => { e.EffectOwned((p) => { p.Priority += frontTowerPriority; }); });
            ETargets.MiddleFrontTowerRunners.EffectAllTargets((e) => { e.EffectOwned((p) => { p.Priority += frontTowerPriority; }); });
            ETargets.TopFrontTowerRunners.EffectAllTargets((e) => { e.EffectOwned((p) => { p.Priority += frontTowerPriority; }); });

            ETargets.BaseRepulsor.EffectAllTargets((e) => { e.Priority = PriorityPerStructureKill * 7; });

            // Relative reductions applied once on top of the priorities set during spawning: base
            // structures lose 0.5 * 3.75 = 1.875 and outpost structures lose 0.5 * 3 = 1.5.
            ETargets.CIRLargeBaseStructures.EffectAllTargets((e) => { e.Priority -= PriorityPerStructureKill * 3.75f; });
            ETargets.RunnerLargeBaseStructures.EffectAllTargets((e) => { e.Priority -= PriorityPerStructureKill * 3.75f; });

            ETargets.AllCIROutpostStructures.EffectAllTargets((e) => { e.Priority -= PriorityPerStructureKill * 3; });
            ETargets.AllRunnerOutpostStructures.EffectAllTargets((e) => { e.Priority -= PriorityPerStructureKill * 3; });

            // Management is disabled, scaled down and renamed. Its head is scaled and renamed but
            // not disabled.
            ETargets.Management.EffectAllTargets((e) =>
            {
                BuffManager.State_Disable.Apply(e.UID, e.UID);
                BuffManager.S_ScaleDown25.Apply(e.UID, e.UID);
                e.Name = "Father";
            });

            ETargets.ManagementHead.EffectAllTargets((e) =>
            {
                BuffManager.S_ScaleDown25.Apply(e.UID, e.UID);
                e.Name = "Father Brain";
            });

            // Hostility 0 and the regen disable apply to every management structure, not just the
            // two named entities above.
            ETargets.ManagementStructures.EffectAllTargets((e) =>
            {
                BuffManager.S_HealthRegenDisable.Apply(e.UID, e.UID);
                BuffManager.S_StealthDetection750.Apply(e.UID, e.UID);
                e.Hostility = 0;
            });

            // The HP boost is applied three times. FullRecover comes after all health and regen
            // buffs, so recovery takes place with them already applied.
            ETargets.BEVORecent.EffectAllTargets((e) =>
            {
                e.Hostility = 0;
                BuffManager.State_Adrift.Apply(e.UID, e.UID);
                BuffManager.F_AnchorDeploy.Apply(e.UID, e.UID);
                BuffManager.S_AnchorMass.Apply(e.UID, e.UID);

                BuffManager.S_DamageDealtEnhance50.Apply(e.UID, e.UID);

                BuffManager.S_HPBoost1000.Apply(e.UID, e.UID);
                BuffManager.S_HPBoost1000.Apply(e.UID, e.UID);
                BuffManager.S_HPBoost1000.Apply(e.UID, e.UID);

                BuffManager.S_DamageRecievedReduction25.Apply(e.UID, e.UID);
                BuffManager.S_DamageRecievedReduction10.Apply(e.UID, e.UID);

                BuffManager.Gen_InfinitePayload.Apply(e.UID, e.UID);
                BuffManager.S_HealthRegenDisable.Apply(e.UID, e.UID);
                e.FullRecover();

                BuffManager.S_StealthDetection750.Apply(e.UID, e.UID);
            });
            #endregion
            #endregion

            #region Mitigation
            // Each lane's towers are linked to the outpost structures in the same lane. Then all
            // outposts of a faction are linked to that faction's large base structures.
            DoMitigationLogic(ETargets.TopTowersCIR, ETargets.TopOutpostStructuresCIR);
            DoMitigationLogic(ETargets.MiddleTowersCIR, ETargets.MiddleOutpostStructuresCIR);
            DoMitigationLogic(ETargets.BottomTowersCIR, ETargets.BottomOutpostStructuresCIR);
            DoMitigationLogic(ETargets.TopTowersRunners, ETargets.TopOutpostStructuresRunners);
            DoMitigationLogic(ETargets.MiddleTowersRunners, ETargets.MiddleOutpostStructuresRunners);
            DoMitigationLogic(ETargets.BottomTowersRunners, ETargets.BottomOutpostStructuresRunners);

            DoMitigationLogic(ETargets.AllCIROutposts, ETargets.CIRLargeBaseStructures);
            DoMitigationLogic(ETargets.AllRunnerOutposts, ETargets.RunnerLargeBaseStructures);
            #endregion
            #endregion
        }
        #endregion

        #region Helper Logic
        /// <summary>
        /// Builds one mega turret from the AI_Turret template, attaches it to the given node of the
        /// parent, spawns it and records its UID. Piloting and priority default to 0.7 and 2.25.
        /// </summary>
        private void InitMegaTurret(Entity super, string nodeName, FactionType faction, float piloting = 0.7f, float priority = PriorityPerStructureKill * 4.5f)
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
            megaTurret.EquipMultiple(EquipmentManager.AW_SwarmerSalvos, 6);
            megaTurret.EquipMultiple(EquipmentManager.AW_MissleSalvos, 6);
            megaTurret.Equip(EquipmentManager.MN_BebopNonPen);
            megaTurret.Equip(EquipmentManager.T_SalvageDevice);
            megaTurret.Equip(EquipmentManager.S_HeavyShield);
            megaTurret.EquipMultiple(EquipmentManager.MN_ShieldMax5, 2);
            megaTurret.Equip(EquipmentManager.MN_ShieldRegen5);
            megaTurret.Equip(EquipmentManager.C_AdvancedAvoidancePlating);
            megaTurret.Equip(EquipmentManager.MN_ScannerBuoyCone);
            megaTurret.Equip(EquipmentManager.MN_ManueverabilityNerfLight);

            megaTurret.Piloting = piloting;
            // The faction is looked up by using the FactionType value's integer as an index into
            // FactionManager.Factions.
            megaTurret.Faction = FactionManager.Factions[(int)faction];

            megaTurret.Priority = priority;

            // Attachment to the parent node happens before Spawn.
            super.AttachEntity(megaTurret, nodeName, true);
            megaTurret.Spawn(true, true, true);

            // The UID is added to SpawnUIDs once the turret has spawned, and the scale-down buff
            // is applied to that same UID after it.
            SpawnUIDs.Add(megaTurret.UID);

            BuffManager.S_ScaleDown34.Apply(megaTurret.UID, megaTurret.UID);
        }

        private void DoMitigationLogic(ETargets owner, ETargets target)
        {
                // Applies the mitigation effect once for every owner–target pair, so 3 owners and
                // 4 targets give 12 applications. Either group being empty gives none.
                owner.EffectAllTargets((o) => { target.EffectAllTargets((t) => { BuffManager.E_MOBAStructureMitigation.Apply(o.UID, t.UID); }); });
        }

        public override EventAction Clone()
        {
            // The flag is static, so setting it here makes the constructor of the new instance
            // call HullManager.LoadMOBA and then clear it.
            LoadAssets = true;
            return new ACreateMOBA();
        }
        #endregion
    }
}
