/*
 * A ParamDelta that moves Value linearly from StartVal to EndVal during the in phase, holds
 * EndVal, then moves back to StartVal during the out phase. With a start of 1 and an end of 2, t =
 * 0.5 gives 1.5 in both the in and out phases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using System;

namespace CydeTia.Util.SmartParams
{
    public class PD_Lerp : ParamDelta
    {

        public PD_Lerp() : base()
        {
            this.Type = ParamDeltaType.Lerp;
        }
        public PD_Lerp(float startValue, float endValue, float inTime, float holdTime, float outTime, ParamDelta chainDelta = null, BoolDelegate holdDelegate = null, bool egt = true) : base(startValue, endValue, inTime, holdTime, outTime, chainDelta, holdDelegate, egt)
        {
            this.Type = ParamDeltaType.Lerp;
        }

        public override void InUpdate(float t)
        {
            Value = MathHelper.Lerp(StartVal, EndVal, t);
        }

        public override void HoldUpdate(float t)
        {
            Value = EndVal;
        }

        public override void OutUpdate(float t)
        {
            // The arguments are reversed, so t = 0 gives EndVal and t = 1 gives StartVal.
            Value = MathHelper.Lerp(EndVal, StartVal, t);
        }

        public override ParamDelta Clone()
        {
            // The chained delta is cloned too, so the copy does not share it, while the hold
            // delegate is passed on as the same reference.
            return new PD_Lerp(StartVal, EndVal, InTime, HoldTime, OutTime, ChainDelta == null ? (ParamDelta)null : ChainDelta.Clone(), HoldDelegate, UseElapsedGameTime);
        }
    }
}
