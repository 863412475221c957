/*
 * Runs a texture through the shared threshold shader and returns the processed copy, using either
 * a power curve or a hard cutoff. Both methods set parameters on the single
 * EffectManager.Threshold effect and pick its technique before the pass, so the effect keeps
 * whatever the last call left.
 */
using CydeTia.Graphics.PostProcessing;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.ProceduralTextures
{
    public static class Threshold
    {
        public static Texture2D PowerThreshold(Texture2D mapToThreshold, float power, float multiplier, float alpha)
        {
            EffectManager.Threshold.Parameters["Power"].SetValue(power);
            EffectManager.Threshold.Parameters["Multiplier"].SetValue(multiplier);
            EffectManager.Threshold.Parameters["Alpha"].SetValue(alpha);
            EffectManager.Threshold.CurrentTechnique = EffectManager.Threshold.Techniques["PowerTechnique"];
            return PostProcessManager.PostProcessesAndReturnNewTexture(mapToThreshold, EffectManager.Threshold);
        }

        public static Texture2D HardThreshold(Texture2D mapToThreshold, float threshold)
        {
            // Only Threshold is set here, so Power, Multiplier and Alpha keep the values from any
            // earlier PowerThreshold call.
            EffectManager.Threshold.Parameters["Threshold"].SetValue(threshold);
            EffectManager.Threshold.CurrentTechnique = EffectManager.Threshold.Techniques["ThresholdTechnique"];
            return PostProcessManager.PostProcessesAndReturnNewTexture(mapToThreshold, EffectManager.Threshold);
        }
    }
}
