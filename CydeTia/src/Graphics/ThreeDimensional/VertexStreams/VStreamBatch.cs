/*
 * Batches ribbon-like vertex streams: emitters lay down segments, which are drawn as instanced
 * quads sorted by blend type. Initialize loads the shader and builds one shared quad mesh and
 * index buffer. It also sets up three pools: the emitter list, segment lists keyed by blend type,
 * and a circular instance buffer split into blend-type partitions. Each frame, Update advances the
 * emitters, copies every segment into CBuffer and commits it. Draw, DrawDepth and DrawDistortion
 * then each draw their own partitions with a separate shader technique. The "Big Buffers" video
 * option sets the buffer's capacity and redundancy, and changing it rebuilds the buffer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System.Diagnostics;

namespace CydeTia.Graphics.ThreeDimensional.VertexStreams {
    public static class VStreamBatch {
        /// <summary>
        /// The segment pool's capacity, which is also the instance count used when Big Buffers is
        /// on.
        /// </summary>
        private const int MAX_SEGS = 10000;
        static float Redundancy = 2;
        private static Effect Effect;
        private static string NormalTechnique, DistortTechnique, DepthTechnique;
        private static IndexBuffer IndexBuffer;
        private static VertexBuffer MeshBuffer;
        public static CircularBuffer<BlendType, StreamVertex> CBuffer;
        public static PooledLinkedLists<BlendType, VStreamSeg> Segs;
        public static PooledList<VStreamEmitter> Emitters;

        public static void Initialize(Game game) {
            Effect = game.Content.Load<Effect>("Shaders\\VertexStream");
            NormalTechnique = "Windows";
            DistortTechnique = "WindowsDistort";
            DepthTechnique = "WindowsDepth";
            // The mesh holds a single quad that every instance reuses, and the index buffer holds
            // the quad's indices.
            MeshBuffer = new VertexBuffer(game.GraphicsDevice, VertexSpriteOffset.VertexDeclaration, DrawUtil.RectangleOffsetQuad.Length, BufferUsage.WriteOnly);
            MeshBuffer.SetData(DrawUtil.RectangleOffsetQuad);
            IndexBuffer = new IndexBuffer(game.GraphicsDevice, IndexElementSize.ThirtyTwoBits, DrawUtil.QuadIndexInt.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(DrawUtil.QuadIndexInt);
            Emitters = new PooledList<VStreamEmitter>(500, new Construct<VStreamEmitter>(() => new VStreamEmitter()), true, null, null, null, new InstanceMethod<VStreamEmitter>(VStreamEmitter.Clean));
            // Segments are grouped into one linked list per blend type, using the same partition
            // keys as ParticleBatch.
            Segs = new PooledLinkedLists<BlendType, VStreamSeg>(MAX_SEGS, BlendTypeEqualityComparer.Default, new Construct<VStreamSeg>(() => new VStreamSeg()), true, null, null, null, null, ParticleBatch.PartitionKeys);
            // The capacity and redundancy come from the current option value.
            CBuffer = new CircularBuffer<BlendType, StreamVertex>(GetMax(), GetRedundancy(), BlendTypeEqualityComparer.Default, null, ParticleBatch.PartitionKeys);
            HandleOptionParams();
        }

		private static void HandleOptionParams() {
            // The handler ignores the new string and re-reads the option inside GetMax and
            // GetRedundancy.
            OptionsManager.StringChanges["Video"]["Big Buffers"] += (s) => ResizeBuffer();
		}

        /// <summary>
        /// Builds without the WINDOWS symbol drop calls to this method, so the option subscription
        /// still exists but does nothing there.
        /// </summary>
        [Conditional("WINDOWS")]
		private static void ResizeBuffer() {
            // Capacity and redundancy both come from the same option, so an unchanged redundancy
            // means an unchanged setting. Turning the option On changes redundancy from 2 to 3 and
            // rebuilds the buffer with 10000 slots.
            if (CBuffer.Redundancy == GetRedundancy()) return;
            CBuffer = new CircularBuffer<BlendType, StreamVertex>(GetMax(), GetRedundancy(), BlendTypeEqualityComparer.Default, null, ParticleBatch.PartitionKeys);
            // The new buffer is refilled from the live segments and committed at once, so the next
            // draw still has data.
            CBuffer.Add(Segs);
            CBuffer.CommitChanges();
		}

		/// <summary>
		/// 10000 instances with Big Buffers on, 8000 otherwise.
		/// </summary>
		private static int GetMax() { return OptionsManager.Strings["Video"]["Big Buffers"] == "On" ? MAX_SEGS : 8 * 1000; }
		private static int GetRedundancy() { return OptionsManager.Strings["Video"]["Big Buffers"] == "On" ? 3 : 2; }

        public static void Update() {
            // An emitter whose Update returns true is finished and is removed from the pool list.
            for (int i = 0; i < Emitters.Count; i++) if (Emitters[i].Update()) Emitters.RemoveAt(i);
            // Segments are copied into the buffer and committed every frame, and this has to
            // happen before any of the draw methods run.
            CBuffer.Add(Segs);
            CBuffer.CommitChanges();
        }

        public static void Draw() {
            // Returns early when there are no alpha or additive instances, which leaves device
            // state untouched.
            if (CBuffer.GetPartitionCount(BlendType.Additive) + CBuffer.GetPartitionCount(BlendType.Alpha) <= 0) return;
            ClientManager.Device.Indices = IndexBuffer;
            // The alpha partition is drawn first with non-premultiplied blending, then the blend
            // is switched to additive. Depth is read but not written, and culling is off so both
            // faces of a quad show.
            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
            ClientManager.Device.RasterizerState = RasterizerState.CullNone;
            Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            Effect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
            Effect.Parameters["ColorMap"].SetValue(SpriteSheetManager.LineSheet.Texture);
            Effect.CurrentTechnique = Effect.Techniques[NormalTechnique];
            Effect.CurrentTechnique.Passes[0].Apply();
            CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Alpha);
            ClientManager.Device.BlendState = BlendState.Additive;
            CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Additive);
        }

        /// <summary>
        /// Only the alpha partition is drawn into depth. Blend, depth and rasterizer state are left
        /// as the caller set them.
        /// </summary>
        public static void DrawDepth() {
            if (CBuffer.GetPartitionCount(BlendType.Alpha) <= 0) return;
            ClientManager.Device.Indices = IndexBuffer;
            Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            Effect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
            Effect.Parameters["ColorMap"].SetValue(SpriteSheetManager.LineSheet.Texture);
            Effect.CurrentTechnique = Effect.Techniques[DepthTechnique];
            Effect.CurrentTechnique.Passes[0].Apply();
            CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Alpha);
        }

        /// <summary>
        /// Only the distortion partition is drawn, with the distortion technique.
        /// </summary>
        public static void DrawDistortion() {
            if (CBuffer.GetPartitionCount(BlendType.Distortion) <= 0) return;
            ClientManager.Device.Indices = IndexBuffer;
            Effect.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
            Effect.Parameters["Time"].SetValue(ClientManager.TotalElapsedGameTimeSeconds);
            Effect.Parameters["ColorMap"].SetValue(SpriteSheetManager.LineSheet.Texture);
            Effect.CurrentTechnique = Effect.Techniques[DistortTechnique];
            Effect.CurrentTechnique.Passes[0].Apply();
            CBuffer.DrawInstancedPartition(MeshBuffer, BlendType.Distortion);
        }

		/// <summary>
		/// Takes an emitter from the pool and fills it from the arguments. For the alpha blend it
		/// scales both tints by the sprite light intensity, and it picks a random seed when none is
		/// given. Initialize runs last, once every field is set.
		/// </summary>
		public static VStreamEmitter AddEmitter(float emitterLife, float segLife, string animation, BlendType blend, IAnimated target, Color tint, Color eTint, 
			float eAlpha, VStreamData data, float widthRatio = 1, float fadeWidth = 0, float uStretch = 1, float uShift = 0, float impulse = 0,
			float jitter = 0, float directionMultiplier = -1, float uOffsetRange = 1, float inertiaMultiplier = 0, float fadeInPower = 0,
			float endSpeedRatio = 1, float colorLerpPower = 1, float widthLerpPower = 1, float offsetRatio = 0, bool doAlphaLighting = true,
            bool useVelForDir = true, float seed = float.MinValue) {
            VStreamEmitter eMitter = Emitters.Unpool();
            if (doAlphaLighting && blend == BlendType.Alpha) {
                DrawUtil.MultiplyColorIntensity(ref tint, SatelliteManager.SpriteLightIntensityValue);
                DrawUtil.MultiplyColorIntensity(ref eTint, SatelliteManager.SpriteLightIntensityValue);
            }
            // float.MinValue is the "no seed" value, and it is replaced with a random float in [0,
            // 9999).
            if (seed == float.MinValue) seed = ClientManager.Rand.NextFloat() * 9999;
			eMitter.Animation = SpriteSheetManager.LineSheet.Animations[animation];
			eMitter.Blend = blend; eMitter.Target = target; eMitter.STint = tint;
			// The end tint's alpha is replaced by eAlpha, which the copy overload supplies as a 0
			// to 1 fraction.
			eMitter.ETint = DrawUtil.SetAlpha(eTint, eAlpha);
			data.CopyTo(eMitter.Data);
			eMitter.DirectionMultiplier = directionMultiplier;
			eMitter.LifetimeMax = emitterLife;
            eMitter.Lifetime = emitterLife;
			eMitter.SegLife = segLife;
			eMitter.WidthRatio = widthRatio;
			eMitter.FadeWidth = fadeWidth;
			// The impulse is stored as a magnitude, so a negative value acts like its positive.
			eMitter.Impulse = System.Math.Abs(impulse);
			eMitter.Jitter = jitter;
			// The texture U length per world unit is derived from the animation aspect and the
			// stream width. For example, a reciprocal of 0.25 with uStretch 1, radius 10 and
			// widthRatio 1 gives 0.25 / 20 = 0.0125.
			eMitter.ULength = eMitter.Animation.PixelAspectRatioReciprocal / (uStretch * target.GetRadius() * widthRatio * 2);
			eMitter.UShift = uShift;
            // Each emitter starts at a random U offset in [0, uOffsetRange), so streams sharing
            // one animation don't line up.
            eMitter.LastUOffset = ClientManager.Rand.NextFloat() * uOffsetRange;
			eMitter.InertiaMultiplier = inertiaMultiplier;
			eMitter.FadeInPower = fadeInPower;
			eMitter.EndSpeedRatio = endSpeedRatio;
			eMitter.ColorLerpPower = colorLerpPower;
			eMitter.WidthLerpPower = widthLerpPower;
			eMitter.OffsetRatio = offsetRatio;
			eMitter.Seed = seed;
            eMitter.UseVelForDir = useVelForDir;
			eMitter.Initialize();
			return eMitter;
		}

		/// <summary>
		/// Copies an existing emitter's settings onto a new target. ETint's alpha is turned back
		/// into a 0 to 1 fraction, and widthRatio and uOffsetRange reset to 1. Alpha lighting is
		/// turned off because the copied tints are already lit, and the seed is drawn fresh.
		/// </summary>
		public static VStreamEmitter AddEmitter(float emitterLife, IAnimated target, VStreamEmitter emitter) {
			return AddEmitter(float.MaxValue, emitter.SegLife, emitter.AnimationName, emitter.Blend, target, emitter.STint, emitter.ETint, emitter.ETint.A / 255.0f, emitter.Data, 1, emitter.FadeWidth, emitter.UStretch, emitter.UShift, emitter.Impulse,
emitter.Jitter, emitter.DirectionMultiplier, 1, emitter.InertiaMultiplier, emitter.FadeInPower, emitter.EndSpeedRatio, emitter.ColorLerpPower, emitter.WidthLerpPower, emitter.OffsetRatio, false, emitter.UseVelForDir, float.MinValue);
		}

        /// <summary>
        /// Empties all three pools: emitters, segments and the instance buffer.
        /// </summary>
        public static void Unload() {
            Emitters.Clear();
            Segs.Clear();
            CBuffer.Clear();
        }
    }
}
