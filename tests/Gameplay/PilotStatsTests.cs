using System;

using CydeTia.Gameplay.Managers;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    [Collection("Game")]
    public class PilotStatsTests
    {
        /// <summary>
        /// The Stats &amp; Achievements pop-up reads Pilot.Nums and each achievement's completion
        /// time (Pilot.Longs); Pilot saves and loads both.
        /// </summary>
        [Fact]
        public void StatsAndAchievementsComeBackFromLoad()
        {
            Pilot.AdjustNumber(Pilot.N_EnemiesDefeated, 3);
            float defeated = Pilot.Nums[Pilot.N_EnemiesDefeated];
            Achievement first = Pilot.Achievements[0];
            first.CompletionTime = DateTime.Now.ToFileTime();
            Pilot.Save();

            Pilot.Reload();

            Assert.Equal(defeated, Pilot.Nums[Pilot.N_EnemiesDefeated]);
            Assert.True(Pilot.Achievements[0].IsCompleted);
        }
    }
}
