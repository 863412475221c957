using System.Linq;

using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.FieldAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class TrenchRunTests
    {
        private readonly GameFixture game;

        public TrenchRunTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Trench Run spawns the player from the Mercury's "Trench" template: fitted from it, the
        /// ship has an engine, its hub (which carries Reload) regenerates energy, and a hit on its
        /// shield finds the shield's sectors.
        /// </summary>
        [Fact]
        public void TheTrenchTemplateFitsAnEngineAHubThatRegeneratesEnergyAndAShieldThatTakesHits()
        {
            HullTemplateData trench = HullManager.DevHullTemplates[HullManager.F5_Mercury.ID]["Trench"];
            PlayerShip ship = new PlayerShip(HullManager.F5_Mercury.Clone());

            trench.ApplyToEmptyShip(ship);

            Assert.NotNull(ship.Engine);
            Assert.True(ship.Statistics.Energy.Regen > 0f);
            Assert.Equal(0f, ship.Shield.DealDamage(0f, Vector2.UnitX, false));
        }

        /// <summary>
        /// Trench Run as its tasks set it out: the player's Mercury has afterburners and the
        /// Evasion Drive's Evasive Manuever on the archetype flick, and a trench segment fires its
        /// burn, the Trench Explosion.
        /// </summary>
        [Fact]
        public void TheTrenchShipHasAfterburnersAndTheEvasionDriveAndASegmentFiresItsTrenchExplosion()
        {
            MissionManager.CurrentMission = MissionManager.RiseAndShine;
            MissionManager.DoCampaignMissionCompleteLogic();
            Menus.PlayFromUniverseMap(game.Game, MissionManager.TrenchRun.Name);
            // The intro's dialogue holds game time until it is skipped, as holding E does.
            Menus.RunUntilPastDialogues(game.Game, () => ClientManager.EByID.Values.OfType<TrenchSegment>().Any(s => s.Abilities.Values.OfType<TrenchExplosion>().Any(t => t.Field != null)));
            PlayerShip ship = (PlayerShip)ClientManager.LocalShip;
            bool afterburner = ship.Afterburner != null;
            Ability flick = ship.PrimaryAbilityNodes[(int)ButtonType.RightStickFlick].Ability;
            Menus.QuitToTitle(game.Game);

            Assert.True(afterburner);
            Assert.Equal(AbilityManager.A_EvasiveManuever.ID, flick?.ID);
        }

        /// <summary>
        /// Local Turret Community, whose chat names weapons on A and X, flies the same template:
        /// its weapons on A and X, fired from beside the nearest turret, destroy it. The ship is
        /// kept from dying meanwhile with the mission's own invulnerability buff.
        /// </summary>
        [Fact]
        public void TheTrenchShipsWeaponsOnAAndXDestroyATurretOfTheTurretField()
        {
            foreach (Mission done in new[] { MissionManager.RiseAndShine, MissionManager.TrenchRun })
            {
                MissionManager.CurrentMission = done;
                MissionManager.DoCampaignMissionCompleteLogic();
            }
            Menus.PlayFromUniverseMap(game.Game, MissionManager.TurretField.Name);
            Menus.RunUntil(game.Game, () => ClientManager.LocalShip != null && ClientManager.EByID.Values.Any(e => e.GetArchetype() == Archetype.Turret));
            PlayerShip ship = (PlayerShip)ClientManager.LocalShip;
            Ability a = ship.PrimaryAbilityNodes[(int)ButtonType.A].Ability;
            Ability x = ship.PrimaryAbilityNodes[(int)ButtonType.X].Ability;
            Entity turret = ClientManager.EByID.Values.Where(e => e.GetArchetype() == Archetype.Turret).OrderBy(e => Vector2.Distance(e.Position2D, ship.Position2D)).First();
            BuffManager.E_Invulnerability.Apply(ship.UID, ship.UID, float.MaxValue);
            Menus.RunUntilPastDialogues(game.Game, () =>
            {
                ship.MoveAndOrient(turret.Position2D - Vector2.UnitX * 300f, Vector2.UnitX);
                a?.TryActivate();
                x?.TryActivate();
                return a == null || x == null || turret.Live == 0;
            });
            bool destroyed = turret.Live == 0;
            Menus.QuitToTitle(game.Game);

            Assert.True(a?.IsProjectileAbility == true || a?.IsLaserAbility == true);
            Assert.True(x?.IsProjectileAbility == true || x?.IsLaserAbility == true);
            Assert.True(destroyed);
        }
    }
}
