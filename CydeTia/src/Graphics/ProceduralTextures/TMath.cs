/*
 * Per-pixel texture math runs on the GPU through one shared effect. Each method picks a technique
 * on EffectManager.Math, writes that technique's inputs, and passes the source texture and the
 * effect to PostProcessManager.PostProcessesAndReturnNewTexture, returning whatever texture that
 * call produces. Because every operation returns a Texture2D, the result of one operation can be
 * passed as the source or operand of the next to build a texture in stages. The two generators
 * have no input image and instead pass a fresh blank texture as the source.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay;
using CydeTia.Util;
using CydeTia.Graphics.PostProcessing;

namespace CydeTia.Graphics.ProceduralTextures
{
    /// <summary>
    /// Every operation reconfigures the single shared EffectManager.Math effect and then runs one
    /// pass. Calls must therefore not interleave, and parameters left over from an earlier call
    /// stay set on the effect.
    /// </summary>
    public static class TMath
    {
        /// <summary>
        /// Only this overload is declared with this, so it can be called as source.Add(other);
        /// every other operation here must be called as TMath.Name(source, ...).
        /// </summary>
        public static Texture2D Add(this Texture2D source, Texture2D variable)
        {
            // Technique names are looked up by string and must match the names in the effect.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Add"];
            // SecondTexture is the per-pixel operand slot shared by Add, Subtract, Multiply,
            // MultiplyAlpha, SetAlpha, Power and LightBlend; the overloads that take a texture
            // write it and the float overloads do not.
            EffectManager.Math.Parameters["SecondTexture"].SetValue(variable);
            // The technique and every parameter must be set before this call, because the pass
            // runs with the effect's state at the moment of the call.
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Add(Texture2D source, float variable)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["AddConstant"];
            // Variable is the single scalar slot; the constant overloads, Power's maxPower,
            // Desaturate and GenerateConstantMap all write it, so its meaning depends on the
            // technique chosen just above.
            EffectManager.Math.Parameters["Variable"].SetValue(variable);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Subtract(Texture2D source, Texture2D variable)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Subtract"];
            EffectManager.Math.Parameters["SecondTexture"].SetValue(variable);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        /// <summary>
        /// There is no separate constant-subtract technique. Subtraction reuses AddConstant with
        /// the value negated.
        /// </summary>
        public static Texture2D Subtract(Texture2D source, float variable)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["AddConstant"];
            // For example, Subtract(source, 0.25f) sends -0.25 into Variable and runs AddConstant,
            // so a negative argument ends up being added as a positive value.
            EffectManager.Math.Parameters["Variable"].SetValue(-variable);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Multiply(Texture2D source, Texture2D variable)
        {
            // Multiply and MultiplyAlpha both fill SecondTexture and differ only in technique
            // name, so the choice between them is made entirely by the string.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Multiply"];
            EffectManager.Math.Parameters["SecondTexture"].SetValue(variable);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D MultiplyAlpha(Texture2D source, Texture2D variable)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["MultiplyAlpha"];
            EffectManager.Math.Parameters["SecondTexture"].SetValue(variable);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D SetAlpha(Texture2D source, Texture2D variable)
        {
            // SetAlpha takes its second input as a texture, and no float overload of it exists
            // here.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["SetAlpha"];
            EffectManager.Math.Parameters["SecondTexture"].SetValue(variable);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Multiply(Texture2D source, float variable)
        {
            // The float overload selects MultiplyConstant and fills Variable, while the texture
            // overload fills SecondTexture instead, so the two Multiply calls never share inputs.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["MultiplyConstant"];
            EffectManager.Math.Parameters["Variable"].SetValue(variable);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        /// <summary>
        /// maxPower is passed through the same Variable slot that the constant operations use.
        /// </summary>
        public static Texture2D Power(Texture2D source, Texture2D variable, float maxPower)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Power"];
            EffectManager.Math.Parameters["SecondTexture"].SetValue(variable);
            // Both SecondTexture and Variable are written here, so this is the one operation that
            // fills the per-pixel slot and the scalar slot together.
            EffectManager.Math.Parameters["Variable"].SetValue(maxPower);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Power(Texture2D source, float power)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["PowerConstant"];
            // Power with a float sets only Variable and selects PowerConstant, leaving
            // SecondTexture as it was.
            EffectManager.Math.Parameters["Variable"].SetValue(power);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Invert(Texture2D source)
        {
            // Invert, Clamp, Abs and Normalize select a technique and write no parameter, so the
            // source is their only input.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Invert"];
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D LightBlend(Texture2D source, Texture2D lightMap)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["LightBlend"];
            // The light map goes into the same SecondTexture slot the arithmetic operations use.
            EffectManager.Math.Parameters["SecondTexture"].SetValue(lightMap);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        /// <summary>
        /// Cos and Sin share the Frequency, Amplitude, PhaseShift and Shift parameters and differ
        /// only in technique.
        /// </summary>
        public static Texture2D Cos(Texture2D source, float frequency, float amplitude, float phaseShift, float shift)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Cosine"];
            // Both wave methods write all four parameters on every call, so values from an earlier
            // Sin or Cos call are always replaced before the pass runs.
            EffectManager.Math.Parameters["Frequency"].SetValue(frequency);
            EffectManager.Math.Parameters["Amplitude"].SetValue(amplitude);
            EffectManager.Math.Parameters["PhaseShift"].SetValue(phaseShift);
            EffectManager.Math.Parameters["Shift"].SetValue(shift);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Sin(Texture2D source, float frequency, float amplitude, float phaseShift, float shift)
        {
            // The technique is named Sine, not Sin, so the lookup string does not follow the
            // method name.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Sine"];
            EffectManager.Math.Parameters["Frequency"].SetValue(frequency);
            EffectManager.Math.Parameters["Amplitude"].SetValue(amplitude);
            EffectManager.Math.Parameters["PhaseShift"].SetValue(phaseShift);
            EffectManager.Math.Parameters["Shift"].SetValue(shift);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Clamp(Texture2D source)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Clamp"];
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Abs(Texture2D source)
        {
            // The technique name Absolute differs from the method name Abs, so a rename in either
            // place must keep this string in step with the effect.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Absolute"];
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
        public static Texture2D Desaturate(Texture2D source, float newSaturation)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Desaturate"];
            // newSaturation travels through the shared Variable slot like the other scalar inputs.
            EffectManager.Math.Parameters["Variable"].SetValue(newSaturation);
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }

        /// <summary>
        /// A new blank texture of the requested size is the source, so the output depends only on
        /// the constant and the technique.
        /// </summary>
        public static Texture2D GenerateConstantMap(int xResolution, int yResolution, float constant)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["Constant"];
            EffectManager.Math.Parameters["Variable"].SetValue(constant);
            // xResolution and yResolution only size the blank source texture; nothing is written
            // into it before the pass, so none of its pixel data is filled by this code.
            return PostProcessManager.PostProcessesAndReturnNewTexture(new Texture2D(ClientManager.Device, xResolution, yResolution), EffectManager.Math);
        }
        /// <summary>
        /// Same as GenerateConstantMap, but fills with a Vector4 through the Vector parameter.
        /// </summary>
        public static Texture2D GenerateVectorMap(int xResolution, int yResolution, Vector4 vector)
        {
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["ConstantVector"];
            // Vector is a separate Vector4 slot from the scalar Variable, so this generator leaves
            // Variable holding whatever an earlier call wrote.
            EffectManager.Math.Parameters["Vector"].SetValue(vector);
            return PostProcessManager.PostProcessesAndReturnNewTexture(new Texture2D(ClientManager.Device, xResolution, yResolution), EffectManager.Math);
        }
        public static Texture2D Normalize(Texture2D source)
        {
            // The lookup string here is NormalizeTechnique rather than the bare method name, and
            // it must still match the effect exactly.
            EffectManager.Math.CurrentTechnique = EffectManager.Math.Techniques["NormalizeTechnique"];
            return PostProcessManager.PostProcessesAndReturnNewTexture(source, EffectManager.Math);
        }
    }
}
