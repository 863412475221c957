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
using CydeTia.Gameplay.Buffs;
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
        /// Surging in a Starcophagus: a particle sent outward, away from the paddle, is killed at
        /// the outer ring (750, 100 outside the paddle's circle) and counted as passed: the node
        /// takes RostrumDisperseScaleDownOnCollide.
        /// </summary>
        [Fact]
        public void SurgingsOuterRingKillsAnEscapingParticle()
        {
            float reach = float.NaN;
            bool passed = false;
            Play(MissionManager.SurgingInAStarcophagus, () => ETargets.SurgeParticle.GetTargets(true).Count > 0, () =>
            {
                Entity node = ClientManager.EByID[ETargets.Node.GetTargets(true)[0]];
                Entity particle = ClientManager.EByID[ETargets.SurgeParticle.GetTargets(true)[0]];
                Vector2 away = -Vector2.Normalize(ClientManager.LocalShip.Position2D) * 20;
                particle.SetVelocity(new Vector3(away.X, 0, away.Y));
                RunFor(3, () => passed = particle.Live == 0 && node.GetNumberOfBuffsByID(BuffManager.RostrumDisperseScaleDownOnCollide.ID, 0) > 0);
                reach = particle.Position2D.Length();
            });

            Assert.True(reach < 800, "the particle was " + reach + " from the centre 3 s after it was sent outward");
            Assert.True(passed, "the particle, " + reach + " from the centre, was not killed and counted as passed within 3 s");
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
            // 0.04 alone).
            Assert.True(moved < 10, "the frozen particle moved " + moved + " in 2 s");
        }

        /// <summary>
        /// Sage Nova's probe, aimed at the nearest particle and firing the weapon bound to X (LMB),
        /// clears the first wave (its four Neutral Particles, which only ability damage hurts, and
        /// their fragments) within 40 s of game time: it took 7-16 s in ten runs, and once over
        /// 20 s, the last object a slow puck some 1100 away.
        /// </summary>
        [Fact]
        public void SageNovasProbeClearsTheFirstWaveWithItsWeapon()
        {
            bool cleared = false;
            Play(MissionManager.SageNova, () => ETargets.Object.GetTargets(true).Count > 0, () =>
            {
                Entity ship = ClientManager.LocalShip;
                ProjectileAbility weapon = (ProjectileAbility)((PlayerShip)ship).PrimaryAbilityNodes[(int)ButtonType.X].Ability;
                RunFor(40, () =>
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
        /// A Nova fragment of Sage Nova (as AsteroidDeathLogic spawns one, on the CIR side, the
        /// probe's) fires the Nova Macro's six homing bolts at the particles when it dies, not at
        /// the probe: the probe takes no damage from those of two.
        /// </summary>
        [Fact]
        public void SageNovasNovaFragmentsBoltsSpareTheProbe()
        {
            float before = 0, after = 0;
            Play(MissionManager.SageNova, () => ETargets.Object.GetTargets(true).Count > 0, () =>
            {
                Entity ship = ClientManager.LocalShip;
                before = ship.CurrentHPEffective;
                ClientManager.CreateAndAddWObject(ship.Position2D + new Vector2(300, 0), Vector2.Zero, WObjectData.R_AsteroidNova, 0, FactionType.CIR).Kill(false);
                ClientManager.CreateAndAddWObject(ship.Position2D - new Vector2(300, 0), Vector2.Zero, WObjectData.R_AsteroidNova, 0, FactionType.CIR).Kill(false);
                RunFor(2, () => ship.Live == 0);
                after = ship.CurrentHPEffective;
            });

            Assert.Equal(before, after);
        }

        /// <summary>
        /// Particle Command's level carries its launchers, and they launch their particles within
        /// 20 s of game time.
        /// </summary>
        [Fact]
        public void ParticleCommandsLaunchersLaunchTheirParticles()
        {
            int launchers = 0, particles = 0;
            Play(MissionManager.ParticleCommand, () => ClientManager.EByID.Values.OfType<RostrumLevel>().Any(l => l.Live == 1), () =>
            {
                RostrumLevel level = ClientManager.EByID.Values.OfType<RostrumLevel>().First(l => l.Live == 1);
                launchers = level.Launchers.Count(e => e.IsSuperEntity);
                RunFor(20, () => (particles = ETargets.Object.GetTargets(true).Count) > 0);
            });

            Assert.True(launchers > 0);
            Assert.True(particles > 0);
        }

        /// <summary>
        /// Particle Command's level fires its particles from the top of the screen at the shields
        /// along the bottom, and one is hit within 40 s of game time.
        /// </summary>
        [Fact]
        public void ParticleCommandsLevelHitsAShield()
        {
            bool hit = false;
            Play(MissionManager.ParticleCommand, () => ETargets.RostrumShield.GetTargets(true).Count > 0, () =>
            {
                RunFor(40, () => hit = ETargets.RostrumShield.GetTargets(true).Select(u => ClientManager.EByID[u]).Any(e => e.Statistics.Shield.Current < e.Statistics.Shield.Max || e.Statistics.Hull.Current < e.Statistics.Hull.Max));
            });

            Assert.True(hit);
        }

        /// <summary>
        /// Particle Command's probe shoots down the first of the level's particles that comes within
        /// 900 units: it turns to where the particle will be, charges the Particle Launcher on X
        /// (while X is held no release is read: here input focus is held elsewhere) until its burst
        /// reaches that far, and lets go; the particle is gone before it reaches the shields' row.
        /// </summary>
        [Fact]
        public void ParticleCommandsProbeShootsDownAParticle()
        {
            bool downed = false;
            Func<RostrumParticle> nearest = () => ClientManager.ActiveProjectiles.Values.SelectMany(l => l).OfType<RostrumParticle>()
                .Where(p => p.Live == 1 && p.OwnerUID != ClientManager.LocalShip.UID).OrderBy(p => Vector2.Distance(p.Position, ClientManager.LocalShip.Position2D)).FirstOrDefault();
            Play(MissionManager.ParticleCommand, () => ClientManager.LocalShip != null && nearest() != null && Vector2.Distance(nearest().Position, ClientManager.LocalShip.Position2D) < 900, () =>
            {
                Entity ship = ClientManager.LocalShip;
                ChargingAbility launcher = (ChargingAbility)((PlayerShip)ship).PrimaryAbilityNodes[(int)ButtonType.X].Ability;
                RostrumParticleLauncher shot = (RostrumParticleLauncher)launcher.ModifiedAbility;
                RostrumParticle particle = nearest();
                object held = new object();
                InputManager.RequestFocus(held);
                try
                {
                    launcher.TryActivate(false);
                    RunFor(2, () =>
                    {
                        Vector2 at = particle.Position + particle.Velocity * Vector2.Distance(particle.Position, ship.Position2D) / shot.SpeedCapOfProjectile;
                        ship.LookAt(at);
                        // Let go a frame early: the release is read on the next frame.
                        return shot.SpeedCapOfProjectile * 60 * MathHelper.Lerp(shot.MinLifetime, shot.MaxLifetime, launcher.ChargeRatio + 1 / (60 * launcher.MaxChargeTime)) >= Vector2.Distance(at, ship.Position2D);
                    });
                }
                finally
                {
                    InputManager.RelieveFocus(held);
                }
                RunFor(4, () => particle.Live == 0 || particle.Position.Y > 560);
                downed = particle.Live == 0 && particle.Position.Y <= 560;
            });

            Assert.True(downed);
        }
    }
}
