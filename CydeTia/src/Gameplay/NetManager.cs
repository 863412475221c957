/*
 * Static hub of the multiplayer layer. It owns the packet writers and the shared reader, sends
 * batched game traffic on fixed cadences from Update, and decodes each incoming buffer in ReadData
 * by a leading PacketType byte. Messages about entities, abilities, projectiles or power-ups not
 * yet known locally are parked in the Pending lists. DoPendingPacketLogic retries them every frame
 * until they apply or expire. The host also rebalances entity ownership, takes over a leaving
 * client's entities and arbitrates votes, which clients request and the host calls for everyone.
 * Initialize and Load must run before Update, and Unload tears the session down again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Net;
using CydeTia.Networking;
using ExitGames.Client.Photon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Projectiles;
using System.IO;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Networking.SmartClasses;
using CydeTia.Gameplay.Managers;
using CydeTia.Networking.Enums;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CommunityExpressNS;
using CydeTia.Networking.Helpers;
using CydeTia.GameStateManagement;
using ExitGames.Client.Photon.LoadBalancing;
using CydeTia.Graphics.PostProcessing;
using Microsoft.Xna.Framework.Audio;
using CydeTia.Util.SmartParams;
using CydeTia.Networking.PendingPackets;

namespace CydeTia.Gameplay
{
    /// <summary>
    /// All state is static, so only one session can be active at a time, and every reader and
    /// writer below is shared by the whole program.
    /// </summary>
    public static class NetManager
    {
        /// <summary>
        /// Reliable-in-order traffic such as creation replies, IsLoaded, votes and requests
        /// defaults to channel 0. The SendRIO methods take a channel override, which SendChat uses
        /// for Channel_Chat.
        /// </summary>
        public const byte Channel_RIOEvents = 0;

        /// <summary>
        /// SendDataReliable rotates batched event flushes across channels 1 through 25, one channel
        /// per flush, and wraps back to 1 after 25.
        /// </summary>
        public const byte Channel_GEventsMin = 1;
        public const byte Channel_GEventsMax = 25;
        /// <summary>
        /// Periodic client entity updates go out in order on 26 and chat on 27. MaxChannels counts
        /// channels 0 through 27.
        /// </summary>
        public const byte Channel_GUpdate = 26;
        public const byte Channel_Chat = 27;

        public const byte MaxChannels = 28;

        //control
        public const float VoteLifetime = 20f;

        public const float MissionEndVoteLifetime = 60;

        //steam
        public const string P_Server = "Server",
            P_Region = "Region", P_Mission = "Mission", P_Difficulty = "Difficulty", P_Players = "Players", P_Time = "Time", P_Version = "Version";

        /// <summary>
        /// This is the default key set for UpdateRichPresence when no keys are given. It is also
        /// the fixed set GetRichPresence fetches for each friend.
        /// </summary>
        public static readonly string[] P_AllKeys = new string[] { P_Server, P_Region, P_Mission, P_Difficulty, P_Players, P_Time, P_Version };


        //photon
        public const string
            PhotonCloudId = "YOUR-PHOTON-APP-ID",
            PhotonMasterServerDefault = "app.exitgamescloud.com:5055";

        /// <summary>
        /// This holds the same string as P_Region, so the check against Region in
        /// UpdateRichPresence also matches callers that pass P_Region.
        /// </summary>
        public const string Region = "Region";
        public const string
            R_US_EAST = "US (East Coast)",
            R_EU_NETHER = "EU (Amsterdam)",
            R_NotSelected = "Not Selected";
        /// <summary>
        /// Maps a region's display name to its master server address. GetCurrentRegion searches it
        /// in reverse by the connected address. R_NotSelected has no entry, so it never matches.
        /// </summary>
        public static readonly Dictionary<string, string> Regions = new Dictionary<string, string>() 
        { { R_US_EAST, "app-us.exitgamescloud.com:5055" }, { R_EU_NETHER, "app-eu.exitgamescloud.com:5055" } };
        public const byte MaxGameNameLength = 32;

        public const int MaxLocalGamers = 1;
        public const int MaxGamers = 6; //ringrunner supports up to 6 players

        public const int DebugMessages = 0;

        /// <summary>
        /// Seconds between client entity update sends, and its reciprocal. Static initializers run
        /// in textual order, so these must stay above the fields computed from them.
        /// SetClientUpdatesPerSecond recomputes all of them together.
        /// </summary>
        public static float TimeBetweenClientUpdates = 1f / 6f, TimeBetweenClientUpdatesRecip = 1f / TimeBetweenClientUpdates;
        public static float SmoothingStep = 1f / TimeBetweenClientUpdates / MissionEndVoteLifetime;
        static int ClientUpdateValid = 1;
        public static int ClientUpdateIndex = 0;
        public const float ClientUpdatesPerSecondDefault = 6f;
        /// <summary>
        /// Uses round-to-nearest by adding 0.5 before the int cast truncates. The constants it
        /// reads are compile-time values, so their later position in the class does not matter.
        /// </summary>
        public static int ClientUpdatesPerProjectileUpdate = (int)(TimeBetweenProjectileUpdates / TimeBetweenClientUpdates + 0.5f);
        public static byte MaxSkippedUpdates = (byte)(MaxedTimeOfSkippedUpdates / TimeBetweenClientUpdates + 0.5f);
        /// <summary>
        /// The event flush interval, and its half. The half is added to latency when timestamps of
        /// SuperEntityDeath and BuffUnapply messages are converted to local time.
        /// </summary>
        public static float TimeBetweenNonClientUpdates = 1f / 30f,
            TimeBetweenNonClientUpdatesHalf = TimeBetweenNonClientUpdates * .5f;
        public const float NonClientUpdatesPerSecondDefault = 30f;
        public const float TimeBetweenProjectileUpdates = 0.25f;
        public const float MaxedTimeOfSkippedUpdates = 0.5f;
        public static float DurationThreshold = .25f;
        public static int LocalPlayerInitialized = 0;

        /// <summary>
        /// Time accumulated toward the two send cadences in Update. Unload resets both.
        /// </summary>
        private static float TimeSinceLastClientUpdatePacketSend = 0f, TimeSinceLastNonClientUpdatePacketSend = 0f;

        /// <summary>
        /// Holds 1 while the room allows writing and 0 otherwise; CheckShouldWritePackets sets it.
        /// Write helpers test it so packets are not built when they cannot be sent.
        /// </summary>
        public static int ShouldWritePackets = 0;

        public static SmartRoom Room = null;

        public static bool HasWrittenClientCreation = false;

        /// <summary>
        /// Writer batches reliable events that are flushed every TimeBetweenNonClientUpdates.
        /// ClientUpdateWriter carries the periodic in-order entity updates. RIOWriter is sent
        /// reliable in order right after each message is written.
        /// </summary>
        public static PacketWriter Writer, ClientUpdateWriter, RIOWriter; //requests, important
        /// <summary>
        /// The channel used by the next SendDataReliable flush.
        /// </summary>
        static byte Channel_GEventsCurrent = Channel_GEventsMin;
        /// <summary>
        /// Holds the packet currently being parsed. Many read routines read straight from this
        /// field, which is why queued payloads are replayed by swapping it out temporarily.
        /// </summary>
        public static PacketReader Reader; //server-sent updates, requests
        /// <summary>
        /// Keeps the live Reader while the pending update loops point Reader at queued payloads, so
        /// it can be put back afterwards.
        /// </summary>
        static PacketReader SwapReader;
        /// <summary>
        /// The peer that sent the buffer being read. ReadIncomingPackets sets it before each
        /// ReadData call, and ReadData uses it for latency, votes and chat.
        /// </summary>
        public static SmartPeer Sender;
        /// <summary>
        /// The pending lists hold messages whose target did not exist locally when they arrived.
        /// Each list is retried every frame in DoPendingPacketLogic, and an entry is dropped once
        /// it applies or, for the timed lists, once it is too old.
        /// </summary>
        private static List<PendingAbilityHit> PendingAbilityHits; private static float PendingProjectileKillsLifetime = 10f;
        private static List<PendingAbilityActivation> PendingAbilityActivations;
        private static List<PendingUpdate> PendingAbilityUpdates;
        /// <summary>
        /// A ten-second expiry shared by pending projectile hits and by pending ability and
        /// projectile updates.
        /// </summary>
        private static List<PendingProjectileHit> PendingProjectileHits; private static float PendingProjectileHitsLifetime = 10f;
        private static List<PendingProjectileKill> PendingProjectileKills;
        private static List<PendingUpdate> PendingProjectileUpdates;
        private static List<PendingEntityDeath> PendingEntityDeaths;
        private static List<PendingEntitySpawn> PendingEntitySpawns;
        public static List<PendingBuffApply> PendingBuffApplies;
        private static List<PendingFactionSwitch> PendingFactionSwitches;
        private static List<PendingPowerUpActivation> PendingPowerUpActivations;
        private static List<PendingPowerUpDeath> PendingPowerUpDeaths;
        public static List<PendingGeminiAttachment> PendingGeminiAttachments;
        public static List<PendingEntityAttachment> PendingEntityAttachments;
        public static List<PendingSuperEntityDeath> PendingSuperEntityDeaths;
        public static List<PendingEntityRemoval> PendingEntityRemovals;
        public static List<PendingPrepareRemoval> PendingPrepareRemovals;
        public static List<PendingNetworkBalance> PendingNetworkBalances;
        public static List<PendingBuffUnapply> PendingBuffUnapplies;

        /// <summary>
        /// The client that inherits a leaving client's entities, and the owner given to creation
        /// messages whose owner has already left the room.
        /// </summary>
        public static int HostID = 0;

        /// <summary>
        /// Per-client rolling average of the offset between that client's send timestamps and local
        /// game time. GetAccurateLatency subtracts it to isolate the extra delay of one packet.
        /// </summary>
        public static Dictionary<int, RollingAverage> ClockDeltas;
        /// <summary>
        /// Seconds that must pass after the latest RequestBalanceNetwork call before the rebalance
        /// runs.
        /// </summary>
        public static float NetworkBalanceDelay = 15f;

        /// <summary>
        /// The latest one-way latency estimate for each sender id. ReadData refreshes it for every
        /// received buffer.
        /// </summary>
        public static Dictionary<int, float> Latencies;


        public static bool GameTimeInitialized = false;

        /// <summary>
        /// A scratch buffer for PrefixPacketSizeToWriterDynamic, which always empties it before
        /// returning.
        /// </summary>
        public static List<byte> PrefixBuffer = new List<byte>();

        public static string CurrentRegion { get { return OptionsManager.Strings["Game"]["Region"]; } }

        /// <summary>
        /// Returns null whenever no room exists, so callers can test this property alone instead of
        /// checking both Room and its peer.
        /// </summary>
        public static LocalSmartPeer LocalPeer { get { return Room == null ? null : Room.LocalPeer; } }

        /// <summary>
        /// Assigning a value disposes the previous vote first, so setting the property to null also
        /// disposes the vote being cleared.
        /// </summary>
        public static Vote ActiveVote { get { return _ActiveVote; } set { if (_ActiveVote != null) { _ActiveVote.Dispose(); } _ActiveVote = value; } } 
        
        private static Vote _ActiveVote;

        /// <summary>
        /// The leaderboard score. The host computes it in WriteScore, and every peer overwrites it
        /// from the Score message.
        /// </summary>
        public static int Score = 0;

        //chat
        public const int MaxChatLogMessages = 16;
        public const byte MaxChatLength = 64;
        public const float ChatMessageTime = 18f;

        public static Color MessageTint = DrawUtil.TargetReticleGreen;
        /// <summary>
        /// Tints and UI cue names for vote messages. The pass and fail tints are also used for the
        /// yes and no confirmations in WriteCastVote.
        /// </summary>
        private static Color VoteTint = Color.White; private static Color VotePassTint = DrawUtil.TargetReticleGreen; private static Color VoteFailedTint = new Color(255, 30, 20, 255);
        private static string VoteCalledCue = "vote"; private static string VotePassedCue = "infoSelect"; private static string VoteFailedCue = "infoSelect"; private static string VoteSentCue = "infoSelect";
        private static float VoteResultTime = 5f;

        /// <summary>
        /// UI cues of the join and leave messages; a member's name is its cue name.
        /// </summary>
        public enum SoundNames
        {
            playerJoin,
            playerLeave
        }

        /// <summary>
        /// Chat history for each channel, each capped at MaxChatLogMessages by LogChat. Private
        /// logs are keyed by the id of the other party.
        /// </summary>
        public static Queue<string> GlobalChatLog = new Queue<string>();
        public static Queue<string> TeamChatLog = new Queue<string>();
        public static Dictionary<int, Queue<string>> PrivateChatLogs = new Dictionary<int, Queue<string>>();

        /// <summary>
        /// The last private recipient and the last private sender. int.MinValue means there is none
        /// yet; Unload resets both to it.
        /// </summary>
        public static int Chat_LastSentTo = int.MinValue;
        public static int Chat_Reply = int.MinValue;

        private static Color TeamChatTint = new Color(0, 255, 255);
        private static Color GlobalChatTint = new Color(255, 255, 255);
        private static Color PrivateChatTint = new Color(255, 60, 255);

        /// <summary>
        /// Set by a host pause Command. The pause time multiplier stays applied while this remains
        /// true.
        /// </summary>
        public static bool SmartPaused = false;

        public static bool LevelCreationRecieved = false, HostCreationRecieved = false; //prevent double creation by seperating creation from game size message

        /// <summary>
        /// Holds the local difficulty index captured before a LevelCreation message overwrote it.
        /// DoDifficultyResetLogic restores it and then sets this back to null.
        /// </summary>
        public static int? DifficultyIndexBeforeReading = null; //prevents network read of difficulty changes from clobbering local difficulty


        //requests x amount of time before activating
        private static float TimeOfLastBalanceRequest;
        /// <summary>
        /// The single scheduled delayed rebalance. It is non-null while one is waiting, so repeated
        /// requests only push its deadline back instead of scheduling more.
        /// </summary>
        private static DFunction RequestedBalanceNetwork;
        /// <summary>
        /// Debounces rebalancing: each call restamps the request time, and the one scheduled
        /// DFunction runs only after NetworkBalanceDelay seconds pass with no newer request.
        /// Example: calls at 100 s and 110 s with the 15 s delay produce one balance, at or after
        /// 125 s.
        /// </summary>
        public static void RequestBalanceNetwork()
        {
            TimeOfLastBalanceRequest = ClientManager.TotalGameTimeSeconds;
            if(RequestedBalanceNetwork == null)
            {
                RequestedBalanceNetwork = new DFunction(0f, () =>
                {
                    BalanceNetworkWeight();
                }, false, () => { return ClientManager.TotalGameTimeSeconds - TimeOfLastBalanceRequest >= NetworkBalanceDelay; });
                ClientManager.DelayedFunctions.Add(RequestedBalanceNetwork);
            }
        }

        /// <summary>
        /// Runs on the host only, and only with more than one player. It repeatedly moves one
        /// non-player entity from the heaviest client to the lightest, choosing the entity that
        /// brings both closest to the mean weight. It stops when no entity helps or the pass limit
        /// is hit, then broadcasts the full ownership table.
        /// </summary>
        private static void BalanceNetworkWeight()
        {
            // Cleared first, so any request made after this point schedules a fresh balance.
            RequestedBalanceNetwork = null;
            if (LocalPeer != null && LocalPeer.IsHost && Room.PlayerCount > 1)
            {
                Dictionary<int, float> weightsByClientID = new Dictionary<int, float>(ClientManager.ClientIDEntities.Count);
                // Starting minWeight below maxWeight makes the loop run at least once. Later
                // passes set minWeight below maxWeight again only when a transfer reduced the
                // imbalance.
                float maxWeight = float.MaxValue;
                float minWeight = 0f;
                int minIndex = ClientManager.LocalClientID, maxIndex = ClientManager.LocalClientID;

                // Capped at five passes per known entity, so ownership cannot keep moving back and
                // forth forever.
                for (int j = 0, max = ClientManager.EByID.Keys.Count * 5; minWeight < maxWeight && j < max; j++)
                {
                    weightsByClientID.Clear();

                    float maxWeight2 = float.MinValue, minWeight2 = float.MaxValue, totalWeight = 0f;

                    maxWeight = 0f;
                    minWeight = 0f;

                    // Collects each client's current weight, noting the heaviest client
                    // (maxIndex), the lightest (minIndex) and the running total.
                    foreach (int clientID in ClientManager.ClientIDEntities.Keys)
                    {
                        float weight = ClientManager.GetNetworkBalanceWeightOfClient(clientID);
                        weightsByClientID.Add(clientID, weight);
                        if (weight > maxWeight2)
                        {
                            maxIndex = clientID;
                            maxWeight2 = weight;
                        }
                        if (weight < minWeight2)
                        {
                            minIndex = clientID;
                            minWeight2 = weight;
                        }
                        totalWeight += weight;
                    }

                    // Turns the total into the mean weight per client. maxWeight then becomes the
                    // summed absolute deviation from that mean, a measure of overall imbalance.
                    totalWeight /= ClientManager.ClientIDEntities.Count;
                    foreach (int k in weightsByClientID.Keys)
                        maxWeight += Math.Abs(weightsByClientID[k] - totalWeight);

                    Entity transferEntity = null;
                    // This is the baseline imbalance of the two extreme clients, which a candidate
                    // has to beat. Example: heaviest 10, lightest 2 and mean 6 give 4 + 4 = 8.
                    float minDif = Math.Abs(maxWeight2 - totalWeight) + Math.Abs(minWeight2 - totalWeight);
                    float currentDif = minDif;

                    //find shape that most helps the balance issue
                    {
                        List<Entity> shapes = ClientManager.ClientIDEntities[maxIndex];
                        for (int i = 0; i < shapes.Count; i++)
                        {
                            Entity entity = shapes[i];
                            float eWeight = entity.NetworkBalanceWeight;
                            if (!(entity is PlayerShip) && eWeight >= MathUtil.Epsilon)
                            {
                                // This is the imbalance of the two extremes after moving this
                                // entity. In the example, a weight-3 entity gives |10-3-6| +
                                // |2+3-6| = 2 and a weight-4 entity gives 0, so the weight-4
                                // entity is chosen. Player ships and entities below
                                // MathUtil.Epsilon are never moved.
                                float dif = Math.Abs(maxWeight2 - eWeight - totalWeight) + Math.Abs(minWeight2 + eWeight - totalWeight);
                                if (dif < currentDif)
                                {
                                    transferEntity = entity;
                                    currentDif = dif;
                                }
                            }
                        }
                    }

                    //mutate
                    if (transferEntity == null)
                        break;
                    // The loop stops when no entity improves the extremes, because that is as far
                    // as this greedy step can go.
                    ClientManager.TransferEntityToClient(transferEntity.UID, minIndex);
                    // Lowers minWeight below maxWeight by the improvement just made, which keeps
                    // the loop running for another pass.
                    minWeight = maxWeight + (currentDif - minDif);
                }

                // The write flag is refreshed first, because switching writing on clears Writer;
                // checking afterwards would wipe this message.
                CheckShouldWritePackets();
                if (ShouldWritePackets == 1)
                {
                    // Sends the complete uid-to-owner table rather than only the moves. Each entry
                    // is a pair of ushorts, and the NetworkBalance case in ReadData reads the same
                    // layout back.
                    Writer.Write((byte)PacketType.NetworkBalance);
                    Writer.Write((ushort)ClientManager.EByID.Count);
                    foreach (ushort buid in ClientManager.EByID.Keys)
                    {
                        Writer.Write(buid);
                        Writer.Write((ushort)ClientManager.EByID[buid].ClientID);
                    }
                }
            }
        }

        /// <summary>
        /// Details of the last room, filled by SetLastServerData during Unload. A
        /// LastServerMissionID of ushort.MaxValue means no mission has been recorded.
        /// </summary>
        public static string LastServerName = null;
        public static ushort LastServerMissionID = ushort.MaxValue;
        public static bool LastServerPrivacy = false;
        public static string LastServerRegion = null;

        public static bool WritingProjectileUpdate = false;

        #region events

        private static float TimeOfLastPresenceRequest;
        /// <summary>
        /// Seconds since RequestRichPresences last asked for friends' presence.
        /// </summary>
        public static float TimeSincePresenceRequest { get { return ClientManager.TotalGameTimeSeconds - TimeOfLastPresenceRequest; } }

        static BoolDelegate lastServerBD, userBD;
        /// <summary>
        /// Raised when a vote becomes active and when one passes or fails, with the vote as the
        /// argument.
        /// </summary>
        public static InstanceMethod<Vote> VoteCalled, VoteFinished;

        #endregion

        #region methods

        #region inits/updatesetc

        /// <summary>
        /// Creates every pending list. This must run before Update, Clear or Unload, which all use
        /// the lists without null checks.
        /// </summary>
        public static void Initialize()
        {
            PendingAbilityHits = new List<PendingAbilityHit>();
            PendingAbilityActivations = new List<PendingAbilityActivation>();
            PendingAbilityUpdates = new List<PendingUpdate>();
            PendingProjectileHits = new List<PendingProjectileHit>();
            PendingProjectileKills = new List<PendingProjectileKill>();
            PendingProjectileUpdates = new List<PendingUpdate>();

            PendingEntityDeaths = new List<PendingEntityDeath>();
            PendingEntitySpawns = new List<PendingEntitySpawn>();
            PendingBuffApplies = new List<PendingBuffApply>();
            PendingFactionSwitches = new List<PendingFactionSwitch>();
            PendingPowerUpActivations = new List<PendingPowerUpActivation>();
            PendingPowerUpDeaths = new List<PendingPowerUpDeath>();
            PendingGeminiAttachments = new List<PendingGeminiAttachment>();
            PendingEntityAttachments = new List<PendingEntityAttachment>();
            PendingSuperEntityDeaths = new List<PendingSuperEntityDeath>();
            PendingEntityRemovals = new List<PendingEntityRemoval>();
            PendingPrepareRemovals = new List<PendingPrepareRemoval>();
            PendingNetworkBalances = new List<PendingNetworkBalance>();
            PendingBuffUnapplies = new List<PendingBuffUnapply>();


        }
        /// <summary>
        /// Creates the writers, the reader and the latency tables for a session. Unload disposes
        /// them and sets them to null, so Load must run again before the next session's Update.
        /// </summary>
        public static void Load()
        {
            Writer = new PacketWriter();
            ClientUpdateWriter = new PacketWriter();
            RIOWriter = new PacketWriter();
            Reader = new PacketReader();

            ClockDeltas = new Dictionary<int, RollingAverage>();
            Latencies = new Dictionary<int, float>();

            GameTimeInitialized = false;
        }
        /// <summary>
        /// Per-frame driver. With a room and local peer, it flushes outgoing batches on their
        /// cadences, drains and parses received data, updates the room and handles the active vote.
        /// Pending retries run every frame either way.
        /// </summary>
        public static void Update()
        {
            if (Room != null && Room.LocalPeer != null)
            {
                CheckShouldWritePackets();

                // Nothing is sent until the gameplay screen has loaded, but incoming data is still
                // read below.
                if (GameScreenManager.ActiveGameplayScreen.IsLoaded)
                {
                    if (ShouldWritePackets == 1)
                    {
                        TimeSinceLastClientUpdatePacketSend += ClientManager.ElapsedGameTimeSeconds;
                        if (TimeSinceLastClientUpdatePacketSend >= TimeBetweenClientUpdates) //send client updates
                        {
                            ClientManager.WriteClientEntityUpdatePacket();
                            SendClientUpdateDataInOrder();
                            // Subtracting the interval instead of zeroing keeps the average rate
                            // exact. With a 0.25 s interval and 0.27 s accumulated, one send fires
                            // and 0.02 s carries into the next period.
                            TimeSinceLastClientUpdatePacketSend -= TimeBetweenClientUpdates;
                        }

                        TimeSinceLastNonClientUpdatePacketSend += ClientManager.ElapsedGameTimeSeconds;
                        // Events are flushed only when Writer holds data. The timer is zeroed
                        // rather than reduced, so a long idle period cannot cause back-to-back
                        // sends.
                        if (Writer.Length != 0 && TimeSinceLastNonClientUpdatePacketSend >= TimeBetweenNonClientUpdates) //send non-client updates
                        {
                            SendDataReliable();
                            TimeSinceLastNonClientUpdatePacketSend = 0f;
                        }
                    }
                }

                // Reading comes after sending, so messages written while handling this frame's
                // input go out in the next flush.
                ReadIncomingPackets();

                Room.Update();

                UpdateActiveVote();
            }
            else
            {
                // Without a room and local peer, nothing may be written.
                ShouldWritePackets = 0;
            }
            // Runs even without a room, so queued entries keep being retried or aged out.
            DoPendingPacketLogic();
        }
        /// <summary>
        /// Retries every pending list once, in a fixed order, each frame.
        /// </summary>
        private static void DoPendingPacketLogic()
        {
            DoPendingAbilityActivationLogic();
            DoPendingAbilityUpdateLogic();

            DoPendingAbilityHitLogic();
            DoPendingProjectileHitLogic();
            DoPendingProjectileKillLogic();
            DoPendingProjectileUpdateLogic();

            DoPendingEntityDeathLogic();
            DoPendingEntitySpawnLogic();
            DoPendingBuffApplyLogic();
            DoPendingFactionSwitchLogic();
            DoPendingPowerUpActivations();
            DoPendingPowerUpDeaths();
            DoPendingGeminiAttachments();
            DoPendingEntityAttachnments();
            DoPendingSuperEntityDeaths();
            DoPendingEntityRemovals();
            DoPendingPrepareRemovals();

            DoPendingNetworkBalances();
            DoPendingBuffUnapplies();
        }

        /// <summary>
        /// Each pending list is walked from the end, so RemoveAt on the current index never shifts
        /// an entry that has not been visited yet. An entry is dropped when its Update returns
        /// true.
        /// </summary>
        static void DoPendingAbilityHitLogic()
        {
            for (int i = PendingAbilityHits.Count - 1; i >= 0; i--)
            {
                if (PendingAbilityHits[i].Update())
                    PendingAbilityHits.RemoveAt(i);
            }
        }

        static void DoPendingAbilityActivationLogic()
        {
            for (int i = PendingAbilityActivations.Count - 1; i >= 0; i--)
            {
                if (PendingAbilityActivations[i].Update())
                    PendingAbilityActivations.RemoveAt(i);
            }
        }

        /// <summary>
        /// Replays queued ability updates once their owner and ability exist. Reader is pointed at
        /// the entry's saved payload so ReadUpdatePacket reads it, and the live reader is restored
        /// afterwards. The time passed in is queue age plus the original latency: queued at 10.0 s
        /// with 0.1 s latency and replayed at 10.5 s gives 0.6 s.
        /// </summary>
        static void DoPendingAbilityUpdateLogic()
        {
            SwapReader = Reader;
            for (int i = PendingAbilityUpdates.Count - 1; i >= 0; i--)
            {
                ushort owneruid = PendingAbilityUpdates[i].OwnerUID, abid = PendingAbilityUpdates[i].ID;
                if (ClientManager.EByID.Keys.Contains(owneruid) && ClientManager.EByID[owneruid].Abilities.ContainsKey(abid))
                {
                    Ability ab = ClientManager.EByID[owneruid].Abilities[abid];
                    Reader = PendingAbilityUpdates[i].Reader;
                    ab.ReadUpdatePacket((ClientManager.TotalGameTimeSeconds - PendingAbilityUpdates[i].CreationTime) + PendingAbilityUpdates[i].Latency);
                    PendingAbilityUpdates.RemoveAt(i);
                }
                //if too much time has passed, get rid of it
                else if (ClientManager.TotalGameTimeSeconds - PendingAbilityUpdates[i].CreationTime > PendingProjectileHitsLifetime)
                {
                    PendingAbilityUpdates.RemoveAt(i);
                }
            }
            Reader = SwapReader;
        }

        /// <summary>
        /// A hit applies when CheckIfReady returns 1. Otherwise it is kept for up to
        /// PendingProjectileHitsLifetime seconds after creation.
        /// </summary>
        static void DoPendingProjectileHitLogic()
        {
            for (int i = PendingProjectileHits.Count - 1; i >= 0; i--)
            {
                if (PendingProjectileHits[i].CheckIfReady() == 1)
                {
                    PendingProjectileHits[i].DoPendingHit();
                    PendingProjectileHits.RemoveAt(i);
                }
                //if too much time has passed, get rid of them
                else if (ClientManager.TotalGameTimeSeconds - PendingProjectileHits[i].CreationTime > PendingProjectileHitsLifetime)
                {
                    PendingProjectileHits.RemoveAt(i);
                }
            }
        }

        static void DoPendingProjectileKillLogic()
        {
            for (int i = PendingProjectileKills.Count - 1; i >= 0; i--)
            {
                if (PendingProjectileKills[i].Update())
                    PendingProjectileKills.RemoveAt(i);
            }
        }

        /// <summary>
        /// Uses the same swap-and-replay scheme as DoPendingAbilityUpdateLogic, with entries looked
        /// up by owner uid and projectile id.
        /// </summary>
        static void DoPendingProjectileUpdateLogic()
        {
            SwapReader = Reader;
            for (int i = PendingProjectileUpdates.Count - 1; i >= 0; i--)
            {
                ushort owneruid = PendingProjectileUpdates[i].OwnerUID;
                byte projid = (byte)PendingProjectileUpdates[i].ID;
                if (ClientManager.EByID.Keys.Contains(owneruid) && ClientManager.EByID[owneruid].ActiveProjectiles.Keys.Contains(projid))
                {
                    Projectile proj = ClientManager.EByID[owneruid].ActiveProjectiles[projid];
                    Reader = PendingProjectileUpdates[i].Reader;
                    proj.ReadUpdatePacket((ClientManager.TotalGameTimeSeconds - PendingProjectileUpdates[i].CreationTime) + PendingProjectileUpdates[i].Latency);
                    PendingProjectileUpdates.RemoveAt(i);
                }
                //if too much time has passed, get rid of it
                else if (ClientManager.TotalGameTimeSeconds - PendingProjectileUpdates[i].CreationTime > PendingProjectileHitsLifetime)
                {
                    PendingProjectileUpdates.RemoveAt(i);
                }
            }
            Reader = SwapReader;
        }



        static void DoPendingEntityDeathLogic()
        {
            for (int i = PendingEntityDeaths.Count - 1; i >= 0; i--)
            {
                if (PendingEntityDeaths[i].Update())
                    PendingEntityDeaths.RemoveAt(i);
            }
        }

        static void DoPendingEntitySpawnLogic()
        {
            for(int i = PendingEntitySpawns.Count - 1; i >= 0; i--)
            {
                if (PendingEntitySpawns[i].Update())
                    PendingEntitySpawns.RemoveAt(i);
            }
        }

        /// <summary>
        /// CheckIsReady returns 1 to apply now, 2 to discard the entry, and any other value to keep
        /// waiting. This method is public so buff code can force a pass outside the frame loop.
        /// </summary>
        public static void DoPendingBuffApplyLogic()
        {
            for (int i = PendingBuffApplies.Count - 1; i >= 0; i--)
            {
                PendingBuffApply apply = PendingBuffApplies[i];

                int result = apply.CheckIsReady();
                if (result == 1)
                {
                    PendingBuffApplies[i].DoPendingApply();
                    PendingBuffApplies.RemoveAt(i);
                }
                else if (result == 2)
                    PendingBuffApplies.RemoveAt(i);
            }
        }

        static void DoPendingFactionSwitchLogic()
        {
            for (int i = PendingFactionSwitches.Count - 1; i >= 0; i--)
            {
                if (PendingFactionSwitches[i].Update())
                    PendingFactionSwitches.RemoveAt(i);
            }
        }

        static void DoPendingPowerUpActivations()
        {
            for (int i = PendingPowerUpActivations.Count - 1; i >= 0; i--)
            {
                if (PendingPowerUpActivations[i].Update())
                    PendingPowerUpActivations.RemoveAt(i);
            }
        }

        static void DoPendingPowerUpDeaths()
        {
            for (int i = PendingPowerUpDeaths.Count - 1; i >= 0; i--)
            {
                if (PendingPowerUpDeaths[i].Update())
                    PendingPowerUpDeaths.RemoveAt(i);
            }
        }

        static void DoPendingGeminiAttachments()
        {
            for (int i = PendingGeminiAttachments.Count - 1; i >= 0; i--)
            {
                if (PendingGeminiAttachments[i].Update())
                    PendingGeminiAttachments.RemoveAt(i);
            }
        }

        public static void DoPendingEntityAttachnments()
        {
            for (int i = PendingEntityAttachments.Count - 1; i >= 0; i--)
            {
                if (PendingEntityAttachments[i].Update())
                    PendingEntityAttachments.RemoveAt(i);
            }
        }

        static void DoPendingSuperEntityDeaths()
        {
            for (int i = PendingSuperEntityDeaths.Count - 1; i >= 0; i--)
            {
                if (PendingSuperEntityDeaths[i].Update())
                    PendingSuperEntityDeaths.RemoveAt(i);
            }
        }

        static void DoPendingEntityRemovals()
        {
            for (int i = PendingEntityRemovals.Count - 1; i >= 0; i--)
            {
                if (PendingEntityRemovals[i].Update())
                    PendingEntityRemovals.RemoveAt(i);
            }
        }

        static void DoPendingPrepareRemovals()
        {
            for (int i = PendingPrepareRemovals.Count - 1; i >= 0; i--)
            {
                if (PendingPrepareRemovals[i].Update())
                    PendingPrepareRemovals.RemoveAt(i);
            }
        }

        static void DoPendingNetworkBalances()
        {
            for (int i = PendingNetworkBalances.Count - 1; i >= 0; i--)
            {
                if (PendingNetworkBalances[i].Update())
                    PendingNetworkBalances.RemoveAt(i);
            }
        }

        static void DoPendingBuffUnapplies()
        {
            for (int i = PendingBuffUnapplies.Count - 1; i >= 0; i--)
            {
                if (PendingBuffUnapplies[i].Update())
                    PendingBuffUnapplies.RemoveAt(i);
            }
        }

        /// <summary>
        /// Sends the entity update batch in order on Channel_GUpdate, to ready remote peers only.
        /// </summary>
        public static void SendClientUpdateDataInOrder()
        {
            Room.LocalPeer.SendDataToReadyRemotePeers(ClientUpdateWriter, SendDataOptions.InOrder, Channel_GUpdate);
        }

        /// <summary>
        /// Flushes Writer reliably to ready remote peers, then advances the channel. After channel
        /// 25, the next flush uses channel 1 again.
        /// </summary>
        public static void SendDataReliable()
        {
            Room.LocalPeer.SendDataToReadyRemotePeers(Writer, SendDataOptions.Reliable, Channel_GEventsCurrent);
            Channel_GEventsCurrent++;
            if (Channel_GEventsCurrent > Channel_GEventsMax)
                Channel_GEventsCurrent = 1;
        }

        /// <summary>
        /// All four RIO senders send RIOWriter reliable and in order. They differ only in
        /// recipients: one peer, ready remote peers, all peers, or all remote peers.
        /// </summary>
        public static void SendRIOData(CydeTia.Networking.SmartClasses.SmartPeer recipient, byte channel = Channel_RIOEvents)
        {
            Room.LocalPeer.SendData(RIOWriter, SendDataOptions.ReliableInOrder, recipient, channel);
        }

        public static void SendRIODataAllRdyRemote(byte channel = Channel_RIOEvents)
        {
            Room.LocalPeer.SendDataToReadyRemotePeers(RIOWriter, SendDataOptions.ReliableInOrder, channel);
        }

        public static void SendRIODataAll(byte channel = Channel_RIOEvents)
        {
            Room.LocalPeer.SendDataAll(RIOWriter, SendDataOptions.ReliableInOrder, channel);
        }

        public static void SendRIODataAllRemote(byte channel = Channel_RIOEvents)
        {
            Room.LocalPeer.SendDataAllRemote(RIOWriter, SendDataOptions.ReliableInOrder, channel);
        }

        /// <summary>
        /// Copies the room's write permission into ShouldWritePackets. On the switch from 0 to 1 it
        /// clears Writer and ClientUpdateWriter, so nothing buffered while writing was off gets
        /// sent. Room must be non-null.
        /// </summary>
        private static void CheckShouldWritePackets()
        {
            if (Room.ShouldWritePackets())
            {
                if (ShouldWritePackets == 0)
                {
                    Writer.Clear();
                    ClientUpdateWriter.Clear();
                }
                ShouldWritePackets = 1;
            }
            else ShouldWritePackets = 0;
        }

        /// <summary>
        /// Checking Writer alone covers all three writers, because Load creates them together and
        /// Unload sets them to null together. After Unload this does nothing.
        /// </summary>
        public static void ClearWriters()
        {
            if (Writer != null)
            {
                Writer.Clear();
                ClientUpdateWriter.Clear();
                RIOWriter.Clear();
            }

        }

        /// <summary>
        /// Appends a request asking an unknown uid's owner to send its creation message. It is
        /// skipped when writing is off, the uid is already known, or no one else is in the room.
        /// The owner answers in the EntityCreationRequest case of ReadData.
        /// </summary>
        public static void WriteEntityCreationRequest(BinaryWriter writer, ushort uid)
        {
            if (ShouldWritePackets == 1 && !ClientManager.EByID.ContainsKey(uid) && Room != null && Room.RemotePeers.Count > 0)
            {
                writer.Write((byte)PacketType.EntityCreationRequest);
                writer.Write(uid);
            }
        } 

        #endregion


        /// <summary>
        /// Drains every queued receive this frame. ReceiveData fills the shared Reader and returns
        /// the sender, and ReadData relies on both.
        /// </summary>
        private static void ReadIncomingPackets()
        {
            while (Room.LocalPeer.IsDataAvailable)
            {
                Sender = Room.LocalPeer.ReceiveData(Reader);

                ReadData();
            }
        }

        /// <summary>
        /// Parses one received buffer, which may hold several messages back to back, each led by a
        /// PacketType byte. Every case must consume exactly its own bytes, because the next type
        /// byte is read from wherever it stops. That is why cases read all their fields before
        /// checking whether the target exists. Unknown targets are queued in the matching pending
        /// list.
        /// </summary>
        public static void ReadData()
        {
            // The one-way latency estimate is the simulated delay plus half the round trip. For
            // example, 0.02 s simulated and a 0.1 s round trip give 0.07 s.
            float latency = (float)(Room.SimulatedLatency.TotalSeconds + Sender.RoundtripTime.TotalSeconds * 0.5);
            Latencies[Sender.Id] = latency;

            while (Reader.Position != Reader.Length)
            {
                PacketType packetType = (PacketType)Reader.ReadByte();

                switch (packetType)
                {
                    case PacketType.ClientEntityUpdate:
                        {
                            if (ClientUpdateValid == 1)
                                ClientManager.ReadClientEntityUpdatePacket(latency, Sender.Id);
                            else
                            {
                                Reader.Position = Reader.Length;
                                ClientUpdateValid = 1;
                                //probably a synch issue
                            }
                            break;
                        }
                    case PacketType.AbilityActivation:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            ushort abilityID = Reader.ReadUInt16();
                            // This is the length of the ability-specific body that follows. It is
                            // handed to the pending entry together with the ids when the target is
                            // not known yet.
                            ushort lengthInBytes = Reader.ReadDynamicUInt16();

                            if (ClientManager.EByID.Keys.Contains(ownerUID) && ClientManager.EByID[ownerUID].Abilities.ContainsKey(abilityID))
                            {
                                var owner = ClientManager.EByID[ownerUID];
                                owner.ActivateNetworkedAbility(abilityID, latency);
                                // Each networked activation uses one payload charge, floored at
                                // zero.
                                owner.Abilities[abilityID].CurrentPayload = (byte)Math.Max(owner.Abilities[abilityID].CurrentPayload - 1, 0);
                            }
                            else
                                PendingAbilityActivations.Add(new PendingAbilityActivation(ownerUID, abilityID, latency, lengthInBytes));
                            break;
                        }
                    case PacketType.AbilityUpdate:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            ushort abilityID = Reader.ReadUInt16();
                            ushort lengthInBytes = Reader.ReadDynamicUInt16();

                            if (ClientManager.EByID.Keys.Contains(ownerUID) && ClientManager.EByID[ownerUID].Abilities.Keys.Contains(abilityID))
                                ClientManager.EByID[ownerUID].Abilities[abilityID].ReadUpdatePacket(latency);
                            else
                                PendingAbilityUpdates.Add(new PendingUpdate(ownerUID, abilityID, lengthInBytes, latency));
                            break;
                        }
                    case PacketType.ProjectileHit:
                        {
                            // The hit object is built before it is known whether its targets
                            // exist. If CheckIfReady returns 1 it is applied now; otherwise it
                            // waits in PendingProjectileHits.
                            PendingProjectileHit p = new PendingProjectileHit();

                            if (p.CheckIfReady() == 1)
                                p.DoPendingHit();
                            else
                                PendingProjectileHits.Add(p);
                            break;
                        }
                    case PacketType.ProjectileUpdate:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            ushort projID = Reader.ReadUInt16();
                            ushort lengthInBytes = Reader.ReadDynamicUInt16();

                            if (ClientManager.EByID.Keys.Contains(ownerUID) && ClientManager.EByID[ownerUID].ActiveProjectiles.Keys.Contains(projID))
                                ClientManager.EByID[ownerUID].ActiveProjectiles[projID].ReadUpdatePacket(latency);
                            else
                                PendingProjectileUpdates.Add(new PendingUpdate(ownerUID, projID, lengthInBytes, latency));
                            break;
                        }
                    case PacketType.ProjectileKill:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            ushort projID = Reader.ReadUInt16();
                            // The last hit position is optional: a boolean flags it, and it is
                            // sent at half precision.
                            bool lastHitPosActive = Reader.ReadBoolean();
                            Vector2? lastHitPos = null;
                            if (lastHitPosActive)
                                lastHitPos = Reader.ReadHalfVector2();

                            if (ClientManager.EByID.Keys.Contains(ownerUID) && ClientManager.EByID[ownerUID].ActiveProjectiles.Keys.Contains(projID))
                                ClientManager.EByID[ownerUID].ActiveProjectiles[projID].ReadKillPacket(lastHitPos);
                            else
                                PendingProjectileKills.Add(new PendingProjectileKill(ownerUID, projID, lastHitPos));
                            break;
                        }
                    case PacketType.AbilityHit:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            ushort abilityID = Reader.ReadUInt16();
                            ushort lengthInBytes = Reader.ReadDynamicUInt16();

                            if (ClientManager.EByID.Keys.Contains(ownerUID) && ClientManager.EByID[ownerUID].Abilities.Keys.Contains(abilityID))
                                ClientManager.EByID[ownerUID].Abilities[abilityID].ReadHitPacket();
                            else
                                PendingAbilityHits.Add(new PendingAbilityHit(ownerUID, abilityID, lengthInBytes));
                            break;
                        }
                    case PacketType.Overheat:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            if (ClientManager.EByID.Keys.Contains(ownerUID))
                                ClientManager.EByID[ownerUID].RemoteOverheat(latency);
                            break;
                        }
                    case PacketType.Overload:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            // Unlike Overheat, Overload is applied only to entities that are live.
                            if (ClientManager.EByID.Keys.Contains(ownerUID) && ClientManager.EByID[ownerUID].Live == 1)
                                ClientManager.EByID[ownerUID].RemoteOverload(latency);
                            break;
                        }
                    case PacketType.EntityDeath:
                        {
                            ushort hitterUID = Reader.ReadUInt16();
                            ushort targetUID = Reader.ReadUInt16();
                            if (ClientManager.EByID.Keys.Contains(hitterUID) && ClientManager.EByID.Keys.Contains(targetUID))
                            {
                                // The killer is recorded before Kill so death handling can credit
                                // it. Both entities must be known, or the pair is queued.
                                ClientManager.EByID[targetUID].LastHitterUID = hitterUID;
                                ClientManager.EByID[targetUID].Kill(false);
                            }
                            else
                                PendingEntityDeaths.Add(new PendingEntityDeath(hitterUID, targetUID));
                            break;
                        }
                    case PacketType.EntitySpawn:
                        {
                            ushort uid = Reader.ReadUInt16();
                            // When the entity is known, its spawn position and rotation style are
                            // read here and applied at once.
                            if (ClientManager.EByID.Keys.Contains(uid))
                            {
                                Vector2 respawnPos = Reader.ReadVector2();
                                byte rotStyle = Reader.ReadByte();
                                ClientManager.EByID[uid].ReadSpawnPacket(respawnPos, rotStyle);
                            }
                            else
                                PendingEntitySpawns.Add(new PendingEntitySpawn(uid));
                            break;
                        }
                    case PacketType.EntityCreation:
                        {
                            ReadEntityCreation(Reader);
                            break;
                        }
                    case PacketType.EntityRemoval:
                        {
                            ushort uid = Reader.ReadUInt16();
                            if (ClientManager.EByID.ContainsKey(uid))
                                ClientManager.RemoveEntity(uid);
                            else
                                PendingEntityRemovals.Add(new PendingEntityRemoval(uid));
                            break;
                        }
                    case PacketType.ClientCreation:
                        {
                            // Client creation messages are handled by ClientManager, which is also
                            // given the sender and latency.
                            ClientManager.ReadClientCreation(Reader, Sender, latency); break;

                        }
                    case PacketType.FactionSwitch:
                        {
                            bool updateStats = Reader.ReadBoolean();
                            ushort shipUID = Reader.ReadUInt16();
                            byte newFaction = Reader.ReadByte();
                            PendingFactionSwitch newPending = new PendingFactionSwitch(updateStats, shipUID, newFaction);

                            PendingFactionSwitches.Add(newPending);
                            DoPendingFactionSwitchLogic();

                            break;
                        }
                    case PacketType.EventActivation:
                        {
                            EventManager.ReadActivationPacket();
                            break;
                        }
                    case PacketType.PowerUpCreation:
                        {
                            ReadPowerUpCreationPacket(Reader);
                            break;
                        }
                    case PacketType.PowerUpActivation:
                        {
                            ReadPowerUpActivation();
                            break;
                        }
                    case PacketType.PowerUpDeath:
                        {
                            ReadPowerUpDeath();
                            break;
                        }
                    // Sets up the whole level from the host's message, once per session. It reads
                    // the UID section, player uid override, mission, seeds, difficulty, background
                    // brightness and an optional dynamic boundary, in that order.
                    case PacketType.LevelCreation:
                        {
                            if (!LevelCreationRecieved)
                            {
                                LevelCreationRecieved = true;

                                ClientManager.LocalUIDSection = Reader.ReadByte();
                                ClientManager.PlayerUIDOverride = Reader.ReadUInt16();
                                // missionID is later passed to DoOnLoadEventLogic, while the next
                                // ushort indexes the mission template cloned for this screen.
                                ushort missionID = Reader.ReadUInt16();

                                GameScreenManager.ActiveGameplayScreen.Mission = MissionManager.Missions[Reader.ReadUInt16()].Clone();
                                MissionManager.CurrentMission = GameScreenManager.ActiveGameplayScreen.Mission;
                                GameScreenManager.ActiveGameplayScreen.InitUIElements();

                                GameScreenManager.ActiveGameplayScreen.Mission.ReadCreation();
                                // The mission seed must be set before InitRand so the random
                                // sequence matches the host's.
                                GameScreenManager.ActiveGameplayScreen.Mission._MissionSeed = Reader.ReadInt32();
                                MissionManager.InitRand();

                                MissionManager.CurrentMission.DoOnLoadEventLogic(missionID);

                                SatelliteManager.Seed = Reader.ReadInt32();
                                MissionManager.CurrentMission._BackgroundSeed = SatelliteManager.Seed;

                                // Saves the local difficulty before the host's value replaces it,
                                // so DoDifficultyResetLogic can restore it when the session ends.
                                DifficultyIndexBeforeReading = OptionsManager.GetCurrentDifficultyIndex();
                                EventManager.SetDifficulty(OptionsManager.DifficultySettings[Reader.ReadByte()], true, false, false);
                                float background_brightness = Reader.ReadSingle();

                                if (Reader.ReadBoolean())
                                    DynamicBoundary.ReadCreationPacket(Reader);

                                // Building the level, announcing IsLoaded, sending our client
                                // creation and setting our ready tag happen only the first time
                                // the background is created.
                                if (!SatelliteManager.BackgroundCreated)
                                {
                                    SatelliteManager.CreateLevel(MissionManager.CurrentMission.Boundaries);
                                    GameScreenManager.ActiveGameplayScreen.Mission.AddEventsToManager();

                                    SatelliteManager.MultiplyEntityLighting(background_brightness);
                                    WriteIsLoaded();
                                    ClientManager.WriteClientCreationPacket();
                                    LocalPeer.Tag = new ReadyTag();

                                    PostProcessManager.FadeFromBlack(3f);
                                }
                            }
                            else
                            {
                                // A repeated level creation is ignored by jumping to the end of
                                // the buffer. This also discards any messages after it in the same
                                // buffer.
                                Reader.BaseStream.Position = Reader.BaseStream.Length;
                            }
                            break;
                        }
                    // A peer has finished loading: it is marked ready and its UID section is
                    // stored. If we are ready too, our client creation is sent straight to it.
                    case PacketType.IsLoaded:
                        {
                            Sender.Tag = new ReadyTag();
                            Sender.UIDSection = Reader.ReadByte();
                            if (LocalPeer.IsReady)
                            {
                                ClientManager.WriteClientCreationPacket(Sender);
                                HudMainScreen.ChatMessage("[" + Sender.Gamertag + "] is ready.", DrawUtil.TargetReticleGreen);
                            }
                            break;
                        }
                    case PacketType.SuperEntityDeath:
                        {
                            ushort uid = Reader.ReadUInt16();
                            short animIndex = Reader.ReadInt16();
                            // Time already elapsed on the sender's side, scaled by game speed.
                            // With 0.05 s latency plus half of a 1/30 s interval, this is about
                            // 0.067 s at multiplier 1.
                            float timeOffset = (latency + TimeBetweenNonClientUpdatesHalf) * (float)ClientManager.GameTimeMultiplier;
                            if (ClientManager.EByID.Keys.Contains(uid))
                                (ClientManager.EByID[uid] as AI_SuperEntity).OnDeathAnimationTrigger(timeOffset, animIndex);
                            else
                                PendingSuperEntityDeaths.Add(new PendingSuperEntityDeath(uid, animIndex, timeOffset));
                            break;
                        }
                    case PacketType.SpawnPulse:
                        {
                            FactionType factionType = (FactionType)Reader.ReadByte();
                            ushort targetUID = Reader.ReadUInt16();

                            // A spawn pulse restarts the faction's spawn timer for that entity at
                            // its maximum time, then notifies any listener.
                            ClientManager.SpawnTimers[factionType].SetTimeTillNextSpawnForEntity(
                                ClientManager.SpawnTimers[factionType].MaxSpawnTime, targetUID);
                            if (EventManager.OnSpawnPulse != null)
                                EventManager.OnSpawnPulse(factionType, targetUID);
                            break;
                        }
                    case PacketType.Command:
                        {
                            AICommandScreen.ReadCommandPacket();
                            break;
                        }
                    case PacketType.EntityPrepareRemoval:
                        {
                            ushort uid = Reader.ReadUInt16();
                            if (ClientManager.EByID.ContainsKey(uid))
                                ClientManager.EByID[uid].PrepareEntityForRemoval(false, false);
                            else
                                PendingPrepareRemovals.Add(new PendingPrepareRemoval(uid));
                            break;
                        }
                    case PacketType.Vote:
                        {
                            ReadVotePacket();
                            break;
                        }
                    case PacketType.CastVote:
                        {
                            ReadCastVote();
                            break;
                        }
                    case PacketType.Chat:
                        {
                            ReadChat();
                            break;
                        }
                    case PacketType.AIDecoy:
                        {
                            ushort decoyUID = Reader.ReadUInt16();
                            ushort targetID = Reader.ReadUInt16();
                            // The remaining decoy time is reduced by latency so it ends when the
                            // sender's does. It is applied only when the local ship is the target
                            // and the decoy is known.
                            float manuallyExpire = Reader.ReadHalfSingle();

                            //apply decoy data to ship
                            if (targetID == ClientManager.LocalShip.UID && ClientManager.EByID.ContainsKey(decoyUID))
                                BuffManager.V_Decoy.Apply(decoyUID, decoyUID, ((manuallyExpire - latency)));
                            break;
                        }
                    case PacketType.SynchReq:
                        {
                            ushort uid = Reader.ReadUInt16();

                            if (ClientManager.EByID.ContainsKey(uid))
                                ClientManager.EByID[uid].SynchRequested();
                            break;
                        }
                    case PacketType.Pause:
                        {
                            // A Request only records a peer's pause wish. A Command sets the
                            // shared pause state and plays a sound when it changes. When pausing,
                            // it also eases game speed from 1 to 0 over 0.35 s minus latency (at
                            // least 0), for example 0.25 s at 0.1 s latency, and keeps it there
                            // while SmartPaused holds.
                            PausePacketType paused = (PausePacketType)Reader.ReadByte();
                            bool pause = Reader.ReadBoolean();

                            switch (paused)
                            {
                                case PausePacketType.Request:
                                    {
                                        Sender.Paused = pause;
                                        break;
                                    }
                                case PausePacketType.Command:
                                    {
                                        if (pause != SmartPaused)
                                            AudioManager.PlaySound(SBType.UI, SmartPaused ? "unpause" : "pause");
                                        SmartPaused = pause;

                                        if (pause)
                                            ClientManager.GameTimeMultiplier.AddMultiplier(new PD_Lerp(1f, 0f, Math.Max(0, 0.35f - latency), 0f, Math.Max(0, 0.35f - latency), null, () => { return SmartPaused; }));

                                        break;
                                    }
                            }
                            break;
                        }
                    case PacketType.KillMessage:
                        {
                            KillMessageType messageType = (KillMessageType)Reader.ReadByte();
                            ushort killerUID = Reader.ReadUInt16();
                            ushort killSoundCue = Reader.ReadUInt16();
                            // The victim uid is present only in End messages. It is read before
                            // the killer check so the stream stays aligned.
                            ushort victimUID = messageType == KillMessageType.End ? Reader.ReadUInt16() : (ushort)0;

                            if (ClientManager.EByID.ContainsKey(killerUID))
                            {
                                switch (messageType)
                                {
                                    case KillMessageType.KillStreak:
                                        {

                                            EventManager.DoKillStreakMessage(killerUID, killSoundCue);
                                            break;
                                        }
                                    case KillMessageType.Consecutive:
                                        {
                                            EventManager.DoConsecutiveKillMessage(killerUID, killSoundCue);
                                            break;
                                        }
                                    case KillMessageType.End:
                                        {
                                            if (ClientManager.EByID.ContainsKey(victimUID))
                                                EventManager.KillStreakEnded(killerUID, victimUID, killSoundCue);
                                            break;
                                        }
                                }
                            }
                            break;
                        }
                    // Only the projectile's owning side answers a synch request, and only if the
                    // projectile will outlive the trip back.
                    case PacketType.ProjectileSynchReq:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            ushort projUID = Reader.ReadUInt16();

                            if (ClientManager.EByID.ContainsKey(ownerUID))
                            {
                                if (ClientManager.EByID[ownerUID].IsLocal == 1)
                                {
                                    if (ClientManager.EByID[ownerUID].ActiveProjectiles.ContainsKey(projUID))
                                    {
                                        Projectile p = ClientManager.EByID[ownerUID].ActiveProjectiles[projUID];
                                        if (p.LifetimeRemaining > latency) //prevent 100 packets being spammed for 1 projectile that just expired
                                            p.SendSynch(Sender.Id);
                                    }
                                }
                            }
                            break;
                        }
                    case PacketType.ProjectileSynch:
                        {
                            ushort ownerUID = Reader.ReadUInt16();
                            ushort projUID = Reader.ReadUInt16();

                            Vector2 pos = Reader.ReadHalfVector2();
                            Vector2 vel = Reader.ReadHalfVector2();

                            // All fields are read before any check, so a rejected synch still
                            // leaves the reader at the next message.
                            float packetTimestamp = Reader.ReadSingle();

                            int clientIDToSynch = Reader.ReadInt32();

                            if (ClientManager.EByID.ContainsKey(ownerUID))
                            {
                                float latency2 = GetAccurateLatency(ownerUID, packetTimestamp);
                                // Rejects synchs whose measured delay is more than 2.5 times the
                                // sender's current latency. At 0.08 s latency, the limit is 0.2 s.
                                if (latency2 < latency * 2.5f)
                                {
                                    Entity e = ClientManager.EByID[ownerUID];
                                    // The synch is applied only when it names this client or the
                                    // sending client itself.
                                    if (clientIDToSynch == ClientManager.LocalClientID || clientIDToSynch == Sender.Id)
                                    {
                                        if (e.ActiveProjectiles.ContainsKey(projUID))
                                        {
                                            Projectile p = e.ActiveProjectiles[projUID];
                                            if (p.Live != 0)
                                            {
                                                p.Position = pos;
                                                p.Velocity = vel;

                                                // The remaining lifetime is saved and restored
                                                // around ApplyPrediction, so the predicted move
                                                // leaves the local countdown as it was.
                                                float life = p.LifetimeRemaining;
                                                p.ApplyPrediction(packetTimestamp, latency, 1f);
                                                p.WritesPeriodicUpdatePacket = true; //synching is always reliable, since its only 1 per syn request
                                                p.TimeOfLastSynch = ClientManager.TotalElapsedGameTimeSeconds;
                                                p.LifetimeRemaining = life;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    case PacketType.EntityCreationRequest:
                        {
                            ushort uid = Reader.ReadUInt16();
                            if (ClientManager.EByID.ContainsKey(uid))
                            {
                                Entity entity = ClientManager.EByID[uid];
                                // Only the owning client replies, and not while the entity is
                                // being removed. The creation message goes straight back to the
                                // requester over the RIO channel.
                                if (entity.IsLocal == 1 && entity.ElapsedRemovalTime == 0f)
                                {
                                    entity.WriteCreationPacket(RIOWriter);
                                    SendRIOData(Sender);
                                }
                            }
                            break;
                        }
                    case PacketType.EntitySwitch:
                        {
                            ushort activeUID = Reader.ReadUInt16();
                            ushort previousActiveUID = Reader.ReadUInt16();
                            if (EventManager.OnEntitySwitch != null)
                                EventManager.OnEntitySwitch(activeUID, previousActiveUID);
                            break;
                        }
                    case PacketType.NetworkBalance:
                        {
                            ushort count = Reader.ReadUInt16();
                            for (int i = 0; i < count; i++)
                            {
                                ushort uid = Reader.ReadUInt16();
                                // Owner ids travel as ushort, matching what BalanceNetworkWeight
                                // writes.
                                int clientID = Reader.ReadUInt16();

                                if (ClientManager.EByID.ContainsKey(uid) && ClientManager.ClientIDEntities.ContainsKey(clientID))
                                    ClientManager.TransferEntityToClient(uid, clientID);
                                else
                                    PendingNetworkBalances.Add(new PendingNetworkBalance(uid, clientID));
                            }
                            break;
                        }
                    case PacketType.BuffUnapply:
                        {
                            ushort listLength = Reader.ReadUInt16();
                            for (int i = 0; i < listLength; i++)
                            {
                                // The arguments are three ushorts and a time. The time is reduced
                                // by latency plus half the non-client interval. Entries that
                                // cannot apply yet are queued.
                                PendingBuffUnapply p = new PendingBuffUnapply(Reader.ReadUInt16(), Reader.ReadUInt16(), Reader.ReadUInt16(), Reader.ReadSingle() - (latency + TimeBetweenNonClientUpdatesHalf));
                                if (!p.Update())
                                    PendingBuffUnapplies.Add(p);
                            }
                            break;
                        }
                    case PacketType.Score:
                        {
                            Score = Reader.ReadInt32();
                            break;
                        }
                }
            }
        }



        /// <summary>
        /// Reads a creation message: a size prefix, the entity kind resolved by EntityManager with
        /// the reader, then the uid and the owning client, in that order. A uid that is already
        /// known is a duplicate. Its remaining body is skipped by seeking forward packetSize bytes,
        /// which is the prefixed length minus 10.
        /// </summary>
        public static void ReadEntityCreation(BinaryReader reader)
        {
            ushort packetSize = (ushort)(reader.ReadDynamicUInt16() - 10);
            Entity cr = EntityManager.GetRemoteEntityByID(reader.ReadUInt16(), reader);
            ushort uid = reader.ReadUInt16();
            int clientOwner = reader.ReadInt32();

            //a packet may still arrive from a client that has already left
            if (!Room.PeersByID.ContainsKey(clientOwner))
                clientOwner = NetManager.HostID;

            if (!ClientManager.EByID.ContainsKey(uid))
            {
                cr.ReadCreationPacket(reader, uid, clientOwner);
            }
            else
            {
                reader.BaseStream.Position += packetSize;
            }
        }

        /// <summary>
        /// Used for creating powerups over the network
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadPowerUpCreationPacket(BinaryReader reader)
        {
            // The type byte selects a prototype, which is cloned empty and then filled from the
            // rest of the message.
            PowerUpType powerUpType = (PowerUpType)reader.ReadByte();

            PowerUp read = ClientManager.PowerUpsByType[powerUpType].CloneEmpty();
            read.ReadCreationPacket(reader);
            ClientManager.AddRemotePowerUp(read);

        }

        /// <summary>
        /// Reads two uids, the power-up and then the entity. The activation is queued if either one
        /// is unknown.
        /// </summary>
        public static void ReadPowerUpActivation()
        {
            ushort powUID = Reader.ReadUInt16(), entityUID = Reader.ReadUInt16();
            if (ClientManager.PowerUpsByID.Keys.Contains(powUID) && ClientManager.EByID.Keys.Contains(entityUID))
                ClientManager.PowerUpsByID[powUID].DoEffect(ClientManager.EByID[entityUID], false);
            else
                PendingPowerUpActivations.Add(new PendingPowerUpActivation(powUID, entityUID));
        }

        public static void ReadPowerUpDeath()
        {
            // A death for an unknown power-up is queued so it can still apply once the power-up is
            // created.
            ushort powUID = Reader.ReadUInt16();
            if (ClientManager.PowerUpsByID.Keys.Contains(powUID))
                ClientManager.PowerUpsByID[powUID].DoDeath(false);
            else
                PendingPowerUpDeaths.Add(new PendingPowerUpDeath(powUID));
        }

        #region transformations

        /// <summary>
        /// Moves every entity of a departing client to the host, taking from the end of its list so
        /// each removal is cheap. Player-controlled entities also raise OnPlayerLeft and are
        /// force-removed. If this peer is the host, each entity runs its transfer logic here. The
        /// client's list is then removed and a rebalance scheduled. The host's list must already
        /// exist.
        /// </summary>
        public static void TransferControlOfLeavingClientEntitiesToHost(int clientID)
        {
            if (!ClientManager.ClientIDEntities.Keys.Contains(clientID))
                return;

            int hostID = HostID;
            while (ClientManager.ClientIDEntities[clientID].Count > 0)
            {
                Entity e = ClientManager.ClientIDEntities[clientID].Last();
                e.ClientID = hostID;
                ClientManager.ClientIDEntities[hostID].Add(e);
                if (e.IsPlayerControlled)
                {
                    if (EventManager.OnPlayerLeft != null)
                        EventManager.OnPlayerLeft(e.UID);
                    e.DoForcedRemove(true); //causes new ship to spawn if appropriate
                }
                if (hostID == Room.LocalPeer.Id)
                    e.DoNetworkTransferLogic();
                ClientManager.ClientIDEntities[clientID].RemoveAt(ClientManager.ClientIDEntities[clientID].Count - 1);
            }
            ClientManager.ClientIDEntities.Remove(clientID);

            RequestBalanceNetwork();
        }

        

        #endregion

        #region write

        
        /// <summary>
        /// Announces that this peer has finished loading, along with its UID section, to one peer
        /// or to all remote peers. Receivers handle it in the IsLoaded case.
        /// </summary>
        public static void WriteIsLoaded(SmartPeer p = null)
        {
            RIOWriter.Write((byte)PacketType.IsLoaded);

            RIOWriter.Write(LocalPeer.UIDSection);

            if (p != null)
                SendRIOData(p);
            else
                SendRIODataAllRemote();
        }

        /// <summary>
        /// These half-precision helpers write packed values to Writer: Alpha8 takes 1 byte,
        /// HalfSingle 2, HalfVector2 4 and HalfVector4 8. A Vector3 is written as a HalfVector2 of
        /// X and Y followed by a HalfSingle of Z, 6 bytes in total.
        /// </summary>
        public static void WriteAsAlpha8(float f) { var alpha = new Alpha8(f); Writer.Write(alpha.PackedValue); }
        public static void WriteAsHalfSingle(float f) { var hs = new HalfSingle(f); Writer.Write(hs.PackedValue); }
        public static void WriteAsHalfVector2(Vector2 v) { var hv2 = new HalfVector2(v); Writer.Write(hv2.PackedValue); }
        public static void WriteAsHalfVector2(ref Vector2 v) { var hv2 = new HalfVector2(v); Writer.Write(hv2.PackedValue); }
        public static void WriteAsHalfVector3(Vector3 v) { var hv2 = new HalfVector2(v.X, v.Y); var h = new HalfSingle(v.Z); Writer.Write(hv2.PackedValue); Writer.Write(h.PackedValue); }
        public static void WriteAsHalfVector3(ref Vector3 v) { var hv2 = new HalfVector2(v.X, v.Y); var h = new HalfSingle(v.Z); Writer.Write(hv2.PackedValue); Writer.Write(h.PackedValue); }
        public static void WriteAsHalfVector4(Vector4 v) { var hv4 = new HalfVector4(v); Writer.Write(hv4.PackedValue); }
        public static void WriteAsHalfVector4(ref Vector4 v) { var hv4 = new HalfVector4(v); Writer.Write(hv4.PackedValue); }

        /// <summary>
        /// These write the same encodings as above, but to a writer the caller supplies.
        /// </summary>
        public static void WriteAsAlpha8(float f, BinaryWriter writer) { var alpha = new Alpha8(f); writer.Write(alpha.PackedValue); }
        public static void WriteAsHalfSingle(float f, BinaryWriter writer) { var hs = new HalfSingle(f); writer.Write(hs.PackedValue); }
        public static void WriteAsHalfVector2(Vector2 v, BinaryWriter writer) { var hv2 = new HalfVector2(v); writer.Write(hv2.PackedValue); }
        public static void WriteAsHalfVector2(ref Vector2 v, BinaryWriter writer) { var hv2 = new HalfVector2(v); writer.Write(hv2.PackedValue); }
        public static void WriteAsHalfVector3(Vector3 v, BinaryWriter writer) { var hv2 = new HalfVector2(v.X, v.Y); var h = new HalfSingle(v.Z); writer.Write(hv2.PackedValue); writer.Write(h.PackedValue); }
        public static void WriteAsHalfVector3(ref Vector3 v, BinaryWriter writer) { var hv2 = new HalfVector2(v.X, v.Y); var h = new HalfSingle(v.Z); writer.Write(hv2.PackedValue); writer.Write(h.PackedValue); }
        public static void WriteAsHalfVector4(Vector4 v, BinaryWriter writer) { var hv4 = new HalfVector4(v); writer.Write(hv4.PackedValue); }
        public static void WriteAsHalfVector4(ref Vector4 v, BinaryWriter writer) { var hv4 = new HalfVector4(v); writer.Write(hv4.PackedValue); }

        /// <summary>
        /// A presence flag comes before the string, so a null value survives the round trip through
        /// ReadString.
        /// </summary>
        public static void WriteString(string s)
        {
            Writer.Write(s != null);
            if (s != null)
                Writer.Write(s);
        }

        #endregion

        #region read

        /// <summary>
        /// The readers mirror the writers byte for byte and read from Reader. ReadHalfVector3 reads
        /// the 4-byte X,Y pair before the 2-byte Z, matching WriteAsHalfVector3.
        /// </summary>
        public static float ReadAlpha8() { Alpha8 a = new Alpha8(); a.PackedValue = Reader.ReadByte(); return a.ToAlpha(); }
        public static float ReadHalfSingle() { HalfSingle hs = new HalfSingle(); hs.PackedValue = Reader.ReadUInt16(); return hs.ToSingle(); }
        public static Vector2 ReadHalfVector2() { HalfVector2 hv2 = new HalfVector2(); hv2.PackedValue = Reader.ReadUInt32(); return hv2.ToVector2(); }
        public static void ReadHalfVector2(out Vector2 v) { HalfVector2 hv2 = new HalfVector2(); hv2.PackedValue = Reader.ReadUInt32(); v = hv2.ToVector2(); }
        public static Vector3 ReadHalfVector3() { HalfVector2 hv2 = new HalfVector2(); HalfSingle hs = new HalfSingle(); hv2.PackedValue = Reader.ReadUInt32(); hs.PackedValue = Reader.ReadUInt16(); return new Vector3(hv2.ToVector2(), hs.ToSingle()); }
        public static void ReadHalfVector3(out Vector3 v) { HalfVector2 hv2 = new HalfVector2(); HalfSingle hs = new HalfSingle(); hv2.PackedValue = Reader.ReadUInt32(); hs.PackedValue = Reader.ReadUInt16(); v = new Vector3(hv2.ToVector2(), hs.ToSingle()); }
        public static Vector4 ReadHalfVector4() { HalfVector4 hv4 = new HalfVector4(); hv4.PackedValue = Reader.ReadUInt64(); return hv4.ToVector4(); }
        public static void ReadHalfVector4(out Vector4 v) { HalfVector4 hv4 = new HalfVector4(); hv4.PackedValue = Reader.ReadUInt64(); v = hv4.ToVector4(); }

        public static string ReadString()
        {
            if (Reader.ReadBoolean())
                return Reader.ReadString();
            else return null;
        }

        #endregion

        #region steam

        /// <summary>
        /// Creates, joins, joins a random room or rejoins through SmartMaster, depending on the
        /// pending session data, and returns SmartMaster's result string. Any other type returns a
        /// failure message.
        /// </summary>
        public static string StartNetworkSession()
        {
            switch (SSData.I.Type)
            {
                case SessionStartType.Create:
                    return SmartMaster.CreateRoom(SSData.I);
                case SessionStartType.Join:
                    return SmartMaster.JoinRoom(SSData.I);
                case SessionStartType.JoinRandom:
                    return SmartMaster.JoinRandom(SSData.I);
                case SessionStartType.Rejoin:
                    return SmartMaster.Rejoin(SSData.I);
            }
            return "Operation Failed.";
        }




        #endregion

        #region utility

        /// <summary>
        /// Latency of one timestamped packet from the client that owns the entity. It is the base
        /// latency plus how far this packet's time gap exceeds that client's usual clock offset,
        /// never below zero. Example: base 0.05 s, received at 100.3 s, sent at 100.0 s, average
        /// offset 0.2 s gives 0.15 s. Local entities give 0. The uid must be known and its client
        /// must have a ClockDeltas entry.
        /// </summary>
        public static float GetAccurateLatency(ushort senderUID, float packetSendTime)
        {
            if (ClientManager.EByID[senderUID].IsLocal == 1) return 0f;
            int cid = ClientManager.EByID[senderUID].ClientID;
            float baseLatency = GetLatency(cid);

            float deviation = (ClientManager.TotalGameTimeSeconds - packetSendTime) - ClockDeltas[cid].AverageValue;

            return Math.Max(0f, baseLatency + deviation);
        }

        /// <summary>
        /// Same formula, keyed by client id but without the zero floor. A client that has no clock
        /// offset yet gives 0.
        /// </summary>
        public static float GetClientLatency(int clientID, float packetSendTime)
        {
            if (ClockDeltas.ContainsKey(clientID))
            {
                float baseLatency = GetLatency(clientID);
                float deviation = (ClientManager.TotalGameTimeSeconds - packetSendTime) - ClockDeltas[clientID].AverageValue;

                return baseLatency + deviation;
            }
            else return 0f;
        }

        /// <summary>
        /// Returns zero before Load, after Unload, or before the client's first received buffer.
        /// </summary>
        public static float GetLatency(int clientID)
        {
            return Latencies == null || !Latencies.ContainsKey(clientID) ? 0 : Latencies[clientID];
        }

        /// <summary>
        /// Lets the room service its connection without running the rest of Update.
        /// </summary>
        public static void PingUpdate()
        {
            if (Room != null)
                Room.Update();
        }

        /// <summary>
        /// Gives the peer the lowest section index that no peer in the room holds, and stores it on
        /// the peer. A return of 255 means every section is taken.
        /// </summary>
        public static byte GetOpenUIDSection(SmartPeer p)
        {
            for (byte i = 0; i < ClientManager.UIDSections.Length; i++)
            {
                bool isOpen = true;
                foreach (int j in Room.PeersByID.Keys)
                {
                    if (Room.PeersByID[j].UIDSection == i) { isOpen = false; }
                }

                if (isOpen)
                {
                    p.UIDSection = i;
                    return i;
                }
            }
            return 255;
        }


        /// <summary>
        /// Maps the connected master server address back to its region name. Returns N/A when not
        /// in a room or when the address is not listed.
        /// </summary>
        public static string GetCurrentRegion()
        {
            if (Room != null)
                foreach (string s in Regions.Keys)
                    if (Room.Client.MasterServerAddress == Regions[s])
                        return s;
            return "N/A";
        }

        /// <summary>
        /// Restores and saves the difficulty captured before a LevelCreation read, then forgets it
        /// so the reset happens only once.
        /// </summary>
        public static void DoDifficultyResetLogic()
        {
            if (DifficultyIndexBeforeReading.HasValue)
            {
                EventManager.SetDifficulty(OptionsManager.DifficultySettings[DifficultyIndexBeforeReading.Value], false, false, false); //reset difficulty to pre-read
                OptionsManager.Save();
                DifficultyIndexBeforeReading = null;
            }
        }

        /// <summary>
        /// Changes the client update rate and every value derived from it together. Example: 4
        /// updates per second gives a 0.25 s interval and a reciprocal of 4. Then 0.25/0.25 + 0.5 =
        /// 1.5 truncates to 1 update per projectile update, and 0.5/0.25 + 0.5 = 2.5 truncates to 2
        /// skipped updates.
        /// </summary>
        public static void SetClientUpdatesPerSecond(float updates)
        {
            TimeBetweenClientUpdates = 1f / updates;
            TimeBetweenClientUpdatesRecip = 1f / TimeBetweenClientUpdates;
            SmoothingStep = 1f / TimeBetweenClientUpdates / MissionEndVoteLifetime;
            ClientUpdatesPerProjectileUpdate = (int)(TimeBetweenProjectileUpdates / TimeBetweenClientUpdates + .5f);
            MaxSkippedUpdates = (byte)(MaxedTimeOfSkippedUpdates / TimeBetweenClientUpdates + .5f);
        }

        /// <summary>
        /// Sets the event flush interval and its half. The half is an extra time offset for some
        /// received timestamps.
        /// </summary>
        public static void SetNonClientUpdatesPerSecond(float updates)
        {
            TimeBetweenNonClientUpdates = 1f / updates;
            TimeBetweenNonClientUpdatesHalf = TimeBetweenNonClientUpdates * .5f;
        }


        /// <summary>
        /// Runs writeLogic, then puts its byte count in front of the bytes it wrote. The bytes are
        /// read back into PrefixBuffer, the writer rewinds, writes the length in the dynamic
        /// encoding, then writes the bytes again after it. Example: a 5-byte body becomes the
        /// encoded 5 followed by those 5 bytes. Readers such as ReadEntityCreation read this prefix
        /// first.
        /// </summary>
        public static void PrefixPacketSizeToWriterDynamic(VoidDelegate writeLogic, PacketWriter writer)
        {
            int startPos = writer.Position, newPos;
            writeLogic(); //perform write operations

            newPos = writer.Position;
            int length = newPos - startPos; //length in bytes of the written data
            writer.Position = startPos;

            for (int i = 0; i < length; i++)
            {
                PrefixBuffer.Add((byte)writer.BaseStream.ReadByte());
            }

            writer.Position = startPos;
            writer.WriteDynamicUInt(length);
            for (int i = 0; i < PrefixBuffer.Count; i++)
            {
                writer.Write(PrefixBuffer[i]);
            }
            PrefixBuffer.Clear();
        }

        /// <summary>
        /// Encodes each value with the dynamic encoding into a fresh memory stream and rewinds a
        /// reader over it. Nothing is returned.
        /// </summary>
        public static void TestDynamicPacketSize(params int[] values)
        {
            BinaryWriter test = new BinaryWriter(new MemoryStream());

            for (int i = 0; i < values.Length; i++)
            {
                test.WriteDynamicUInt(values[i]);
            }

            BinaryReader reader = new BinaryReader(test.BaseStream);
            reader.BaseStream.Position = 0;
        }


        /// <summary>
        /// Copies room details into the Last fields. Each field keeps its previous value when the
        /// room's value is unavailable, and privacy updates only while the client is in a room.
        /// </summary>
        public static void SetLastServerData()
        {
            LastServerName = Room.LastServerName != null ? Room.LastServerName : LastServerName;
            LastServerPrivacy = 
                Room.Client != null && Room.Client.CurrentRoom != null ? Room.IsPublic : LastServerPrivacy;
            LastServerMissionID = MissionManager.CurrentMission != null ?MissionManager.CurrentMission.ID : LastServerMissionID; //workaround for ushorts nullable being a p.i.t.a.
            LastServerRegion = Room.Region != null ? Room.Region : LastServerRegion;
        }

        /// <summary>
        /// True once the client has a local player with a non-negative id.
        /// </summary>
        public static bool WaitForStateValidPlayer()
        {
            return Room != null && Room.Client != null && Room.Client.LocalPlayer != null && Room.Client.LocalPlayer.ID >= 0;
        }
        /// <summary>
        /// True once the client state has reached Joined.
        /// </summary>
        public static bool WaitForStateConnectedToGameServer()
        {
            return Room != null && Room.Client != null && Room.Client.State == ClientState.Joined;
        }

        /// <summary>
        /// A host sends the switch to ready remote peers; a client sends it only to the host. The
        /// leading IsHost flag is read back as updateStats.
        /// </summary>
        public static void WriteFactionSwitch(ushort uid, FactionType newFaction)
        {
            if (ShouldWritePackets == 1)
            {
                RIOWriter.Write((byte)PacketType.FactionSwitch);
                RIOWriter.Write(ClientManager.IsHost);
                RIOWriter.Write(uid);
                RIOWriter.Write((byte)newFaction);

                if (ClientManager.IsHost)
                    SendRIODataAllRdyRemote();
                else
                    SendRIOData(Room.Host);

            }
        }

        #endregion

        #endregion

        #region writes

        /// <summary>
        /// Copies the writer's whole contents, from the beginning, into an array, then clears the
        /// writer.
        /// </summary>
        public static byte[] PacketWriterToByteArray(PacketWriter writer)
        {
            byte[] data = new byte[writer.Length];
            writer.Seek(0, SeekOrigin.Begin);
            for (int i = 0; i < writer.Length; i++)
            {
                data[i] = (byte)writer.BaseStream.ReadByte();
            }
            writer.Clear();
            return data;
        }

        /// <summary>
        /// Replaces the reader's contents with data and rewinds, so reading starts at the first
        /// byte.
        /// </summary>
        public static void FillPacketReaderFromByteArray(PacketReader reader, byte[] data)
        {
            reader.Clear();
            for (int i = 0; i < data.Length; i++)
            {
                reader.BaseStream.WriteByte(data[i]);
            }
            reader.BaseStream.Seek(0, SeekOrigin.Begin);
        }



        #endregion

        #region misc.

        /// <summary>
        /// Determines if updates are critical.
        /// </summary>
        /// <param name="options">The options to use to check for reliability.</param>
        /// <returns>True if the options guarantee delivery. False if otherwise.</returns>
        public static bool IsReliable(SendDataOptions options)
        {
            return options == SendDataOptions.Reliable || options == SendDataOptions.ReliableInOrder;
        }

        /// <summary>
        /// Publishes the selected presence keys, or all of P_AllKeys when none are given. It does
        /// so only when Steam is enabled and a room exists. Time is the session start, UTC now
        /// minus elapsed game time, in round-trip format.
        /// </summary>
        public static void UpdateRichPresence(params string[] keys)
        {
            keys = keys.Length == 0 ? P_AllKeys : keys;

            if (ClientManager.SteamEnabled && Room != null)
            {
                if (keys.Contains(P_Server))
                    CommunityExpress.Instance.Friends.SetRichPresence(P_Server, Room.Name);
                if (keys.Contains(Region))
                    CommunityExpress.Instance.Friends.SetRichPresence(Region, Room.Region);
                if (keys.Contains(P_Mission))
                    CommunityExpress.Instance.Friends.SetRichPresence(P_Mission, MissionManager.CurrentMission.LegacyName);
                if (keys.Contains(P_Difficulty))
                    CommunityExpress.Instance.Friends.SetRichPresence(P_Difficulty, OptionsManager.CurrentDifficulty);
                if (keys.Contains(P_Players))
                    CommunityExpress.Instance.Friends.SetRichPresence(P_Players, Room.PlayerCount + "/" + Room.MaxGamers);
                if (keys.Contains(P_Time))
                    CommunityExpress.Instance.Friends.SetRichPresence(P_Time, (DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(ClientManager.TotalElapsedGameTimeSeconds))).ToString("O"));
                if (keys.Contains(P_Version))
                    CommunityExpress.Instance.Friends.SetRichPresence(P_Version, ClientManager.Version);
            }
        }

        /// <summary>
        /// Asks for each friend's presence and records the time, which TimeSincePresenceRequest
        /// measures from.
        /// </summary>
        public static void RequestRichPresences()
        {
            if (ClientManager.SteamEnabled)
            {
                foreach (Friend f in CommunityExpress.Instance.Friends)
                    CommunityExpress.Instance.Friends.RequestFriendRichPresence(f.SteamID);
                TimeOfLastPresenceRequest = ClientManager.TotalGameTimeSeconds;
            }
        }

        /// <summary>
        /// Fetches every key for the friend. Returns null if any value is empty, so only fully
        /// published presences are used.
        /// </summary>
        public static Dictionary<string, string> GetRichPresence(Friend f)
        {
            Dictionary<string, string> input = new Dictionary<string, string>();
            for (int i = 0; i < P_AllKeys.Length; i++)
                input.Add(P_AllKeys[i], CommunityExpress.Instance.Friends.GetFriendRichPresence(f.SteamID, P_AllKeys[i]));

            foreach (var key in input.Keys)
                if (input[key] == "")
                    return null;
            return input;
        }

        /// <summary>
        /// Only a Steam-enabled host in a multiplayer leaderboard mission computes the score, and
        /// it then sends the score to all peers.
        /// </summary>
        public static void WriteScore()
        {
            if (ClientManager.SteamEnabled && ClientManager.IsHost && MissionManager.CurrentMission != null && MissionManager.CurrentMission.IsMultiplayer && MissionManager.LeaderboardMissions.ContainsKey(MissionManager.CurrentMission.ID))
            {
                Score = MissionManager.LeaderboardMissions[MissionManager.CurrentMission.ID].InnerScoreLogic();
                RIOWriter.Write((byte)PacketType.Score);
                RIOWriter.Write(Score);
                SendRIODataAll();
            }
        }

        #endregion

        #region voting

        /// <summary>
        /// Advances the active vote. Until the local vote is cast, it takes one yes (LB up
        /// released) or one no (LB down released) from the primary controller while that controller
        /// has focus.
        /// </summary>
        private static void UpdateActiveVote()
        {
            if(ActiveVote != null)
            {
                ActiveVote.Update();
                if(!ActiveVote.LocalVoteCasted && InputManager.PrimaryControllerHasFocus)
                {
                    if (InputManager.PrimaryController.Buttons.LB_Up.State == ButtonWrapperState.JustReleased)
                        WriteCastVote(true);
                    else if (InputManager.PrimaryController.Buttons.LB_Down.State == ButtonWrapperState.JustReleased)
                        WriteCastVote(false);
                }
            }
        }

        /// <summary>
        /// The vote-call helpers do nothing while a vote is active. Each writes the header, the
        /// vote type and its data, then sends it. A client's call goes to the host as a Request,
        /// and a host's call goes to everyone as Called.
        /// </summary>
        public static void Call_Restart()
        {
            if (ActiveVote != null)
                return;
            WriteCallVoteHeader();
            RIOWriter.Write((byte)VoteType.Restart_Mission);
            RIOWriter.Write(true); //input
            SendCallVote();
        }
        public static void Call_Difficulty(byte index)
        {
            if (ActiveVote != null)
                return;
            WriteCallVoteHeader();
            RIOWriter.Write((byte)VoteType.Change_Difficulty);
            RIOWriter.Write(index);
            SendCallVote();
        }
        public static void Call_Mission(ushort id)
        {
            if (ActiveVote != null)
                return;
            WriteCallVoteHeader();
            RIOWriter.Write((byte)VoteType.Change_Mission);
            RIOWriter.Write(id);
            SendCallVote();
        }
        public static void Call_Kick(int id)
        {
            if (ActiveVote != null)
                return;
            WriteCallVoteHeader();
            RIOWriter.Write((byte)VoteType.Kick_Player);
            RIOWriter.Write(id);
            SendCallVote();
        }
        public static void Call_Privacy(bool isPublic)
        {
            if (ActiveVote != null)
                return;
            WriteCallVoteHeader();
            RIOWriter.Write((byte)VoteType.Privacy);
            RIOWriter.Write(isPublic);
            SendCallVote();
        }
        public static void Call_StartMatch()
        {
            if (ActiveVote != null)
                return;
            WriteCallVoteHeader();
            RIOWriter.Write((byte)VoteType.StartMatch);
            RIOWriter.Write(true); //input (can be used to do things like start/initialize matches)
            SendCallVote();
        }

        /// <summary>
        /// Wraps the type and data in a new Vote.
        /// </summary>
        private static void CallVote(VoteType type, object data)
        {
            CallVote(new Vote(type, data));
        }
        /// <summary>
        /// Activates the vote only if none is active, shows the called message and raises
        /// VoteCalled.
        /// </summary>
        public static void CallVote(Vote vote)
        {
            if (ActiveVote == null)
            {
                ActiveVote = vote;
                HudMainScreen.VoteMessage(ActiveVote.GetVoteString(VoteState.Called), VoteTint, VoteLifetime, VoteCalledCue);
                if (VoteCalled != null)
                    VoteCalled(ActiveVote);
            }
        }
        /// <summary>
        /// Sends this peer's yes or no along with the vote's type and data, so receivers can match
        /// it against their own active vote. Marking the local vote as cast stops further input
        /// from being read.
        /// </summary>
        public static void WriteCastVote(bool vote)
        {
            RIOWriter.Write((byte)PacketType.CastVote);
            RIOWriter.Write((byte)ActiveVote.Type);
            RIOWriter.Write(vote);
            ActiveVote.WriteData(RIOWriter);
            SendRIODataAll();

            ActiveVote.LocalVoteCasted = true;
            HudMainScreen.VoteMessage((vote ? "Yes" : "No") + " vote sent.", vote ? VotePassTint : VoteFailedTint, 3f, VoteSentCue);
        }
        /// <summary>
        /// The data is read even when no vote is active, to keep the stream aligned.
        /// CheckAndCastVote decides whether the ballot matches.
        /// </summary>
        private static void ReadCastVote()
        {
            VoteType type = (VoteType)Reader.ReadByte();
            bool lVote = Reader.ReadBoolean();
            object dataRead = Vote.ReadData(type);
            if (ActiveVote != null)
                ActiveVote.CheckAndCastVote(type, dataRead, Sender.Id, lVote);
        }

        private static void WriteCallVoteHeader()
        {
            RIOWriter.Write((byte)PacketType.Vote);
            RIOWriter.Write(GetCallType());
        }
        /// <summary>
        /// Hosts announce votes as Called; clients send a Request for the host to issue again.
        /// </summary>
        private static byte GetCallType()
        {
            return (byte)(!ClientManager.IsHost ? VoteState.Request : VoteState.Called);
        }
        private static void SendCallVote()
        {
            if (ClientManager.IsHost)
                SendRIODataAll();
            else SendRIOData(Room.Host);
        }
        private static bool LocalPeerVotedYes()
        {
            return LocalPeer != null && ActiveVote != null && ActiveVote.PeerVotedYes(LocalPeer);
        }
        
        /// <summary>
        /// Handles a vote message by type and state. A Request makes the host issue it again
        /// through the Call helpers, Called activates it, Passed applies the result and Failed
        /// shows a message. A Passed or Failed result also reports the vote through VoteFinished
        /// and clears it.
        /// </summary>
        private static void ReadVotePacket()
        {
            VoteState state = (VoteState)Reader.ReadByte();
            VoteType type = (VoteType)Reader.ReadByte();
            object dataRead = Vote.ReadData(type);

            switch (type)
            {
                case VoteType.Restart_Mission: //a vote to restart a mission
                    {
                        switch (state)
                        {
                            case VoteState.Request:
                                Call_Restart();
                                break;
                            case VoteState.Called:
                                CallVote(VoteType.Restart_Mission, true);
                                break;
                            case VoteState.Passed:
                                MissionManager.ChangeMissionVoteLogic(MissionManager.CurrentMission.ID);
                                break;
                            case VoteState.Failed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Restart_Mission, VoteState.Failed, null), VoteFailedTint, VoteResultTime, VoteFailedCue);
                                break;
                        }
                        break;
                    }
                case VoteType.Change_Difficulty: //a vote to change difficulty
                    {
                        byte index = (byte)dataRead;
                        switch(state)
                        {
                            case VoteState.Request:
                                Call_Difficulty(index);
                                break;
                            case VoteState.Called:
                                CallVote(VoteType.Change_Difficulty, index);
                                break;
                            case VoteState.Passed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Change_Difficulty, VoteState.Passed, index), VotePassTint, VoteResultTime, VotePassedCue);
                                // Passes along whether the local peer voted yes, together with the
                                // new difficulty.
                                EventManager.SetDifficulty(OptionsManager.DifficultySettings[index], false, true, LocalPeerVotedYes());
                                OptionsManager.Save();
                                break;
                            case VoteState.Failed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Change_Difficulty, VoteState.Failed, index), VoteFailedTint, VoteResultTime, VoteFailedCue);
                                break;
                        }
                        break;
                    }
                case VoteType.Change_Mission: //a vote to change missions
                    {
                        ushort newMissionID = (ushort)dataRead;

                        switch(state)
                        {
                            case VoteState.Request:
                                Call_Mission(newMissionID);
                                break;
                            case VoteState.Called:
                                CallVote(VoteType.Change_Mission, newMissionID);
                                break;
                            case VoteState.Passed:
                                MissionManager.ChangeMissionVoteLogic(newMissionID);
                                break;
                            case VoteState.Failed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Change_Mission, VoteState.Failed, newMissionID), VoteFailedTint, VoteResultTime, VoteFailedCue);
                                break;
                        }
                        break;
                    }
                case VoteType.Kick_Player: //a vote to kick a player
                    {
                        int kickID = (int)dataRead;

                        switch (state)
                        {
                            case VoteState.Request:
                                Call_Kick(kickID);
                                break;
                            case VoteState.Called:
                                CallVote(VoteType.Kick_Player, kickID);
                                break;
                            case VoteState.Passed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Kick_Player, VoteState.Passed, kickID), VotePassTint, VoteResultTime, VotePassedCue);
                                // The kicked peer leaves for the title screen; other peers only
                                // see the message.
                                if(Room.LocalPeer.Id == kickID)
                                    GameScreenManager.ActiveGameplayScreen.RemoveAndTransitionTo(new TitleMainScreen(null, "You were kicked from the match.")); //remove from match
                                break;
                            case VoteState.Failed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Kick_Player, VoteState.Failed, kickID), VoteFailedTint, VoteResultTime, VoteFailedCue);
                                break;
                        }
                        break;
                    }
                case VoteType.Privacy: //a vote to change privacy
                    {
                        bool newPrivate = (bool)dataRead;
                        switch(state)
                        {
                            case VoteState.Request:
                                Call_Privacy(newPrivate);
                                break;
                            case VoteState.Called:
                                CallVote(VoteType.Privacy, newPrivate);
                                break;
                            case VoteState.Passed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Privacy, VoteState.Passed, newPrivate), VotePassTint, VoteResultTime, VotePassedCue);
                                // The value is applied both to the live room and to the stored
                                // session data.
                                Room.IsPublic = newPrivate;
                                SSData.I.IsPublic = newPrivate;
                                break;
                            case VoteState.Failed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.Privacy, VoteState.Failed, newPrivate), VoteFailedTint, VoteResultTime, VoteFailedCue);
                                break;
                        }
                        break;
                    }
                case VoteType.StartMatch:
                    {
                        switch(state)
                        {
                            case VoteState.Request:
                                Call_StartMatch();
                                break;
                            case VoteState.Called:
                                CallVote(VoteType.StartMatch, true);
                                break;
                            case VoteState.Passed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.StartMatch, VoteState.Passed, true), VotePassTint, VoteResultTime, VotePassedCue);
                                break;
                            case VoteState.Failed:
                                HudMainScreen.VoteMessage(Vote.GetMessage(VoteType.StartMatch, VoteState.Failed, null), VoteFailedTint, VoteResultTime, VoteFailedCue);
                                break;
                        }
                        break;
                    }
            }

            if(state == VoteState.Passed || state == VoteState.Failed)
            {
                if (ActiveVote != null && VoteFinished != null)
                {
                    ActiveVote.EndState = state;
                    VoteFinished(ActiveVote);
                }

                // Clearing through the setter also disposes the finished vote.
                ActiveVote = null;
            }
        }

        #endregion

        #region chat
        
        private static void ClearChatLogs()
        {
            GlobalChatLog.Clear();
            TeamChatLog.Clear();
            PrivateChatLogs.Clear();
        }

        /// <summary>
        /// Drops empty messages and private messages that have no recipient. The layout is the
        /// type, the recipient id (private only), the sender's faction, then the text. It is sent
        /// to all peers, including this one, on the chat channel.
        /// </summary>
        public static void SendChat(ChatType type, string message, SmartPeer recipient = null)
        {
            if (message == null || message == "")
                return;
            if ((type == ChatType.Private && recipient == null))
                return;
            RIOWriter.Write((byte)PacketType.Chat);
            RIOWriter.Write((byte)type);
            if(type == ChatType.Private)
                RIOWriter.Write(recipient.Id);
            RIOWriter.Write((byte)ClientManager.LocalShip.Faction.Type);
            RIOWriter.Write(message);
            SendRIODataAll(Channel_Chat);
        }

        /// <summary>
        /// Shows and logs a chat message. Team messages appear only for the same faction, and
        /// private ones only for the sender and the recipient. The chat sound plays only for other
        /// peers' messages.
        /// </summary>
        public static void ReadChat()
        {
            ChatType chatType = (ChatType)Reader.ReadByte();
            int recipient = 0;
            Color tint = GetChatTint(chatType);

            if (chatType == ChatType.Private)
                recipient = Reader.ReadInt32();


            FactionType faction = (FactionType)Reader.ReadByte();
            string message = Reader.ReadString();
            string sendMessage = "[" + (Sender.IsLocal ? "You" : Sender.Gamertag) + "]: " + message;

            switch (chatType)
            {
                case ChatType.Team:
                    {
                        if (ClientManager.LocalShip != null && ClientManager.LocalShip.Faction.Type == faction)
                            HudMainScreen.ChatMessage(sendMessage, tint, Sender.Id != Room.LocalPeer.Id ? "chat" : null);
                        break;
                    }
                case ChatType.All:
                    {
                        HudMainScreen.ChatMessage(sendMessage, tint, Sender.Id != Room.LocalPeer.Id ? "chat" : null);
                        break;
                    }
                case ChatType.Private:
                    {

                        // The recipient sees the message with the tell cue and can reply to the
                        // sender. The sender's own copy is rewritten as To [name], and the
                        // recipient is remembered as the last one sent to.
                        if (recipient == Room.LocalPeer.Id)
                        {
                            HudMainScreen.ChatMessage(sendMessage, tint, "tell");
                            Chat_Reply = Sender.Id;
                        }
                        else if (Sender.Id == Room.LocalPeer.Id && Room.PeersByID.ContainsKey(recipient))
                        {
                            sendMessage = "To [" + Room.PeersByID[recipient].Gamertag + "]: " + message;
                            HudMainScreen.ChatMessage(sendMessage, tint);
                            Chat_LastSentTo = recipient;
                        }
                        break;
                    }
            }
            LogChat(Sender.Id, faction, chatType, sendMessage, recipient);

            if (EventManager.OnChat != null)
                EventManager.OnChat(Sender.Id, faction, chatType, sendMessage, recipient);
        }



        /// <summary>
        /// Picks the log for the message and appends to it, dropping the oldest entry once
        /// MaxChatLogMessages (16) is reached. Private logs are keyed by the other party, so both
        /// directions of a conversation share one queue.
        /// </summary>
        private static void LogChat(int sender, FactionType faction, ChatType type, string text, int recipient)
        {
            Queue<string> log = null;

            switch (type)
            {
                case ChatType.All:
                    {
                        log = GlobalChatLog;
                        break;
                    }
                case ChatType.Team:
                    {
                        if (ClientManager.LocalShip != null && faction == ClientManager.LocalShip.Faction.Type)
                        {
                            log = TeamChatLog;
                        }
                        break;
                    }
                case ChatType.Private:
                    {
                        if (ClientManager.LocalShip != null)
                        {
                            if (sender == ClientManager.LocalShip.ClientID || recipient == ClientManager.LocalShip.ClientID)
                            {
                                int ID = sender == ClientManager.LocalShip.ClientID ? recipient : sender;
                                if (!PrivateChatLogs.ContainsKey(ID))
                                    PrivateChatLogs.Add(ID, new Queue<string>());
                                log = PrivateChatLogs[ID];
                            }
                        }
                        break;
                    }
            }

            if (log != null)
            {
                if (log.Count >= MaxChatLogMessages)
                {
                    log.Dequeue();
                }
                log.Enqueue(text);
            }
        }

        /// <summary>
        /// Returns a copy so callers cannot change the stored log. An unknown private id gives an
        /// empty queue.
        /// </summary>
        public static Queue<string> GetChatLog(ChatType type, int id = 0)
        {
            Queue<string> q = new Queue<string>();

            switch (type)
            {
                case ChatType.All:
                    {
                        q = GlobalChatLog;
                        break;
                    }
                case ChatType.Team:
                    {
                        q = TeamChatLog;
                        break;
                    }
                case ChatType.Private:
                    {
                        if (PrivateChatLogs.ContainsKey(id))
                            q = PrivateChatLogs[id];
                        break;
                    }
            }
            return new Queue<string>(q);
        }

        /// <summary>
        /// Unknown chat types fall back to the global tint.
        /// </summary>
        public static Color GetChatTint(ChatType type)
        {
            switch (type)
            {
                case ChatType.All:
                    {
                        return GlobalChatTint;
                    }
                case ChatType.Private:
                    {
                        return PrivateChatTint;
                    }
                case ChatType.Team:
                    {
                        return TeamChatTint;
                    }
            }
            return GlobalChatTint;
        }
        #endregion

        #region states

        /// <summary>
        /// Disposes only the room; the writers and pending state are left in place. Unload is the
        /// full teardown.
        /// </summary>
        public static void Dispose()
        {
            if (Room != null && !Room.IsDisposed)
            {
                Room.Dispose(false);
                Room = null;
            }
        }

        /// <summary>
        /// Full teardown, run only when a room exists. It stores the last server details first
        /// while Room still exists, then resets timers and flags and disposes the writers, reader
        /// and latency tables. Next it clears pending state, disposes the room and masters, and
        /// resets ids.
        /// </summary>
        public static void Unload()
        {
            if (Room != null)
            {
                SetLastServerData();

                LocalPlayerInitialized = 0;
                TimeSinceLastClientUpdatePacketSend = 0f;
                TimeSinceLastNonClientUpdatePacketSend = 0f;
                ClientUpdateIndex = 0;
                ShouldWritePackets = 0;

                Writer.Dispose();
                Writer = null;
                ClientUpdateWriter.Dispose();
                ClientUpdateWriter = null;
                RIOWriter.Dispose();
                RIOWriter = null;
                Reader.Dispose();
                Reader = null;
                ClockDeltas.Clear();
                ClockDeltas = null;
                Latencies.Clear();
                Latencies = null;

                // Runs before Room is set to null, so the ready tags still get cleared. Its
                // ClearWriters call does nothing here, because the writers are already null.
                Clear();

                Room.Dispose(false);
                Room = null;

                SmartMaster.Unload();
                SmartRoom.Unload();

                Chat_LastSentTo = int.MinValue;
                Chat_Reply = int.MinValue;
                SmartPaused = false;
                LevelCreationRecieved = false;
                HostCreationRecieved = false; //obselete

                ClientManager.ResetIDs();
            }
        }

        /// <summary>
        /// Clears all NetManager variables and buffers, resetting it to its constructed state.
        /// </summary>
        public static void Clear()
        {
            PendingAbilityHits.Clear();
            PendingAbilityActivations.Clear();
            PendingAbilityUpdates.Clear();
            PendingProjectileHits.Clear();
            PendingProjectileUpdates.Clear();
            PendingProjectileKills.Clear();

            PendingEntityDeaths.Clear();
            PendingEntitySpawns.Clear();
            PendingBuffApplies.Clear();
            PendingFactionSwitches.Clear();
            PendingPowerUpActivations.Clear();
            PendingPowerUpDeaths.Clear();
            PendingGeminiAttachments.Clear();
            PendingEntityAttachments.Clear();
            PendingSuperEntityDeaths.Clear();
            PendingEntityRemovals.Clear();
            PendingPrepareRemovals.Clear();
            PendingNetworkBalances.Clear();
            PendingBuffUnapplies.Clear();

            ClearWriters();

            GameTimeInitialized = false;

            HasWrittenClientCreation = false;

            // Setting null through the property disposes any active vote.
            ActiveVote = null;
            RequestedBalanceNetwork = null;

            ClearChatLogs();

            // Ready tags live on the room's peers, so they can only be cleared while a room
            // exists.
            if (Room != null)
                Room.ClearReadyTags();

            if (ClientManager.SteamEnabled)
                CommunityExpress.Instance.Friends.ClearRichPresence();
            Score = 0;
        }

        #endregion

    }
}
