using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    /// <summary>
    /// Provides a kill tier buff to be given to an entity when killing enemy entities.
    /// </summary>
    public class TopGun : Ability
    {
        /// <summary>
        /// A list of buffs to apply that states the ranking.
        /// </summary>
        public Buff[] RankBuffs;

        /// <summary>
        /// Constructs an instance of TopGun.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="rankBuffs"></param>
        public TopGun(string name, params Buff[] rankBuffs)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
        {
            RankBuffs = rankBuffs;
        }
        /// <summary>
        /// Constructs an instance of TopGun.
        /// For internal cloning purposes only.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        protected TopGun(string name, ushort id, Buff[] rankBuffs)
            : base(name, AbilityType.Passive, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0, id)
        {
            RankBuffs = rankBuffs;
            // Only the cloning constructor subscribes to OnDeath. Template instances built with
            // the public constructor never react to kills, and only clones react.
            DoActivationCostLogic = false;
            EventManager.OnDeath += OnDeath;
        }

        /// <summary>
        /// Event occurs when the specified entity dies.
        /// </summary>
        /// <param name="dead">the dead entity</param>
        /// <param name="killer">the killer of the dead entity</param>
        public bool OnDeath(Entity dead, Entity killer)
        {
            // Only kills made by the owner count, and only of manned, non-world-object entities
            // belonging to an enemy faction.
            if (killer.UID == OwnerUID && dead.GetArchetype() != Archetype.WObject &&
                killer.Faction.EnemyFactions.ContainsGL(dead.Faction.Type, FactionTypeEqualityComparer.Default) &&
                dead.IsManned())
            {
                // Applies the first rank the killer does not yet hold, so that each kill moves the
                // killer up one rank. Once every rank is held, further kills add nothing.
                for (int i = 0; i < RankBuffs.Length; i++)
                    if (killer.GetNumberOfBuffsByID(RankBuffs[i].ID) == 0)
                    {
                        // A duration of float.MaxValue keeps the rank for as long as the entity
                        // lives.
                        RankBuffs[i].Apply(killer.UID, killer.UID, float.MaxValue, 0, 0);
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Clone information.
        /// </summary>
        /// <returns></returns>
        public override Ability Clone()
        {
            // The rank buffs array is shared with the clone and not copied.
            return new TopGun(Name, ID, RankBuffs);
        }
        /// <summary>
        /// Clears all resources used by the Ability.
        /// </summary>
        public override void Dispose()
        {
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }
    }
}
