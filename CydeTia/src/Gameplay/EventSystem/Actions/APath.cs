/*
 * Event action that registers a waypoint path for the given factions under an optional name. With
 * no AttachTo, one static Path is added. Otherwise AttachTo is resolved and one DynamicPath is
 * added for each resolved entity, all sharing the same waypoints and name. FinishedOnJoinLogic
 * repeats the same registration.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class APath : EventAction
    {
        public Waypoint[][] Waypoints;
        public float Priority;
        public float Hostility;
        public FactionType[] Factions;
        public bool Loop;
        public string Name;
        public ETargets AttachTo;

        /// <summary>
        /// Leaves Name and AttachTo null, so paths built this way are static and unnamed.
        /// </summary>
        public APath(FactionType[] factions, float priority, float hostility, float radius, bool loop, params Vector2[] positions)
        {
            Factions = factions;
            Priority = priority;
            Hostility = hostility;
            Loop = loop;
            Waypoints = new Waypoint[positions.Length][];
            for (short i = 0; i < Waypoints.Length; i++)
            {
                // Each position becomes its own one-waypoint group indexed by its order, with the
                // shared radius.
                Waypoints[i] = new Waypoint[] { new Waypoint(positions[i], radius, i, 0) };
            }
        }

        /// <summary>
        /// Used by Clone, which passes the same Waypoints array rather than a copy.
        /// </summary>
        private APath(FactionType[] factions, float priority, float hostility, bool loop, string name, Waypoint[][] wps, ETargets attachTo)
        {
            Factions = factions;
            Priority = priority;
            Hostility = hostility;
            Waypoints = wps;
            Loop = loop;
            Name = name;
            AttachTo = attachTo;
        }

        public override void DoActionLocal()
        {
            if (AttachTo == null)
            {
                ClientManager.AddPath(new Path(Factions, Priority, Hostility, Loop, Waypoints), Name, true);
            }
            else
            {
                AttachTo.GetTargets(true);
                for (int i = 0; i < AttachTo.TargetUIDs.Count; i++)
                {
                    ClientManager.AddPath(new DynamicPath(ClientManager.EByID[AttachTo.TargetUIDs[i]], Factions, Priority, Hostility, Loop, Waypoints), Name, true);
                }
            }
        }

        public override void FinishedOnJoinLogic()
        {
            DoActionLocal();
        }

        public override EventAction Clone()
        {
            return new APath(Factions, Priority, Hostility, Loop, Name, Waypoints, AttachTo);
        }

        public override string ToString()
        {
            return "[APath] - Factions: " + CollectionUtil.SmartToString(Factions) + ", AttachTo: " + ETargets.ToString(AttachTo) + ", Name: "
                + ((Name == null) ? "N/A" : Name) + ", Priority: " + Priority + ", Hostility: " + Hostility;
        }
    }
}
