/*
 * Spawns a random number of world objects built from one WObjectData, with the count range growing
 * each time the action runs. Before each spawn, DoActionLocal recomputes MinSpawned and MaxSpawned
 * from the base values, NumActivations and NumSpawnDelta, and afterwards counts the activation.
 * GetNumEntities then picks the count and GetSpawnLocations scatters the points. A static
 * LoadAssets flag raised by Clone makes the next constructor preload the data's models.
 */
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Networking;
using CydeTia.Gameplay.Factions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AWObject : ASpawnAIEntity
    {
        private const float MaxSpeedDefault = 20.0f;

        static bool LoadAssets;

        public WObjectData Data;

        /// <summary>
        /// The base counts are kept apart from MinSpawned and MaxSpawned so that growth in
        /// DoActionLocal is measured from the constructor's values rather than compounding.
        /// </summary>
        private byte BaseMinSpawned;
        public byte MinSpawned;
        private byte BaseMaxSpawned;
        public byte MaxSpawned;

        /// <summary>
        /// Extra objects per activation, added to both bounds.
        /// </summary>
        public float NumSpawnDelta;
        public ushort NumActivations;

        public AWObject(string spawnName, ETargets spawnRelativeTo, Vector2 spawnLocation, WObjectData data,
            float spawnRadius = 0f, byte minSpawned = 1, byte maxSpawned = 1) :
            base(spawnName, spawnRelativeTo, spawnLocation, EntityManager.WObject, FactionType.FreeLancers,
            true, 1, data.Priority, MathUtil.Epsilon, 0f, 0.5f, 0.5f, 1f, maxSpawned, spawnRadius, 0f, 0, null, null)
        {
            Data = data;
            BaseMinSpawned = minSpawned;
            MinSpawned = minSpawned;
            BaseMaxSpawned = maxSpawned;
            MaxSpawned = maxSpawned;
            if (LoadAssets)
            {
                if (data.ModelNames != null)
                {
                    for (int i = 0; i < data.ModelNames.Length; i++)
                    {
                        SimpleModelManager.GetModelByName(data.ModelNames[i]);
                    }
                }
                LoadAssets = false;
            }
        }

        public override void DoActionLocal()
        {
            // Example: with bases 1 and 3, delta 0.5 and two earlier activations, the bounds
            // become 1 + 1.0 = 2 and 3 + 1.0 = 4. Fractions are cut off by the byte cast.
            MinSpawned = (byte)(BaseMinSpawned + (NumActivations * NumSpawnDelta));
            MaxSpawned = (byte)(BaseMaxSpawned + (NumActivations * NumSpawnDelta));
            base.DoActionLocal();
            IncrementNumActivations();
        }

        protected virtual void IncrementNumActivations()
        {
            NumActivations++;
        }

        protected override Entity DoUniqueSpawnLogic()
        {
            WObject entity = EntityManager.GetLocalEntityByID(EntityManager.WObject.ID) as WObject;
            entity.SetData(Data, true);
            return entity;
        }

        protected override byte GetNumEntities()
        {
            // Next excludes its upper bound, so MaxSpawned + 1 makes MaxSpawned reachable: bounds
            // 2 and 4 yield 2, 3 or 4.
            return (byte)MissionManager.Rand.Next(MinSpawned, MaxSpawned + 1);
        }

        protected override Vector2[] GetSpawnLocations(Vector2 center)
        {
            Vector2[] array = new Vector2[NumEntities];
            for (int i = 0; i < array.Length; i++)
            {
                // Each point is offset separately on x and y within ±SpawnRadius, so the points
                // fill a square rather than a circle. A radius of 0 puts every object at center.
                array[i] = center + new Vector2(MathHelper.Lerp(-SpawnRadius, SpawnRadius, (float)MissionManager.Rand.NextDouble()),
                    MathHelper.Lerp(-SpawnRadius, SpawnRadius, (float)MissionManager.Rand.NextDouble()));
            }
            return array;
        }

        public override void FinishedOnJoinLogic()
        {
            // Counts an activation on this path, as DoActionLocal does, so the spawn range grows
            // in step.
            NumActivations++;
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();
            // An activation read from a packet also counts, matching the increment after a local
            // run.
            NumActivations++;
        }

        public override EventAction Clone()
        {
            // The copy takes the current, possibly grown, MinSpawned and MaxSpawned as its base
            // values and starts with NumActivations at 0.
            LoadAssets = true;
            return new AWObject(Name, SpawnRelativeTo, SpawnLocation, Data, SpawnRadius, MinSpawned, MaxSpawned)
            {
                NumSpawnDelta = NumSpawnDelta,
                MaxEntityClamp = MaxEntityClamp,
                MaxEntityTarget = MaxEntityTarget
            };
        }

        public override string ToString()
        {
            return "[AWObject] - SpawnRelative: " + ETargets.ToString(SpawnRelativeTo) + ", Location: " + SpawnLocation + ", Data: "
                + Data.DisplayName + ", MinSpawned: " + MinSpawned + ", MaxSpawned: " + MaxSpawned;
        }
    }
}
