/*
 * Adds veterancy equip nodes to hulls, initializes ability nodes for player ships and scales hull
 * mass. For five archetypes, each hull listed under that archetype gets one more node, of that
 * archetype's veterancy equip type, at the hull's own rank. Six named hulls then get one more such
 * node at a fixed rank. The three methods work on HullManager's shared Hulls, HullIDsByArchetype
 * and PlayerShips collections, so those, and EquipTypeManager's name-to-ID table, must be filled
 * before any of them runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics;
using System.Linq;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public static partial class HullManager
    {
        private static void DoAutomaticVeterancyNodeAddition()
        {
            byte rank = 5;
            // One point value is passed by reference to every EquipNode built in this method.
            Vector2 point = new Vector2(.1f, .8f);
            List<ushort> ids = HullIDsByArchetype[ Archetype.Arsenal];
            Hull hull;

            //Arsenal
            for (int i = 0; i < ids.Count; i++)
            {
                hull = Hulls[ids[i]];
                // The node's rank follows the hull's own Rank, so each hull's node matches that
                // hull's rank.
                rank = hull.Rank;
                // Concat then ToArray builds a new array, so the hull's existing nodes keep their
                // order and the veterancy node is appended last.
                hull.EquipNodes = hull.EquipNodes.Concat(new EquipNode[]
                {
                    new EquipNode(EquipTypeManager.EquipTypeIDsByString["Arsenal Veterancy"], rank, ref point),
                }).ToArray();
            }
            // The loops below repeat the Arsenal step for Caster, Grappler, Fighter and Rogue,
            // each using its own veterancy equip type name.
            ids = HullIDsByArchetype[ Archetype.Caster];
            for (int i = 0; i < ids.Count; i++)
            {
                hull = Hulls[ids[i]];
                rank = hull.Rank;
                hull.EquipNodes = hull.EquipNodes.Concat(new EquipNode[]
                {
                    new EquipNode(EquipTypeManager.EquipTypeIDsByString["Caster Veterancy"], rank, ref point),
                }).ToArray();
            }
            ids = HullIDsByArchetype[ Archetype.Grappler];
            for (int i = 0; i < ids.Count; i++)
            {
                hull = Hulls[ids[i]];
                rank = hull.Rank;
                hull.EquipNodes = hull.EquipNodes.Concat(new EquipNode[]
                {
                    new EquipNode(EquipTypeManager.EquipTypeIDsByString["Grappler Veterancy"], rank, ref point),
                }).ToArray();
            }
            ids = HullIDsByArchetype[ Archetype.Fighter];
            for (int i = 0; i < ids.Count; i++)
            {
                hull = Hulls[ids[i]];
                rank = hull.Rank;
                hull.EquipNodes = hull.EquipNodes.Concat(new EquipNode[]
                {
                    new EquipNode(EquipTypeManager.EquipTypeIDsByString["Fighter Veterancy"], rank, ref point),
                }).ToArray();
            }
            ids = HullIDsByArchetype[(Archetype.Rogue)];
            for (int i = 0; i < ids.Count; i++)
            {
                hull = Hulls[ids[i]];
                rank = hull.Rank;
                hull.EquipNodes = hull.EquipNodes.Concat(new EquipNode[]
                {
                    new EquipNode(EquipTypeManager.EquipTypeIDsByString["Rogue Veterancy"], rank, ref point),
                }).ToArray();
            }
            #region manual assignments
            // These six hulls get their node at a literal rank (3 for Duo_Odysseus, 5 for the
            // rest) instead of hull.Rank. Any of them that is also listed under an archetype above
            // keeps that node too, and this one is added after it.
            Duo_Odysseus.EquipNodes = Duo_Odysseus.EquipNodes.Concat(new EquipNode[]
            {
                new EquipNode(EquipTypeManager.EquipTypeIDsByString["Arsenal Veterancy"], 3, ref point),
            }).ToArray();
            Duo_Helion.EquipNodes = Duo_Helion.EquipNodes.Concat(new EquipNode[]
            {
                new EquipNode(EquipTypeManager.EquipTypeIDsByString["Arsenal Veterancy"], 5, ref point),
            }).ToArray();
            Duo_Hydralance.EquipNodes = Duo_Hydralance.EquipNodes.Concat(new EquipNode[]
            {
                new EquipNode(EquipTypeManager.EquipTypeIDsByString["Grappler Veterancy"], 5, ref point),
            }).ToArray();
            Duo_MontAzul.EquipNodes = Duo_MontAzul.EquipNodes.Concat(new EquipNode[]
            {
                new EquipNode(EquipTypeManager.EquipTypeIDsByString["Caster Veterancy"], 5, ref point),
            }).ToArray();
            Duo_WolfAngel.EquipNodes = Duo_WolfAngel.EquipNodes.Concat(new EquipNode[]
            {
                new EquipNode(EquipTypeManager.EquipTypeIDsByString["Fighter Veterancy"], 5, ref point),
            }).ToArray();
            Duo_Umbrageist.EquipNodes = Duo_Umbrageist.EquipNodes.Concat(new EquipNode[]
            {
                new EquipNode(EquipTypeManager.EquipTypeIDsByString["Rogue Veterancy"], 5, ref point),
            }).ToArray();
            #endregion
        }
        public static void InitializePlayerShipAbilityNodes()
        {
            // Calls InitAbilityNodes on each player ship in list order.
            for (int i = 0; i < PlayerShips.Count; i++)
                PlayerShips[i].InitAbilityNodes();
        }

        private static void DoMassMultiplicationLogic()
        {
            for (int i = 0; i < Hulls.Count; i++)
            {
                // Adding .5 before the int cast rounds a non-negative product to the nearest whole
                // number, because the cast drops the fraction. With Mass 103 and multiplier 1.3,
                // 133.9 + .5 = 134.4, which becomes 134.
                Hulls[i].Mass = (int)((Hulls[i].Mass * MassMultiplier) + .5f);
            }
        }
    }
}
