/*
 * Tracks a networked yes/no vote among room peers, records one ballot per peer id, and lets the
 * host decide the outcome and broadcast it. The constructor stamps the creation time and
 * subscribes to SmartRoom.PeerLeft, so Dispose must be called to unsubscribe. Ballots arrive
 * through CastVote or CheckAndCastVote, and each is followed by SmartEarlyEnd; Update ends the
 * vote on timeout. Both paths act only on the host and finish in End, which writes and sends the
 * result packet. WriteJoinData and ReadJoinData carry a running vote with its age and ballots to a
 * later joiner, and WriteData and ReadData fix the per-type payload both sides must agree on.
 */
namespace CydeTia.Networking.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using CydeTia.Gameplay;
    using CydeTia.Gameplay.Managers;
    using CydeTia.Gameplay.Missions;
    using CydeTia.Networking.Enums;
    using CydeTia.Networking.SmartClasses;

    public class Vote
    {
        #region Public Fields

        /// <summary>
        /// Boxed payload whose runtime type depends on Type: byte for Change_Difficulty, ushort for
        /// Change_Mission, int for Kick_Player and bool for Privacy. WriteData, GetMessage and
        /// CheckValidVote unbox it or compare it as exactly that type.
        /// </summary>
        public object Data;
        public VoteState EndState;
        public bool LocalVoteCasted;
        public VoteType Type;

        #endregion Public Fields

        #region Protected Fields

        /// <summary>
        /// Game-clock seconds when the vote began locally; ReadJoinData shifts it back by the age
        /// the sender reports.
        /// </summary>
        protected float CreationTime;
        /// <summary>
        /// Set by End; Update checks it first, so a concluded vote keeps reporting done.
        /// </summary>
        protected bool Ended;
        /// <summary>
        /// Maps peer id to ballot, with true meaning yes; the first ballot for an id is the one
        /// kept.
        /// </summary>
        protected Dictionary<int, bool> PeerVotes;

        #endregion Protected Fields

        #region Public Constructors

        public Vote(VoteType type, object data)
        {
            this.Type = type;
            this.Data = data;
            this.PeerVotes = new Dictionary<int, bool>();
            this.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
            SmartRoom.PeerLeft += this.OnPeerLeft;
        }

        #endregion Public Constructors

        #region Public Properties

        public virtual float Age { get { return ClientManager.TotalElapsedGameTimeSeconds - this.CreationTime; } }

        public virtual VoteClassType ClassType { get { return VoteClassType.Vote; } }

        /// <summary>
        /// Seconds before Update forces a result; subclasses may override it.
        /// </summary>
        public virtual float Lifetime { get { return 20; } }

        public byte NoVotes
        {
            get
            {
                byte no = 0;
                foreach (int p in this.PeerVotes.Keys)
                {
                    if (!this.PeerVotes[p])
                        no++;
                }
                return no;
            }
        }

        /// <summary>
        /// Divides by the room's peer count rather than by ballots cast, so peers who never vote
        /// weigh against both thresholds in SmartEarlyEnd. With no peers, the float division gives
        /// NaN or infinity.
        /// </summary>
        public float NoToPossibleRatio { get { return (float)this.NoVotes / this.TotalPossibleVotes; } }

        /// <summary>
        /// The byte cast wraps if the room holds more than 255 peers.
        /// </summary>
        public byte TotalPossibleVotes { get { return (byte)NetManager.Room.PeersByID.Count; } }

        public byte TotalVotes { get { return (byte)this.PeerVotes.Keys.Count; } }

        /// <summary>
        /// Strict majority of ballots cast, used on timeout: 3 yes against 3 no fails, and with no
        /// ballots 0 &gt; 0 is false, so the vote fails.
        /// </summary>
        public virtual bool VoteShouldPass { get { return this.YesVotes > this.NoVotes; } }

        public byte VotesLeft { get { return (byte)(this.TotalPossibleVotes - this.TotalVotes); } }

        public byte YesVotes
        {
            get
            {
                byte yes = 0;
                foreach (int p in this.PeerVotes.Keys)
                {
                    if (this.PeerVotes[p])
                        yes++;
                }
                return yes;
            }
        }

        /// <summary>
        /// Adds one to the denominator so that zero no votes cannot divide by zero: 3 yes and 1 no
        /// gives 1.5, and 2 yes and 0 no gives 2.
        /// </summary>
        public float YesToNoRatio { get { return (float)this.YesVotes / (this.NoVotes + 1); } }

        public float YesToPossibleRatio { get { return (float)this.YesVotes / this.TotalPossibleVotes; } }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A repeat ballot from the same id is ignored rather than changed, yet SmartEarlyEnd still
        /// runs on every call.
        /// </summary>
        public virtual void CastVote(int id, bool vote)
        {
            if (!this.PeerVotes.ContainsKey(id))
                this.PeerVotes.Add(id, vote);

            this.SmartEarlyEnd();
        }

        /// <summary>
        /// Equals on boxed values also requires matching runtime types, so a Change_Difficulty
        /// payload must be boxed as byte, not int, to match.
        /// </summary>
        public virtual bool CheckValidVote(VoteType type, object data)
        {
            return this.Type == type && this.Data.Equals(data);
        }

        public void CheckAndCastVote(VoteType type, object data, int id, bool vote)
        {
            if (this.CheckValidVote(type, data))
            {
                this.CastVote(id, vote);
            }
        }

        /// <summary>
        /// Detaches from the static PeerLeft event; until this is called, the event keeps a
        /// reference to this vote and OnPeerLeft keeps running.
        /// </summary>
        public void Dispose()
        {
            SmartRoom.PeerLeft -= this.OnPeerLeft;
        }

        /// <summary>
        /// Writes the packet type, state, vote type and payload, in that order, to the shared
        /// writer before sending to all peers, so a reader must consume the same sequence and read
        /// the payload with ReadData for that type. A passed Kick_Player or Change_Mission vote
        /// also sets the room's IsOpen to false.
        /// </summary>
        public virtual void End(VoteState state)
        {
            NetManager.RIOWriter.Write((byte)PacketType.Vote);
            NetManager.RIOWriter.Write((byte)state);
            NetManager.RIOWriter.Write((byte)this.Type);
            this.WriteData(NetManager.RIOWriter);
            this.Ended = true;
            NetManager.SendRIODataAll(0);

            if (state == VoteState.Passed && (this.Type == VoteType.Kick_Player || this.Type == VoteType.Change_Mission))
            {
                NetManager.Room.IsOpen = false;
            }
        }

        public string GetVoteString(VoteState state)
        {
            return GetMessage(this.Type, state, this.Data);
        }

        public bool PeerVotedYes(SmartPeer p)
        {
            return this.PeerVotes.ContainsKey(p.Id) && this.PeerVotes[p.Id];
        }

        /// <summary>
        /// Updates the vote, returns if vote has concluded.
        /// </summary>
        public bool Update()
        {
            // Only the host concludes votes; on any other peer this always returns false.
            if (ClientManager.IsHost)
            {
                if (this.Ended)
                    return true;

                // Example: with the default 20-second lifetime, the first Update after Age exceeds
                // 20 ends the vote using VoteShouldPass.
                if (this.Age > this.Lifetime)
                {
                    if (this.VoteShouldPass)
                        this.End(VoteState.Passed);
                    else
                        this.End(VoteState.Failed);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the class type, vote type, payload, age and ballots in the exact order
        /// ReadJoinData reads them; subclasses extend the ballot section through WriteProgress.
        /// </summary>
        public virtual void WriteJoinData(BinaryWriter writer)
        {
            writer.Write((byte)ClassType);
            writer.Write((byte)this.Type);
            this.WriteData(writer);
            writer.Write(this.Age);
            this.WriteProgress(writer);
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Builds the action phrase from the type and data, then adds a suffix from the state.
        /// Example: Privacy with true and Passed gives "Vote to make match [Public] has passed!",
        /// while Called appends the bound Vote Yes and Vote No inputs as a prompt. Kick_Player
        /// shows "N/A" when the id is no longer in the room.
        /// </summary>
        public static string GetMessage(VoteType type, VoteState state, object data)
        {
            string returnString = "Vote to ";

            switch (type)
            {
                case VoteType.Restart_Mission:
                    returnString += "restart mission";
                    break;
                case VoteType.Change_Difficulty:
                    returnString += "change difficulty to [" + OptionsManager.DifficultySettings[(byte)data] + "]";
                    break;
                case VoteType.Change_Mission:
                    returnString += "change mission to [" + MissionManager.Missions[(ushort)data].Name + "]";
                    break;
                case VoteType.Kick_Player:
                    returnString += "kick [" + (NetManager.Room.PeersByID.ContainsKey((int)data) ? NetManager.Room.PeersByID[(int)data].Gamertag : "N/A") + "] from the game";
                    break;
                case VoteType.Privacy:
                    returnString += "make match [" + ((bool)data ? "Public" : "Private") + "]";
                    break;
                case VoteType.StartMatch:
                    returnString += "start the match";
                    break;
            }

            switch (state)
            {
                case VoteState.Called:
                    returnString += "? (Yes [" + InputManager.GetMap("Vote Yes") + "] / No [" + InputManager.GetMap("Vote No") + "])";
                    break;
                case VoteState.Passed:
                    returnString += " has passed!";
                    break;
                case VoteState.Failed:
                    returnString += " has failed!";
                    break;
            }

            return returnString;
        }

        /// <summary>
        /// Restart_Mission and StartMatch carry no data, yet each still writes one true bool, so
        /// every type has a payload for ReadData to consume.
        /// </summary>
        public void WriteData(BinaryWriter writer)
        {
            switch (this.Type)
            {
                case VoteType.Restart_Mission:
                    writer.Write(true);
                    break;
                case VoteType.Change_Difficulty:
                    writer.Write((byte)this.Data);
                    break;
                case VoteType.Change_Mission:
                    writer.Write((ushort)this.Data);
                    break;
                case VoteType.Kick_Player:
                    writer.Write((int)this.Data);
                    break;
                case VoteType.Privacy:
                    writer.Write((bool)this.Data);
                    break;
                case VoteType.StartMatch:
                    writer.Write(true);
                    break;
            }
        }

        /// <summary>
        /// Reads from the global NetManager.Reader, so it must be called when the reader sits at a
        /// payload that WriteData wrote for the same type. An unlisted type reads nothing and
        /// returns null.
        /// </summary>
        public static object ReadData(VoteType type)
        {
            switch (type)
            {
                case VoteType.Restart_Mission:
                    return NetManager.Reader.ReadBoolean();
                case VoteType.Change_Difficulty:
                    return NetManager.Reader.ReadByte();
                case VoteType.Change_Mission:
                    return NetManager.Reader.ReadUInt16();
                case VoteType.Kick_Player:
                    return NetManager.Reader.ReadInt32();
                case VoteType.Privacy:
                    return NetManager.Reader.ReadBoolean();
                case VoteType.StartMatch:
                    return NetManager.Reader.ReadBoolean();
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the vote on a joining peer in the same field order that WriteJoinData uses; an
        /// OpenVote is created with an empty VoteType array.
        /// </summary>
        public static Vote ReadJoinData()
        {
            VoteClassType c = (VoteClassType)NetManager.Reader.ReadByte();
            VoteType type = (VoteType)NetManager.Reader.ReadByte();
            object data = ReadData(type);

            Vote v = null;

            switch (c)
            {
                case VoteClassType.Vote:
                    v = new Vote(type, data);
                    break;

                case VoteClassType.OpenVote:
                    v = new OpenVote(type, data, new VoteType[0]);
                    break;
            }

            float age = NetManager.Reader.ReadSingle();
            // Backdating CreationTime makes the local Age continue from the sender's: if the
            // sender reports 7 s and the local clock reads 100, CreationTime becomes 93 and Age
            // reads 7.
            v.CreationTime -= age;

            // Ballots are replayed through CastVote, whose SmartEarlyEnd acts only when
            // ClientManager.IsHost.
            v.ReadProgress();
            return v;
        }

        /// <summary>
        /// Drops the leaver's ballot and re-evaluates, since both the ballot counts and the room's
        /// peer count may have changed.
        /// </summary>
        public void OnPeerLeft(SmartPeer p)
        {
            this.RemoveVote(p.Id);
            this.SmartEarlyEnd();
        }

        public virtual void RemoveVote(int id)
        {
            if (this.PeerVotes.ContainsKey(id))
                this.PeerVotes.Remove(id);
        }

        protected virtual void ReadProgress()
        {
            byte numVotes = NetManager.Reader.ReadByte();
            for (int i = 0; i < numVotes; ++i)
            {
                this.CastVote(NetManager.Reader.ReadInt32(), NetManager.Reader.ReadBoolean());
            }
        }

        /// <summary>
        /// Yes needs a strict majority of all room peers, while no ends the vote at exactly half.
        /// Example with 4 peers: 3 yes gives 0.75 and passes, 2 no gives 0.5 and fails, and 2 yes
        /// alone gives 0.5 and leaves the vote open.
        /// </summary>
        protected virtual void SmartEarlyEnd()
        {
            if (ClientManager.IsHost)
            {
                if (this.YesToPossibleRatio > .5f)
                    this.End(VoteState.Passed);
                else if (this.NoToPossibleRatio >= .5f)
                    this.End(VoteState.Failed);
            }
        }

        /// <summary>
        /// Writes the ballot count as one byte, then an int id and a bool for each ballot, the
        /// layout that ReadProgress replays.
        /// </summary>
        protected virtual void WriteProgress(BinaryWriter writer)
        {
            writer.Write((byte)this.PeerVotes.Keys.Count);
            foreach (int key in this.PeerVotes.Keys)
            {
                writer.Write(key);
                writer.Write(this.PeerVotes[key]);
            }
        }

        #endregion Protected Methods
    }
}
