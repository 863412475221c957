/*
 * Builds a breakout-style mission, with a puck, a player-steered paddle and particle grids, inside
 * a rostrum arena by appending many GEvents to the shared Events list, then returns the configured
 * Mission. The events are chained through named flags: "locked" is set once the particle base is
 * frozen, and it gates the music, the dark energy force and, together with the caller's start
 * trigger, the puck spawn. "particlePassed" and "playerDead" both feed "fail", and
 * "particlesCleared" drives the clear bonuses. One setup event writes RostrumManager statics and
 * subscribes its handlers to EventManager, so breakout state is shared globally rather than held
 * by the Mission.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GUI;
using CydeTia.Audio;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Rostrum;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// xScale and yScale size the barrier rectangle centred on the origin, and maxPaddleHits
        /// and maxBackHits are copied into RostrumManager. particleOffset spaces the particle
        /// grids, and addShop appends a random shop keyed to the end trigger.
        /// </summary>
        private static Mission CreateBreakMission(String name, EventTrigger start, EventTrigger end, float xScale = 1850f, float yScale = 1260f, float boundWidth = 10f, int maxPaddleHits = 3, int maxBackHits = 3, float particleOffset = 60f, float fadeInTime = 5f, bool addShop = false)
        {
            // Half the arena width; at the default 1850 this is 925, so the base grid sits at x =
            // 925 - 300 = 625.
            float hScale = xScale * 0.5f;
            
            //Setup mission
            Mission mission = new Mission(name, 0, 0, Level.CreateBounds(2, 2), default(FactionType), null, 250f, false, false, false, null, false, null, default(HullSelectType), null, null, null, false, false, Alignment.Center, 1f);
            // Marks the mission for rostrum handling; the RostrumData arguments are passed through
            // as given.
            mission.IgnoreDifficulty = true;
            mission.IsRostrumMission = true;
            mission.RostrumData = new Rostrum.RostrumData(80, 2f, 350f, 0f, 0.985f, 0.01f, 500);
            // The low tint is the complement of the time particle tint and the high tint is the
            // tint itself, each converted to HSV with 0.2 as the fourth component.
            mission.RostrumData.LowHSV = new Vector4(DrawUtil.RGBToHSV(DrawUtil.GetComplementeryColor(RostrumManager.TimeParticleTint).ToVector3()), 0.2f);
            mission.RostrumData.MidHSV = Vector4.Zero;
            mission.RostrumData.HighHSV = new Vector4(DrawUtil.RGBToHSV(RostrumManager.TimeParticleTint.ToVector3()), 0.2f);

            //Create spawn event
            Events.Add(new GEvent(null, new EventAction[] { new ASpawnLocalPlayer(new Vector2(-xScale * 0.5f * 0.75f, 0), FriendlyFaction, 1, 2f, 1f, false, HullManager.DevHullTemplates[HullManager.D_PicoProbe.ID]["Master"], 0f) }));
            Events.Add(new GEvent(null, 0, 1, new AGen(() => PostProcessManager.FadeFromBlack(fadeInTime, true))));
            // One second in, the host is spawned and set to rank 0, then given
            // float.MaxValue-duration buffs, so they last for the whole mission.
            Events.Add(new GEvent(null, 0, 1, new TTime(1f), new ATGen(ETargets.Host, e => e.Spawn(true, false, false)), new ATGen(ETargets.Host, e => e.SetRank(0)), new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_Disable, BuffManager.S_MaxSpeed, BuffManager.S_FifthMass, BuffManager.State_SageLock)));
            // At time zero a barrier is traced around the xScale by yScale rectangle, and the
            // camera is pinned to the origin with a 1800 value.
            Events.Add(new GEvent(null, 0, 1, new TTime(0f), 

                //Rostrum Boundary Bounds
                new ABarrier(null, float.MaxValue, null, null, null, "circleFilled", BlendType.Additive, SBType.Ability, "shieldUp", ObstacleMaterialType.EMParticle)
                { 
                    Width = boundWidth, 
                    Positions = MathUtil.GetRectPoints(new RectangleF(xScale, yScale))
                },
                new ACameraMove(null, float.MaxValue, 1f, 1800f, 1f, "", true)
                {
                    Position = new Vector2(0, 0), 
                    IsAudioTarget = false,
                }));

            //Setup
            Events.Add(new GEvent(null, 0, 1, new AGen(() => { 
                // Makes the paddle tint match the time particle tint before any rostrum handlers
                // run.
                RostrumManager.BreakOutPaddleTint = RostrumManager.TimeParticleTint; 
                RostrumManager.MaxBackBarrierHits = maxBackHits;
                RostrumManager.MaxPaddleHits = maxPaddleHits;

                //Reset mouse bounds
                RostrumManager.MouseBoundSet(new RectangleF(-xScale * 0.5f, yScale * 0.5f, xScale * 0.25f, yScale), 3f, DrawUtil.TargetReticleGreen, LineDataManager.Dash);
  

                // Handlers on one multicast event run in subscription order, so collisions go to
                // particle attach, paddle-enemy, back barrier and then puck-enemy handling.
                EventManager.OnEntityCollision += RostrumManager.EMParticleAttach;
                EventManager.OnSpawn += RostrumManager.EMFieldAttach;
                EventManager.OnEntityCollision += RostrumManager.BreakOutPaddleEnemyCollision;

                EventManager.OnDeath += RostrumManager.EMBurstLogic;
                EventManager.OnEntityCollision += RostrumManager.BreakOutBackBarrierCollision;

                EventManager.OnSpawn += RostrumManager.BreakOutSpawnLogic;
                EventManager.OnEntityCollision += RostrumManager.BreakOutPuckEnemyCollision;
                // Keyed by the local ship's UID, so ClientManager.LocalShip must already exist
                // when this event fires.
                ClientManager.SpecialCaseUpdates.Add(ClientManager.LocalShip.UID, new InstanceMethod<Entity>(RostrumManager.UpdateMouseMovement));
            })));
            // Once the puck spawns, the audio listener follows the first valid breakout puck
            // target.
            Events.Add(new GEvent(null, 0, 1, new TSpawnEvent("puck"), new AGen(() => { AudioManager.ListenerTarget = ETargets.BreakoutPuck.GetFirstValidTarget(false); })));

            //Particle generation
            byte c = 7, cm = (byte)(c - 1);
            // The grids start this far left of the right edge, and the danglers begin one
            // particleOffset further left, at 565 with the defaults.
            float barrierOffset = 300f;
            Events.Add(new GEvent(null, 0, 1, new TTime(0.2f), 
                new AWObjectShape(WObjectShapeType.Grid, "breakoutBase", null, new Vector2(hScale - barrierOffset, 0), Vector2.UnitY, particleOffset, 0f, 1, 
                    new WObjectShapeData[] { 
                        new WObjectShapeData(c, WObjectData.R_NegativeParticle), 
                    }),
                new AWObjectShape(WObjectShapeType.Grid, "danglers", null, new Vector2(hScale - barrierOffset - particleOffset, 0), Vector2.UnitY, particleOffset, particleOffset, 4, 
                    new WObjectShapeData[] { 
                        new WObjectShapeData(cm, WObjectData.R_PositiveParticle),
                        new WObjectShapeData(c, WObjectData.R_NegativeParticle), 
                    })));
            // The "locked" flag fires four seconds after the base spawns and freezes the base's
            // friction and mass for the whole mission.
            Events.Add(new GEvent("locked", 0, 1, new TSpawnEvent("breakoutBase"),
                new ABuff(ETargets.BreakoutBase, float.MaxValue, BuffManager.RostrumTFreezeFriction, BuffManager.RostrumTFreezeMass, BuffManager.S_GrowthRayScale, BuffManager.S_GrowthRayScale)) { TriggerDelay = 4f });
            // After locking, the desired dark energy force points along negative x at its default
            // magnitude.
            Events.Add(new GEvent(null, 0, 1, new TEventF("locked"), new AGen(() => { RostrumManager.DesiredDarkEnergyForce = new Vector2(-RostrumManager.DarkEnergyForceMag_Def, 0) ; })));

            //Puck spawn
            Events.Add(new GEvent(null, 0, 1, new TSynch(float.MaxValue, null, start.Clone(), new TEventF("locked")), 
                new AWObject("puck", null, new Vector2(xScale * -0.25f, 0), WObjectData.R_BreakOutPuck)));

            //BreakOut notations
            Events.Add(new GEvent(null, 0, 0, new TReg("Back Barrier Hit", 1f), new AGen(() => PostProcessManager.PlayLargeExplosionFlash(ClientManager.LocalShip, 1f, true, true))));

            //Music
            Events.Add(new GEvent(null, 0, 1, new TEventF("locked"), new AMusic("subrostrum")));
            
            //End fail
            Events.Add(new GEvent("particlePassed", 0, 1, new TBRect(new Vector2(Boundaries.Left, 0), Vector2.UnitY, Boundaries.Size.Y, Boundaries.Size.X * 0.5f - xScale - 250f, ETargets.Object, 1, false, true)));
            // This flag is set when the host has used up its lives.
            Events.Add(new GEvent("playerDead", 0, 1, new TLivesDepleted(ETargets.Host, 1)));
            // This flag event only joins the two failure causes so that the end event can
            // reference a single name.
            Events.Add(new GEvent("fail", 1, 1, new ANull(), new TEventF("particlePassed"), new TEventF("playerDead")));
            // A passed particle fails the mission at once, while a destroyed probe waits three
            // seconds.
            Events.Add(new GEvent(null, 0, 1, new TEventF("particlePassed"), new AMissionFailure("Particle Passed Back Barrier.")) { TriggerDelay = 0f });
            Events.Add(new GEvent(null, 0, 1, new TEventF("playerDead"), new AMissionFailure("Pico Probe Destroyed.")) { TriggerDelay = 3f });

            //End success
            Events.Add(new GEvent("particlesCleared", 0, 1, new ANull(), new TKill(ETargets.BreakoutBase, 0), new TKill(ETargets.BreakoutDanglers, 0)));
            // The caller's end trigger is synchronised with the "fail" flag, and AMissionEnd runs
            // one second after that.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TEventF("fail"), end.Clone()), new AMissionEnd(FriendlyFaction)) { TriggerDelay = 1f });
            
            //Bonuses
            Events.Add(new GEvent(null, 0, 1, new TReg("Combo", 5f), new ABonusPlex(ETargets.Host, "Plinko", 1500, "Have the puck hit 5 particles in a row. Count is reset if the puck hits the paddle or the back barrier.")));
            Events.Add(new GEvent(null, 0, 1, new TReg("Combo", 9f), new ABonusPlex(ETargets.Host, "Mega Plinko", 3000, "Have the puck hit 9 particles in a row. Count is reset if the puck hits the paddle or the back barrier.")));

            // Both back barrier kill bonuses read the "Back Barrier Kill" register, at thresholds
            // of 10 and 20.
            Events.Add(new GEvent(null, 0, 1, new TReg("Back Barrier Kill", 10f), new ABonusPlex(ETargets.Host, "Nipping it in the Bud", 1500, "Destroy 10 particles by having them collide with the back barrier.")));
            Events.Add(new GEvent(null, 0, 1, new TReg("Back Barrier Kill", 20f), new ABonusPlex(ETargets.Host, "Root of the Problem", 3000, "Destroy 20 particles by having them collide with the back barrier.")));

            // A 150-second timer and "particlesCleared" are synchronised within a one-second
            // window.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TTime(150f), new TEventF("particlesCleared")), new ABonusPlex(ETargets.Host, "Break on Through", 1500, "Clear all particles in 150 seconds")));

            // These two flags are named so that the Perfect Paddling event can require both of
            // them.
            Events.Add(new GEvent("pristinePaddle", 0, 1, new TSynch(1f, new TReg("Paddle Hit", 1f), new TEventF("particlesCleared")), new ABonusPlex(ETargets.Host, "Pristine Paddle", 1500, "Complete mission with full sized paddle.")));
            Events.Add(new GEvent("bountifulBackBarrier", 0, 1, new TSynch(1f, new TReg("Back Barrier Hit", 1f), new TEventF("particlesCleared")), new ABonusPlex(ETargets.Host, "Bountiful Back Barrier", 1500, "Complete mission with full health back barrier.") ));

            // The triggers follow the action here, and both named bonus flags must fire.
            Events.Add(new GEvent(null, 0, 1, new ABonusPlex(ETargets.Host, "Perfect Paddling", 3000, "Complete Pristine Paddle and Bountiful Back Barrier bonuses."),
                new TEventF("pristinePaddle"), 
                new TEventF("bountifulBackBarrier")));

            // The shop events go into the same Events list and use their own clone of the end
            // trigger.
            if (addShop)
            {
                AddRandomShop(Events, ETargets.Host, end.Clone(), GetScenarioEQ(), GetScenarioHulls());
            }

            // The returned Mission carries only configuration, because the gameplay lives in the
            // Events entries added above.
            return mission;
        }
    }
}
