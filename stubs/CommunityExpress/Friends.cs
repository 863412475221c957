// A plain stand-in for the CommunityExpress wrapper's friends list, rich presence and overlay:
// Steam not running, so there are no friends and no overlay.
using System.Collections;
using System.Collections.Generic;

namespace CommunityExpressNS
{
    /// <summary>
    /// The friends list, empty while Steam isn't running. FriendRichPresenceUpdate never fires.
    /// </summary>
    public class Friends : IEnumerable<Friend>
    {
        public delegate void FriendRichPresenceUpdateHandler(Friends sender, SteamID friendID, uint appID, bool result);

        public event FriendRichPresenceUpdateHandler FriendRichPresenceUpdate { add { } remove { } }

        public IEnumerator<Friend> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool IsOverlayEnabled()
        {
            return false;
        }

        public void ActivateGameOverlayToWebPage(string url)
        {
        }

        public void SetRichPresence(string key, string value)
        {
        }

        public void ClearRichPresence()
        {
        }

        public void RequestFriendRichPresence(SteamID friendID)
        {
        }

        /// <summary>
        /// Answers "", the value of a key that was never set.
        /// </summary>
        public string GetFriendRichPresence(SteamID friendID, string key)
        {
            return "";
        }
    }

    public class Friend
    {
        public SteamID SteamID { get; }
        public string PersonaName { get; }
    }
}
