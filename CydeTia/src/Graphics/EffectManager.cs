/*
 * Holds the shared shader effects as static fields, each loaded from the content pipeline and
 * wrapped in a SmartEffect. Initialize must run once, after the game's content manager is usable,
 * and before any code reads these fields; until then they are null. Other graphics code reads them
 * directly. ProceduralGradientGenerator, for example, sets parameters on Spot and applies its
 * first pass once per spot it draws.
 */
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.PostProcessing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics
{
    public static class EffectManager
    {
        /// <summary>
        /// Field names don't always match asset names. Spot loads ColorSpot, GaussianBlurHQ loads
        /// HQGaussianBlur, NebulaPointLightBatch loads PointLightBatch, and EnvModel loads
        /// HangerModel.
        /// </summary>
        public static SmartEffect Star;
        public static SmartEffect GameModel;
        public static SmartEffect Planet;
        public static SmartEffect Ring;
        public static SmartEffect Halo;
        public static SmartEffect Threshold;
        public static SmartEffect Spot;
        public static SmartEffect Shield;
        public static SmartEffect SimplexNoise;
        public static SmartEffect HeightMapManipulator;
        public static SmartEffect AlphaCombine;
        public static SmartEffect AlphaCombinePoint;
        public static SmartEffect FullScreenPoint;
        public static SmartEffect GaussianBlurHQ;
        /// <summary>
        /// Inside this class the name Math refers to this field, not System.Math.
        /// </summary>
        public static SmartEffect Math;
        public static SmartEffect MultipleProjectionBake;
        public static SmartEffect Cone;
        public static SmartEffect Nebula;
        public static SmartEffect NebulaPointLightBatch;
        public static SmartEffect RostrumGrid;
        public static SmartEffect RostrumTextures;
        public static SmartEffect UIWireframe;
        public static SmartEffect SimpleWireframe;
        public static SmartEffect UITexture;
        public static SmartEffect EnvModel;
        public static SmartEffect GradientNoise;

        /// <summary>
        /// Every field is assigned once, in order. If a load throws, for example because an asset
        /// is missing, every field after it stays null. Asset paths are relative to the content
        /// root and use backslash separators.
        /// </summary>
        public static void Initialize(Game game)
        {
            Star = new SmartEffect(game.Content.Load<Effect>("Shaders\\Star"));
            GameModel = new SmartEffect(game.Content.Load<Effect>("Shaders\\GameModel"));
            Planet = new SmartEffect(game.Content.Load<Effect>("Shaders\\Planet"));
            Ring = new SmartEffect(game.Content.Load<Effect>("Shaders\\Ring"));
            Halo = new SmartEffect(game.Content.Load<Effect>("Shaders\\Halo"));
            Threshold = new SmartEffect(game.Content.Load<Effect>("Shaders\\PostProcesses\\Threshold"));
            Spot = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\ColorSpot"));
            Shield = new SmartEffect(game.Content.Load<Effect>("Shaders\\Shield"));
            SimplexNoise = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\SimplexNoise"));
            HeightMapManipulator = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\HeightMapManipulator"));
            AlphaCombine = new SmartEffect(game.Content.Load<Effect>("Shaders\\PostProcesses\\AlphaCombine"));
            AlphaCombinePoint = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\AlphaCombinePoint"));
            GaussianBlurHQ = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\HQGaussianBlur"));
            Math = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\Math"));
            FullScreenPoint = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\FullScreenPoint"));
            MultipleProjectionBake = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\MultipleProjectionBake"));
            Cone = new SmartEffect(game.Content.Load<Effect>("Shaders\\Cone"));
            Nebula = new SmartEffect(game.Content.Load<Effect>("Shaders\\Nebula"));
            NebulaPointLightBatch = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\PointLightBatch"));
            RostrumGrid = new SmartEffect(game.Content.Load<Effect>("Shaders\\RostrumGrid"));
            RostrumTextures = new SmartEffect(game.Content.Load<Effect>("Shaders\\ProceduralTextures\\RostrumTextures"));
            UIWireframe = new SmartEffect(game.Content.Load<Effect>("Shaders\\UIWireframe"));
            SimpleWireframe = new SmartEffect(game.Content.Load<Effect>("Shaders\\SimpleWireframe"));
            UITexture = new SmartEffect(game.Content.Load<Effect>("Shaders\\UITexture"));
            EnvModel = new SmartEffect(game.Content.Load<Effect>("Shaders\\HangerModel"));
            GradientNoise = new SmartEffect(game.Content.Load<Effect>("Shaders\\PostProcesses\\GradientNoise"));
        }
    }
}
