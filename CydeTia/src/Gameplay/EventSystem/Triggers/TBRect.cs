/*
 * A bounding-volume trigger shaped as a rectangle centred on Position, Length long along Direction
 * and Width across. Intersects places the rectangle's start half a length behind the centre and
 * tests it against a sphere laid on the XZ plane. When the trigger has targets, its reported
 * position becomes the point on the centre line closest to the first target.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
	public class TBRect : BoundingVolumeTrigger
	{
	    /// <summary>
	    /// Scaled directly by Length, so the half-length offset is correct only when Direction has
	    /// unit length.
	    /// </summary>
	    public Vector2 Direction;
	    public float Length;
        public float Width;

		public TBRect(Vector2 position, Vector2 direction, float length, float width, ETargets canBeTriggeredBy, 
            ushort intersectionsNeeded, bool addWaypoint = false, bool mustBeLive = true)
            :base (position, canBeTriggeredBy, intersectionsNeeded, addWaypoint, mustBeLive)
		{
            Direction = direction;
            Length = length;
            Width = width;
        }
		
		public TBRect(ETargets attachedTo, Vector2 direction, float length, float width, ETargets canBeTriggeredBy, 
            ushort intersectionsNeeded, bool addWaypoint = false, bool mustBeLive = true)
            :base (attachedTo, canBeTriggeredBy, intersectionsNeeded, addWaypoint, mustBeLive)
		{
            Direction = direction;
            Length = length;
            Width = width;
        }

        protected TBRect(Vector2 position, Vector2 direction, float length, float width, ETargets attachedTo, ETargets canBeTriggeredBy,
            ushort intersectionsNeeded, bool addWaypoint, bool mustBeLive)
            : base(position, attachedTo, canBeTriggeredBy, intersectionsNeeded, addWaypoint, mustBeLive)
        {
            Direction = direction;
            Length = length;
            Width = width;
        }

        public override bool Intersects(Vector2 position, float radius)
        {
            Vector2 start;
            // Example: Position (100, 0), Direction (1, 0) and Length 40 give a start of (80, 0).
            start.X = Position.X - Direction.X * Length * 0.5f;
            start.Y = Position.Y - Direction.Y * Length * 0.5f;

            // The 2D point maps X to X and Y to Z with height 0; any positive result counts as a
            // hit.
            return MathUtil.RectangleRayBallIntersection(new RectangleRay(ref start, ref Direction, Length, Width),
                new Microsoft.Xna.Framework.BoundingSphere(new Vector3(position.X, 0, position.Y), radius)) > 0;
        }

        public override float GetRadius()
        {
            // Reports the smaller of Length and Width.
            return Math.Min(Length, Width);
        }

        public override Vector2 GetPosition2D()
        {
            if (Targets != null)
            {
                Targets.GetTargets();

                // Only the first resolved target is used.
                if (Targets.TargetUIDs.Count > 0)
                {
                    Entity target = ClientManager.EByID[Targets.TargetUIDs[0]];
                    Vector2 start;
                    start.X = Position.X - Direction.X * Length * 0.5f;
                    start.Y = Position.Y - Direction.Y * Length * 0.5f;
                    // Example: a segment from (80, 0) along (1, 0) and a target at (95, 30) give
                    // (95, 0).
                    return MathUtil.FindPointOnLineSegmentClosestToPoint(start, Direction, Length, target.Position2D);
                }
            }
            // Falls back to the stored centre when there are no targets or none resolve.
            return Position;
        }

        public override EventTrigger Clone()
		{
            // Uses the protected constructor so both Position and AttachedTo are kept, with
            // Targets passed as the entities that can trigger it.
            return new TBRect(Position, Direction, Length, Width, AttachedTo, Targets, CountRequired, AddWaypoint, MustBeLive);
		}

	    public override string ToString()
	    {
	        return CommonToString("TBRect") + ", Direction: " + Direction + ", Length: " + Length + ", Width: " + Width;
	    }
	}
}
