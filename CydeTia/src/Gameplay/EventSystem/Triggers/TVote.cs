/*
 * Completes when NetManager reports a finished vote of the given type and end state. If Data is
 * set, the vote's data must also be equal.
 */
using CydeTia.Networking;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TVote : EventTrigger
    {
        public VoteType Type;
        public VoteState EndState;
        /// <summary>
        /// Null matches votes with any data.
        /// </summary>
        public object Data;

        public TVote(VoteType type, VoteState endState, object data = null)
        {
            Type = type;
            EndState = endState;
            Data = data;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Dispose removes this handler, so the two calls must stay paired.
            NetManager.VoteFinished += VoteFinished;
        }

        public override void Dispose()
        {
            base.Dispose();

            NetManager.VoteFinished -= VoteFinished;
        }

        void VoteFinished(Vote v)
        {
            if (v.Type == Type && v.EndState == EndState)
            {
                // Equals is called on the stored object, so boxed values compare by value: a
                // stored 5 matches a vote data of 5.
                if (Data == null || Data.Equals(v.Data))
                {
                    Progress = 1f;
                }
            }
        }

        public override EventTrigger Clone()
        {
            return new TVote(Type, EndState, Data);
        }

        public override string ToString()
        {
            return "[TVote] - Type: " + Type + ", EndState: " + EndState + ", Data: " + 
                (Data != null ? Data.ToString() : "N/A");
        }
    }
}
