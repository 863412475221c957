/*
 * Wraps a Photon load-balancing client in a room object that keeps a table of peers keyed by
 * player ID, and routes the client's network callbacks into that table and into the game's
 * managers. InitRoomIfNecessary or SwitchRegions builds the room, and the constructor connects and
 * blocks until the master server or lobby is reached. HookSessionEvents is called once a room has
 * been joined and fills the peer table and host state. Update then runs every frame to broadcast
 * pause changes and pump the client, and SClient's overrides dispatch the joins, leaves, host
 * changes and game packets that come out of that pump. NetManager.Room, NetManager.HostID,
 * ClientManager.IsHost and the static delegates are the state shared with the rest of the game.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Networking.PendingPackets;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

using System;
using System.Collections.Generic;
using System.Linq;

namespace CydeTia.Networking.SmartClasses
{
    public class SmartRoom
    {
        /// <summary>
        /// The blank room name
        /// </summary>
        public const string DefaultRoomName = "";

        public SClient Client;
        /// <summary>
        /// All connected players in the room
        /// </summary>
        public Dictionary<int, SmartPeer> PeersByID;
        /// <summary>
        /// All connected players in the room that aren't the local gamer
        /// </summary>
        public List<SmartPeer> RemotePeers;
        /// <summary>
        /// Was there an error during initialization? Error...if not null
        /// </summary>
        public string Error;

        #region Delegates
        public static InstanceMethod<SmartPeer> PeerJoined;
        public static InstanceMethod<SmartPeer> PeerLeft;
        public static InstanceMethod<SmartPeer> HostMigrated;

        public static InDelegate<bool> PrivacyChanged;
        public static InDelegate<bool> OpenStateChanged;
        #endregion

        public bool AllowHostMigration { get { return true; } set { } }
        public bool AllowJoinInProgress { get { return true; } set { } }
        /// <summary>
        /// Is this room dead?
        /// </summary>
        public bool IsDisposed { get { return Client.State == ClientState.PeerCreated; } }
        /// <summary>
        /// The artificial latency currently applied to the network stack
        /// </summary>
        public TimeSpan SimulatedLatency { get { return TimeSpan.FromMilliseconds(LocalPeer.Peer.NetworkSimulationSettings.IncomingLag); } set { LocalPeer.Peer.NetworkSimulationSettings.IncomingLag = 0; } }
        /// <summary>
        /// The artificial packet loss currently applied to the network stack
        /// </summary>
        public float SimulatedPacketLoss { get { return LocalPeer.Peer.NetworkSimulationSettings.IncomingLossPercentage; } set { LocalPeer.Peer.NetworkSimulationSettings.IncomingLossPercentage = 0; } }
        /// <summary>
        /// The local gamer
        /// </summary>
        public LocalSmartPeer LocalPeer { get { if (PeersByID.ContainsKey(Client.LocalPlayer.ID)) return PeersByID[Client.LocalPlayer.ID] as LocalSmartPeer; return null; } }
        /// <summary>
        /// The current room host
        /// </summary>
        public SmartPeer Host { get { return PeersByID[NetManager.HostID]; } }
        public int BytesPerSecondReceived { get { return LocalPeer.Peer.TrafficStatsIncoming.TotalPacketBytes; } }
        public int BytesPerSecondSent { get { return LocalPeer.Peer.TrafficStatsOutgoing.TotalPacketBytes; } }
        public bool IsHost { get { return Host.Id == LocalPeer.Id; } }
        /// <summary>
        /// Reports 1 when there is no client or no current room, so the local player is counted
        /// even offline.
        /// </summary>
        public byte PlayerCount { get { if (Client == null || Client.CurrentRoom == null) return 1; return Client.CurrentRoom.PlayerCount; } }
        public byte MaxGamers { get { return Client.CurrentRoom.MaxPlayers; } set { Client.CurrentRoom.MaxPlayers = value; } }
        public String Name { get { return Client.CurrentRoom.Name; } }
        public String LastServerName { get { if (Client != null && Client.CurrentRoom != null) return Client.CurrentRoom.Name; else return null; } }
        public String Region { get { if (Client == null) return null; return Client.MasterServerAddress; } }
        /// <summary>
        /// OpenStateChanged fires before the room is updated and only when the value actually
        /// differs; the room flag is written only if a current room exists.
        /// </summary>
        public bool IsOpen { get { return Client.CurrentRoom.IsOpen; } set { if (OpenStateChanged != null) if (IsOpen != value) OpenStateChanged(value); if (Client.CurrentRoom != null) Client.CurrentRoom.IsOpen = value; } }
        /// <summary>
        /// Reads as public when there is no client or room; PrivacyChanged fires before the change
        /// and only on an actual difference.
        /// </summary>
        public bool IsPublic { get { if (Client == null || Client.CurrentRoom == null) return true; return Client.CurrentRoom.IsVisible; } set { if (PrivacyChanged != null) if (IsPublic != value) PrivacyChanged(value); if (Client.CurrentRoom != null) Client.CurrentRoom.IsVisible = value; } }

        /// <summary>
        /// Holds only remote peers whose Tag is set, which marks them ready; it is rebuilt by
        /// UpdateRemotePeerIds and its length decides ShouldWritePackets.
        /// </summary>
        public int[] RemotePeerIDs = new int[0];
        /// <summary>
        /// Set to Unknown whenever the local peer is not a ready host, so the first Update after
        /// becoming a ready host always differs and broadcasts the pause state.
        /// </summary>
        PauseState LastPauseState = PauseState.Unpaused;
        /// <summary>
        /// High-water mark of PeersByID.Count, raised in CommonPeerJoin and never lowered here.
        /// </summary>
        public int MaxActivePlayersAchieved = 1;

        public SmartRoom(SClient client, bool joinLobby)
        {
            // Runs first so NetManager.Room already points at this room before any client callback
            // can arrive.
            CommonInit();
            Client = client;
            // Network simulation is switched off and every lag and loss value is zeroed, so a new
            // room starts without artificial latency or packet loss.
            Client.loadBalancingPeer.IsSimulationEnabled = false;
            Client.loadBalancingPeer.NetworkSimulationSettings.IncomingLag = 0;
            Client.loadBalancingPeer.NetworkSimulationSettings.IncomingLossPercentage = 0;
            Client.loadBalancingPeer.NetworkSimulationSettings.OutgoingLag = 0;
            Client.loadBalancingPeer.NetworkSimulationSettings.OutgoingLossPercentage = 0;
            Client.AutoJoinLobby = joinLobby;
            Client.loadBalancingPeer.ChannelCount = 28;
            Client.loadBalancingPeer.DebugOut = DebugLevel.WARNING;
            // A false return means the connect call could not start, so Error is set and the
            // constructor returns without waiting.
            bool connectSuccess = Client.Connect(Client.MasterServerAddress, Client.AppId, Client.AppVersion, Pilot.Strings["Player Name"], null);
            if (!connectSuccess)
            {
                Error = "Internet Connection Not Found.";
                return;
            }
            // By default the wait ends on reaching the master server; when the lobby is to be
            // joined it waits for JoinedLobby instead.
            BoolDelegate state = () => { return Client != null && Client.State == ClientState.ConnectedToMaster; };
            if (joinLobby)
                state = () => { return Client != null && Client.State == ClientState.JoinedLobby; };
            // Whatever WaitForState returns becomes Error, which InitRoomIfNecessary hands back to
            // its caller.
            Error = SmartMaster.WaitForState(state, () => { return false; }, ref SmartMaster.OnAuthenticateFail, 10, 16, "Operation Failed.", null);
        }

        private void CommonInit()
        {
            RemotePeers = new List<SmartPeer>();
            PeersByID = new Dictionary<int, SmartPeer>();
            AllowHostMigration = true;
            AllowJoinInProgress = true;
            NetManager.Room = this;
        }
        /// <summary>
        /// Needs Client.CurrentRoom, so it only works after a room has been joined. Peers are built
        /// first and HostID set next, because IsHost reads LocalPeer and Host from PeersByID
        /// through HostID.
        /// </summary>
        public void HookSessionEvents()
        {
            InitSmartPeersFromPlayers();
            ClientManager.LocalClientID = Client.LocalPlayer.ID;
            NetManager.HostID = Client.CurrentRoom.MasterClientId;
            ClientManager.IsHost = NetManager.Room.IsHost;

            // The host counts as having initialized game time, and only the host publishes its
            // round-trip time and the current UTC file time; SetProperty writes these only if the
            // room already has those keys.
            NetManager.GameTimeInitialized = ClientManager.IsHost;
            NetManager.LocalPlayerInitialized = 1;
            if (ClientManager.IsHost)
            {
                SetProperty("Ping", Client.loadBalancingPeer.RoundTripTime);
                SetProperty("Time", DateTime.UtcNow.ToFileTimeUtc());
            }
        }

        /// <summary>
        /// Join events for an ID already in the table are ignored. The local player gets a
        /// LocalSmartPeer wrapping the client's load-balancing peer; everyone else gets a plain
        /// SmartPeer.
        /// </summary>
        public void OnGamerJoinedLogic(Player player)
        {
            if (PeersByID.ContainsKey(player.ID))
                return;
            if (player.IsLocal) PeersByID.Add(player.ID, new LocalSmartPeer(player, Client.loadBalancingPeer));
            else PeersByID.Add(player.ID, new SmartPeer(player));
            CommonPeerJoin(PeersByID[player.ID]);
        }
        /// <summary>
        /// Leave events for unknown IDs are ignored; RemotePeerIDs is rebuilt after removal so
        /// packets stop targeting the leaver.
        /// </summary>
        public void OnGamerLeftLogic(Player player)
        {
            if (!PeersByID.ContainsKey(player.ID))
                return;
            SmartPeer peer = PeersByID[player.ID];
            CommonPeerLeave(peer);
            UpdateRemotePeerIds();
        }
        /// <summary>
        /// The room's new master client must already be in PeersByID, since it is looked up by
        /// indexer.
        /// </summary>
        public void OnHostChangedLogic()
        {
            CommonHostMigrate(PeersByID[Client.CurrentRoom.MasterClientId]);
        }
        /// <summary>
        /// Called when a peer becomes ready; RemotePeerIDs is rebuilt because readiness is what
        /// admits a remote peer into it.
        /// </summary>
        public void OnPeerReady(SmartPeer p)
        {
            UpdateRemotePeerIds();
            if (p.IsLocal)
                NetManager.UpdateRichPresence();
            else
                NetManager.UpdateRichPresence("Players");
        }
        /// <summary>
        /// Two passes: the first counts ready remote peers so the array gets the exact size, the
        /// second fills it in list order. Example: remote tags [set, null, set] give an array of
        /// two IDs, the first and third peers'.
        /// </summary>
        private void UpdateRemotePeerIds()
        {
            int remoteCountReady = 0;
            for (int t = 0; t < RemotePeers.Count; t++)
                if (RemotePeers[t].Tag != null)
                    remoteCountReady++;
            RemotePeerIDs = new int[remoteCountReady];
            int countForIndex = 0;
            for (int t = 0; t < RemotePeers.Count; t++)
            {
                if (RemotePeers[t].Tag != null)
                {
                    RemotePeerIDs[countForIndex] = RemotePeers[t].Id;
                    countForIndex++;
                }
            }
        }
        public void CommonPeerJoin(SmartPeer p)
        {
            // The peer is already in PeersByID here, so the count shown includes the newcomer.
            if (MissionManager.CurrentMission != null)
                HudMainScreen.ChatMessage("[" + p.Gamertag + "] has joined the game. [" + PeersByID.Count + "/" + MissionManager.CurrentMission.MaxPlayers + "] player(s) in game.", NetManager.MessageTint, NetManager.SoundNames.playerJoin.ToString());
            if (p.IsLocal)
                NetManager.Latencies.Add(p.Id, 0.0f);
            else
            {
                RemotePeers.Add(p);
                // If the local side is already loaded, the newcomer is told so right away, and a
                // host also sends it the level creation data.
                if (LocalPeer.IsReady)
                {
                    NetManager.WriteIsLoaded(p);
                    if (LocalPeer.IsHost)
                        ClientManager.WriteLevelCreation(p);
                }
                // Remote peers get a 100-sample clock-delta average and a starting one-way latency
                // of half the round trip, e.g. a 120 ms round trip starts at 0.06 s.
                NetManager.ClockDeltas.Add(p.Id, new RollingAverage(100));
                NetManager.Latencies.Add(p.Id, (float)p.RoundtripTime.TotalSeconds * 0.5f);
            }

            if (PeerJoined != null) PeerJoined(p);
            MaxActivePlayersAchieved = Math.Max(MaxActivePlayersAchieved, PeersByID.Count);
        }
        /// <summary>
        /// The chat count subtracts one because the peer is still in PeersByID at this point.
        /// </summary>
        public void CommonPeerLeave(SmartPeer p)
        {
            if (MissionManager.CurrentMission != null)
                HudMainScreen.ChatMessage("[" + p.Gamertag + "] has left the game. [" + (PeersByID.Count - 1) + "/" + MissionManager.CurrentMission.MaxPlayers + "] player(s) remain.", NetManager.MessageTint, NetManager.SoundNames.playerLeave.ToString());

            if (!p.IsLocal)
            {
                // Entities owned by a leaving remote peer pass to the host and its clock and
                // latency entries are dropped; a leaving local peer instead resets
                // LocalPlayerInitialized.
                NetManager.TransferControlOfLeavingClientEntitiesToHost(p.Id);
                NetManager.ClockDeltas.Remove(p.Id);
                NetManager.Latencies.Remove(p.Id);
            }
            else NetManager.LocalPlayerInitialized = 0;


            // The RemotePeers entry is found through PeersByID, so this must run before the
            // dictionary removal below.
            if (!p.IsLocal)
                RemotePeers.Remove(PeersByID[p.Id]);
            PeersByID.Remove(p.Id);
            // With no remote peers left, queued outgoing writer data is cleared.
            if (RemotePeers.Count == 0)
            {
                NetManager.ClearWriters();
            }
            // Chat targets pointing at the leaver are reset to int.MinValue, which
            // GetPrivateMessageList skips because it requires IDs of zero or more.
            if (NetManager.Chat_LastSentTo == p.Id)
                NetManager.Chat_LastSentTo = int.MinValue;
            if (NetManager.Chat_Reply == p.Id)
                NetManager.Chat_Reply = int.MinValue;

            if (PeerLeft != null) PeerLeft(p);
            NetManager.UpdateRichPresence("Players");
        }
        /// <summary>
        /// Only the local peer, when it becomes host, writes the Host room property. HostID is
        /// updated before HostMigrated fires, so handlers already see the new Host.
        /// </summary>
        public void CommonHostMigrate(SmartPeer newHost)
        {
            if (newHost.IsLocal)
            {
                ClientManager.IsHost = true;
                HudMainScreen.ChatMessage("You are now host.", NetManager.MessageTint, null);
                SetProperty("Host", newHost.Gamertag);
            }
            else
            {
                ClientManager.IsHost = false;
                HudMainScreen.ChatMessage("[" + newHost.Gamertag + "] is now host.", NetManager.MessageTint, null);
            }
            NetManager.HostID = newHost.Id;

            if (HostMigrated != null) HostMigrated(newHost);
        }

        /// <summary>
        /// Only a ready local host decides pausing: the room is paused unless some ready peer is
        /// unpaused. Example: two ready peers, one paused, gives Unpaused; with no ready peer at
        /// all it stays Paused.
        /// </summary>
        public void Update()
        {
            if (LocalPeer != null && LocalPeer.IsHost && LocalPeer.IsReady)
            {
                PauseState res = PauseState.Paused;
                foreach (int key in PeersByID.Keys)
                    if (PeersByID[key].IsReady && !PeersByID[key].Paused)
                    {
                        res = PauseState.Unpaused;
                        break;
                    }

                if (res != LastPauseState)
                {
                    // The pause packet is the packet type, a byte 1, then true for paused, sent to
                    // all only when the state changed since the last frame.
                    NetManager.RIOWriter.Write((byte)PacketType.Pause);
                    NetManager.RIOWriter.Write((byte)1);
                    NetManager.RIOWriter.Write(res == PauseState.Paused);
                    NetManager.SendRIODataAll(0);
                }

                LastPauseState = res;
            }
            else
                LastPauseState = PauseState.Unknown;

            // Pumps the Photon client every call; incoming events and responses are dispatched
            // from here through SClient's overrides.
            Client.Service();
        }

        public byte GetNumConnectedPeers() { return (byte)PeersByID.Count; }
        public byte GetNumKickablePeers()
        {
            byte count = 0;
            foreach (int key in PeersByID.Keys)
                if (PeersByID[key].IsKickable)
                    count++;
            return count;
        }
        public List<SmartPeer> GetKickablePeers()
        {
            List<SmartPeer> kickables = new List<SmartPeer>();
            foreach (int key in PeersByID.Keys)
                if (PeersByID[key].IsKickable)
                    kickables.Add(PeersByID[key]);
            return kickables;
        }
        /// <summary>
        /// Clears the join, leave and migration delegates but leaves PrivacyChanged and
        /// OpenStateChanged to Unload. Returns null unless waiting for the disconnect produced a
        /// result, and sets Client to null at the end.
        /// </summary>
        public string Dispose(bool waitForDisconnect = false)
        {
            string result = null;

            PeerJoined = null;
            PeerLeft = null;
            HostMigrated = null;

            Client.Disconnect();

            if (waitForDisconnect)
            {
                BoolDelegate state = () => { return Client != null && Client.State == ClientState.Disconnected; };
                result = SmartMaster.WaitForState(state, () => { return false; }, ref SmartMaster.OnAuthenticateFail, 10, 16, "Operation Failed.", null);
            }

            Client = null;

            return result;
        }
        /// <summary>
        /// True only while at least one remote peer is ready.
        /// </summary>
        public bool ShouldWritePackets()
        {
            return RemotePeerIDs.Length > 0;
        }
        /// <summary>
        /// Clearing Tag drops every peer from RemotePeerIDs at its next rebuild.
        /// </summary>
        public void ClearReadyTags()
        {
            foreach (int key in PeersByID.Keys)
                PeersByID[key].Tag = null;
        }

        /// <summary>
        /// Tears down any existing room, waiting for the disconnect, and clears static state. If
        /// that wait returned a message it is returned and no new room is built; otherwise a fresh
        /// room is created for the region.
        /// </summary>
        public static string SwitchRegions(string region, bool joinLobby = false)
        {
            if (NetManager.Room != null)
            {
                string d = NetManager.Room.Dispose(true);

                Unload();
                SmartMaster.Unload();
                NetManager.Room = null;

                if (d != null)
                    return d;
            }

            return InitRoomIfNecessary(joinLobby, region);
        }
        /// <summary>
        /// An override that is a key in NetManager.Regions is mapped to its value, and any other
        /// override is passed through unchanged. With no override, the region named in the game
        /// options is looked up. Returns the new room's Error, or null when a room already exists.
        /// </summary>
        public static string InitRoomIfNecessary(bool joinLobby = false, string regionOverride = null)
        {
            if (NetManager.Room == null)
            {
                if (regionOverride != null && NetManager.Regions.ContainsKey(regionOverride))
                    regionOverride = NetManager.Regions[regionOverride];
                return new SmartRoom(new SClient(regionOverride == null ? NetManager.Regions[OptionsManager.Strings["Game"]["Region"]] : regionOverride, "YOUR_PHOTON_APP_ID", ClientManager.Version), joinLobby).Error;
            }
            return null;
        }

        /// <summary>
        /// Negative player keys and IDs already in the table are skipped, so calling this again
        /// only adds missing players.
        /// </summary>
        public void InitSmartPeersFromPlayers()
        {
            foreach (int key in Client.CurrentRoom.Players.Keys)
                if (key >= 0 && !PeersByID.ContainsKey(key))
                    OnGamerJoinedLogic(Client.CurrentRoom.Players[key]);
        }

        /// <summary>
        /// Only keys already present in the room's custom properties are changed, and the whole
        /// property table is sent back to the room.
        /// </summary>
        public void SetProperty(string key, object value)
        {
            if (Client.CurrentRoom.CustomProperties.ContainsKey(key))
            {
                Client.CurrentRoom.CustomProperties[key] = value;
                Client.CurrentRoom.SetCustomProperties(Client.CurrentRoom.CustomProperties);
            }
        }

        /// <summary>
        /// Builds the private-message target list without the local peer: the last recipient comes
        /// first with "(Last Sent)", then the last reply source with "(Reply)" if it is a different
        /// peer. All others follow, sorted by ordinal gamertag comparison.
        /// </summary>
        public System.Collections.Generic.List<UIControl> GetPrivateMessageList(UIGameScreen screen, bool openedByGamepad)
        {
            System.Collections.Generic.List<UIControl> newPlayersToSendTo = new System.Collections.Generic.List<UIControl>();

            System.Collections.Generic.List<CydeTia.Networking.SmartClasses.SmartPeer> peersShareable = System.Linq.Enumerable.ToList(PeersByID.Values);
            peersShareable.Remove(LocalPeer);

            if (NetManager.Chat_LastSentTo >= 0 && PeersByID.ContainsKey(NetManager.Chat_LastSentTo))
            {
                peersShareable.Remove(PeersByID[NetManager.Chat_LastSentTo]);
                newPlayersToSendTo.Add(CreatePrivateMessageControl(screen, PeersByID[NetManager.Chat_LastSentTo], " (Last Sent)", openedByGamepad));
            }
            if (NetManager.Chat_Reply >= 0 && NetManager.Chat_Reply != NetManager.Chat_LastSentTo && PeersByID.ContainsKey(NetManager.Chat_Reply))
            {
                peersShareable.Remove(PeersByID[NetManager.Chat_Reply]);
                newPlayersToSendTo.Add(CreatePrivateMessageControl(screen, PeersByID[NetManager.Chat_Reply], " (Reply)", openedByGamepad));
            }

            peersShareable.Sort(new System.Comparison<SmartPeer>((SmartPeer a, SmartPeer b) => { return System.String.CompareOrdinal(a.Gamertag, b.Gamertag); }));
            for (int i = 0; i < peersShareable.Count; i++)
                newPlayersToSendTo.Add(CreatePrivateMessageControl(screen, peersShareable[i], "", openedByGamepad));

            return newPlayersToSendTo;
        }
        /// <summary>
        /// The closure keeps the peer's ID rather than the peer, so at send time it looks the peer
        /// up again. If that peer has left, the title shows N/A and SendChat receives null.
        /// </summary>
        private UIControl CreatePrivateMessageControl(UIGameScreen screen, SmartPeer peer, string postFix = "", bool openedByGamepad = false)
        {
            UIGrid border = new UIGrid(CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
            UILabel g = new UILabel(peer.Gamertag + postFix, null);
            border.AddUIControl(0, 0, g);
            int id = peer.Id;
            border.OnSelectLogic = (UIEvent)delegate
            {
                InputManager.ShowKeyboardWithLog(ChatType.Private, id, border.OwningScreen, border,
                        "Send Private Message To [" + (PeersByID.ContainsKey(id) ? PeersByID[id].Gamertag : "N/A") + "]",
                        (StringInDelegate)delegate(string s) { NetManager.SendChat(ChatType.Private, s, PeersByID.ContainsKey(id) ? PeersByID[id] : null); }, "", 64, true, openedByGamepad);
            };
            return border;
        }

        /// <summary>
        /// Remove all delegate references
        /// </summary>
        public static void Unload()
        {
            PeerJoined = null;
            PeerLeft = null;
            HostMigrated = null;
            PrivacyChanged = null;
            OpenStateChanged = null;
        }
    }

    /// <summary>
    /// Load-balancing client that passes Photon callbacks on to NetManager.Room and SmartMaster
    /// after the base class has handled them.
    /// </summary>
    public class SClient : LoadBalancingClient
    {
        public SClient(string masterAddress, string appId, string gameVersion) : base(masterAddress, appId, gameVersion) { }

        /// <summary>
        /// Parameter 254 carries a player ID. The player is looked up before base processing and
        /// again after it if not found, so a player the base adds or removes during this event can
        /// still be resolved.
        /// </summary>
        public override void OnEvent(EventData photonEvent)
        {
            byte eventCode = photonEvent.Code;
            Player p = null;
            bool containsPlayerInfo = photonEvent.Parameters.ContainsKey(254);
            if (containsPlayerInfo)
                p = this.CurrentRoom.GetPlayer((int)photonEvent[254]);
            base.OnEvent(photonEvent);
            if (p == null && containsPlayerInfo)
                p = this.CurrentRoom.GetPlayer((int)photonEvent[254]);

            switch (eventCode)
            {
                // Both room-list event codes trigger a refresh of the room list.
                case EventCode.GameListUpdate:
                case EventCode.GameList:
                    SmartMaster.RefreshRoomList();
                    break;
            }

            if (containsPlayerInfo)
            {
                #region Sessions
                switch (eventCode)
                {
                    case EventCode.Join:
                        NetManager.Room.OnGamerJoinedLogic(p);
                        break;
                    case EventCode.Leave:
                        // A change of master client is handled before the leaver is removed, so a
                        // departing host triggers migration first.
                        if (this.CurrentRoom.MasterClientId != NetManager.HostID)
                            NetManager.Room.OnHostChangedLogic();
                        NetManager.Room.OnGamerLeftLogic(p);
                        break;
                }
                #endregion

                #region Game Specific Network Protocol
                // Event 245 carries game data from a known peer. Its key 1 value plus the local
                // round-trip time is halved with rounding, e.g. 40 + 60 = 100 gives 100 * 0.5 +
                // 0.5 = 50. Key 245 holds the bytes read into NetManager.Reader, with Sender set
                // so ReadData attributes them.
                int playerId = (int)photonEvent[254];
                if (eventCode == 245 && NetManager.Room.PeersByID.ContainsKey(playerId))
                {
                    NetManager.Sender = NetManager.Room.PeersByID[playerId];
                    NetManager.Sender.RoundTripTimeInMilliseconds = (int)((photonEvent[245] as System.Collections.Hashtable)[(byte)1]) + loadBalancingPeer.RoundTripTime;
                    NetManager.Sender.RoundTripTimeInMilliseconds = (int)(NetManager.Sender.RoundTripTimeInMilliseconds * .5f + .5f);
                    NetManager.FillPacketReaderFromByteArray(NetManager.Reader, (byte[])((photonEvent[245] as System.Collections.Hashtable)[(byte)245]));
                    NetManager.ReadData();
                }
                #endregion
            }
        }

        /// <summary>
        /// A non-zero ReturnCode means failure; for join and create, specific return codes replace
        /// the generic message. Both the operation-specific callback and OnJoinOrCreateFail receive
        /// the same text.
        /// </summary>
        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            base.OnOperationResponse(operationResponse);
            string result = null;
            switch (operationResponse.OperationCode)
            {
                case OperationCode.Authenticate:
                    if (operationResponse.ReturnCode != 0 && SmartMaster.OnAuthenticateFail != null)
                        SmartMaster.OnAuthenticateFail("Failed to Authenticate.");
                    break;
                case OperationCode.JoinGame:
                    if (operationResponse.ReturnCode != 0)
                    {
                        result = "Failed to Join Game.";
                        if (operationResponse.ReturnCode == 32758)
                            result = "Game by the name [" + SSData.I.GetName() + "] does not exist.";
                        if (operationResponse.ReturnCode == 32765)
                            result = "Game is full.";
                        if (SmartMaster.OnJoinFail != null)
                            SmartMaster.OnJoinFail(result);
                        if (SmartMaster.OnJoinOrCreateFail != null)
                            SmartMaster.OnJoinOrCreateFail(result);
                    }
                    break;
                case OperationCode.JoinRandomGame:
                    if (operationResponse.ReturnCode != 0)
                    {
                        if (SmartMaster.OnJoinFail != null)
                            SmartMaster.OnJoinFail("Failed to find Random Room.");
                        if (SmartMaster.OnJoinOrCreateFail != null)
                            SmartMaster.OnJoinOrCreateFail("Failed to find Random Room.");
                    }
                    break;
                case OperationCode.CreateGame:
                    if (operationResponse.ReturnCode != 0)
                    {
                        result = "Failed to Create Game. [" + NetManager.CurrentRegion + "] server may be down for maintenance. Please select a different region.";
                        if (operationResponse.ReturnCode == 32766)
                            result = "Room by the name [" + SSData.I.GetName() + "] already exists.";
                        if (SmartMaster.OnCreateFail != null)
                            SmartMaster.OnCreateFail(result);
                        if (SmartMaster.OnJoinOrCreateFail != null)
                            SmartMaster.OnJoinOrCreateFail(result);
                    }
                    break;
            }
        }
        /// <summary>
        /// Timeouts and any of the three server-side disconnects send the game back to the title
        /// screen with a lost-connection message.
        /// </summary>
        public override void OnStatusChanged(StatusCode statusCode)
        {
            base.OnStatusChanged(statusCode);
            switch (statusCode)
            {
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                    GameScreenManager.ReturnToTitleScreen("Lost connection to server.");
                    break;
            }
        }
    }

}
