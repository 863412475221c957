/*
 * Scatters the rectangles of a control and all its descendants to a random scale, rotation and
 * offset, then eases each back to its laid-out state while fading it in, starting them one after
 * another in tree order or a shuffled order. UniqueTransition gathers every rectangle depth-first
 * into VertexData, caches the first-seen layout per control in DefaultStates and, when RandomOrder
 * is set, a shuffled order in IndexMaps. RecurseAnimate then walks the same depth-first order with
 * a running index, so all three line up. Rand is reseeded from Seed plus the control index on each
 * call, so a rectangle draws the same random values every frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.GUI
{
    public class UIAnimScramble : UIAnimData
    {
        public Vector2 MaxTranslation;
        public Vector2 MaxScale;
        public float RotationMin;
        public float RotationMax;
        public float TranslatePower;
        public float ScalePower;
        public float RotationPower;
        public float TranslateExtremaPower;
        public float ScaleExtremaPower;
        public float RotationExtremaPower;
        /// <summary>
        /// Unity, from 0 to 1, sets how much the rectangles' animations overlap; see the timing in
        /// UniqueTransition.
        /// </summary>
        public float Unity;
        public bool RandomOrder;

        private List<VertexUIRect> VertexData;
        private int Seed;
        private Random Rand;

        private float TransitionFrame;
        private float StartFrame;
        private float ParentAlpha;
        private UIControl MasterControl;
        private Dictionary<UIControl, List<VertexUIRect>> DefaultStates;
        private Dictionary<UIControl, Dictionary<ushort, ushort>> IndexMaps;

        public UIAnimScramble(Vector2 minTrans, Vector2 maxTrans, 
            Vector2 minScale, Vector2 maxScale, 
            float rotationMin = 0, float rotationMax = 0, 
            float translatePower = 1, float scalePower = 1, float rotationPower = 1,
            float translationExtremaPower = 1, float scaleExtremaPower = 1, float rotationExtremaPower = 1,
            float unity = 0.5f, bool randomOrder = false, int seed = 0)
            : base(minTrans, minScale, 0.0f)
        {
            MaxTranslation = maxTrans;
            MaxScale = maxScale;
            RotationMin = rotationMin;
            RotationMax = rotationMax;
            TranslatePower = translatePower;
            ScalePower = scalePower;
            RotationPower = rotationPower;
            TranslateExtremaPower = translationExtremaPower;
            ScaleExtremaPower = scaleExtremaPower;
            RotationExtremaPower = rotationExtremaPower;
            Unity = unity;
            RandomOrder = randomOrder;
            VertexData = new List<VertexUIRect>();
            DefaultStates = new Dictionary<UIControl, List<VertexUIRect>>();
            IndexMaps = new Dictionary<UIControl, Dictionary<ushort, ushort>>();
            // A seed of 0 means one is drawn from ClientManager.Rand, so instances built with the
            // defaults scatter differently.
            if (seed == 0)
                seed = ClientManager.Rand.Next(Int32.MaxValue);
            Seed = seed;
        }

        public override void UniqueTransition(UIControl control, int index, RectangleF desiredRect, float transition)
        {
            VertexData.Clear();
            if (!DefaultStates.ContainsKey(control))
                InitDefaultStates(control);

            // Reseeding on each call, rather than keeping one Random, makes every rectangle's
            // scattered start identical from frame to frame.
            Rand = new Random(Seed + index);
            if (RandomOrder && !IndexMaps.ContainsKey(control))
                InitIndexMaps(control);
            RecurseVertexData(control);
            // Requires control.Parent to be set.
            ParentAlpha = control.Parent.AlphaMultiplier;
            MasterControl = control;

            // With N rectangles, each animates for TransitionFrame and starts StartFrame after the
            // one before, and the last always ends at transition 1. For N = 4 and Unity 0.5,
            // TransitionFrame is 0.625 and StartFrame 0.125, so rectangle 3 runs from 0.375 to
            // 1.0; Unity 1 runs all at once and Unity 0 runs them one by one.
            TransitionFrame = MathHelper.Lerp(1.0f / VertexData.Count, 1.0f, Unity);
            StartFrame = MathHelper.Lerp(1.0f / VertexData.Count, 0.0f, Unity);
            ushort _index = 0;
            RecurseAnimate(control, ref _index, transition);
        }

        private void RecurseVertexData(UIControl control)
        {
            for (int i = 0; i < control.UIRectData.Length; i++)
                VertexData.Add(control.UIRectData[i]);
            IEnumerable<UIControl> children = control.GetChildren();
            if(children != null)
                foreach (UIControl child in children)
                    RecurseVertexData(child);
        }

        private void RecurseAnimate(UIControl control, ref ushort index, float transition)
        {
            for (int i = 0; i < control.UIRectData.Length; i++)
            {
                ushort transitionIndex = index;
                if(RandomOrder)
                    transitionIndex = IndexMaps[MasterControl][index];

                VertexUIRect vert = VertexData[index];
                float frame = (transition - transitionIndex * StartFrame) / TransitionFrame;
                // Not started yet: collapse it and burn the five draws a running rectangle would
                // make, so later rectangles still get the same values as on other frames.
                if (frame < 0.0f)
                {
                    for (int r = 0; r < 5; r++)
                        Rand.NextDouble();
                    vert.Height = 0.0f;
                    vert.Length = 0.0f;
                    control.UIRectData[i] = vert;
                    index++;
                    continue;
                }
                frame = Math.Min(frame, 1.0f);
                float revFrame = 1.0f - frame;

                // Direction is restored from the cached layout each frame, so the rotation applied
                // below never accumulates.
                vert.Direciton = DefaultStates[MasterControl][index].Direciton;
                Vector2 side = new Vector2(vert.Direciton.Y, -vert.Direciton.X);
                // Offset runs from Position to the rectangle's center: half the length along the
                // direction plus half the height along its side. Scaling and rotating it, then
                // subtracting it from center, turns and scales the rectangle about its center.
                Vector2 offset = new Vector2(vert.Direciton.X * vert.Length * 0.5f + side.X * vert.Height * 0.5f,
                                             vert.Direciton.Y * vert.Length * 0.5f + side.Y * vert.Height * 0.5f);
                Vector2 center = new Vector2(vert.Position.X + offset.X, vert.Position.Y + offset.Y);
                
                float invFrameS = (float)Math.Pow(frame, ScalePower);
                // At frame 1 the powered lerp reaches 1 and the scale is back to normal; this draw
                // and the four below are the five per rectangle.
                float scaleX = MathHelper.Lerp(MathUtil.LerpExtrema(Scale.X, MaxScale.X, (float)Rand.NextDouble(), ScaleExtremaPower), 1.0f, invFrameS);
                float scaleY = MathHelper.Lerp(MathUtil.LerpExtrema(Scale.Y, MaxScale.Y, (float)Rand.NextDouble(), ScaleExtremaPower), 1.0f, invFrameS);
                offset.X *= scaleX;
                offset.Y *= scaleY;
                // Rotation here and the translation offset below shrink by powers of revFrame, so
                // both reach zero at frame 1.
                float angle = MathUtil.LerpExtrema(RotationMin, RotationMax, (float)Rand.NextDouble(), RotationExtremaPower) * (float)Math.Pow(revFrame, RotationPower);
                float cos = (float)Math.Cos(angle);
                float sin = (float)Math.Sin(angle);
                offset = MathUtil.RotateVector2(offset, cos, sin);

                vert.Length *= scaleX;
                vert.Height *= scaleY;
                vert.Position = center - offset;
                vert.Direciton = MathUtil.RotateVector2(vert.Direciton, cos, sin);

                float invFrameT = (float)Math.Pow(revFrame, TranslatePower);
                vert.Position.X += MathUtil.LerpExtrema(Translation.X, MaxTranslation.X, (float)Rand.NextDouble(), TranslateExtremaPower) * invFrameT;
                vert.Position.Y += MathUtil.LerpExtrema(Translation.Y, MaxTranslation.Y, (float)Rand.NextDouble(), TranslateExtremaPower) * invFrameT;
                // Fades in with the frame, capped by the parent's alpha.
                vert.Tint.A = (byte)(ParentAlpha * frame * 255.0f);
                control.UIRectData[i] = vert;
                index++;
            }
            IEnumerable<UIControl> children = control.GetChildren();
            if (children != null)
                foreach (UIControl child in children)
                    RecurseAnimate(child, ref index, transition);

        }

        public override void Reset()
        {
            VertexData.Clear();
            DefaultStates.Clear();
            IndexMaps.Clear();
            base.Reset();
        }

        /// <summary>
        /// Snapshot of the rectangles the first time a control is seen; Reset clears it so the next
        /// transition takes a new one.
        /// </summary>
        private void InitDefaultStates(UIControl control)
        {
            DefaultStates.Add(control, new List<VertexUIRect>());
            RecurseVertexData(control);
            for (int i = 0; i < VertexData.Count; i++)
                DefaultStates[control].Add(VertexData[i]);
            VertexData.Clear();
        }

        /// <summary>
        /// Builds a random permutation: each slot draws one remaining index and removes it, so no
        /// start slot repeats. It draws from Rand as just seeded in UniqueTransition.
        /// </summary>
        private void InitIndexMaps(UIControl control)
        {
            IndexMaps.Add(control, new Dictionary<ushort, ushort>());
            RecurseVertexData(control);
            
            List<ushort> altToMain = new List<ushort>();

            for (ushort i = 0; i < VertexData.Count; i++)
                altToMain.Add(i);

            for (ushort i = 0; i < VertexData.Count; i++)
            {
                ushort pick = (ushort)Rand.Next(altToMain.Count);
                IndexMaps[control].Add(i, altToMain[pick]);
                altToMain.RemoveAt(pick);
            }

            VertexData.Clear();
        }
    }
}
