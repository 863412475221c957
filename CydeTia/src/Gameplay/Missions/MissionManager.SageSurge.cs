/*
 * Builds the Sage Surge rostrum mission, in which the player probe is spawned on a circle around
 * the origin and a central asteroid node is grown by repeatedly forcing its particle-disperse
 * ability. The mission succeeds when the node's bounding radius reaches winRadius and fails when
 * it shrinks below 1. The Mission object only carries the constructor settings and RostrumData;
 * all behaviour is added as GEvents to Events. Cloned start triggers drive the music and the
 * dispersal loop, the "win" event drives the bonuses, and the "ParticlePassed" and
 * "ParticleCollide" registries count particles for the scatter and collider bonuses.
 */
using System;

using Microsoft.Xna.Framework;

using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Missions
{
    #region Namesake
    public static partial class MissionManager
    {
        #region Rostrum

        //3d sage surge variant
        private static Mission CreateSageSurgeMission(string name, EventTrigger start, float mouseCircleRad = 650, float winRadius = 275, float scaleEmissionMod = 200, float swiftSurge = 90, int swiftSurgePlex = 1500,
            int zeroScatterPlex = 3000, int minimalScatter = 5, int minimalScatterPlex = 1500, int particleCollider = 12, int particleColliderPlex = 3000, bool addShop = false)
        {           
            // The boundary sits 100 units outside the player's mouse circle; with the default 650
            // it is 750, and it sets both the obstacle circle's radius and the outer crosshair's
            // size.
            float outerBoundary = mouseCircleRad + 100;

            Mission m;
            m = new Mission(name, 0, 0, Level.CreateBounds(2, 2), FactionType.None, null, 250, false, false, false, null, false, null, HullSelectType.None, null, null, null, false, true, Alignment.Center);
            m.IsRostrumMission = true;           
            m.RostrumData = new RostrumData(32, 2, 750, 1.25f, 0.9925f, 0.01f, 500);
            // Low and high HSV are paired opposites: low uses the complementary colour of
            // LightsOnTint and high uses the tint itself, each with 0.1 as the fourth component,
            // while mid is left at zero.
            m.RostrumData.LowHSV = new Vector4(DrawUtil.RGBToHSV(DrawUtil.GetComplementeryColor(RostrumManager.LightsOnTint).ToVector3()), 0.1f);
            m.RostrumData.MidHSV = Vector4.Zero;
            m.RostrumData.HighHSV = new Vector4(DrawUtil.RGBToHSV(RostrumManager.LightsOnTint.ToVector3()), 0.1f);

            #region MissionGoals
            // The player spawns at (-mouseCircleRad, 0), the leftmost point of the circle that
            // MouseCircleRadius later uses for movement, so it starts on that circle and faces
            // PiOver2.
            Events.Add(new GEvent(null, new EventAction[1]
                {
                    new ASpawnLocalPlayer(
                        Vector2.UnitX * -mouseCircleRad,
                        FriendlyFaction,
                        1, 2, 1, true, HullManager.DevHullTemplates[HullManager.D_PicoProbe.ID]["Empty"], MathHelper.PiOver2)
                }));

            //initial player disabling
            Events.Add(new GEvent(null, 0, 1,
                new TTime(1),
                new ATGen(ETargets.Host, (Entity e) => { e.Spawn(true, false, false); }, false),
                new ATGen(ETargets.Host, (Entity e) => { e.SetRank(0); }, false),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_Disable,
                    BuffManager.S_MaxSpeed, BuffManager.S_MaxSpeed, BuffManager.S_MaxSpeed, BuffManager.S_MaxSpeed, BuffManager.S_MassDouble, 
                    BuffManager.NegativeCharge, BuffManager.NegativeCharge, BuffManager.NegativeCharge, BuffManager.E_Invulnerability)
                ));

            //music
            Events.Add(new GEvent(null, 0, 1, start.Clone(),
                new AMusic("subrostrum")));

            //asteroidNova
            Events.Add(new GEvent(null, 0, 1, new TTime(1),
                new AWObject("node", null, Vector2.Zero, WObjectData.R_AsteroidNova, 0, 1, 1),
                new ABuff(ETargets.Node, float.MaxValue, BuffManager.S_ScaleToDoubleSize, BuffManager.S_ScaleToDoubleSize, 
                    BuffManager.F_FullStop, BuffManager.RostrumTFreezeMass,
                    BuffManager.PositiveCharge, BuffManager.PositiveCharge, BuffManager.PositiveCharge, 
                    BuffManager.PositiveCharge, BuffManager.PositiveCharge, BuffManager.PositiveCharge),
                new ABindAbility(ETargets.Node, AbilityManager.R_ParticleDisperse)
                ));

            // The inner event's interval is recomputed through SmartTime as scaleEmissionMod
            // divided by the node's radius, and the radius is clamped to at least 75. With the
            // default 200, a radius of 50 gives 200/75, about 2.67 s, a radius of 100 gives 2 s,
            // and a radius of 275 gives about 0.73 s, so dispersals speed up as the node grows.
            // The node is looked up as the first target of ETargets.Node, which is the "node"
            // object created by the asteroidNova event.
            Events.Add(new GEvent(null, 0, 1, start.Clone(), 
                new AEvent(new GEvent[1]
                {
                    new GEvent(null, 0, 0, new TSynch(1, new TEventF("win"),
                        new TTime(0) { SmartTime = () => { return scaleEmissionMod / Math.Max(ClientManager.EByID[ETargets.Node.GetTargets()[0]].BoundingSphere.Radius, 75); } }),                      
                        new ATGen(ETargets.Node, (Entity e) => 
                        { 
                            // This activates R_ParticleDisperse, which the asteroidNova event
                            // bound to the node; the start event's TriggerDelay of 1 postpones
                            // this loop.
                            e.ForceAbilityActivation(AbilityManager.R_ParticleDisperse.ID, 1, 0);
                        }, false))
                })               
                ) { TriggerDelay = 1f }
            );
            #endregion

            #region Camera
            #region Initial
                // The camera is fixed on the origin, where the node, the boundary circle and both
                // crosshairs are centred.
                Events.Add(new GEvent(null, 0, 1, new TTime(0),
                    new ACameraMove(null, float.MaxValue, 1, 1800, 1, "")
                    {
                        Position = Vector2.Zero,
                    })
                );
            #endregion
            #endregion

            #region Registries
            #region RostrumManager
            // Hooks the rostrum logic into global collision, spawn and death events and routes the
            // local ship's updates through mouse-on-circle movement. The last line needs
            // ClientManager.LocalShip to be set by the time this event runs.
            Events.Add(new GEvent(null, 0, 1,
                   new TTime(0),
                   new AGen(() =>
                   {
                       RostrumManager.BreakOutPaddleTint = new Color(255, 170, 115);
                       // The circle radius matches the player's spawn offset; if only one of them
                       // changed, the player would start off the circle.
                       RostrumManager.MouseCircleRadius = mouseCircleRad;
                       RostrumManager.MouseMoveSpeed = 0.3f;                     
                       EventManager.OnEntityCollision += RostrumManager.SurgeCollisionLogic;
                       EventManager.OnSpawn += RostrumManager.BreakOutSpawnLogic;
                       EventManager.OnSpawn += RostrumManager.EMFieldAttach;
                       EventManager.OnDeath += RostrumManager.EMBurstLogic;
                       ClientManager.SpecialCaseUpdates.Add(ClientManager.LocalShip.UID, RostrumManager.UpdateMouseMovementOnCircle);
                   })));

            //single particle passed.
            Events.Add(new GEvent(null, 0, 0,
                    new TReg("ParticlePassed", 1),
                    new ACue3D(SBType.Ability, "disableShield", Vector3.Zero),
                    new ABuff(ETargets.Node, float.MaxValue, BuffManager.RostrumDisperseScaleDownOnCollide),
                    new AGen(() => { PostProcessManager.PlayFeint(null, 1, true, false); })
                    ));

            //setup circle.
            Events.Add(new GEvent(null, 0, 1,
                    new AGen(() =>
                    {
                        // The obstacle is a circle of radius outerBoundary centred on the origin,
                        // with EMParticle material, added for every playable faction.
                        ClientManager.AddObstacle(new O_Circle(ClientManager.AddIANode(Vector2.Zero, Vector2.Zero, Vector2.Zero, outerBoundary, float.MaxValue), 
                            outerBoundary, ObstacleMaterialType.EMParticle, 25),
                            FactionManager.PlayableFactions, false, ObstructType.NONE);

                        //add vertical hairs
                        ClientManager.AddAttachedModel(ClientManager.AddIANode(Vector2.Zero, Vector2.Zero, Vector2.Zero, 1, float.MaxValue),                      
                           SimpleModelManager.CrossHair, RostrumManager.LightsOnTint, BlendType.Additive, float.MaxValue, outerBoundary, outerBoundary, 1f, 0.2f, 0.2f, 1, 0,0,0,0,-0.005f,0,0, false, 0.35f);

                        // The first crosshair is sized to outerBoundary and this one to winRadius,
                        // so the gap between them shows how far the node still has to grow to win.
                        ClientManager.AddAttachedModel(ClientManager.AddIANode(Vector2.Zero, Vector2.Zero, Vector2.Zero, 1, float.MaxValue),
                            SimpleModelManager.CrossHair, RostrumManager.LightsOnTint, BlendType.Additive, float.MaxValue, winRadius, winRadius , 1f, 0.2f, 0.2f, 1, 0, 0, 0, 0, 0.01f, 0, 0, false, 0.35f);
                    })));
            #endregion
            #endregion
            #region MissionTriggers
            //win by achieving max scale. 
            Events.Add(new GEvent("win", 0, 1, new TTGen(ETargets.Node, (Entity e) => { return e.BoundingSphere.Radius >= winRadius; }, 1, true)));

            //lose!
            Events.Add(new GEvent("lose", 0, 1,
                new TTGen(ETargets.Node, (Entity e) => { return e.BoundingSphere.Radius < 1; }, 1, true),
                new AMissionFailure("All Energy Dissipated")));
            #endregion

            #region MissionBonus
            //time bonus
            Events.Add(new GEvent(null, 0, 1,
                 new TEventF("win"),
                                           
                 new AParticleBurst(ETargets.Node, Vector3.Zero, Vector3.Zero, BurstDataManager.E_Luminade, RostrumManager.LightsOnTint, 0.6666f, true, 4, 0, 7),
                 new ACue(SBType.Rostrum, "timeRepulse"),
                 new ATGen(ETargets.Node, (Entity e) =>
                 {
                     // The win effects are centred on the node: a large flash and a time-slow
                     // effect, and then a sparkle emitter sized to the node's final bounding
                     // radius.
                     PostProcessManager.PlayLargeExplosionFlash(e);
                     PostProcessManager.PlayTimeSlow(e, 0.5f, 3, 1.5f);
                     // The game-time change uses the same 0.5, 3 and 1.5 values as the
                     // PlayTimeSlow call above it, so the actual time scaling follows the visual
                     // time-slow effect.
                     ClientManager.GameTimeMultiplier.AddDelta(new PD_Spline(0, -0.5f, 0.5f, 3, 1.5f));
                     ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, float.MaxValue, TempEmitterDataManager.SageSurgeDoubleScale, RostrumManager.LightsOnTint, e, e.BoundingSphere.Radius, 0.5f);
                 }, false), 
                 new ATGen(ETargets.SurgeParticle, (Entity e) => { e.Kill(false); }, false),
                 new ATGen(ETargets.Host, (Entity e) => { e.AddRumblePacket(3, 1, 1, 0, 0); }, false)                    
                 ));
            // The trigger pairs a TTime of swiftSurge with the win event. The bonus text rounds
            // swiftSurge to a multiple of 1, so the default 90 reads "under 90 seconds".
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TTime(swiftSurge), new TEventF("win")),
                new ABonusPlex(ETargets.Host, "Swift Surge", swiftSurgePlex, "Complete mission in under " + MathUtil.RoundToNearestMultipleOf(swiftSurge, 1) + " seconds.")));
            //particle passed bonus.
            Events.Add(new GEvent(null, 0, 1, 
                     new TSynch(1, new TReg("ParticlePassed", 1) {Accumalitive = true}, new TEventF("win")), //win is reg. single particle passes. if none have passed, we always win.
                     new ABonusPlex(ETargets.Host, "Zero Scatter", zeroScatterPlex, "Complete mission without letting a particle hit the outer boundary.")));
            // Minimal Scatter follows the same pattern as Zero Scatter, but its accumulative
            // registry threshold is minimalScatter (default 5) instead of 1.
            Events.Add(new GEvent(null, 0, 1,
                     new TSynch(1, new TReg("ParticlePassed", minimalScatter) { Accumalitive = true }, new TEventF("win")),
                     new ABonusPlex(ETargets.Host, "Minimal Scatter", minimalScatterPlex, "Complete mission without letting " + minimalScatter + " particles hit the outer boundary.")));
            //particle collision bonus.
            Events.Add(new GEvent(null, 0, 1, 
                    new TReg("ParticleCollide", particleCollider) { Accumalitive = true },
                    new ABonusPlex(ETargets.Host, "Particle Collider", particleColliderPlex, "Collide " + particleCollider + " particles against each other.")));

            // The shop is optional (off by default). When added, it opens on the win event and is
            // stocked from the scenario's equipment and hulls.
            if (addShop)
                AddRandomShop(Events, ETargets.Host, new TEventF("win"), GetScenarioEQ(), GetScenarioHulls());
            #endregion
            // The returned mission holds only the constructor settings and the rostrum data; the
            // events that run the mission stay in Events.
            return m;
        }
        #endregion
        #endregion
    }
}
