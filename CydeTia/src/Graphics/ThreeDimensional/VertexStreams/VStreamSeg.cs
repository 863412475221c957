/*
 * Wraps one StreamVertex. It reports the vertex valid until its lifetime has passed since
 * detaching, copies it into an instance buffer, and computes where its start point has drifted.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GameStateManagement.Screens;

namespace CydeTia.Graphics.ThreeDimensional.VertexStreams
{
    public class VStreamSeg : IVertexTransfer<StreamVertex>, IValidCheck
    {
        public StreamVertex Vertex;

        #region IValidcheck Members

        public bool ValidCheck()
        {
            // With DetachTime 10 and Lifetime 2, the segment stays valid through total time 12 and
            // fails after.
            return ClientManager.TotalElapsedGameTimeSeconds - Vertex.DetachTime > Vertex.Lifetime ? false : true;
        }

        #endregion

        #region IVertexTransfer<Vertex> Members

        public void TransferVertexData(StreamVertex[] instanceData, ref int index)
        {
            // A full buffer drops the vertex and leaves index unchanged.
            if (index == instanceData.Length)
                return;
            
            instanceData[index] = Vertex;
            index++;
        }

        #endregion

        public Vector3 GetStartPosition()
        {
            Vector3 start = new Vector3();

            float elapsedTime = ClientManager.TotalElapsedGameTimeSeconds - Vertex.CreationTime;

            float uJitter = Vertex.SJitter;
            float uImpulse = Vertex.SImpulse;
            float endRatio = Vertex.EndSpeedRatio;

            // Distance covered at a speed that changes linearly from the base value to
            // EndSpeedRatio times it after one second: impulse 2 with ratio 0.5 over 1 s gives
            // 1.5.
            float uShift = (uJitter + ((endRatio * uJitter) - uJitter) * 0.5f * elapsedTime) * elapsedTime;
            float dShift = (uImpulse + ((endRatio * uImpulse) - uImpulse) * 0.5f * elapsedTime) * elapsedTime;

            // Impulse moves along Direction and jitter along its XZ perpendicular (-Z, 0, X), so Y
            // gets no jitter.
            start.X = Vertex.Position.X + Vertex.Direction.X * dShift + Vertex.Direction.Z * -uShift;
            start.Y = Vertex.Position.Y + Vertex.Direction.Y * dShift;
            start.Z = Vertex.Position.Z + Vertex.Direction.Z * dShift + Vertex.Direction.X * uShift;

            return start;
        }

    }

}
