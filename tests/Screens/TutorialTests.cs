using System;
using System.Collections.Generic;
using System.Linq;

using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.DeployAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests.Screens
{
    [Collection("Game")]
    public class TutorialTests
    {
        private readonly GameFixture game;

        public TutorialTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Help > Tutorial > Confirm starts the tutorial mission: its first events run, the city's
        /// traffic towers among them.
        /// </summary>
        [Fact]
        public void LaunchTutorialStartsTheTutorialMission()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            Menus.RunUntil(game.Game, () => ClientManager.EByID.Values.OfType<CityTower>().Any());
            string played = MissionManager.CurrentMission.Name;
            Menus.QuitToTitle(game.Game);

            Assert.Equal(MissionManager.Tutorial.Name, played);
        }

        /// <summary>
        /// The afterburner step completes above a speed of 4.5 while afterburning: the tutorial's
        /// escape pod, under its 25% slow and fitted with the Basic Drive as the step fits it, gets
        /// past it on full thrust and afterburners.
        /// </summary>
        [Fact]
        public void TheEscapePodWithTheBasicDriveReachesTheAfterburnerStepsSpeed()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            // At normal game time (no dialogue's slow-down), each step a frame of 1/60 s as the game computes it.
            Menus.RunUntilPastDialogues(game.Game, () => ClientManager.LocalShip != null && ClientManager.LocalShip.Debuffs.Any(b => b.ID == BuffManager.S_TopSpeedSlow25.ID)
                && ClientManager.GameTimeMultiplier.Value == 1f);
            ClientManager.FrameStartUpdate(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
            Entity pod = ClientManager.LocalShip;
            pod.Equip(EquipmentManager.Aux_BasicDrive, -1);
            EntityState state = pod.SimulationState;
            state.Velocity = Vector3.Zero;
            state.DesiredEngineRatio = 1f;
            state.DesiredAfterburnerRatio = 1f;
            for (int frame = 0; frame < 600; frame++)
            {
                pod.UpdateState(ref state, ClientManager.TimeSmoothMultiplier, true, false);
            }
            float speed = new Vector2(state.Velocity.X, state.Velocity.Z).Length();
            Menus.QuitToTitle(game.Game);

            Assert.True(speed > 4.5f, "the pod reached " + speed);
        }

        /// <summary>
        /// The stealth training: the tutorial's Ghost has a drive, the Gemini Laser on X, Gemini
        /// Seekers on A, the Decoy Projector on Y and Decoy Feint on the archetype flick; and an
        /// ambush wave that the tutorial spawns is what the Ambush target, whose clearing moves the
        /// training on, finds.
        /// </summary>
        [Fact]
        public void TheGhostHasItsGeminiAndDecoyAbilitiesAndTheAmbushTargetFindsTheAmbushWave()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            Menus.RunUntil(game.Game, () => Menus.IsActive<GameplayScreen>() && ClientManager.LocalShip != null);
            // The actions of "ghostProx" (the switch into the Ghost) and of the ambush waves.
            EventAction[] actions = EventManager.Events.Values.SelectMany(e => e.Actions).ToArray();
            actions.OfType<AEntitySwitch>().Single(a => a.TemplateData?.ID == HullManager.R_Ghostwing.ID).DoActionLocal();
            actions.OfType<ASpawnProceduralEntity>().Single(a => a.Name == "ambush").DoActionLocal();
            PlayerShip ghost = (PlayerShip)ClientManager.LocalShip;
            bool brake = ghost.SpaceBrake != null;
            ushort?[] bound = new[] { ButtonType.X, ButtonType.A, ButtonType.Y, ButtonType.RightStickFlick }.Select(b => ghost.PrimaryAbilityNodes[(int)b].Ability?.ID).ToArray();
            ETargets.Ambush.GetTargets();
            int ambush = ETargets.Ambush.TargetUIDs.Count;
            Menus.QuitToTitle(game.Game);

            Assert.True(brake);
            Assert.Equal(new ushort?[] { AbilityManager.L_Gemini.ID, AbilityManager.P_GeminiSeekers.ID, AbilityManager.D_DecoyProjector.ID, AbilityManager.A_DecoyFeint.ID }, bound);
            Assert.True(ambush > 0);
        }

        /// <summary>
        /// A cloaked ship is drawn in the stealth (distortion) pass once a frame: while a hard hit's
        /// blur holds the distortion pass off, the pod in stealth is not queued again each frame
        /// (the list grew by the ship every frame, to be drawn that many times once the blur waned).
        /// </summary>
        [Fact]
        public void ACloakedShipUnderAHardHitsBlurIsQueuedForTheStealthPassOnce()
        {
            Menus.AtGameRate(game.Game, () =>
            {
                Menus.Select(game.Game, "Help");
                Menus.Select(game.Game, "Tutorial");
                Menus.Select(game.Game, "Confirm");
                Menus.RunUntilPastDialogues(game.Game, () => ClientManager.LocalShip != null && ClientManager.GameTimeMultiplier.Value == 1f && Menus.IsActive<GameplayScreen>());
                ClientManager.LocalShip.EnterStealth();
                PostProcessManager.PlayDamageDesaturate(1f, true);
                int queued = 0;
                for (int frame = 0; frame < 90; frame++)
                {
                    game.Game.RunOneFrame();
                    queued = Math.Max(queued, TransperencyAndDistortionManager.Instance.StealthEntities.Count);
                }
                Menus.QuitToTitle(game.Game);

                Assert.True(queued <= 1, "the cloaked pod was queued " + queued + " times");
            });
        }

        /// <summary>
        /// The Strata's arsenal training: under the step's ability check (no hostile abilities)
        /// the Dronebee bound to B deploys a drone on each activation, up to a fleet of four that
        /// empties its payload; each drone carries Swarmers for the tower, and the player can command
        /// them, as the follow and attack steps ask. Commanded to attack by the tower, they keep
        /// firing: between 40 and 80 s of game time after the command (when the energy they came
        /// with is spent), or until the tower falls and the mission ends, at least a volley a drone
        /// every 10 s. The game steps at its own 1/60 s.
        /// </summary>
        [Fact]
        public void TheStratasDronebeeDeploysFourArmedDronesThatThePlayerCommands()
        {
            Menus.AtGameRate(game.Game, DeployFourDronesAndCommandThem);
        }

        private void DeployFourDronesAndCommandThem()
        {
            Menus.Select(game.Game, "Help");
            Menus.Select(game.Game, "Tutorial");
            Menus.Select(game.Game, "Confirm");
            Menus.RunUntil(game.Game, () => ClientManager.EByID.Values.OfType<Ship>().Any(s => s.Hull.ID == HullManager.A_Strata.ID));
            // The Ghost's training ends with the "strata" chat; the player then flies into the
            // Strata (moved there, it takes the Strata over); it turns 98 degrees for the second
            // drone, then on in 2 degree steps while a drop is obstructed.
            List<string> chat = new List<string> { "strata" };
            ushort finished = 1;
            EventManager.OnDialogueFinish(chat, ref finished);
            // The scanners that the Ghost's training left are gone, as its "decoy" step kills them.
            ETargets.Scanner.GetTargets();
            ETargets.Scanner.TargetUIDs.ForEach(uid => ClientManager.EByID[uid].Kill(false));
            Vector2 strata = ClientManager.EByID.Values.OfType<Ship>().First(s => s.Hull.ID == HullManager.A_Strata.ID).Position2D;
            DeployTemplate dronebee = null;
            string[] steps = { "Deploy a drone", "Rotate", "Deploy the rest", "Deploy the rest" };
            float angle = 0;
            for (int i = 0; i < 4; i++)
            {
                angle += i == 1 ? MathHelper.ToRadians(98) : 0;
                Menus.RunUntilPastDialogues(game.Game, () =>
                {
                    Entity ship = ClientManager.LocalShip;
                    ship.MoveAndOrient(ship.GetHull().ID == HullManager.A_Strata.ID ? ship.Position2D : strata, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)));
                    dronebee = ship.Abilities.GetValueOrDefault(AbilityManager.D_Dronebee.ID) as DeployTemplate;
                    // Each drone once its task is up: the last two after the camera's pass to the tower.
                    bool task = HudMainScreen.Instance.Objective.Text.Contains(steps[i]);
                    bool ready = ship.GetHull().ID == HullManager.A_Strata.ID && dronebee != null && task;
                    angle += ready && !dronebee.UniqueCanActivate() ? MathHelper.ToRadians(2) : 0;
                    return ready && dronebee.CanActivate();
                });
                dronebee.TryActivate();
            }
            List<Entity> commandable = new List<Entity>();
            ClientManager.GetCommandableEntities(commandable, ClientManager.LocalShip);
            List<Entity> drones = dronebee.DeployedAI.ToList();
            float payload = dronebee.CurrentPayloadRatio;
            // The follow command, the flight to the tower (the drones follow), then the attack command.
            Menus.RunUntilPastDialogues(game.Game, () => MissionManager.CurrentMission.AICommandsEnabled);
            AICommandScreen.FollowCommand(ClientManager.LocalShip.UID);
            ETargets.Tower.GetTargets();
            Entity tower = ClientManager.EByID[ETargets.Tower.TargetUIDs.Single()];
            float flown = ClientManager.TotalElapsedGameTimeSeconds;
            Menus.RunUntilPastDialogues(game.Game, () =>
            {
                // 300 units a second of game time, however many updates a frame held.
                Entity ship = ClientManager.LocalShip;
                Vector2 to = tower.Position2D - ship.Position2D;
                float step = (ClientManager.TotalElapsedGameTimeSeconds - flown) * 300;
                flown = ClientManager.TotalElapsedGameTimeSeconds;
                ship.MoveAndOrient(ship.Position2D + (to.Length() > 1300 ? Vector2.Normalize(to) * step : Vector2.Zero), to);
                return HudMainScreen.Instance.Objective.Text.Contains("issue an attack command");
            });
            AICommandScreen.AttackCommand(ClientManager.LocalShip.UID);
            float commanded = ClientManager.TotalElapsedGameTimeSeconds;
            float[] activations = drones.Select(d => d.Abilities[AbilityManager.P_Swarmers.ID].ActivationTime).ToArray();
            int volleys = 0;
            for (int frame = 0; ClientManager.TotalElapsedGameTimeSeconds - commanded < 80 && tower.IsLive() == 1; frame++)
            {
                Assert.True(frame < 80 * 60 * 2, "game time stood still");
                Menus.RunUntilPastDialogues(game.Game, () => true);
                game.Game.RunOneFrame();
                for (int i = 0; i < drones.Count; i++)
                {
                    float activation = drones[i].Abilities[AbilityManager.P_Swarmers.ID].ActivationTime;
                    volleys += activation != activations[i] && ClientManager.TotalElapsedGameTimeSeconds - commanded >= 40 ? 1 : 0;
                    activations[i] = activation;
                }
            }
            float watched = Math.Max(0, ClientManager.TotalElapsedGameTimeSeconds - commanded - 40);
            Menus.QuitToTitle(game.Game);

            Assert.Equal(4, drones.Count);
            Assert.Equal(0f, payload);
            Assert.All(drones, d => Assert.True(d.Abilities.ContainsKey(AbilityManager.P_Swarmers.ID)));
            Assert.Subset(commandable.ToHashSet(), drones.ToHashSet());
            Assert.True(volleys >= drones.Count * (int)(watched / 10), "the drones fired " + volleys + " volleys in 40-" + (40 + watched) + " s after the attack command");
        }
    }
}
