/*
 * A ParamDelta that jumps straight to set values with no blending between them. The in phase holds
 * StartVal, the hold and out phases hold EndVal, and the phase time t is ignored. Both
 * constructors set Type to Step so that code using it can tell this delta apart.
 */
using System;

namespace CydeTia.Util.SmartParams
{
    public class PD_Step : ParamDelta
    {
        public PD_Step()
            : base()
        {
            Type = ParamDeltaType.Step;
        }

        public PD_Step(float startValue, float endValue, float inTime, float holdTime, float outTime, ParamDelta chainDelta = null, Gameplay.EventSystem.BoolDelegate holdDelegate = null, bool EGT = true)
            : base(startValue, endValue, inTime, holdTime, outTime, chainDelta, holdDelegate, EGT)
        {
            Type = ParamDeltaType.Step;
        }
        public override void InUpdate(float t)
        {
            //Sharp blink-in
            Value = StartVal;
        }
        public override void HoldUpdate(float t)
        {
            //Sharp blink out
            Value = EndVal;
        }
        public override void OutUpdate(float t)
        {
            //StayBlinkedOut
            Value = EndVal;
        }

        public override ParamDelta Clone()
        {
            // The chained delta is cloned in turn so the copy gets its own chain, while
            // HoldDelegate is shared with the original.
            return new PD_Step(StartVal, EndVal, InTime, HoldTime, OutTime, ChainDelta != null ? ChainDelta.Clone() : null, HoldDelegate, UseElapsedGameTime);
        }
    }
}
