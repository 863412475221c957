/*
 * Shared rendering helpers for the game client: prebuilt quad vertex and index arrays, a palette
 * of static colors and lights, render states, color-space conversions, Gaussian blur kernels, and
 * the per-frame drawing of aim lines and entity highlights. DrawShipAimLines is the entry point
 * for the highlight code. It draws the collision overlay, then faction and collidable highlights
 * through DrawHighlights and DrawCollidableHighlights, then the target and own-ship outlines and
 * the aim guide. These draw methods share one graphics device and the SimpleWireframe effect, so
 * each sets blend, depth and rasterizer state itself before drawing. Many colors are derived from
 * earlier fields during static initialization, so declaration order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.Vertices;
using CydeTia.Graphics.Lights;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Factions;
using CydeTia.Networking;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.TwoDimensional;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.GameStateManagement.Screens;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.GUI;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Util;

namespace CydeTia.Util
{
    public static class DrawUtil
    {
        #region Constants

        /// <summary>
        /// Two triangles, 0-1-2 and 2-1-3, over four corners listed row by row (first row left then
        /// right, second row left then right). Every quad array below uses this corner order.
        /// </summary>
        public static readonly int[] QuadIndexInt = { 0, 1, 2, 2, 1, 3 };
        /// <summary>
        /// The same indices as 16-bit values, for index buffers created with the 16-bit element
        /// size.
        /// </summary>
        public static readonly short[] QuadIndexShort = { 0, 1, 2, 2, 1, 3 };
        /// <summary>
        /// Corners of a unit square centered on the origin.
        /// </summary>
        public static readonly VertexSpriteOffset[] SpriteOffsetQuad = new VertexSpriteOffset[]
        {
            new VertexSpriteOffset(-0.5f, -0.5f), new VertexSpriteOffset( 0.5f, -0.5f),
            new VertexSpriteOffset(-0.5f,  0.5f), new VertexSpriteOffset( 0.5f,  0.5f)
        };

        /// <summary>
        /// Centered in X but running from 0 to 1 in Y, so the quad starts at its anchor and extends
        /// one unit along Y, unlike the centered sprite quad.
        /// </summary>
        public static readonly VertexSpriteOffset[] RectangleOffsetQuad = new VertexSpriteOffset[]
        {
            new VertexSpriteOffset(-0.5f, 0.0f), new VertexSpriteOffset( 0.5f, 0.0f),
            new VertexSpriteOffset(-0.5f, 1.0f), new VertexSpriteOffset( 0.5f, 1.0f)
        };

        public static readonly float HalfPixelX = 1f / (128f * 2f), HalfPixelY = 1f / (72f * 2f);

        /// <summary>
        /// Full-screen quad in clip space with texture coordinates. Clip-space Y points up while
        /// texture V points down, so the corner at (-1, 1) samples (0, 0).
        /// </summary>
        public static readonly VertexPostProcess[] PostProcessQuad = new VertexPostProcess[]
        {
            new VertexPostProcess(-1.0f, 1.0f, 0.0f, 0.0f),
            new VertexPostProcess( 1.0f, 1.0f, 1.0f, 0.0f),
            new VertexPostProcess(-1.0f, -1.0f, 0.0f, 1.0f),
            new VertexPostProcess( 1.0f, -1.0f, 1.0f, 1.0f)
        };

        /// <summary>
        /// Pairs the clip-space corners of PostProcessQuad with the centered plus or minus 0.5
        /// offsets of SpriteOffsetQuad, in the same corner order.
        /// </summary>
        public static readonly VertexScreenSprite[] ScreenSpriteQuad = new VertexScreenSprite[]
            {
            new VertexScreenSprite(-1f, 1f, -0.5f, -0.5f), new VertexScreenSprite(1f, 1f, 0.5f, -0.5f),
            new VertexScreenSprite(-1f, -1f, -0.5f, 0.5f), new VertexScreenSprite(1f, -1f, 0.5f, 0.5f)
            };

        /// <summary>
        /// Unit square from (0, 0) to (1, 1), so a UI element's corner, not its center, sits at the
        /// origin.
        /// </summary>
        public static readonly VertexPosition2D[] UIMeshQuad = new VertexPosition2D[]
        {
            new VertexPosition2D(0.0f, 0.0f), new VertexPosition2D(1.0f, 0.0f), new VertexPosition2D(0.0f, 1.0f), new VertexPosition2D(1.0f, 1.0f)
        };

        /// <summary>
        /// A single triangle, for the same indexed draw path as the quads.
        /// </summary>
        public static readonly int[] TriIndexInt = { 0, 1, 2 };

        #region Helper Colors

        /// <summary>
        /// Multiplying a 0-255 byte by this gives the 0-1 float that Color's float constructors
        /// expect. MultiplyColors depends on it.
        /// </summary>
        public static float ByteToFloatRatio = 1.0f / 255.0f;

        #endregion
        #region Universal Colors

        public static readonly Color FactionBright = new Color(255, 255, 255, 0),
                                     FactionTint = new Color(0, 0, 0, 0);

        /// <summary>
        /// Static initializers run in textual order. The derived colors such as
        /// HalfTransparentRunnerRed read RunnerRed correctly only because RunnerRed is declared
        /// before them. Moving a base color below its users would make them copy transparent black.
        /// </summary>
        public static Color UIDisableTint = new Color(127, 127, 127, 255),
                            PlayerMessageTint = new Color(0, 255, 0, 255),
                            RunnerRed = new Color(255, 105, 96, 255),
                            BrightRunnerRed = new Color(255, 175, 170, 255),
                            HalfTransparentRunnerRed = new Color(RunnerRed.R, RunnerRed.G, RunnerRed.B, (byte)128);

        /// <summary>
        /// Each Transparent variant keeps its base RGB with zero alpha. FreeLancerOwned is the
        /// hue-opposite of BrightFreeLancerOrange, computed once through GetComplementeryColor
        /// during static initialization.
        /// </summary>
        public static Color TransparentRunnerRed = new Color(RunnerRed.R, RunnerRed.G, RunnerRed.B, (byte)0),
                            TransparentBrightRunnerRed = new Color(BrightRunnerRed.R, BrightRunnerRed.G, BrightRunnerRed.B, (byte)0),
                            CIRBlue = new Color(70, 155, 250, 255),
                            BrightCIRBlue = new Color(190, 235, 255, 255),
                            TransparentCIRBlue = new Color(CIRBlue.R, CIRBlue.G, CIRBlue.B, (byte)0),
                            TransparentBrightCIRBlue = new Color(BrightCIRBlue.R, BrightCIRBlue.G, BrightCIRBlue.B, (byte)0),
                            FreeLancerOrange = new Color(235, 175, 90, 255),
                            BrightFreeLancerOrange = new Color(255, 190, 125, 255),
                            TransparentFreeLancerOrange = new Color(FreeLancerOrange.R, FreeLancerOrange.G, FreeLancerOrange.B, (byte)0),
                            TransparentBrightFreeLancerOrange = new Color(BrightFreeLancerOrange.R, BrightFreeLancerOrange.G, BrightFreeLancerOrange.B, (byte)0),
                            FreeLancerOwned = GetComplementeryColor(BrightFreeLancerOrange);

        /// <summary>
        /// Paired minimum and maximum colors for start and end states. All four End colors have
        /// zero alpha.
        /// </summary>
        public static Color BrightStartMin = new Color(240, 240, 240, 200),
                            BrightStartMax = new Color(255, 255, 255, 225),
                            BrightEndMin = new Color(100, 100, 100, 0),
                            BrightEndMax = new Color(125, 125, 125, 0),
                            DimStartMin = new Color(180, 180, 180, 180),
                            DimStartMax = new Color(200, 200, 200, 200),
                            DimEndMin = new Color(60, 60, 60, 0),
                            DimEndMax = new Color(80, 80, 80, 0);

        public static Color DebugTint = new Color(255, 255, 0, 255),
                            BoundaryRed = new Color(255, 127, 60, 255);

        public static Color TargetReticleGreen = new Color(120, 255, 150, 200),
                            PurchaseGreen = new Color(0, 255, 127, 255),
                            PurchaseOrange = new Color(255, 200, 0),
                            PurchaseRed = Color.Red,
                            FrictionTint = new Color(255, 80, 180, 255),
                            PlexTint = new Color(40, 200, 255, 255),
                            HullBarTint = new Color(175, 175, 175, 200),
                            ShieldBarTint = new Color(180, 255, 120, 200),
                            FortifyTint = new Color(255, 215, 100, 255),
                            SageRed = new Color(255, 90, 30, 255),
                            Gold = new Color(255, 233, 117),
                            EpicPurple = new Color(175, 95, 255);

        /// <summary>
        /// FreeLancerOwnedV4 converts FreeLancerOwned, which is set in an earlier declaration. This
        /// keeps the Vector4 form equal to the Color that GetAimGuideTint returns.
        /// </summary>
        public static Vector4 EnergyTintV4 = new Vector4(1.0f, 1.0f, 0.75f, 1.0f),
                              FreeLancerOwnedV4 = FreeLancerOwned.ToVector4();

        /// <summary>
        /// Built from EnergyTintV4 so the Color and Vector4 forms stay equal.
        /// </summary>
        public static Color EnergyTint = new Color(EnergyTintV4);

        /// <summary>
        /// Keyed with a custom equality comparer. Caster reuses FortifyTint, which has to stay
        /// declared above this dictionary.
        /// </summary>
        public static Dictionary<Archetype, Color> ArchetypeTints = new Dictionary<Archetype, Color>(CydeTia.Graphics.ThreeDimensional.Models.ArchetypeEqualityComparer.Default)
        {
            { Archetype.Fighter, new Color(175, 255, 175) },
            { Archetype.Grappler, new Color(255, 0, 0) },
            { Archetype.Rogue, new Color(60, 255, 255) },
            { Archetype.Caster, FortifyTint },
            { Archetype.Arsenal, new Color(125, 125, 255) },
            { Archetype.Duo, new Color(200, 200, 200) }
        };
        #endregion
        #region Collision Overlay
        /// <summary>
        /// A quarter-turn rotation about X, passed as Rotation to the Sonar technique in
        /// DrawCollisionOverlay.
        /// </summary>
        private static Matrix CollisionRotation = Matrix.CreateRotationX(MathHelper.PiOver2);
        private static float CollisionShadowMod = 0.1f;
        /// <summary>
        /// The shadow tint is the overlay tint scaled to a tenth in RGB, with full alpha. It is
        /// used for the two offset passes drawn beneath the main lines.
        /// </summary>
        private static Vector4 CollisionOverlayTint = new Vector4(0, 1.0f, 1.0f, 1.0f),
                               CollisionOverlayShadowTint = new Vector4(CollisionOverlayTint.X * CollisionShadowMod, CollisionOverlayTint.Y * CollisionShadowMod, CollisionOverlayTint.Z * CollisionShadowMod, 1.0f);
        /// <summary>
        /// Sent unchanged to the Sonar technique's FadeDistanceReciprocal and FadePower on every
        /// overlay draw.
        /// </summary>
        private static float CollisionFadeDistanceRecip = 0.001f, CollisionFadePower = .75f;
        /// <summary>
        /// Shift is this speed times total game time, so the negative speed moves the pattern
        /// steadily in one direction as time passes.
        /// </summary>
        private static float CollisionOverlayFreq = 0.025f, CollisionShiftSpeed = -6.0f;
        /// <summary>
        /// These work out to about 0.667 and 1.0.
        /// </summary>
        private static float CollisionMinAlpha = 0.3333f * 2.0f, CollisionMaxAlpha = 0.500f * 2.0f;
        /// <summary>
        /// Width passed to every DrawStroke call in this class.
        /// </summary>
        private static float StrokeWidth = 4.0f;
        #endregion

        /// <summary>
        /// The lighting setup shared through these statics: three directional lights plus
        /// GameAmbientLight.
        /// </summary>
        public static List<DirectionalLightRR> GameDirectionalLights = new List<DirectionalLightRR>()
        {
            new DirectionalLightRR(new Vector3(1.0f, 0.0f, 0.0f), new Vector3(0.910f, 0.990f, 1.000f)),
            new DirectionalLightRR(new Vector3(-0.8f, -0.4f, 0.0f), new Vector3(0.980f, 0.950f, 0.885f)),
            new DirectionalLightRR(new Vector3(0.0f, -0.90f, -0.31f), new Vector3(0.380f, 0.550f, 0.600f))
        };

        public static Vector3 GameAmbientLight = new Vector3(0.050f, 0.020f, 0.080f);

        #region Game State Options

        /// <summary>
        /// Color write channels are forced to be none.
        /// </summary>
        public static readonly BlendState BS_None = new BlendState() { ColorWriteChannels = ColorWriteChannels.None };

        /// <summary>
        /// Wireframe fill without culling and with counter-clockwise culling. The Scissor variants
        /// also clip to the device's scissor rectangle. RS_ScissorCullCounter is the one solid-fill
        /// state.
        /// </summary>
        public static readonly RasterizerState RS_WireFrame = new RasterizerState()
        {
            FillMode = FillMode.WireFrame,
            CullMode = CullMode.None
        }, RS_WireFrameWithCull = new RasterizerState()
        {
            FillMode = FillMode.WireFrame,
            CullMode = CullMode.CullCounterClockwiseFace
        }, RS_ScissorWire = new RasterizerState()
        {
            FillMode = FillMode.WireFrame,
            ScissorTestEnable = true,
            CullMode = CullMode.None
        }, RS_ScissorWireWithCull = new RasterizerState()
        {
            FillMode = FillMode.WireFrame,
            ScissorTestEnable = true,
            CullMode = CullMode.CullCounterClockwiseFace
        }, RS_ScissorCullCounter = new RasterizerState()
        {
            FillMode = FillMode.Solid,
            ScissorTestEnable = true,
            CullMode = CullMode.CullCounterClockwiseFace
        };
        #endregion
        #endregion

        #region Vertex-Related Methods

        /// <summary>
        /// Builds one index buffer for numInstances copies of a mesh stored back to back in a
        /// vertex buffer. Copy i gets the original indices shifted by i * numVerticesInMesh. For
        /// QuadIndexInt with 4 vertices and 2 instances, the result is 0,1,2,2,1,3,4,5,6,6,5,7.
        /// Zero instances gives an empty array.
        /// </summary>
        public static int[] ReplicateIndicesForVfetchInstancing(int[] originalIndices, int numVerticesInMesh, int numInstances)
        {
            int[] newIndices = new int[originalIndices.Length * numInstances];
            for (int i = 0; i < numInstances; i++)
            {
                for (int j = 0; j < originalIndices.Length; j++)
                {
                    newIndices[i * originalIndices.Length + j] = originalIndices[j] + numVerticesInMesh * i;
                }
            }
            return newIndices;
        }

        /// <summary>
        /// Returns a new array holding first's elements followed by second's. Neither input is
        /// modified. A null input throws when its Length is read.
        /// </summary>
        public static VertexElement[] ConcatVertexElements(VertexElement[] first, VertexElement[] second)
        {
            var tElements = new VertexElement[first.Length + second.Length];

            int count = 0;

            for (int i = 0; i < first.Length; i++)
            {
                tElements[count] = first[i];
                count++;
            }
            for (int i = 0; i < second.Length; i++)
            {
                tElements[count] = second[i];
                count++;
            }
            return tElements;
        }

        #endregion
        #region Coloring

        public const int PlatformInstanceConstant = 1;

        /// <summary>
        /// Left unassigned here. DrawShipAimLines adds to it on every call, so it must be created
        /// before any aim lines are drawn.
        /// </summary>
        public static CircularBuffer<int, VertexPositionColor> AimGuideBuffer;

        /// <summary>
        /// Random.Next treats maxVal as exclusive, so each channel falls in [minVal, maxVal - 1].
        /// Alpha is always opaque. Each call advances the shared SatelliteManager.Rand generator
        /// three times.
        /// </summary>
        public static Color RandomColorRGB(int minVal, int maxVal)
        {
            return new Color()
            {
                R = (byte)SatelliteManager.Rand.Next(minVal, maxVal),
                G = (byte)SatelliteManager.Rand.Next(minVal, maxVal),
                B = (byte)SatelliteManager.Rand.Next(minVal, maxVal),
                A = 255
            };
        }

        /// <summary>
        /// Extension method that multiplies channel by channel, alpha included, after scaling bytes
        /// to 0-1. For example, 255 times 128 becomes 1.0 * 0.502, which the float constructor
        /// turns back into about 128.
        /// </summary>
        public static Color MultiplyColors(this Color colorA, Color colorB)
        {
            return new Color( colorA.R * ByteToFloatRatio * (colorB.R * ByteToFloatRatio),
                              colorA.G * ByteToFloatRatio * (colorB.G * ByteToFloatRatio),
                              colorA.B * ByteToFloatRatio * (colorB.B * ByteToFloatRatio),
                              colorA.A * ByteToFloatRatio * (colorB.A * ByteToFloatRatio) );
        }

        /// <summary>
        /// Scales RGB in place through the ref parameter and leaves alpha unchanged. Results are
        /// truncated: 200 * 0.5 is 100, and 101 * 0.5 is 50.
        /// </summary>
        public static void MultiplyColorIntensity(ref Color color, float v)
        {
            color.R = (byte)(color.R * v);
            color.G = (byte)(color.G * v);
            color.B = (byte)(color.B * v);
        }

        /// <summary>
        /// Expects channels in 0-1. Returns hue in degrees in X, saturation in Y and value (the
        /// largest channel) in Z; black short-circuits to zero. The hue formula picks the sector of
        /// the largest channel. Pure red (1, 0, 0) has delta 1 and hue (0 - 0) / 1 = 0. Pure blue
        /// (0, 0, 1) falls to the last branch, giving 4 + 0 = 4.
        /// </summary>
        public static Vector3 RGBToHSV(Vector3 rgb)
        {
            Vector3 hsv = new Vector3();

            float min = Math.Min(Math.Min(rgb.X, rgb.Y), rgb.Z);
            float max = Math.Max(Math.Max(rgb.X, rgb.Y), rgb.Z);
            hsv.Z = max;
            float delta = max - min;
            if (max != 0)
                hsv.Y = delta / max;
            else
                return Vector3.Zero;

            if (rgb.X == max)
                hsv.X = (rgb.Y - rgb.Z) / delta;
            else if (rgb.Y == max)
                hsv.X = 2 + (rgb.Z - rgb.X) / delta;
            else
                hsv.X = 4 + (rgb.X - rgb.Y) / delta;

            // Converts the sector value to degrees, so blue's 4 becomes 240. Red-dominant colors
            // with more blue than green come out negative and are wrapped: (1, 0, 0.5) gives -0.5,
            // then -30, then 330.
            hsv.X = hsv.X * 60;
            if (hsv.X < 0)
                hsv.X = hsv.X + 360;

            return hsv;
        }

        /// <summary>
        /// Inverse of RGBToHSV, with hue in degrees. Zero saturation returns a gray equal to the
        /// value. Otherwise hue / 60 gives a sector and the fraction inside it. p, q and t are the
        /// low, falling and rising channel levels, and the switch assigns them to RGB by sector.
        /// </summary>
        public static Vector3 HSVToRGB(Vector3 hsv)
        {
            Vector3 rgb = new Vector3();

            if (hsv.Y == 0)
            {
                rgb.X = hsv.Z;
                rgb.Y = hsv.Z;
                rgb.Z = hsv.Z;
                return rgb;
            }

            // Worked case: hue 180 with V = 1 and S = 1 gives sector 3 and fraction 0, so p = 0
            // and q = 1, and case 3 returns (0, 1, 1).
            hsv.X = hsv.X / 60;
            int sectorNumber = (int)hsv.X;
            float fractialPartOfSector = hsv.X - sectorNumber;
            float p = hsv.Z * (1 - hsv.Y);
            float q = hsv.Z * (1 - (hsv.Y * fractialPartOfSector));
            float t = hsv.Z * (1 - (hsv.Y * (1 - fractialPartOfSector)));

            switch (sectorNumber)
            {
                case (0):
                    rgb.X = hsv.Z;
                    rgb.Y = t;
                    rgb.Z = p;
                    break;
                case (1):
                    rgb.X = q;
                    rgb.Y = hsv.Z;
                    rgb.Z = p;
                    break;
                case (2):
                    rgb.X = p;
                    rgb.Y = hsv.Z;
                    rgb.Z = t;
                    break;
                case (3):
                    rgb.X = p;
                    rgb.Y = q;
                    rgb.Z = hsv.Z;
                    break;
                case (4):
                    rgb.X = t;
                    rgb.Y = p;
                    rgb.Z = hsv.Z;
                    break;
                case (5):
                    rgb.X = hsv.Z;
                    rgb.Y = p;
                    rgb.Z = q;
                    break;
            }
            return rgb;
        }

        /// <summary>
        /// Each HSV component is a random lerp between its bounds, with the uniform sample first
        /// raised to the matching power. A power above 1 pulls results toward the minimum and below
        /// 1 toward the maximum; power 2 turns a sample of 0.5 into 0.25. Hue bounds are in
        /// degrees. Uses SatelliteManager.Rand.
        /// </summary>
        public static Vector3 GetRandomHSVToRGB(float hueMin, float hueMax, float huePower, float saturationMin, float saturationMax, float saturationPower, float valueMin, float valueMax, float valuePower)
        {
            return HSVToRGB(new Vector3(MathHelper.Lerp(hueMin, hueMax, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), huePower)), MathHelper.Lerp(saturationMin, saturationMax, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), saturationPower)), MathHelper.Lerp(valueMin, valueMax, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), valuePower))));
        }

        /// <summary>
        /// Like GetRandomHSVToRGB, but the hue is picked uniformly from the given values. An empty
        /// array makes Rand.Next(0) return 0, and the index then throws.
        /// </summary>
        public static Vector3 GetSelectiveHSVToRGB(float[] hues, float saturationMin, float saturationMax, float saturationPower, float valueMin, float valueMax, float valuePower)
        {
            return HSVToRGB(new Vector3(hues[SatelliteManager.Rand.Next(hues.Length)], MathHelper.Lerp(saturationMin, saturationMax, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), saturationPower)), MathHelper.Lerp(valueMin, valueMax, (float)Math.Pow(SatelliteManager.Rand.NextDouble(), valuePower))));
        }

        /// <summary>
        /// Rotates hue by 180 degrees and wraps it into 0-360, keeping saturation, value and the
        /// original alpha. Red (1, 0, 0) has hue 0, which becomes 180 and comes back as cyan (0, 1,
        /// 1).
        /// </summary>
        public static Color GetComplementeryColor(Color color)
        {
            var hsv = RGBToHSV(color.ToVector3());
            hsv.X += 180.0f;
            hsv.X = hsv.X % 360.0f;
            var result = HSVToRGB(hsv);

            return new Color(result) { A = color.A };
        }

        /// <summary>
        /// Shifts hue by the given degrees in a randomly chosen direction. Math.Sign of the
        /// centered sample is -1 or 1, or 0 only for a sample of exactly 0.5, which leaves the hue
        /// unchanged.
        /// </summary>
        public static Color GetAnalogousColor(Color color, int degrees = 30)
        {
            var hsv = RGBToHSV(color.ToVector3());
            hsv.X += degrees * Math.Sign(SatelliteManager.Rand.NextDouble() - 0.5);
            // Adding 360 before the second modulo keeps negative hues in range. Hue 10 shifted by
            // -30 gives -20; -20 % 360 is -20, plus 360 is 340.
            hsv.X = (hsv.X % 360.0f + 360.0f) % 360.0f;
            var result = HSVToRGB(hsv);

            return new Color(result) { A = color.A };
        }

        /// <summary>
        /// Weighted sum of the 0-1 channels with the 0.3/0.59/0.11 luma weights. The weights add to
        /// 1, so white gives 1 and black gives 0. Alpha is ignored.
        /// </summary>
        public static float GetLuminance(Color color)
        {
            Vector3 v = color.ToVector3();
            return v.X * 0.3f + v.Y * 0.59f + v.Z * 0.11f;
        }

        /// <summary>
        /// Replaces alpha, expecting a value in 0-1, rounding to the nearest byte: 0.5 * 255 + 0.5
        /// = 128.
        /// </summary>
        public static Color SetAlpha(this Color color, float alpha)
        {
            return new Color((int)color.R, (int)color.G, (int)color.B, (int)(byte)(alpha * 255f + .5f));
        }

        /// <summary>
        /// Scales the existing alpha by m with the same round-to-nearest step. Alpha 255 with m
        /// 0.25 gives 63.75 + 0.5 = 64.25, stored as 64. RGB is copied unchanged.
        /// </summary>
        public static Color MultiplyAlpha(Color color, float m)
        {
            return new Color((int)color.R, (int)color.G, (int)color.B, (int)(byte)(color.A * m + .5f));
        }

        /// <summary>
        /// Plain linear lerps in HSV, with hue in degrees and no power shaping. Unlike the other
        /// random helpers here, this draws from ClientManager.Rand.
        /// </summary>
        public static Color GetRandomColor(float minHue, float maxHue, float minSat, float maxSat, float minVal, float maxVal)
        {
            return new Color(DrawUtil.HSVToRGB(new Vector3(
            MathHelper.Lerp(minHue, maxHue, ClientManager.Rand.NextFloat())
            , MathHelper.Lerp(minSat, maxSat, ClientManager.Rand.NextFloat())
            , MathHelper.Lerp(minVal, maxVal, ClientManager.Rand.NextFloat()))));
        }

        /// <summary>
        /// Freelancer factions get FreeLancerOwned. Every other faction gets the midpoint of its
        /// normal and bright tints.
        /// </summary>
        public static Color GetAimGuideTint(Faction faction)
        {
            return faction.Type == FactionType.FreeLancers ? FreeLancerOwned : Color.Lerp(faction.Tint, faction.BrightTint, 0.5f);
        }
        #endregion

        #region Highlights
        /// <summary>
        /// Draws the map's obstacle lines with the Sonar technique three times. The first two
        /// passes use the dim tint, shifted by minus and plus twice the full-resolution pixel
        /// offset. The third uses the bright tint with no offset, on top, which gives each line a
        /// dark border. Returns without drawing when there is no map or local ship, when the option
        /// times HUD alpha is not positive, or when there are no obstacle lines.
        /// </summary>
        private static void DrawCollisionOverlay()
        {
            if (GameMapScreen.Map == null || ClientManager.LocalShip == null)
                return;

            var alpha = OptionsManager.Numbers["Game"]["Collision Overlay"] * HudMainScreen.Alpha;
            if (alpha > 0.0f && GameMapScreen.Map.NumObstacleLines > 0)
            {
                // The depth test is disabled, so the lines draw over everything already in the
                // frame.
                ClientManager.Device.BlendState = BlendState.NonPremultiplied;
                ClientManager.Device.DepthStencilState = DepthStencilState.None;
                ClientManager.Device.RasterizerState = RasterizerState.CullNone;

                EffectManager.SimpleWireframe.CurrentTechnique = EffectManager.SimpleWireframe.Techniques["Sonar"];
                EffectManager.SimpleWireframe.Parameters["Rotation"].SetValue(CollisionRotation);
                EffectManager.SimpleWireframe.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.SimpleWireframe.Parameters["Alpha"].SetValue(alpha);
                EffectManager.SimpleWireframe.Parameters["MinAlpha"].SetValue(CollisionMinAlpha);
                EffectManager.SimpleWireframe.Parameters["MaxAlpha"].SetValue(CollisionMaxAlpha);
                EffectManager.SimpleWireframe.Parameters["Tint"].SetValue(CollisionOverlayShadowTint);
                EffectManager.SimpleWireframe.Parameters["Center"].SetValue(ClientManager.LocalShip.SimulationState.Position);
                EffectManager.SimpleWireframe.Parameters["FadeDistanceReciprocal"].SetValue(CollisionFadeDistanceRecip);
                EffectManager.SimpleWireframe.Parameters["FadePower"].SetValue(CollisionFadePower);
                EffectManager.SimpleWireframe.Parameters["Frequency"].SetValue(CollisionOverlayFreq);
                EffectManager.SimpleWireframe.Parameters["Shift"].SetValue(ClientManager.TotalElapsedGameTimeSeconds * CollisionShiftSpeed);
                EffectManager.SimpleWireframe.Parameters["ScreenSpaceOffset"].SetValue(-PostProcessManager.TrueFullResPixelOffset * 2.0f);

                // Parameter changes reach the GPU only when a pass is applied, so Apply is called
                // again after every ScreenSpaceOffset or Tint change.
                EffectManager.SimpleWireframe.CurrentTechnique.Passes[0].Apply();
                GameMapScreen.Map.DrawObstacleLines();

                EffectManager.SimpleWireframe.Parameters["ScreenSpaceOffset"].SetValue(PostProcessManager.TrueFullResPixelOffset * 2.0f);
                EffectManager.SimpleWireframe.CurrentTechnique.Passes[0].Apply();
                GameMapScreen.Map.DrawObstacleLines();

                EffectManager.SimpleWireframe.Parameters["Tint"].SetValue(CollisionOverlayTint);
                EffectManager.SimpleWireframe.Parameters["ScreenSpaceOffset"].SetValue(Vector2.Zero);
                EffectManager.SimpleWireframe.CurrentTechnique.Passes[0].Apply();
                GameMapScreen.Map.DrawObstacleLines();
                // Restores the Simple technique, because DrawShipAimLines applies
                // CurrentTechnique's first pass for the aim guide after this returns.
                EffectManager.SimpleWireframe.CurrentTechnique = EffectManager.SimpleWireframe.Techniques["Simple"];
            }
        }

        /// <summary>
        /// Per-frame highlight pass for the given ship. A PlayerShip first gets entity and
        /// collidable highlights; spectators see every entity in ClientManager.Entities without the
        /// enemy or friendly option scaling. Then, for a live ship, it outlines the current target,
        /// draws the ship's own faint outline and draws the aim guide. auxAlpha folds the Aim Line
        /// Alpha option into the target outline and the guide, but not into the own-ship outline.
        /// </summary>
        public static void DrawShipAimLines(Ship ship, float alpha)
        {
            var auxAlpha = alpha * OptionsManager.Numbers["Game"]["Aim Line Alpha"];
            DrawCollisionOverlay();

            // This runs before the null check. An is test on null is false, so a null ship goes
            // straight to the return below.
            if (ship is PlayerShip)
            {
                PlayerShip player = (PlayerShip)ship;
                if (player.Faction.Type == FactionType.Spectator)
                {
                    DrawHighlights(player, alpha, ClientManager.Entities.Values.ToList());
                }
                else
                {
                    DrawHighlights(player, alpha, ship.Faction.EnemyEntities, "Enemy Highlights");
                    DrawHighlights(player, alpha, ship.Faction.FriendlyEntities, "Friendly Highlights");
                }
                DrawCollidableHighlights(player, alpha);
            }

            if (ship == null || ship.Live == 0)
                return;

            // TargetUID 0 means no target. EByID is indexed directly, so any non-zero UID has to
            // be present in it.
            if (ship.TargetUID != 0 && auxAlpha > 0.0f)
            {
                Entity target = ClientManager.EByID[ship.TargetUID];
                if (target.ShouldDraw == 1)
                {
                    ClientManager.Device.BlendState = BlendState.NonPremultiplied;

                    SetHighlightDepthSmart();

                    ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;

                    var color = GetHudColorV4(target);
                    // Alpha follows the target's visibility and its model alpha. The colored
                    // outline is drawn at three quarters of that alpha and the black stroke at
                    // full.
                    color.W = auxAlpha * target.Visibility() * target.GetHull().Model.Alpha;
                    target.GetHull().Model.DrawOutline(new Vector4(color.X, color.Y, color.Z, color.W * .75f), .25f);
                    if (IsStrokeActive())
                        target.GetHull().Model.DrawStroke(new Vector4(0.0f, 0.0f, 0.0f, color.W), StrokeWidth);
                }
            }
            if (ship.ShouldDraw == 1)
            {
                ClientManager.Device.BlendState = BlendState.NonPremultiplied;
                ClientManager.Device.DepthStencilState = DepthStencilState.Default;
                ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
                // A faint black outline at 0.175 of the passed alpha. It uses default depth, so
                // nearer geometry hides it.
                ship.Hull.Model.DrawOutline(new Vector4(0.0f, 0.0f, 0.0f, 0.175f * alpha), .25f);
            }

            ClientManager.Device.BlendState = BlendState.NonPremultiplied;
            // DepthRead tests against existing depth without writing, so geometry hides the guide
            // lines but they occlude nothing drawn later.
            ClientManager.Device.DepthStencilState = DepthStencilState.DepthRead;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            if (auxAlpha > 0.0f)
            {
                // Only ViewProjection and Alpha are set for the guide. The draw uses whatever
                // technique is current, which DrawCollisionOverlay resets to Simple whenever it
                // draws.
                EffectManager.SimpleWireframe.Parameters["ViewProjection"].SetValue(CameraManager.ActiveCamera.ViewProjection);
                EffectManager.SimpleWireframe.Parameters["Alpha"].SetValue(auxAlpha);
                EffectManager.SimpleWireframe.CurrentTechnique.Passes[0].Apply();

                // The ship's guide vertices are copied into partition 0 and committed before
                // drawing. A LineList takes two vertices per line, hence Length / 2 primitives.
                AimGuideBuffer.Add(0, ship.AimGuideVertices, 0, ship.AimGuideVertices.Length);
                AimGuideBuffer.CommitChanges();
                AimGuideBuffer.DrawPartition(0, PrimitiveType.LineList, ship.AimGuideVertices.Length / 2);
            }
        }

        /// <summary>
        /// Outlines every drawable entity in the nested lists in its HUD color. When option is
        /// given, it names a Game option that scales alpha; null leaves alpha unscaled. Super,
        /// attached and world-object entities are skipped; DrawCollidableHighlights draws the
        /// movement-blocking world objects instead. Stroke and depth mode are read once, before the
        /// loop.
        /// </summary>
        static void DrawHighlights(PlayerShip player, float alpha, List<List<Entity>> entities, string option = null)
        {
            alpha *= option != null ? OptionsManager.Numbers["Game"][option] : 1.0f;

            bool stroke;
            if (alpha > 0.0f)
            {
                stroke = IsStrokeActive();

                ClientManager.Device.BlendState = BlendState.NonPremultiplied;

                SetHighlightDepthSmart();

                ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;

                for (int i = 0; i < entities.Count; i++)
                {
                    for (int j = 0; j < entities[i].Count; j++)
                    {
                        Entity e = entities[i][j];
                        if (e.ShouldDraw == 1 && !e.IsSuperEntity && !e.IsAttached && !e.IsWObject)
                        {
                            var color = GetHudColorV4(e);
                            color.W = alpha * e.Visibility() * e.GetHull().Model.Alpha;
                            // Outline width here is 0.5, double the 0.25 used for the target in
                            // DrawShipAimLines. The optional black stroke follows at the same
                            // alpha.
                            e.GetHull().Model.DrawOutline(color, .5f);
                            if (stroke)
                                e.GetHull().Model.DrawStroke(new Vector4(0.0f, 0.0f, 0.0f, color.W), StrokeWidth);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// All three compare against ClientManager.LocalShip, so they need a local ship. Only
        /// freelancer entities that the local player is or owns get FreeLancerOwned. GetHudColor
        /// instead gives TargetReticleGreen to anything the player is or owns, whatever its
        /// faction.
        /// </summary>
        public static Vector4 GetHudColorV4(Entity e) { return e.Faction.Type == FactionType.FreeLancers && ClientManager.SameOrOwned(ClientManager.LocalShip.UID, e.UID) ? FreeLancerOwnedV4 : e.Faction.BrightTintV4; }
        public static Color GetHudColor(Entity e) { return ClientManager.SameOrOwned(ClientManager.LocalShip.UID, e.UID) ? TargetReticleGreen : e.Faction.MapTint; }
        public static Color GetHealthBarColor(Entity e) { return e.Faction.Type == FactionType.FreeLancers && ClientManager.SameOrOwned(ClientManager.LocalShip.UID, e.UID) ? new Color(FreeLancerOwnedV4) : e.Faction.MapTint; }

        /// <summary>
        /// Draws a Fresnel glow in the freelancer faction tint over live world objects whose
        /// obstacle blocks movement, followed by the optional black stroke. A spectator sees all of
        /// them; other players see only those whose obstacle lists their faction. Every key of
        /// EByID is visited, so cost grows with the total entity count.
        /// </summary>
        static void DrawCollidableHighlights(PlayerShip player, float alpha)
        {
            alpha *= OptionsManager.Numbers["Game"]["Collidable Highlights"];

            bool stroke;
            if (alpha > 0.0f)
            {
                stroke = IsStrokeActive();

                ClientManager.Device.BlendState = BlendState.NonPremultiplied;

                SetHighlightDepthSmart();

                ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;

                var v = FactionManager.FreeLancers.TintV4;
                // The option-scaled alpha goes in W, and each object multiplies it by its own
                // visibility below.
                v.W = alpha;

                Entity e;
                WObject wo;
                float visibility;
                foreach (ushort k in ClientManager.EByID.Keys)
                {
                    e = ClientManager.EByID[k];
                    if (e.Live == 1)
                    {
                        if (e.IsWObject)
                        {
                            wo = e as WObject;
                            if (wo != null && wo.AttachedModel != null && wo.AttachedModel.ShouldDraw && wo.Obstacle != null && wo.Obstacle.ObstructTypes.ContainsGL(ObstructType.Movement, ObstructTypeEqualityComparer.Default))
                            {
                                if (player.Faction.Type == FactionType.Spectator || wo.Obstacle.Factions.ContainsGL(player.Faction.Type, FactionTypeEqualityComparer.Default))
                                {
                                    visibility = wo.Visibility();
                                    wo.AttachedModel.DrawFresnel(new Vector4(v.X, v.Y, v.Z, v.W * visibility), 3.0f);

                                    if (stroke)
                                        wo.AttachedModel.DrawStroke(new Vector4(0.0f, 0.0f, 0.0f, visibility * alpha), StrokeWidth);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops depth testing, so highlights show through geometry, only when strokes are off and
        /// the local ship shows the mouse aim guide. Otherwise it uses default depth. Needs a local
        /// ship.
        /// </summary>
        static void SetHighlightDepthSmart() { ClientManager.Device.DepthStencilState = !IsStrokeActive() && ClientManager.LocalShip.ShowMouseAimGuide() ? DepthStencilState.None : DepthStencilState.Default; }
        /// <summary>
        /// Any value other than the exact string Off counts as enabled.
        /// </summary>
        static bool IsStrokeActive() { return OptionsManager.Strings["Game"]["Stroked Entity Highlights"] != "Off"; }
        #endregion
        #region Blur Kernels

        /// <summary>
        /// One-sided Gaussian: kernel[0] is the center weight and kernel[i] the weight i taps away,
        /// with blurAmount acting as the standard deviation in the exponent. The leading factor is
        /// the same for every tap, so the final scaling cancels it. Afterward the weights add up to
        /// targetCurveArea. With numSamples 0, the empty array is returned as is.
        /// </summary>
        public static float[] CreateGaussianBlurKernel(int numSamples, float blurAmount, float targetCurveArea)
        {
            float[] kernel = new float[numSamples];
            for (int i = 0; i < numSamples; i++)
            {
                kernel[i] = (float)(1.0 / Math.Sqrt(2.0 * Math.PI * blurAmount) * Math.Exp(-(i * i) / (2.0f * blurAmount * blurAmount)));
            }

            float total = 0.0f;
            for (int i = 0; i < numSamples; i++)
            {
                total += kernel[i];
            }

            float scale = targetCurveArea / total;
            for (int i = 0; i < numSamples; i++)
            {
                kernel[i] *= scale;
            }
            return kernel;
        }

        /// <summary>
        /// Centered Gaussian with tap offsets from -half to numSamples - half - 1. For 5 samples,
        /// half is 2, offsets run -2 to 2, and the peak sits at index 2. An even count is lopsided:
        /// 4 samples give offsets -1 to 2. The weights are then scaled to sum to targetCurveArea,
        /// as in the one-sided version.
        /// </summary>
        public static float[] CreateDoubleSidedGaussianBlurKernel(int numSamples, float blurAmount, float targetCurveArea)
        {
            float[] kernel = new float[numSamples];
            int half = (numSamples - 1) / 2;
            for (int i = -half; i < numSamples - half; i++)
            {
                kernel[i + half] = (float)(1.0 / Math.Sqrt(2.0 * Math.PI * blurAmount) * Math.Exp(-(i * i) / (2.0f * blurAmount * blurAmount)));
            }

            float total = 0.0f;
            for (int i = 0; i < numSamples; i++)
            {
                total += kernel[i];
            }

            float scale = targetCurveArea / total;
            for (int i = 0; i < numSamples; i++)
            {
                kernel[i] *= scale;
            }
            return kernel;
        }

        /// <summary>
        /// Texel offsets lined up with CreateDoubleSidedGaussianBlurKernel's taps. Entry i is (i -
        /// half) texels, filled in both X and Y so either axis can be read. For xRes 512 and 5
        /// samples, X runs from -2/512 to 2/512 in steps of 1/512.
        /// </summary>
        public static Vector2[] CreateSampleOffsets(float xRes, float yRes, int numSamples)
        {
            Vector2[] offsets = new Vector2[numSamples];
            float texelX = 1.0f / xRes;
            float texelY = 1.0f / yRes;
            int half = (numSamples - 1) / 2;
            for (int i = 0; i < numSamples; i++)
            {
                offsets[i].X = (-half + i) * texelX;
                offsets[i].Y = (-half + i) * texelY;
            }
            return offsets;
        }
        #endregion
    }
}
