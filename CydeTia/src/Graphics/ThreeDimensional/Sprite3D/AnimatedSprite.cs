/*
 * Drives one billboard sprite that can follow an IAnimated target, steps through its sprite-sheet
 * frames, and fades through an in, live and out transition phase. The static underscore fields are
 * a shared template: callers fill them, then call Initialize to copy them into a sprite and
 * activate it. After that, ValidityCheck runs each frame to sync with the target, pick the
 * animation cell and blend the current TransitionData; it returns false once the out phase ends.
 * TransferVertexData then writes the blended state into a VertexSprite instance array for drawing.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Sprite3D
{
    public class AnimatedSprite : IVertexTransfer<VertexSprite>
    {
        #region Statics

        /// <summary>
        /// Template values shared by every sprite. They take effect only when Initialize copies
        /// them into a particular instance.
        /// </summary>
        public static TransitionData _InTransition, _LiveTransition, _OutTransition;
        public static float _InTime, _Lifetime, _OutTime;
        public static byte _CellOffset;
        public static IAnimated _Target;
        public static AnimationData2D _Animation;
        public static AnimationType _AnimType;
        public static Color _Tint;
        public static byte _Alpha;
        public static Vector2 _Scale, _Offset;
        public static float _YPosition, _Rotation,_AngularVelocity;
        /// <summary>
        /// Global switch read by ValidityCheck. While false, a dead target does not start any
        /// sprite's out transition.
        /// </summary>
        public static bool _CheckTargetLive;

        #endregion

        #region Non-Statics

        public Vector2 Position;
        public float YPosition,YOffset, Rotation;
        public Color Tint;
        public BlendType Blend;

        /// <summary>
        /// Any object that implements the IAnimated interface to tie this billboard instance to.
        /// </summary>
        public IAnimated Target;
        /// <summary>
        /// Should this instance be disabled if the target is marked as not alive anymore.
        /// </summary>
        public int DeactivateOnTargetDeath;
        /// <summary>
        /// The time in seconds at which this Instance was spawned.
        /// </summary>
        public float CreationTime;
        /// <summary>
        /// Animation frames are timed from this value, not from CreationTime. Deactivation rewrites
        /// CreationTime to restart the transition clock, so keeping this separate stops the frame
        /// sequence from jumping back.
        /// </summary>
        private float AnimStartTime;
        public float Lifetime;

        /// <summary>
        /// The data determining the contents of, and other information on the animation played by this instance.
        /// </summary>
        public AnimationData2D Animation;
        public AnimationType AnimationType;
        /// <summary>
        /// The current index of the texture to display from the animation.
        /// </summary>
        public ushort CellIndex;
        /// <summary>
        /// A value representing an offset in frames of the animation. 
        /// For example, if the animation is 6 frames, and this instance should start 3 frames in, the value on this field should be 3.
        /// </summary>
        public byte CellOffset;
        /// <summary>
        /// The transition data to use on the billboard before it becomes live.
        /// </summary>
        public TransitionData InTransition;
        /// <summary>
        /// The time in seconds it takes to enter a live state.
        /// </summary>
        public float InTransitionDuration;
        /// <summary>
        /// 1 over InTransitionTime
        /// </summary>
        public float InTransitionDurationReciprocal;
        /// <summary>
        /// The transition data to use while live.
        /// </summary>
        public TransitionData LiveTransition;
        /// <summary>
        /// The transition data to use on the billboard after it has left the live state.
        /// </summary>
        public TransitionData OutTransition;
        /// <summary>
        /// The time in seconds it takes to leave the live state.
        /// </summary>
        public float OutTransitionDuration;
        /// <summary>
        /// 1 over OutTransitionTime
        /// </summary>
        public float OutTransitionDurationReciprocal;

        /// <summary>
        /// Contains the currently used transition data. Will be in the range [Invisible, LiveTransitionData]
        /// </summary>
        public TransitionData CurrentTransition;

        /// <summary>
        /// The value to multiply the scale property by
        /// </summary>
        public float ScaleMultiplier;

        /// <summary>
        /// Has this instance not yet entered the "Out" state
        /// </summary>
        public bool Live;

        /// <summary>
        /// ValidityCheck reads this field directly, so it can test activity without triggering the
        /// setter's timestamp logic.
        /// </summary>
        private int _IsActive;

        /// <summary>
        /// The blended offset is scaled by ScaleMultiplier, so the offset grows with the target's
        /// radius.
        /// </summary>
        public Vector2 OffsetPosition { get { return new Vector2(Position.X + CurrentTransition.Offset.X * ScaleMultiplier, Position.Y + CurrentTransition.Offset.Y * ScaleMultiplier);}}

        public int IsActive
        {
            get { return _IsActive; }
            set
            {
                _IsActive = value;
                // Activation stamps the current time as both the transition clock and the
                // animation clock, which restarts the in phase.
                if (value == 1)
                {
                    CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                    AnimStartTime = CreationTime;
                    Live = true;
                } 
                else
                {
                    // Deactivation during the in or live phase freezes the current blended look as
                    // LiveTransition. It then zeroes Lifetime and InTransitionDuration and
                    // backdates CreationTime by Epsilon, so the next ValidityCheck sees now >
                    // aliveMax = 0 and fades out from the current state. For example, with In 0.5
                    // and Lifetime 2, deactivating at age 1 starts the out phase immediately. A
                    // sprite already fading out is left unchanged.
                    if ((ClientManager.TotalElapsedGameTimeSeconds - CreationTime) < (InTransitionDuration + Lifetime))
                    {
                        LiveTransition = CurrentTransition;
                        CreationTime = ClientManager.TotalElapsedGameTimeSeconds - MathUtil.Epsilon;
                        Lifetime = 0;
                        InTransitionDuration = 0;
                        Live = false;
                    }
                }
            }
        }

        #endregion

        public AnimatedSprite() { }

        /// <summary>
        /// The animation is looked up by name in the projectile sprite sheet. Scale, offset and
        /// angular velocity form the live state, which is fully opaque (alpha 255). Lifetime
        /// defaults to one second.
        /// </summary>
        public AnimatedSprite(Vector2 offsetPosition, float scaleX, float scaleY, float yPosition, float rotation, float angularVelocity, string animationName, Color tint, BlendType blend, AnimationType animationType, ref TransitionData inTransition, float inTransitionDuration, ref TransitionData outTransition, float outTransitionDuration, byte cellOffset = 0)
        {
            CurrentTransition.Offset = offsetPosition;
            YPosition = yPosition;
            Rotation = rotation;
            Tint = tint;
            Blend = blend;
            DeactivateOnTargetDeath = 1;
            Lifetime = 1;
            Animation = SpriteSheetManager.ProjectileSheet.Animations[animationName];
            AnimationType = animationType;
            InTransition = inTransition;
            InTransitionDuration = inTransitionDuration;
            OutTransition = outTransition;
            OutTransitionDuration = outTransitionDuration;
            LiveTransition.Scale.X = scaleX;
            LiveTransition.Scale.Y = scaleY;
            LiveTransition.Offset = offsetPosition;
            LiveTransition.Alpha = 255;
            LiveTransition.AngularVelocity = angularVelocity;
            CellOffset = cellOffset;
        }

        /// <summary>
        /// This shortcut uses white tint, no start frame offset and TDManager.AlphaRotationZero for
        /// both in and out, with zero durations, so the sprite has no fade in either direction.
        /// </summary>
        public AnimatedSprite(Vector2 offsetPosition, float scaleX, float scaleY, float yPosition, float rotation, float angularVelocity, string animationName, BlendType blend, AnimationType animationType)
        {
            CurrentTransition.Offset = offsetPosition;
            YPosition = yPosition;
            Rotation = rotation;
            Tint = Color.White;
            Blend = blend;
            DeactivateOnTargetDeath = 1;
            Lifetime = 1;
            Animation = SpriteSheetManager.ProjectileSheet.Animations[animationName];
            AnimationType = animationType;
            InTransition = TDManager.AlphaRotationZero;
            InTransitionDuration = 0;
            OutTransition = TDManager.AlphaRotationZero;
            OutTransitionDuration = 0;
            LiveTransition.Scale.X = scaleX;
            LiveTransition.Scale.Y = scaleY;
            LiveTransition.Offset = offsetPosition;
            LiveTransition.Alpha = 255;
            LiveTransition.AngularVelocity = angularVelocity;
            CellOffset = 0;
        }

        /// <summary>
        /// This must run after the static template fields are set. Lifetime is assigned before
        /// IsActive = 1, so the setter's timestamps start a fresh cycle.
        /// </summary>
        public static void Initialize(AnimatedSprite sprite)
        {
            sprite.CellIndex = 0;
            sprite.CellOffset = _CellOffset;
            sprite.InTransition = _InTransition;
            sprite.InTransitionDuration = _InTime;
            // The reciprocals are cached so that ValidityCheck can turn elapsed time into a 0 to 1
            // blend factor by multiplying.
            sprite.InTransitionDurationReciprocal = 1.0f / _InTime;
            sprite.OutTransition = _OutTransition;
            sprite.OutTransitionDuration = _OutTime;
            sprite.OutTransitionDurationReciprocal = 1.0f / _OutTime;
            sprite.Animation = _Animation;
            sprite.AnimationType = _AnimType;
            sprite.Tint = _Tint;
            sprite.LiveTransition.Alpha = _Alpha;
            sprite.LiveTransition.Scale = _Scale;
            sprite.LiveTransition.Offset = _Offset;
            sprite.YPosition = _YPosition;
            sprite.LiveTransition.AngularVelocity = _AngularVelocity;
            sprite.Rotation = _Rotation;
            sprite.Target = _Target;
            sprite.DeactivateOnTargetDeath = 1;
            sprite.Lifetime = _Lifetime;
            sprite.IsActive = 1;
            // The template's in and out scale and offset act as per-component factors of the live
            // values, so this multiplication must follow the LiveTransition assignments. For
            // example, a live scale of (2,2) with an in scale of (0.5,0.5) starts the sprite at
            // (1,1).
            sprite.InTransition.Scale.X *= sprite.LiveTransition.Scale.X;
            sprite.InTransition.Scale.Y *= sprite.LiveTransition.Scale.Y;
            sprite.InTransition.Offset.X *= sprite.LiveTransition.Offset.X;
            sprite.InTransition.Offset.Y *= sprite.LiveTransition.Offset.Y;
            sprite.OutTransition.Scale.X *= sprite.LiveTransition.Scale.X;
            sprite.OutTransition.Scale.Y *= sprite.LiveTransition.Scale.Y;
            sprite.OutTransition.Offset.X *= sprite.LiveTransition.Offset.X;
            sprite.OutTransition.Offset.Y *= sprite.LiveTransition.Offset.Y;
        }

        public static bool ValidityCheck(AnimatedSprite sprite)
        {
            bool stillValid = true;
            if (sprite.Target != null)
            {
                // Requiring _IsActive == 1 means a dead target triggers deactivation only once,
                // and setting IsActive to 0 starts the out fade.
                if (sprite._IsActive == 1 && _CheckTargetLive && sprite.DeactivateOnTargetDeath == 1 && sprite.Target.IsLive() == 0)
                {
                    sprite.IsActive = 0;
                } 
                var targetPos = sprite.Target.GetPosition();
                // Target X and Z become the sprite's plane position, and target Y becomes YOffset.
                // The scale factor is radius times √2, so a radius of 1 gives about 1.414. Without
                // a target, ScaleMultiplier keeps whatever value it had.
                sprite.ScaleMultiplier = sprite.Target.GetRadius() * MathUtil.SqrtTwo;
                sprite.Position.X = targetPos.X; sprite.YOffset = targetPos.Y; sprite.Position.Y = targetPos.Z;
            }
            float totalTime = ClientManager.TotalElapsedGameTimeSeconds - sprite.AnimStartTime;
            // Single-frame animations skip frame selection and keep the CellIndex they already
            // have, which Initialize sets to 0.
            if (sprite.Animation.Count > 1)
            {
                switch (sprite.AnimationType)
                {
                    case AnimationType.Loop:
                        sprite.CellIndex = sprite.Animation.LoopLogic(totalTime, sprite.CellOffset);
                        break;
                    case AnimationType.Stop:
                        sprite.CellIndex = sprite.Animation.StopLogic(totalTime, sprite.CellOffset);
                        break;
                    case AnimationType.Pendulum:
                        sprite.CellIndex = sprite.Animation.PendulumLogic(totalTime, sprite.CellOffset);
                        break;
                    case AnimationType.Reverse:
                        sprite.CellIndex = sprite.Animation.ReverseLogic(totalTime, sprite.CellOffset);
                        break;
                }
            }

            float now = ClientManager.TotalElapsedGameTimeSeconds - sprite.CreationTime;
            float alpha;
            TransitionData transFrom, transTo;
            // With In 0.5, Lifetime 2 and Out 1: at now 0.25 the sprite blends in to live with
            // alpha 0.5; at now 1 it is fully live; at now 3 it blends live to out with alpha (3 -
            // 2.5) * 1 = 0.5; and from now 3.5 on the sprite is reported invalid.
            float aliveMax = sprite.InTransitionDuration + sprite.Lifetime;
            if (now < sprite.InTransitionDuration)
            {
                transFrom = sprite.InTransition;
                transTo = sprite.LiveTransition;
                alpha = now * sprite.InTransitionDurationReciprocal;
            }
            else if (now < aliveMax)
            {
                transFrom = sprite.LiveTransition;
                transTo = sprite.LiveTransition;
                alpha = 1;
            }
            else
            {
                sprite.Live = false;
                transFrom = sprite.LiveTransition;
                transTo = sprite.OutTransition;
                alpha = (now - aliveMax) * sprite.OutTransitionDurationReciprocal;
                if (alpha >= 1)
                {
                    // Clearing Target drops the reference, and returning false tells the caller
                    // the sprite has finished.
                    sprite.Target = null;
                    stillValid = false;
                }
            }

            TransitionData.SmoothTransition(ref transFrom, ref transTo, alpha, out sprite.CurrentTransition);

            // Rotation accumulates the blended angular velocity each call, scaled by the frame's
            // time-smoothing factor.
            sprite.Rotation += sprite.CurrentTransition.AngularVelocity * ClientManager.TimeSmoothMultiplier;
            return stillValid;
        }

        public void TransferVertexData(VertexSprite[] instanceData, ref int index)
        {
            // When the array is full, the method returns without writing or advancing index, so
            // extra sprites are dropped from this batch.
            if (index == instanceData.Length)
            { return; }
            instanceData[index].Position = OffsetPosition;
            instanceData[index].Rotation = Rotation;
            
            instanceData[index].Scale = (CurrentTransition.Scale * ScaleMultiplier);
            instanceData[index].TexCoordLocation = Animation.Locations[CellIndex];
            instanceData[index].TexCoordSize = Animation.Size;
            instanceData[index].TintColor = Tint;

            // Transition alpha and tint alpha are multiplied and normalised to 0–255. For example,
            // 128 * 255 / 255 = 128, but 128 * 128 / 255 ≈ 64.
            instanceData[index].TintColor.A = (byte)(CurrentTransition.Alpha * Tint.A * MathUtil.OneOver255);
            // The sprite's own height is scaled with the target size and added on top of the
            // target's Y.
            instanceData[index].YPosition = YOffset + YPosition * ScaleMultiplier;
            ++index;
        }


        /// <summary>
        /// The reciprocal is updated together with the duration, so that the out blend in
        /// ValidityCheck stays consistent with it.
        /// </summary>
        public void SetOutDuration(float duration)
        {
            OutTransitionDuration = duration;
            OutTransitionDurationReciprocal = 1.0f / duration;
        }
    }
}
