// A plain stand-in for the CommunityExpress wrapper's leaderboards: Steam not running, so no
// leaderboard is ever found and no entries arrive.
using System.Collections;
using System.Collections.Generic;

namespace CommunityExpressNS
{
    /// <summary>
    /// Finds leaderboards by name. While Steam isn't running none is found, so LeaderboardReceived
    /// never fires.
    /// </summary>
    public class Leaderboards
    {
        public delegate void LeaderboardRetrievedHandler(Leaderboards sender, Leaderboard leaderboard);

        public event LeaderboardRetrievedHandler LeaderboardReceived { add { } remove { } }

        public void FindOrCreateLeaderboard(string name, ELeaderboardSortMethod sortMethod, ELeaderboardDisplayType displayType)
        {
        }
    }

    /// <summary>
    /// One leaderboard; only LeaderboardReceived hands one out.
    /// </summary>
    public class Leaderboard
    {
        public delegate void OnLeaderboardEntriesRetrievedHandler(Leaderboard sender, LeaderboardEntries entries);

        public event OnLeaderboardEntriesRetrievedHandler LeaderboardEntriesReceived { add { } remove { } }

        public string LeaderboardName { get; }

        public void UploadLeaderboardScore(ELeaderboardUploadScoreMethod uploadMethod, int score)
        {
        }

        public void RequestLeaderboardEntries(int startIndex, int endIndex, int detailCount = 0)
        {
        }

        public void RequestLeaderboardEntriesAroundCurrentUser(int countBefore, int countAfter, int detailCount = 0)
        {
        }

        public void RequestFriendLeaderboardEntries(int detailCount)
        {
        }
    }

    /// <summary>
    /// The entries of one request, with the leaderboard they came from.
    /// </summary>
    public class LeaderboardEntries : IEnumerable<LeaderboardEntry>
    {
        public Leaderboard Leaderboard { get; }

        public IEnumerator<LeaderboardEntry> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class LeaderboardEntry
    {
        public int GlobalRank { get; }
        public string PersonaName { get; }
        public int Score { get; }
    }

    // Values as in the Steamworks API.
    public enum ELeaderboardSortMethod
    {
        Ascending = 1,
        Descending = 2,
    }

    public enum ELeaderboardDisplayType
    {
        Numeric = 1,
        TimeSeconds = 2,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        KeepBest = 1,
        ForceUpdate = 2,
    }
}
