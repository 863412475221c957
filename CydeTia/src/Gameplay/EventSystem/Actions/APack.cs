/*
 * Bundles several event actions into one and passes every lifecycle, packet and local-action call
 * to each child in array order. The activation packet is the children's payloads written back to
 * back, so reading them back depends on the same children in the same order. Clone copies each
 * child. AggregateActions walks the tree, so nested packs land in one list.
 */
using System.Collections.Generic;
using System.IO;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class APack : EventAction
    {
        public EventAction[] Actions;

        public APack(params EventAction[] actions)
        {
            Actions = actions;
        }

        public override void Initialize()
        {
            for (int i = 0; i < Actions.Length; i++)
            {
                Actions[i].Initialize();
            }
        }

        public override void Dispose()
        {
            for (int i = 0; i < Actions.Length; i++)
            {
                Actions[i].Dispose();
            }
        }

        public override bool Update()
        {
            for (int i = 0; i < Actions.Length; i++)
            {
                Actions[i].Update();
            }

            // Each child's Update result is dropped, and the pack itself returns false whatever
            // the children return.
            return false;
        }

        public override void DoActionLocal()
        {
            for (int i = 0; i < Actions.Length; i++)
            {
                Actions[i].DoActionLocal();
            }
        }

        /// <summary>
        /// No count or length comes before each child's data, so the children must match
        /// ReadActivationPacket child for child.
        /// </summary>
        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            for (int i = 0; i < Actions.Length; i++)
            {
                Actions[i].WriteActivationPacketWithoutHeader(writer);
            }
        }

        public override void ReadActivationPacket()
        {
            for (int i = 0; i < Actions.Length; i++)
            {
                Actions[i].ReadActivationPacket();
            }
        }

        public override EventAction Clone()
        {
            // Each child is cloned too, so the new pack shares no child instances with this one.
            EventAction[] clones = new EventAction[Actions.Length];
            for (int i = 0; i < clones.Length; i++)
            {
                clones[i] = Actions[i].Clone();
            }

            return new APack(clones);
        }

        public override void AggregateActions(List<EventAction> actions)
        {
            // The base handling for this pack runs before the children add their actions to the
            // same list.
            base.AggregateActions(actions);
            for (int i = 0; i < Actions.Length; i++)
            {
                Actions[i].AggregateActions(actions);
            }
        }

        public override string ToString()
        {
            return CommonToString("[ARand]");
        }

        /// <summary>
        /// Protected so a subclass can supply its own header around the same child listing.
        /// </summary>
        protected string CommonToString(string header)
        {
            string output = header;
            for (int i = 0; i < Actions.Length; i++)
            {
                // Each child goes on its own line after a tab pair and a tilde; two children give
                // the header plus two such lines.
                output += "\n\t\t~" + Actions[i].ToString();
            }

            return output;
        }
    }
}
