/*
 * Runs blocking network operations on top of NetManager and SmartRoom: joining, creating and
 * rejoining rooms, and entering or switching lobbies. The room operations send a client request
 * and then poll through WaitForState, which sleeps, services the client and returns null on
 * success or an error string, and callers pass that result back up. While a wait runs, a temporary
 * handler is attached to one of the static failure hooks, so if other code invokes that hook, its
 * message ends the wait. RoomList is the shared room list: it is rebuilt from the client's room
 * data or from random data, and each rebuild is handed to OnRoomListUpdated.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using ExitGames.Client.Photon.LoadBalancing;
using Microsoft.Xna.Framework;
using System.Linq;


namespace CydeTia.Networking.SmartClasses {
    /// <summary>
    /// Static helpers for clients that can handle PhotonClient failures
    /// </summary>
    public static class SmartMaster {
        /// <summary>
        /// Wait limit in seconds; WaitForState multiplies it by 1000 to compare it with the
        /// milliseconds it has slept.
        /// </summary>
        public const float Def_TimeOut = 10;

        /// <summary>
        /// Milliseconds slept before each poll in WaitForState.
        /// </summary>
        private const int Def_SleepMS = 16;

        /// <summary>
        /// The helpers return these strings, and callers compare against them by equality;
        /// CreateRoom and Rejoin, for example, stop retrying as soon as they get ERROR_TIMEOUT.
        /// </summary>
        public const string ERROR_NOCONNECT = "Internet Connection Not Found.";
        public const string ERROR_TIMEOUT = "Operation Timed Out.";
        public const string ERROR_OPFAIL = "Operation Failed.";

        private const bool IsOpenOnCreate = false;


        public const int MaxServersToDisplay = 1000;


        /// <summary>
        /// Called when a connection cannot verify account credentials
        /// </summary>
        public static StringInDelegate OnAuthenticateFail;
        /// <summary>
        /// Called when a client cannot join the desired game
        /// </summary>
        public static StringInDelegate OnJoinFail;
        /// <summary>
        /// Called when a client cannot create the desired game
        /// </summary>
        public static StringInDelegate OnCreateFail;
        /// <summary>
        /// Called when a client cannot join the desired game
        /// </summary>
        public static StringInDelegate OnJoinOrCreateFail;

        public static StringInDelegate Null;

        /// <summary>
        /// Cleared by JoinLobby and ExitLobby, rebuilt by the room-list methods, and passed to
        /// OnRoomListUpdated after each rebuild.
        /// </summary>
        public static List<SRoomInfo> RoomList = new List<SRoomInfo>();
        public static InstanceMethod<List<SRoomInfo>> OnRoomListUpdated;

        public static bool MultipleRegions {
            get { return true; }
        }

        #region Joining

        /// <summary>
        /// Tries to join the named room in data.RegionOverride first. If that wait fails, it
        /// switches to each other region in turn and retries the join there, stopping at the first
        /// success. Returns null or the last error.
        /// </summary>
        public static string JoinRoom(SSData data) {
            string error;
            string region = data.RegionOverride;
            error = SmartRoom.InitRoomIfNecessary(false, region);
            if (error != null)
                return error;


            SClient client = NetManager.Room.Client;
            client.OpJoinRoom(data.Name);

            error = WaitForState(NetManager.WaitForStateValidPlayer, () => false, ref OnJoinFail, Def_TimeOut, Def_SleepMS, ERROR_OPFAIL);
            if (error != null) {
                // When RegionOverride is null, no key equals it, so every region is tried. A
                // region whose switch fails is skipped without a join attempt.
                foreach (string key in NetManager.Regions.Keys) {
                    if (key != data.RegionOverride) {
                        error = SmartRoom.SwitchRegions(NetManager.Regions[key], false);
                        if (error == null) {
                            client = NetManager.Room.Client;
                            client.OpJoinRoom(data.Name);

                            error = WaitForState(NetManager.WaitForStateValidPlayer, () => false, ref OnJoinFail, Def_TimeOut, Def_SleepMS, ERROR_OPFAIL);
                            if (error == null)
                                break;
                        }
                    }
                }
            }

            if (error == null) {
                // The room's public flag is copied into the shared SSData.I, not into data.
                SSData.I.IsPublic = NetManager.Room.IsPublic;
            }

            return error;
        }


        /// <summary>
        /// Looks for a random room at the current difficulty, then at the nearest difficulties, and
        /// creates a room if none is found.
        /// </summary>
        public static string JoinRandom(SSData data) {
            string error = SmartRoom.InitRoomIfNecessary(false, null);
            if (error != null)
                return error;

            SClient client = NetManager.Room.Client;

            int difficultyInIndex = OptionsManager.GetCurrentDifficultyIndex();
            error = AttemptJoinAtDifficultyIndex(client, data, difficultyInIndex);

            // For current index d, jointIndex starts at d + 1, jointDifficult at d - 1, and
            // difficultyInIndex stays at d.
            int jointIndex = difficultyInIndex + 1,
                jointDifficult = difficultyInIndex - 1;
            // Indexes above and below are tried in alternation, moving outward. With four
            // difficulty settings and current index 1, the order is 1, 2, 0, 3; the loop ends on
            // the first success or once both ends are used up.
            while (error != null) {
                if (jointIndex < OptionsManager.DifficultySettings.Length) {
                    error = AttemptJoinAtDifficultyIndex(client, data, jointIndex);
                    jointIndex++;
                }
                if (jointDifficult >= 0 && error != null) {
                    error = AttemptJoinAtDifficultyIndex(client, data, jointDifficult);
                    jointDifficult--;
                }
                if (jointDifficult < 0 && jointIndex == OptionsManager.DifficultySettings.Length)
                    break;
            }

            if (error != null) {
                // Every index failed, so data is filled for creation and a room is created with a
                // null name.
                data.JoinRandomToCreateDataFill();
                client.OpCreateRoom(null, true, false, data.MaxPlayers, data.Properties, data.PropertiesInLobby);
            }

            const string failure = "Failed to Quick Join a Game.";
            // This wait runs after a successful join as well. It returns null, a message raised
            // through OnJoinOrCreateFail, a timeout, or failure.
            return WaitForState(NetManager.WaitForStateValidPlayer, () => false, ref OnJoinOrCreateFail, Def_TimeOut, Def_SleepMS, failure);
        }

        /// <summary>
        /// Writes index into the "Difficulty" entry of data.Properties, so the last index tried
        /// stays there after return. This wait succeeds on reaching the game server, not on a valid
        /// player.
        /// </summary>
        private static string AttemptJoinAtDifficultyIndex(SClient client, SSData data, int index) {
            data.Properties.Properties["Difficulty"] = index;

            client.OpJoinRandomRoom(data.Properties, 0);

            return WaitForState(NetManager.WaitForStateConnectedToGameServer, () => false, ref OnJoinFail, Def_TimeOut, Def_SleepMS, ERROR_OPFAIL);
        }

        #endregion
        #region Creation

        /// <summary>
        /// Sends at most three create requests. A timeout ends the method at once; any other
        /// failure is retried with a changed name.
        /// </summary>
        public static string CreateRoom(SSData data) {
            string error = SmartRoom.InitRoomIfNecessary(false, null);
            if (error != null)
                return error;

            SClient client = NetManager.Room.Client;

            bool modifiedName = false;
            string name = data.Name;
            int attempts = 0;
            do {
                attempts++;
                if (attempts > 3)
                    return "Failed to Create Match. [" + NetManager.CurrentRegion + "] server may be down for maintenance. Please select a different region.";

                client.OpCreateRoom(name, data.IsPublic, false, data.MaxPlayers, data.Properties, data.PropertiesInLobby);

                //modifies a previously attempted name
                if (name != null) {
                    if (!modifiedName) {
                        name += "_";
                        modifiedName = true;
                    }
                    name = name.ConcatRandom(1);
                }

                error = WaitForState(NetManager.WaitForStateValidPlayer, () => false, ref OnCreateFail, Def_TimeOut, Def_SleepMS, ERROR_OPFAIL);
                if (error == ERROR_TIMEOUT) {
                    return ERROR_TIMEOUT;
                }
            } while (error != null); //Continue Trying to make a match till your thread runs out of attempts.

            return null;
        }

        #endregion

        #region Rejoin

        /// <summary>
        /// Alternates between creating a non-public room under data.Name and joining it by that
        /// name. It ends on success, on a timeout, or when the 30 second budget is spent.
        /// </summary>
        public static string Rejoin(SSData data) {

            string error;
            string region = data.RegionOverride;
            error = SmartRoom.InitRoomIfNecessary(false, region);
            if (error != null)
                return error;


            SClient client = NetManager.Room.Client;


            // timePassed adds up only the sleep seconds counted below; time spent inside the waits
            // is not included.
            float cycleTimeOut = 30, timePassed = 0, minSleepSecs = 0.5f, maxSleepSecs = 1.0f;

            //Keep connecting till you run out of time
            while (timePassed < cycleTimeOut) {
                //Create an old session
                client.OpCreateRoom(data.Name, false, false, data.MaxPlayers, data.Properties, data.PropertiesInLobby);


                error = WaitForState(NetManager.WaitForStateValidPlayer, () => false, ref OnCreateFail, Def_TimeOut, Def_SleepMS, ERROR_OPFAIL);
                if (error == null)
                    return null;
                if (error == ERROR_TIMEOUT)
                    return ERROR_TIMEOUT;

                client.OpJoinRoom(data.Name);
                error = WaitForState(NetManager.WaitForStateValidPlayer, () => false, ref OnJoinFail, Def_TimeOut, Def_SleepMS, ERROR_OPFAIL);
                if (error == null) {
                    //Attempt to rejoin, success !
                    return null;
                }
                if (error == ERROR_TIMEOUT)
                    return ERROR_TIMEOUT;

                //Attempt to rejoin, failure. Sleep then try again.

                //Sleep For a time

                float thru = (timePassed/cycleTimeOut);
                // thru moves from 0 to 1 over the budget, and the cosine makes three full cycles
                // across it. At thru 0 the cosine is 1, giving 0.5 seconds; at thru 1/6 it is
                // cos(π) = -1, giving 1.0 second.
                float sleepSecs = MathHelper.Lerp(minSleepSecs, maxSleepSecs, 1 - (float) (Math.Cos(thru*3*MathHelper.TwoPi) + 1)*0.5f);
                timePassed += sleepSecs;
                System.Threading.Thread.Sleep((int) (sleepSecs + 0.5f)*MaxServersToDisplay);

            }

            //Out of Time
            return "Failed to Rejoin Match.";
        }

        #endregion

        #region Lobby

        /// <summary>
        /// Clears the list and loads NetManager before starting the room in lobby mode for the
        /// region. Returns its error or null.
        /// </summary>
        public static string JoinLobby(string region) {

            RoomList.Clear();
            NetManager.Load();

            return SmartRoom.InitRoomIfNecessary(true, region);
        }


        /// <summary>
        /// Reverses JoinLobby: unloads NetManager, then clears the list.
        /// </summary>
        public static void ExitLobby() {
            NetManager.Unload();
            RoomList.Clear();
        }


        /// <summary>
        /// Calls SwitchLobbyRegion up to once per region. That method returns the new region's name
        /// on success and null on failure, so this returns the first region whose lobby was joined,
        /// or null after every attempt fails.
        /// </summary>
        public static string SwitchLobbyRegionSmart(int delta) {
            for (int i = NetManager.Regions.Keys.Count, attempt = 0; attempt < i; ++attempt) {
                string error = SwitchLobbyRegion(delta);
                if (error != null)
                    return error;
            }

            return null;
        }

        /// <summary>
        /// Leaves the current lobby, steps GameListRegion one key forward (delta &gt; 0) or back
        /// (otherwise) with wraparound, and joins the lobby there.
        /// </summary>
        private static string SwitchLobbyRegion(int delta) {
            ExitLobby();

            //Which source to draw from
            int index = 0;
            // Example with keys A, B, C and current region B: index 1 steps forward to C and back
            // to A, and back from A wraps to C. If the current region is not found, index is left
            // at the count, so a forward step gives 1 and a backward step gives count - 1.
            foreach (string region in NetManager.Regions.Keys) {
                if (TitleMainScreen.GameListRegion == region)
                    break;
                index++;
            }

            if (delta > 0) {
                index++;
                index %= NetManager.Regions.Keys.Count;
            }
            else {
                if (index == 0) {
                    index = NetManager.Regions.Keys.Count - 1;
                }
                else {
                    index--;
                }
            }

            string newRegion = NetManager.Regions.Keys.ToArray()[index];
            // GameListRegion is set before the join, so it advances even when the join fails, and
            // the next call steps on from the new value.
            TitleMainScreen.GameListRegion = newRegion;

            if (JoinLobby(newRegion) == null) {
                return newRegion;
            }

            return null;
        }

        #endregion
        #region Logic

        /// <summary>
        /// Polls until success, failure, a message raised through failHook, or the timeout, and
        /// returns null or the matching error string.
        /// </summary>
        public static string WaitForState(BoolDelegate successLogic, BoolDelegate failureLogic, ref StringInDelegate failHook, float timeOut = Def_TimeOut, int sleepMS = Def_SleepMS, string failureLogicString = ERROR_OPFAIL, VoidDelegate updateLogic = null) {
            float timePassed = 0;
            // Seconds become milliseconds, and timePassed adds only the sleeps. The defaults give
            // 10000 ms, about 625 polls of 16 ms each.
            timeOut *= 1000;


            bool processing = true;
            string error = null;

            // By default each poll services the current room's client.
            if (updateLogic == null)
                updateLogic = NetManager.Room.Client.Service;

            // failHook is passed by ref so that this handler attaches to the caller's static field
            // itself. Invoking that field during the wait stores the message and stops the loop;
            // removing the handler afterwards keeps handlers from piling up across waits.
            StringInDelegate tempFailHook = delegate(string s) { error = s; processing = false; };
            failHook += tempFailHook;
            while (processing) {
                System.Threading.Thread.Sleep(sleepMS);

                updateLogic();

                //Successful
                if (successLogic()) {
                    error = null;
                    break;
                }

                //Failed
                if (failureLogic()) {
                    error = failureLogicString;
                    break;
                }

                //Timed Out
                timePassed += sleepMS;
                if (timePassed > timeOut) {
                    error = ERROR_TIMEOUT;
                    break;
                }
            }

            failHook -= tempFailHook;

            return error;
        }

        #endregion

        #region RoomList

        /// <summary>
        /// Fills RoomList with numRooms made-up rooms drawn from networked, non-lobby missions.
        /// Each has 1 to MaxPlayers - 1 players, a valid random difficulty index and a time up to
        /// 120 minutes in the past.
        /// </summary>
        public static void GenerateRandomRoomList(int numRooms) {
            RoomList.Clear();


            //Only networked missions that are not lobbies
            List<Mission> missionList = MissionManager.GetFilteredList(delegate(Mission m) {
                return m.IsNetworked && m.NetData.PlayType != MultiplayerType.Lobby;
            });

            for (int i = 0; i < numRooms; i++) {
                Mission mission = missionList[ClientManager.Rand.Next(missionList.Count)];
                RoomList.Add(new SRoomInfo(i.ToString(), (byte) (ClientManager.Rand.Next(mission.NetData.MaxPlayers - 1) + 1), mission.NetData.MaxPlayers, true, true, mission.ID, ClientManager.Rand.Next(40, 300), ClientManager.Rand.Next(OptionsManager.DifficultySettings.Length), ExtensionsUtil.ConcatRandom("", 8), DateTime.UtcNow.AddMinutes(-ClientManager.Rand.NextDouble()*120)));
            }

            UpdateRoomList();
        }


        public static void RefreshRoomList() {
            PhotonRoomListToSRoomList(NetManager.Room.Client.RoomInfoList);
            UpdateRoomList();
        }

        /// <summary>
        /// A null list is treated as empty, and the room list is rebuilt and then reported.
        /// </summary>
        public static void PhotonRoomListToSRoomList(Dictionary<string, RoomInfo> photonList) {
            if (photonList == null)
                photonList = new Dictionary<string, RoomInfo>();
            RoomList.Clear();
            foreach (string key in photonList.Keys) {
                RoomList.Add(new SRoomInfo(photonList[key]));
            }
            UpdateRoomList();
        }

        private static void UpdateRoomList() {
            if (OnRoomListUpdated != null)
                OnRoomListUpdated(RoomList);
        }

        #endregion
        #region Unloading

        /// <summary>
        /// Clears the authenticate, join and create hooks, Null and the room-list listener.
        /// </summary>
        public static void Unload() {
            OnAuthenticateFail = OnJoinFail = OnCreateFail = Null = null;
            OnRoomListUpdated = null;
        }

        #endregion
    }
}
