#define WINDOWS

using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles {
    /// <summary>
    /// Abstraction of the vertex and index buffers to make drawing particles easier and more efficient
    /// </summary>
    public static class ParticleBatch {
        public static object OptionLock = new object();
        /// <summary>
        /// The known partitionkeys of <see cref="BlendType"/> that are in use
        /// </summary>
        public static BlendType[] PartitionKeys = new[] { BlendType.Alpha, BlendType.Additive, BlendType.Distortion };
        /// <summary>
        /// The index of the current partition key that we are on in PartitionKeys
        /// </summary>
        private static int PartitionIndex = 0;
        public static int PredictFrames = 0;
        public static float PredictFramesInSeconds = 0f;
        /// <summary>
        /// How many redundant slots for particles we want to keep
        /// </summary>
        private const float Redundancy = 3f;

        /// <summary>
        /// The pool of particles
        /// </summary>
        private static PooledLinkedLists<BlendType, VertexParticle> ParticlePool;
        /// <summary>
        /// The graphics device to set our vertex and index buffers as
        /// </summary>
        private static GraphicsDevice _Device;
        /// <summary>
        /// The vertex buffer object that stores the quad base positions
        /// </summary>
        private static VertexBuffer _MeshBuffer;
        /// <summary>
        /// The index buffer object that stores the quad indices
        /// </summary>
        private static IndexBuffer _IndexBuffer;
        /// <summary>
        /// Circular Buffer of <see cref="VertexParticle"/>s
        /// </summary>
        public static CircularBuffer<BlendType, VertexParticle> CBuffer;
        public static int _MaxParticles = 45000;
        public static float BurstAmountMultiplier = 1f;
        private static float EmitterAmountMultiplier = 1f;
        public static float EmissionTimeMultiplier = 1f / EmitterAmountMultiplier;
        /// <summary>
        /// The effect for alpha blended and additive particles
        /// </summary>
        private static Effect _ParticleEffect;
        private static Effect _DistortionParticleEffect;
        private static Effect _ParticleDepthEffect;

        /// <summary>
        /// Game time of when we last changed the particle buffer max count because lag spike concerns
        /// </summary>
        private static float TimeOfLastChange;

        /// <summary>
        /// Initializes the particlebatch (gets it ready to draw)
        /// </summary>
        /// <param name="graphicsDevice">The device to set our vertex and index buffers to</param>
        /// <param name="content">The content manager the particle shaders are loaded from</param>
        public static void Initialize(GraphicsDevice graphicsDevice, ContentManager content)
        {
            _Device = graphicsDevice;
            #region Platform Independent
            _ParticleEffect = content.Load<Effect>("Shaders\\ParticleBatch");
            _DistortionParticleEffect = content.Load<Effect>("Shaders\\DistortionParticleBatch");
            _ParticleDepthEffect = content.Load<Effect>("Shaders\\ParticleDepthBatch");
            #endregion
            #region Hardware Specific
            // Rounds to the nearest whole count, e.g. 45000 * 0.5 + 0.5 gives 22500 slots; the
            // same rounding is used in ResizeParticleBuffer so its size check can match.
            int n = (int)(_MaxParticles * OptionsManager.Numbers["Video"]["Particle Count"] + 0.5f);
            ParticlePool = new Util.PooledLinkedLists<BlendType, VertexParticle>(n, Gameplay.Factions.BlendTypeEqualityComparer.Default, (Util.DataStructures.Construct<VertexParticle>)(() =>
                {
                    VertexParticle vertex;
                    vertex = new VertexParticle();
                    return vertex;
                }), false, null, null, null, null, PartitionKeys);
            CBuffer = new CircularBuffer<BlendType, VertexParticle>(n, GetRedundancy(), Gameplay.Factions.BlendTypeEqualityComparer.Default,
                new Util.DataStructures.InstanceBool<VertexParticle>(VertexParticle.ValidCheck),
                PartitionKeys);
            #endregion
            InitMeshBuffer();
            InitIndexBuffer();


            _ParticleEffect.CurrentTechnique = _ParticleEffect.Techniques["Windows"];
            _DistortionParticleEffect.CurrentTechnique = _DistortionParticleEffect.Techniques["Windows"];
            _ParticleDepthEffect.CurrentTechnique = _ParticleDepthEffect.Techniques["Windows"];

            // One partition is uploaded per ThreadedUpdate call, so a particle can wait up to
            // PartitionKeys.Length frames (3, or 0.05 s at 60 frames per second) before it is
            // drawn.
            PredictFrames = PartitionKeys.Length;
            PredictFramesInSeconds = PredictFrames / 60f;
            HandleOptionParams();
        }

        private static void HandleOptionParams()
        {
            // The particle count option scales both burst size and emitter amount; emission time
            // is the reciprocal, so a value of 0.5 gives a multiplier of 2.
            OptionsManager.NumberChanges["Video"]["Particle Count"] = (v) =>
            {
                BurstAmountMultiplier = v;
                EmitterAmountMultiplier = v;
                EmissionTimeMultiplier = 1f / EmitterAmountMultiplier;
                ResizeParticleBuffer(v);
            };
            // Big Buffers only changes the redundancy, so the buffers are rebuilt at the current
            // particle count.
            OptionsManager.StringChanges["Video"]["Big Buffers"] += (v) =>
            {
                ResizeParticleBuffer(OptionsManager.Numbers["Video"]["Particle Count"]);
            };
        }

        /// <summary>
        /// This method is only compiled into calls when WINDOWS is defined, which this file does at
        /// its top.
        /// </summary>
        [System.Diagnostics.Conditional("WINDOWS")]
        private static void ResizeParticleBuffer(float multiplier)
        {
            // Shares OptionLock with SafeUnload so the pool and buffer are never cleared while
            // they are being swapped.
            lock (OptionLock)
            {
                int n = (int)(_MaxParticles * multiplier + 0.5f);
                // Skips a second resize within the same game time, and also skips when both size
                // and redundancy already match.
                if (Gameplay.ClientManager.TotalGameTimeSeconds == TimeOfLastChange ||
                    (CBuffer.DataCount == n && CBuffer.Redundancy == GetRedundancy())) //No unnecessary changes
                {
                    return;
                }
                else
                {
                    TimeOfLastChange = Gameplay.ClientManager.TotalGameTimeSeconds;
                    // Live particles are copied from the old pool into the new one, so a quality
                    // change does not drop the particles already on screen.
                    var oldPool = ParticlePool;
                    ParticlePool = new Util.PooledLinkedLists<BlendType, VertexParticle>(n, Gameplay.Factions.BlendTypeEqualityComparer.Default, (Util.DataStructures.Construct<VertexParticle>)(() =>
                    {
                        VertexParticle vertex;
                        vertex = new VertexParticle();
                        return vertex;
                    }), false, null, null, null, null, PartitionKeys);
                    CBuffer = new CircularBuffer<BlendType, VertexParticle>(n, GetRedundancy(), Gameplay.Factions.BlendTypeEqualityComparer.Default,
                       new Util.DataStructures.InstanceBool<VertexParticle>(VertexParticle.ValidCheck),
                        PartitionKeys);
                    oldPool.CopyTo(ParticlePool, new Util.DataStructures.DoubleInstanceMethod<LinkedListNode<VertexParticle>, LinkedListNode<VertexParticle>>((old, copy) =>
                    {
                        copy.Value = old.Value;
                    }));
                    // Refills every partition at once and commits, so the new buffer has data
                    // before the next draw.
                    CBuffer.Add(ParticlePool);
                    CBuffer.CommitChanges();
                }
            }
        }

        private static int GetRedundancy()
        {
            if (OptionsManager.Strings["Video"]["Big Buffers"] == "On")
            {
                // With Big Buffers on the redundancy is 4 instead of 3.
                return (int)Redundancy + 1; //+1 for the High Buffers on it increments by something else :(
            }
            else
            {
                return (int)Redundancy;
            }
        }

        private static void InitMeshBuffer()
        {
            _MeshBuffer = new VertexBuffer(_Device, VertexSpriteOffset.VertexDeclaration, DrawUtil.SpriteOffsetQuad.Length, BufferUsage.WriteOnly);
            _MeshBuffer.SetData(DrawUtil.SpriteOffsetQuad);
        }

        private static void InitIndexBuffer()
        {
            _IndexBuffer = new IndexBuffer(_Device, IndexElementSize.SixteenBits, DrawUtil.QuadIndexShort.Length, BufferUsage.WriteOnly);
            _IndexBuffer.SetData(DrawUtil.QuadIndexShort);
        }

        public static void AddParticle(Graphics.TwoDimensional.SpriteSheets.AnimationData2D animationData, ref VertexParticle vertexData, BlendType blendType)
        {
            // Unpool returns null when the pool for this blend type is exhausted; the particle is
            // then dropped silently.
            var node = ParticlePool.Unpool(blendType);
            if (node != null)
            {
                vertexData.TexCoordLocation = animationData.Locations[ParticleCreator.Rand.Next(0, animationData.Locations.Length)];
                vertexData.TexCoordSize = animationData.Size;
                // Pushes the creation time ahead by the partition delay, so the particle's
                // animation starts when it first becomes visible and not when it was queued.
                vertexData.CreationTime += Gameplay.ClientManager.TimeSmoothMultiplier * PredictFramesInSeconds;
                node.Value = vertexData;
            }
        }

        /// <summary>
        /// Ticks the currently active thread particle buffer queue to be ready for filling
        /// </summary>
        public static void ThreadedUpdate()
        {
            // Post-increment plus modulo cycles the partitions Alpha, Additive, Distortion, Alpha,
            // and so on.
            CBuffer.Add(ParticlePool, PartitionKeys[PartitionIndex++]);
            PartitionIndex %= PartitionKeys.Length;
        }

        /// <summary>
        /// Draws the current batch and finishes the batch (don't call before drawing anything you want the particles to draw without depth)
        /// </summary>
        public static void Draw()
        {
            // Both passes share one effect setup, so it is skipped only when both partitions are
            // empty.
            if (CBuffer.GetPartitionCount(BlendType.Alpha) + CBuffer.GetPartitionCount(BlendType.Additive) > 0)
            {
                _Device.Indices = _IndexBuffer;

                _Device.BlendState = BlendState.NonPremultiplied;
                // DepthRead tests against the scene's depth without writing to it, so overlapping
                // translucent particles do not hide each other.
                _Device.DepthStencilState = DepthStencilState.DepthRead;
                _Device.RasterizerState = RasterizerState.CullCounterClockwise;

                _ParticleEffect.Parameters["ViewProjection"].SetValue(Graphics.Cameras.CameraManager.ActiveCamera.ViewProjection);
                _ParticleEffect.Parameters["Time"].SetValue(Gameplay.ClientManager.TotalElapsedGameTimeSeconds);
                _ParticleEffect.Parameters["ParticleMap"].SetValue(Graphics.TwoDimensional.SpriteSheets.SpriteSheetManager.ParticleSheet.Texture);
                _ParticleEffect.Parameters["TextureDimensions"].SetValue(Graphics.TwoDimensional.SpriteSheets.SpriteSheetManager.ParticleSheet.TextureDimensions);
                _ParticleEffect.CurrentTechnique.Passes[0].Apply();
                //Alpha first for draw order
                CBuffer.DrawInstancedPartition(_MeshBuffer, BlendType.Alpha);

                // Only the blend state changes for the additive pass; the effect parameters
                // applied above are reused.
                _Device.BlendState = BlendState.Additive;
                CBuffer.DrawInstancedPartition(_MeshBuffer, BlendType.Additive);
            }
        }

        public static void DrawDistortionParticles()
        {
            if (CBuffer.GetPartitionCount(BlendType.Distortion) > 0)
            {
                // The index buffer is set again because other drawing between the passes may have
                // replaced it.
                _Device.Indices = _IndexBuffer;

                _DistortionParticleEffect.Parameters["ViewProjection"].SetValue(Graphics.Cameras.CameraManager.ActiveCamera.ViewProjection);
                _DistortionParticleEffect.Parameters["Time"].SetValue(Gameplay.ClientManager.TotalElapsedGameTimeSeconds);
                _DistortionParticleEffect.Parameters["ParticleMap"].SetValue(Graphics.TwoDimensional.SpriteSheets.SpriteSheetManager.ParticleSheet.Texture);
                _DistortionParticleEffect.Parameters["TextureDimensions"].SetValue(Graphics.TwoDimensional.SpriteSheets.SpriteSheetManager.ParticleSheet.TextureDimensions);
                _DistortionParticleEffect.CurrentTechnique.Passes[0].Apply();

                CBuffer.DrawInstancedPartition(_MeshBuffer, BlendType.Distortion);
            }
        }

        /* We only support the alpha blendtype because the Additive one minus two is actually easier than this code lol */
        public static void DrawAlphaParticleDepth()
        {
            if (CBuffer.GetPartitionCount(BlendType.Alpha) > 0)
            {
                _Device.Indices = _IndexBuffer;
                _ParticleDepthEffect.Parameters["ViewProjection"].SetValue(Graphics.Cameras.CameraManager.ActiveCamera.ViewProjection);
                _ParticleDepthEffect.Parameters["Time"].SetValue(Gameplay.ClientManager.TotalElapsedGameTimeSeconds);
                _ParticleDepthEffect.Parameters["ParticleMap"].SetValue(Graphics.TwoDimensional.SpriteSheets.SpriteSheetManager.ParticleSheet.Texture);
                _ParticleDepthEffect.Parameters["TextureDimensions"].SetValue(Graphics.TwoDimensional.SpriteSheets.SpriteSheetManager.ParticleSheet.TextureDimensions);
                _ParticleDepthEffect.CurrentTechnique.Passes[0].Apply();
                CBuffer.DrawInstancedPartition(_MeshBuffer, BlendType.Alpha);
            }
        }

        /// <summary>
        /// Used to clear old particles from the current arena
        /// </summary>
        public static void Unload()
        {
            // Clears both the pool and the buffer, so no stale particles are drawn after an arena
            // change.
            ParticlePool.Clear();
            CBuffer.Clear();
        }

        /// <summary>
        /// Used to clear old particles from the current arena when the buffer of options has to be locked
        /// </summary>
        public static void SafeUnload() 
        {
            lock (OptionLock)
            {
                Unload();
            }
        }
    }
}
