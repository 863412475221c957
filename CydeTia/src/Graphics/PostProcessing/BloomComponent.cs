using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Graphics.PostProcessing
{
    /// <summary>
    /// Adds a bloom glow in three steps: extract the bright parts, blur them at quarter resolution,
    /// then combine glow and scene onto the backbuffer.
    /// </summary>
    public class BloomComponent
    {
        GraphicsDevice Device;
        public Effect ExtractEffect;
        public Effect BlurEffect;
        public Effect CombineEffect;

        public SmartParam ThresholdPower;
        public SmartParam SceneIntensity;
        public SmartParam BloomIntensity;
        public SmartParam SceneSaturation;
        public SmartParam BloomSaturation;
        public SmartParam ColorAdjustR;
        public SmartParam ColorAdjustG;
        public SmartParam ColorAdjustB;
        public SmartParam BlurAmount;

        public Vector2[] SampleOffsets;

        public BloomComponent(Microsoft.Xna.Framework.Game game)
        {
            Device = game.GraphicsDevice;
            ExtractEffect = game.Content.Load<Effect>(@"Shaders\PostProcesses\BloomExtract");
            BlurEffect = game.Content.Load<Effect>(@"Shaders\PostProcesses\GaussianBlur");
            CombineEffect = game.Content.Load<Effect>(@"Shaders\PostProcesses\BloomCombine");

            CalculateSampleOffsets();

            DefaultConstants();
        }

        public void Draw(GameTime gameTime)
        {
            //Extract the bright parts of the scene into HalfResTarget
            Device.SetRenderTarget(PostProcessManager.HalfResTarget);
            // MostCurrentSceneData must be set before Draw runs; this pass and the final combine
            // both read it.
            ExtractEffect.Parameters["ResolvedScene"].SetValue(PostProcessManager.MostCurrentSceneData);
            ExtractEffect.Parameters["BloomThresholdPower"].SetValue((float)ThresholdPower);
            ExtractEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.HalfResPixelOffset);
            ExtractEffect.CurrentTechnique.Passes[0].Apply();
            // Each pass draws a full-screen quad: 4 vertices and 2 triangles from the index buffer
            // already bound to the device.
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

            //Blur HalfResTarget horizontally into FourthResTarget2
            Device.SetRenderTarget(PostProcessManager.FourthResTarget2);
            // "BlurVerticle" below is the technique name as the shader spells it, so both names
            // must match the effect file exactly.
            BlurEffect.CurrentTechnique = BlurEffect.Techniques["BlurHorizontal"];
            BlurEffect.Parameters["SampleOffsets"].SetValue(SampleOffsets);
            BlurEffect.Parameters["BlurAmount"].SetValue((float)BlurAmount);
            BlurEffect.Parameters["Map"].SetValue(PostProcessManager.HalfResTarget);
            BlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FourthResPixelOffset);
            BlurEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

            //Blur FourthResTarget2 vertically into FourthResTarget
            Device.SetRenderTarget(PostProcessManager.FourthResTarget);
            // Reads FourthResTarget2, which the horizontal pass just wrote, so the two blur passes
            // cannot swap order.
            BlurEffect.CurrentTechnique = BlurEffect.Techniques["BlurVerticle"];
            BlurEffect.Parameters["SampleOffsets"].SetValue(SampleOffsets);
            BlurEffect.Parameters["BlurAmount"].SetValue((float)BlurAmount);
            BlurEffect.Parameters["Map"].SetValue(PostProcessManager.FourthResTarget2);
            BlurEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.FourthResPixelOffset);
            BlurEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);


            //Combine the glow...to the backbuffer, because that's the final step
            Device.SetRenderTarget(null);
            
            CombineEffect.Parameters["SceneMap"].SetValue(PostProcessManager.MostCurrentSceneData);   //Set the "most current" HDR scene data...the last thing to blt to the backbuffer
            CombineEffect.Parameters["BloomMap"].SetValue(PostProcessManager.FourthResTarget);

            CombineEffect.Parameters["SceneIntensity"].SetValue((float)SceneIntensity);
            CombineEffect.Parameters["BloomIntensity"].SetValue((float)BloomIntensity);
            CombineEffect.Parameters["SceneSaturation"].SetValue((float)SceneSaturation);
            CombineEffect.Parameters["BloomSaturation"].SetValue((float)BloomSaturation);
            CombineEffect.Parameters["ColorAdjust"].SetValue(new Vector3((float)ColorAdjustR, (float)ColorAdjustG, (float)ColorAdjustB));

            CombineEffect.Parameters["PixelOffset"].SetValue(PostProcessManager.TrueFullResPixelOffset);
            CombineEffect.CurrentTechnique.Passes[0].Apply();
            Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

            // Clearing it makes the next frame depend on the scene being resolved again, so a
            // stale scene is never bloomed twice.
            PostProcessManager.MostCurrentSceneData = null; //Release it because the ResolveTarget better be called again next frame...
        }

        /// <summary>
        /// Offsets are in texels of FourthResTarget, since both blur passes draw at quarter
        /// resolution. With 15 samples and a 320-pixel-wide target, mid is 7 and X runs from -7/320
        /// to +7/320.
        /// </summary>
        private void CalculateSampleOffsets()
        {
            // The array size comes from the shader's own SampleOffsets array, so the sample count
            // can change without editing this code.
            int SampleCount = BlurEffect.Parameters["SampleOffsets"].Elements.Count;

            SampleOffsets = new Vector2[SampleCount];

            float tu = 1.0f / ((Texture2D)PostProcessManager.FourthResTarget).Width;
            float tv = 1.0f / ((Texture2D)PostProcessManager.FourthResTarget).Height;

            // With an even count the kernel is off-centre by one sample. For 4 samples, mid is 1
            // and the offsets are -1, 0, 1, 2.
            int mid = (SampleCount - 1) / 2;
            for (int i = 0; i < SampleCount; i++)
            {
                SampleOffsets[i].X = (-mid + i) * tu;
                SampleOffsets[i].Y = (-mid + i) * tv;
            }
        }

        /// <summary>
        /// Replaces every parameter with a new SmartParam, so any deltas or multipliers attached to
        /// the old ones are dropped.
        /// </summary>
        public void DefaultConstants()
        {
            ThresholdPower = new SmartParam(2.145f, 0.0f, float.MaxValue);
            SceneIntensity = new SmartParam(1.0f, 0.0f, float.MaxValue, -1.0f, float.MaxValue);
            BloomIntensity = new SmartParam(1.195f, 0.0f, float.MaxValue, -1.0f, float.MaxValue);
            SceneSaturation = new SmartParam(1.0f, float.MinValue, float.MaxValue, float.MinValue, float.MaxValue);
            BloomSaturation = new SmartParam(0.9655f, float.MinValue, float.MaxValue, float.MinValue, float.MaxValue);
            ColorAdjustR = new SmartParam(0.0f, float.MinValue, float.MaxValue);
            ColorAdjustG = new SmartParam(0.0f, float.MinValue, float.MaxValue);
            ColorAdjustB = new SmartParam(0.0f, float.MinValue, float.MaxValue);
            BlurAmount = new SmartParam(3.725f, 0.0f, float.MaxValue);
        }

        /// <summary>
        /// Adjusts the color with a single delta. Separate color channels can still be adjusted individually.
        /// </summary>
        /// <param name="delta">How much to add/subtract</param>
        public void UniformColorAdjustDelta(ParamDelta delta)
        {
            ColorAdjustR.AddDelta(delta);
            // Each channel gets its own copy, so advancing one channel's delta does not also
            // advance the state seen by the others.
            ColorAdjustG.AddDelta(delta.Clone());   //Send a new copy because otherwise...they'll all share the same purpose. Confusing. :S
            ColorAdjustB.AddDelta(delta.Clone());
        }
        /// <summary>
        /// Adjusts the color with a single multiplier. Separate color channels can still be adjusted individually.
        /// </summary>
        /// <param name="delta">What to multiply by</param>
        public void UniformColorAdjustMultiplier(ParamDelta delta)
        {
            ColorAdjustR.AddMultiplier(delta);
            ColorAdjustG.AddMultiplier(delta.Clone());   //Send a new copy because otherwise...they'll all share the same purpose. Confusing. :S
            ColorAdjustB.AddMultiplier(delta.Clone());
        }

        /// <summary>
        /// Adjusts the saturation for both the scene and the bloom. Separate channel saturations can still be adjusted independently.
        /// </summary>
        public void SaturationDelta(ParamDelta delta)
        {
            // The first parameter takes the delta passed in and the second a clone, the same
            // sharing rule as the colour channels.
            SceneSaturation.AddDelta(delta);
            BloomSaturation.AddDelta(delta.Clone());
        }
        /// <summary>
        /// Adjusts the saturation for both the scene and the bloom with a single multiplier. Separate channel saturations can still be adjusted independently.
        /// </summary>
        public void SaturationMultiplier(ParamDelta delta)
        {
            SceneSaturation.AddMultiplier(delta);
            BloomSaturation.AddMultiplier(delta.Clone());
        }

        /// <summary>
        /// Adjusts the intensity for both the scene and the bloom.
        /// </summary>
        public void IntensityDelta(ParamDelta delta)
        {
            SceneIntensity.AddDelta(delta);
            BloomIntensity.AddDelta(delta.Clone());
        }
        /// <summary>
        /// Adjusts the intensity for both the scene and the bloom with a single multiplier.
        /// </summary>
        public void IntensityMultiplier(ParamDelta delta)
        {
            SceneIntensity.AddMultiplier(delta);
            BloomIntensity.AddMultiplier(delta.Clone());
        }

        /// <summary>
        /// Recalculates the sample offsets. Call if the resolution is changed.
        /// </summary>
        public void Refresh()
        {
            CalculateSampleOffsets();
        }
    }
}
