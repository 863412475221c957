/*
 * Renders a UI quad filled with animated gradient noise through the GradientNoise effect, instead
 * of plain texture output. The noise settings are public fields read at draw time: frequency,
 * lacunarity, gain, octaves, amplitude, scale, offset and shift speed. So are the color and alpha
 * gradient stoppers. The constructor stores the settings and seeds one color stopper from the
 * tint, plus an alpha ramp from 0 to 1. The chainable setters replace those arrays after checking
 * their length against the shader's array size. DrawSpecialCase then uploads everything, selects
 * the technique by name and draws with this class's own BlendState.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Gameplay;
using CydeTia.Graphics;
using CydeTia.Graphics.PostProcessing;
using CydeTia.GameStateManagement.Screens.UIScreens;

namespace CydeTia.GUI.Controls {

    public class UITextureGNoise : UITexture {

        /// <summary>
        /// This device blend state is the one DrawSpecialCase applies; the inherited blend type is
        /// not used by this draw.
        /// </summary>
        public BlendState Blend;

        /// <summary>
        /// Name of the GradientNoise technique selected on every draw; it defaults to "Ridge".
        /// </summary>
        public string Technique;
        public float Frequency;
        public float Lacunarity;
        public float Gain;
        public float Octaves;
        public float ShiftSpeed;
        public float Amplitude;
        /// <summary>
        /// Each color stopper holds RGB in XYZ and its gradient position in W.
        /// </summary>
        public Vector4[] ColorStoppers;
        /// <summary>
        /// Stored as vector2s
        /// </summary>
        public Vector4[] AlphaStoppers;
        public Vector3 NoiseScale = Vector3.One;
        public float ColorPower;
        public float AlphaPower;
        public Vector3 NoiseShift;

        public UITextureGNoise(BlendState blend, Texture2D texture, Color tint, float frequency = 4,
            float amplitude = 1, float shiftSpeed = .08f, float colorPower = 1, float alphaPower = 1, float lacunarity = 2.1234f, float gain = .5f, string technique = "Ridge",
            float octaves = 1, Alignment alignment = Alignment.Center, bool isBackground = true, UIGameScreen owningScreen = null, bool autoDraw = false) : base(texture, tint, alignment, isBackground, owningScreen, autoDraw) {

            Blend = blend;

            Frequency = frequency;
            Lacunarity = lacunarity;
            Gain = gain;
            Octaves = octaves;
            ShiftSpeed = shiftSpeed;
            Amplitude = amplitude;
            ColorPower = colorPower;
            AlphaPower = alphaPower;
            Technique = technique;

            InitStoppers();

        }

        private void InitStoppers() {

            // Captures the tint at construction time; a later tint change does not update this
            // stopper.
            ColorStoppers = new[] { Tint.ToVector4()};
            // Alpha ramp: X holds the alpha and W the position, running from alpha 0 at position 0
            // to alpha 1 at position 1.
            AlphaStoppers = new[] { new Vector4(0f, 0, 0, 0f), new Vector4(1, 0, 0, 1f) };

        }

        /// <summary>
        /// Draws the shared unit-square plane with the noise effect. The effect object is shared
        /// through EffectManager, so every parameter and the technique are set again on each call.
        /// </summary>
        public override void DrawSpecialCase() {

            ClientManager.Device.SetVertexBuffer(PrimitiveManager.PlaneUnitSquare.VertexBuffer);
            ClientManager.Device.Indices = PrimitiveManager.PlaneUnitSquare.IndexBuffer;
            ClientManager.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            ClientManager.Device.DepthStencilState = DepthStencilState.None;
            ClientManager.Device.BlendState = Blend;

            EffectManager.GradientNoise.Parameters["Time"].SetValue((float)ClientManager.TotalGameTimeSeconds);
            EffectManager.GradientNoise.Parameters["PermutationMap"].SetValue(TextureManager.ConeSimplexPermutationMap);
            EffectManager.GradientNoise.Parameters["PermutationMapTexelSize"].SetValue(TextureManager.PermutationMapTexelSize);
            EffectManager.GradientNoise.Parameters["PermutationMapHalfTexelSize"].SetValue(TextureManager.PermutationMapHalfTexelSize);
            EffectManager.GradientNoise.Parameters["Texture"].SetValue(Texture);
            EffectManager.GradientNoise.Parameters["Position"].SetValue(DisplayRectangle.Position);
            EffectManager.GradientNoise.Parameters["Scale"].SetValue(DisplayRectangle.Size);
            EffectManager.GradientNoise.Parameters["PixelOffset"].SetValue(PostProcessManager.TrueFullResPixelOffset);
            EffectManager.GradientNoise.Parameters["InitialFrequency"].SetValue(Frequency);
            EffectManager.GradientNoise.Parameters["InitialAmplitude"].SetValue(Amplitude);
            // Amplitude is sent as both the initial amplitude and the running amplitude parameter.
            EffectManager.GradientNoise.Parameters["Amplitude"].SetValue(Amplitude);
            EffectManager.GradientNoise.Parameters["Octaves"].SetValue(Octaves);
            EffectManager.GradientNoise.Parameters["Lacunarity"].SetValue(Lacunarity);
            EffectManager.GradientNoise.Parameters["Gain"].SetValue(Gain);
            EffectManager.GradientNoise.Parameters["NoiseScale"].SetValue(NoiseScale);
            EffectManager.GradientNoise.Parameters["NoiseOffset"].SetValue(NoiseShift);
            EffectManager.GradientNoise.Parameters["NoiseShiftSpeed"].SetValue(ShiftSpeed);

            EffectManager.GradientNoise.Parameters["ColorPower"].SetValue(ColorPower);
            EffectManager.GradientNoise.Parameters["AlphaPower"].SetValue(AlphaPower);

            // Each array is sent together with its length, because the shader arrays have a fixed
            // element count that can be larger than the number of stoppers.
            EffectManager.GradientNoise.Parameters["NumColorStoppers"].SetValue(ColorStoppers.Length);
            EffectManager.GradientNoise.Parameters["GradientStoppers"].SetValue(ColorStoppers);
            EffectManager.GradientNoise.Parameters["NumAlphaStoppers"].SetValue(AlphaStoppers.Length);
            EffectManager.GradientNoise.Parameters["AlphaGradientStoppers"].SetValue(AlphaStoppers);
            // The shader's Alpha receives the control's AlphaMultiplier; the tint is not sent,
            // because colors come only from the stoppers.
            EffectManager.GradientNoise.Parameters["Alpha"].SetValue(AlphaMultiplier);

            EffectManager.GradientNoise.Parameters["UV"].SetValue(UV+UVShift*ClientManager.TotalGameTimeSeconds);


            // The technique is looked up by name on every draw, so changing Technique takes effect
            // on the next frame.
            EffectManager.GradientNoise.CurrentTechnique = EffectManager.GradientNoise.Techniques[Technique];
            EffectManager.GradientNoise.CurrentTechnique.Passes[0].Apply();

            ClientManager.Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

        }


        /// <summary>
        /// Creates a list of Vector4's, setting the color as the rgb and the w component of each color to (i / (colors.Length-1)).
        /// For i as the color's index.
        /// </summary>
        public UITextureGNoise SetColorStoppers(params Color[] colors) {

            // Positions are spread evenly over 0 to 1: three colors get W = 0, 0.5 and 1.
            CheckValidStopperLength(colors.Length);

            Vector4[] stoppers = new Vector4[colors.Length];

            for (int i = 0; i < stoppers.Length; i++)
                stoppers[i] = new Vector4(colors[i].ToVector3(), (float)i / (float)(stoppers.Length - 1));

            return SetColorStoppers(stoppers);

        }

        public UITextureGNoise SetColorStoppers(params Vector4[] colorStoppers) {
            CheckValidStopperLength(colorStoppers.Length);
            // Stores the caller's array itself, not a copy, so later edits to that array show up
            // at draw time.
            ColorStoppers = colorStoppers;
            return this;
        }

        /// <summary>
        /// Stops the alphas as specified from the alpha stopper array
        /// </summary>
        public UITextureGNoise SetAlphaStoppers(params float[] alphas) {

            CheckValidStopperLength(alphas.Length);

            AlphaStoppers = new Vector4[alphas.Length];

            // Each alpha goes in X and its evenly spaced position in W; alphas (1, 0) give
            // (1,0,0,0) and (0,0,0,1).
            for (int j = 0; j < alphas.Length; j++)
                AlphaStoppers[j] = new Vector4(alphas[j], 0, 0, (float)j / (float)(alphas.Length - 1));

            return this;
        }

        /// <summary>
        /// Takes explicit (alpha, position) pairs, with X as the alpha and Y as the position, and
        /// packs them into X and W.
        /// </summary>
        public UITextureGNoise SetAlphaStoppers(params Vector2[] alphaStoppers) {

            CheckValidStopperLength(alphaStoppers.Length);

            AlphaStoppers = new Vector4[alphaStoppers.Length];

            for (int j = 0; j < alphaStoppers.Length; j++)
                AlphaStoppers[j] = new Vector4(alphaStoppers[j].X, 0, 0, alphaStoppers[j].Y);

            return this;

        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when more entries are requested than the
        /// GradientStoppers shader array holds. The alpha setters are bounded by this same array's
        /// size, and no lower bound is checked.
        /// </summary>
        private void CheckValidStopperLength(int length) {

            if (length > EffectManager.GradientNoise.Parameters["GradientStoppers"].Elements.Count) {
                throw new System.ArgumentOutOfRangeException("Too many gradient stoppers requested, maximum = " + EffectManager.GradientNoise.Parameters["GradientStoppers"].Elements.Count);
            }

        }

    }
}
