/*
 * Builds the event script for a two-sided lane battle between CIR and Runners. It creates a
 * Mission over an 18-by-6 grid. It then appends GEvent entries to the class-level Events list,
 * where each entry pairs triggers (time, spawn, kill, vote, named event) with actions. Named
 * events such as "gameOver", "exiting" and the music stages are declared with a string and picked
 * up by TEventF triggers, so an entry can refer to a name declared later in the list. The
 * singlePlayer and isVersus flags choose the local player's faction, the start delay, the
 * multiplayer vote and AI-replacement logic, how the AI rosters are spawned, and whether Runner
 * players get their own bonuses. Helper methods from the partial class add the creep, cruiser,
 * deployment, priority, path, messaging and shop logic.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Actions.Create;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Networking;
using CydeTia.Networking.Enums;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Returns the Mission, but the match rules are not stored on it here: they are appended to
        /// the shared Events list and to the shared rows and columns fields, so calling this also
        /// changes that class state. The defaults give a single-player match with the local player
        /// on CIR.
        /// </summary>
        private static Mission CreateMOBAMission(string legacyName, bool singlePlayer = true, bool isVersus = false)
        {
            // In versus the local player spawns into the Spectator faction; otherwise the player
            // joins CIR. The value is only used by the local-player spawn below.
            FactionType type = isVersus ? FactionType.Spectator : FactionType.CIR;
            // The start delay is 3 seconds offline and NetMatchStartTime in network play. It feeds
            // both faction spawn timers and the countdown message. That message's outer TTime(1)
            // plus inner TTime(startTime - 1) add up to startTime, for example 1 + 2 = 3 seconds
            // in single player.
            float startTime = singlePlayer ? 3f : NetMatchStartTime;
            // These tuning values are passed by position to both AI spawn actions and the template
            // spawns. hitByPFW is also the base of the hostility steps derived after the
            // spire-kill events.
            float baseHealth = 0.675f;
            float hitByPFW = 0.3f;
            float hitPlayersExtra = 0.3f;
            float timeFactor = 1f;
            float playerHitsPenalty = 2.25f;
            // Only the enemy procedural roster uses this choice (Rank4E in versus, Rank4EIfPool
            // otherwise). The friendly procedural roster always passes Rank4E.
            InstanceBool<Equipment> equip = isVersus ? Rank4E : Rank4EIfPool;

            // rows and columns are shared fields, and they must be set before Level.CreateBounds
            // reads them just below.
            rows = 6;
            columns = 18;

            // hit is reused later as the last argument of the boss-kill ACue3D calls.
            bool hit = true, hsv = true;
            HullSelectType ids = HullSelectType.Free;
            // The bounds come from the 18 columns by 6 rows set just above; the remaining
            // arguments are positional Mission settings.
            Mission m = new Mission(legacyName, 0, 0, Level.CreateBounds(columns, rows), 0, null, 250, true, hit, hsv, null, true, null, ids);
            m.AICommandsEnabled = true;
            m.BGTypeOffset = 0.25f;
            // Spawns the local player at the origin in the faction chosen from isVersus.
            Events.Add(new GEvent(null, new ASpawnLocalPlayer(Vector2.Zero, type, 0, 2, 1)));

            // A one-shot start event scales entity lighting by a random factor. The range is lower
            // (0.125 to 0.325) when god rays are enabled and higher (0.35 to 0.85) otherwise.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new AGen(delegate() { if (PostProcessManager.GodRayEnabled) SatelliteManager.MultiplyEntityLighting(MathUtil.RandFloat(0.125f, 0.325f, 0.80f)); else SatelliteManager.MultiplyEntityLighting(MathUtil.RandFloat(0.35f, 0.85f, 0.80f)); })));

            // Network-only setup: AI takes over for players who leave on either side, a
            // start-match vote is added, and a passed vote shows a 3-second notice and resets both
            // spawn timers.
            if (!singlePlayer)
            {
                // Both sides use Rank4E equipment for replacement AI, whatever the isVersus
                // choice.
                AddPlayerLeaveAIReplaceLogic(Events, FriendlyFaction, 5, 5, 1f, 1f, Rank4E);
                AddPlayerLeaveAIReplaceLogic(Events, EnemyFaction, 5, 5, 1f, 1f, Rank4E);

                AddStartMatchVoteLogic(Events);
                Events.Add(new GEvent(null, 0, 1, new TVote(VoteType.StartMatch, VoteState.Passed), new AEvent(new GEvent[] { new GEvent(null, 0, 1, new TTime(3, "Match about to begin..."), new EventAction[0]) }), new AGen(delegate()
                    {
                        // These lines address CIR and Runners directly, while the replacement
                        // logic above uses FriendlyFaction and EnemyFaction.
                        ClientManager.SpawnTimers[FactionType.CIR].TimeTillNextSpawn = 3f;
                        ClientManager.SpawnTimers[FactionType.Runners].TimeTillNextSpawn = 3f;
                    })));
            }

            // When a side's large base hub dies, the other side gets invulnerability for
            // float.MaxValue seconds, and the losing side's spawn timer is set to float.MaxValue,
            // which in effect ends its respawns.
            Events.Add(new GEvent("runnerSpireDead", 0, 1, new TKill(ETargets.RunnerLargeBaseHub), new ABuff(ETargets.CIR, float.MaxValue, BuffManager.E_Invulnerability), new ASetSpawnTimer(new SpawnTimer(FactionType.Runners, float.MaxValue))));
            Events.Add(new GEvent("cirSpireDead", 0, 1, new TKill(ETargets.CIRLargeBaseHub), new ABuff(ETargets.Runners, float.MaxValue, BuffManager.E_Invulnerability), new ASetSpawnTimer(new SpawnTimer(FactionType.CIR, float.MaxValue))));
            // Each manned Runner or CIR death calls AAdjustSpawnTimer(1) for that faction. These
            // entries pass 120 where most one-shot events pass 1.
            Events.Add(new GEvent("runnerDeath", 0, 120, new TKill(ETargets.RunnersManned), new AAdjustSpawnTimer(1, FactionType.Runners)));
            Events.Add(new GEvent("cirDeath", 0, 120, new TKill(ETargets.CIRManned), new AAdjustSpawnTimer(1, FactionType.CIR)));

            // With hitByPFW = 0.3, extra = 0.3 / 16 = 0.01875 and offset = 0.05625. Losing a super
            // entity lowers the losing side's manned hostility by extra and raises the other
            // side's by three times that.
            float extra = hitByPFW / 16f;
            float offset = extra * 3f;
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.RunnerSuperEntity), new AHostilityAdjust(ETargets.RunnersManned, -extra, -extra), new AHostilityAdjust(ETargets.CIRManned, offset, offset)));
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.CIRSuperEntity), new AHostilityAdjust(ETargets.CIRManned, -extra, -extra), new AHostilityAdjust(ETargets.RunnersManned, offset, offset)));

            // Both spawn timers start from NetMatchStartTime and startTime, so in single player
            // the sides still wait the 3-second delay.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASetSpawnTimer(new SpawnTimer(FriendlyFaction, NetMatchStartTime, startTime))));
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ASetSpawnTimer(new SpawnTimer(EnemyFaction, NetMatchStartTime, startTime))));
            // The delegate reads CurrentMission.Name when the message fires, not when the event is
            // built.
            Events.Add(new GEvent(null, 0, 1, new TTime(1), new AEvent(new GEvent(null, 0, 1, new TTime(startTime - 1, delegate() { return CurrentMission.Name + " about to begin..."; }), new EventAction[0]))));

            // The first manned spawn counts as the match start: it shows the alert, plays the
            // waypoint cue and gives all manned ships a 40-second defend-command buff.
            Events.Add(new GEvent(null, 0, 1, new TSpawn(ETargets.Manned), new AGen(delegate()
                {
                    UIManager.AddAlertMessage("The Match Has Begun!");
                }), new ACue(SBType.Ability, "waypointArrive"), new ABuff(ETargets.Manned, 40, BuffManager.S_DefendCommand)));

            // Runs once at time zero. Later events target the MOBA structures by ETargets, such as
            // towers, outposts, hubs and shield generators.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ACreateMOBA()));

            // Non-versus matches spawn procedural AI rosters at x = +5000 for the enemy and x =
            // -5000 for the friendly side. Versus matches spawn template entities for both named
            // factions at the origin instead.
            if (!isVersus)
            {
                Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnProceduralEntity(null, null, new Vector2(5000, 0), EnemyFaction, false, 0, playerHitsPenalty, 1, baseHealth, hitByPFW, hitPlayersExtra, timeFactor, 4, 200, 0, 5, 5, EntityManager.AI_MOBA, new Archetype[0]) { ValidAutoEquip = equip, SageChance = 1f, VeteranChance = 1f }));
                // In single player the friendly roster passes 1 instead of baseHealth (0.675) and
                // byte 3 instead of 4, so it differs from the enemy roster in those two arguments.
                Events.Add(new GEvent(null, 0, 1, new TTime(), new ASpawnProceduralEntity(null, null, new Vector2(-5000, 0), FriendlyFaction, false, 0, playerHitsPenalty, 1, singlePlayer ? 1 : baseHealth, hitByPFW, hitPlayersExtra, timeFactor, singlePlayer ? (byte)3 : (byte)4, 200, 0, 5, 5, EntityManager.AI_MOBA, new Archetype[0]) { ValidAutoEquip = Rank4E, SageChance = 1f, VeteranChance = 1f }));
            }
            else
            {
                // Both sides draw from HullManager.PrebuiltArray with the same tuning, so versus
                // rosters are symmetric.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ASpawnTemplateEntity(null, null, Vector2.Zero, FactionType.CIR, false, 0, playerHitsPenalty, 1, baseHealth, hitByPFW, hitPlayersExtra, timeFactor, 4, 0, 0, EntityManager.AI_MOBA, HullManager.PrebuiltArray)));
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new ASpawnTemplateEntity(null, null, Vector2.Zero, FactionType.Runners, false, 0, playerHitsPenalty, 1, baseHealth, hitByPFW, hitPlayersExtra, timeFactor, 4, 0, 0, EntityManager.AI_MOBA, HullManager.PrebuiltArray)));
            }

            // Structures and hubs get a 50 HP boost before FullRecover runs, so the heal fills the
            // boosted maximum. Manned ships get DynamicHostility and WasPlayerControlled set. A
            // second start-time event further down adds larger boosts to the same targets.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ABuff(ETargets.AllStructures, float.MaxValue, BuffManager.S_HPBoost50), new ABuff(ETargets.LargeBaseHub, float.MaxValue, BuffManager.S_HPBoost50), new ATGen(ETargets.AllStructures, new InstanceMethod<Entity>(delegate(Entity e) { e.FullRecover(false); }), false), new ATGen(ETargets.Manned, new InstanceMethod<Entity>(delegate(Entity e) { e.DynamicHostility = true; e.WasPlayerControlled = true; }), false)));

            // Two barriers are placed. MOBAAttach entities get a faction-less barrier using
            // ObstructAllButPath. MOBACollisions entities get an orange, Spectator-owned barrier
            // using ObstructWeapons.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ABarrier(ETargets.MOBAAttach, float.MaxValue, null, null, null, "circleFilled", BlendType.Additive, SBType.Ability, "shieldUp", ObstacleMaterialType.SmoothElastic, Obstacle.ObstructAllButPath), new ABarrier(ETargets.MOBACollisions, float.MaxValue, FactionManager.OFactions[FactionType.Spectator], DrawUtil.BrightFreeLancerOrange, null, "circleFilled", BlendType.Additive, SBType.Ability, "shieldUp", ObstacleMaterialType.SmoothElastic, Obstacle.ObstructWeapons)));

            // Each call pairs one side's towers with the opposing outposts for the dronebee
            // faction named in the middle argument. The CIR call uses the Runner towers and the
            // CIR outposts.
            AddMOBACreepLogic(ETargets.RunnerTower, ETargets.CIROutpost, FactionType.CIR, ETargets.CIRDronebeeRecent, ETargets.CIRDronebee);
            AddMOBACreepLogic(ETargets.CIRTower, ETargets.RunnerOutpost, FactionType.Runners, ETargets.RunnerDronebeeRecent, ETargets.RunnerDronebee);

            // Gives a 25% chance per qualifying dronebee kill. Both lambdas below read this local
            // by capture.
            float powerUpChance = 0.25f;

            // Only a CIR dronebee killed by a Runner manned ship counts. Each recently dead CIR
            // dronebee rolls ClientManager.Rand, and a roll under 0.25 leaves a permanent Runner
            // power-up where it died.
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.CIRDronebee, 1, ETargets.RunnersManned), new ATGen(ETargets.CIRDronebeeRecentDead, new InstanceMethod<Entity>(delegate(Entity e) 
            {
                if (ExtensionsUtil.NextFloat(ClientManager.Rand) < powerUpChance)
                {
                    ClientManager.CreateRandomPermanentPowerUp(e.Position2D, FactionType.Runners);
                }
            }))));

            // This mirrors the Runner case: a Runner dronebee killed by CIR manned ships may drop
            // a CIR power-up at its position.
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.RunnerDronebee, 1, ETargets.CIRManned), new ATGen(ETargets.RunnerDronebeeRecentDead, new InstanceMethod<Entity>(delegate(Entity e)
            {
                if (ExtensionsUtil.NextFloat(ClientManager.Rand) < powerUpChance)
                {
                    ClientManager.CreateRandomPermanentPowerUp(e.Position2D, FactionType.CIR);
                }
            }))));

            // The two cruiser paths are vertical lines at x = +800 for FFactions and x = -800 for
            // EFactions. Each runs from 3750 beyond Boundaries.Top to 3750 beyond
            // Boundaries.Bottom. The names "cirCruiser" and "runnerCruiser" identify them.
            float offset2 = 800f;
            float cruiserOff = 3750f;
            Events.Add(new GEvent(null, 0, 1, new TTime(), new APath(FFactions, float.MaxValue, 0.5f, 1, true, new Vector2(offset2, Boundaries.Top - cruiserOff), new Vector2(offset2, Boundaries.Bottom + cruiserOff)) { Name = "cirCruiser" },
                new APath(EFactions, float.MaxValue, 0.5f, 1, true, new Vector2(-offset2, Boundaries.Top - cruiserOff), new Vector2(-offset2, Boundaries.Bottom + cruiserOff)) { Name = "runnerCruiser" }));

            // The offset passed to each call matches the x of that faction's cruiser path above:
            // +800 for CIR and -800 for Runners.
            AddMOBACruiserLogic(ETargets.RunnerTower, FactionType.CIR, offset2);
            AddMOBACruiserLogic(ETargets.CIRTower, FactionType.Runners, -offset2);

            // Settings for the center crate drop. timer (250) is used as a distance here: it sets
            // the x offsets 62.5 and 187.5 and the positional grid argument, not a duration.
            float cooldown = 180;
            float timer = 250;
            byte pshStrength = 10;
            float distance = 500;
            // After the first manned spawn, a nested event fires every 180 seconds. It kills
            // leftover center crates, warns players and lays two crate grids, one 500 inside the
            // bottom bound at x = 62.5 and one 500 inside the top bound at x = 187.5. The crates
            // get 1.5 seconds of phase and invulnerability. A crate that enters the full-width
            // strip 235 below the top bound has all its buffs removed.
            Events.Add(new GEvent(null, 0, 1, new TSpawn(ETargets.Manned), new AEvent(new GEvent[]{ new GEvent(null, 0, 0, new TTime(cooldown), new ATGen(ETargets.CenterCrate, new InstanceMethod<Entity>(delegate(Entity e) { e.Kill(false); }), false), new AGen(delegate() { string blah = "cargo"; UIManager.AddAlertMessage("Warning, Incoming Cargo.", null, 0, null, blah); }), new AWObjectShape(WObjectShapeType.Grid, "centerCrate", null, new Vector2(timer * 0.25f, Boundaries.Bottom - distance), Vector2.UnitX, timer, 0, 1, new WObjectShapeData(pshStrength, WObjectData.MobaCrate)), 
                new AWObjectShape(WObjectShapeType.Grid, "centerCrate", null, new Vector2(timer * 0.75f, Boundaries.Top + distance), Vector2.UnitX, timer, 0, 1, new WObjectShapeData(pshStrength, WObjectData.MobaCrate)),
                new ABuff(ETargets.CenterCrate, 1.5f, BuffManager.Gen_IgnoreEnvironment, BuffManager.State_Phase, BuffManager.V_Invuln), new AEvent(new GEvent(null, 0, 1, new TBRect(new Vector2(0, Boundaries.Top - 235), Vector2.UnitX, Boundaries.Size.X, 1, ETargets.CenterCrate, 1, false, true),
                    new ATGen(ETargets.CenterCrate, new InstanceMethod<Entity>(delegate(Entity e) { e.RemoveAllBuffs(); }), false)))) })));

            // The reassignment does not touch the 180-second crate event, because that TTime
            // already got its value when it was constructed. Only the tower-crate events below use
            // 20.
            cooldown = 20;
            // Once a Runner tower falls, CIR gets a repeating 20-second spawn of two crates. They
            // sit at mirrored y positions, with both coordinates scaled by HullManager.MOBAScale,
            // and are capped at 16 CIRCrate entities. A distortion burst plays on the new crates.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerTower, 1), new AEvent(new GEvent(null, 0, 0, new TTime(cooldown), new AWObject("cirCrate", null, new Vector2(HullManager.MOBAScale * 1.82764f, HullManager.MOBAScale * 1.414599f), WObjectData.MobaCrate, HullManager.MOBAScale * 0.02f, 1, 1) { MaxEntityClamp = 16, MaxEntityTarget = ETargets.CIRCrate },
                new AWObject("cirCrate", null, new Vector2(HullManager.MOBAScale * 1.82764f, -HullManager.MOBAScale * 1.414599f), WObjectData.MobaCrate, HullManager.MOBAScale * 0.02f, 1, 1) { MaxEntityClamp = 16, MaxEntityTarget = ETargets.CIRCrate },
                new AParticleBurst(ETargets.CIRCrateRecent, Vector3.Zero, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, 2f, true, 1f, 0, 1, 0, 1, 1, SBType.Shot, "mineDrop1")))));
            // Mirror of the CIR crate drop with negated x, started by the first CIR tower loss.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRTower, 1), new AEvent(new GEvent(null, 0, 0, new TTime(cooldown), new AWObject("runnerCrate", null, new Vector2(-HullManager.MOBAScale * 1.82764f, HullManager.MOBAScale * 1.414599f), WObjectData.MobaCrate, HullManager.MOBAScale * 0.02f, 1, 1) { MaxEntityClamp = 16, MaxEntityTarget = ETargets.RunnerCrate },
                new AWObject("runnerCrate", null, new Vector2(-HullManager.MOBAScale * 1.82764f, -HullManager.MOBAScale * 1.414599f), WObjectData.MobaCrate, HullManager.MOBAScale * 0.02f, 1, 1) { MaxEntityClamp = 16, MaxEntityTarget = ETargets.RunnerCrate },
                new AParticleBurst(ETargets.RunnerCrateRecent, Vector3.Zero, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, 2f, true, 1f, 0, 1, 0, 1, 1, SBType.Shot, "mineDrop1")))));

            // Each call passes a tower target and the opposite side's recent player-like ships.
            // The Runner towers pair with the CIR ships, and the CIR towers with the Runner ships.
            AddAdvancedDeploymentLogic(ETargets.RunnerTower, ETargets.CIRPlayerLikeRecent);
            AddAdvancedDeploymentLogic(ETargets.CIRTower, ETargets.RunnerPlayerLikeRecent);

            // Boss scaling of 0.95 is passed for both the baseHealth and hitByPFW positions of the
            // boss spawn.
            float bossHPScale = 0.95f;

            // Once 7 Runner towers are dead, a CIR boss spawns at the CIR large base with a 1000
            // HP boost and 50% more damage. FullRecover runs after those buffs so the boss starts
            // at full boosted health, and then it is renamed "Extinguisher".
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerTower, 7), new ASpawnTemplateEntity("cirSage", ETargets.CIRLargeBase, Vector2.Zero, FactionType.CIR, true, 1, 3, 1, 1, bossHPScale, bossHPScale, 1f, 1, 0, 0, EntityManager.AI_MOBA, new HullTemplateData[] { HullManager.DH(HullManager.Duo_WolfAngel, "Sage") }),
                new ABuff(ETargets.CIRSage, float.MaxValue, BuffManager.S_HPBoost1000, BuffManager.S_DamageDealtEnhance50), new ATGen(ETargets.CIRSage, new InstanceMethod<Entity>(delegate(Entity e) { e.FullRecover(false); e.Name = "Extinguisher"; }), false)));

            // Mirror for the Runner side: the boss spawns after 7 CIR towers fall and is named
            // "Arch Sage".
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRTower, 7), new ASpawnTemplateEntity("runnerSage", ETargets.RunnerLargeBase, Vector2.Zero, FactionType.Runners, true, 1, 3, 1, 1, bossHPScale, bossHPScale, 1f, 1, 0, 0, EntityManager.AI_MOBA, new HullTemplateData[] { HullManager.DH(HullManager.Duo_WolfAngel, "Sage") }),
                new ABuff(ETargets.RunnerSage, float.MaxValue, BuffManager.S_HPBoost1000, BuffManager.S_DamageDealtEnhance50), new ATGen(ETargets.RunnerSage, new InstanceMethod<Entity>(delegate(Entity e) { e.FullRecover(false); e.Name = "Arch Sage"; }), false)));
            // The fifth AddAlertMessage argument names a cue or icon key per side; its meaning
            // lies in UIManager.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerSage), new AGen(delegate()
                {
                    string red = "redSageKill";
                    UIManager.AddAlertMessage("Arch Sage Defeated.", null, 0, null, red);
                })));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRSage), new AGen(delegate()
                {
                    string blue = "blueSageKill";
                    UIManager.AddAlertMessage("Extinguisher Defeated.", null, 0, null, blue);
                })));

            // Killing any MobaBoss with Runners credited gives every Runner manned ship the boss
            // damage and mitigation buffs for 180 seconds, a ping sound and an aim-cylinder model.
            // The next entry does the same for CIR.
            float bounty = 180;
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.MobaBoss, 1, ETargets.Runners), new ABuff(ETargets.RunnersManned, bounty, BuffManager.E_MOBABossDamage, BuffManager.E_MOBABossMitigation), new ACue3D(SBType.Ability, "periliumPing", ETargets.RunnersManned, Vector3.Zero, hit), new ATGen(ETargets.RunnersManned, new InstanceMethod<Entity>(delegate(Entity e) { ClientManager.AddAttachedModel(e, SimpleModelManager.AimCylinder, DrawUtil.FortifyTint, BlendType.Additive, 3, 2500, 2500, 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, false, 0.35f); }), false)));
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.MobaBoss, 1, ETargets.CIR), new ABuff(ETargets.CIRManned, bounty, BuffManager.E_MOBABossDamage, BuffManager.E_MOBABossMitigation), new ACue3D(SBType.Ability, "periliumPing", ETargets.CIRManned, Vector3.Zero, hit), new ATGen(ETargets.CIRManned, new InstanceMethod<Entity>(delegate(Entity e) { ClientManager.AddAttachedModel(e, SimpleModelManager.AimCylinder, DrawUtil.FortifyTint, BlendType.Additive, 3, 2500, 2500, 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, false, 0.35f); }), false)));

            // s is the priority given to structures near a dead tower core, and l the priority
            // given to a hub once its shield generators are down.
            float s = 6f;
            float l = 5f;
            // When a tower core dies, the structures near it get priority 6 with the flag true.
            // When a tower structure dies, the cores near it get priority 1 with the flag false.
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.CIRTowerCoreRecentDead), new APriorityAdjust(ETargets.CIRTowerStructuresNearDeadCore, s, s, true)));
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.RunnerTowerCoreRecentDead), new APriorityAdjust(ETargets.RunnerTowerStructuresNearDeadCore, s, s, true)));
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.CIRTowerStructureDead), new APriorityAdjust(ETargets.CIRTowerCoreNearDeadStructure, 1, 1, false)));
            Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.RunnerTowerStructureDead), new APriorityAdjust(ETargets.RunnerTowerCoreNearDeadStructure, 1, 1, false)));

            // A kill count of 0 is used the same way as in the Total Annihilation bonus, whose
            // text asks to destroy all of them. That event then raises the side's large base hub
            // priority to 5.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRShieldGenerator, 0), new APriorityAdjust(ETargets.CIRLargeBaseHub, l, l, true)));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerShieldGenerator, 0), new APriorityAdjust(ETargets.RunnerLargeBaseHub, l, l, true)));

            // Each lane's towers are linked to that lane's outpost structures with a factor of 1.
            // All outposts are linked to the large base structures with 1.25.
            MOBAStructurePriorityLogic(ETargets.TopTowersCIR, ETargets.TopOutpostStructuresCIR, 1);
            MOBAStructurePriorityLogic(ETargets.MiddleTowersCIR, ETargets.MiddleOutpostStructuresCIR, 1);
            MOBAStructurePriorityLogic(ETargets.BottomTowersCIR, ETargets.BottomOutpostStructuresCIR, 1);
            MOBAStructurePriorityLogic(ETargets.AllCIROutposts, ETargets.CIRLargeBaseStructures, 1.25f);
            MOBAStructurePriorityLogic(ETargets.TopTowersRunners, ETargets.TopOutpostStructuresRunners, 1);
            MOBAStructurePriorityLogic(ETargets.MiddleTowersRunners, ETargets.MiddleOutpostStructuresRunners, 1);
            MOBAStructurePriorityLogic(ETargets.BottomTowersRunners, ETargets.BottomOutpostStructuresRunners, 1);
            MOBAStructurePriorityLogic(ETargets.AllRunnerOutposts, ETargets.RunnerLargeBaseStructures, 1.25f);

            // Each front tower is paired with its "Living" target and the path faction group of
            // its own side: FFactions for CIR and EFactions for Runners.
            MOBATowerPathLogic(ETargets.TopFrontTowerCIR, ETargets.TopFrontTowerCIRLiving, FFactions);
            MOBATowerPathLogic(ETargets.MiddleFrontTowerCIR, ETargets.MiddleFrontTowerCIRLiving, FFactions);
            MOBATowerPathLogic(ETargets.BottomFrontTowerCIR, ETargets.BottomFrontTowerCIRLiving, FFactions);
            MOBATowerPathLogic(ETargets.TopFrontTowerRunners, ETargets.TopFrontTowerRunnersLiving, EFactions);
            MOBATowerPathLogic(ETargets.MiddleFrontTowerRunners, ETargets.MiddleFrontTowerRunnersLiving, EFactions);
            MOBATowerPathLogic(ETargets.BottomFrontTowerRunners, ETargets.BottomFrontTowerRunnersLiving, EFactions);

            AddMessagingLogic(FactionType.CIR);
            AddMessagingLogic(FactionType.Runners);

            // With NumActionsPerTrigger = 1, each firing runs one of the three alerts, so
            // successive generator kills step through the countdown messages.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRShieldGenerator, 1), new AGen(delegate() { UIManager.AddAlertMessage("Three CIR Shield Generators Remain."); }), new AGen(delegate() { UIManager.AddAlertMessage("Two CIR Shield Generators Remain."); }),
                new AGen(delegate() { UIManager.AddAlertMessage("One CIR Shield Generator Remain."); })) { NumActionsPerTrigger = 1 });
            // The hub-kill alert is a separate event from the spire-dead logic above; both react
            // to the same kill.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBaseHub), new AGen(delegate()
                {
                    string blah = "blueCoreKill";
                    UIManager.AddAlertMessage("CIR Core Destroyed!", null, 0, null, blah);
                })));

            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerShieldGenerator, 1), new AGen(delegate() { UIManager.AddAlertMessage("Three Runner Shield Generators Remain."); }), new AGen(delegate() { UIManager.AddAlertMessage("Two Runner Shield Generators Remain."); }),
                new AGen(delegate() { UIManager.AddAlertMessage("One Runner Shield Generator Remain."); })) { NumActionsPerTrigger = 1 });
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBaseHub), new AGen(delegate()
                {
                    string red = "redCoreKill";
                    UIManager.AddAlertMessage("Runner Core Destroyed!", null, 0, null, red);
                })));

            // This second start event adds larger boosts on top of the earlier ones: all
            // structures gain HP, damage and hull; hubs gain more HP; base and outpost structures
            // get 300 and 100 extra. FullRecover runs again after these buffs, and the MegaTurret
            // gets an infinite payload.
            Events.Add(new GEvent(null, 0, 1, new TTime(), new ABuff(ETargets.AllStructures, float.MaxValue, BuffManager.S_HPBoost100, BuffManager.S_DamageDealtEnhance75, BuffManager.S_HullBoost33),
                new ABuff(ETargets.LargeBaseHub, float.MaxValue, BuffManager.S_HPBoost100),
                new ABuff(ETargets.RunnerLargeBaseStructures, float.MaxValue, BuffManager.S_HPBoost300),
                new ABuff(ETargets.CIRLargeBaseStructures, float.MaxValue, BuffManager.S_HPBoost300),
                new ABuff(ETargets.RunnerOutpostStructures, float.MaxValue, BuffManager.S_HPBoost100),
                new ABuff(ETargets.CIROutpostStructures, float.MaxValue, BuffManager.S_HPBoost100),
                new ATGen(ETargets.AllStructures, new InstanceMethod<Entity>(delegate(Entity e){ e.FullRecover(false); })),
                new ABuff(ETargets.MegaTurret, float.MaxValue, BuffManager.Gen_InfinitePayload)));

            // Single-player only. CIR player-like spawns get +10% damage, and players get the +20%
            // damage buff listed twice.
            if (singlePlayer)
            {
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.CIRPlayerLikeRecent), new ABuff(ETargets.CIRPlayerLikeRecent, float.MaxValue, BuffManager.S_DamageDealtEnhance10)));
                Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.PlayersRecent), new ABuff(ETargets.PlayersRecent, float.MaxValue, BuffManager.S_DamageDealtEnhance20, BuffManager.S_DamageDealtEnhance20)));
            }

            // Every manned spawn gets the spire-mode buffs, a full heal and Priority set to
            // MissionFadeInTime. It also gets 3 seconds of phase and V_SpawnInvuln, which is
            // passed with duration 0.
            Events.Add(new GEvent(null, 0, 0, new TSpawn(ETargets.MannedRecent), new ABuff(ETargets.MannedRecent, float.MaxValue, BuffManager.S_SpireMode, BuffManager.S_SpireModePlayer), new ATGen(ETargets.MannedRecent, new InstanceMethod<Entity>(delegate(Entity e) { e.FullRecover(false); e.Priority = MissionFadeInTime; })),
                new ABuff(ETargets.MannedRecent, 3, BuffManager.State_Phase), new ABuff(ETargets.MannedRecent, 0, BuffManager.V_SpawnInvuln)));
            
            // The 12-second "Match Ending" message matches the 12-second TriggerDelay on
            // AMissionEnd below, so the mission ends when the message's timer runs out. The winner
            // is the side whose opponent's large base fell.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBase), new AEvent(new GEvent(null, 0, 1, new TTime(12f, "CIR Wins! Match Ending."), new EventAction[0]))));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBase), new AEvent(new GEvent(null, 0, 1, new TTime(12f, "Runners Win! Match Ending."), new EventAction[0]))));

            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBase), new AMissionEnd(FactionType.CIR, null, null, true)) { TriggerDelay = 12f });
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBase), new AMissionEnd(FactionType.Runners, null, null, true)) { TriggerDelay = 12f });

            // "exiting" fires 11 seconds after gameOver, one second before the 12-second mission
            // end. This lets the end-of-match bonuses that wait on "exiting" be awarded first.
            Events.Add(new GEvent("exiting", 0, 1, new TEventF("gameOver"), new EventAction[0]) { TriggerDelay = 11f });
            // NetManager.WriteScore runs as soon as gameOver fires, before the delayed exit
            // events.
            Events.Add(new GEvent(null, 0, 1, new TEventF("gameOver"), new AGen(NetManager.WriteScore)));

            // Each music stage replays its own playlist every 300 seconds until the next stage's
            // named event fires.
            float matchDuration = 300;

            // The first manned spawn starts the Normal playlist. The nested event combines
            // "difficultMusic" and a 300-second timer in a TSynch and replays Normal.
            Events.Add(new GEvent(null, 0, 1, new TSpawn(ETargets.Manned), new AMusic(AudioManager.PList_Normal),
                new AEvent(new GEvent(null, 0, 0, new TSynch(1, new TEventF("difficultMusic"), new TTime(matchDuration)), new AMusic(AudioManager.PList_Normal)))));
            // "difficultMusic" takes towers killed (3 per side) and outposts killed (the default
            // count) as triggers. Its APack plays Difficult and sets up the same replay-until-next
            // pattern, keyed on "hardMusic".
            Events.Add(new GEvent("difficultMusic", 1, 1, new APack(new EventAction[] { new AMusic(AudioManager.PList_Difficult),
                new AEvent(new GEvent(null, 0, 0, new TSynch(1, new TEventF("hardMusic"), new TTime(matchDuration)), new AMusic(AudioManager.PList_Difficult))) }),
                new TKill(ETargets.RunnerTower, 3), new TKill(ETargets.CIRTower, 3), new TKill(ETargets.CIROutpost), new TKill(ETargets.RunnerOutpost)));
            // "hardMusic" uses the higher counts of 6 towers and 2 outposts, and its replay loop
            // waits for "bossMusic".
            Events.Add(new GEvent("hardMusic", 1, 1, new APack(new EventAction[] { new AMusic(AudioManager.PList_Hard), 
                new AEvent(new GEvent(null, 0, 0, new TSynch(1, new TEventF("bossMusic"), new TTime(matchDuration)), new AMusic(AudioManager.PList_Hard))) }),
                new TKill(ETargets.RunnerTower, 6), new TKill(ETargets.CIRTower, 6), new TKill(ETargets.CIROutpost, 2), new TKill(ETargets.RunnerOutpost, 2)));
            // Each "bossMusic" trigger combines "winMusic" with an all-dead (count 0) tower or
            // outpost kill for one side.
            Events.Add(new GEvent("bossMusic", 1, 1, new AMusic(AudioManager.PList_Boss),
                new TSynch(1, new TEventF("winMusic"), new TKill(ETargets.RunnerTower, 0)),
                new TSynch(1, new TEventF("winMusic"), new TKill(ETargets.CIRTower, 0)),
                new TSynch(1, new TEventF("winMusic"), new TKill(ETargets.CIROutpost, 0)),
                new TSynch(1, new TEventF("winMusic"), new TKill(ETargets.RunnerOutpost, 0))));
            // "winMusic" plays the single "promise" track on a large base hub kill.
            Events.Add(new GEvent("winMusic", 1, 1, new AMusic(new string[] { "promise" }), new TKill(ETargets.CIRLargeBaseHub), new TKill(ETargets.RunnerLargeBaseHub)));

            // The kill counts are bytes, so they must stay at or below 255; playerDests at 250 is
            // close to that limit.
            byte enemiesToDestory = 50;
            byte largeNumber = 100;
            byte playerDests = 250;
            int victory = 2500;
            int bounty2 = 4000;
            int bounty3 = 7000;
            int bounty4 = 5000;
            int bounty5 = 3000;
            int bounty6 = 4000;
            int bounty7 = 2500;

            // CIR players' bonuses are always added. The matching Runner set is added only in
            // multiplayer versus.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerLargeBase), new ABonusPlex(ETargets.CIRPlayers, "Victory", victory, "Win the battle.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnersManned, enemiesToDestory), new ABonusPlex(ETargets.CIRPlayers, "The Good Fight", bounty2, "Defeat " + enemiesToDestory + " enemies as a team.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnersManned, largeNumber), new ABonusPlex(ETargets.CIRPlayers, "Hardfought", bounty3, "Defeat " + largeNumber + " enemies as a team.")));
            // The third TKill argument limits credit to CIR player-like killers, which is what the
            // "only manned ships" text refers to.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerDronebee, playerDests, ETargets.CIRPlayerLike), new ABonusPlex(ETargets.CIRPlayers, "Creepers", bounty4, "Destroy " + playerDests + " drones as a team. Only manned ships count as valid destroyers.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.MobaBoss, 3, ETargets.CIR), new ABonusPlex(ETargets.CIRPlayers, "Like a Boss", bounty5, "Defeat 3 bosses as a team.")));
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RunnerSuperEntity, 0), new ABonusPlex(ETargets.CIRPlayers, "Total Annihilation", bounty6, "Destroy all enemy super structures.")));
            // "Flawless Victory" combines a CIR tower kill trigger and gameOver in a TSynch.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.CIRTower), new TEventF("gameOver")), new ABonusPlex(ETargets.CIRPlayers, "Flawless Victory", bounty7, "Win the match without losing a tower.")));

            // Runner player bonuses mirror the CIR set and are only added when the match is both
            // networked and versus.
            if (!singlePlayer && isVersus)
            {
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRLargeBase), new ABonusPlex(ETargets.RunnerPlayers, "Victory", victory, "Win the battle.")));
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRManned, enemiesToDestory), new ABonusPlex(ETargets.RunnerPlayers, "The Good Fight", bounty2, "Defeat " + enemiesToDestory + " enemies as a team.")));
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRManned, largeNumber), new ABonusPlex(ETargets.RunnerPlayers, "Hardfought", bounty3, "Defeat " + largeNumber + " enemies as a team.")));
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRDronebee, playerDests, ETargets.RunnerPlayerLike), new ABonusPlex(ETargets.RunnerPlayers, "Creepers", bounty4, "Destroy " + playerDests + " drones as a team. Only manned ships count as valid destroyers.")));
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.MobaBoss, 3, ETargets.Runners), new ABonusPlex(ETargets.RunnerPlayers, "Like a Boss", bounty5, "Defeat 3 bosses as a team.")));
                Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.CIRSuperEntity, 0), new ABonusPlex(ETargets.RunnerPlayers, "Total Annihilation", bounty6, "Destroy all enemy super structures.")));
                Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(ETargets.RunnerTower), new TEventF("gameOver")), new ABonusPlex(ETargets.RunnerPlayers, "Flawless Victory", bounty7, "Win the match without losing a tower.")));
            }

            // Once "exiting" fires, each nested time-zero event awards 2000 to the player who
            // leads one statistic: kills, kills minus deaths, structures, objects, healing and
            // damage.
            Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(), new ABonusPlex(ETargets.PlayerWithHighestKills, "Top Gun", 2000, "Complete mission with highest number of enemies defeated.")))));
            Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(), new ABonusPlex(ETargets.PlayerAce, "Ace", 2000, "Complete mission with highest (Enemy Defeated minus Death) count.")))));
            Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(), new ABonusPlex(ETargets.PlayerWithHighestStructuresDestroyed, "Wrecking Ball", 2000, "Complete mission with highest number of structures destroyed.")))));
            Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(), new ABonusPlex(ETargets.PlayerWithHighestObjectsDestroyed, "Scavanger", 2000, "End the match with highest object destroyed count.")))));
            Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(), new ABonusPlex(ETargets.PlayerWithHighestHealing, "Medic", 2000, "End the match with highest healing dealt.")))));
            Events.Add(new GEvent(null, 0, 1, new TEventF("exiting"), new AEvent(new GEvent(null, 0, 1, new TTime(), new ABonusPlex(ETargets.PlayerWithHighestDamageDealt, "Devastator", 2000, "End the match with highest damage dealt.")))));

            // gameOver is declared last but is already referenced by name above. It takes a kill
            // of either large base as a trigger, and ANull gives it no effect of its own.
            Events.Add(new GEvent("gameOver", 1, 1, new ANull(), new TKill(ETargets.RunnerLargeBase, 1), new TKill(ETargets.CIRLargeBase, 1)));
            // The random shop for players receives a gameOver TEventF trigger, along with the
            // scenario equipment and hulls.
            AddRandomShop(Events, ETargets.Players, new TEventF("gameOver"), GetScenarioEQ(), GetScenarioHulls());

            // The returned mission carries only the constructor settings and the flags set after
            // it; the match scripting lives in Events.
            return m;
        }
    }
}
