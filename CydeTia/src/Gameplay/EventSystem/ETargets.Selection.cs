/*
 * Selects entity UIDs for the event system by matching entities against criteria such as faction,
 * archetype, rank, entity ID, local player, spawn membership or a custom predicate. The first
 * GetTargets call scans every entity in ClientManager.Entities into MasterTargetUIDs. It also
 * subscribes to EventManager's add, remove and spawn events, and those handlers keep that list
 * current afterwards. Each GetTargets call copies qualifying master UIDs into TargetUIDs and then
 * narrows them with the nearest-to, refine and exclude steps, two of which query other ETargets
 * instances. TargetUIDs is one shared list that the query methods rebuild, and WriteTargets and
 * ReadTargets carry it over the network.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CydeTia.Gameplay.EventSystem
{
    public partial class ETargets
    {
        /// <summary>
        /// Chooses how CheckValid combines criteria. When true, every criterion that is set must
        /// pass, so an instance with no criteria set accepts every entity. When false, one matching
        /// criterion is enough, so an instance with none set accepts nothing.
        /// </summary>
        public bool RequiresAllFlags;
        public bool TargetPlayer;
        public string TargetSpawn;
        public FactionType[] Factions;
        public Archetype[] Archetypes;
        public ushort[] EntityIDs;
        public byte[] Ranks;

        /// <summary>
        /// Stays null until the first GetTargets call, which uses null as its signal to build the
        /// list and subscribe to events. Dispose sets it back to null.
        /// </summary>
        public List<ushort> MasterTargetUIDs;
        /// <summary>
        /// Rebuilt in place by every GetTargets call, so a caller holding the returned list sees it
        /// change on the next query.
        /// </summary>
        public List<ushort> TargetUIDs;

        public ConditionCheckDelegate<Entity> SpecialCase;
        public bool CanTargetPendingRemoval;
        public ETargets GetNearestTo;
        /// <summary>
        /// Passed as mustBeLive when GetNearestLogic queries GetNearestTo, so by default only live
        /// reference entities set the centre point.
        /// </summary>
        public bool NearestMustBeLive = true;
        /// <summary>
        /// float.MaxValue is a sentinel: GetNearestLogic then keeps only the single closest target.
        /// Any other value keeps every target within that radius.
        /// </summary>
        public float DistanceThreshold = float.MaxValue;
        public ToFloatDelegate<Entity> RefineLogic;
        /// <summary>
        /// Acts as a floor for DoRefineLogic. If it is higher than every score, all targets are
        /// removed.
        /// </summary>
        public float RefineThreshold = float.MinValue;
        public bool RefineToOne;
        public ETargets Exclude;
        public string Name = "N/A";
        public bool CheckValidSmart;
        
        /// <summary>
        /// For player target only
        /// </summary>
        public ETargets(bool targetPlayer){ ConstuctorHelper(false, true, null, null); }

        /// <summary>
        /// For spawn point target only
        /// </summary>
        public ETargets(string targetSpawn) { ConstuctorHelper(false, false, targetSpawn, null); }

        public ETargets(ConditionCheckDelegate<Entity> specialCase) { ConstuctorHelper(false, false, null, specialCase); }

        /// <summary>
        /// Default
        /// </summary>
        public ETargets(bool requiresAllFlags = false, bool targetPlayer = false, string targetSpawn = null, ConditionCheckDelegate<Entity> specialCase = null,
            FactionType[] factions = null, Archetype[] archetypes = null, ushort[] entityIDs = null, byte[] ranks = null)
        {
            // Runs first so that TargetUIDs exists and the flag fields are set before the optional
            // criteria arrays are stored.
            this.ConstuctorHelper(requiresAllFlags, targetPlayer, targetSpawn, specialCase);

            Factions = factions;
            Archetypes = archetypes;
            EntityIDs = entityIDs;
            Ranks = ranks;

        }
        /// <summary>
        /// Used by all constructors
        /// </summary>
        void ConstuctorHelper(bool requiresAllFlags, bool targetPlayer, string targetSpawn, ConditionCheckDelegate<Entity> specialCase)
        {
            this.RequiresAllFlags = requiresAllFlags;
            this.TargetPlayer = targetPlayer;
            this.TargetSpawn = targetSpawn;
            SpecialCase = specialCase;

            // Created here so ReadTargets, WriteTargets and ClearAllButFirstTarget can use the
            // list before any GetTargets call. MasterTargetUIDs is left null so the first
            // GetTargets call still builds it.
            TargetUIDs = new List<ushort>();
        }
        /// <summary>
        /// Get the target as needed
        /// </summary>
        public List<ushort> GetTargets(bool mustBeLive = false)
        {
            Entity e;

            #region Target generation
            // if none already created, we need to identify our master target list
            if (MasterTargetUIDs == null)
            {
                MasterTargetUIDs = new List<ushort>();
                TargetUIDs = new List<ushort>();
                

                // run through all entities to identify targets
                foreach (FactionType f in ClientManager.Entities.Keys)
                {
                    List<Entity> unitsFactions = ClientManager.Entities[f] ;
                    for (int i = 0; i < unitsFactions.Count; i++)
                    {
                        e = ClientManager.Entities[f][i];
                        // With addToMasterList true, CheckValid skips its CheckValidSmart branch
                        // and adds matching UIDs straight to MasterTargetUIDs.
                        this.CheckValid(e, true);
                    }
                }

                // we'll need to remove and add entities later
                EventManager.OnEntityAdded += OnEntityAdd;
                EventManager.OnEntityRemoved += OnEntityRemove;
                EventManager.OnSpawnAction += OnSpawnEvent;
                EventManager.OnSpawn += OnSpawn;
                // Subscribing only after the scan means the handlers add entities created later.
                // OnEntityAdd skips UIDs that the scan already recorded.
                EventManager.ActiveETargets.Add(this);
            }
            #endregion

            // Results from the previous call are discarded. Only MasterTargetUIDs persists between
            // calls.
            TargetUIDs.Clear();

            /// for each master target, check if it passes 
            /// the necessary conditions to be returned in 
            /// list of current targets
            for(int i=0; i < MasterTargetUIDs.Count; i++)
            {
                // OnEntityRemove drops removed UIDs from the master list, so each UID looked up
                // here should still belong to a tracked entity.
                e = ClientManager.EByID[MasterTargetUIDs[i]];

                // check if pending remove
                if (!e.IsPendingRemoval() || this.CanTargetPendingRemoval)
                {
                    // check if need to be alive
                    if (!mustBeLive || e.Live != 0)
                    {
                        // An entity passes when it is not pending removal, or when
                        // CanTargetPendingRemoval allows it. If mustBeLive is set, Live must also
                        // be non-zero.
                        TargetUIDs.Add(this.MasterTargetUIDs[i]);
                    }
                }
            }

            // handles extras
            GetNearestLogic();
            DoRefineLogic();
            DoExcludeLogic();

            return TargetUIDs;
        }
        /// <summary>
        /// Tests one entity against the criteria. With addToMasterList set, it also records a match
        /// in MasterTargetUIDs.
        /// </summary>
        public bool CheckValid(Entity entity, bool addToMasterList = false)
        {
            if (entity == null)
            { return false; }

            // In smart mode, a plain validity check returns membership in the fully filtered
            // GetTargets result instead of testing the raw criteria. The filtered result includes
            // the nearest, refine and exclude steps, and it overwrites TargetUIDs.
            if (!addToMasterList && this.CheckValidSmart)
            {
                this.GetTargets();
                return TargetUIDs.Contains(entity.UID);
            }
            

            if (this.RequiresAllFlags)
            {
                if (TargetPlayer && !IsLocalPlayer(entity))
                { return false; }

                if (this.TargetSpawn != null && !this.CheckSpawnUID(entity.UID))
                { return false; }

                if (Factions != null && !Factions.ContainsGL(entity.Faction.Type, FactionTypeEqualityComparer.Default))
                { return false; }

                if (Archetypes != null && !Archetypes.ContainsGL(entity.GetHull().Archetype, ArchetypeEqualityComparer.Default))
                { return false; }

                if (Ranks != null && !Ranks.Contains(entity.GetRank()))
                { return false; }

                if (EntityIDs != null && !EntityIDs.Contains(entity.ID))
                { return false; }

                if (SpecialCase != null && !SpecialCase(entity))
                { return false; }

                if (addToMasterList)
                { MasterTargetUIDs.Add(entity.UID); }

                return true;
            }
            else
            {
                // Any-match mode: the checks run in a fixed order, and the first one that matches
                // records the UID and returns.
                if (Factions != null && Factions.ContainsGL(entity.Faction.Type, FactionTypeEqualityComparer.Default))
                {
                    if (addToMasterList)
                    { MasterTargetUIDs.Add(entity.UID); }
                    return true;
                }

                if (Archetypes != null && Archetypes.ContainsGL(entity.GetHull().Archetype, ArchetypeEqualityComparer.Default))
                {
                    if (addToMasterList)
                    { MasterTargetUIDs.Add(entity.UID); }
                    return true;
                }

                if (Ranks != null && Ranks.Contains(entity.GetRank()))
                {
                    if (addToMasterList)
                    { MasterTargetUIDs.Add(entity.UID); }
                    return true;
                }

                if (EntityIDs != null && EntityIDs.Contains(entity.ID))
                {
                    if (addToMasterList)
                    { MasterTargetUIDs.Add(entity.UID); }
                    return true;
                }

                if (TargetPlayer && IsLocalPlayer(entity))
                {
                    if (addToMasterList)
                    { MasterTargetUIDs.Add(entity.UID); }
                    return true;
                }

                // No TargetSpawn guard is needed here, because CheckSpawnUID returns false when
                // TargetSpawn is null.
                if (this.CheckSpawnUID(entity.UID))
                {
                    if (addToMasterList)
                    { MasterTargetUIDs.Add(entity.UID); }
                    return true;
                }

                if (SpecialCase != null && SpecialCase(entity))
                {
                    if (addToMasterList)
                    { MasterTargetUIDs.Add(entity.UID); }
                    return true;
                }

                return false;
            }
        }
        bool CheckSpawnUID(ushort uid)
        {
            // True only if a spawn name is set, EventManager.SpawnEventUIDs has an entry under
            // that name, and that entry's collection contains the UID.
            return this.TargetSpawn != null && EventManager.SpawnEventUIDs.Keys.Contains(this.TargetSpawn) && EventManager.SpawnEventUIDs[this.TargetSpawn].Contains(uid);
        }
        
        /// <summary>
        /// Keeps only the targets that share the highest RefineLogic score, with RefineThreshold as
        /// a floor. For example, scores 2, 5 and 5 with the default floor give a maximum of 5, so
        /// both 5s stay. With RefineToOne set, only the first of them stays. With a floor of 7, no
        /// target stays.
        /// </summary>
        void DoRefineLogic()
        {
            if (this.RefineLogic != null)
            {
                float check = this.RefineThreshold;
                
                // find the highest
                for (int i = 0; i < this.TargetUIDs.Count; i++)
                {
                    check = Math.Max(check, this.RefineLogic(ClientManager.EByID[this.TargetUIDs[i]]));
                }

                // erase all below the highest
                for (int i = this.TargetUIDs.Count - 1; i >= 0; i--)
                {
                    // RefineLogic is called again here, so each target is scored twice. The loop
                    // runs backwards so that RemoveAt does not shift indices it has yet to visit.
                    if (this.RefineLogic(ClientManager.EByID[this.TargetUIDs[i]]) < check)
                    { TargetUIDs.RemoveAt(i); }
                }

                // leave only one
                if (this.RefineToOne)
                {
                    for (int i = TargetUIDs.Count - 1; i > 0; i--)
                    { TargetUIDs.RemoveAt(i); }
                }
            }
        }
        void DoExcludeLogic()
        {

            if (Exclude != null && TargetUIDs.Count > 0)
            {
                // The exclusion list is built with mustBeLive set, so only live entities from
                // Exclude are removed. List.Remove removes only the first matching occurrence.
                Exclude.GetTargets(true);
                for (int i = 0; i < Exclude.TargetUIDs.Count; i++)
                {
                    TargetUIDs.Remove(Exclude.TargetUIDs[i]);
                }
            }
        }

        /// <summary>
        /// Gets the first target from the target list
        /// also gathers the list of current targets
        /// </summary>
        public Entity GetFirstValidTarget(bool mustBeLive = false)
        {
            GetTargets(mustBeLive);

            if (TargetUIDs.Count > 0)
            {
                // Returns the first UID left after every filtering step, not necessarily the first
                // entity that matched.
                return (ClientManager.EByID[TargetUIDs[0]]);
            }

            return null;
        }

        public void WriteTargets(BinaryWriter writer)
        {
            // The count is sent as a single byte and is followed by one ushort per UID, so at
            // most 255 UIDs are sent. ReadTargets must read in the same order.
            int count = Math.Min(TargetUIDs.Count, byte.MaxValue);
            writer.Write((byte)count);

            for (int i = 0; i < count; i++)
            { writer.Write(TargetUIDs[i]); }
        }
        public void ReadTargets()
        {
            // Reads the layout that WriteTargets produces: a count byte followed by that many
            // ushort UIDs. The received list replaces the current one.
            byte len = NetManager.Reader.ReadByte();

            if (TargetUIDs == null)
            { TargetUIDs = new List<ushort>(len); }
            else
            { TargetUIDs.Clear(); }
            
            for (int i = 0; i < len; i++)
            {
                TargetUIDs.Add(NetManager.Reader.ReadUInt16());
            }
        }
        static bool IsLocalPlayer(Entity entity)
        { return entity.IsLocal == 1 && entity.IsPlayerControlled; }

        /// <summary>
        /// Removes entries from the end down to index 1, leaving only index 0. An empty list is
        /// left unchanged.
        /// </summary>
        public void ClearAllButFirstTarget()
        {
            for (int i = this.TargetUIDs.Count - 1; i > 0; i--)
            {
                this.TargetUIDs.RemoveAt(i);
            }
        }
        /// <summary>
        /// Narrows TargetUIDs relative to the average 2D position of GetNearestTo's targets. For
        /// example, with references at (0,0) and (4,0) the centre is (2,0). A DistanceThreshold of
        /// 3 becomes the squared limit 9, so a target at (2,4) with squared distance 16 is removed.
        /// </summary>
        public void GetNearestLogic()
        {
            if (TargetUIDs.Count > 0 && this.GetNearestTo != null)
            {
                // get the list of targets we check against.
                this.GetNearestTo.GetTargets(this.NearestMustBeLive);
                // If GetNearestTo yields no targets, there is no centre to measure from, so
                // TargetUIDs is left unchanged.
                if (this.GetNearestTo.TargetUIDs.Count > 0)
                {
                    // calculate avg position of Target we are checking against (nearest)
                    Vector2 check = new Vector2();
                    Entity temp;
                    for (int j = 0; j < this.GetNearestTo.TargetUIDs.Count; j++)
                    {
                        temp = ClientManager.EByID[this.GetNearestTo.TargetUIDs[j]];
                        check.X += temp.Position2D.X;
                        check.Y += temp.Position2D.Y;
                    }
                    check.X /= this.GetNearestTo.TargetUIDs.Count;
                    check.Y /= this.GetNearestTo.TargetUIDs.Count;

                    // Distances are compared squared, so no square root is needed. The threshold
                    // is squared only when it is a real radius, because squaring float.MaxValue
                    // would overflow.
                    float dist = this.DistanceThreshold == float.MaxValue ? float.MaxValue : this.DistanceThreshold * this.DistanceThreshold;
                    float currdist;
                    Vector2 distRes = new Vector2();
                    ushort closest = 0;

                    // find the closest to that position
                    for (int i = this.TargetUIDs.Count - 1; i >= 0; i--)
                    {
                        temp = ClientManager.EByID[TargetUIDs[i]];
                        distRes.X = temp.Position2D.X - check.X;
                        distRes.Y = temp.Position2D.Y - check.Y;
                        currdist = distRes.X * distRes.X + distRes.Y * distRes.Y;
                        // The loop runs from the last index down and uses <=, so when distances
                        // tie in nearest-only mode, the target at the lower index wins.
                        if (currdist <= dist)
                        {
                            if (this.DistanceThreshold == float.MaxValue)
                            { dist = currdist; }
                            closest = temp.UID;
                        }
                        else if (this.DistanceThreshold != float.MaxValue)
                        { TargetUIDs.RemoveAt(i); }
                    }

                    if (this.DistanceThreshold == float.MaxValue)
                    {
                        // Nearest-only mode replaces the whole list with the single closest UID.
                        this.TargetUIDs.Clear();
                        this.TargetUIDs.Add(closest);
                    }

                }
            }
        }

        /// <summary>
        /// Uses a strict &lt; comparison, so the first target at the smallest distance wins.
        /// Returns 0 when GetTargets leaves no targets.
        /// </summary>
        public ushort GetNearestToPoint(Vector2 position, bool mustBeAlive = true)
        {
            ushort result = 0;
            this.GetTargets(mustBeAlive);

            Entity temp;
            Vector2 distRes = new Vector2();
            float currdist;
            float dist = float.MaxValue;
            for (int i = 0; i < this.TargetUIDs.Count; i++)
            {
                temp = ClientManager.EByID[TargetUIDs[i]];
                distRes.X = temp.Position2D.X - position.X;
                distRes.Y = temp.Position2D.Y - position.Y;
                currdist = distRes.X * distRes.X + distRes.Y * distRes.Y;
                if (currdist < dist)
                {
                    dist = currdist;
                    result = temp.UID;
                }
            }

            return result;
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Handles a null instance by returning "N/A", the same text as the default Name.
        /// </summary>
        public static string ToString(ETargets t)
        {
            if (t == null)
            { return "N/A"; }
            return t.ToString();
        }

        /// <summary>
        /// Assigns names in TargetUIDs order. Any surplus names or surplus targets are ignored
        /// because the loop stops at the shorter of the two.
        /// </summary>
        public void SetNames(params string[] names)
        {
            this.GetTargets();

            int max = Math.Min(names.Length, this.TargetUIDs.Count);
            for (int i = 0; i < max; i++)
            { ClientManager.EByID[this.TargetUIDs[i]].Name = names[i]; }
        }
        public void EffectAllTargets(InstanceMethod<Entity> effect, bool mustBeLive = true)
        {
            this.GetTargets(mustBeLive);
            for (int i = 0; i < this.TargetUIDs.Count; i++)
            {
                effect(ClientManager.EByID[this.TargetUIDs[i]]);
            }
        }
        /// <summary>
        /// Counts what remains after all of GetTargets' steps with mustBeLive set, so the nearest,
        /// refine and exclude settings also reduce this number.
        /// </summary>
        public int GetNumberLiving()
        {
            this.GetTargets(true);

            return this.TargetUIDs.Count;
        }
        #region Event Handling
        public void OnEntityAdd(ushort uid)
        {
            // Skips UIDs that are already in the master list, so the list never gains duplicates.
            // Also skips UIDs that ClientManager.EByID does not know.
            if (!MasterTargetUIDs.Contains(uid) && ClientManager.EByID.ContainsKey(uid))
            {
                CheckValid(ClientManager.EByID[uid], true);
            }
        }
        public void OnEntityRemove(ushort uid)
        {
            if (MasterTargetUIDs.Contains(uid))
            {
                MasterTargetUIDs.Remove(uid);
            }
        }
        /// <summary>
        /// The spawn name is not used. Each spawned UID is checked the same way as a newly added
        /// entity.
        /// </summary>
        public void OnSpawnEvent(string spawnName, List<ushort> spawnUIDs)
        {
            for (int i = 0; i < spawnUIDs.Count; i++)
            {
                OnEntityAdd(spawnUIDs[i]);
            }
        }
        /// <summary>
        /// Removing the UID and adding it again re-evaluates the entity. An entity that no longer
        /// matches, for example after its spawn membership changes, drops out of the master list.
        /// </summary>
        public void OnSpawn(ushort uid)
        {
            OnEntityRemove(uid);
            OnEntityAdd(uid);
        }
        #endregion

        /// <summary>
        /// make sure to dispose of ETargets after use
        /// </summary>
        public void Dispose()
        {
            // With both lists null, a later GetTargets call would build them again and subscribe
            // to the events again.
            this.TargetUIDs = null;
            this.MasterTargetUIDs = null;

            #region Event unsubscribe
            EventManager.OnEntityAdded -= OnEntityAdd;
            EventManager.OnEntityRemoved -= OnEntityRemove;
            EventManager.OnSpawnAction -= OnSpawnEvent;
            EventManager.OnSpawn -= OnSpawn;
            #endregion
        }
    }
}
