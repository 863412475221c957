/*
 * Matches abilities against a list of ability IDs, an InstanceBool<Ability> predicate, or both,
 * for use by event triggers. CheckValid tries the ID list first and then the predicate. ToString
 * names the matching abilities through AbilityManager.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Abilities;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem
{
    public class EAbilities
    {
        public InstanceBool<Ability> ValidAbilities;
        public ushort[] AbilityIDs;

        public EAbilities(InstanceBool<Ability> validAbilities)
        {
            ValidAbilities = validAbilities;
        }

        public EAbilities(params ushort[] abilityIDs)
        {
            AbilityIDs = abilityIDs;
        }

        protected EAbilities(ushort[] abilityIDs, InstanceBool<Ability> validAbilities)
        {
            AbilityIDs = abilityIDs;
            ValidAbilities = validAbilities;
        }

        /// <summary>
        /// A null ability never matches. With both filters set, an ability passes if either one
        /// accepts it; with neither set, nothing passes.
        /// </summary>
        public bool CheckValid(Ability ability)
        {
            if (AbilityIDs != null &&
                ability != null &&
                AbilityIDs.Contains<ushort>(ability.ID))
            {
                return true;
            }
            if (ValidAbilities != null &&
                ability != null &&
                ValidAbilities(ability))
            {
                return true;
            }
            return false;
        }

        public EAbilities Clone()
        {
            // The copy refers to the same ID array and predicate instances rather than copies of
            // them.
            return new EAbilities(AbilityIDs, ValidAbilities);
        }

        public override string ToString()
        {
            string string1 = "|| ";
            if (AbilityIDs != null &&
                AbilityIDs.Length > 0)
            {
                for (int i = 0; i < AbilityIDs.Length; i++)
                {
                    string1 += AbilityManager.Abilities[AbilityIDs[i]].Name + " || ";
                }
            }
            else
            {
                // Without IDs, lists predicate matches in AbilityManager order. After the third
                // match it appends "..." and stops, even if no later ability would match.
                byte count = 0;
                for (int i = 0; i < AbilityManager.Abilities.Count; i++)
                {
                    if (ValidAbilities(AbilityManager.Abilities[i]))
                    {
                        string1 += AbilityManager.Abilities[i].Name + " || ";
                        count++;
                    }
                    if (count > 2)
                    {
                        string1 += "...";
                        break;
                    }
                }
            }
            return string1;
        }

        /// <summary>
        /// Static form so that callers can print a null filter as "N/A".
        /// </summary>
        public static string ToString(EAbilities a)
        {
            if (a == null)
            {
                return "N/A";
            }
            else
            {
                return a.ToString();
            }
        }
    }
}
