namespace CydeTia.Gameplay.EventSystem.Actions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Actions that are targtable are always synched by their targets
    /// since not every client may have the same entities in the world due to
    /// darkness, region locking of settlement, settlement of region, etc.
    /// </summary>
    public abstract class TargetableAction : EventAction
    {
        /// <summary>
        /// Seconds a remote activation waits for missing entities before Update gives up on them.
        /// </summary>
        public const float PendingLifetime = 7.5f;

        public ETargets Targets;
        private bool _ForceSynch;

        /// <summary>
        /// Targeted actions that were executed remotely but have not executed locally
        /// because the instance has not yet been created.  An example of why this might
        /// happen is if an AI enters the event's existing region of existence during completion
        /// of the event on the host but not before the completion is processed on the client.
        /// </summary>

        public List<ushort> PendingActivationUIDs;
        public float TimeOfActivationPacket;

        /// <summary>
        /// Setting this to false will ensure that the targeted action is ONLY EXECUTED LOCALLY.
        /// Use this if you are telling actions to have slightly different results on each
        /// Instance.  Otherwise leave this as true to ensure synched results.
        /// </summary>
        public bool ForceSynch
        {
            get { return _ForceSynch; }
            set
            {
                _ForceSynch = value;

                // The pending list is created only when synching is turned on, so Update and
                // ReadActivationPacket rely on ForceSynch having been set true.
                if (value && PendingActivationUIDs == null)
                    PendingActivationUIDs = new List<ushort>();
            }
        }

        public TargetableAction()
            : base()
        {

        }

        public TargetableAction(ETargets targets)
            : base()
        {
            Targets = targets;
        }

        public override bool Update()
        {
            // Walks backwards so RemoveAt does not skip the next pending UID.
            for (int i = PendingActivationUIDs.Count - 1; i >= 0; i--)
            {
                if (ClientManager.EByID.Keys.Contains(PendingActivationUIDs[i]))
                {
                    DoActionRemote(PendingActivationUIDs[i]);
                    PendingActivationUIDs.RemoveAt(i);
                }
            }

            // Finished when every pending UID ran, or after 7.5 s since the packet; leftover UIDs
            // are then simply never acted on.
            return PendingActivationUIDs.Count == 0 ||
                ClientManager.TotalElapsedGameTimeSeconds - TimeOfActivationPacket > PendingLifetime;
        }

        /// <summary>
        /// When using the event trigger architecture exclusively, the targets
        /// are the triggerers.
        /// </summary>
        public virtual void DoActionRemote(ushort uid)
        {

        }

        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            if (ForceSynch)
            {
                // Only the host-side target list is sent, so every client acts on the same UIDs
                // even if its own target search would differ.
                Targets.WriteTargets(writer);
            }
        }

        public override void ReadActivationPacket()
        {
            if (ForceSynch)
            {
                // Stamped before resolving targets so the pending lifetime counts from packet
                // arrival.
                TimeOfActivationPacket = ClientManager.TotalElapsedGameTimeSeconds;

                Targets.ReadTargets();

                for (int i = 0; i < Targets.TargetUIDs.Count; i++)
                {
                    if (ClientManager.EByID.Keys.Contains(Targets.TargetUIDs[i]))
                    {
                        DoActionRemote(Targets.TargetUIDs[i]);
                    }
                    else
                    {
                        // Entities not yet created here are retried from Update instead of being
                        // dropped.
                        PendingActivationUIDs.Add(Targets.TargetUIDs[i]);
                    }
                }

                if (PendingActivationUIDs.Count > 0)
                {
                    // Registered for updates only when something is pending, otherwise the action
                    // is already complete.
                    EventManager.UpdatingActions.Add(this);
                }
            }
            else
            {
                // Without synching each client resolves its own targets locally.
                DoActionLocal();
            }
        }

        /// <summary>
        /// How long has it been since we sent the packet that was asking for action.
        /// </summary>
        public float GetPendingDelay()
        {
            return ClientManager.TotalElapsedGameTimeSeconds - TimeOfActivationPacket;
        }
    }
}
