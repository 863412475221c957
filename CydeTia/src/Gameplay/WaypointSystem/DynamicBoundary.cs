using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Interfaces;
using CydeTia.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using Microsoft.Xna.Framework.Net;
using CydeTia.Graphics.ThreeDimensional.LineSystem;

namespace CydeTia.Gameplay.WaypointSystem
{
    /// <summary>
    /// Dynamic Boundry for systems like the stream. If this boundry is created, it will create a preview rectangle for it that
    /// reflects the current state of the boundry.
    /// </summary>
    public class DynamicBoundary
    {
        //Area of Effect
        public RectangleF Boundary;
        public Vector2 Velocity;
        public float CreationTime;
        /// <summary>
        /// Four corner nodes and four wall-middle nodes; each arrow line joins a corner to the
        /// middle of an adjoining wall.
        /// </summary>
        private PositionNode TL, TR, BL, BR, TM, BM, LM, RM;

        /// <summary>
        /// Create a dynamic boundry with the given arguments.
        /// </summary>
        /// <param name="startPos">Position of boundry.</param>
        /// <param name="size">Size of boundry.</param>
        /// <param name="velocity">Velocity of boundry.</param>
        public DynamicBoundary(Vector2 startPos, Vector2 size, Vector2 velocity)
        {
            //Set boundry parameters
            Boundary = new RectangleF(startPos.X, startPos.Y, size.X, size.Y);
            // Velocity is applied per update and scaled by the time smoothing multiplier.
            Velocity = velocity;
            //Estabilsh position nodes to draw the boundry with.
            TL = new PositionNode(Vector3.Zero);
            TR = new PositionNode(Vector3.Zero);
            BL = new PositionNode(Vector3.Zero);
            BR = new PositionNode(Vector3.Zero);
            TM = new PositionNode(Vector3.Zero);
            BM = new PositionNode(Vector3.Zero);
            LM = new PositionNode(Vector3.Zero);
            RM = new PositionNode(Vector3.Zero);
            //Update the boundry twice, making the first time not smooth it (Initialization process lol).
            UpdatePositionNodes();
            // The second call follows the first on purpose: the first call is meant to place the
            // nodes without smoothing before any line is attached.
            UpdatePositionNodes();
            //Create lines between the position nodes.
            float lineLength = 8f;
            // Each of the eight lines links a corner to a wall middle, and arrow directions
            // alternate so the edges read as one boundary. Lifetime is float.MaxValue, so the
            // lines stay until their nodes are no longer live.
            LineBatch.AddAttachedLine(TL, TM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.DownArrow, 0f, 1f, 1f, true, 0f);
            LineBatch.AddAttachedLine(TR, TM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.UpArrow, 0f, 1f, 1f, true, 0f);
            LineBatch.AddAttachedLine(TL, LM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.UpArrow, 0f, 1f, 1f, true, 0f);
            LineBatch.AddAttachedLine(BL, LM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.DownArrow, 0f, 1f, 1f, true, 0f);
            LineBatch.AddAttachedLine(BL, BM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.UpArrow, 0f, 1f, 1f, true, 0f);
            LineBatch.AddAttachedLine(BR, BM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.DownArrow, 0f, 1f, 1f, true, 0f);
            LineBatch.AddAttachedLine(TR, RM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.DownArrow, 0f, 1f, 1f, true, 0f);
            LineBatch.AddAttachedLine(BR, RM, lineLength, float.MaxValue, DrawUtil.TargetReticleGreen, LineDataManager.UpArrow, 0f, 1f, 1f, true, 0f);

            //Record creation time for packet writing later.
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }

        /// <summary>
        /// Update boundry position node's position to reflect boundry's position.
        /// </summary>
        public void Update()
        {
            //Update position of boundry.
            Boundary.Position.X += Velocity.X * ClientManager.TimeSmoothMultiplier;
            // The rectangle moves by Velocity times the smoothing multiplier; with velocity (2, 0)
            // and multiplier 1.5 it shifts 3 units in X.
            Boundary.Position.Y += Velocity.Y * ClientManager.TimeSmoothMultiplier;
            //Update nodes to reflect the updated position of the boundry.
            UpdatePositionNodes();
        }

        /// <summary>
        /// Update position nodes to reflect boundry.
        /// </summary>
        private void UpdatePositionNodes()
        {
            //Set nodes to corners and parallel walls' MIDDLE.
            TL.SetPosition(Boundary.TopLeft);
            TR.SetPosition(Boundary.TopRight);
            BL.SetPosition(Boundary.BottomLeft);
            BR.SetPosition(Boundary.BottomRight);
            TM.SetPosition(Boundary.TopCenter);
            BM.SetPosition(Boundary.BottomCenter);
            LM.SetPosition(Boundary.LeftCenter);
            // Every node is set on every call so that the attached lines follow the rectangle as
            // it moves.
            RM.SetPosition(Boundary.RightCenter);
        }

        /// <summary>
        /// Writes a single instance of this dynamic boundry to the writer.
        /// </summary>
        public void WriteCreationPacket(PacketWriter writer)
        {
            // Field order here must match the read order in ReadCreationPacket: time, position,
            // size, velocity.
            writer.Write(CreationTime);
            writer.Write(Boundary.Position);
            writer.Write(Boundary.Size);
            writer.Write(Velocity);
        }

        /// <summary>
        /// Reads boundry data and applies it to the client data.
        /// </summary>
        public static void ReadCreationPacket(PacketReader reader)
        {
            //Read information.
            float creationTime = reader.ReadSingle();
            Vector2 position = reader.ReadVector2();
            Vector2 size = reader.ReadVector2();
            // All four fields are read before any checks, so the reader always moves past the
            // whole record even when the data is ignored.
            Vector2 velocity = reader.ReadVector2();
            //Check for boundry existance.
            if (ClientManager.DBoundary == null)
            {
                //If we've nothing to update, create a new boundry with the given data.
                ClientManager.DBoundary = new DynamicBoundary(position, size, velocity);
                // The sender's creation time replaces the local one set in the constructor, so
                // later packets are compared against the sender's clock.
                ClientManager.DBoundary.CreationTime = creationTime;
            }
            else
            {
                //Otherwise check against a creation time. We only want to apply the update if it is newer than our dynamic boundry.
                if (creationTime > ClientManager.DBoundary.CreationTime)
                {
                    //Update information.
                    ClientManager.DBoundary.Boundary.Position = position;
                    ClientManager.DBoundary.Boundary.Size = size;
                    ClientManager.DBoundary.Velocity = velocity;
                    // The nodes are not moved here; they catch up on the next Update call.
                    ClientManager.DBoundary.CreationTime = creationTime;
                }
            }
        }

        /// <summary>
        /// Safely disposes of this DBoundry.
        /// </summary>
        public void Dispose()
        {
            // Only the four corner nodes are marked dead here; the middle nodes are left as they
            // are.
            TL.Live = 0;
            TR.Live = 0;
            BL.Live = 0;
            BR.Live = 0;
        }
    }
}
