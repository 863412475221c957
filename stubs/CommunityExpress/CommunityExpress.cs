// A plain stand-in for the CommunityExpress wrapper of Steam (sign-in, achievements, stats):
// Steam not running. Initialize answers false, so the game takes its own non-Steam branches.
using System.Collections.Generic;

namespace CommunityExpressNS
{
    /// <summary>
    /// The wrapper's entry point. Steam isn't running: Initialize answers false and the services
    /// answer nothing.
    /// </summary>
    public class CommunityExpress
    {
        public static CommunityExpress Instance { get; } = new CommunityExpress();

        public User User { get; } = new User();
        public Friends Friends { get; } = new Friends();
        public UserAchievements UserAchievements { get; } = new UserAchievements();
        public UserStats UserStats { get; } = new UserStats();
        public Leaderboards Leaderboards { get; } = new Leaderboards();
        public RemoteStorage RemoteStorage { get; } = new RemoteStorage();
        public UserGeneratedContent.UserGeneratedContent UserGeneratedContent { get; } = new UserGeneratedContent.UserGeneratedContent();

        /// <summary>
        /// Answers false: Steam isn't running.
        /// </summary>
        public bool Initialize()
        {
            return false;
        }

        /// <summary>
        /// No request is ever pending, so there is no callback to run.
        /// </summary>
        public void RunCallbacks()
        {
        }
    }

    /// <summary>
    /// A Steam account's id.
    /// </summary>
    public class SteamID
    {
    }

    /// <summary>
    /// The signed-in user: nobody is signed in, so both are null.
    /// </summary>
    public class User
    {
        public SteamID SteamID { get; }
        public string PersonaName { get; }
    }

    /// <summary>
    /// Achievements are kept by the game's own profile; nothing reaches Steam.
    /// </summary>
    public class UserAchievements
    {
        public void InitializeAchievementList(List<string> achievementNames)
        {
        }

        public void UnlockAchievement(string achievementName, bool storeStats)
        {
        }
    }

    public class UserStats
    {
        public void ResetAllStats(bool achievementsToo)
        {
        }
    }

    /// <summary>
    /// Result of a Steam request. OK is 1 as in the Steamworks API, so an unset result is no
    /// success.
    /// </summary>
    public enum EResult
    {
        OK = 1,
    }

    /// <summary>
    /// What a finished Steam request hands its handlers. No request finishes here, so none is made.
    /// </summary>
    public class ResultArgs
    {
        public EResult Result { get; }

        public bool Success
        {
            get { return Result == EResult.OK; }
        }
    }
}
