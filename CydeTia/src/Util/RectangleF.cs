/*
 * Float rectangle stored as a corner Position and a Size, where Position is the top-left corner in
 * a Y-up space: Top is Position.Y and Bottom is Position.Y minus Size.Y. The ParentSpace
 * properties read the same fields as Y-down instead. Besides edge and corner accessors it offers
 * containment and overlap tests, closest-point and ray queries through MathUtil, aspect-fit
 * insets, normalized lerp weights, conversion to a pixel scissor rectangle and random sampling
 * with ClientManager.Rand. It is a mutable struct, so methods that change fields act on the copy
 * they are called on.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.Util
{
    public struct RectangleF
    {
        public Vector2 Position;
        public Vector2 Size;

        /// <summary>
        /// Normalized device space: x from -1 to 1 and y from 1 down to -1.
        /// </summary>
        public static RectangleF ScreenRect = new RectangleF(-1, 1, 2, 2);
        public static RectangleF Zero = new RectangleF();

        public RectangleF(float x, float y, float width, float height)
        {
            this.Position = new Vector2(x, y);
            this.Size = new Vector2(width, height);
        }

        /// <summary>
        /// Centres the rectangle on the origin: width 4, height 2 gives Position (-2, 1), spanning
        /// x -2..2 and y 1..-1.
        /// </summary>
        public RectangleF(float width, float height)
        {
            this.Position = new Vector2(-width * 0.5f, height * 0.5f);
            this.Size = new Vector2(width, height);
        }

        public RectangleF(Vector2 pos, Vector2 size)
        {
            this.Position = pos;
            this.Size = size;
        }

        public override string ToString()
        {
            return "Position: (" + this.Position.X + ", " + this.Position.Y + "), Size: (" + this.Size.X + ", " + this.Size.Y + ")";
        }

        public float Left
        {
            get { return this.Position.X; }
        }

        public float Right
        {
            get { return this.Position.X + this.Size.X; }
        }

        public float Top
        {
            get { return this.Position.Y; }
        }

        public float Bottom
        {
            get { return this.Position.Y - this.Size.Y; }
        }

        public Vector2 Center
        {
            get { return new Vector2(this.Position.X + this.Size.X * 0.5f, this.Position.Y - Size.Y * 0.5f); }
        }

        public Vector2 TopLeft
        {
            get { return new Vector2(Left, Top); }
        }

        public Vector2 TopRight
        {
            get { return new Vector2(Right, Top); }
        }

        public Vector2 BottomLeft
        {
            get { return new Vector2(Left, Bottom); }
        }

        public Vector2 BottomRight
        {
            get { return new Vector2(Right, Bottom); }
        }

        public Vector2 LeftCenter
        {
            get { return new Vector2(Left, Center.Y); }
        }

        public Vector2 RightCenter
        {
            get { return new Vector2(Right, Center.Y); }
        }

        public Vector2 TopCenter
        {
            get { return new Vector2(Center.X, Top); }
        }

        public Vector2 BottomCenter
        {
            get { return new Vector2(Center.X, Bottom); }
        }

        public float CenterX
        {
            get { return this.Position.X + this.Size.X * 0.5f; }
        }

        public float CenterY
        {
            get { return this.Position.Y - this.Size.Y * 0.5f; }
        }

        /// <summary>
        /// These treat Position as top-left in a Y-down space, so bottom and centre add Size.Y;
        /// they disagree with Top, Bottom and Center on the same rectangle.
        /// </summary>
        public float LeftParentSpace
        {
            get { return this.Position.X; }
        }
        public float RightParentSpace
        {
            get { return this.Position.X + this.Size.X; }
        }
        public float TopParentSpace
        {
            get { return this.Position.Y; }
        }
        public float BottomParentSpace
        {
            get { return this.Position.Y + this.Size.Y; }
        }

        public Vector2 CenterParentSpace
        {
            get { return new Vector2(this.Position.X + this.Size.X * 0.5f, this.Position.Y + this.Size.Y * 0.5f); }
        }

        public float CenterXParentSpace
        {
            get { return this.Position.X + this.Size.X * 0.5f; }
        }

        public float CenterYParentSpace
        {
            get { return this.Position.Y + this.Size.Y * 0.5f; }
        }

        public bool Intersects(Vector2 position)
        {
            // Edges are inclusive, so points exactly on the border count as inside.
            if (position.X >= Left && position.X <= Right && position.Y <= Top && position.Y >= Bottom)
                return true;
            return false;
        }

        public bool Intersects(RectangleF rect)
        {
            RectangleF intersectionRect;
            
            GetIntersectionRect(ref rect, out intersectionRect);

            // Needs positive overlap width and height, so rectangles that only share an edge or
            // corner do not intersect.
            return intersectionRect.Size.X != 0 && intersectionRect.Size.Y != 0;
        }

        /// <summary>
        /// The overlap takes the rightmost left edge, the lowest top and clamped extents; e.g.
        /// (0,0,2,2) with (1,-1,2,2) gives Position (1,-1), Size (1,1), and disjoint inputs give
        /// zero size.
        /// </summary>
        public void GetIntersectionRect(ref RectangleF otherRect, out RectangleF intersectionRect)
        {
            intersectionRect = new RectangleF();
            intersectionRect.Position.X = Math.Max(this.Position.X, otherRect.Position.X);
            intersectionRect.Position.Y = Math.Min(this.Position.Y, otherRect.Position.Y);
            intersectionRect.Size.X = Math.Max(0, Math.Min(Right, otherRect.Right) - intersectionRect.Position.X);
            intersectionRect.Size.Y = Math.Max(0, intersectionRect.Position.Y - (Math.Max(Bottom, otherRect.Bottom)));
        }

        public Vector2 GetPointOnRectClosestToPoint(Vector2 point)
        {
            return MathUtil.FindPointOnRectClosestToPoint(ref this, point);
        }

        public Vector2 GetPointOnRectClosestToRay(Vector2 pos, Vector2 dir, bool checkIntersect)
        {
            // With checkIntersect a start point inside the rectangle is returned as is; otherwise
            // the polygon query over the four corners, in perimeter order, decides.
            if (checkIntersect && Intersects(pos))
            {
                return pos;
            }

            return MathUtil.FindPointOnPolyClosestToRay(pos, dir, 100000000, 2, new Vector2[] { TopLeft, TopRight, BottomRight, BottomLeft });
        }

        public Vector2 GetPointOnRectClosestToRay(Vector2 pos, Vector2 dir, bool checkIntersect, float padding)
        {
            if (checkIntersect && Intersects(pos))
            {
                return pos;
            }

            Vector2 pt = MathUtil.FindPointOnPolyClosestToRay(pos, dir, 100000000, 2, new Vector2[] { TopLeft, TopRight, BottomRight, BottomLeft });
            // Pulls the result back toward pos by padding without passing it: a hit 10 away with
            // padding 3 ends 7 away, and padding over 10 returns pos; a zero distance returns pos
            // before the division.
            Vector2 ptVec = pt - pos;
            float len = ptVec.Length();
            if (len == 0)
            {
                return pos;
            }
            ptVec /= len;
            return pos + (ptVec * Math.Max(0, len - padding));
        }

        /// <summary>
        /// Largest rectangle of the given width/height ratio centred inside this one. A 4x2 host
        /// (ratio 2) with ratio 1 gives width 2 moved right by 1; ratio 4 gives height 1 moved down
        /// by 0.5. Zero size or ratio returns an unchanged copy.
        /// </summary>
        public RectangleF GetOptimalInscirbedAspectRatioRect(float aspectRatio)
        {
            RectangleF rectTemp = this;

            if (Size.X == 0 || Size.Y == 0 || aspectRatio == 0)
                return rectTemp;

            /* Get Room Aspect Ratio */
            float hostAspectRatio = Size.X / Size.Y;

            /* Pillar it or Letter it */
            if (aspectRatio < hostAspectRatio)
            {
                rectTemp.Size.X = aspectRatio * rectTemp.Size.Y;
                rectTemp.Position.X += (Size.X - rectTemp.Size.X) * 0.5f;
            }
            else if (aspectRatio > hostAspectRatio)
            {
                rectTemp.Size.Y = rectTemp.Size.X / aspectRatio;
                rectTemp.Position.Y -= (Size.Y - rectTemp.Size.Y) * 0.5f;
            }

            return rectTemp;
        }

        /// <summary>
        /// Unlike the ref overload there is no clamping: disjoint rectangles give a zero or
        /// negative width or height.
        /// </summary>
        public RectangleF GetIntersectionRect(RectangleF rect)
        {
            float T = Math.Min(rect.Top, Top);
            float L = Math.Max(rect.Left, Left);
            float R = Math.Min(rect.Right, Right);
            float B = Math.Max(rect.Bottom, Bottom);
            return new RectangleF(L, T, R - L, T - B);
        }

        /// <summary>
        /// Fraction across from the left edge and down from the top edge, 0..1 inside; a zero side
        /// is replaced by Epsilon so it cannot divide by zero. GetPositionBasedOnLerpWeightsYFlip
        /// maps these weights back, while the unflipped version measures Y up from Bottom.
        /// </summary>
        public Vector2 GetLerpWeights(Vector2 position)
        {
            return new Vector2(
                ((position.X - Position.X) / (Size.X != 0 ? Size.X : MathUtil.Epsilon)),
                ((Position.Y - position.Y) / (Size.Y != 0 ? Size.Y : MathUtil.Epsilon)));
        }

        public Vector2 GetClampedLerpWeights(Vector2 position)
        {
            Vector2 weights = GetLerpWeights(position);
            return new Vector2(MathHelper.Clamp(weights.X, 0, 1), MathHelper.Clamp(weights.Y, 0, 1));
        }

        public Vector2 GetPositionBasedOnLerpWeights(Vector2 lerpWeights)
        {
            Vector2 anItem = new Vector2();

            anItem.X = MathHelper.Lerp(Left, Right, lerpWeights.X);
            anItem.Y = MathHelper.Lerp(Bottom, Top, lerpWeights.Y);

            return anItem;
        }

        public Vector2 GetPositionBasedOnLerpWeightsYFlip(Vector2 lerpWeights)
        {
            Vector2 anItem = new Vector2();

            anItem.X = MathHelper.Lerp(Left, Right, lerpWeights.X);
            anItem.Y = MathHelper.Lerp(Top, Bottom, lerpWeights.Y);

            return anItem;
        }

        /// <summary>
        /// Changes this struct and returns a copy; called on a temporary such as a property value,
        /// only the return value carries the change.
        /// </summary>
        public RectangleF AdjustSize(Vector2 sizeAdjust)
        {
            this.Size += sizeAdjust;
            return this;
        }

        public RectangleF AdjustPosition(Vector2 posAdjust)
        {
            this.Position += posAdjust;
            return this;
        }

        /// <summary>
        /// Keeps the centre fixed: a 2x2 at centre (1,-1) scaled by 2 becomes Position (-1,1), Size
        /// 4x4.
        /// </summary>
        public RectangleF ScaleFromCenter(float xScale, float yScale)
        {
            Vector2 pos;

            pos.X = this.CenterX - xScale * Size.X * 0.5f;
            pos.Y = this.CenterY + yScale * Size.Y * 0.5f;

            RectangleF ret = new RectangleF();
            ret.Position = pos;
            ret.Size.X = Size.X * xScale;
            ret.Size.Y = Size.Y * yScale;

            return ret;
        }

        /// <summary>
        /// Maps normalized device coordinates to viewport pixels, flipping Y to top-down and
        /// rounding with +0.5: ScreenRect on an 800x600 viewport gives (0, 0, 800, 600) before
        /// MathUtil clamps it.
        /// </summary>
        public Rectangle GetScissorRect()
        {
            Rectangle drect = new Rectangle();

            drect.X = (int)(ClientManager.Device.Viewport.Width * ((Left + 1f) * 0.5f) + 0.5f);
            drect.Y = (int)(ClientManager.Device.Viewport.Height * (1f - (Top + 1f) * 0.5f) + 0.5f);
            drect.Width = (int)(ClientManager.Device.Viewport.Width * (Size.X * 0.5f) + 0.5f);
            drect.Height = (int)(ClientManager.Device.Viewport.Height * (Size.Y * 0.5f) + 0.5f);

            return MathUtil.ClampScissorRect(drect);
            }

        public Vector2 Clamp(Vector2 pos)
        {
            return new Vector2(MathHelper.Clamp(pos.X, Left, Right), MathHelper.Clamp(pos.Y, Bottom, Top));
        }

        public Vector3 Clamp(Vector3 pos)
        {
            // Z is always set to 0.
            return new Vector3(MathHelper.Clamp(pos.X, Left, Right), MathHelper.Clamp(pos.Y, Bottom, Top), 0);
        }

        /// <summary>
        /// Returns the velocity component along the normal of the nearest allowed edge, clamped to
        /// zero, only when pos lies within Epsilon of that edge in squared distance; otherwise, or
        /// with no allowed edges, it returns 0.
        /// </summary>
        public float GetEscapeSpeed(Vector2 pos, Vector2 velocity, params EdgeType[] validEdges)
        {
            /* Outer Vectors of this Rect */
            Vector2[] verts = new Vector2[8] { TopLeft, TopRight, BottomLeft, BottomRight, TopLeft, BottomLeft, TopRight, BottomRight };
            /* Normals facting inward for this Rect */
            Vector2[] normals = new Vector2[4] { Vector2.UnitY, -Vector2.UnitY, -Vector2.UnitX, Vector2.UnitX };

            bool[] validNormals = new bool[] { validEdges.Contains(EdgeType.Top), 
                                               validEdges.Contains(EdgeType.Bottom),
                                               validEdges.Contains(EdgeType.Left),
                                               validEdges.Contains(EdgeType.Right) };
            
            Vector2 bestNormal = new Vector2();
            float bestDist = float.MaxValue;

            for (int i = 0; i < normals.Length; ++i)
            {
                if (!validNormals[i])
                    continue;
                // verts holds two points per edge in the order of normals, and ++j reads index
                // i*2+1 after verts[j]; e.g. i = 2 uses TopLeft and BottomLeft for the left edge.
                int j = i * 2;
                Vector2 pt = MathUtil.FindPointOnLineSegmentClosestToPoint(verts[j], verts[++j], pos);
                float lenSq = (pt - pos).LengthSquared();
                if (lenSq < bestDist)
                {
                    bestNormal = normals[i];
                    bestDist = lenSq;
                }
            }

            /* If we are way off, ignore */
            if (bestDist < MathUtil.Epsilon)
            {
                float dot = Vector2.Dot(bestNormal, velocity);
                return Math.Max(0, dot);
            }

            return 0;
        }

        public Vector2 GetRandomPointInRect()
        {
            // Each axis lerps independently by its own random fraction, so points spread over the
            // whole area.
            return new Vector2(MathHelper.Lerp(Left, Right, ClientManager.Rand.NextFloat()), MathHelper.Lerp(Bottom, Top, ClientManager.Rand.NextFloat()));
        }

        public Vector2 GetRandomPointOnEdge()
        {
            // Starts twice the larger side from the centre in a random direction, beyond every
            // corner, then projects to the closest border point; a zero-size rectangle yields its
            // centre.
            float maxDim = Math.Max(Size.X, Size.Y) * 2;
            Vector2 pos = Center;
            pos += MathUtil.GetRandomUnitVector2(ClientManager.Rand) * maxDim;
            return GetPointOnRectClosestToPoint(pos);
        }
    }
}
