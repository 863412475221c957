/*
 * Runs a vote in which each peer picks one (VoteType, data) option from a fixed set of allowed
 * types. Tallies are kept per type and per data value. CheckValidVote stores the candidate pick in
 * the base Type and Data fields, and CastVote then tallies whatever pair those fields hold, so the
 * two must be called in that order. The host ends the vote early once the leader can no longer be
 * overtaken. End picks the most-voted option, breaking ties at random and falling back to the
 * failsafe option when there are no votes. WriteProgress and ReadProgress carry the tallies and
 * each peer's choice to joining clients in matching byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using CydeTia.Graphics;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Networking.Enums;

namespace CydeTia.Networking.Helpers
{
    /// <summary>
    /// Records one peer's pick so that RemoveVote can later decrement the exact tally it added to.
    /// </summary>
    internal class VoteData
    {
        public VoteType Type;
        public object Data;

        public VoteData(VoteType type,object data)
        {
            Type = type;
            Data = data;
        }
    }

    /// <summary>
    /// An instance of the Vote class that allows multiple simultaneous options.
    /// (Useful for level changing, which has a student and faction, for example.
    /// </summary>
    public class OpenVote : Vote
    {
        protected VoteType FailSafeType;
        protected object FailSafeData;
        /// <summary>
        /// Tallies are bytes, so each option counts at most 255 votes.
        /// </summary>
        protected Dictionary<VoteType, Dictionary<object,byte>> Votes;
        internal Dictionary<int, VoteData> PeerChoices;
        protected VoteType[] ValidVoteTypes;

        /// <summary>
        /// The vote always lasts 60 seconds. Age is measured from the CreationTime set in the
        /// constructor.
        /// </summary>
        public override float Lifetime { get { return 60; } }
        public override float Age { get { return ClientManager.TotalGameTimeSeconds - CreationTime; } }

        public override bool VoteShouldPass {get{ return true;}}

        public override CydeTia.Networking.Enums.VoteClassType ClassType
        {
            get { return VoteClassType.OpenVote; }
        }

        public OpenVote(VoteType failsafeType, object failsafeData, params VoteType[] validVoteTypes) : base(failsafeType, failsafeData)
        {
            Votes = new Dictionary<VoteType, Dictionary<object, byte>>();
            PeerChoices = new Dictionary<int, VoteData>();
            FailSafeType = failsafeType;
            FailSafeData = failsafeData;
            ValidVoteTypes = validVoteTypes;
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Besides validating, this sets Type and Data as the pending pick, even when the type is
        /// rejected.
        /// </summary>
        public override bool CheckValidVote(VoteType type, object data)
        {
            Type = type;
            Data = data;
            return(ValidVoteTypes.Contains(type));
        }

        public override void CastVote(int id, bool vote)
        {
            // Only a peer's first cast is counted. Later casts from the same id are ignored until
            // RemoveVote clears it.
            if (PeerVotes.ContainsKey(id))
            {
                return;
            }
            PeerVotes.Add(id, true);
            if (!Votes.ContainsKey(Type))
            {
                Votes.Add(Type, new Dictionary<object, byte>());
            }
            if (!Votes[Type].ContainsKey(Data))
            {
                Votes[Type].Add(Data, 0);
            }
            Votes[Type][Data] += 1;
            PeerChoices.Add(id, new VoteData(Type, Data));
            SmartEarlyEnd();
        }

        /// <summary>
        /// The peer's option tally drops by one, but the entry is kept even at zero, so it still
        /// appears in WriteProgress.
        /// </summary>
        public override void RemoveVote(int id)
        {
            base.RemoveVote(id);
            if (PeerChoices.ContainsKey(id))
            {
                if (Votes.ContainsKey(PeerChoices[id].Type) && Votes[PeerChoices[id].Type].ContainsKey(PeerChoices[id].Data))
                {
                    Votes[PeerChoices[id].Type][PeerChoices[id].Data] -= 1;
                }
                PeerChoices.Remove(id);
            }
        }

        public override void End(VoteState state)
        {
            // The winner is chosen into Type and Data before the base End runs, so the base class
            // sees the final choice.
            DoTieBreakerLogic();
            base.End(state);
        }

        protected override void SmartEarlyEnd()
        {
            if (ClientManager.IsHost)
            {
                byte highVal = 0;
                byte highVal2 = 0;
                byte totalVotes = 0;
                byte votesLeft = VotesLeft;
                // No remaining voters means the tally is final, so the vote passes at once.
                if(votesLeft == 0)
                {
                    End(VoteState.Passed);
                    return;
                }
                // This tracks the top two tallies across all options. An option that only ties the
                // leader raises highVal2 to match, so a tie gives a gap of 0.
                foreach (VoteType type in Votes.Keys)
                {
                    foreach (object cmd in Votes[type].Keys)
                    {
                        totalVotes = Votes[type][cmd];
                        if (totalVotes > highVal)
                        {
                            highVal2 = highVal;
                            highVal = totalVotes;
                        }
                        else if (totalVotes > highVal2)
                        {
                            highVal2 = totalVotes;
                        }
                    }
                }
                // The vote ends early only when the leader's margin exceeds the votes still
                // outstanding. For example, tallies of 5 and 2 with 2 votes left give a gap of 3 >
                // 2, so it ends; with 3 votes left it continues.
                if (highVal - highVal2 > votesLeft)
                {
                    End(VoteState.Passed);
                }
            }
        }

        private void DoTieBreakerLogic()
        {
            byte totalVotes = 0;
            byte highestVotes = 0;
            foreach (VoteType type in Votes.Keys)
            {
                foreach (object cmd in Votes[type].Keys)
                {
                    totalVotes = Votes[type][cmd];
                    if (totalVotes > highestVotes)
                    {
                        highestVotes = totalVotes;
                    }
                }
            }
            // When no option holds a vote, including after every vote has been removed, the
            // failsafe option wins.
            if (highestVotes == 0)
            {
                Type = FailSafeType;
                Data = FailSafeData;
                return;
            }
            List<VoteType> typesCopy = new List<VoteType>();
            List<object> dataCopy = new List<object>();
            foreach (VoteType type in Votes.Keys)
            {
                foreach (object cmd in Votes[type].Keys)
                {
                    if (Votes[type][cmd] == highestVotes)
                    {
                        typesCopy.Add(type);
                        dataCopy.Add(cmd);
                    }
                }
            }

            // All options sharing the top tally are equally likely; a single leader is picked with
            // certainty.
            int highIndex = ClientManager.Rand.Next(typesCopy.Count);
            Type = typesCopy[highIndex];
            Data = dataCopy[highIndex];
        }



        public override void WriteJoinData(System.IO.BinaryWriter writer)
        {
            // Joining peers receive the failsafe option as the base vote data, not whatever pick
            // was last staged in Type and Data.
            Type = FailSafeType;
            Data = FailSafeData;
            base.WriteJoinData(writer);
        }

        /// <summary>
        /// The layout is: the allowed types; then for each type its option count and, per option,
        /// the serialized data and a tally byte; then each peer id as an int, its type byte and its
        /// data. Type and Data are overwritten for every entry, so afterwards they hold the last
        /// written pair.
        /// </summary>
        protected override void WriteProgress(System.IO.BinaryWriter writer)
        {
            writer.Write((byte)ValidVoteTypes.Length);
            for (int i = 0; i < ValidVoteTypes.Length; ++i)
            {
                writer.Write((byte)ValidVoteTypes[i]);
            }
            writer.Write((byte)Votes.Keys.Count);
            foreach (VoteType type in Votes.Keys)
            {
                writer.Write((byte)type);
                writer.Write((byte)Votes[type].Keys.Count);
                foreach (object data in Votes[type].Keys)
                {
                    Type = type;
                    Data = data;
                    WriteData(writer);
                    writer.Write(Votes[type][data]);
                }
            }
            writer.Write((byte)PeerChoices.Keys.Count);
            foreach (int id in PeerChoices.Keys)
            {
                writer.Write((int)id);
                writer.Write((byte)PeerChoices[id].Type);
                Type = PeerChoices[id].Type;
                Data = PeerChoices[id].Data;
                WriteData(writer);
            }
        }

        /// <summary>
        /// This reads fields in exactly the order WriteProgress writes them, and each data value is
        /// decoded using the type read just before it.
        /// </summary>
        protected override void ReadProgress()
        {
            ValidVoteTypes = new VoteType[NetManager.Reader.ReadByte()];
            for (int i = 0; i < ValidVoteTypes.Length; ++i)
            {
                ValidVoteTypes[i] = (VoteType)NetManager.Reader.ReadByte();
            }
            byte votesCount = NetManager.Reader.ReadByte();
            for (int i = 0; i < votesCount; ++i)
            {
                VoteType type = (VoteType)NetManager.Reader.ReadByte();
                byte cmdCount = NetManager.Reader.ReadByte();
                for (int j = 0; j < cmdCount; ++j)
                {
                    object data = Vote.ReadData(type);
                    byte totalVoteCount = NetManager.Reader.ReadByte();
                    // The tally is restored with the count read just before.
                    if (!Votes.ContainsKey(type))
                    {
                        Votes.Add(type, new Dictionary<object, byte>());
                    }
                    Votes[type][data] = totalVoteCount;
                }
            }
            byte peersTotal = NetManager.Reader.ReadByte();
            for (int i = 0; i < peersTotal; ++i)
            {
                int id = NetManager.Reader.ReadInt32();
                VoteType type = (VoteType)NetManager.Reader.ReadByte();
                object data = Vote.ReadData(type);
                PeerChoices[id] = new VoteData(type, data);
                // Each restored choice also marks the peer as having voted, so a repeat CastVote
                // from that peer is ignored.
                if (!PeerVotes.ContainsKey(id))
                {
                    PeerVotes.Add(id, true);
                }
            }
        }
    }
}
