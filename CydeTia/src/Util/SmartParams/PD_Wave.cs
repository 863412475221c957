/*
 * A parameter delta whose whole lifetime is its in phase. It produces a sine wave whose amplitude
 * moves linearly from StartVal to EndVal, and after that phase Value holds EndVal.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay;

namespace CydeTia.Util.SmartParams
{
    public class PD_Wave : ParamDelta
    {
        public const float PMax = 0.5f;
        public const float PMid = 0f;
        public const float PMin = -0.5f;
        protected float Period;
        protected float ShiftRatio;
        protected float Phase;

        public PD_Wave()
            : base()
        {
            Type = ParamDeltaType.Wave;
        }

        public PD_Wave(float startValue, float endValue, float lifetime, float intervals, 
            float shiftRatio, float phase, 
            ParamDelta chainDelta = null, BoolDelegate holdDelegate = null, bool egt = true)
            : base(startValue, endValue, lifetime, 0, 0, chainDelta, holdDelegate, egt)
        {
            // intervals counts half-cycles over the lifetime because t runs from 0 to 1: intervals
            // 4 gives Period 4π, which is two full cycles. phase is likewise given in units of π.
            Period = intervals * MathHelper.Pi;
            ShiftRatio = shiftRatio;
            Phase = phase * MathHelper.Pi;

            Type = ParamDeltaType.Wave;
        }

        public override void InUpdate(float t)
        {
            float lerp = MathHelper.Lerp(StartVal, EndVal, t);
            // ShiftRatio offsets the sine before scaling, so Value spans (ShiftRatio ± 1) times
            // the current lerp.
            Value = ((float)Math.Sin(Period * t + Phase) + ShiftRatio) * lerp;
        }

        public override void HoldUpdate(float t)
        {
            Value = EndVal;
        }

        public override void OutUpdate(float t)
        {
            Value = EndVal;
        }

        /// <summary>
        /// These fields come after the whole base record, including any chained delta, which
        /// matches the read order in ReadUniqueCreationData.
        /// </summary>
        public override void WriteCreation(PacketWriter writer)
        {
            base.WriteCreation(writer);

            NetManager.WriteAsHalfSingle(Period, writer);
            NetManager.WriteAsHalfSingle(ShiftRatio, writer);
            NetManager.WriteAsHalfSingle(Phase, writer);
        }

        protected override void ReadUniqueCreationData()
        {
            base.ReadUniqueCreationData();

            Period = NetManager.ReadHalfSingle();
            ShiftRatio = NetManager.ReadHalfSingle();
            Phase = NetManager.ReadHalfSingle();
        }

        public override ParamDelta Clone()
        {
            // Divides by π to turn the stored Period and Phase back into constructor arguments;
            // InTime serves as the lifetime.
            return new PD_Wave(StartVal, EndVal, InTime, Period / MathHelper.Pi, ShiftRatio, Phase / MathHelper.Pi, ChainDelta != null ? ChainDelta.Clone() : null, HoldDelegate, UseElapsedGameTime);
        }
    }
}
