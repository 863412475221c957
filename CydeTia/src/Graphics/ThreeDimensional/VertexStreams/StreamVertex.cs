/*
 * Per-instance vertex for one stream segment. It holds start and end positions, widths,
 * directions, jitter, texture region, tints, timing and shaping values, and its VertexDeclaration
 * packs these for the GPU.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.ThreeDimensional.VertexStreams
{
    public struct StreamVertex : IVertexType
    {
        public Vector3 Position;

        public float SWidth;

        public Vector3 EPosition;

        public float EWidth;

        public Vector3 Direction;

        public float SJitter;

        public Vector3 EDirection;

        public float EJitter;

        public Vector2 TexCoordLocation;

        public Vector2 TexCoordSize;

        public Color STint;

        public Color ETint;

        /// <summary>
        /// CreationTime and DetachTime use the same seconds as
        /// ClientManager.TotalElapsedGameTimeSeconds, which VStreamSeg compares them against.
        /// </summary>
        public float CreationTime;

        public float DetachTime;

        public float Lifetime;

        public float EImpulse;

        public float UShift;

        public float SImpulse;

        public float Length;

        public float FadeWidth;

        public float EndSpeedRatio;

        public float FadeInPower;

        public float EndSegment;

        public float ColorLerpPower;

        public float WidthLerpPower;

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        /// <summary>
        /// Each Vector4 element packs a Vector3 with the float after it, e.g. Position with SWidth
        /// at 0 and Direction with SJitter at 32. The thirteen floats from CreationTime on fill
        /// bytes 88 to 140 as three Vector4s and one Single. These offsets hold only while the
        /// fields keep their current order and types.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 1),

            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.Position, 2),

            new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.Position, 3),

            new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.Position, 4),

            new VertexElement(64, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),

            new VertexElement(80, VertexElementFormat.Color, VertexElementUsage.Color, 0),

            new VertexElement(84, VertexElementFormat.Color, VertexElementUsage.Color, 1),

            new VertexElement(88, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),

            new VertexElement(104, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2),

            new VertexElement(120, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 3),

            new VertexElement(136, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 4)
        );
    }
}
