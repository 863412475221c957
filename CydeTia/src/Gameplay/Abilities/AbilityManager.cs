using System.Collections.Generic;
using CydeTia.Gameplay.Abilities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Abilities.ArchetypeAbilities;
using CydeTia.Gameplay.Abilities.MovementAbilities;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Gameplay.Abilities
{
    public static partial class AbilityManager
    {
        #region Initializations

        /// <summary>
        /// Builds the lookups, descriptions and equip rules around the ability templates (the
        /// static fields of AbilityManager.defines.cs), then applies the saved ability names.
        /// </summary>
        public static void Initialize()
        {
            InitPrefixes();
            InitializeAbilityDictionaries();
            InitializeArchetypeSageAbilities();
            SetAbilityDescriptions();
            SetAbilityShouldEquipLogic();
            LoadAbilityNames(ClientManager.Game.Content);
        }

        /// <summary>
        /// Builds both sage lookups from scratch, so calling it again replaces earlier contents.
        /// Every archetype given an ability should also get a button entry, or a button lookup for
        /// it will miss.
        /// </summary>
        private static void InitializeArchetypeSageAbilities()
        {
            ArchetypeSageAbilities = new Dictionary<Archetype, Ability>(ArchetypeEqualityComparer.Default);
            ArchetypeSageButtons = new Dictionary<Archetype, int>(ArchetypeEqualityComparer.Default);

            ArchetypeSageAbilities.Add(Archetype.Arsenal, Rainbow_Volley);
            ArchetypeSageAbilities.Add(Archetype.Caster, Rainbow_Blossom);
            ArchetypeSageAbilities.Add(Archetype.Fighter, Rainbow_Gun);
            ArchetypeSageAbilities.Add(Archetype.Grappler, Rainbow_Charge);
            ArchetypeSageAbilities.Add(Archetype.Rogue, Rainbow_Strike);
            // Duo shares Rainbow_Gun with Fighter; only the key must be unique, so one ability may
            // back several archetypes.
            ArchetypeSageAbilities.Add(Archetype.Duo, Rainbow_Gun);

            ArchetypeSageButtons.Add(Archetype.Arsenal, 1);
            ArchetypeSageButtons.Add(Archetype.Caster, 1);
            ArchetypeSageButtons.Add(Archetype.Fighter, 1);
            // Only Grappler uses button 17; every other sage archetype uses 1.
            ArchetypeSageButtons.Add(Archetype.Grappler, 17);
            ArchetypeSageButtons.Add(Archetype.Rogue, 1);
            ArchetypeSageButtons.Add(Archetype.Duo, 1);
        }

        private static void InitializeAbilityDictionaries()
        {
            // Add throws on a duplicate key, so this runs once per program, assuming the
            // dictionary starts empty.
            AbilityAlignmentColors.Add(AbilityAlignment.Friendly, new Color(80, 255, 120, 255));
            AbilityAlignmentColors.Add(AbilityAlignment.Hostile, new Color(255, 90, 45, 255));
            AbilityAlignmentColors.Add(AbilityAlignment.Neutral, new Color(55, 180, 255, 255));
        }
        #endregion

    }
}
