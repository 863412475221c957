/*
 * Value type for a straight strip with a start point, unit direction, length and width. It can be
 * built from a direction and length, or from two end points; the two-point form derives the length
 * and normalises the direction.
 */
using System;

using Microsoft.Xna.Framework;

namespace CydeTia.Util
{
    public struct RectangleRay
    {
        public Vector2 Position;
        public Vector2 Direction;
        public float Length;
        public float Width;

        public RectangleRay(Vector2 postion, Vector2 direction, float length, float width)
        {
            this.Position = postion;
            this.Direction = direction;
            this.Length = length;
            this.Width = width;
        }

        public RectangleRay(ref Vector2 position, ref Vector2 direction, float length, float width)
        {
            this.Position = position;
            this.Direction = direction;
            this.Length = length;
            this.Width = width;
        }

        public RectangleRay(ref Vector2 start, ref Vector2 end, float width)
        {
            this.Position = start;
            Vector2 endMinusStart = new Vector2();
            endMinusStart.X = end.X - start.X;
            endMinusStart.Y = end.Y - start.Y;
            this.Length = (float)Math.Sqrt(endMinusStart.X * endMinusStart.X + endMinusStart.Y * endMinusStart.Y);
            this.Direction = new Vector2();
            // If the start and end points coincide, the length is 0 and the direction falls back
            // to UnitX, avoiding a division by zero.
            if (this.Length == 0)
            {
                this.Direction = Vector2.UnitX;
            }
            else
            {
                this.Direction.X = endMinusStart.X / Length; 
                this.Direction.Y = endMinusStart.Y / Length;
            }
            this.Width = width;
        }

        public float Area
        {
            get
            {
                // Width is counted on both sides of the axis, so a strip of length 10 and width 3
                // has an area of 60.
                return this.Length * (this.Width + this.Width);
            }
        }
    }
}
