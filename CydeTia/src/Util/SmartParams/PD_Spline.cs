/*
 * A ParamDelta that eases from the start value to the end value during the in phase and holds the
 * end value. It then eases back during the out phase, shaping each phase's time t with MathUtil's
 * cubic spline interpolant.
 */
using System;
using CydeTia.Gameplay.EventSystem;
using Microsoft.Xna.Framework;

namespace CydeTia.Util.SmartParams
{
    public class PD_Spline : ParamDelta
    {
        public PD_Spline()
        {
            Type = ParamDeltaType.Spline;
        }

        public PD_Spline(float startValue, float endValue, float inTime, float holdTime, float outTime, ParamDelta chainDelta = null, BoolDelegate holdDelegate = null, bool egt = true)
            : base(startValue, endValue, inTime, holdTime, outTime, chainDelta, holdDelegate, egt)
        {
            Type = ParamDeltaType.Spline;
        }

        public override void InUpdate(float t)
        {
            Value = MathHelper.Lerp(StartVal, EndVal, MathUtil.CubicSplineInterpolant(t));
        }

        public override void HoldUpdate(float t)
        {
            Value = EndVal;
        }

        public override void OutUpdate(float t)
        {
            Value = MathHelper.Lerp(EndVal, StartVal, MathUtil.CubicSplineInterpolant(t));
        }

        /// <summary>
        /// Clones the chained delta as well, so the copies never share a chain. The hold delegate
        /// is passed by reference and stays shared.
        /// </summary>
        public override ParamDelta Clone()
        {
            return new PD_Spline(StartVal, EndVal, InTime, HoldTime, OutTime, ChainDelta != null ? ChainDelta.Clone() : null, HoldDelegate, UseElapsedGameTime);
        }
    }
}
