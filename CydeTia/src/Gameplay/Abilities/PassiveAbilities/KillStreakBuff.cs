/*
 * Grants buffs to the ability's owner each time that owner kills a manned, non-WObject entity
 * whose faction the owner's faction lists as an enemy. The public constructor turns per-rank Buff
 * arrays into ID arrays and counts how often each ID appears. That count is the most copies of the
 * buff the killer may hold. Clone builds a copy through the protected constructor, which shares
 * those tables and subscribes to EventManager.OnDeath, and Dispose removes that subscription.
 */
using System.Collections.Generic;
using CydeTia.GUI;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class KillStreakBuff : Ability
    {
        public ushort[][] RankBuffs;

        /// <summary>
        /// Per buff ID, how many times it appears across all ranks. For example, ranks {A, A} and
        /// {B} give A:2 and B:1.
        /// </summary>
        protected Dictionary<ushort,ushort> BuffStacks;

        public KillStreakBuff(string name, params Buff[][] rankBuffs)
            : base(name, AbilityType.KillStreakBuff, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
        {
            RankBuffs = new ushort[rankBuffs.Length][];
            for (int i = 0; i < rankBuffs.Length; ++i)
            {
                RankBuffs[i] = new ushort[rankBuffs[i].Length];
                for (int j = 0; j < rankBuffs[i].Length; ++j)
                {
                    RankBuffs[i][j] = rankBuffs[i][j].ID;
                }
            }
            BuffStacks = new Dictionary<ushort, ushort>();
            for (int i = 0; i < RankBuffs.Length; ++i)
            {
                for (int j = 0; j < RankBuffs[i].Length; ++j)
                {
                    if (!BuffStacks.ContainsKey(RankBuffs[i][j]))
                    {
                        BuffStacks.Add(RankBuffs[i][j], 1);
                    }
                    else
                    {
                        ++BuffStacks[RankBuffs[i][j]];
                    }
                }
            }
        }

        protected KillStreakBuff(string name, ushort id, ushort[][] rankBuffs, Dictionary<ushort, ushort> buffStacks)
            : base(name, AbilityType.KillStreakBuff, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0, id)
        {
            RankBuffs = rankBuffs;
            BuffStacks = buffStacks;
            DoActivationCostLogic = false;
            // Only instances built through this constructor listen for deaths; the public
            // constructor never subscribes, and Dispose must run to unsubscribe.
            EventManager.OnDeath += OnDeath;
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            if (killer.UID == OwnerUID &&
                dead.GetArchetype() != Graphics.ThreeDimensional.Models.Archetype.WObject &&
                killer.Faction.EnemyFactions.ContainsGL(dead.Faction.Type, FactionTypeEqualityComparer.Default) &&
                dead.IsManned())
            {
                // Each rank grants at most one buff per kill: the first ID in that rank still
                // under its stack cap. With A:2 and B:1, kills one and two both add A, kill one
                // also adds B, and from kill three on nothing is added.
                for (int i = 0; i < RankBuffs.Length; ++i)
                {
                    for (int j = 0; j < RankBuffs[i].Length; ++j)
                    {
                        if (killer.GetNumberOfBuffsByID(RankBuffs[i][j]) < BuffStacks[RankBuffs[i][j]])
                        {
                            // The buff is applied with float.MaxValue as its duration and counts
                            // toward the cap while it stays on the killer.
                            BuffManager.Buffs[RankBuffs[i][j]].Apply(killer.UID, killer.UID, float.MaxValue, 0f, 0f);
                            break;
                        }
                    }
                }
            }
            return false;
        }
        
        public override Ability Clone()
        {
            return new KillStreakBuff(Name, ID, RankBuffs, BuffStacks);
        }

        public override void Dispose()
        {
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }
    }
}
