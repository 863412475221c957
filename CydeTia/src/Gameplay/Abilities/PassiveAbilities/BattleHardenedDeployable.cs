/*
 * A passive deployable upgrade with no activation costs. It listens to global spawn and death
 * events from the instance built by Clone until Dispose unsubscribes it. Spawns owned by the
 * ability's owner receive SpawnBuff and extra piloting. When such a spawn kills a non-WObject
 * enemy it gains the first rank buff it does not hold yet, so its rank climbs by one step per
 * kill.
 */
using System;
using System.Linq;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs.BaseTypes;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class BattleHardenedDeployable : Ability
    {
        public Buff SpawnBuff;
        public Buff[] RankBuffs;

        public float PilotingDelta;

        public BattleHardenedDeployable(string name, float pilotingDelta, Buff spawnBuff, params Buff[] rankBuffs)
            : base(name, AbilityType.Any, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0)
        {
            PilotingDelta = pilotingDelta;
            SpawnBuff = spawnBuff;
            RankBuffs = rankBuffs;
        }
        protected BattleHardenedDeployable(string name, ushort id, float pilotingDelta, Buff spawnBuff, Buff[] rankBuffs)
            : base(name, AbilityType.Any, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0, 0, id)
        {
            PilotingDelta = pilotingDelta;
            SpawnBuff = spawnBuff;
            RankBuffs = rankBuffs;

            // Cost logic is disabled, and the event hooks below are attached, only in this
            // constructor.
            DoActivationCostLogic = false;

            // The global events keep this instance referenced until Dispose removes the handlers.
            EventManager.OnDeath += OnDeath;
            EventManager.OnSpawn += OnSpawn;
        }

        #region EventHandlers

        public bool OnDeath(Entity dead, Entity killer)
        {
            // The killer must be owned by this ability's owner, the victim must not be a WObject,
            // and the victim's faction must be among the killer's enemies.
            if (killer.UIDofOwner == OwnerUID && dead.GetArchetype() != Archetype.WObject && killer.Faction.EnemyFactions.ContainsGL(dead.Faction.Type, FactionTypeEqualityComparer.Default))
                for (int i = 0; i < RankBuffs.Length; i++)
                {
                    // Takes the first rank buff the killer lacks, and the break stops after one
                    // per kill; a killer holding every rank gains nothing.
                    if (killer.GetNumberOfBuffsByID(RankBuffs[i].ID) == 0)
                    {
                        RankBuffs[i].Apply(killer.UID, killer.UID);
                        break;
                    }
                }

            // Always returns false.
            return false;
        }

        public void OnSpawn(ushort spawnUID)
        {
            Entity spawn = ClientManager.EByID[spawnUID];

            if (spawn.UIDofOwner == OwnerUID)
            {
                SpawnBuff.Apply(spawnUID, spawnUID);
                // The piloting bonus is added to each matching spawn when it appears.
                spawn.Piloting += PilotingDelta;
            }
        }

        #endregion

        #region Cloning Methods

        public override Ability Clone()
        {
            return new BattleHardenedDeployable(Name, ID, PilotingDelta, SpawnBuff, RankBuffs);
        }

        #endregion

        #region Disposal Methods

        public override void Dispose()
        {
            EventManager.OnDeath -= OnDeath;
            EventManager.OnSpawn -= OnSpawn;

 	         base.Dispose();
        }

        #endregion
    }
}
