using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Represents a grouping of different Entities
    /// </summary>
    public partial class ETargets
    {
        /// <summary>
        /// Height of a lane in the arena layout. No selector in this file reads it.
        /// </summary>
        private const float MOBALaneHeight = 1250;

        /// <summary>
        /// A tether pole is a Drone with isTetherPole set. Any other entity type fails the test
        /// before the cast, so the cast cannot throw here.
        /// </summary>
        public static ConditionCheckDelegate<Entity> IsTetherPole = delegate(Entity entity)
        {
            return entity is Drone && ((Drone)entity).isTetherPole;
        };
        /// <summary>
        /// A trailer is a Drone with OutskirtsTrailer set. It is combined with IsTetherPole as the
        /// Exclude of many world-object selectors below.
        /// </summary>
        public static ConditionCheckDelegate<Entity> IsTrailer = delegate(Entity entity)
        {
            return entity is Drone && ((Drone)entity).OutskirtsTrailer;
        };

        /// <summary>
        /// Every faction enum value listed here is a fighting side; Other and Swarm are absent, so
        /// world objects and swarm units never match. The constant score gives all candidates the
        /// same value, so refinement cannot rank one above another.
        /// </summary>
        public static ETargets All = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR, FactionType.Runners, FactionType.Player }, RefineLogic = delegate { return -1; }
        };

        /// <summary>
        /// The host is the entity owned by owner ID 1 that is not player-faction and not pending
        /// removal. The test checks pending removal itself, so this selector skips dying entities
        /// whatever CanTargetPendingRemoval holds.
        /// </summary>
        public static ETargets Host = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.OwnerID == 1 && e.Faction != FactionType.Player && e.Pendingremoval == false; }
        };
        public static ETargets Players = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = delegate { return -1; }
        };
        /// <summary>
        /// Uses the shared 5000 ms creation-time refiner, the same one the other "Recent" selectors
        /// use. BossRecentlySpawned and MegaTurretRecentlySpawned use 2500 ms instead.
        /// </summary>
        public static ETargets PlayersRecent = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = entityTimeRefine(5000L)
        };
        /// <summary>
        /// Unmanned entities and empty seats score 0, so a manned player with zero kills ties with
        /// an unmanned one.
        /// </summary>
        public static ETargets PlayerWithHighestKills = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = delegate(Entity e) { if (e is IMannable && ((IMannable)e).Occupant != null) { return ((IMannable)e).Occupant.Kills; } else return 0; }, RefineToOne = true
        };
        /// <summary>
        /// The cast to IMannable has no type check, so every player-faction candidate must
        /// implement IMannable or this throws. A new ace scores 0 and everyone else scores -1.
        /// RefineToOne is false, so the refinement is not narrowed to a single entity.
        /// </summary>
        public static ETargets PlayerAce = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = (entity) => { return ((IMannable)entity).NewAce ? 0 : -1; }, RefineToOne = false
        };
        /// <summary>
        /// Scores by the occupant's StructuresDestroyed. Unmanned entities and entities with no
        /// occupant score 0.
        /// </summary>
        public static ETargets PlayerWithHighestStructuresDestroyed = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = delegate(Entity e) { if (e is IMannable && ((IMannable)e).Occupant != null) { return ((IMannable)e).Occupant.StructuresDestroyed; } else return 0; }, RefineToOne = true
        };
        /// <summary>
        /// Scores by the occupant's ObjectsDestroyed. Unmanned entities score 0.
        /// </summary>
        public static ETargets PlayerWithHighestObjectsDestroyed = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = delegate(Entity e) { if (e is IMannable && ((IMannable)e).Occupant != null) { return ((IMannable)e).Occupant.ObjectsDestroyed; } else return 0; }, RefineToOne = true
        };
        /// <summary>
        /// Scores by the occupant's HealthRepaired. Unmanned entities score 0.
        /// </summary>
        public static ETargets PlayerWithHighestHealing = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = delegate(Entity e) { if (e is IMannable && ((IMannable)e).Occupant != null) { return ((IMannable)e).Occupant.HealthRepaired; } else return 0; }, RefineToOne = true
        };
        /// <summary>
        /// Scores by the occupant's DamageDealt. Unmanned entities score 0.
        /// </summary>
        public static ETargets PlayerWithHighestDamageDealt = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, RefineLogic = delegate(Entity e) { if (e is IMannable && ((IMannable)e).Occupant != null) { return ((IMannable)e).Occupant.DamageDealt; } else return 0; }, RefineToOne = true
        };
        public static ETargets CIRPlayerLike = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR, FactionType.Player }, RefineLogic = delegate { return -1; }
        };
        public static ETargets RunnerPlayerLike = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners, FactionType.Player }, RefineLogic = delegate { return -1; }
        };
        public static ETargets CIRPlayerLikeRecent = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR, FactionType.Player }, RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets RunnerPlayerLikeRecent = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners, FactionType.Player }, RefineLogic = entityTimeRefine(5000L)
        };
        /// <summary>
        /// Matches entity ID 0 alone, with no faction or archetype filter. Several hub selectors
        /// below use the same ID, so this filter alone does not single out one kind of entity.
        /// </summary>
        public static ETargets Replacement = new ETargets()
        {
            EntityIDs = new ushort[] { 0 }
        };
        /// <summary>
        /// The pet archetype list is repeated in PlayerPetRecentlySpawned. Keep the two lists in
        /// step when either one changes.
        /// </summary>
        public static ETargets PlayerPets = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player },
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.Racer, Archetype.Messenger, Archetype.ThePrototypePaw, Archetype.PawPaw }, RefineLogic = delegate { return -1; }
        };
        public static ETargets PlayerPetRecentlySpawned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player },
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.Racer, Archetype.Messenger, Archetype.ThePrototypePaw, Archetype.PawPaw }, RefineLogic = entityTimeRefine(5000L)
        };
        /// <summary>
        /// Compares the owner with Game.Me, so the result depends on which machine evaluates it.
        /// </summary>
        public static ETargets LocalPlayer = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player }, SpecialCase = delegate(Entity e) { return e.OwnerID == Game.Me; }
        };
        /// <summary>
        /// OwnerID + 1 keeps the score above zero for owner 0. For example, owner 0 scores 1 and
        /// owner 3 scores 4, so higher owner IDs rank higher. An occupied seat whose occupant is
        /// not the local player qualifies, whatever the faction.
        /// </summary>
        public static ETargets NonLocalPlayerManned = new ETargets()
        {
            RefineLogic = delegate (Entity e) { return e.OwnerID + 1; }, SpecialCase = delegate (Entity e) { return e is IMannable && ((IMannable)e).Occupant != null && ((IMannable)e).Occupant.ID != Game.Me; }
        };
        
        public static ETargets NonHost = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.OwnerID != 1; }
        };
        /// <summary>
        /// Entities that are not IMannable always pass. Mannable ones pass only when someone is
        /// seated.
        /// </summary>
        public static ETargets NonHostManned = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.OwnerID != 1 && ((e is IMannable) == false || ((IMannable)e).Occupant != null); }
        };
        public static ETargets NonSuperEntity = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.Archetype != Archetype.CIRSuperEntity && e.Archetype != Archetype.RunnerSuperEntity; }
        };
        /// <summary>
        /// A non-Ship passes on owner and archetype alone. A Ship must also have a non-null
        /// AttackTarget.
        /// </summary>
        public static ETargets NonHostNonSuperEntityEnemy = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.OwnerID != 1 && e.Archetype != Archetype.CIRSuperEntity && e.Archetype != Archetype.RunnerSuperEntity && ((e is Ship) == false || ((Ship)e).AttackTarget != null); }
        };

        /// <summary>
        /// This combines entity ID 7 with both super-entity archetypes. CanTargetPendingRemoval
        /// lets a dying super entity still match.
        /// </summary>
        public static ETargets SuperEntity = new ETargets()
        {
            RefineLogic = delegate { return -1; },
            Archetypes = new[] { Archetype.CIRSuperEntity, Archetype.RunnerSuperEntity },
            EntityIDs = new ushort[] { 7 },
            CanTargetPendingRemoval = true
        };
        /// <summary>
        /// Reads Players, which is declared above. Static field initializers run in textual order,
        /// so a selector referenced here must already be built.
        /// </summary>
        public static ETargets SuperEntityNearestHost = new ETargets()
        {
            RefineLogic = delegate { return -1; },
            Archetypes = new[] { Archetype.CIRSuperEntity, Archetype.RunnerSuperEntity },
            EntityIDs = new ushort[] { 7 },
            GetNearestTo = Players,
            RefineToOne = true
        };

        public static ETargets Object = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = delegate { return -1; } };
        /// <summary>
        /// Exclude drops tether poles and trailers from the Other-faction objects. Object above
        /// keeps them.
        /// </summary>
        public static ETargets WObject = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = delegate { return -1; }, Exclude = ETargets.IsTetherPole + ETargets.IsTrailer };
        public static ETargets WObjectRecentlySpawned = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = entityTimeRefine(5000L), Exclude = ETargets.IsTetherPole + ETargets.IsTrailer };
        /// <summary>
        /// 1 - X grows as X shrinks. For example, X = 0.2 gives 0.8 and X = 0.9 gives 0.1, so the
        /// leftmost object scores highest.
        /// </summary>
        public static ETargets WObjectLeftMost = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = (entity) => { return 1 - entity.Position.X; }, RefineToOne = true, Exclude = ETargets.IsTetherPole + ETargets.IsTrailer };
        /// <summary>
        /// A positive score means the object lies left of the host. For example, host X 500 and
        /// object X 300 give 200, while an object to the right scores negative.
        /// </summary>
        public static ETargets WObjectsLeftOfHost = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = (e) => { return Game.Host.X - e.Position.X; }, RefineToOne = false, Exclude = ETargets.IsTetherPole + ETargets.IsTrailer };
        /// <summary>
        /// The score is the vertical distance from the host. For example, host Y 400 and object Y
        /// 250 give 150, whichever side it is on.
        /// </summary>
        public static ETargets WObjectsVerticallyAway = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = (e) => { return Math.Abs(e.Position.Y - Game.Host.Y); }, RefineToOne = false, Exclude = ETargets.IsTetherPole + ETargets.IsTrailer };
        /// <summary>
        /// 1 - Y favours small Y. For example, Y = 0.1 gives 0.9.
        /// </summary>
        public static ETargets BottomObject = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = (entity) => { return 1 - entity.Position.Y; }, RefineToOne = true, Exclude = ETargets.IsTetherPole + ETargets.IsTrailer };
        public static ETargets TopObject = new ETargets() { Factions = new FactionType[] { FactionType.Other }, RefineLogic = (entity) => { return entity.Position.Y; }, RefineToOne = true, Exclude = ETargets.IsTetherPole + ETargets.IsTrailer };
        /// <summary>
        /// This test keeps objects with Y above 0.5. An object at exactly 0.5 fails.
        /// </summary>
        public static ETargets NonBottomObject = new ETargets() { Factions = new FactionType[] { FactionType.Other }, SpecialCase = (entity) => { return entity.Position.Y > .5f; } };
        public static ETargets NonObject = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.Faction != FactionType.Other; }
        };
        /// <summary>
        /// Entity ID 4 and the two crate archetypes both apply. CanTargetPendingRemoval lets a
        /// crate that is being removed still match.
        /// </summary>
        public static ETargets Crate = new ETargets()
        {
            Archetypes = new[] { Archetype.Crate, Archetype.PCrate },
            EntityIDs = new ushort[] { 4 },
            CanTargetPendingRemoval = true
        };
        public static ETargets PerliteCrate = new ETargets()
        {
            Archetypes = new[] { Archetype.PCrate },
            CanTargetPendingRemoval = true
        };
        public static ETargets Mugin = new ETargets()
        {
            Archetypes = new[] { Archetype.Mugin }
        };
        public static ETargets Zarix = new ETargets()
        {
            Archetypes = new[] { Archetype.Zarix }
        };
        public static ETargets KingKruegler = new ETargets()
        {
            Archetypes = new[] { Archetype.KingKruegler }
        };
        public static ETargets Arena = new ETargets()
        {
            Archetypes = new[] { Archetype.Arena }
        };
        public static ETargets ArenaFrame = new ETargets()
        {
            Archetypes = new[] { Archetype.ArenaFrame }
        };
        public static ETargets ArenaBooth = new ETargets()
        {
            Archetypes = new[] { Archetype.ArenaBooth }
        };
        public static ETargets ArenaCamera = new ETargets()
        {
            Archetypes = new[] { Archetype.ArenaCamera }
        };

        /// <summary>
        /// Unlike the 5000 ms selectors, this passes two arguments to entityTimeRefine: 0 and 500.
        /// </summary>
        public static ETargets Wave = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other }, RefineLogic = entityTimeRefine(0, 500), Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };
        public static ETargets WaveRecentlySpawned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other }, RefineLogic = entityTimeRefine(5000L), Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };
        public static ETargets Swarm = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Swarm }, RefineLogic = delegate { return -1; }
        };
        /// <summary>
        /// Boss-screen entities that are not flagged as boss score -1, and so do Ships that have
        /// not awakened. Everything else scores its health clamped to at most 1. For example,
        /// health 250 gives 1 and health 0.4 gives 0.4, so all healthy bosses tie.
        /// </summary>
        public static ETargets Boss = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other }, RefineLogic = delegate(Entity e)
            {
                if (e is BossScreenEntity && ((BossScreenEntity)e).IsBoss == false)
                    return -1;

                if (e is Ship && ((Ship)e).Awakened == false)
                    return -1;

                return Math.Min(e.Health, 1);
            }
        };
        /// <summary>
        /// Applies the same boss checks as Boss, then scores by the 2500 ms creation-time window.
        /// </summary>
        public static ETargets BossRecentlySpawned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other }, RefineLogic = delegate(Entity e)
            {
                if (e is BossScreenEntity && ((BossScreenEntity)e).IsBoss == false)
                    return -1;

                if (e is Ship && ((Ship)e).Awakened == false)
                    return -1;

                else return entityTimeRefine(2500L)(e);
            }
        };
        /// <summary>
        /// Only entities pending removal get a time-based score; living ones score -1.
        /// CanTargetPendingRemoval is required so that dying bosses reach this test at all.
        /// </summary>
        public static ETargets BossRecentlyDead = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other }, RefineLogic = delegate(Entity e)
            {
                if (e is BossScreenEntity && ((BossScreenEntity)e).IsBoss == false)
                    return -1;

                if (e is Ship && ((Ship)e).Awakened == false)
                    return -1;

                else return e.Pendingremoval ? entityTimeRefine(2500L)(e) : -1;
            },
            CanTargetPendingRemoval = true
        };

        /// <summary>
        /// Candidates are all Other-faction entities. The final pick is taken by nearness to the
        /// Players selector.
        /// </summary>
        public static ETargets NearestWave = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other },
            GetNearestTo = Players
        };
        /// <summary>
        /// The signed X offset from the host. For example, entity X 900 and host X 400 give 500, so
        /// entities further right score higher.
        /// </summary>
        public static ETargets WaveLeft = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other },
            RefineLogic = delegate(Entity e)
            {
                return e.X - Game.Host.X;
            },
            RefineToOne = true
        };
        /// <summary>
        /// The distance from the point 1000 units right of the host. For example, host X 400 and
        /// entity X 1400 give 0, and entity X 1900 gives 500.
        /// </summary>
        public static ETargets WaveMediumRange = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other },
            RefineLogic = delegate(Entity e)
            {
                return Math.Abs(e.X - Game.Host.X - 1000);
            },
            RefineToOne = true
        };
        /// <summary>
        /// The cast to Ship runs only after the faction check. It therefore relies on every
        /// Other-faction candidate being a Ship. A LastAttacker equal to 0xffff scores -1; any
        /// other value scores 1.
        /// </summary>
        public static ETargets WaveLastHit = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other },
            RefineLogic = delegate(Entity e)
            {
                return e.Faction == FactionType.Other ? (((Ship)e).LastAttacker == 0xffff ? -1 : 1) : -1;
            },
            RefineToOne = false
        };

        /// <summary>
        /// Fighter and Racer with no faction filter, so either side's ships match.
        /// </summary>
        public static ETargets Wingmen = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.Racer },
            RefineLogic = delegate { return -1; }
        };
        public static ETargets Prospector = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.Racer, Archetype.MercuryMagellan }
        };
        public static ETargets Solipso = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.Racer, Archetype.MercuryBlade, Archetype.Zapdose }
        };
        /// <summary>
        /// Candidates must be a fighting faction and have an occupant. The SpecialCase is reused by
        /// Manned5Kill and the other kill-threshold selectors below.
        /// </summary>
        public static ETargets Manned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR, FactionType.Runners, FactionType.Player },
            RefineLogic = delegate { return -1; },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; }
        };
        /// <summary>
        /// Wraps the shared refiner in a delegate that only forwards to it. The scores are the same
        /// as using entityTimeRefine(5000L) directly.
        /// </summary>
        public static ETargets MannedRecent = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR, FactionType.Runners, FactionType.Player },
            RefineLogic = delegate (Entity e) { return entityTimeRefine(5000L)(e); },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; }
        };
        /// <summary>
        /// Occupied entities that are pending removal get the 5000 ms time score, and all others
        /// score -1. CanTargetPendingRemoval keeps dying ones in the candidate set.
        /// </summary>
        public static ETargets MannedRecentDead = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR, FactionType.Runners, FactionType.Player },
            RefineLogic = delegate(Entity e)
            {
                return e.Pendingremoval ? entityTimeRefine(5000L)(e) : -1;
            },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; },
            CanTargetPendingRemoval = true
        };
        public static ETargets Runners = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            RefineLogic = delegate { return -1; }
        };
        /// <summary>
        /// The SpecialCase keeps entities created less than 5000 ms ago. For example, an entity
        /// created at 12000 ms passes until the game clock reaches 17000 ms. Among those, occupied
        /// ones score -1 and empty ones score 0.
        /// </summary>
        public static ETargets RunnersNonOwnedRecent = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            RefineLogic = delegate(Entity e)
            {
                if (e is IMannable && ((IMannable)e).Occupant != null)
                    return -1;
                return 0;
            },
            SpecialCase = delegate(Entity e)
            {
                return e.CreationTime + 5000L > Game.GameTime.TotalGameTime.TotalMilliseconds;
            },
            RefineToOne = false
        };
        /// <summary>
        /// Excludes the R5 archetype by archetype, not by the occupant's rank. MannedRank5 below
        /// tests the occupant's rank instead.
        /// </summary>
        public static ETargets RunnersNonRank5 = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            SpecialCase = delegate(Entity e) { return e.Archetype != Archetype.R5; }
        };
        public static ETargets RunnersManned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; }
        };
        /// <summary>
        /// Player-faction ships whose occupant is a PlayerMannableEntityInfo with IsRunner set.
        /// CIRPlayers is the same test with IsRunner false.
        /// </summary>
        public static ETargets RunnerPlayers = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant is PlayerMannableEntityInfo && ((PlayerMannableEntityInfo)((IMannable)e).Occupant).IsRunner; }
        };
        /// <summary>
        /// Raw X as the score, so the rightmost Runner wins. The CIR selectors mirror this with 1 -
        /// X for leftmost.
        /// </summary>
        public static ETargets RunnersRightMost = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            RefineLogic = delegate(Entity e) { return e.Position.X; },
            RefineToOne = true,
            Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };
        public static ETargets RunnersRecentlySpawned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            RefineLogic = entityTimeRefine(5000L),
            RefineToOne = true,
            Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };
        /// <summary>
        /// Excludes the Host selector, so Runner entities owned by ID 1 drop out unless they are
        /// player-faction or pending removal.
        /// </summary>
        public static ETargets RunnersNonHost = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Runners },
            Exclude = ETargets.Host
        };

        public static ETargets CIR = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            RefineLogic = delegate { return -1; }
        };
        public static ETargets CIRManned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; }
        };
        /// <summary>
        /// Entities last hit by the local player score -1 and all others score 0. The result
        /// depends on which machine evaluates it.
        /// </summary>
        public static ETargets CIRMannedLastHit = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; },
            RefineLogic = delegate(Entity e) { return e.LastAttacker == Game.Me ? -1 : 0; }
        };
        /// <summary>
        /// Integer division by 250 puts creation times into 250 ms buckets. For example, 10100 and
        /// 10240 both give 40, and 10250 gives 41. Entities spawned within the same bucket tie.
        /// </summary>
        public static ETargets CIRMannedMostRecentlySpawned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; },
            RefineLogic = delegate(Entity e) { return e.CreationTime / 250L; },
            RefineToOne = true,
        };
        public static ETargets CIRPlayers = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Player },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant is PlayerMannableEntityInfo && ((PlayerMannableEntityInfo)((IMannable)e).Occupant).IsRunner == false; }
        };
        public static ETargets CIRRightMost = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            RefineLogic = delegate(Entity e) { return e.Position.X; },
            RefineToOne = true,
            Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };
        /// <summary>
        /// 1 - X makes the smallest X score highest, limited to occupied CIR ships.
        /// </summary>
        public static ETargets CIRMannedLeftMost = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            RefineLogic = delegate(Entity e) { return 1 - e.Position.X; },
            RefineToOne = true,
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; }
        };
        public static ETargets FreeLancers = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other },
            RefineLogic = delegate { return -1; }
        };
        public static ETargets FreeLancersManned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; }
        };
        public static ETargets FreeLancersMannedRecent = new ETargets()
        {
            Factions = new FactionType[] { FactionType.Other },
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null; },
            RefineLogic = entityTimeRefine(5000L)
        };
        /// <summary>
        /// Requires a MannableEntity, not just IMannable, with an occupant of rank 5.
        /// </summary>
        public static ETargets MannedRank5 = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is MannableEntity && ((MannableEntity)e).Occupant != null && ((MannableEntity)e).Occupant.Rank == 5; }
        };
        /// <summary>
        /// The cast to Drone has no type check. Every Other-faction Satellite reaching this test
        /// must be a Drone, or the cast throws.
        /// </summary>
        public static ETargets TetherPoles = new ETargets()
        {
            Factions = new Factions.FactionType[] { FactionType.Other },
            Archetypes = new Archetype[] { Archetype.Satellite },
            SpecialCase = delegate (Entity e)
            {
                return ((Drone)e).isTetherPole == true;
            }
        };

        /// <summary>
        /// The constant score 1 is shared by every candidate. Entity ID 7 together with the
        /// Neighbor type test narrows the candidates.
        /// </summary>
        public static ETargets Neighbor = new ETargets()
        {
            RefineLogic = delegate
            {
                return 1f;
            },
            EntityIDs = new[] { (ushort)7 },
            SpecialCase = delegate(Entity e)
            {
                return e is Neighbor;
            }
        };

        public static ETargets RunnerCarrier = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier }
        };
        /// <summary>
        /// Matches only hull entities with the RunnerCarrier archetype. RunnerCarrierTurrets
        /// excludes these to leave the non-hull parts.
        /// </summary>
        public static ETargets RunnerCarrierHull = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.Archetype == Archetype.RunnerCarrier && e is Hull; }
        };
        public static ETargets NearestRunnerCarrier = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier },
            GetNearestTo = Players
        };
        public static ETargets RunnerCarrierStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets RunnerCarrierTurrets = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier },
            Exclude = ETargets.RunnerCarrierHull
        };
        public static ETargets RunnerSuperEntity = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerSuperEntity }
        };
        
        public static ETargets CIRCarrier = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRCarrier }
        };
        public static ETargets CIRCarrierHull = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.Archetype == Archetype.CIRCarrier && e is Hull; }
        };
        public static ETargets CIRCarrierStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRCarrier },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        /// <summary>
        /// Entity ID 141 picks the CIR carrier's shield; RunnerCarrierShieldGen uses 142 with the
        /// same archetype.
        /// </summary>
        public static ETargets CIRCarrierShieldGen = new ETargets()
        {
            EntityIDs = new ushort[] { 141 },
            Archetypes = new Archetype[] { Archetype.CarrierShield }
        };

        /// <summary>
        /// Combines several nearest-to selectors as the reference set. NearestScow, NearestGunboat,
        /// CIRTriBaseHub and CIRLargeBaseHub are declared further down, and static initializers run
        /// in textual order, so they hold whatever value they have at that point.
        /// </summary>
        public static ETargets CIROutpost = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            GetNearestTo = ETargets.NearestRunnerCarrierHull + ETargets.NearestScow + ETargets.NearestGunboat + ETargets.CIRTriBaseHub + ETargets.CIRLargeBaseHub
        };

        public static ETargets CIROutpostStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets CIRSuperEntity = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRSuperEntity }
        };

        /// <summary>
        /// Uses the same reference set as CIROutpost, with the same textual-order dependency on
        /// fields declared below.
        /// </summary>
        public static ETargets RunnerOutpost = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier, Archetype.RunnerOutpostHead },
            GetNearestTo = ETargets.NearestRunnerCarrierHull + ETargets.NearestScow + ETargets.NearestGunboat + ETargets.CIRTriBaseHub + ETargets.CIRLargeBaseHub 
        };

        public static ETargets RunnerOutpostStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier, Archetype.RunnerOutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets HogTurrets = new ETargets()
        {
            EntityIDs = new ushort[] { 104, 105 },
            SpecialCase = delegate(Entity e) { return e is Turret; }
        };
        
        public static ETargets Scow = new ETargets()
        {
            Archetypes = new[] { Archetype.Scow }
        };
        public static ETargets NearestScow = new ETargets()
        {
            Archetypes = new[] { Archetype.Scow },
            GetNearestTo = Players
        };
        public static ETargets Scow1 = new ETargets()
        {
            Archetypes = new[] { Archetype.Scow }, EntityIDs = new ushort[] { 1 }
        };
        public static ETargets Scow2 = new ETargets()
        {
            Archetypes = new[] { Archetype.Scow }, EntityIDs = new ushort[] { 2 }
        };
        public static ETargets EscapeCapsule = new ETargets()
        {
            Archetypes = new[] { Archetype.EscapeCapsule }
        };

        public static ETargets Outskirts = new ETargets()
        {
            Archetypes = new[] { Archetype.Citizen, Archetype.OutskirtsHallway, Archetype.OutskirtsHallwayPeriphery, Archetype.OutskirtsHallwayEntrance, Archetype.Claybrick, Archetype.OutskirtsHallwayInterior, Archetype.StreetRail, Archetype.StreetLightFixture, Archetype.TallMarsTrailer, Archetype.SectorSignGroup, Archetype.SectorSignCitizen }
        };
        public static ETargets NearestOutskirtTrailer = new ETargets()
        {
            Archetypes = new[] { Archetype.TallMarsTrailer },
            GetNearestTo = Host
        };
        public static ETargets SaturnWheelSign = new ETargets()
        {
            Archetypes = new[] { Archetype.SectorSignGroup, Archetype.SectorSignCitizen }
        };

        public static ETargets Centrian = new ETargets()
        {
            Archetypes = new[] { Archetype.SixR, Archetype.SevenR, Archetype.SkwellBurger, Archetype.ScreamingMohawks, Archetype.Pupuseria }
        };
        /// <summary>
        /// All Space_Pizza entities except the one with ArchID 9, which SparkyHouse selects by
        /// entity ID 9.
        /// </summary>
        public static ETargets Sparky = new ETargets()
        {
            Archetypes = new[] { Archetype.Space_Pizza },
            SpecialCase = delegate(Entity e)
            {
                return e.ArchID != 9;
            }
        };
        public static ETargets SparkyHouse = new ETargets()
        {
            Archetypes = new[] { Archetype.Space_Pizza },
            EntityIDs = new ushort[] { 9 }
        };
        public static ETargets SparkyOwner = new ETargets()
        {
            Archetypes = new[] { Archetype.Space_Pizza_Owner_Sparky }
        };
        /// <summary>
        /// All subsidiaries except ArchID 35. SpiroHouse takes entity ID 35.
        /// </summary>
        public static ETargets Spiro = new ETargets()
        {
            Archetypes = new[] { Archetype.SpacePizzaSubsidiary },
            SpecialCase = delegate(Entity e)
            {
                return e.ArchID != 35;
            }
        };
        public static ETargets SpiroHouse = new ETargets()
        {
            Archetypes = new[] { Archetype.SpacePizzaSubsidiary },
            EntityIDs = new ushort[] { 35 }
        };
        public static ETargets SpiroOwner = new ETargets()
        {
            Archetypes = new[] { Archetype.Capn }
        };
        /// <summary>
        /// All subsidiaries except ArchID 34. SpikeHouse takes entity ID 34.
        /// </summary>
        public static ETargets Spike = new ETargets()
        {
            Archetypes = new[] { Archetype.SpacePizzaSubsidiary },
            SpecialCase = delegate(Entity e)
            {
                return e.ArchID != 34;
            }
        };
        public static ETargets SpikeHouse = new ETargets()
        {
            Archetypes = new[] { Archetype.SpacePizzaSubsidiary },
            EntityIDs = new ushort[] { 34 }
        };
        public static ETargets SpikeOwner = new ETargets()
        {
            Archetypes = new[] { Archetype.Fyuutch }
        };

        public static ETargets Turrets = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Turret; }
        };
        public static ETargets TurretsLeftMost = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Turret; },
            RefineLogic = delegate(Entity e) { return 1 - e.Position.X; },
            RefineToOne = true,
        };
        public static ETargets FreeTurrets = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Turret && ((Turret)e).Owner == null; }
        };
        public static ETargets FreeTurretsRunner = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Turret && ((Turret)e).Owner == null && e.Faction == FactionType.Runners; }
        };
        /// <summary>
        /// Copies the Archetypes and SpecialCase from FreeTurrets, which is declared above. An
        /// array field assignment shares the same array instance, so changing one array's contents
        /// changes both selectors.
        /// </summary>
        public static ETargets NearestFreeTurret = new ETargets()
        {
            Archetypes = FreeTurrets.Archetypes,
            SpecialCase = FreeTurrets.SpecialCase,
            GetNearestTo = Host
        };
        /// <summary>
        /// Shares Turrets' fields in the same way. Turrets has no Archetypes, so this copies null.
        /// </summary>
        public static ETargets NearestTurret = new ETargets()
        {
            Archetypes = Turrets.Archetypes,
            SpecialCase = Turrets.SpecialCase,
            GetNearestTo = Host
        };

        /// <summary>
        /// Entity ID 6 is shared by the level-piece selectors. The ArchID list is what tells trash
        /// pieces apart from asteroid, trailer, trench and caretaker pieces.
        /// </summary>
        public static ETargets TrashLevelPiece = new ETargets()
        {
            EntityIDs = new ushort[] { 6 },
            SpecialCase = delegate(Entity e) { return e.ArchID == 1503 || e.ArchID == 1505 || e.ArchID == 1509; }
        };

        /// <summary>
        /// Shares the ID array and test with TrashLevelPiece, which must stay declared above this.
        /// </summary>
        public static ETargets NearestTrashLevelPiece = new ETargets()
        {
            EntityIDs = TrashLevelPiece.EntityIDs,
            SpecialCase = TrashLevelPiece.SpecialCase,
            GetNearestTo = Host
        };

        public static ETargets Fighter = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Fighter }
        };

        public static ETargets Arsenal = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Arsenal }
        };
        public static ETargets Caster = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Caster }
        };
        public static ETargets Grappler = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Grappler }
        };
        public static ETargets Rogue = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Rogue }
        };
        public static ETargets RaceStart = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RaceStart }
        };
        public static ETargets Racer = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Racer }
        };
        public static ETargets Rube = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Rube }
        };
        public static ETargets Brungler = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Brungler }
        };
        public static ETargets Zapdose = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Zapdose }
        };
        public static ETargets Enkidu = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Enkidu }
        };
        public static ETargets Escort = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Messenger, Archetype.PawPaw }
        };

        public static ETargets EscortNearest = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Messenger, Archetype.PawPaw },
            GetNearestTo = Host
        };
        public static ETargets EscortRecentlySpawned = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Messenger, Archetype.PawPaw },
            RefineLogic = entityTimeRefine(5000L)
        };

        /// <summary>
        /// Selects by master UIDs 1 and 2. BottomCarrier uses 3 and 4, and AllCarriers lists all
        /// four, so editing one list means checking the others.
        /// </summary>
        public static ETargets TopCarrier = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { 1, 2 },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets BottomCarrier = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { 3, 4 },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets AllCarriers = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { 1, 2, 3, 4 },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets CarrierRecentlySpawned = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier, Archetype.CIRCarrier, Archetype.RunnerOutpostHead, Archetype.CIROutpostHead },
            RefineLogic = entityTimeRefine(5000L)
        };
        /// <summary>
        /// Raw creation time as the score, so the most recently created carrier scores highest.
        /// </summary>
        public static ETargets CarrierOld = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier, Archetype.CIRCarrier, Archetype.RunnerOutpostHead, Archetype.CIROutpostHead },
            RefineLogic = (entity) => { return entity.CreationTime; }
        };

        public static ETargets AllStructures = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets CIRStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRTriBase, Archetype.CIRCarrier, Archetype.CIRLargeBase },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets CIRTriBase = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRTriBase }
        };
        public static ETargets CIRTriBaseStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRTriBase },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        /// <summary>
        /// A Hull with a non-null parent, so the root hull, which has no parent, is left out.
        /// CanTargetPendingRemoval is set here but not on the CIR large-base variant.
        /// </summary>
        public static ETargets CIRTriBaseStructuresNonHub = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRTriBase },
            CanTargetPendingRemoval = true,
            SpecialCase = delegate(Entity e) { var h = e as Hull; return h != null && h.parent != null; }
        };
        public static ETargets CIRTriBaseHub = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.CIRTriBase }
        };

        /// <summary>
        /// Entity ID 0 on a tri-base, split by isNorth. CIRTriBaseHubSouth takes the other half.
        /// </summary>
        public static ETargets CIRTriBaseHubNorth = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.CIRTriBase },
            SpecialCase = delegate(Entity e) { return e.isNorth == true; }
        };

        public static ETargets CIRTriBaseHubSouth = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.CIRTriBase },
            SpecialCase = delegate(Entity e) { return e.isNorth == false; }
        };

        public static ETargets CIRShieldGenerator = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Shield },
            SpecialCase = delegate(Entity e) { return e.isNorth == false && e.SubFaction == SubFactionType.CIR; }
        };
        
        public static ETargets CIRLargeBase = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRLargeBase }
        };
        public static ETargets CIRLargeBaseStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRLargeBase },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets CIRLargeBaseStructuresNonHub = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRLargeBase },
            SpecialCase = delegate(Entity e) { var h = e as Hull; return h != null && h.parent != null; }
        };
        /// <summary>
        /// Unlike CIRTriBaseHub, this also requires isNorth false.
        /// </summary>
        public static ETargets CIRLargeBaseHub = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.CIRLargeBase },
            SpecialCase = delegate(Entity e) { return e.isNorth == false; }
        };
        public static ETargets RunnerUtilityScanner = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.UtilityScanner },
            SpecialCase = delegate(Entity e) { return e.Faction == FactionType.Runners; }
        };
        public static ETargets RunnerCarrierShieldGen = new ETargets()
        {
            EntityIDs = new ushort[] { 142 },
            Archetypes = new Archetype[] { Archetype.CarrierShield }
        };

        public static ETargets RunnerShieldGenerator = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.Shield }
        };
        public static ETargets RunnerTriBase = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerTriBase }
        };
        public static ETargets RunnerTriBaseStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerTriBase },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets RunnerTriBaseStructuresNonHub = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerTriBase },
            SpecialCase = delegate(Entity e) { var h = e as Hull; return h != null && h.parent != null; }
        };
        public static ETargets RunnerTriBaseHub = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.RunnerTriBase }
        };
        public static ETargets RunnerLargeBase = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerLargeBase }
        };
        public static ETargets RunnerLargeBaseStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerLargeBase },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };
        public static ETargets RunnerLargeBaseStructuresNonHub = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerLargeBase },
            CanTargetPendingRemoval = true,
            SpecialCase = delegate(Entity e) { var h = e as Hull; return h != null && h.parent != null; }
        };
        public static ETargets RunnerLargeBaseHub = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.RunnerLargeBase }
        };
        /// <summary>
        /// Uses the same entity ID and archetype as RunnerLargeBaseHub, so the two select the same
        /// entities.
        /// </summary>
        public static ETargets RunnerPlexCapicitor = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.RunnerLargeBase }
        };

        public static ETargets LargeBaseHub = new ETargets()
        {
            EntityIDs = new ushort[] { 0 },
            Archetypes = new Archetype[] { Archetype.RunnerLargeBase, Archetype.CIRLargeBase }
        };

        public static ETargets Messenger = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Messenger }
        };
        public static ETargets PawPaw = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.PawPaw }
        };
        public static ETargets Pipework = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Pipework }
        };
        public static ETargets MiningRigs = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.TricilMiningRig }
        };

        public static ETargets DecoyProjector = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.ProjectorDecoy }
        };
        public static ETargets Scanner = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Scanner }
        };
        public static ETargets Rizzo = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Rizzo }
        };

        public static ETargets Spotter = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Spotter }
        };
        public static ETargets SpotterNearestRunnerCarrier = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Spotter },
            GetNearestTo = NearestRunnerCarrier
        };
        public static ETargets RostrumShield = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RostrumShield }
        };
        public static ETargets Middlemen = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.SandpaperMiddleMan, Archetype.AlterErgoMiddleMan, Archetype.AlloyMiddleMan }
        };
        public static ETargets Ambush = new ETargets()
        {
            EntityIDs = new ushort[] { 30, 31, 32 }
        };
        public static ETargets AsteroidLevelPiece = new ETargets()
        {
            EntityIDs = new ushort[] { 6 },
            SpecialCase = delegate(Entity e) { return e.ArchID == 1502 || e.ArchID == 1504 || e.ArchID == 1507; }
        };
        public static ETargets TrailerLevelPiece = new ETargets()
        {
            EntityIDs = new ushort[] { 6 },
            SpecialCase = delegate(Entity e) { return e.ArchID == 1501; }
        };

        public static ETargets Asteroid = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1520 || e.ArchID == 1522 || e.ArchID == 1524; }
        };
        public static ETargets SparseAsteroidPiece = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1520; }
        };
        public static ETargets DenseAsteroidPiece = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1522; }
        };
        public static ETargets CityPiece = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1524; }
        };

        public static ETargets Hermit = new ETargets() { SpecialCase = (e) => { return e.ArchID == 22; } };
        public static ETargets Comet = new ETargets() { SpecialCase = (e) => { return e.ArchID == 23; } };

        public static ETargets Topa = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Tanaka, Archetype.Tanaka2 }
        };
        public static ETargets SixR = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 4 && e.ArchetypeType == 6; }
        };
        public static ETargets SevenR = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 7 && e.ArchetypeType == 6; }
        };
        /// <summary>
        /// The nearness reference is a bare selector for entity ID 7, built inline rather than
        /// declared as a field.
        /// </summary>
        public static ETargets SevenRLeft = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 7 && e.ArchetypeType == 6; },
            GetNearestTo = new ETargets() { EntityIDs = new ushort[] { 7 } }
        };

        public static ETargets Pupuseria = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Pupuseria }
        };
        public static ETargets Saltines = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 5 && e.ArchetypeType == 6; }
        };
        public static ETargets SkwellBurger = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1 && e.ArchetypeType == 6; }
        };
        /// <summary>
        /// The nearness reference is entity ID 1 only, built inline.
        /// </summary>
        public static ETargets SkwellBurgerLeft = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1 && e.ArchetypeType == 6; },
            GetNearestTo = new ETargets() { EntityIDs = new ushort[] { 1 } }
        };
        public static ETargets Muckees = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Muckees }
        };
        public static ETargets DvorakMain = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 0 && e.ArchetypeType == 6; }
        };
        public static ETargets DvorakRep = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 8 && e.ArchetypeType == 6; }
        };
        /// <summary>
        /// This tests ArchetypeType, not ArchID, against 1507 and 1508.
        /// </summary>
        public static ETargets Jeffy = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchetypeType == 1507 || e.ArchetypeType == 1508; }
        };

        public static ETargets SpawnatronCIR = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1 && e.ArchetypeType == 301; }
        };
        public static ETargets SpawnatronRunners = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 2 && e.ArchetypeType == 302; }
        };
        public static ETargets BreakoutBase = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRLargeBase, Archetype.CIRTriBase, Archetype.RunnerTriBase, Archetype.RunnerLargeBase }
        };
        /// <summary>
        /// The same test as RostrumPuck, so the two select the same entities.
        /// </summary>
        public static ETargets BreakoutPuck = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1 && e.ArchetypeType == 303; }
        };
        public static ETargets BreakoutDanglers = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1 && e.ArchetypeType == 304; }
        };
        public static ETargets AsteroidChaser = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.AsteroidChaser }
        };
        public static ETargets AllButAsteroidChaser = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.Archetype != Archetype.AsteroidChaser; }
        };
        public static ETargets AsteroidNova = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.AsteroidWorm }
        };
        public static ETargets RostrumPuck = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 1 && e.ArchetypeType == 303; }
        };

        public static ETargets Node = new ETargets() { SpecialCase = delegate(Entity e) { return e is Node; } };
        public static ETargets SurgeParticle = new ETargets() { SpecialCase = delegate(Entity e) { return e is SurgeParticle; } };

        /// <summary>
        /// Keyed by the occupant's faction, not the entity's own faction. For example, the CIR
        /// entry finds Other- or Player-faction ships seated by a CIR occupant.
        /// </summary>
        public static Dictionary<FactionType, ETargets> MannedEntitiesByFaction = new Dictionary<FactionType, ETargets>()
        {
            {FactionType.CIR, new ETargets() { Factions = new FactionType[] { FactionType.Other, FactionType.Player},
                SpecialCase = (entity) => { return entity is IMannable && ((IMannable)entity).Occupant != null && ((IMannable)entity).Occupant.Faction == FactionType.CIR; } }},
            {FactionType.Runners, new ETargets() { Factions = new FactionType[] { FactionType.Other, FactionType.Player},
                SpecialCase = (entity) => { return entity is IMannable && ((IMannable)entity).Occupant != null && ((IMannable)entity).Occupant.Faction == FactionType.Runners; } }},
        };

        /// <summary>
        /// Constant scores like this 0.5 rank no candidate above another within the selector. The
        /// value differs between Nyrceff, Churchill, Stygil, Sage and Hapty.
        /// </summary>
        public static ETargets Nyrceff = new ETargets()
        {
            RefineLogic = delegate(Entity e)
            {
                return .5f;
            },
            EntityIDs = new[] { (ushort)7 },
            SpecialCase = delegate(Entity e)
            {
                return e is TambourineNyrceff;
            }
        };
        public static ETargets NyrceffRecentlySpawned = new ETargets()
        {
            RefineLogic = delegate(Entity e)
            {
                return entityTimeRefine(5000L)(e);
            },
            EntityIDs = new[] { (ushort)7 },
            SpecialCase = delegate(Entity e)
            {
                return e is TambourineNyrceff;
            }
        };
        /// <summary>
        /// Copies every filter from Nyrceff, which must be declared above. Nyrceff has no
        /// Archetypes, so this copies null.
        /// </summary>
        public static ETargets NearestNyrceff = new ETargets()
        {
            GetNearestTo = Host,
            Archetypes = Nyrceff.Archetypes,
            EntityIDs = Nyrceff.EntityIDs,
            SpecialCase = Nyrceff.SpecialCase,
            RefineLogic = Nyrceff.RefineLogic
        };

        public static ETargets Sage = new ETargets()
        {
            RefineLogic = delegate (Entity e)
            {
                return 5f;
            },
            EntityIDs = new[] { (ushort)129 },
            SpecialCase = delegate(Entity e)
            {
                return e is Automaton;
            }
        };

        /// <summary>
        /// Same type test as Nyrceff, but entity ID 9 and score 0.25.
        /// </summary>
        public static ETargets Churchill = new ETargets()
        {
            RefineLogic = delegate(Entity e)
            {
                return .25f;
            },
            EntityIDs = new[] { (ushort)9 },
            SpecialCase = delegate(Entity e)
            {
                return e is TambourineNyrceff;
            }
        };

        /// <summary>
        /// Same ID and type test as Nyrceff, with score 0.2, so the two match the same entities.
        /// </summary>
        public static ETargets Stygil = new ETargets()
        {
            RefineLogic = delegate(Entity e)
            {
                return .2f;
            },
            EntityIDs = new[] { (ushort)7 },
            SpecialCase = delegate(Entity e)
            {
                return e is TambourineNyrceff;
            }
        };

        public static ETargets Hapty = new ETargets()
        {
            RefineLogic = delegate(Entity e)
            {
                return .5f;
            },
            EntityIDs = new[] { (ushort)98 },
            SpecialCase = delegate(Entity e)
            {
                return e is Automaton;
            }
        };

        public static ETargets TrenchPiece = new ETargets()
        {
            EntityIDs = new ushort[] { 6 },
            SpecialCase = delegate(Entity e) { return e.ArchID == 1506; }
        };

        public static ETargets TrenchStart = new ETargets()
        {
            EntityIDs = new ushort[] { 6 },
            SpecialCase = delegate(Entity e) { return e.ArchID == 1506 && e.isNorth == true; }
        };

        public static ETargets Vault = new ETargets()
        {
            Archetypes = new[] { Archetype.Vault }
        };

        public static ETargets Eagle5 = new ETargets()
        {
            Archetypes = new[] { Archetype.Eagle5 }
        };
        public static ETargets Eagle5TopRight = new ETargets()
        {
            Archetypes = new[] { Archetype.Eagle5 },
            GetNearestTo = Runners,
#pragma warning disable CS0612 // Type or member is obsolete
            EntityIDs = new[] { MobaDisplayEqualizer.CIRTowerID, MobaDisplayEqualizer.RunnerTowerID }
#pragma warning restore CS0612 // Type or member is obsolete
        };

        public static ETargets NearestFactory = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Factory; }
        };

        public static ETargets Management = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Management, Archetype.ManagementHead, Archetype.ManagementHallway, Archetype.ManagementBoss, Archetype.ManagementStairs, Archetype.ManagementArtifact }
        };

        public static ETargets ManagementHead = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.ManagementHead, Archetype.ManagementBoss }
        };

        public static ETargets ManagementStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Management, Archetype.ManagementHallway, Archetype.ManagementBoss, Archetype.ManagementStairs },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets MegaTurret = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.MegaTurret, Archetype.MegaHeavyRollerTurret, Archetype.MegaFlamethrowerTurret, Archetype.MegaPhaserTurret, Archetype.MegaSilverSpikeTurret, Archetype.MegaMiniGunTurret }
        };

        public static ETargets MegaTurretRecentlySpawned = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.MegaTurret },
            RefineLogic = entityTimeRefine(2500L)
        };

        public static ETargets Coffin = new ETargets()
        {
            EntityIDs = new ushort[] { 40 },
            Archetypes = new Archetype[] { Archetype.XCoffin, Archetype.XManCoffin }
        };
        public static ETargets RandomCoffin = new ETargets()
        {
            EntityIDs = new ushort[] { 40 },
            Archetypes = new Archetype[] { Archetype.XCoffin, Archetype.XManCoffin },
            SpecialCase = delegate(Entity e) { return e.isNorth == false; }
        };
        public static ETargets InvCoffin = new ETargets()
        {
            EntityIDs = new ushort[] { 40 },
            Archetypes = new Archetype[] { Archetype.XCoffin, Archetype.XManCoffin },
            SpecialCase = delegate(Entity e) { return e.isNorth == true; }
        };
        public static ETargets Tomb = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Zealot; }
        };
        public static ETargets BigTop = new ETargets()
        {
            EntityIDs = new ushort[] { 9 },
            Archetypes = new Archetype[] { Archetype.Warlord },
            SpecialCase = delegate(Entity e) { return ((Zealot)e).BigTop == true; }
        };

        public static ETargets Waypoints = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Waypoint }
        };

        /// <summary>
        /// The archetype list is repeated in WaveHighestHP and WaveRecentlyDead. Keep all three
        /// lists in step.
        /// </summary>
        public static ETargets WaveClosestToDeath = new ETargets()
        {
            RefineLogic = entityHealthRefine(),
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.FVehicleF, Archetype.FVehicleA, Archetype.FVehicleR, Archetype.Normal, Archetype.Mono, Archetype.Caster, Archetype.Arsenal, Archetype.Grappler, Archetype.Rogue, Archetype.Racer, Archetype.RVehicleF, Archetype.RVehicleA, Archetype.RVehicleB, Archetype.Rube, Archetype.Brungler, Archetype.Zapdose, Archetype.Velour, Archetype.Kruggernaut, Archetype.Simian, Archetype.Gruggernaut, Archetype.NumanCow, Archetype.Velveteen, Archetype.Messenger, Archetype.PawPaw, Archetype.DVehicleF, Archetype.DVehicleA, Archetype.DVehicleR, Archetype.KBrungler, Archetype.Captain, Archetype.Scamp, Archetype.KMemento, Archetype.Cult, Archetype.VGrappler, Archetype.FVehicleX, Archetype.DVehicleX, Archetype.RVehicleX },
            RefineToOne = true,
            Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };

        public static ETargets WaveHighestHP = new ETargets()
        {
            RefineLogic = entityMaxHealthRefine(),
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.FVehicleF, Archetype.FVehicleA, Archetype.FVehicleR, Archetype.Normal, Archetype.Mono, Archetype.Caster, Archetype.Arsenal, Archetype.Grappler, Archetype.Rogue, Archetype.Racer, Archetype.RVehicleF, Archetype.RVehicleA, Archetype.RVehicleB, Archetype.Rube, Archetype.Brungler, Archetype.Zapdose, Archetype.Velour, Archetype.Kruggernaut, Archetype.Simian, Archetype.Gruggernaut, Archetype.NumanCow, Archetype.Velveteen, Archetype.Messenger, Archetype.PawPaw, Archetype.DVehicleF, Archetype.DVehicleA, Archetype.DVehicleR, Archetype.KBrungler, Archetype.Captain, Archetype.Scamp, Archetype.KMemento, Archetype.Cult, Archetype.VGrappler, Archetype.FVehicleX, Archetype.DVehicleX, Archetype.RVehicleX },
            RefineToOne = true,
            Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };

        public static ETargets WaveRecentlyDead = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Fighter, Archetype.FVehicleF, Archetype.FVehicleA, Archetype.FVehicleR, Archetype.Normal, Archetype.Mono, Archetype.Caster, Archetype.Arsenal, Archetype.Grappler, Archetype.Rogue, Archetype.Racer, Archetype.RVehicleF, Archetype.RVehicleA, Archetype.RVehicleB, Archetype.Rube, Archetype.Brungler, Archetype.Zapdose, Archetype.Velour, Archetype.Kruggernaut, Archetype.Simian, Archetype.Gruggernaut, Archetype.NumanCow, Archetype.Velveteen, Archetype.Messenger, Archetype.PawPaw, Archetype.DVehicleF, Archetype.DVehicleA, Archetype.DVehicleR, Archetype.KBrungler, Archetype.Captain, Archetype.Scamp, Archetype.KMemento, Archetype.Cult, Archetype.VGrappler, Archetype.FVehicleX, Archetype.DVehicleX, Archetype.RVehicleX },
            RefineLogic = (e) =>
            {
                // Counts the kill only when the last attacker is the local player or the ID one
                // above it. For example, with Game.Me = 4, attackers 4 and 5 both count. The
                // entity must also be pending removal, and others score -1.
                return e.Pendingremoval && (e.LastAttacker == Game.Me || e.LastAttacker == Game.Me + 1) ? entityTimeRefine(5000L)(e) : -1;
            },
            CanTargetPendingRemoval = true,
            Exclude = ETargets.IsTetherPole + ETargets.IsTrailer
        };

        public static ETargets Quad = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Clubs, Archetype.Spades, Archetype.Diamonds, Archetype.Hearts },
            RefineLogic = delegate { return -1; }
        };

        public static ETargets Link = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Link },
            RefineLogic = delegate { return -1; }
        };

        public static ETargets Spade = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Clubs, Archetype.Spades },
            RefineLogic = delegate { return -1; }
        };

        /// <summary>
        /// 1 - X favours the leftmost tri-base hull. RightMostTriBase uses raw X.
        /// CIRTowerStructureDead and RunnerTowerStructureDead share this Archetypes array.
        /// </summary>
        public static ETargets LeftMostTriBase = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Hull; },
            Archetypes = new Archetype[] { Archetype.CIRTriBase, Archetype.RunnerTriBase },
            RefineLogic = delegate(Entity e) { return 1 - e.Position.X; },
            RefineToOne = true
        };

        public static ETargets RightMostTriBase = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is Hull; },
            Archetypes = new Archetype[] { Archetype.CIRTriBase, Archetype.RunnerTriBase },
            RefineLogic = delegate(Entity e) { return e.Position.X; },
            RefineToOne = true
        };

        public static ETargets NearestCIRManned = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR, FactionType.Runners, FactionType.Player },
            GetNearestTo = Host,
            SpecialCase = delegate(Entity e) { return e is IMannable && ((IMannable)e).Occupant != null && ((IMannable)e).Occupant.Faction == FactionType.CIR; }
        };

        public static ETargets Lighthouse = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.FastTravelBeacon }
        };

        public static ETargets Mohmil = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e.ArchID == 13 && e.ArchetypeType == 6; }
        };

        public static ETargets CityCenterLeft = new ETargets()
        {
            EntityIDs = new[] { (ushort)KingdomAmbushMilestoneScript.CenterIDLeft }
        };

        public static ETargets CityCenterRight = new ETargets()
        {
            EntityIDs = new[] { (ushort)KingdomAmbushMilestoneScript.CenterIDRight }
        };

        public static ETargets Schumacher = new ETargets()
        {
            Archetypes = new[] { Archetype.IndustrialManBehindCounter },
            CanTargetPendingRemoval = true
        };

        public static ETargets Sprint = new ETargets()
        {
            Archetypes = new[] { Archetype.OutskirtPromenade, Archetype.OutskirtPromenade2, Archetype.OutskirtBunker },
            CanTargetPendingRemoval = true
        };

        public static ETargets Swayson = new ETargets()
        {
            Archetypes = new[] { Archetype.CasinoEmployee, Archetype.CasinoEmployee2 },
            CanTargetPendingRemoval = true
        };

        public static ETargets CenterMostStraightTrack = new ETargets()
        {
            Archetypes = new[] { Archetype.TrackStraight },
            RefineLogic = delegate(Entity e)
            {
                // Only track pieces with X strictly within 0.3 to 0.7 get a real score; the rest
                // score -1. For example, X 0.6 and Y 0.8 give 0.3, and X 0.75 gives -1.
                if (Math.Abs(e.Position.X - .5f) < .2f)
                    return Math.Abs(e.Position.Y - .5f);
                else return -1;
            },
            RefineToOne = true,
            CanTargetPendingRemoval = true
        };

        public static ETargets Top = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                // Top and Bottom split at Y 0.5 with strict comparisons, so an entity at exactly
                // 0.5 matches neither.
                return e.Position.Y < .5f;
            },
            CanTargetPendingRemoval = true
        };

        public static ETargets Bottom = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Position.Y > .5f;
            },
            CanTargetPendingRemoval = true
        };

        public static ETargets Skali = new ETargets()
        {
            Archetypes = new[] { Archetype.RogueMerchant },
            CanTargetPendingRemoval = true
        };

        public static ETargets TrafficTower = new ETargets()
        {
            Archetypes = new[] { Archetype.TrafficTower },
            CanTargetPendingRemoval = true
        };

        public static ETargets Mavenbolt = new ETargets()
        {
            Archetypes = new[] { Archetype.OutskirtsStage, Archetype.StageLogo },
            CanTargetPendingRemoval = true
        };

        public static ETargets Yelos = new ETargets()
        {
            Archetypes = new[] { Archetype.Monkey },
            CanTargetPendingRemoval = true
        };

        public static ETargets Gunboat = new ETargets()
        {
            Archetypes = new[] { Archetype.Gunboat },
        };

        public static ETargets NearestGunboat = new ETargets()
        {
            Archetypes = Gunboat.Archetypes,
            GetNearestTo = Players
        };

        /// <summary>
        /// Excludes the Link selector. CanTargetPendingRemoval keeps dying talons in the candidate
        /// set.
        /// </summary>
        public static ETargets Talon = new ETargets()
        {
            Archetypes = new[] { Archetype.Talon },
            RefineLogic = delegate { return -1; },
            CanTargetPendingRemoval = true,
            Exclude = ETargets.Link
        };

        public static ETargets TalonRecentlySpawned = new ETargets()
        {
            Archetypes = new[] { Archetype.Talon },
            RefineLogic = entityTimeRefine(5000L),
            CanTargetPendingRemoval = true,
            Exclude = ETargets.Link
        };

        public static ETargets TopSuper = new ETargets()
        {
            Archetypes = new[] { Archetype.RunnerSuperEntity },
            RefineLogic = delegate(Entity e)
            {
                // Negated Y, so the smallest Y scores highest. BottomSuper uses raw Y on the other
                // archetype.
                return -e.Position.Y;
            },
            RefineToOne = true
        };

        public static ETargets BottomSuper = new ETargets()
        {
            Archetypes = new[] { Archetype.CIRSuperEntity },
            RefineLogic = delegate(Entity e)
            {
                return e.Position.Y;
            },
            RefineToOne = true
        };

        public static ETargets LeftSuper = new ETargets()
        {
            Archetypes = new[] { Archetype.CIRSuperEntity },
            RefineLogic = delegate(Entity e)
            {
                // Raw X favours the rightmost CIR super entity, and RightSuper negates X for the
                // Runner one.
                return e.Position.X;
            },
            RefineToOne = true
        };

        public static ETargets RightSuper = new ETargets()
        {
            Archetypes = new[] { Archetype.RunnerSuperEntity },
            RefineLogic = delegate(Entity e)
            {
                return -e.Position.X;
            },
            RefineToOne = true
        };

        public static ETargets MiddleSuper = new ETargets()
        {
            Archetypes = new[] { Archetype.CIRSuperEntity, Archetype.RunnerSuperEntity },
            RefineLogic = delegate(Entity e)
            {
                // The distance from the centre point (0.5, 0.5, 0.5). For example, position (0.8,
                // 0.5, 0.1) gives 0.5.
                return (e.Position - new Vector3(.5f, .5f, .5f)).Length();
            },
            RefineToOne = true
        };

        public static ETargets Valkaros = new ETargets()
        {
            Archetypes = new[] { Archetype.Valkaros }
        };

        public static ETargets CIRNonValkaros = new ETargets()
        {
            Factions = new FactionType[] { FactionType.CIR },
            Archetypes = new[] { Archetype.CityPiece, Archetype.Asteroid, Archetype.TrashLevelPieces, Archetype.AsteroidLevelPieces, Archetype.RunnerSuperEntity, Archetype.RunnerCarrier, Archetype.RunnerDrone, Archetype.RunnerTriBase }, SpecialCase = delegate(Entity e)
            {
                return !(e is Valkaros || e is China);
            }
        };

        public static ETargets R1Recent = new ETargets()
        {
            Archetypes = new[] { Archetype.R1 },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets R2Recent = new ETargets()
        {
            Archetypes = new[] { Archetype.R2 },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets R3Recent = new ETargets()
        {
            Archetypes = new[] { Archetype.R3 },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets R4Recent = new ETargets()
        {
            Archetypes = new[] { Archetype.R4 },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets R5Recent = new ETargets()
        {
            Archetypes = new[] { Archetype.R5 },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets BEVORecent = new ETargets()
        {
            Archetypes = new[] { Archetype.DVehicleX },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets HunterRecent = new ETargets()
        {
            Archetypes = new[] { Archetype.FVehicleX },
            RefineLogic = entityTimeRefine(5000L)
        };

        /// <summary>
        /// Every candidate scores the constant 1, and the sibling selectors use 2 to 6. The score
        /// is the same across candidates, so the selectors differ only in that level.
        /// </summary>
        public static ETargets Manned5Kill = new ETargets()
        {
            Archetypes = new[] { Archetype.Fighter, Archetype.Racer },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = (entity) =>
            {
                return 1;
            },

        };
        public static ETargets Manned10Kill = new ETargets()
        {
            Archetypes = new[] { Archetype.Fighter, Archetype.Racer },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = (entity) =>
            {
                return 2;
            },

        };
        public static ETargets Manned15Kill = new ETargets()
        {
            Archetypes = new[] { Archetype.Fighter, Archetype.Racer },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = (entity) =>
            {
                return 3;
            },

        };
        public static ETargets Manned20Kill = new ETargets()
        {
            Archetypes = new[] { Archetype.Fighter, Archetype.Racer },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = (entity) =>
            {
                return 4;
            },

        };
        public static ETargets Manned25Kill = new ETargets()
        {
            Archetypes = new[] { Archetype.Fighter, Archetype.Racer },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = (entity) =>
            {
                return 5;
            },

        };
        public static ETargets Manned30Kill = new ETargets()
        {
            Archetypes = new[] { Archetype.Fighter, Archetype.Racer },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = (entity) =>
            {
                return 6;
            },

        };

        public static ETargets MannedHighestKills = new ETargets()
        {
            Factions = new[] { FactionType.Runners, FactionType.CIR, FactionType.Player },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = delegate (Entity e ) { return ((IMannable)e).Occupant.Kills; },
            RefineToOne = true
        };

        public static ETargets MannedHighestKillsNonLocalPlayer = new ETargets()
        {
            Factions = new[] { FactionType.Runners, FactionType.CIR, FactionType.Player },
            SpecialCase = delegate(Entity e ){ return ((IMannable)e).Occupant != null && ((IMannable)e).Occupant.ID != Game.Me; },
            RefineLogic = delegate (Entity e ) { return ((IMannable)e).Occupant.Kills; },
            RefineToOne = true
        };

        public static ETargets MannedLastKiller = new ETargets()
        {
            Factions = new[] { FactionType.Runners, FactionType.CIR, FactionType.Player },
            SpecialCase = ETargets.Manned.SpecialCase,
            RefineLogic = delegate (Entity e ) { return ((IMannable)e).Occupant.ID == e.LastAttacker ? -1 : 0; },
            RefineToOne = false
        };

        public static ETargets Tower = new ETargets()
        {
#pragma warning disable CS0612 // Type or member is obsolete
            EntityIDs = new[] { MobaDisplayEqualizer.CIRTowerID, MobaDisplayEqualizer.RunnerTowerID }
#pragma warning restore CS0612 // Type or member is obsolete
        };
        public static ETargets CIRTower = new ETargets()
        {
            EntityIDs = new[] { MobaDisplayEqualizer.CIRTowerID }
        };
        public static ETargets RunnerTower = new ETargets()
        {
            EntityIDs = new[] { MobaDisplayEqualizer.RunnerTowerID }
        };
        public static ETargets CIRDronebee = new ETargets()
        {
            Archetypes = new[] { Archetype.GlimmerBee }
        };
        public static ETargets RunnerDronebee = new ETargets()
        {
            Archetypes = new[] { Archetype.AngelBee }
        };
        public static ETargets CIRDronebeeRecent = new ETargets()
        {
            Archetypes = new[] { Archetype.GlimmerBee },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets RunnerDronebeeRecent = new ETargets()
        {
            Archetypes = new[] { Archetype.AngelBee },
            RefineLogic = entityTimeRefine(5000L)
        };
        /// <summary>
        /// The SpecialCase keeps only entities pending removal, which CanTargetPendingRemoval lets
        /// through.
        /// </summary>
        public static ETargets CIRDronebeeRecentDead = new ETargets()
        {
            Archetypes = new[] { Archetype.GlimmerBee },
            SpecialCase = delegate(Entity e)
            {
                return e.Pendingremoval;
            },
            RefineLogic = entityTimeRefine(5000L),
            CanTargetPendingRemoval = true
        };
        public static ETargets RunnerDronebeeRecentDead = new ETargets()
        {
            Archetypes = new[] { Archetype.AngelBee },
            SpecialCase = delegate(Entity e)
            {
                return e.Pendingremoval;
            },
            RefineLogic = entityTimeRefine(5000L),
            CanTargetPendingRemoval = true
        };

        public static ETargets MOBAAttach = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e is MOBAAttachEntity;
            }
        };
        public static ETargets MOBACollisions = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e is MOBACollisionboard;
            }
        };

        public static ETargets RunnerScow = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e.Archetype == Archetype.Scow;
            }
        };
        public static ETargets CIRScow = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.CIR && e.Archetype == Archetype.Scow;
            }
        };
        public static ETargets RunnerScowStructures = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e is Hull && e.Archetype == Archetype.Scow;
            }
        };
        public static ETargets CIRScowStructures = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.CIR && e is Hull && e.Archetype == Archetype.Scow;
            }
        };
        /// <summary>
        /// A Runner-faction entity with the CIRCarrier archetype. CIRCruiser is the mirror, a
        /// CIR-faction RunnerCarrier.
        /// </summary>
        public static ETargets RunnerCruiser = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e.Archetype == Archetype.CIRCarrier;
            }
        };
        public static ETargets CIRCruiser = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.CIR && e.Archetype == Archetype.RunnerCarrier;
            }
        };
        public static ETargets RunnerCruiserStructures = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e is Hull && e.Archetype == Archetype.CIRCarrier;
            }
        };
        public static ETargets CIRCruiserStructures = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.CIR && e is Hull && e.Archetype == Archetype.RunnerCarrier;
            }
        };
        public static ETargets RunnerGunboat = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e.Archetype == Archetype.Gunboat;
            }
        };
        public static ETargets CIRGunboat = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.CIR && e.Archetype == Archetype.Gunboat;
            }
        };
        public static ETargets RunnerGunboatStructures = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e is Hull && e.Archetype == Archetype.Gunboat;
            }
        };
        public static ETargets CIRGunboatStructures = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.CIR && e is Hull && e.Archetype == Archetype.Gunboat;
            }
        };
        public static ETargets CenterCrate = new ETargets()
        {
            EntityIDs = new[] { (ushort)4 },
            Archetypes = new[] { Archetype.Crate },
            CanTargetPendingRemoval = true
        };
        public static ETargets RunnerCrate = new ETargets()
        {
            EntityIDs = new[] { (ushort)14, (ushort)15 },
            Archetypes = new[] { Archetype.Crate },
            CanTargetPendingRemoval = true
        };
        public static ETargets CIRCrate = new ETargets()
        {
            EntityIDs = new[] { (ushort)16, (ushort)17 },
            Archetypes = new[] { Archetype.Crate },
            CanTargetPendingRemoval = true
        };
        public static ETargets RunnerCrateRecent = new ETargets()
        {
            EntityIDs = new[] { (ushort)14, (ushort)15 },
            Archetypes = new[] { Archetype.Crate },
            RefineLogic = entityTimeRefine(5000L)
        };
        public static ETargets CIRCrateRecent = new ETargets()
        {
            EntityIDs = new[] { (ushort)16, (ushort)17 },
            Archetypes = new[] { Archetype.Crate },
            RefineLogic = entityTimeRefine(5000L)
        };

        public static ETargets CIRSage = new ETargets()
        {
            EntityIDs = new[] { (ushort)17 },
            Archetypes = new[] { Archetype.Sage }
        };

        public static ETargets RunnerSage = new ETargets()
        {
            EntityIDs = new[] { (ushort)7 },
            Archetypes = new[] { Archetype.Sage }
        };

        public static ETargets CIRTowerCoreRecentDead = new ETargets()
        {
            EntityIDs = new[] { MobaDisplayEqualizer.CIRTowerID },
            RefineLogic = entityTimeRefine(3000L),
            CanTargetPendingRemoval = true
        };

        public static ETargets CIRTowerStructuresNearDeadCore = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                // A hull whose parent exists and is pending removal. The parent check comes first,
                // so a root hull with no parent fails safely.
                return e.Faction == FactionType.CIR && e is Hull && ((Hull)e).Parent != null && ((Hull)e).Parent.Pendingremoval == true;
            }
        };

        public static ETargets RunnerTowerCoreRecentDead = new ETargets()
        {
            EntityIDs = new[] { MobaDisplayEqualizer.RunnerTowerID },
            RefineLogic = entityTimeRefine(3000L),
            CanTargetPendingRemoval = true
        };

        public static ETargets RunnerTowerStructuresNearDeadCore = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e is Hull && ((Hull)e).Parent != null && ((Hull)e).Parent.Pendingremoval == true;
            }
        };

        /// <summary>
        /// The SpecialCase admits only living entities, and RefineLogic scores those 0. The 2000 ms
        /// time branch runs only for entities pending removal.
        /// </summary>
        public static ETargets CIRTowerStructureDead = new ETargets()
        {
            EntityIDs = new[] { MobaDisplayEqualizer.CIRTowerID },
            Archetypes = LeftMostTriBase.Archetypes,
            SpecialCase = delegate(Entity e)
            {
                return !e.Pendingremoval;
            },
            RefineLogic = delegate(Entity e)
            {
                if (e.Pendingremoval == false)
                    return 0;
                else return entityTimeRefine(2000L)(e);
            },
            CanTargetPendingRemoval = true
        };

        public static ETargets CIRTowerCoreNearDeadStructure = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                // Both the hull and its parent must still be living.
                return e.Faction == FactionType.CIR && e.Pendingremoval == false && e is Hull && ((Hull)e).Parent != null && ((Hull)e).Parent.Pendingremoval == false;
            }
        };

        public static ETargets RunnerTowerStructureDead = new ETargets()
        {
            EntityIDs = new[] { MobaDisplayEqualizer.RunnerTowerID },
            Archetypes = LeftMostTriBase.Archetypes,
            SpecialCase = delegate(Entity e)
            {
                return e.Pendingremoval == false;
            },
            RefineLogic = delegate(Entity e)
            {
                if (e.Pendingremoval == false)
                    return 0;
                else return entityTimeRefine(2000L)(e);
            },
            CanTargetPendingRemoval = true
        };

        public static ETargets RunnerTowerCoreNearDeadStructure = new ETargets()
        {
            SpecialCase = delegate(Entity e)
            {
                return e.Faction == FactionType.Runners && e.Pendingremoval == false && e is Hull && ((Hull)e).Parent != null && ((Hull)e).Parent.Pendingremoval == false;
            }
        };

        /// <summary>
        /// The CIR super entity scores -1. Everything else scores by the length of its rotational
        /// velocity, for example (3, 4, 0) gives 5.
        /// </summary>
        public static ETargets CIRNonAttachedNonSuper = new ETargets()
        {
            RefineLogic = delegate(Entity e)
            {
                if (e.Archetype == Archetype.CIRSuperEntity)
                    return -1;

                return e.RotationalVelocity.Length();
            }
        };

        public static ETargets RunnerNonAttachedNonSuper = new ETargets()
        {
            RefineLogic = delegate(Entity e)
            {
                if (e.Archetype == Archetype.RunnerSuperEntity)
                    return -1;

                return e.RotationalVelocity.Length();
            }
        };

        public static ETargets MobaBoss = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Valkaros, Archetype.China }
        };

        public static ETargets LastCaretakerSpawn = new ETargets()
        {
            EntityIDs = new ushort[] { 6 },
            SpecialCase = delegate(Entity e) { return e.ArchID == 1517; }
        };

        public static ETargets BottomTowersCIR = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirTowerBottom },
        };

        public static ETargets MiddleTowersCIR = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { 9 },
            SpecialCase = delegate(Entity e) { return e is Hull && ((Hull)e).Parent != null; }
        };

        public static ETargets TopTowersCIR = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirTowerTop },
        };

        public static ETargets BottomTowersRunners = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerTowerBottom },
        };

        public static ETargets MiddleTowersRunners = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { 29 },
            SpecialCase = delegate(Entity e) { return e is Hull && ((Hull)e).Parent != null; }
        };

        public static ETargets TopTowersRunners = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerTowerTop },
        };

        public static ETargets BottomOutpostStructuresCIR = new ETargets()
        {
            TargetUIDs = new List<ushort>() { MobaDisplayEqualizer.cirBottomHull1UID, MobaDisplayEqualizer.cirBottomOutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets MiddleOutpostStructuresCIR = new ETargets()
        {
            EntityIDs = new ushort[] { 13 },
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull && ((Hull)e).Parent != null; }
        };

        public static ETargets TopOutpostStructuresCIR = new ETargets()
        {
            TargetUIDs = new List<ushort>() { MobaDisplayEqualizer.cirTopOutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets BottomOutpostStructuresRunners = new ETargets()
        {
            TargetUIDs = new List<ushort>() { MobaDisplayEqualizer.runnerBottomHull1UID, MobaDisplayEqualizer.runnerBottomOutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets MiddleOutpostStructuresRunners = new ETargets()
        {
            EntityIDs = new ushort[] { 13 },
            Archetypes = new Archetype[] { Archetype.RunnerCarrier, Archetype.RunnerOutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull && ((Hull)e).Parent != null; }
        };

        public static ETargets TopOutpostStructuresRunners = new ETargets()
        {
            TargetUIDs = new List<ushort>() { MobaDisplayEqualizer.runnerTopOutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets BottomFrontTowerCIR = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirBottomFrontTower },
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            CheckValidSmart = true
        };

        public static ETargets MiddleFrontTowerCIR = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirMiddleFrontTower },
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            CheckValidSmart = true
        };

        public static ETargets TopFrontTowerCIR = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirTopFrontTower },
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            CheckValidSmart = true
        };

        /// <summary>
        /// This uses CIR archetypes with Runner tower IDs, as do the other Runner front-tower
        /// selectors.
        /// </summary>
        public static ETargets BottomFrontTowerRunners = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerBottomFrontTower },
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            CheckValidSmart = true
        };

        public static ETargets MiddleFrontTowerRunners = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerMiddleFrontTower },
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            CheckValidSmart = true
        };

        public static ETargets TopFrontTowerRunners = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerTopFrontTower },
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            CheckValidSmart = true
        };

        /// <summary>
        /// The "Living" variants drop CheckValidSmart and the archetype filter and only reject
        /// entities pending removal.
        /// </summary>
        public static ETargets BottomFrontTowerCIRLiving = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirBottomFrontTower },
            SpecialCase = delegate(Entity e) { return e.Pendingremoval == false; }
        };

        public static ETargets MiddleFrontTowerCIRLiving = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirMiddleFrontTower },
            SpecialCase = delegate(Entity e) { return e.Pendingremoval == false; }
        };

        public static ETargets TopFrontTowerCIRLiving = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.cirTopFrontTower },
            SpecialCase = delegate(Entity e) { return e.Pendingremoval == false; }
        };

        public static ETargets BottomFrontTowerRunnersLiving = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerBottomFrontTower },
            SpecialCase = delegate(Entity e) { return e.Pendingremoval == false; }
        };

        public static ETargets MiddleFrontTowerRunnersLiving = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerMiddleFrontTower },
            SpecialCase = delegate(Entity e) { return e.Pendingremoval == false; }
        };

        public static ETargets TopFrontTowerRunnersLiving = new ETargets()
        {
            EntityIDs = new ushort[] { MobaDisplayEqualizer.runnerTopFrontTower },
            SpecialCase = delegate(Entity e) { return e.Pendingremoval == false; }
        };

        public static ETargets AllCIROutposts = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { MobaDisplayEqualizer.cirBottomMaster, MobaDisplayEqualizer.cirMiddleMaster, MobaDisplayEqualizer.cirTopMaster },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets AllRunnerOutposts = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { MobaDisplayEqualizer.runnerBottomMaster, MobaDisplayEqualizer.runnerMiddleMaster, MobaDisplayEqualizer.runnerTopMaster },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets AllCIROutpostStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.CIRCarrier, Archetype.CIROutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets AllRunnerOutpostStructures = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RunnerCarrier, Archetype.RunnerOutpostHead },
            SpecialCase = delegate(Entity e) { return e is Hull; }
        };

        public static ETargets LastHitCIROutpostStructure = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { MobaDisplayEqualizer.cirBottomMaster, MobaDisplayEqualizer.cirMiddleMaster, MobaDisplayEqualizer.cirTopMaster },
            SpecialCase = delegate(Entity e) { return e is Hull; },
            RefineLogic = delegate(Entity e) { return e.LastAttacker == Game.Me ? -1 : 0; }
        };

        public static ETargets LastHitRunnerOutpostStructure = new ETargets()
        {
            MasterTargetUIDs = new List<ushort>() { MobaDisplayEqualizer.runnerBottomMaster, MobaDisplayEqualizer.runnerMiddleMaster, MobaDisplayEqualizer.runnerTopMaster },
            SpecialCase = delegate(Entity e) { return e is Hull; },
            RefineLogic = delegate(Entity e) { return e.LastAttacker == Game.Me ? -1 : 0; }
        };

        public static ETargets BaseRepulsor = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.RepulsorCore }
        };
       
        public static ETargets TutMercury = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is FirstMercuryMagcard; }
        };

        public static ETargets TutGhost = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is MagcardGauntlet; }
        };

        public static ETargets TutStrata = new ETargets()
        {
            SpecialCase = delegate(Entity e) { return e is StrataMagcard; }
        };

        /// <summary>
        /// Keeps only UtilityScanner instances with exactly two beacon targets. Other
        /// Scanner-archetype entities fail the type check.
        /// </summary>
        public static ETargets ScannerWithBeacons = new ETargets()
        {
            Archetypes = new Archetype[] { Archetype.Scanner },
            SpecialCase = delegate(Entity e) { var scnr = e as UtilityScanner; return scnr != null && scnr.BeaconTargets.Count == 2; }
        };
    }
}
