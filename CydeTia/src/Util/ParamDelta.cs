/*
 * Drives a float Value through in, hold and out phases over time, and subclasses decide how each
 * phase maps a normalized progress t to Value. Update measures elapsed time from CreationTime on
 * one of two clocks and picks the phase. When the delta finishes, Update restarts ChainDelta and
 * appends it to the list passed in. An optional HoldDelegate stretches the hold for as long as it
 * returns true. WriteCreation and ReadCreation serialize a delta and its chain recursively, and
 * ReadCreation picks the subclass from a leading type byte.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay;

namespace CydeTia.Util
{
    public abstract class ParamDelta
    {
        protected float StartVal;
        protected float EndVal;
        public float Value;
        protected float InTime;
        protected float HoldTime;
        protected float OutTime;
        public float CreationTime;
        protected Util.SmartParams.ParamDeltaType Type;

        //post-normalization applications needed in generalized contexts but not all contexts
        public ParamDelta ChainDelta;

        //delays execution of delta until holdDelegate stops returning true
        public BoolDelegate HoldDelegate;

        /// <summary>
        /// Selects TotalElapsedGameTimeSeconds instead of TotalGameTimeSeconds as the clock for
        /// every timing check.
        /// </summary>
        protected bool UseElapsedGameTime;

        public abstract void InUpdate(float t);
        public abstract void HoldUpdate(float t);
        public abstract void OutUpdate(float t);

        public ParamDelta() { }

        public ParamDelta(float startValue, float endValue, float inTime, float holdTime, float outTime, 
            ParamDelta chainDelta, BoolDelegate holdDelegate, bool useElapsedGameTime)
        {
            StartVal = startValue;
            EndVal = endValue;
            InTime = inTime;
            HoldTime = holdTime;
            OutTime = outTime;
            ChainDelta = chainDelta;
            HoldDelegate = holdDelegate;
            UseElapsedGameTime = useElapsedGameTime;

            CreationTime = GetGameTime();
        }

        public abstract ParamDelta Clone();

        //called after read
        public virtual void Initialize()
        {

        }

        /// <summary>
        /// Updates value and returns whether this delta has finished
        /// </summary>
        public bool Update(List<ParamDelta> pDeltas)
        {
            float elapsedTime = GetGameTime() - CreationTime;

            // While HoldDelegate returns true after the in phase, HoldTime grows so the current
            // time stays just inside the hold. Example: InTime 1, HoldTime 2 and elapsed 3.5
            // overshoot by 0.5, so HoldTime becomes 2.5 plus epsilon and the hold branch is taken.
            if (HoldDelegate != default(BoolDelegate) && HoldDelegate() && elapsedTime >= InTime)
            {
                float beginOut = InTime + HoldTime;

                if (elapsedTime >= beginOut)
                {
                    float elapsedOut = elapsedTime - beginOut;

                    HoldTime += elapsedOut + MathUtil.Epsilon;
                }
            }

            float footOut = InTime + HoldTime;

            // Each phase needs a positive duration, so zero-length phases are skipped without
            // dividing by zero. Within a phase, t runs from 0 toward 1, and in the out phase it
            // can reach or exceed 1 once the delta has finished.
            if (InTime > 0 && elapsedTime < InTime) //am I in?
            {
                InUpdate(elapsedTime / InTime);
            }
            else if (HoldTime > 0 && elapsedTime < footOut) //am I holding?
            {
                HoldUpdate((elapsedTime - InTime) / HoldTime);
            }
            else if (OutTime > 0) //am I out?
            {
                OutUpdate((elapsedTime - footOut) / OutTime);
            }

            //compare the current time to the total lifetime
            bool isFinished = elapsedTime >= footOut + OutTime;

            // The chained delta's clock starts when this one finishes, not when the chained delta
            // was built.
            if (isFinished && ChainDelta != default(ParamDelta))
            {
                ChainDelta.CreationTime = ChainDelta.GetGameTime();
                pDeltas.Add(ChainDelta);
            }

            return isFinished;
        }

        /// <summary>
        /// Field order must match ReadUniqueCreationData; values and times go as half floats, and
        /// HoldDelegate is not sent.
        /// </summary>
        public virtual void WriteCreation(PacketWriter writer)
        {
            writer.Write((byte)Type);

            NetManager.WriteAsHalfSingle(StartVal, writer);
            NetManager.WriteAsHalfSingle(EndVal, writer);
            NetManager.WriteAsHalfSingle(InTime, writer);
            NetManager.WriteAsHalfSingle(HoldTime, writer);
            NetManager.WriteAsHalfSingle(OutTime, writer);
            writer.Write(UseElapsedGameTime); //bool
            NetManager.WriteAsHalfSingle(CreationTime, writer);
            //string delegate name omitted

            //ChainDelta recursion
            bool hasChainDelta = ChainDelta != null;
            // A presence flag comes before each chained delta, so a chain is written as nested
            // records.
            writer.Write(hasChainDelta);
            if (hasChainDelta)
                ChainDelta.WriteCreation(writer);
        }

        protected virtual void ReadUniqueCreationData()
        {
            StartVal = NetManager.ReadHalfSingle();
            EndVal = NetManager.ReadHalfSingle();
            InTime = NetManager.ReadHalfSingle();
            HoldTime = NetManager.ReadHalfSingle();
            OutTime = NetManager.ReadHalfSingle();
            UseElapsedGameTime = NetManager.Reader.ReadBoolean();
            CreationTime = NetManager.ReadHalfSingle();
            //HoldDelegate delegate name omitted

            if (NetManager.Reader.ReadBoolean())
                ChainDelta = ReadCreation();
        }

        public static ParamDelta ReadCreation()
        {
            // The type byte written first by WriteCreation selects the subclass. Its parameterless
            // constructor sets Type, then the shared and subclass fields are read and Initialize
            // runs.
            Util.SmartParams.ParamDeltaType type = (Util.SmartParams.ParamDeltaType)NetManager.Reader.ReadByte();
            ParamDelta pDelta = null;

            switch (type)
            {
                case Util.SmartParams.ParamDeltaType.Step:
                    pDelta = new Util.SmartParams.PD_Step();
                    break;

                case Util.SmartParams.ParamDeltaType.Ease:
                    pDelta = new Util.SmartParams.PD_Ease();
                    break;

                case Util.SmartParams.ParamDeltaType.Lerp:
                    pDelta = new Util.SmartParams.PD_Lerp();
                    break;

                case Util.SmartParams.ParamDeltaType.Spline:
                    pDelta = new Util.SmartParams.PD_Spline();
                    break;

                case Util.SmartParams.ParamDeltaType.Wave:
                    pDelta = new Util.SmartParams.PD_Wave();
                    break;

                case Util.SmartParams.ParamDeltaType.Control:
                    pDelta = new Util.SmartParams.PD_Control();
                    break;
            }

            pDelta.ReadUniqueCreationData();
            pDelta.Initialize();
            return pDelta;
        }

        protected float GetGameTime()
        {
            return UseElapsedGameTime
                ? ClientManager.TotalElapsedGameTimeSeconds
                : ClientManager.TotalGameTimeSeconds;
        }

        public void Delete()
        {
            // Zeroes every phase and moves CreationTime to float.MinValue, so IsFinished and
            // Update report finished at once without entering any phase.
            HoldDelegate = default(BoolDelegate);
            InTime = 0;
            OutTime = 0;
            HoldTime = 0;
            CreationTime = float.MinValue;
        }

        public void ForceFinish()
        {
            // Skips the in and hold phases but keeps OutTime and restarts the clock, so the out
            // phase plays from its beginning.
            HoldDelegate = default(BoolDelegate);
            InTime = 0;
            HoldTime = 0;
            CreationTime = GetGameTime();
        }

        public bool IsFinished()
        {
            // Uses the same end test as Update, without changing Value or touching the chain.
            float elapsedTime = GetGameTime() - CreationTime;
            return elapsedTime >= InTime + HoldTime + OutTime;
        }
    }
}
