/*
 * Shows a neuron image through the image sequencer, or clears it when built for removal. Textures
 * load in the constructor only while the shared LoadAssets flag is set. Within this class only
 * Clone sets that flag, and the constructor clears it after one load, so an instance made directly
 * keeps null textures while each clone loads its own. The static noise settings are read each time
 * DoActionLocal runs, so changing them affects every later display.
 */
using System.Collections.Generic;
using CydeTia.GUI.Controls;
using CydeTia.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GUI;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ANeuron : EventAction
    {
        #region General

        /// <summary>
        /// Set just before construction by Clone and cleared after the load, so it is true for at
        /// most the one constructor call that follows.
        /// </summary>
        private static bool LoadAssets = false;

        static float TransTime = 1f;

        Texture2D Main;
        Texture2D Highlight;
        string MainName;
        string HighlightName;
        bool Remove;

        #endregion

        /// <summary>
        /// Shader parameters for the UITextureGNoise highlight; being static, one change applies to
        /// every neuron shown afterwards.
        /// </summary>
        public static float Frequency = 10;
        public static float Amplitude = 1;
        public static float ShiftSpeed = 0.2f;
        public static float ColorPower = 0.5f;
        public static float AlphaPower = 4;
        public static float Octaves = 1f;
        public static float Lacunarity = 2.123f;
        public static float Gain = 0.5f;
        public static string Technique = "FBM";

        public static Color[] ColorStops = new Color[3]{new Color(180,255,180), // Green
                                                        new Color(160,255,255), // Cyan
                                                        new Color(160,221,255)}; // Blue
        public static float[] AlphaStops = new float[2] { 0f, 1f };

        public ANeuron(bool remove = false,
            string main = "neuron_c", string highlight = "neuron_e")
        {
            this.Remove = remove;
            // Get the names, in case I need them later
            this.MainName = main;
            this.HighlightName = highlight;

            // Get the actual instances of the textures for the first instance of this being created
            // Method to load the concrete assets
            if (ANeuron.LoadAssets)
            {
                // Paths are built from the stored names, e.g. the default main name gives
                // Textures\Images\neuron_c.
                this.Main = GameScreenManager.ActiveGameplayScreen.Content.Load<Texture2D>(@"Textures\Images\" + main);
                this.Highlight = GameScreenManager.ActiveGameplayScreen.Content.Load<Texture2D>(@"Textures\Images\" + highlight);
                ANeuron.LoadAssets = false;
            }
        }

        #region Required

        public override void DoActionLocal()
        {
            // Overall transition rectangle
            if (!this.Remove)
            {
                // The additive noise overlay spans the whole frame (0,0 to 1,1) over the main
                // texture, and both transition times come from TransTime.
                TransitionFrame tf = new TransitionFrame(new UITexture(this.Main, Alignment.Center),
                    TransTime, TransTime, new Vector2(-1f, 1f), new Vector2(-1f, 1f), new Vector2(2f, 2f), new Vector2(2f, 2f),
                    Color.White, Color.White, 0f, 1f);
                // A gnoise shader highlight that masks in with a transition frame
                tf.Main.AddUIControl(0, 0, 1f, 1f, new UITextureGNoise(BlendState.Additive, this.Highlight, Color.White, Frequency, Amplitude, ShiftSpeed, ColorPower, AlphaPower, Lacunarity, Gain, Technique, Octaves, Alignment.Center).SetColorStoppers(ColorStops).SetAlphaStoppers(AlphaStops));

                // A removal action queues nulls here instead of a frame.
                ImageSequencer.AddImage(tf, this.Main);
            }
            else
                ImageSequencer.AddImage(null, null);
        }

        public override EventAction Clone()
        {
            // Raising the flag makes the constructor call on the next line load the textures again
            // from the stored names.
            ANeuron.LoadAssets = true;
            return new ANeuron(this.Remove, this.MainName, this.HighlightName);
        }

        #endregion
    }
}
