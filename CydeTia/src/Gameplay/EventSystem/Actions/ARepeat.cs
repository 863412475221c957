/*
 * Runs an inner action several times on one activation. The count comes from a delegate and is
 * kept so the packet can carry it. The packet holds the count followed by one inner payload per
 * run, and reading replays the same layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ARepeat : EventAction
    {
        public FloatDelegate ActivationTimes;
        public EventAction Action;
        /// <summary>
        /// Holds the count from the last DoActionLocal or ReadActivationPacket so the write and
        /// read loops use the same number.
        /// </summary>
        ushort RepeatCount;

        public ARepeat(FloatDelegate activationTimes, EventAction action)
        {
            ActivationTimes = activationTimes;
            Action = action;
        }

        public override void Initialize()
        {
            base.Initialize();
            Action.Initialize();
        }

        public override void Dispose()
        {
            base.Dispose();
            Action.Dispose();
        }

        public override bool Update()
        {
            // The inner action's Update result is ignored; this action returns false.
            Action.Update();
            return false;
        }

        public override void DoActionLocal()
        {
            // The delegate's result is clamped to 0..65535 before the cast, so -3 gives no runs
            // and 70000 gives 65535.
            RepeatCount = (ushort)Math.Min(ushort.MaxValue, Math.Max(0, ActivationTimes()));
            for (ushort i = 0; i < RepeatCount; i++)
            {
                //Perform the desired action
                Action.DoActionLocal();

                // The inner action is re-initialized between runs but not after the last one; with
                // three runs the order is run, init, run, init, run.
                if (i != RepeatCount - 1)
                    Action.Initialize();
            }
        }

        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            // Count first, then one payload per run, in the same order ReadActivationPacket
            // consumes them.
            writer.Write(RepeatCount);
            for (int i = 0; i < RepeatCount; i++)
            {
                Action.WriteActivationPacketWithoutHeader(writer);
            }
        }

        public override void ReadActivationPacket()
        {
            // The count read from the shared reader replaces any local value and sets how many
            // inner payloads follow.
            RepeatCount = NetManager.Reader.ReadUInt16();
            for (int i = 0; i < RepeatCount; i++)
            {
                Action.ReadActivationPacket();
            }
        }

        public override EventAction Clone()
        {
            // The delegate is shared with the copy; only the inner action is cloned.
            return new ARepeat(ActivationTimes, Action.Clone());
        }

        public override void AggregateActions(List<EventAction> actions)
        {
            base.AggregateActions(actions);
            Action.AggregateActions(actions);
        }

        public override string ToString()
        {
            return "[ARepeat] - " + Action.ToString();
        }
    }
}
