using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class TrenchRunTests
    {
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
    }
}
