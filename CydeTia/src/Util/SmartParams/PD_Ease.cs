/*
 * Drives a value from a start value to an end value, holds it there, then brings it back, using an
 * exponential ease. Initialize derives one stiffness for each ease phase so that each ease fits
 * its phase's duration over the start-to-end distance.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace CydeTia.Util.SmartParams
{
    // ParamDelta that uses an exponential ease/lerp
    public class PD_Ease : ParamDelta
    {
        protected const float DefaultEaseDistanceDelta = 0.0075f;

        protected float InStiffness;
        protected float OutStiffness;

        protected float EaseDistanceDelta;

        /// <summary>
        /// Leaves both stiffness fields at zero until Initialize runs.
        /// </summary>
        public PD_Ease()
        {
            Type = ParamDeltaType.Ease;
        }

        public PD_Ease(float startValue, float endValue, float inTime, float holdTime, float outTime, ParamDelta chainDelta = null, CydeTia.Gameplay.EventSystem.BoolDelegate holdDelegate = null, bool egt = true, float easeFactor = DefaultEaseDistanceDelta)
            : base(startValue, endValue, inTime, holdTime, outTime, chainDelta, holdDelegate, egt)
        {
            Type = ParamDeltaType.Ease;

            EaseDistanceDelta = easeFactor;

            Initialize();
        }

        public override void Initialize()
        {
            // The distance is absolute, so the same stiffness serves a rising or a falling ease.
            float dist = Math.Abs(EndVal - StartVal);

            InStiffness = MathUtil.CalculateEaseStiffnessToCompleteEaseOfGivenTimeAndDistance(InTime, dist, EaseDistanceDelta);
            OutStiffness = MathUtil.CalculateEaseStiffnessToCompleteEaseOfGivenTimeAndDistance(OutTime, dist, EaseDistanceDelta);
        }

        public override void InUpdate(float t)
        {
            // Restarting from StartVal on each call makes the result depend only on t, not on
            // earlier calls.
            Value = StartVal;
            // t is scaled by InTime and 60, so t = 0.5 with InTime = 2 passes 60.
            MathUtil.Ease(ref Value, EndVal, InStiffness, t * InTime * 60.0f);
        }

        public override void HoldUpdate(float t)
        {
            Value = EndVal;
        }

        public override void OutUpdate(float t)
        {
            // Mirrors InUpdate, easing from EndVal back to StartVal with the out stiffness.
            Value = EndVal;
            MathUtil.Ease(ref Value, StartVal, OutStiffness, t * OutTime * 60.0f);
        }

        public override void WriteCreation(PacketWriter writer)
        {
            base.WriteCreation(writer);
        }

        protected override void ReadUniqueCreationData()
        {
            base.ReadUniqueCreationData();
        }

        public override ParamDelta Clone()
        {
            // The chained delta is cloned, while HoldDelegate is shared with the original.
            return new PD_Ease(StartVal, EndVal, InTime, HoldTime, OutTime, ChainDelta != null ? ChainDelta.Clone() : null, HoldDelegate, UseElapsedGameTime, EaseDistanceDelta);
        }
    }
}
