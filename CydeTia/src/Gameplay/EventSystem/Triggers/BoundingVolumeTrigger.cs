using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    /// <summary>
    /// A trigger with a bounding volume, which can "intersect" items.  Positions/intersections are in 2D.
    /// 
    /// AttachedTo supercedes Position, automatically inheriting its position.
    /// </summary>
    public abstract class BoundingVolumeTrigger : CounterTrigger, IAnimated,
        //Not movable, unless overridden
        IMoveable, ILocation
    {
        /// <summary>
        /// Center 2D position of this trigger
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// What entity this is attached to.
        /// If this is attached to something, the position is automatically inherited, and this trigger will expire if the attached target dies.
        /// </summary>
        public ETargets AttachedTo;

        /// <summary>
        /// Lazily allocated list of the positions, which tracks AttachedTo, if present
        /// </summary>
        public List<Vector2> Positions;

        /// <summary>
        /// Who is targetable by this trigger
        /// </summary>
        public ETargets Targets;

        /// <summary>
        /// Whether or not we should add a visual at this trigger location to our targets
        /// </summary>
        public bool AddWaypoint;

        /// <summary>
        /// Whether or not our targets need to be live to intersect this trigger (if true, non-projectile entities that aren't alive do not intersect, otherwise, they do regardless)
        /// </summary>
        public bool MustBeLive;

        public BoundingVolumeTrigger(Vector2 position, ETargets targets,
            ushort intersectionsNeeded, bool addWaypoint, bool mustBeLive)
            : base(intersectionsNeeded, null)
        {
            Position = position;
            Positions = new List<Vector2>(1);
            Positions.Add(position);
            AttachedTo = null;

            Targets = targets;

            AddWaypoint = addWaypoint;

            MustBeLive = mustBeLive;
        }

        public BoundingVolumeTrigger(ETargets attachedTo, ETargets targets,
            ushort intersectionsNeeded, bool addWaypoint, bool mustBeLive)
            : base(intersectionsNeeded, null)
        {
            Position = Vector2.Zero;
            Positions = new List<Vector2>();
            AttachedTo = attachedTo;

            Targets = targets;

            AddWaypoint = addWaypoint;

            MustBeLive = mustBeLive;
        }

        protected BoundingVolumeTrigger(Vector2 position, ETargets attachedTo, ETargets targets,
            ushort intersectionsNeeded, bool addWaypoint, bool mustBeLive)
            : base(intersectionsNeeded, null)
        {
            // When AttachedTo is set, Positions starts empty and is filled on the first Update.
            Position = position; //Do this regardless, useful for knowing where we started
            Positions = new List<Vector2>();
            AttachedTo = attachedTo;
            if (AttachedTo == null)
            {
                Positions.Add(Position);
            }

            Targets = targets;

            AddWaypoint = addWaypoint;

            MustBeLive = mustBeLive;
        }

        public override void Initialize()
        {
            //Add the waypoints
            if (AddWaypoint)
            {
                //Determine the position
                Update();

                //Puts a waypoint on this, with no symbol (doesn't need one), flickers a bit, and a max range
                if (Targets != null && Targets.Factions != null)
                {
                    // Each listed faction gets a waypoint. With no factions given, every playable
                    // faction gets one instead.
                    for (int i = 0; i < Targets.Factions.Length; i++)
                    {
                        //Targets have a symbol
                        EventManager.AddPWaypoint(Targets.Factions[i],
                            new PWaypoint(this, GetRadius(), float.MaxValue, DrawUtil.TargetReticleGreen));
                    }
                }
                else //No specified faction = all
                {
                    for (int i = 0; i < FactionManager.PlayableFactions.Length; i++)
                    {
                        //Targets have a symbol
                        EventManager.AddPWaypoint(FactionManager.PlayableFactions[i],
                            new PWaypoint(this, GetRadius(), float.MaxValue, DrawUtil.TargetReticleGreen));
                    }
                }
            }

            base.Initialize();
        }

        public override void Dispose()
        {
            // Setting Progress to 1 makes IsLive return 0, so waypoints pointing at this trigger
            // stop treating it as live.
            Progress = 1;

            base.Dispose();
        }

        /// <summary>
        /// Count is rebuilt from scratch every tick. It counts each pair of an anchor position and
        /// a target that overlap, so a single target touching two anchors counts twice.
        /// </summary>
        public override bool Update()
        {
            //Reset the count
            Count = 0;

            //Update our position if we're attached
            //Position will be unchanged from it's previous location if AttachedTo is attached to something that is dead,
            //and therefore AttachedTo as a trigger will no longer receive updates, or be live
            if (AttachedTo != null)
            {
                // With an attachment, the anchor list is rebuilt each tick from whichever attached
                // entities are currently returned. If there are none, nothing can be counted.
                Positions.Clear();

                AttachedTo.GetTargets(MustBeLive);

                for (int i = 0; i < AttachedTo.TargetUIDs.Count; i++)
                {
                    Positions.Add(ClientManager.EByID[AttachedTo.TargetUIDs[i]].Position2D);
                }
            }

            Targets.GetTargets(MustBeLive);

            for (int i = 0; i < Positions.Count; i++)
            {
                // Intersects reads Position, so it is moved to each anchor in turn. Afterwards it
                // keeps the last anchor's position.
                Position = Positions[i];

                for (int j = 0; j < Targets.TargetUIDs.Count; j++)
                {
                    //Check if we intersect this bounding volume
                    Entity entity = ClientManager.EByID[Targets.TargetUIDs[j]];

                    if (Intersects(entity.Position2D, entity.BoundingSphere.Radius))
                    {
                        Count++;
                    }
                }
            }

            //Always needs to set progress before any external checks like triggering
            SetProgress();

            return base.Update();
        }

        public int IsLive()
        {
            return Progress < 1 ? 1 : 0;
        }

        public ushort GetUID()
        {
            // Triggers are not entities, so they always report UID 0.
            return 0;
        }

        public abstract bool Intersects(Vector2 position, float radius);

        public Ray GetSurfaceRay()
        {
            return MathUtil.GetUpwardRayInDisc(Position, GetRadius(), ClientManager.Rand);
        }

        public float Visibility()
        {
            return 1;
        }

        public Vector3 GetVelocity()
        {
            return Vector3.Zero;
        }

        public Vector2 GetVelocity2D()
        {
            return Vector2.Zero;
        }

        public void SetVelocity(Vector3 velocity)
        {
            //No-op
        }

        public virtual float GetRadius()
        {
            return 1;
        }

        public float GetApproximateVolume()
        {
            return MathUtil.SphereVolume(GetRadius());
        }

        public float GetApproximateSurfaceArea()
        {
            return MathUtil.SphereSurfaceArea(GetRadius());
        }

        public Vector3 GetPosition()
        {
            return new Vector3(Position.X, 0, Position.Y);
        }

        public virtual Vector2 GetPosition2D()
        {
            return Position;
        }

        /// <summary>
        /// Returns the direction this is facing in 2D space, which in the case of 3D model rendering is +X while a rotation
        /// of 0 has this unrotated on the XY plane
        /// </summary>
        /// <returns>A normalized direction this is facing</returns>
        public Vector2 GetFaceDirection()
        {
            return Vector2.UnitX;
        }

        public float GetRotation()
        {
            return 0;
        }

        protected string CommonToString(string name)
        {
            return "[" + name + "] - Attached To: " + ETargets.ToString(AttachedTo) +
                ", TriggeredBy: " + ETargets.ToString(Targets) + ", Position: " + Position;
        }
    }
}
