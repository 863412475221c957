namespace CydeTia.Graphics.ThreeDimensional.VertexStreams
{
    using System;
    using Microsoft.Xna.Framework;
    using CydeTia.Audio;
    using CydeTia.Gameplay;
    using CydeTia.Graphics.Cameras;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Interfaces;
    using CydeTia.Util;
    using CydeTia.Util.DataStructures;

    /// <summary>
    /// VStreamEmitters follow some target IAnimated, making a new segment whenever the emitter is too different, or too old.
    /// </summary>
    public class VStreamEmitter
    {
        /// <summary>
        /// The blend type of this emitter. Batches all segments from this emitter into one draw call.
        /// </summary>
        public BlendType Blend;
        /// <summary>
        /// The tint of the starting points of the segments.
        /// </summary>
        public Color STint;
        /// <summary>
        /// The tint of the ending points of the segments (before this emitter becomes extinct).
        /// </summary>
        public Color ETint;
        /// <summary>
        /// The IAnimated object this emitter follows around. Never assume it's null.
        /// </summary>
        public IAnimated Target;
        /// <summary>
        /// Used mainly for the static VStreamData constants. Generally you shouldn't change this after construction.
        /// </summary>
        public VStreamData Data;
        /// <summary>
        /// The maximum lifetime of this emitter, in seconds.
        /// </summary>
        public float LifetimeMax;
        /// <summary>
        /// The current lifetime of this emitter, in seconds.
        /// </summary>
        public float Lifetime;
        /// <summary>
        /// The lifetime of individual segments, in seconds.
        /// </summary>
        public float SegLife;
        /// <summary>
        /// The U texture property length of the texture per this length of the target's velocity.
        /// </summary>
        public float ULength;
        /// <summary>
        /// The U offset of the texture is increased by this much*(TotalElapsedGameTimeSeconds-startTime), where startTime is when this emitter just spawned.
        /// </summary>
        public float UShift;
        /// <summary>
        /// Determines the size of the fade at each end (R) and in the middle (G) of the verticies. Used inside a shader.
        /// </summary>
        public float FadeWidth;
        /// <summary>
        /// The initial width of the segments is this value*target.getradius().
        /// </summary>
        public float WidthRatio;
        /// <summary>
        /// The minimum impulse of each end of each segment.
        /// </summary>
        public float Impulse;
        /// <summary>
        /// The minimum jitter of segments.
        /// </summary>
        public float Jitter;
        /// <summary>
        /// The impulse multiplier when velocity decides the direction for the segment.
        /// </summary>
        public float DirectionMultiplier;
        /// <summary>
        /// The animation (determines UV's).
        /// </summary>
        public AnimationData2D Animation;
        /// <summary>
        /// The name of the animation frame.
        /// </summary>
        public string AnimationName;
        /// <summary>
        /// The active segment currently being updated and lengthened.
        /// </summary>
        private VStreamSeg ActiveSeg;
        /// <summary>
        /// The starting U offset of the current segment (already factored into the creation of the currentSeg).
        /// </summary>
        public float LastUOffset;
        /// <summary>
        /// The last frame's length of the currSeg.
        /// </summary>
        private float LastLength;
        /// <summary>
        /// The game time from the last segment's creation completion.
        /// </summary>
        private float TimeOfLastSeg;
        /// <summary>
        /// The width of the last segment.
        /// </summary>
        private float LastWidth;
        /// <summary>
        /// The alpha for the last segment.
        /// </summary>
        private float LastAlpha;
        /// <summary>
        /// The jitter of the last segment.
        /// </summary>
        private float LastJitter;
        /// <summary>
        /// The impulse of the last segment.
        /// </summary>
        private float LastImpulse;
        /// <summary>
        /// The value to divide the U texture U coord length by. This is only used in the current segment's creation.
        /// </summary>
        public float UStretch;
        /// <summary>
        /// If true, automatically create a new segment next frame and set ForceNewSegment to false.
        /// </summary>
        public bool ForceNewSegment;
        /// <summary>
        /// The amount of velocity translated into causing the segments to shoot backwards. Velocity should not be able to override this amount.
        /// </summary>
        public float InertiaMultiplier;
        /// <summary>
        /// Determines the power at which the fade of the segments increases (starting from 0).
        /// </summary>
        public float FadeInPower;
        /// <summary>
        /// The ratio of velocity to make the ending of each segment go in, rather than being the direction the emitter is going in.
        /// </summary>
        public float EndSpeedRatio;
        /// <summary>
        /// The power function for the color lerping of each segment. 1 is perfectly linear.
        /// </summary>
        public float ColorLerpPower;
        /// <summary>
        /// The power function for the width lerping of the segment. 1 is perfectly linear.
        /// </summary>
        public float WidthLerpPower;
        /// <summary>
        /// The amount of radius lengths to subtract from the center of the target before the emitter starts, in the direction its traveling. This will couse a bend near the start.
        /// </summary>
        public float OffsetRatio;
        /// <summary>
        /// If true, the segment generally directions itself toward the direction the emitter is going. Else, the emitter will simply direction itself toward the face direction.
        /// </summary>
        public bool UseVelForDir;
        /// <summary>
        /// The seed for the emitter.
        /// </summary>
        public float Seed;

        public VStreamEmitter()
        {
            // The default constructor leaves every other field at zero, so callers must set
            // SegLife, Animation, Target and the rest before use; only Data gets usable values
            // here.
            Data = new VStreamData(null, null, null, null, 1000, 0.995f, 1, 0, 10);
        }
        public VStreamEmitter(BlendType blend, float startAlpha, float endAlpha, VStreamData data, float segLife, string animation, float uShift, float uStretch,
            float fadeWidth, float widthRatio, float impulse, float jitter, float directionMultiplier, float inertiaMultiplier=-0.275f, float endSpeedRatio = 0.5f, float fadeInPower = 0.25f,
            float colorLerpPower = 1, float widthLerpPower = 1, float offsetRatio = 0, bool useVelForDir = true)
        {
            Blend = blend;
            // Alphas are given as 0 to 1 and scaled to a byte, so 0.5 becomes 127; the RGB
            // channels are passed as 1 on the byte scale.
            STint = new Color(1, 1, 1, (int)(byte)(255f * startAlpha));
            ETint = new Color(1, 1, 1, (int)(byte)(255f * endAlpha));
            Data = data;
            SegLife = segLife;
            AnimationName = animation;
            UShift = uShift;
            UStretch = uStretch;
            FadeWidth = fadeWidth;
            WidthRatio = widthRatio;
            Impulse = impulse;
            Jitter = jitter;
            DirectionMultiplier = directionMultiplier;
            InertiaMultiplier = inertiaMultiplier;
            EndSpeedRatio = endSpeedRatio;
            FadeInPower = fadeInPower;
            ColorLerpPower = colorLerpPower;
            WidthLerpPower = widthLerpPower;
            OffsetRatio = offsetRatio;
            UseVelForDir = useVelForDir;
        }

        public bool Update()
        {
            // Lifetime counts down, so it must be set above zero before the first Update or the
            // emitter disposes at once.
            Lifetime -= ClientManager.ElapsedGameTimeSeconds;
            // Returning true tells the caller this emitter has ended; Dispose clears Target, so
            // Update must not run again afterwards.
            if (Lifetime <= 0 || Target.IsLive() != 1)
                return Dispose();
            // When CreateNewSegment declines (zero width or out of view), no segment is live and
            // this frame does nothing more; the next frame tries again.
            if (ActiveSeg == null || ForceNewSegment)
                if (!CreateNewSegment())
                    return false;
            // The end of the active segment is dragged to the target every frame, which lengthens
            // the segment until it is split off.
            ActiveSeg.Vertex.EPosition = GetPosition();
            ActiveSeg.Vertex.EDirection = GetDirection() ;
            ActiveSeg.Vertex.DetachTime = ClientManager.TotalElapsedGameTimeSeconds;
            float segTime = ClientManager.TotalElapsedGameTimeSeconds - ActiveSeg.Vertex.CreationTime;
            float segDistance = (ActiveSeg.Vertex.EPosition - ActiveSeg.GetStartPosition()).Length();
            float dot = Vector3.Dot(ActiveSeg.Vertex.Direction, ActiveSeg.Vertex.EDirection);
            ActiveSeg.Vertex.Length = segDistance;
            // A split needs both the minimum age and the minimum distance, then any one of: too
            // old relative to SegLife, turned too far (dot below threshold), or too long.
            if (segTime > Data.MinTime && segDistance >= Data.MinDistance&& (segTime > SegLife * Data.TimeRatioThreshold || dot < Data.DotThreshold || segDistance > Data.DistanceThreshold))
                CreateNewSegment();
            // Stays false while the emitter is alive, even when a segment was split off this
            // frame.
            return false;
        }

        /// <summary>
        /// Closes off the active segment and starts a new one at the target. The new segment's
        /// start values copy the last segment's end values so the ribbon stays continuous. Returns
        /// false when no segment is started.
        /// </summary>
        private bool CreateNewSegment()
        {
            ForceNewSegment = false;
            if (ActiveSeg != null)
            {
                // Freeze the finished segment's end direction and impulse, then remember its end
                // values as the start of the next one.
                ActiveSeg.Vertex.EDirection = GetDirectionWithImpulse();
                ActiveSeg.Vertex.EImpulse = GetEImpulse();
                LastLength = ActiveSeg.Vertex.Length;
                LastJitter = ActiveSeg.Vertex.EJitter;
                LastWidth = ActiveSeg.Vertex.EWidth;
                LastImpulse = ActiveSeg.Vertex.EImpulse;
            }
            // A zero or negative width draws nothing, so the chain is cut and the next segment
            // starts with no carried length.
            if (WidthRatio <= 0)
            {
                LastLength = 0;
                LastImpulse = Impulse;
                return DoEndSegmentLogic();
            }
            var pos = GetPosition();
            // The sphere covers how far the segment can drift in its lifetime: the last length
            // plus SegLife times (impulse plus 60 times the speed toward the camera). For example,
            // LastLength 10, SegLife 0.5, Impulse 20 and speed 0.5 give a radius of 10 + 0.5 * 50
            // = 35.
            var bs = new BoundingSphere(pos, LastLength + SegLife * (Impulse + 60 * Math.Max(0,CameraManager.ActiveCamera.GetVelocityComponentToTarget(pos, Target.GetVelocity()))));
            // Segments that cannot reach the view are skipped, and the running segment is ended so
            // no stretched segment bridges the gap.
            if (CameraManager.ActiveCamera.FrustumWithDollyOut.Contains(bs) == ContainmentType.Disjoint)
                return DoEndSegmentLogic();
            ActiveSeg = VStreamBatch.Segs.Unpool(Blend).Value;
            float alpha = Data.AlphaLogic(this);
            ActiveSeg.Vertex.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
            ActiveSeg.Vertex.DetachTime = ClientManager.TotalElapsedGameTimeSeconds;
            ActiveSeg.Vertex.Direction = GetDirectionWithImpulse();
            ActiveSeg.Vertex.EDirection = ActiveSeg.Vertex.Direction;
            ActiveSeg.Vertex.EJitter = Jitter * Data.JitterLogic(this);
            ActiveSeg.Vertex.EImpulse = LastImpulse;
            ActiveSeg.Vertex.EPosition = pos;
            ActiveSeg.Vertex.ETint = DrawUtil.MultiplyAlpha(ETint, alpha);
            // The factor 2 turns the radius-based width into a full diameter. Initialize stores
            // LastWidth without this factor.
            ActiveSeg.Vertex.EWidth = Target.GetRadius() * WidthRatio * Data.WidthLogic(this) * 2;
            ActiveSeg.Vertex.FadeWidth = FadeWidth;
            ActiveSeg.Vertex.SImpulse = LastImpulse;
            ActiveSeg.Vertex.Length  = 0;
            ActiveSeg.Vertex.Lifetime = SegLife;
            ActiveSeg.Vertex.Position = ActiveSeg.Vertex.EPosition;
            ActiveSeg.Vertex.SJitter = LastJitter;
            ActiveSeg.Vertex.STint = DrawUtil.MultiplyAlpha(STint, LastAlpha);
            ActiveSeg.Vertex.SWidth = LastWidth;
            ActiveSeg.Vertex.TexCoordLocation = Animation.Locations[0];
            ActiveSeg.Vertex.TexCoordSize = Animation.Size;
            ActiveSeg.Vertex.UShift = UShift;
            ActiveSeg.Vertex.EndSpeedRatio = EndSpeedRatio;
            ActiveSeg.Vertex.FadeInPower = FadeInPower;
            ActiveSeg.Vertex.ColorLerpPower = ColorLerpPower;
            ActiveSeg.Vertex.WidthLerpPower = WidthLerpPower;
            ActiveSeg.Vertex.EndSegment = 0;
            // The U offset moves on by the last segment's length in texture units plus the scroll
            // time since then, so the texture lines up across segment joins.
            LastUOffset += LastLength * ULength + (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSeg) * UShift;
            TimeOfLastSeg = ClientManager.TotalElapsedGameTimeSeconds;
            // The width of the texture coordinate is scaled by ULength after the animation size is
            // copied in, so the frame spans ULength times its own width.
            ActiveSeg.Vertex.TexCoordSize.X *= ULength;
            ActiveSeg.Vertex.TexCoordLocation.X += LastUOffset;
            LastAlpha = alpha;
            return true;
        }
        private bool Dispose()
        {
            // A zero end impulse stops the last segment's end from drifting once the emitter is
            // gone.
            if (ActiveSeg != null)
                ActiveSeg.Vertex.EImpulse = 0;
            DoEndSegmentLogic();
            Target = null;
            Animation = null;
            ActiveSeg = null;
            return true;
        }
        private Vector3 GetDirection()
        {
            // Faces along velocity or along the face direction. SmartNormalize is used because the
            // velocity can be zero.
            return SVector3.SmartNormalize((UseVelForDir ? Target.GetVelocity() : Target.GetFaceDirection().ToV3()) * DirectionMultiplier);
        }
        private Vector3 GetDirectionWithImpulse()
        {
            // Blends the per-frame direction push with the backwards pull from inertia;
            // InertiaMultiplier defaults to a negative value, so the pull points against the
            // motion.
            return SVector3.Normalize(GetDirection() * Math.Max(1, Impulse) * MathUtil.OneOver60 + InertiaMultiplier* Target.GetVelocity2D().ToV3());
        }
        private Vector3 GetPosition()
        {
            // With OffsetRatio 0 this is the target's centre. A negative ratio moves the start
            // behind the target, along its direction, by that many radii.
            return Target.GetPosition() + GetDirection() * OffsetRatio*Target.GetRadius();
        }
        private float GetEImpulse()
        {
            // The inertia term is scaled by 60 to match the per-second impulse, while
            // GetDirectionWithImpulse scales the other term by one sixtieth instead.
            return (GetDirection() * Impulse * Data.ImpulseLogic(this) + InertiaMultiplier * 60 * Target.GetVelocity2D().ToV3()).Length();
        }
        private bool DoEndSegmentLogic()
        {
            if (ActiveSeg != null)
            {
                // EndSegment marks the segment as the last one of its chain so it is no longer
                // joined to a following segment.
                ActiveSeg.Vertex.EndSegment = 1;
                ActiveSeg = null;
            }
            return false;
        }
        /// <summary>
        /// Target and Data must be set first. This resets the carried values so the first segment
        /// starts with no length and the current width, jitter and alpha.
        /// </summary>
        public void Initialize()
        {
            LastLength = 0;
            TimeOfLastSeg = ClientManager.TotalElapsedGameTimeSeconds;
            LastWidth = WidthRatio * Target.GetRadius() * Data.WidthLogic(this);
            LastJitter = Jitter * Data.JitterLogic(this);
            LastImpulse = Impulse;
            LastAlpha = Data.AlphaLogic(this);
            ForceNewSegment = false;
            ActiveSeg = null;
        }
        /// <summary>
        /// Changes the ending width of the segments to a ratio of the target radius. The actual width  is this value*target radius* current function value.
        /// </summary>
        /// <param name="widthRatio"></param>
        public VStreamEmitter SetWidthRatio(float widthRatio)
        {
            WidthRatio = widthRatio;
            return this;
        }
        /// <summary>
        /// Returns the current lifetime as a value from 1 (start) to 0 (end).
        /// </summary>
        public float LifeRatio
        {
            get
            {
                // No guard for LifetimeMax being zero.
                return Lifetime / LifetimeMax;
            }
        }
        public static void Clean(VStreamEmitter emitter)
        {
            emitter.Dispose();
        }
        /// <summary>
        /// Data is copied into a fresh instance so the clone can change it without affecting this
        /// emitter. Target, Lifetime, ULength, Animation and the carried state are not copied.
        /// </summary>
        public VStreamEmitter Clone(InstanceMethod<VStreamEmitter> modify = null)
        {
            var data = new VStreamData(null, null, null, null, 1000, 0.995f, 1, 0, 10);
            Data.CopyTo(data);
            var em = new VStreamEmitter(Blend, STint.A / 255f, ETint.A / 255f, data, SegLife, AnimationName, UShift, UStretch,
                FadeWidth, WidthRatio, Impulse, Jitter, DirectionMultiplier, InertiaMultiplier, EndSpeedRatio, FadeInPower, ColorLerpPower, WidthLerpPower, OffsetRatio, UseVelForDir);
            if (modify != null)
                modify(em);
            return em;
        }
    }
}
