using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;

namespace CydeTia.Util.DataStructures
{
    /// <summary>
    /// A spatial partition of a rectangle into a grid of equal cells, for broad-phase queries.
    /// Objects are added to every cell that the bounding box of their shape overlaps, and each
    /// cell tells the object its coordinates, so the object can later remove itself from
    /// Partitions. Points outside the bounds fall into the nearest edge cell.
    /// </summary>
    public class QuadTree<T> where T : IQuadTreeObject
    {
        /// <summary>
        /// The cells, indexed [column, row]; column 0 is at the left and row 0 at the top.
        /// </summary>
        public List<T>[,] Partitions;

        /// <summary>
        /// The result of the last Filter: each object once, in cell order. Filter reuses this list.
        /// </summary>
        public List<T> FilteredResult = new List<T>();

        /// <summary>
        /// Only objects passing this, when it is set, go into FilteredResult.
        /// </summary>
        public InstanceBool<T> FilterLogic;

        private RectangleF Bounds;
        private int Columns;
        private int Rows;
        private Vector2 CellSize;
        private HashSet<T> Found = new HashSet<T>();

        /// <summary>
        /// Cells are as close to desiredGrainSize on a side as fits the bounds a whole number of
        /// times; a desiredGrainSize of 0 makes one cell.
        /// </summary>
        public QuadTree(RectangleF bounds, float desiredGrainSize, InstanceBool<T> filterLogic = null)
        {
            Bounds = bounds;
            FilterLogic = filterLogic;
            Columns = desiredGrainSize > 0 ? Math.Max(1, (int)Math.Round(bounds.Size.X / desiredGrainSize)) : 1;
            Rows = desiredGrainSize > 0 ? Math.Max(1, (int)Math.Round(bounds.Size.Y / desiredGrainSize)) : 1;
            CellSize = new Vector2(bounds.Size.X / Columns, bounds.Size.Y / Rows);
            Partitions = new List<T>[Columns, Rows];
            for (int x = 0; x < Columns; x++)
            {
                for (int y = 0; y < Rows; y++)
                {
                    Partitions[x, y] = new List<T>();
                }
            }
        }

        /// <summary>
        /// Adds the object to every cell overlapped by the circle's bounding box.
        /// </summary>
        public void Add(T obj, Vector2 position, float radius)
        {
            Add(obj, position, Vector2.Zero, 0, radius);
        }

        /// <summary>
        /// Adds the object to every cell overlapped by the bounding box of the segment from position
        /// to position + direction * length, widened by width on every side.
        /// </summary>
        public void Add(T obj, Vector2 position, Vector2 direction, float length, float width)
        {
            int minX, maxX, minY, maxY;
            GetCellRange(position, direction, length, width, out minX, out maxX, out minY, out maxY);
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    Partitions[x, y].Add(obj);
                    obj.AddToPartition((ushort)x, (ushort)y);
                }
            }
        }

        /// <summary>
        /// Fills FilteredResult with the objects in the cells overlapped by the circle's bounding box.
        /// </summary>
        public void Filter(Vector2 position, float radius)
        {
            Filter(position, Vector2.Zero, 0, radius);
        }

        /// <summary>
        /// Fills FilteredResult with the objects in the cells overlapped by the bounding box of the
        /// segment from position to position + direction * length, widened by width.
        /// </summary>
        public void Filter(Vector2 position, Vector2 direction, float length, float width)
        {
            FilteredResult.Clear();
            Found.Clear();
            int minX, maxX, minY, maxY;
            GetCellRange(position, direction, length, width, out minX, out maxX, out minY, out maxY);
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    List<T> cell = Partitions[x, y];
                    for (int i = 0; i < cell.Count; i++)
                    {
                        if (Found.Add(cell[i]) && (FilterLogic == null || FilterLogic(cell[i])))
                        {
                            FilteredResult.Add(cell[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties every cell and the filtered result.
        /// </summary>
        public void Unload()
        {
            foreach (List<T> cell in Partitions)
            {
                cell.Clear();
            }
            FilteredResult.Clear();
            Found.Clear();
        }

        private int GetColumn(float x)
        {
            return (int)MathHelper.Clamp((float)Math.Floor((x - Bounds.Position.X) / CellSize.X), 0, Columns - 1);
        }

        private int GetRow(float y)
        {
            return (int)MathHelper.Clamp((float)Math.Floor((Bounds.Position.Y - y) / CellSize.Y), 0, Rows - 1);
        }

        private void GetCellRange(Vector2 position, Vector2 direction, float length, float width,
            out int minX, out int maxX, out int minY, out int maxY)
        {
            Vector2 end = position + direction * length;
            minX = GetColumn(Math.Min(position.X, end.X) - width);
            maxX = GetColumn(Math.Max(position.X, end.X) + width);
            // Rows count down from the top, so the larger Y gives the smaller row.
            minY = GetRow(Math.Max(position.Y, end.Y) + width);
            maxY = GetRow(Math.Min(position.Y, end.Y) - width);
        }
    }
}
