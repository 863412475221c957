/*
 * Lays out one particle as a vertex: texture rectangle, spawn position and time, velocity,
 * rotation, lifetime, scale, fade and two tints, in 84 bytes. The layout matches the vertex
 * declaration element by element. ValidCheck decides whether a particle is still alive by
 * comparing its age with its lifetime, using the client's total elapsed game time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices
{
    public struct VertexParticle : IVertexType
    {
        /// <summary>
        /// Each element reads fields in declaration order, so the struct's field order must stay in
        /// step with these offsets. The texture location and size share the first Vector4,
        /// InitPosition and CreationTime share Position1, and InitVelocity and EndVelocityRatio
        /// share TexCoord1. TexCoord2 holds the rotation, the two rotation ratios and Lifetime, and
        /// TexCoord3 holds both scales and FadeInPower. The tints come at 76 and 80, and the total
        /// is 84 bytes.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]
        {
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.Position, 1),
            new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
            new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2),
            new VertexElement(64, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 3),
            new VertexElement(76, VertexElementFormat.Color, VertexElementUsage.Color, 1),
            new VertexElement(80, VertexElementFormat.Color, VertexElementUsage.Color, 2)
        });
        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }

        public Vector2 TexCoordLocation;
        public Vector2 TexCoordSize;

        public Vector3 InitPosition;
        public float CreationTime;
        public Vector3 InitVelocity;
        public float EndVelocityRatio; // multiplied with the velocity to get the end velocity
        public float InitRotation;
        public float RotateVelocity; // in radians/sec
        public float EndRotationVelocityRatio; // same as EndVelocityRatio
        public float Lifetime;
        public float InitScale;
        public float FinalScale;
        public float FadeInPower;

        public Color InitTint;
        public Color FinalTint;

        public VertexParticle(Vector2 texCoordLocation, Vector2 texCoordSize, Vector3 initPosition, float creationTime, Vector3 initVelocity, float endVelocityRatio, float initRotation, float rotateVelocity, float endRotationVelocityRatio, float lifetime, float initScale, float finalScale, Color initTint, Color finalTint, float fadeInPower)
        {
            TexCoordLocation = texCoordLocation;
            TexCoordSize = texCoordSize;
            InitPosition = initPosition;
            CreationTime = creationTime;
            InitVelocity = initVelocity;
            EndVelocityRatio = endVelocityRatio;
            InitRotation = initRotation;
            RotateVelocity = rotateVelocity;
            EndRotationVelocityRatio = endRotationVelocityRatio;
            Lifetime = lifetime;
            InitScale = initScale;
            FinalScale = finalScale;
            InitTint = initTint;
            FinalTint = finalTint;
            FadeInPower = fadeInPower;
        }

        /// <summary>
        /// A particle counts as alive up to and including its last moment. For example, one created
        /// at 10s with a 2s lifetime passes at 12s and fails at 12.01s.
        /// </summary>
        public static bool ValidCheck(VertexParticle particle)
        {
            return ClientManager.TotalElapsedGameTimeSeconds - particle.CreationTime <= particle.Lifetime;
        }
    }
}
