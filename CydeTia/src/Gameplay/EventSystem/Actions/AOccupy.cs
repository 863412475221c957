/*
 * Event action that marks level space as occupied within the current mission's boundaries, either
 * around each targeted entity or over one fixed rectangle.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Missions;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AOccupy : EventAction
    {
        public ETargets          Targets;
        public RectangleF Rect;
        public AOccupy(ETargets targets) { Targets = targets;}
        public AOccupy(RectangleF rect) { Rect = rect; }
        public override void DoActionLocal()
        {
            // Targets takes precedence over the rectangle. The rectangle is used only when the
            // action was built with the rectangle constructor, where Targets stays null.
            if (Targets != null)
            {
                // Refreshes TargetUIDs before the loop; each entity occupies a circle with its
                // bounding-sphere radius at its 2D position.
                Targets.GetTargets(true);
                foreach (ushort UID in Targets.TargetUIDs)
                {
                    Entity e = ClientManager.EByID[UID];
                    Level.Occupy(MissionManager.CurrentMission.Boundaries, e.Position2D, e.BoundingSphere.Radius);
                }
            }
            else
            {
                Level.Occupy(MissionManager.CurrentMission.Boundaries, Rect);
            }
        }

        public override EventAction Clone()
        {
            // Copies both fields, passing the same Targets reference rather than a copy of it.
            return new AOccupy(Targets) { Rect = Rect };
        }

        public override string ToString()
        {
            return "[AOccupy] - Targets: " + ETargets.ToString(Targets);
        }
    }
}
