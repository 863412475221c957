using System;
using System.Linq;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Missions;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    /// <summary>
    /// The Rostrum minigame missions, each started as the Universe Map's Confirm does past the
    /// hangar and stepped at the game's own 1/60 s, bounded by game time.
    /// </summary>
    [Collection("Game")]
    public class RostrumMissionTests
    {
        private readonly GameFixture game;

        public RostrumMissionTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Starts the mission and runs it at the game's own rate, its dialogue skipped as holding E
        /// does, until ready holds; then test runs, and the game goes back to the title whatever
        /// test found.
        /// </summary>
        private void Play(Mission mission, Func<bool> ready, Action test)
        {
            Menus.AtGameRate(game.Game, () =>
            {
                GameScreenManager.Screens.OfType<TitleMainScreen>().Single().RemoveAndTransitionTo(mission.CreateNextScreen(true, true));
                Menus.RunUntilActive<GameplayScreen>(game.Game);
                try
                {
                    Menus.RunUntilPastDialogues(game.Game, ready);
                    test();
                }
                finally
                {
                    Menus.QuitToTitle(game.Game);
                }
            });
        }

        private void RunFor(float seconds, Func<bool> done)
        {
            float end = ClientManager.TotalElapsedGameTimeSeconds + seconds;
            Menus.RunUntilPastDialogues(game.Game, () => done() || ClientManager.TotalElapsedGameTimeSeconds > end);
        }

        /// <summary>
        /// Surging in a Starcophagus: a particle that the paddle has charged (RostrumSurgeCharge)
        /// and sent back is absorbed by the node, which grows (RostrumDisperseScaleUp): the charge
        /// is the node's absorbing sign, negative, against its +6.
        /// </summary>
        [Fact]
        public void SurgingsNodeAbsorbsAParticleThePaddleCharged()
        {
            bool absorbed = false;
            Play(MissionManager.SurgingInAStarcophagus, () => ETargets.SurgeParticle.GetTargets(true).Count > 0, () =>
            {
                Entity node = ClientManager.EByID[ETargets.Node.GetTargets(true)[0]];
                Entity particle = ClientManager.EByID[ETargets.SurgeParticle.GetTargets(true)[0]];
                BuffManager.RostrumSurgeCharge.Apply(particle.UID, particle.UID, float.MaxValue, 0, 0);
                Vector2 back = Vector2.Normalize(node.Position2D - particle.Position2D) * 5;
                particle.SetVelocity(new Vector3(back.X, 0, back.Y));
                RunFor(3, () => absorbed = node.GetNumberOfBuffsByID(BuffManager.RostrumDisperseScaleUp.ID, 0) > 0);
            });

            Assert.True(absorbed, "the node did not absorb the charged particle within 3 s");
        }

        /// <summary>
        /// Sage Sight ends by "win" once every node is lit, after a node was seen dark: its win
        /// trigger counts the dark nodes afresh each frame.
        /// </summary>
        [Fact]
        public void SageSightIsWonOnceEveryNodeIsLit()
        {
            bool won = false;
            Play(MissionManager.SageSight, () => ClientManager.TotalElapsedGameTimeSeconds > 4 && ETargets.Object.GetTargets(true).Count == 9, () =>
            {
                EventManager.OnEventFinished += e => won |= e.Name == "win";
                Entity[] nodes = ETargets.Object.TargetUIDs.Select(uid => ClientManager.EByID[uid]).ToArray();
                nodes[0].RemoveBuffsByID(BuffManager.RostrumLightsOn.ID, 99999, 0);
                RunFor(0.5f, () => won);
                foreach (Entity node in nodes.Where(n => n.GetNumberOfBuffsByID(BuffManager.RostrumLightsOn.ID, 0) == 0))
                {
                    BuffManager.RostrumLightsOn.Apply(node.UID, node.UID, float.MaxValue, 0, 0);
                }
                RunFor(2, () => won);
            });

            Assert.True(won, "no \"win\" within 2 s of every node lit");
        }

        /// <summary>
        /// A Quick Break: a base particle, frozen once "locked" (RostrumTFreezeFriction with
        /// RostrumTFreezeMass) and grown (3 s), stays put when struck.
        /// </summary>
        [Fact]
        public void AQuickBreaksFrozenBaseParticleStaysPutWhenStruck()
        {
            float moved = float.NaN;
            Play(MissionManager.AQuickBreak, () => ETargets.BreakoutBase.GetTargets(true).Any(e => ClientManager.EByID[e].HasDebuff(BuffManager.RostrumTFreezeFriction.ID)), () =>
            {
                RunFor(3, () => false);
                Entity particle = ClientManager.EByID[ETargets.BreakoutBase.GetTargets(true)[3]];
                particle.SetVelocity(new Vector3(-5, 0, 0));
                RunFor(0.1f, () => false);
                Vector2 start = particle.Position2D;
                RunFor(2, () => false);
                moved = Vector2.Distance(start, particle.Position2D);
            });

            // The puck or a neighbour's growth may nudge it a few units (4.1 seen in a full run,
            // 0.04 alone); under the old Friction(0.5f) it slides 46.5.
            Assert.True(moved < 10, "the frozen particle moved " + moved + " in 2 s");
        }
    }
}
