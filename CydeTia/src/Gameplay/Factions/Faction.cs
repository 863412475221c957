/*
 * Builds one faction: its type, which faction types it treats as enemies and friends, a set of
 * tint colors kept as both Color and Vector4, and a byte ID. The constructor first gathers
 * references to the per-faction projectile and entity collections that ClientManager holds for
 * each enemy and friendly type. It then derives the Vector4 tints, takes the next ID from
 * FactionManager.FactionID and adds itself to FactionManager.Factions. Faction types with no key
 * in ClientManager at gather time are skipped, so the two Update methods must run again once those
 * keys exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Gameplay.Entities;

using CydeTia;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using Vector4 = Microsoft.Xna.Framework.Vector4;

namespace CydeTia.Gameplay.Factions
{
    public class Faction:IComparable<Faction>
    {
        #region Fields
        public FactionType Type;

        /// <summary>
        /// One entry per enemy type found in ClientManager.Entities at the last UpdateEntityLists,
        /// so an index here need not match the same index in EnemyFactions.
        /// </summary>
        public List<List<Entity>> EnemyEntities;
        public List<List<Entity>> FriendlyEntities;

        public List<LinkedList<Projectile>> EnemyProjectiles;
        public List<LinkedList<Projectile>> FriendlyProjectiles;
        public FactionType[] EnemyFactions;
        public FactionType[] FriendlyFactions;

        public Color Tint;
        public Color MapTint;

        public Vector4 TintV4;
        public Vector4 MapTintV4;

        public Color TransparentTint;

        public Color BrightTint;
        public Vector4 BrightTintV4;
        public Color TransparentBrightTint;

        public byte ID;
        #endregion

        public Faction(FactionType faction, FactionType[] enemyFactions, FactionType[] friendlyFactions, Color factionTint, Color brightFactionTint, 
            Color transTint, Color transBrightTint,
            Color mapTint)
        {
            Type = faction;
            EnemyFactions = enemyFactions;
            FriendlyFactions = friendlyFactions;
            // EnemyFactions and FriendlyFactions must be assigned before these two calls, because
            // both loop over those arrays.
            UpdateProjectileLists();
            UpdateEntityLists();

            Tint = factionTint;
            TintV4 = factionTint.ToVector4();
            BrightTint = brightFactionTint;
            BrightTintV4 = brightFactionTint.ToVector4();
            TransparentTint = transTint;
            TransparentBrightTint = transBrightTint;

            MapTint = mapTint;
            MapTintV4 = mapTint.ToVector4();
            // Only the Vector4 form gets a fixed 0.25 alpha; MapTint keeps the alpha that was
            // passed in.
            MapTintV4.W = .25f;


            // Post-increment gives this faction the current counter value and advances the counter
            // for the next faction.
            ID = FactionManager.FactionID++;

            // Every constructed Faction registers here, including one made by Clone.
            FactionManager.Factions.Add(this);
        }

        
        public void UpdateProjectileLists()
        {
            // The lengths only set initial capacity; the final counts drop by one for each type
            // not yet present in ActiveProjectiles.
            EnemyProjectiles = new List<LinkedList<Projectile>>(EnemyFactions.Length);
            FriendlyProjectiles = new List<LinkedList<Projectile>>(FriendlyFactions.Length);

            for (int i = 0; i < EnemyFactions.Length; i++)
            {
                if (ClientManager.ActiveProjectiles.Keys.Contains(EnemyFactions[i]))
                {
                    // Adds a reference to ClientManager's list, so projectiles added to it later
                    // show up here without rebuilding.
                    EnemyProjectiles.Add(ClientManager.ActiveProjectiles[EnemyFactions[i]]);
                }
            }

            for (int i = 0; i < FriendlyFactions.Length; i++)
            {
                if (ClientManager.ActiveProjectiles.Keys.Contains(FriendlyFactions[i]))
                {
                    FriendlyProjectiles.Add(ClientManager.ActiveProjectiles[FriendlyFactions[i]]);
                }
            }
        }

        public void UpdateEntityLists()
        {
            EnemyEntities = new List<List<Entity>>(EnemyFactions.Length);
            FriendlyEntities = new List<List<Entity>>(FriendlyFactions.Length);

            for (int i = 0; i < EnemyFactions.Length; i++)
            {
                if (ClientManager.Entities.Keys.Contains(EnemyFactions[i]))
                {
                    EnemyEntities.Add(ClientManager.Entities[EnemyFactions[i]]);
                }
            }

            for (int i = 0; i < FriendlyFactions.Length; i++)
            {
                if (ClientManager.Entities.Keys.Contains(FriendlyFactions[i]))
                {
                    FriendlyEntities.Add(ClientManager.Entities[FriendlyFactions[i]]);
                }
            }
        }

        private Faction Clone()
        {
            // The arrays are copied, but this goes through the constructor, so the clone gets a
            // new ID and is also added to FactionManager.Factions.
            return new Faction(Type, EnemyFactions.ToArray(), FriendlyFactions.ToArray(), Tint, BrightTint, TransparentTint, TransparentBrightTint, MapTint);
        }

        #region IComparable<Faction> Members

        public int CompareTo(Faction other)
        {
            // Orders by ascending ID; byte operands are promoted to int, so ID 3 against ID 5
            // gives -2 with no overflow.
            return this.ID - other.ID;
        }

        #endregion
    }
}
