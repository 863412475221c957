// A plain stand-in for the CommunityExpress wrapper's Steam Workshop (user generated content):
// Steam not running, so no enumeration, publish, subscription or download ever answers.
using System;
using System.Collections.Generic;

namespace CommunityExpressNS.UserGeneratedContent
{
    public delegate void EnumeratePublishedFileResultHandler(UserGeneratedContent sender, EnumeratePublishedFileResultArgs e);
    public delegate void RemoteStoragePublishedFileResultHandler(UserGeneratedContent sender, ResultArgs e);
    public delegate void RemoteStorageUpdatePublishedFileResultHandler(UserGeneratedContent sender, ResultArgs e);
    public delegate void RemoteStorageSubscribePublishedFileResultHandler(UserGeneratedContent sender, ResultArgs e);
    public delegate void RemoteStorageUnsubscribePublishedFileResultHandler(UserGeneratedContent sender, ResultArgs e);
    public delegate void PublishedFileDownloadedHandler(UserGeneratedContent sender, ResultArgs e);

    /// <summary>
    /// Workshop requests. Steam isn't running, so no request is sent and none of the events fires.
    /// </summary>
    public class UserGeneratedContent
    {
        public event EnumeratePublishedFileResultHandler EnumerateFileDetails { add { } remove { } }
        public event RemoteStoragePublishedFileResultHandler FilePublished { add { } remove { } }
        public event RemoteStorageUpdatePublishedFileResultHandler FileUpdated { add { } remove { } }
        public event RemoteStorageSubscribePublishedFileResultHandler FileSubscribed { add { } remove { } }
        public event RemoteStorageUnsubscribePublishedFileResultHandler FileUnsubscribed { add { } remove { } }
        public event PublishedFileDownloadedHandler PublishedFileDownloaded { add { } remove { } }

        public void EnumeratePublishedWorkshopFiles(EWorkshopEnumerationType type, uint startIndex, uint count, uint days,
            string[] tags, string[] userTags)
        {
        }

        public void EnumerateUserSubscribedFiles(uint startIndex)
        {
        }

        public void EnumerateUserPublishedFiles(uint startIndex)
        {
        }

        public void PublishWorkshopFile(string fileName, string previewFileName, uint appID, string title, string description,
            ERemoteStoragePublishedFileVisibility visibility, string[] tags, EWorkshopFileType fileType)
        {
        }

        public void UpdatePublishedFile(PublishedFile file, string fileName, string previewFileName, string title, string description,
            ERemoteStoragePublishedFileVisibility visibility, string[] tags)
        {
        }

        public void SubscribePublishedFile(PublishedFile file)
        {
        }

        public void UnubscribePublishedFile(PublishedFile file)
        {
        }

        public void DeletePublishedFile(PublishedFile file)
        {
        }
    }

    /// <summary>
    /// One workshop file; only EnumerateFileDetails hands one out.
    /// </summary>
    public class PublishedFile
    {
        public string FileName { get; }
        public string PreviewFileName { get; }
        public string Title { get; }
        public string Description { get; }
        public DateTime CreatedDate { get; }
        public List<string> Tags { get; } = new List<string>();
        public bool Deleted { get; }
        public SteamID OwnerSteamID { get; }

        public void Download(string fileName, int priority)
        {
            throw new InvalidOperationException("Steam is not running: [" + FileName + "] can't be downloaded.");
        }
    }

    /// <summary>
    /// One page of an enumeration.
    /// </summary>
    public class EnumeratePublishedFileResultArgs
    {
        public EResult Result { get; }
        public uint TotalCount { get; }
        public List<PublishedFile> PublishedFiles { get; } = new List<PublishedFile>();
    }

    /// <summary>
    /// Values as in the Steamworks API; the game keeps the chosen search as a number in its
    /// options, and its default 0 is Ratings.
    /// </summary>
    public enum EWorkshopEnumerationType
    {
        Ratings = 0,
        Recent = 1,
        Trending = 2,
        FavoritedByFriend = 3,
        VotedByFriend = 4,
        CreatedByFriend = 5,
        RecentFollowedUsers = 6,
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeCommunity = 0,
    }

    public enum ERemoteStoragePublishedFileVisibility
    {
        Public = 0,
    }
}
