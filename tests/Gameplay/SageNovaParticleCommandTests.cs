using System;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Projectiles.SpecialCases;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    /// <summary>
    /// Sage Nova and Particle Command (Sage Shield), Rostrum missions played on the Pico Probe,
    /// stepped at the game's own 1/60 s and bounded by game time.
    /// </summary>
    [Collection("Game")]
    public class SageNovaParticleCommandTests
    {
        private readonly GameFixture game;

        public SageNovaParticleCommandTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Starts the mission as the Universe Map's Confirm does past the hangar, at the game's
        /// own step, runs it until ready holds, then the test, and goes back to the title.
        /// </summary>
        private void Play(Mission mission, Func<bool> ready, Action test)
        {
            Menus.AtGameRate(game.Game, () =>
            {
                try
                {
                    GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(mission.CreateNextScreen(true, true));
                    Menus.RunUntilActive<GameplayScreen>(game.Game);
                    Menus.RunUntilPastDialogues(game.Game, ready);
                    test();
                }
                finally
                {
                    Menus.QuitToTitle(game.Game);
                }
            });
        }

        /// <summary>
        /// Runs until done holds or the seconds of game time have passed.
        /// </summary>
        private void RunFor(float seconds, Func<bool> done)
        {
            float end = ClientManager.TotalElapsedGameTimeSeconds + seconds;
            Menus.RunUntilPastDialogues(game.Game, () => done() || ClientManager.TotalElapsedGameTimeSeconds > end);
        }

        /// <summary>
        /// Sage Nova's probe, aimed at the nearest particle and firing the weapon bound to X (LMB),
        /// clears the first wave (its four Neutral Particles, which only ability damage hurts, and
        /// their fragments) within 20 s of game time.
        /// </summary>
        [Fact]
        public void SageNovasProbeClearsTheFirstWaveWithItsWeapon()
        {
            bool cleared = false;
            Play(MissionManager.SageNova, () => ETargets.Object.GetTargets(true).Count > 0, () =>
            {
                Entity ship = ClientManager.LocalShip;
                ProjectileAbility weapon = (ProjectileAbility)((PlayerShip)ship).PrimaryAbilityNodes[(int)ButtonType.X].Ability;
                RunFor(20, () =>
                {
                    Entity target = ETargets.Object.GetTargets(true).Select(u => ClientManager.EByID[u]).OrderBy(e => Vector2.Distance(e.Position2D, ship.Position2D)).FirstOrDefault();
                    if (target == null)
                    {
                        return cleared = true;
                    }
                    ship.LookAt(target.Position2D + target.Velocity2D * Vector2.Distance(target.Position2D, ship.Position2D) / weapon.SpeedCapOfProjectile);
                    weapon.TryActivate(false);
                    return ship.Live == 0;
                });
            });

            Assert.True(cleared);
        }

        /// <summary>
        /// A Nova fragment of Sage Nova (as AsteroidDeathLogic spawns one, on the CIR side) fires
        /// the Nova Macro's six homing bolts at the probe when it dies: the probe takes those of two
        /// and flies on.
        /// </summary>
        [Fact]
        public void SageNovasProbeOutlastsTwoNovaFragmentsBolts()
        {
            bool alive = false;
            Play(MissionManager.SageNova, () => ETargets.Object.GetTargets(true).Count > 0, () =>
            {
                Entity ship = ClientManager.LocalShip;
                ClientManager.CreateAndAddWObject(ship.Position2D + new Vector2(300, 0), Vector2.Zero, WObjectData.R_AsteroidNova, 0, FactionType.CIR).Kill(false);
                ClientManager.CreateAndAddWObject(ship.Position2D - new Vector2(300, 0), Vector2.Zero, WObjectData.R_AsteroidNova, 0, FactionType.CIR).Kill(false);
                RunFor(4, () => ship.Live == 0);
                alive = ship.Live == 1;
            });

            Assert.True(alive);
        }
    }
}
