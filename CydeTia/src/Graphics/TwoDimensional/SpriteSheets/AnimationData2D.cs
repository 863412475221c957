/*
 * Describes a sprite-sheet animation read from the content pipeline: per-frame sheet locations,
 * sizes and pixel rectangles, plus timing. Each frame is also wrapped as a one-frame
 * sub-animation. Four index functions turn elapsed seconds plus a cell offset into a frame index
 * for looping, stopping, pendulum and reverse playback.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CydeTia.Util;

namespace CydeTia.Graphics.TwoDimensional.SpriteSheets
{
    public class AnimationData2D
    {
        public Vector2[] Locations;
        public Vector2[] Sizes;
        public Vector2 Size;
        public Rectangle[] PixelRects;
        public float AnimationLifetime;
        public float SecondsPerFrame;
        public float SecondsPerFrameReciprocal;
        public int Count;
        private AnimationData2D[] SubAnimations;
        public float PixelAspectRatioReciprocal;

        public AnimationData2D(ContentReader input)
        {
            Locations = input.ReadObject<Vector2[]>();
            Sizes = input.ReadObject<Vector2[]>();
            Size = input.ReadObject<Vector2>();
            PixelRects = input.ReadObject<Rectangle[]>();
            AnimationLifetime = input.ReadSingle();
            SecondsPerFrame = input.ReadSingle();
            Count = input.ReadInt32();

            // Cached so that frame lookups multiply instead of divide.
            SecondsPerFrameReciprocal = 1 / SecondsPerFrame;

            // Height over width of the first frame, e.g. a 64x32 rect gives 0.5.
            PixelAspectRatioReciprocal = 1 / ((float)PixelRects[0].Width / PixelRects[0].Height);

            InitSubAnimations();
        }
        /// <summary>
        /// Wraps one frame as its own animation. It lists itself as its only sub-animation, and its
        /// long frame time keeps it on frame 0.
        /// </summary>
        private AnimationData2D(Vector2 location, Vector2 size, Rectangle pixelRect)
        {
            Locations = new Vector2[] { location };
            Sizes = new Vector2[] { size };
            Size = size;
            PixelRects = new Rectangle[] { pixelRect };
            SubAnimations = new AnimationData2D[] { this };
            Count = 1;
            AnimationLifetime = 999f;
            SecondsPerFrame = 999f;

            SecondsPerFrameReciprocal = 1 / SecondsPerFrame;

            PixelAspectRatioReciprocal = 1 / ((float)pixelRect.Width / pixelRect.Height);
        }
        private void InitSubAnimations()
        {
            SubAnimations = new AnimationData2D[Count];
            for (int i = 0; i < Count; i++)
            {
                SubAnimations[i] = new AnimationData2D(Locations[i], Sizes[i], PixelRects[i]);
            }
        }
        public AnimationData2D SubAnimation(int index)
        {
            // Out-of-range indices are clamped to the first or last frame.
            index = (int)MathHelper.Clamp(index, 0, Count - 1);
            return SubAnimations[index];
        }
        public AnimationData2D RandSubAnim(Random rand)
        {
            return SubAnimation(rand.Next(Locations.Length));
        }
        public ushort LoopLogic(float timeSinceCreation, byte cellOffset = 0)
        {
            // E.g. .1 seconds per frame at t = .35 gives index 3; with Count 3, it wraps to 0.
            int index = (int)(timeSinceCreation * SecondsPerFrameReciprocal) + cellOffset;
            index %= Count;
            return (ushort)index;
        }
        public ushort StopLogic(float timeSinceCreation, byte cellOffset = 0)
        {
            int index = (int)(timeSinceCreation * SecondsPerFrameReciprocal) + cellOffset;
            // Holds the last frame once the animation ends.
            if (index > Count - 1) index = Count - 1;
            return (ushort)index;
        }
        public ushort PendulumLogic(float timeSinceCreation, byte cellOffset = 0)
        {
            int index = (int)(timeSinceCreation * SecondsPerFrameReciprocal) + cellOffset;

            // Odd cycles play forward and even cycles backward. With Count 4, the sequence is
            // 0,1,2,3,3,2,1,0, so each end frame appears twice.
            int cycles = index / Count + 1;
            index %= Count;
            if (cycles % 2 == 0)
            {
                index = Count - 1 - index;
            }

            return (ushort)index;
        }
        public ushort ReverseLogic(float timeSinceCreation, byte cellOffset = 0)
        {
            int index = (int)(timeSinceCreation * SecondsPerFrameReciprocal) + cellOffset;
            index %= Count;
            // Loop index counted from the end, e.g. Count 4 and index 1 gives frame 2.
            return (ushort)(Count - (1 + index));
        }
    }
}
