/*
 * Event action that runs one of two child actions depending on a condition. The condition is
 * evaluated only in DoActionLocal, and its result is kept in Flag. Flag is written ahead of the
 * chosen branch's packet, so a reader takes the same branch without evaluating the condition.
 * Initialization, updates, disposal and aggregation always reach both branches.
 */
using System.Collections.Generic;
using System.IO;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ABranch: EventAction
    {
        public BoolDelegate Condition;
        public EventAction IfLogic;
        public EventAction ElseLogic;

        /// <summary>
        /// Result of the last condition check; it decides which branch is serialized.
        /// </summary>
        private bool Flag;

        public ABranch(BoolDelegate condition, EventAction ifLogic, EventAction elseLogic)
        {
            Condition = condition;
            IfLogic = ifLogic;
            ElseLogic = elseLogic;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Resetting Flag makes a reused branch start from the else side until the condition is
            // checked again.
            Flag = false;
            IfLogic.Initialize();
            ElseLogic.Initialize();
        }

        public override void Dispose()
        {
            base.Dispose();

            IfLogic.Dispose();
            ElseLogic.Dispose();
        }

        /// <summary>
        /// Both branches are updated whichever one ran, and this action always returns false.
        /// </summary>
        public override bool Update()
        {
            IfLogic.Update();
            ElseLogic.Update();
            return false;
        }

        public override void DoActionLocal()
        {
            Flag = Condition();
            if (Flag)
            {
                IfLogic.DoActionLocal();
                return;
            }
            ElseLogic.DoActionLocal();
        }

        /// <summary>
        /// The boolean has to come first because ReadActivationPacket reads it to know which
        /// branch's data follows.
        /// </summary>
        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            writer.Write(Flag);
            if (Flag)
            {
                IfLogic.WriteActivationPacketWithoutHeader(writer);
                return;
            }
            ElseLogic.WriteActivationPacketWithoutHeader(writer);
        }

        public override void ReadActivationPacket()
        {
            Flag = NetManager.Reader.ReadBoolean();
            if (Flag)
            {
                IfLogic.ReadActivationPacket();
                return;
            }
            ElseLogic.ReadActivationPacket();
        }

        /// <summary>
        /// The clone shares the condition delegate but gets its own copies of both branches.
        /// </summary>
        public override EventAction Clone()
        {
            return new ABranch(Condition, IfLogic.Clone(), ElseLogic.Clone());
        }

        public override void AggregateActions(List<EventAction> actions)
        {
            base.AggregateActions(actions);
            IfLogic.AggregateActions(actions);
            ElseLogic.AggregateActions(actions);
        }

        public override string ToString()
        {
            string val = "[ABranch]";
            val += "\n\t\t[If] -" + IfLogic;
            val += "\n\t\t[Else] -" + ElseLogic;
            return val;
        }
    }
}
