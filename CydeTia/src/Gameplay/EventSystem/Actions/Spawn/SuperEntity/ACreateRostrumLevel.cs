/*
 * Sets up the rostrum level super entity. It assigns the entity's hull, runs the shared
 * super-entity setup, optionally makes it spin, and then fills it with launcher and shield child
 * entities taken from the hull's attach nodes. The prefix of each attach node name picks the kind
 * of child. Launcher node data sets up one launcher equipment for each particle type it names. The
 * asset-loading delegate runs in the constructor only when the static LoadAssets flag is set.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Interfaces;
using CydeTia.Networking;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity {
    public class ACreateRostrumLevel : ASpawnSuperEntity {
        /// <summary>
        /// Shared by all instances. Clone sets it just before constructing, so each cloned instance
        /// runs Load once and clears the flag; direct construction without Clone does not load.
        /// </summary>
        private static bool LoadAssets = false;

        public VoidDelegate Load; // Delegates for Post NET assets.
        public Construct<Hull> GetHull;
        public float AngularVelocity;

        public ACreateRostrumLevel(Vector2 position, VoidDelegate load, Construct<Hull> getHull, float rotation = 0, float angularVelocity = 0,
            FactionType faction = FactionType.FreeLancers, float priority = 1, string name = "rostrumLevel") :
            base(position, rotation, faction, priority, name, false) {

            Load = load;
            GetHull = getHull;
            AngularVelocity = angularVelocity;

            if(LoadAssets) {
                Load();
                LoadAssets = false; // Only Load the first Rostrum Creation.
            }
        }

        protected override void DoUniqueActionLocal() {
            EntityManager.RostrumLevel.Hull = GetHull(); // Get hull before getting entity!

            RostrumLevel l = EntityManager.GetLocalEntityByID(EntityManager.RostrumLevel.ID) as RostrumLevel;

            DoCommonSuperEntityLogic(l);

            // Each update adds AngularVelocity × TimeSmoothMultiplier × maximum manoeuvrability to
            // the rotation. A zero velocity registers no update and leaves IsDynamic untouched.
            if(AngularVelocity != 0) {
                l.IsDynamic = true;
                ClientManager.SpecialCaseUpdates.Add(l.UID, e => {
                    e.SimulationState.Rotation += AngularVelocity * ClientManager.TimeSmoothMultiplier * e.Statistics.Manueverability.Max;
                });
            }


            // Fill in rostrum with attach nodes...
            DoAutoAttachLogic(SuperEntity.Hull);
        }

        private void DoAutoAttachLogic(Hull hull) {
            Dictionary<string, EntityAttachNode> attachNodes = hull.EntityAttachNodes;
            foreach(string str in attachNodes.Keys) {
                // Only the text before the first '_' counts, so "launcher_2" and "launcher_front"
                // are both launchers. Any other prefix is ignored.
                string[] parts = str.Split('_');
                string name = parts[0];
                switch(name) {
                    case "launcher":
                        AttachLauncher(attachNodes[str]);
                        break;
                    case "shield":
                        AttachShield(attachNodes[str]);
                        break;
                }
            }
        }

        private void AttachLauncher(EntityAttachNode node) {
            // Shields below use the same launcher entity type and differ only in hull and
            // equipment.
            AI_RostrumLauncher launcher = EntityManager.GetLocalEntityByID(EntityManager.RostrumLauncher.ID) as AI_RostrumLauncher;

            launcher.SetHull(HullManager.Rost_Launcher.Clone());
            launcher.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);


            // A node may carry any mix of the three keys, and each key present equips its matching
            // launcher.
            if(node.Data.ContainsKey("Positive")) {
                DoLauncherParticleEquipLogic(launcher, EquipmentManager.R_PositiveParticleLauncher, node.Data["Positive"]);
            }
            if(node.Data.ContainsKey("Negative")) {
                DoLauncherParticleEquipLogic(launcher, EquipmentManager.R_NegativeParticleLauncher, node.Data["Negative"]);
            }
            if(node.Data.ContainsKey("Neutral")) {
                DoLauncherParticleEquipLogic(launcher, EquipmentManager.R_NeutralParticleLauncher, node.Data["Neutral"]);
            }


            launcher.IsSuperEntity = true;

            DoCommonAttachLogic(launcher, 0.5f, 0, node.Name);


            // Add animated sprites attached to the launcher...
            ClientManager.AddAnimatedSprite("orb", AnimationType.Loop, BlendType.Additive, RostrumManager.NeutralColor, 255, ref TDManager.AlphaRotationZero, 0, ref TDManager.AlphaRotationZero, 0, float.MaxValue, 0.2f, 0.2f, 0f, 0f, 0, 0, 0, launcher);
            // Both sprites loop with additive blending in the neutral colour, have a
            // float.MaxValue lifetime and follow the launcher.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, RostrumManager.NeutralColor, 255, ref TDManager.AlphaRotationZero, 0, ref TDManager.AlphaRotationZero, 0, float.MaxValue, 0.6f, 0.6f, 0f, 0f, 0, 0, 0, launcher);

            (SuperEntity as RostrumLevel).Launchers.Add(launcher);
        }

        /// <summary>
        /// data has the form "cooldown_charge_speedCap" with an optional fourth "_delay". For
        /// example, "2_0.5_30_1" gives a cooldown of 2, a first cooldown of 3, a maximum charge
        /// time of 1 (raised from 0.5) and a speed cap of 30. float.Parse uses the current culture,
        /// and fewer than three parts throws.
        /// </summary>
        private void DoLauncherParticleEquipLogic(Entity launcher, Equipment eq, string data) {
            launcher.Equip(eq);
            // Assumes the equipment's ability is a ChargingAbility whose modified ability is a
            // LaunchWObject.
            ChargingAbility ca = launcher.Abilities[eq.Ability.ID] as ChargingAbility;
            LaunchWObject lo = ca.ModifiedAbility as LaunchWObject;

            string[] parts = data.Split('_');

            float cd = float.Parse(parts[0]);
            float charge = float.Parse(parts[1]);
            float spdCap = float.Parse(parts[2]);

            float lCDDiff = 0;
            if(parts.Length > 3) {
                lCDDiff = float.Parse(parts[3]);
            }

            ca.Cooldown = cd;
            // The same values go to both the charging wrapper and the launched ability. The
            // optional delay lengthens only the first wait.
            ca.CooldownRemaining = cd + lCDDiff;
            lo.Cooldown = cd;
            lo.CooldownRemaining = cd + lCDDiff;
            ca.MaxChargeTime = Math.Max(1, charge);

            lo.SpeedCapOfProjectile = spdCap;
            lo.OffsetMultiplier = 0;
            // The emitter is pulled back by the launcher's bounding radius, with the launch offset
            // multiplier set to zero.
            ca.EmitterOffsetDelta = -launcher.BoundingSphere.Radius;
        }

        private void AttachShield(EntityAttachNode node) {
            AI_RostrumLauncher launcher = EntityManager.GetLocalEntityByID(EntityManager.RostrumLauncher.ID) as AI_RostrumLauncher;

            launcher.SetHull(HullManager.Rost_Shield.Clone());
            launcher.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            launcher.Equip(EquipmentManager.S_Shield);
            launcher.SetRank(0);

            DoCommonAttachLogic(launcher, 0, 0, node.Name);


            (SuperEntity as RostrumLevel).Launchers.Add(launcher);
        }


        /// <summary>
        /// Arms LoadAssets so that the clone's constructor runs Load.
        /// </summary>
        public override EventAction Clone() {
            LoadAssets = true;
            return new ACreateRostrumLevel(Position, Load, GetHull, Rotation, AngularVelocity, Faction, Priority, Name);
        }

        public override string ToString() {
            return "[ACreateRostrumLevel]";
        }
    }
}
