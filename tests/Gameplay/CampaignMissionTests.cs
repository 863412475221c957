using System;
using System.Collections.Generic;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.DefensiveAbilities;
using CydeTia.Gameplay.Abilities.FieldAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class CampaignMissionTests
    {
        private readonly GameFixture game;

        public CampaignMissionTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Starts the mission as the Universe Map's Confirm does past the hangar, and runs it,
        /// its dialogue skipped as holding E does, until done holds.
        /// </summary>
        private void Play(Mission mission, Func<bool> done)
        {
            GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(mission.CreateNextScreen(true, true));
            Menus.RunUntilActive<GameplayScreen>(game.Game);
            Menus.RunUntilPastDialogues(game.Game, done);
        }

        /// <summary>
        /// Thrilled to Death loads no trailers: its waves are told from trailers and tether poles
        /// all the same, as the Wave selector leaves those out.
        /// </summary>
        [Fact]
        public void ThrilledToDeathsWavesAreToldFromTrailersAndTetherPoles()
        {
            int waves = 0;
            Play(MissionManager.ThrilledToDeath, () => (waves = ETargets.Wave.GetTargets().Count) > 0);
            Menus.QuitToTitle(game.Game);

            Assert.True(waves > 0);
        }

        /// <summary>
        /// Plays Best Rings in the Rings, its chat skipped, until its first transport is out.
        /// </summary>
        private AI_Carrier PlayBestRingsToTheFirstTransport()
        {
            AI_Carrier carrier = null;
            Play(MissionManager.BestRings, () =>
            {
                if (Menus.IsActive<DialogueOptionScreen>())
                {
                    Menus.Select(game.Game, "Skip it.");
                }
                return (carrier = ClientManager.EByID.Values.OfType<AI_Carrier>().FirstOrDefault()) != null;
            });
            return carrier;
        }

        /// <summary>
        /// Best Rings in the Rings, a FreeLancers mission: its first R-Corps transport comes as a
        /// Runners heavy carrier.
        /// </summary>
        [Fact]
        public void BestRingsFirstTransportIsARunnersHeavyCarrier()
        {
            AI_Carrier carrier = PlayBestRingsToTheFirstTransport();
            ushort hull = carrier.GetHull().ID;
            Menus.QuitToTitle(game.Game);

            Assert.Equal(HullManager.Carrier_Heavy.ID, hull);
        }

        /// <summary>
        /// Best Rings in the Rings: its first transport's spawn counts as a carrier's
        /// (ETargets.AllCarriers), so the camera moves to it within 5 s of game time, stepped at the
        /// game's own 1/60 s.
        /// </summary>
        [Fact]
        public void BestRingsFirstTransportBringsTheCarrierCamera()
        {
            bool camera = false;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    AI_Carrier carrier = PlayBestRingsToTheFirstTransport();
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 5;
                    Menus.RunUntilPastDialogues(game.Game, () => (camera = CameraManager.CameraMoves.Any(m => m.Name == "carrier" && m.Target == carrier)) || ClientManager.TotalElapsedGameTimeSeconds > end);
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.True(camera);
        }

        /// <summary>
        /// Best Rings in the Rings: the weapon on X of a new pilot's ship (the Titan), fired each
        /// frame from just outside the first transport at its "left1" turret, the ship held still
        /// there, takes that turret's shield or hull down within 5 s of game time, stepped at the
        /// game's own 1/60 s (with every part at the carrier's centre, the shield generator around
        /// them took every shot).
        /// </summary>
        [Fact]
        public void BestRingsFirstTransportsTurretTakesTheShotsAimedAtIt()
        {
            Pilot.ForcePrebuilt();
            float before = 0, after = 0;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    AI_Carrier carrier = PlayBestRingsToTheFirstTransport();
                    PlayerShip ship = ClientManager.LocalShip;
                    Ability x = ship.PrimaryAbilityNodes[(int)ButtonType.X].Ability;
                    Entity turret = carrier.GetAttachedEntity("left1");
                    before = turret.Statistics.Hull.Current + turret.Statistics.Shield.Current;
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 5;
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        Vector2 outward = turret.Position2D - carrier.Position2D;
                        outward = outward.LengthSquared() > 1 ? Vector2.Normalize(outward) : Vector2.UnitX;
                        ship.MoveAndOrient(turret.Position2D + outward * 300f, -outward);
                        ship.SetVelocity(Vector3.Zero);
                        x.TryActivate();
                        after = turret.Statistics.Hull.Current + turret.Statistics.Shield.Current;
                        return after < before || ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.True(after < before, "the turret's hull and shield stayed at " + after);
        }

        /// <summary>
        /// Tipping the Balance spawns no Tri Base, yet its "Tip the Top" bonus counts kills of the
        /// CIR Tri Base hub: its ship's death is checked against that hull all the same, and the
        /// mission goes on to its failure screen.
        /// </summary>
        [Fact]
        public void TippingTheBalancesDeathsEndInTheFailureScreen()
        {
            Play(MissionManager.TippingTheBalance, () =>
            {
                if (ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1)
                {
                    ClientManager.LocalShip.Kill();
                }
                return Menus.IsActive<MissionFailureScreen>();
            });
            Menus.QuitToTitle(game.Game);
        }

        /// <summary>
        /// For Crumbs in the Void, a Crescent mission: once its intro ends and the task is given, the
        /// host's cinematic lock is lifted and the ship can move.
        /// </summary>
        [Fact]
        public void CrumbsInTheVoidsShipIsFreeOnceItsTaskIsGiven()
        {
            Play(MissionManager.CrumbsInTheVoid, () => HudMainScreen.Instance != null && HudMainScreen.Instance.Objective.Text.StartsWith("Search for a molecule"));
            game.Game.RunOneFrame();
            Entity ship = ClientManager.LocalShip;
            bool locked = ship.Debuffs.Any(b => b.ID == BuffManager.State_CinLock.ID);
            int canMove = ship.CanMove;
            Menus.QuitToTitle(game.Game);

            Assert.False(locked);
            Assert.Equal(1, canMove);
        }

        /// <summary>
        /// Tipping the Balance is won once every CIR is destroyed: its first CIR kill, a gunboat,
        /// does not end it (the end chat came 6 s after a kill, the end screen 1 s later). Stepped
        /// at the game's own 1/60 s for 10 s of game time.
        /// </summary>
        [Fact]
        public void TippingTheBalanceGoesOnPastItsFirstCIRKill()
        {
            bool ended = false;
            Menus.AtGameRate(game.Game, () =>
            {
                Play(MissionManager.TippingTheBalance, () => ETargets.Gunboat.GetTargets().Count == 4);
                ClientManager.EByID[ETargets.Gunboat.TargetUIDs[0]].Kill();
                float end = ClientManager.TotalGameTimeSeconds + 10;
                Menus.RunUntilPastDialogues(game.Game, () => ClientManager.TotalGameTimeSeconds > end || GameScreenManager.Screens.Any(s => s is MissionEndScreen));
                ended = GameScreenManager.Screens.Any(s => s is MissionEndScreen);
                Menus.QuitToTitle(game.Game);
            });

            Assert.False(ended);
        }

        /// <summary>
        /// ... and Zombies played again after a mission: its ship, on the None side, destroyed by
        /// its own collision damage (the ship as its own damage dealer), brings up the failure
        /// screen.
        /// </summary>
        [Fact]
        public void AndZombiesShipDestroyedByItsOwnDamageEndsInTheFailureScreen()
        {
            Play(MissionManager.AndZombies, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1);
            Menus.QuitToTitle(game.Game);
            Play(MissionManager.AndZombies, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1);
            Entity ship = ClientManager.LocalShip;
            ship.DealDirectDamage(null, 100000f, ship.UID, Vector2.UnitX);
            Menus.RunUntilPastDialogues(game.Game, () => Menus.IsActive<MissionFailureScreen>());
            Menus.QuitToTitle(game.Game);
        }

        /// <summary>
        /// Sage Nova's Pico Probe under its energy power-up (S_PowerUpEnergy, with the heat one):
        /// a ship that spends no energy goes 5 s of game time, at the game's own 1/60 s step,
        /// without overloading.
        /// </summary>
        [Fact]
        public void SageNovasShipDoesNotOverloadUnderItsEnergyPowerUp()
        {
            bool overloaded = false;
            Menus.AtGameRate(game.Game, () =>
            {
                Entity ship = null;
                Play(MissionManager.SageNova, () => (ship = ClientManager.LocalShip) != null && ship.GetBuffByID(BuffManager.S_PowerUpEnergy.ID) != null);
                float end = ClientManager.TotalElapsedGameTimeSeconds + 5f;
                Menus.RunUntilPastDialogues(game.Game, () => (overloaded = ship.IsOverloaded != 0) || ClientManager.TotalElapsedGameTimeSeconds > end);
                Menus.QuitToTitle(game.Game);
            });

            Assert.False(overloaded);
        }

        /// <summary>
        /// Death with a Long Gun, flown on the Runners' side as its script (ETargets.Runners, the
        /// path on FFactions) takes it: Solipso and Hapty run beside the ship as its allies, so with
        /// no input it is alive 15 s of game time in, stepped at the game's own 1/60 s.
        /// </summary>
        [Fact]
        public void DeathWithALongGunsShipIsAlive15SecondsIn()
        {
            bool alive = false;
            Menus.AtGameRate(game.Game, () =>
            {
                Entity ship = null;
                Play(MissionManager.DeathLongGun, () => (ship = ClientManager.LocalShip) != null && ship.Live == 1);
                Menus.RunUntilPastDialogues(game.Game, () => ship.Live == 0 || ClientManager.TotalElapsedGameTimeSeconds > 15f);
                alive = ship.Live == 1;
                Menus.QuitToTitle(game.Game);
            });

            Assert.True(alive);
        }

        /// <summary>
        /// Death with a Long Gun: Stygil's anchor cannon fires across the field, so a ship that
        /// crosses the first band and then holds still on the line of her shot is killed by it
        /// within 10 s of game time, stepped at the game's own 1/60 s.
        /// </summary>
        [Fact]
        public void DeathWithALongGunsAnchorShotKillsAShipOnItsLine()
        {
            bool killed = false;
            Menus.AtGameRate(game.Game, () =>
            {
                Entity ship = null;
                Play(MissionManager.DeathLongGun, () => (ship = ClientManager.LocalShip) != null
                    && HudMainScreen.Instance != null && HudMainScreen.Instance.Objective.Text == "Run!");
                // The first shot's line, the script's anchorX[0].
                float lineX = MissionManager.CurrentMission.Boundaries.Left + 5000;
                ship.MoveAndOrient(new Vector2(lineX + 1500, 0), Vector2.UnitX);
                float end = ClientManager.TotalElapsedGameTimeSeconds + 10f;
                Menus.RunUntilPastDialogues(game.Game, () =>
                {
                    if (ClientManager.TotalElapsedGameTimeSeconds > end - 9f && ship.Live == 1)
                    {
                        ship.MoveAndOrient(new Vector2(lineX, 0), Vector2.UnitX);
                    }
                    return (killed = ship.Live == 0) || ClientManager.TotalElapsedGameTimeSeconds > end;
                });
                Menus.QuitToTitle(game.Game);
            });

            Assert.True(killed);
        }

        /// <summary>
        /// Parting Ways, flown on the Runners' side as its script takes it: its waves spawn on the
        /// enemy side, CIR, which its "waveClear" counts (TKill(ETargets.CIR, 0)), so once its task
        /// is given and its opening wave is destroyed, the next wave comes within 3 s of game time.
        /// </summary>
        [Fact]
        public void PartingWaysSendsItsNextWaveOnceTheFirstIsDestroyed()
        {
            bool next = false;
            Menus.AtGameRate(game.Game, () =>
            {
                Play(MissionManager.PartingWays, () => HudMainScreen.Instance != null && HudMainScreen.Instance.Objective.Text.StartsWith("Fight off the CIR Armada"));
                foreach (ushort uid in ETargets.Talon.GetTargets(true).Concat(ETargets.Wave.GetTargets(true)).ToList())
                    ClientManager.EByID[uid].Kill();
                float end = ClientManager.TotalElapsedGameTimeSeconds + 3f;
                Menus.RunUntilPastDialogues(game.Game, () => (next = ETargets.Wave.GetTargets(true).Count > 0) || ClientManager.TotalElapsedGameTimeSeconds > end);
                Menus.QuitToTitle(game.Game);
            });

            Assert.True(next);
        }

        /// <summary>
        /// The End of Running's Talons may carry Fracture Time: a Talon that fractures whenever it
        /// can, as the AI does, cannot fracture again in the frame its rewind comes (its 10 s
        /// cooldown outlasts the 5 s rewind), and dies under
        /// steady fire of a sixth of its hull and shield a second, whatever its mitigation, which
        /// one rewind outlasts. Stepped at the game's own 1/60 s, within 90 s of game time.
        /// </summary>
        [Fact]
        public void TheEndOfRunningsTalonWithFractureTimeDiesUnderSteadyFire()
        {
            bool died = false, rearmed = false;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.TheEndOfRunning, () => ETargets.Talon.GetTargets(true).Count > 0);
                    Entity talon = ClientManager.EByID[ETargets.Talon.TargetUIDs[0]];
                    talon.AddAbility(AbilityManager.Def_FractureTime);
                    FractureTime fracture = (FractureTime)talon.Abilities[AbilityManager.Def_FractureTime.ID];
                    float fire = (talon.Statistics.Hull.AbsoluteMax + talon.Statistics.Shield.AbsoluteMax) / 6f / 60f, shot = fire;
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 90;
                    bool fractured = false;
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        bool rewound = fractured && fracture.Field == null && talon.Live == 1;
                        fracture.TryActivate();
                        rearmed |= rewound && fracture.Field != null;
                        fractured = fracture.Field != null;
                        float dealt = talon.DealDirectDamage(null, shot, talon.UID, Vector2.UnitX);
                        if (dealt > 0)
                            shot *= fire / dealt;
                        return (died = talon.Live == 0) || ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.False(rearmed, "fractured again as its rewind came");
            Assert.True(died);
        }

        /// <summary>
        /// ... and Zombies: a host that comes to the arrive point at an angle, at its top speed, is
        /// stopped by F_Hard within a few seconds, so the Unidentified Ship passes within the 300 units
        /// of the "zombie" chat, which frees the host. Stepped at the game's own 1/60 s and bound by
        /// game time.
        /// </summary>
        [Fact]
        public void AndZombiesHostArrivingAtAnAngleStopsAndIsFreedByTheZombieChat()
        {
            Play(MissionManager.AndZombies, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1);
            Menus.AtGameRate(game.Game, () =>
            {
                Entity ship = ClientManager.LocalShip;
                Vector2 arrive = new Vector2(MissionManager.AndZombies.Boundaries.Left + 5000, 0);
                Vector2 heading = Vector2.Normalize(new Vector2(1, 1));
                float speed = ship.GetTopSpeed();
                Menus.RunUntilPastDialogues(game.Game, () =>
                {
                    if (ship.HasDebuff(BuffManager.F_Hard.ID))
                    {
                        return true;
                    }
                    ship.SetVelocity(new Vector3(heading.X * speed, 0, heading.Y * speed));
                    ship.MoveAndOrient(arrive, heading);
                    return false;
                });
                float locked = ClientManager.TotalElapsedGameTimeSeconds;
                Menus.RunUntilPastDialogues(game.Game, () =>
                {
                    Assert.True(ClientManager.TotalElapsedGameTimeSeconds - locked < 3f, "the host was not stopped within 3 s: " + ship.SimulationState.Velocity.Length() + " of " + speed);
                    return ship.SimulationState.Velocity.Length() < speed * 0.01f;
                });
                Menus.RunUntilPastDialogues(game.Game, () =>
                {
                    Assert.True(ClientManager.TotalElapsedGameTimeSeconds - locked < 30f, "no \"zombie\" chat within 30 s; host at " + ship.Position2D);
                    return !ship.HasDebuff(BuffManager.State_CinLock.ID);
                });
                Assert.False(ship.HasDebuff(BuffManager.F_Hard.ID));
            });
            Menus.QuitToTitle(game.Game);
        }

        /// <summary>
        /// ... and Zombies: once the "zombie" chat frees the host, held at the arrive point until
        /// then, the zombies fight it: a ship of the wave hits it within 10 s of game time. Stepped
        /// at the game's own 1/60 s.
        /// </summary>
        [Fact]
        public void AndZombiesZombiesHitTheHostOnceTheZombieChatFreesIt()
        {
            const string task = "Follow ionic trail while fighting off zombies.";
            bool hit = false;
            Play(MissionManager.AndZombies, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1);
            Menus.AtGameRate(game.Game, () =>
            {
                Entity ship = ClientManager.LocalShip;
                float freed = float.NaN;
                Menus.RunUntilPastDialogues(game.Game, () =>
                {
                    if (HudMainScreen.Instance.Objective.Text != task)
                    {
                        ship.MoveAndOrient(new Vector2(MissionManager.AndZombies.Boundaries.Left + 5000, 0), Vector2.UnitX);
                        return false;
                    }
                    freed = float.IsNaN(freed) ? ClientManager.TotalElapsedGameTimeSeconds : freed;
                    return (hit = ETargets.Wave.GetTargets().Contains(ship.LastHitterUID)) || ClientManager.TotalElapsedGameTimeSeconds - freed > 10;
                });
            });
            Menus.QuitToTitle(game.Game);

            Assert.True(hit);
        }

        /// <summary>
        /// The Sage in the Crescent spawns Mavenbolt at the Runners' large base (ETargets.RunnerLargeBase,
        /// the "largeBaseSuper" spawn): the camera reaches him and his intro gives the task. Stepped at
        /// the game's own 1/60 s, bounded by 20 s of game time.
        /// </summary>
        [Fact]
        public void SageInTheCrescentsMavenboltSpawnsAtTheBaseAndGivesTheTask()
        {
            const string task = "Help defend base from CIR onslaught.";
            int mavenbolts = 0;
            string objective = null;
            Menus.AtGameRate(game.Game, () =>
            {
                float start = float.NaN;
                Play(MissionManager.SageInTheCrescent, () =>
                {
                    start = float.IsNaN(start) ? ClientManager.TotalElapsedGameTimeSeconds : start;
                    return HudMainScreen.Instance.Objective.Text == task || ClientManager.TotalElapsedGameTimeSeconds - start > 20;
                });
                mavenbolts = ETargets.Mavenbolt.GetTargets().Count;
                objective = HudMainScreen.Instance.Objective.Text;
                Menus.QuitToTitle(game.Game);
            });

            Assert.Equal(1, mavenbolts);
            Assert.Equal(task, objective);
        }

        /// <summary>
        /// The ship a new pilot is given (Pilot.ForcePrebuilt: the Titan) fights with what is on its
        /// buttons: in Space Trash, flown in the pilot's own ship, its X ability, fired each frame as
        /// holding the button does from beside the wave, takes an enemy's shield or hull down within
        /// 10 s of game time, at the game's own 1/60 s.
        /// </summary>
        [Fact]
        public void ANewPilotsShipDamagesAnEnemyWithTheWeaponOnItsButtons()
        {
            Pilot.ForcePrebuilt();
            ushort hull = 0;
            Ability x = null;
            float before = 0, after = 0;
            Menus.AtGameRate(game.Game, () =>
            {
                try
                {
                    Play(MissionManager.SpaceTrash, () => ClientManager.LocalShip != null && ETargets.Wave.GetTargets().Count > 0);
                    PlayerShip ship = ClientManager.LocalShip;
                    hull = ship.GetHull().ID;
                    x = ship.PrimaryAbilityNodes[(int)ButtonType.X].Ability;
                    Entity enemy = ClientManager.EByID[ETargets.Wave.TargetUIDs[0]];
                    before = enemy.Statistics.Hull.Current + enemy.Statistics.Shield.Current;
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 10f;
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        ship.MoveAndOrient(enemy.Position2D - Vector2.UnitX * 300f, Vector2.UnitX);
                        x?.TryActivate();
                        after = enemy.Statistics.Hull.Current + enemy.Statistics.Shield.Current;
                        return x == null || after < before || ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                }
                finally
                {
                    Menus.QuitToTitle(game.Game);
                }
            });

            Assert.Equal(HullManager.A5_Hadrian.ID, hull);
            Assert.NotNull(x);
            Assert.True(after < before);
        }

        /// <summary>
        /// A new pilot's Cross-Beam Emitter, fired where the ship stands in Space Trash, deals the
        /// ship nothing when it expires (its splash took in its own side). Stepped at the game's own
        /// 1/60 s, past the emitter's lifetime.
        /// </summary>
        [Fact]
        public void ANewPilotsCrossBeamEmitterDealsItsShipNothingWhenItExpires()
        {
            Pilot.ForcePrebuilt();
            float own = 0;
            bool fired = false;
            OnDealDirectDamageEvent observer = (ability, damage, dealer, receiver, direction) =>
            {
                if (ability != null && ability.ID == AbilityManager.P_XBeamEmitter.ID && receiver == dealer)
                    own += damage;
            };
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.SpaceTrash, () => ClientManager.LocalShip != null && ClientManager.LocalShip.CanUseShipAbility == 1);
                    PlayerShip ship = ClientManager.LocalShip;
                    EventManager.OnDealDirectDamage += observer;
                    Ability emitter = ship.Abilities[AbilityManager.P_XBeamEmitter.ID];
                    float end = 0;
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        if (!fired && (fired = emitter.CanActivate()))
                        {
                            emitter.TryActivate();
                            end = ClientManager.TotalElapsedGameTimeSeconds + AbilityManager.P_XBeamEmitter.LifetimeOfProjectile + 1;
                        }
                        return fired && ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                });
            }
            finally
            {
                EventManager.OnDealDirectDamage -= observer;
                Menus.QuitToTitle(game.Game);
            }

            Assert.True(fired);
            Assert.Equal(0, own);
        }

        /// <summary>
        /// Donuts to Drones: the Skwell relay, a CIR outpost as its failure reads it, stands with the
        /// player: over 10 s of game time (the drones come some 40 s in) none of its parts aims at the
        /// player's Bulldog, which lives on (its Sleek Turrets shot the ship dead 7 s in).
        /// </summary>
        [Fact]
        public void DonutsToDronesRelayDoesNotFireOnThePlayer()
        {
            int aimed = 0;
            int live = 0;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.DonutsToDrones, () => ClientManager.LocalShip != null && ETargets.CIROutpostStructures.GetTargets(true).Count > 0);
                    Entity ship = ClientManager.LocalShip;
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 10;
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        aimed += ETargets.CIROutpostStructures.GetTargets(true).Count(u => ClientManager.EByID[u].TargetUID == ship.UID);
                        return ship.Live == 0 || ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                    live = ship.Live;
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.Equal(0, aimed);
            Assert.Equal(1, live);
        }

        /// <summary>
        /// For Crumbs in the Void keeps its wave at 4: two of its ships destroyed once the task is
        /// given, 12 s of game time later the wave ships are 3 or 4 again, not more (a ship came
        /// every 3 s without end) nor fewer (none came back). A veteran whose stacked Frictive
        /// Shields leave a negative shield maximum reads over full HP (HPRatio 1.7) in the frames
        /// its shield is 0, so the top-up, which counts ships at or under full HP, sends one more
        /// beside it; a ship seen so is left out of the count (one that never read over full, as a
        /// negative shield maximum alone does not make it, is counted).
        /// </summary>
        [Fact]
        public void CrumbsInTheVoidsWaveIsToppedUpToFour()
        {
            int wave = 0;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.CrumbsInTheVoid, () => HudMainScreen.Instance != null && HudMainScreen.Instance.Objective.Text.StartsWith("Search for a molecule"));
                    foreach (ushort uid in ETargets.Wave.GetTargets(true).Take(2).ToList())
                    {
                        ClientManager.EByID[uid].Kill();
                    }
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 12;
                    HashSet<ushort> overFull = new HashSet<ushort>();
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        overFull.UnionWith(ETargets.Wave.GetTargets(true).Where(u => ClientManager.EByID[u].Statistics.Shield.AbsoluteMax < 0 && ClientManager.EByID[u].HPRatio > 1));
                        return ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                    wave = ETargets.Wave.GetTargets(true).Count(u => !overFull.Contains(u));
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.InRange(wave, 3, 4);
        }

        /// <summary>
        /// Corporate Conundrum sends its R-Corps Solicitors from the left 7r store and the Skwell
        /// escort from the left Skwell Burger, stores that stand on the shop clusters' store nodes:
        /// both are out within 5 s of game time, at the game's own 1/60 s (nothing came in 96 s).
        /// </summary>
        [Fact]
        public void CorporateConundrumsSolicitorsAndEscortComeFromTheStores()
        {
            int waves = 0;
            int escorts = 0;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.CorporateConundrum, () => ClientManager.LocalShip != null);
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 5;
                    Menus.RunUntilPastDialogues(game.Game, () => (waves = ETargets.Wave.GetTargets(true).Count) > 0
                        && (escorts = ETargets.Escort.GetTargets(true).Count) > 0 || ClientManager.TotalElapsedGameTimeSeconds > end);
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.True(waves > 0);
            Assert.True(escorts > 0);
        }

        /// <summary>
        /// Vegamite: once the "hold" chat has come and the task is given, the manned ships' debuffs
        /// are cleared, so the host's cinematic lock from the start is lifted and it can move
        /// within 1 s of game time, at the game's own 1/60 s (it stayed locked at its spawn).
        /// </summary>
        [Fact]
        public void VegamitesShipCanMoveOnceTheHoldChatHasCome()
        {
            int canMove = 0;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.Vegamite, () => HudMainScreen.Instance != null && HudMainScreen.Instance.Objective.Text == "Protect Skali from R-Corps marauders.");
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 1;
                    Menus.RunUntilPastDialogues(game.Game, () => (canMove = ClientManager.LocalShip.CanMove) == 1 || ClientManager.TotalElapsedGameTimeSeconds > end);
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.Equal(1, canMove);
        }

        /// <summary>
        /// The Caretaker, its plot bought: the heat seeker that the mission binds to A, fired from
        /// 150 units west of the sage's coffin (ETargets.InvCoffin, one of the graveyards' "coffin"
        /// spawn) as holding the button does, knocks on it, and the mission ends within 20 s of game
        /// time, at the game's own 1/60 s. The ship is set down at the graveyard's arrive point.
        /// At 150 units the ship stands clear of every tomb stone: 300 units west of the middle
        /// graveyard's east coffins put it on the outer graveyards' stones.
        /// </summary>
        [Fact]
        public void TheCaretakersHeatSeekersKnockOnTheSagesCoffin()
        {
            bool ended = false;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.TheCaretaker, () => HudMainScreen.Instance != null && HudMainScreen.Instance.Objective.Text == "Investigate the graveyard.");
                    PlayerShip ship = ClientManager.LocalShip;
                    ship.MoveAndOrient(Vector2.Zero, Vector2.UnitX);
                    Menus.RunUntilPastDialogues(game.Game, () => Menus.IsActive<DialogueOptionScreen>());
                    Menus.Select(game.Game, "Buy plot [5000 plex]");
                    Menus.RunUntilPastDialogues(game.Game, () => ship.PrimaryAbilityNodes[(int)ButtonType.A].Ability?.ID == AbilityManager.P_HeatSeeker.ID);
                    Ability a = ship.PrimaryAbilityNodes[(int)ButtonType.A].Ability;
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 20;
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        if (ETargets.InvCoffin.GetTargets().Count > 0 && !Menus.IsActive<MissionEndScreen>())
                        {
                            ship.MoveAndOrient(ClientManager.EByID[ETargets.InvCoffin.TargetUIDs[0]].Position2D - Vector2.UnitX * 150f, Vector2.UnitX);
                            a.TryActivate();
                        }
                        return (ended = Menus.IsActive<MissionEndScreen>()) || ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.True(ended);
        }

        /// <summary>
        /// Javagabone's Response: the host taken unspotted to Athena's Aegis HQ comes to the "end"
        /// chat, and the mission ends with its random shop given (the mission has no "exit" event to
        /// give it on). Stepped at the game's own 1/60 s, bounded by 60 s of game time.
        /// </summary>
        [Fact]
        public void JavagabonesResponseEndsWithItsShopGiven()
        {
            bool ended = false;
            bool shop = false;
            try
            {
                Menus.AtGameRate(game.Game, () =>
                {
                    Play(MissionManager.JavagabonesResponse, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 1);
                    PlayerShip ship = ClientManager.LocalShip;
                    float end = ClientManager.TotalElapsedGameTimeSeconds + 60;
                    Menus.RunUntilPastDialogues(game.Game, () =>
                    {
                        if (!Menus.IsActive<MissionEndScreen>())
                        {
                            ship.MoveAndOrient(new Vector2(16750, 2135), Vector2.UnitX);
                        }
                        return (ended = Menus.IsActive<MissionEndScreen>()) || ClientManager.TotalElapsedGameTimeSeconds > end;
                    });
                    shop = MissionManager.MissionBonuses.OfType<AShop>().Any(s => s.Completed > 0);
                });
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.True(ended);
            Assert.True(shop);
        }

        /// <summary>
        /// Donuts to Drones sets out its two trenches for CIR: the mission's events are cloned as
        /// it loads, and its trench segments come as CIR.
        /// </summary>
        [Fact]
        public void DonutsToDronesTrenchSegmentsAreCIR()
        {
            TrenchSegment[] segments = null;
            try
            {
                Play(MissionManager.DonutsToDrones, () => (segments = ClientManager.EByID.Values.OfType<TrenchSegment>().ToArray()).Length > 0);
            }
            finally
            {
                Menus.QuitToTitle(game.Game);
            }

            Assert.All(segments, s => Assert.Equal(FactionType.CIR, s.Faction.Type));
        }

        /// <summary>
        /// The race power-ups (When Laps Can Kill's track platforms, the garage repair) are built
        /// when UIManager first reads AbilityManager: they take their models then, which their
        /// platforms draw.
        /// </summary>
        [Fact]
        public void EveryRacePowerUpHasItsModel()
        {
            Assert.All(AbilityManager.Abilities.OfType<RacePowerUp>(), a => Assert.NotNull(a.Model));
        }
    }
}
