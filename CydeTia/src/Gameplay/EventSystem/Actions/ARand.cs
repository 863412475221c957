/*
 * Runs one randomly chosen child action per activation and sends the chosen index over the
 * network, so receivers can run the same child. Initialize, Dispose and Update go to every child
 * whether chosen or not. Update always returns false, whatever the children return. ActionIndex
 * links DoActionLocal to WriteActivationPacketWithoutHeader, so writing must follow the local run.
 */
using System.Collections.Generic;
using System.IO;
using CydeTia.Gameplay.Missions;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ARand : EventAction
    {
        //  Public Members - - - - - - - - - - - -
        public EventAction[] Actions;

        //  Constructors - - - - - - - - - - - - - 
        public ARand(params EventAction[] actions)
        {
            Actions = actions;
        }

        public override void Initialize()
        {
            for (int i = 0; i < Actions.Length; i++)
                Actions[i].Initialize();
        }

        public override void Dispose()
        {
            for (int i = 0; i < Actions.Length; i++)
                Actions[i].Dispose();
        }

        public override bool Update()
        {
            for (int i = 0; i < Actions.Length; i++)
                Actions[i].Update();
            return false;
        }

        protected byte ActionIndex;
        public override void DoActionLocal()
        {
            // Rand.Next(n) gives 0 to n − 1; with 3 actions the index is 0, 1 or 2.
            ActionIndex = (byte)MissionManager.Rand.Next(Actions.Length);
            Actions[ActionIndex].DoActionLocal();
        }

        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            writer.Write(ActionIndex);
            Actions[ActionIndex].WriteActivationPacketWithoutHeader(writer);
        }

        public override void ReadActivationPacket()
        {
            ActionIndex = ((BinaryReader)NetManager.Reader).ReadByte();
            // An out-of-range index stops here, and the child's payload is not read.
            if (ActionIndex >= Actions.Length)
                return;
            Actions[ActionIndex].ReadActivationPacket();
        }

        public override EventAction Clone()
        {
            // Each child is cloned, so the copy shares no action instances with this one.
            EventAction[] actions = new EventAction[Actions.Length];
            for (int i = 0; i < actions.Length; i++)
                actions[i] = Actions[i].Clone();
            return new ARand(actions);
        }

        public override void AggregateActions(List<EventAction> actions)
        {
            // Adds this action first, then each child's own aggregation, recursing through nested
            // actions.
            base.AggregateActions(actions);
            for (int i = 0; i < Actions.Length; i++)
                Actions[i].AggregateActions(actions);
        }

        public override string ToString()
        {
            return CommonToString("[ARand]");
        }

        protected string CommonToString(string header)
        {
            string s = header;
            for (int i = 0; i < Actions.Length; i++)
                s += "\n\t\t~" + Actions[i].ToString();
            return s;
        }
    }
}
