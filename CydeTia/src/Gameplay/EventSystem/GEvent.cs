/*
 * A game event: triggers that must fire, followed by actions to run. Every client updates triggers
 * each frame, but only the host checks whether enough have fired, counts down the delay, runs the
 * actions and writes an activation packet; other clients apply it in ReadActivation. When
 * NumActionsPerTrigger is nonzero, each activation runs the next slice of Actions, chosen by
 * ActivationCount. Progress packets let a joining client restore counts and replay finished logic.
 * Initialize must come before Update, because it resets counters and lets triggers set themselves
 * up; Dispose tears down and records the event's ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem
{
    public class GEvent
    {
        /// <summary>
        /// A static scratch writer shared by every event. Packets are measured by writing into it
        /// after clearing it.
        /// </summary>
        private static BinaryWriter SizeWriter = new BinaryWriter(new MemoryStream());

        public string Name;
        public EventTrigger[] Triggers;
        public EventAction[] Actions;
        /// <summary>
        /// 0 means every trigger must fire.
        /// </summary>
        public byte NumTriggersRequired;
        public byte NumTriggered;
        public short ID;
        public bool TriggerOnLoad;
        public byte ActivationCount;
        /// <summary>
        /// 0 means ReadyForRemoval never returns true.
        /// </summary>
        public byte MaxActivationCount;
        protected bool FinishedOnJoin;
        /// <summary>
        /// 0 runs every action on each activation. Otherwise, activation n runs actions
        /// n*NumActionsPerTrigger up to the next slice boundary.
        /// </summary>
        public byte NumActionsPerTrigger;

        public float TriggerDelay;
        /// <summary>
        /// Counted down only while the trigger requirement is met, and restored by ResetTriggers
        /// and Initialize.
        /// </summary>
        private float TriggerDelayRemaining;

        public GEvent() {}
        public GEvent(string name, byte numTriggersRequired, byte maxActivationCount, EventTrigger[] triggers, EventAction[] actions, byte numActionsPerTrigger, float triggerDelay)
        {
            Name = name;
            NumTriggersRequired = numTriggersRequired;
            MaxActivationCount = maxActivationCount;
            NumActionsPerTrigger = numActionsPerTrigger;
            TriggerDelay = triggerDelay;
            TriggerDelayRemaining = triggerDelay;
            Triggers = triggers;
            Actions = actions;
            // An event with no triggers is flagged TriggerOnLoad.
            TriggerOnLoad = Triggers.Length == 0;
            NumTriggered = 0;
            ActivationCount = 0;
            // IDs come from a global counter that wraps at 32767, so they stay within 0–32766.
            ID = EventManager.CurrentEventID;
            EventManager.CurrentEventID++;
            EventManager.CurrentEventID %= 32767;
        }

        /// <summary>
        /// A single trigger with no action slicing and no delay.
        /// </summary>
        public GEvent(string name, byte numTriggersRequired, byte maxActivationCount, EventTrigger trigger, params EventAction[] actions) :
            this(name, numTriggersRequired, maxActivationCount, new[] { trigger }, actions, 0, 0) { }

        public GEvent(string name, byte numTriggersRequired, byte maxActivationCount, EventAction action, params EventTrigger[] triggers) :
            this(name, numTriggersRequired, maxActivationCount, triggers, new[] { action }, 0, 0) { }

        /// <summary>
        /// No triggers, requirement 0 and one activation. Because 0 fired equals 0 triggers, the
        /// event fires on the host's first update.
        /// </summary>
        public GEvent(string name, params EventAction[] actions) :
            this(name, 0, 1, new EventTrigger[0], actions, 0, 0) { }

        public virtual bool Update()
        {
            //Run simulation logic on every client.
            for (int i = 0; i < Triggers.Length; i++)
            {
                // A trigger that has fired is not updated again until ResetTriggers.
                if (!Triggers[i].HasBeenTriggered)
                {
                    if (Triggers[i].Update())
                    {
                        Triggers[i].HasBeenTriggered = true;
                        NumTriggered++;    
                    }
                }
            }

            //Event host only.
            if (ClientManager.IsHost)
            {
                // For example, with 3 triggers, a requirement of 2 fires after any two have
                // triggered, while a requirement of 0 waits for all three.
                if (NumTriggersRequired != 0 ? NumTriggered >= NumTriggersRequired : NumTriggered == Triggers.Length)
                {
                    // Triggers stay marked as triggered, so the countdown continues every frame
                    // once the condition has been met.
                    TriggerDelayRemaining -= ClientManager.ElapsedGameTimeSeconds;
                    if (TriggerDelayRemaining <= 0)
                    {
                        //Simulation logic on host.
                        ActivateLocal();
                        // Returning true tells the caller to remove the event. Otherwise the
                        // triggers and the delay are reset so the event can fire again.
                        if (ReadyForRemoval())
                            return true;
                        else
                            ResetTriggers();
                    }
                }
            }

            return false;
        }

        public void ActivateLocal(bool writePacket = true)
        {
            int min, max;
            // The slice is chosen before ActivationCount is incremented. For example, with 6
            // actions at 2 per trigger, the first activation runs actions 0–1 and the second runs
            // 2–3.
            GetActionIndices(out min, out max, ActivationCount);
            for (int i = min; i < max; i++)
                Actions[i].DoActionLocal();
            
            // Writing after the actions have run lets the packet carry their results. Writing
            // before the increment keeps the packet's slice indices equal to those just run.
            WriteActivationPacket(writePacket);

            // Saturates at 255 instead of wrapping to 0.
            if (ActivationCount != byte.MaxValue)
                ActivationCount++;
            
            if (EventManager.OnEventActivated != null)
                EventManager.OnEventActivated(this);
        }

        /// <summary>
        /// For an event already finished when a client joins: this replays FinishedOnJoinLogic for
        /// every slice and sets FinishedOnJoin, which stops Dispose from raising OnEventFinished.
        /// </summary>
        public void FinishedOnJoinLogic()
        {
            FinishedOnJoin = true;
            DoFinishedActions(MaxActivationCount);
        }

        public void ResetTriggers()
        {
            NumTriggered = 0;
            TriggerDelayRemaining = TriggerDelay;
            for (int i = 0; i < Triggers.Length; i++)
                Triggers[i].Reset();
        }

        public bool ReadyForRemoval()
        {
            // For example, a maximum of 1 makes the event removable right after its first
            // activation.
            return MaxActivationCount != 0 && ActivationCount >= MaxActivationCount;
        }

        private void GetActionIndices(out int min, out int max, int activationCount)
        {
            min = 0;
            max = Actions.Length;
            if (NumActionsPerTrigger != 0)
            {
                // Initialize sets MaxActivationCount to the integer quotient of action count and
                // slice size. For example, 7 actions at 2 per trigger allow 3 activations,
                // covering indices 0–5.
                min = activationCount * NumActionsPerTrigger;
                max = min + NumActionsPerTrigger;
            }
        }

        private void DoFinishedActions(int activationCount)
        {
            // Slices are replayed in activation order, from 0 up to activationCount - 1.
            for (int i = 0; i < activationCount; i++)
            {
                int min, max;
                GetActionIndices(out min, out max, i);
                for (int j = min; j < max; j++)
                    Actions[j].FinishedOnJoinLogic();
            }
        }

        public void AggregateActions(List<EventAction> actions)
        {
            for (int i = 0; i < Actions.Length; i++)
                Actions[i].AggregateActions(actions);
        }

        public override string ToString()
        {
            string event_info = "Name: " + (Name != null ? Name + " (" + ID + ")" : ID.ToString()) + ", TriggersRequired: "
                                + NumTriggersRequired + ", MaxActivations: " + MaxActivationCount +
                                ", Activations: " + ActivationCount + ", FinishedOnJoin: " + FinishedOnJoin +
                                ", NumActionsPerTrigger: " + NumActionsPerTrigger + ", Trigger Delay: " + TriggerDelay;
            string triggers = "";
            string actions = "";
            if (Triggers.Length > 0)
            {
                triggers = "\n[Triggers]";
                for (int i = 0; i < Triggers.Length; i++)
                    triggers += "\n\t" + Triggers[i];
            }
            if (Actions.Length > 0)
            {
                actions = "\n[Actions]";
                for (int i = 0; i < Actions.Length; i++)
                    actions += "\n\t" + Actions[i];
            }
            return "------------------------------------------------------------------\n[GEvent] - " + event_info + triggers + actions + "\n------------------------------------------------------------------";
        }

        public void WriteProgress(BinaryWriter writer)
        {
            // The layout is the ActivationCount byte, a trigger count byte, then each trigger's
            // own progress data.
            writer.Write(ActivationCount);
            writer.Write((byte)Triggers.Length);
            for (int i = 0; i < Triggers.Length; i++)
                Triggers[i].WriteProgress(writer);
        }

        public void ReadProgress(BinaryReader reader)
        {
            ActivationCount = reader.ReadByte();
            // The trigger count is read and discarded, so the local Triggers array is expected to
            // match the writer's length.
            reader.ReadByte();
            for (int i = 0; i < Triggers.Length; i++)
                Triggers[i].ReadProgress(reader);
            // Catches a joining client up by running finished logic for every slice the host has
            // already activated.
            DoFinishedActions(ActivationCount);
        }

        public ushort ProgressPacketSize()
        {
            SizeWriter.Clear();
            for (int i = 0; i < Triggers.Length; i++)
                Triggers[i].WriteProgress(SizeWriter);
            // The extra 2 bytes account for the ActivationCount and trigger count bytes that
            // WriteProgress writes before the trigger data.
            return (ushort)(SizeWriter.BaseStream.Length + 2);
        }

        public void WriteActivationPacket(bool writePacket)
        {
            if (writePacket && (NetManager.ShouldWritePackets == 1))
            {
                // Written only when the caller asks for it and NetManager.ShouldWritePackets is 1.
                NetManager.Writer.Write((byte)PacketType.EventActivation);
                NetManager.Writer.Write(ID);
                int min, max;
                GetActionIndices(out min, out max, ActivationCount);
                // The size covers the min and max bytes plus each action's data.
                NetManager.Writer.Write(ActivationPacketSize(min, max));
                NetManager.Writer.Write((byte)min);
                NetManager.Writer.Write((byte)max);
                for (int i = min; i < max; i++)
                     Actions[i].WriteActivationPacket(NetManager.Writer);
            }
        }

        public void ReadActivation()
        {
            int min = NetManager.Reader.ReadByte();
            // The max index is capped at the local action count.
            int max = Math.Min((int)NetManager.Reader.ReadByte(), Actions.Length);
            for (int i = min; i < max; i++)
                Actions[i].ReadActivationPacket();

            // Receivers advance the count so their view of the next slice follows the host's.
            ActivationCount++;

            if (EventManager.OnEventActivated != null)
                EventManager.OnEventActivated(this);
        }

        public ushort ActivationPacketSize(int min, int max)
        {
            SizeWriter.Clear();
            for (int i = min; i < max; i++)
                 Actions[i].WriteActivationPacket(SizeWriter);
            return (ushort)(SizeWriter.BaseStream.Length + 2);
        }

        public void Initialize()
        {
            NumTriggered = 0;
            TriggerDelayRemaining = TriggerDelay;
            if (NumActionsPerTrigger != 0)
            {
                // The slice size is capped at the action count. For example, 3 per trigger with 2
                // actions becomes 2, giving one activation.
                NumActionsPerTrigger = Math.Min(NumActionsPerTrigger, (byte)Actions.Length);
                MaxActivationCount = (byte) (Actions.Length / NumActionsPerTrigger);   
            }
            for (int i = 0; i < Triggers.Length; i++)
                Triggers[i].Initialize();
            for (int i = 0; i < Actions.Length; i++)
                Actions[i].Initialize();
        }

        public void Dispose()
        {
            for (int i = 0; i < Triggers.Length; i++)
                Triggers[i].Dispose();
            for (int i = 0; i < Actions.Length; i++)
                Actions[i].Dispose();

            // Events finished on join were never seen finishing locally, so they do not raise
            // OnEventFinished.
            if (!FinishedOnJoin && EventManager.OnEventFinished != null)
                EventManager.OnEventFinished(this);

            // Guards against adding the same ID twice when an event is disposed more than once.
            if (!EventManager.FinishedEventIDs.Contains(ID))
                EventManager.FinishedEventIDs.Add(ID);
        }

        public virtual GEvent Clone()
        {
            EventTrigger[] triggers = new EventTrigger[Triggers.Length];
            EventAction[] actions = new EventAction[Actions.Length];

            for (int i = 0; i < Triggers.Length; i++)
                triggers[i] = Triggers[i].Clone();
            for (int i = 0; i < Actions.Length; i++)
                actions[i] = Actions[i].Clone();

            // The constructor still advances EventManager.CurrentEventID before the initializer
            // puts back the original's ID.
            return new GEvent(Name, NumTriggersRequired, MaxActivationCount, triggers, actions, NumActionsPerTrigger, TriggerDelay) { ID = ID };
        }
    }
}
