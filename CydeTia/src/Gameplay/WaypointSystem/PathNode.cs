using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Gameplay.WaypointSystem
{
    /// <summary>
    /// A node in the navigation graph. G, H and Parent hold search state and are overwritten by
    /// each path calculation.
    /// </summary>
    public class PathNode
    {
        /// <summary>
        /// The coordinates of this node.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// The normal of this node, describes the avarage surface direction.
        /// </summary>
        public Vector2 Normal;
        /// <summary>
        /// All PathNode objects this node is directly linked to.
        /// </summary>
        public List<PathNode> Links;
        /// <summary>
        /// The distances between this node and all others in Links.
        /// Links[i] corresponds to LinkDistances[i]
        /// </summary>
        public List<float> LinkDistances;
        /// <summary>
        /// The index of this node in its Path object.
        /// </summary>
        public int Index;
        /// <summary>
        /// Used for some pathfinding calculations. Encases the node in a volume with the other nodes of the simplex.
        /// </summary>
        public Vector2 RelPrePos,RelNextPos;

        /// <summary>
        /// The node preceding this one on the currently calculated path.
        /// </summary>
        public PathNode Parent;
        /// <summary>
        /// The distance from the start of the path to this node via all applicable parent-child relationships.
        /// </summary>
        public float G;
        /// <summary>
        /// The heuristically estimated distance from the goal (final destination) of its path.
        /// </summary>
        public float H;
        /// <summary>
        /// The combined total cost of the path based on G and H.
        /// </summary>
        public float F
        {
            get
            {
                return G + H;
            }
        }

        public PathNode(Vector2 position, Vector2 normal, int index,Vector2 relPrePos,Vector2 relNextPos)
        {
            Position = position;
            Normal = normal;
            Index = index;
            Links = new List<PathNode>();
            LinkDistances = new List<float>();
            RelPrePos = relPrePos;
            RelNextPos = relNextPos;
        }

        /// <summary>
        /// Checks if the line between this node and the given position crosses any poly geometry.
        /// </summary>
        /// <param name="pos">The position to calculate if valid</param>
        /// <param name="verts">The poly geometry to check against</param>
        /// <returns>True if the line between does not intersect geometry, false otherwise</returns>
        public bool ValidLink(Vector2 pos, params Vector2[] verts)
        {
            Vector2 a = pos;
            Vector2 b = Position;
            Vector2 d;
            d.X = b.X - a.X;
            d.Y = b.Y - a.Y;
            Vector2 abNorm;
            // Perpendicular to the segment from pos to this node.
            abNorm.X = d.Y;
            abNorm.Y = -d.X;
            Vector2 c, e;
            c = RelPrePos;
            e = RelNextPos;
            // The link is rejected when the neighbouring geometry offsets RelPrePos and RelNextPos
            // lie on opposite sides of the line, or both on it, since the signs then sum to 0.
            // Such a line would pass through the surface at this node.
            int sum = (int)Math.Sign(c.X * abNorm.X + c.Y * abNorm.Y)
                 + (int)Math.Sign(e.X * abNorm.X + e.Y * abNorm.Y);
            if (sum * sum == 0)
            {
                return false;
            }
            return !MathUtil.RayPolyIntersects(a, b, verts);
        }

        /// <summary>
        /// Checks if this node is connected to the node given
        /// </summary>
        /// <param name="node">The node to check</param>
        /// <returns>True if they are connected, false if not</returns>
        public bool LinkedTo(PathNode node)
        {
            return (Links.Contains(node));
        }

        /// <summary>
        /// Links this node to the node given
        /// </summary>
        /// <param name="node">The node to link</param>
        public void AddLink(PathNode node)
        {
            Links.Add(node);
            node.Links.Add(this);
            Vector2 dist;
            dist.X = node.Position.X - Position.X;
            dist.Y = node.Position.Y - Position.Y;
            float dMag = (float)Math.Sqrt(dist.X * dist.X + dist.Y * dist.Y);
            LinkDistances.Add(dMag);
            node.LinkDistances.Add(dMag);
        }

        /// <summary>
        /// Removes all links connected to this node.
        /// </summary>
        public void RemoveAllLinks()
        {
            PathNode temp;
            for (int i = 0; i < Links.Count; ++i)
            {
                temp = Links[i];
                // Walks backwards so RemoveAt does not skip entries, and removes from both lists
                // to keep them aligned.
                for (int j = temp.Links.Count - 1; j >= 0; --j)
                {
                    if (temp.Links[j] == this)
                    {
                        temp.Links.RemoveAt(j);
                        temp.LinkDistances.RemoveAt(j);
                    }
                }
            }
            Links.Clear();
            LinkDistances.Clear();
        }
    }
}
