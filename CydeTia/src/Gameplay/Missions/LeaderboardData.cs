/*
 * Describes how a mission's leaderboard score is sorted, displayed, computed and published, and
 * whether a win is needed.
 */
using CommunityExpressNS;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Missions
{
    public class LeaderboardData
    {
        public ELeaderboardSortMethod Sort;
        public ELeaderboardDisplayType Display;

        public OutDelegate<int> InnerScoreLogic;
        public OutDelegate<int> PublishScoreLogic;

        public bool RequiresWin;

        public LeaderboardData(ELeaderboardSortMethod sort = ELeaderboardSortMethod.Ascending, ELeaderboardDisplayType display = ELeaderboardDisplayType.TimeSeconds,
            OutDelegate<int> scoreLogic = null, bool requiresWin = true, OutDelegate<int> publishScoreLogic = null)
        {
            Sort = sort;
            Display = display;
            if (scoreLogic == null)
            {
                // By default the score is elapsed game time in whole seconds, rounded half up:
                // 12.6 s becomes 13.
                scoreLogic = () => (int)(ClientManager.TotalElapsedGameTimeSeconds + 0.5f);
            }
            if (publishScoreLogic == null)
            {
                // Unless given separately, the published score uses the same logic as the inner
                // score.
                publishScoreLogic = scoreLogic;
            }
            InnerScoreLogic = scoreLogic;
            PublishScoreLogic = publishScoreLogic;
            RequiresWin = requiresWin;
        }
    }
}
