using System.Collections.Generic;
using System.IO;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// Abstract class for which event actions are based off of
    /// </summary>
    public abstract class EventAction
    {
        /// <summary>
        /// Performs the action on this machine only; network packets reach it through
        /// ReadActivationPacket.
        /// </summary>
        public abstract void DoActionLocal();
        public abstract EventAction Clone();

        public virtual void Initialize() { }

        /// <summary>
        /// Should be called when the action is not needed anymore
        /// </summary>
        public virtual void Dispose() { }

        /// <summary>
        /// Returs if the event action should be removed from the EventActions List
        /// </summary>
        public virtual bool Update() { return true; }

        /// <summary>
        /// Write Packet used when the host is telling client to increase his event state
        /// </summary>
        public void WriteActivationPacket(BinaryWriter writer)
        {
            WriteActivationPacketWithoutHeader(writer);
        }

        /// <summary>
        /// Use to tell some event to become active on the other client
        /// </summary>
        public virtual void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            /* DO NOTHING BY DEFAULT */
        }

        /// <summary>
        /// Used to read a packet from either a host to clients or the other way around.
        /// </summary>
        /// Make sure to call DoActionLocal
        public virtual void ReadActivationPacket()
        {
            // Overrides must still call DoActionLocal, or the action never runs on the receiving
            // side.
            DoActionLocal();
        }

        /// <summary>
        /// Called after joining a game and when all OnJoinPackets have been read.  OnJoinActivations will automatically increment by 1 after calling
        /// this function.
        /// </summary>
        public virtual void FinishedOnJoinLogic() { }


        /// <summary>
        /// Used to aggregate Actions, useful for the last event before the boss... so that everyone can join it
        /// </summary>
        public virtual void AggregateActions(List<EventAction> actions)
        {
            // Composite actions can override this to flatten their children into the list.
            actions.Add(this);
        }

    }
}
