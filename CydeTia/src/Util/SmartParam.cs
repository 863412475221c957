/*
 * Models a float whose current value is a default changed by temporary additive deltas and
 * multipliers. Value recomputes at most once per game-time stamp. Each pass adds the live deltas
 * to the default, clamps to Min/Max, applies the live multipliers, then clamps to the multiplied
 * bounds, dropping entries whose Update reports them done. ClearAllSmartParams only records a
 * time; each instance resets itself lazily on its next computation or added entry if its last
 * reset came earlier. The creation-packet methods send the bounds, the default and all entries so
 * another peer can rebuild the same parameter.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay;

namespace CydeTia.Util
{
    public class SmartParam
    {
        /// <summary>
        /// Shared by every instance. Starting at float.MinValue keeps ShouldReset false until the
        /// first request.
        /// </summary>
        protected static float TimeOfResetRequest = float.MinValue; //Track the most recent reset request

        protected float _Min;
        protected float _Max;
        protected float _Default;

        protected List<ParamDelta> Deltas;
        protected List<ParamDelta> Multipliers;

        protected float MultipliedMin;
        protected float MultipliedMax;

        protected float _Value;
        protected float _LastValue;

        protected float TimeOfLastValueCalculation;
        protected float TimeOfLastReset;

        public SmartParam(float defaultValue, float min, float max, float multipliedMin, float multipliedMax)
        {
            _Default = defaultValue;
            _Min = min;
            _Max = max;
            MultipliedMin = multipliedMin;
            MultipliedMax = multipliedMax;

            Deltas = new List<ParamDelta>();
            Multipliers = new List<ParamDelta>();

            ResetDefaults();
        }

        /// <summary>
        /// Reuses the plain bounds as the multiplied bounds; leaving both out makes the value
        /// effectively unbounded.
        /// </summary>
        public SmartParam(float defaultValue, float min = float.MinValue, float max = float.MaxValue)
            : this(defaultValue, min, max, min, max)
        {}

        /// <summary>
        /// Resetting first matters: otherwise a pending global clear would run at the next Value
        /// read and wipe the delta just added.
        /// </summary>
        public void AddDelta(ParamDelta paramDelta)
        {
            SmartReset();
            lock (Deltas)
            {
                Deltas.Add(paramDelta);
            }
        }

        public void AddMultiplier(ParamDelta paramDelta)
        {
            SmartReset();
            lock (Multipliers)
            {
                Multipliers.Add(paramDelta);
            }
        }

        /// <summary>
        /// Field order must match ReadCreationPacket: min, max, default, multiplied min, multiplied
        /// max, then the two entry lists.
        /// </summary>
        public void WriteCreationPacket(PacketWriter writer)
        {
            writer.Write(_Min);
            writer.Write(_Max);
            writer.Write(_Default);
            writer.Write(MultipliedMin);
            writer.Write(MultipliedMax);
            WriteParamDeltas(writer);
        }

        /// <summary>
        /// Reads from the shared NetManager.Reader. Entries are appended through AddDelta and
        /// AddMultiplier, so any already present are kept.
        /// </summary>
        public void ReadCreationPacket()
        {
            _Min = NetManager.Reader.ReadSingle();
            _Max = NetManager.Reader.ReadSingle();
            _Default = NetManager.Reader.ReadSingle();
            MultipliedMin = NetManager.Reader.ReadSingle();
            MultipliedMax = NetManager.Reader.ReadSingle();

            ReadParamDeltas();
        }

        /// <summary>
        /// Each list goes out as a ushort count followed by each entry's own creation data.
        /// </summary>
        public void WriteParamDeltas(PacketWriter writer)
        {
            writer.Write((ushort) Deltas.Count);
            for (int i = 0; i < Deltas.Count; i++)
            {
                Deltas[i].WriteCreation(writer);
            }

            writer.Write((ushort) Multipliers.Count);
            for (int i = 0; i < Multipliers.Count; i++)
            {
                Multipliers[i].WriteCreation(writer);
            }
        }

        public void ReadParamDeltas()
        {
            int length = NetManager.Reader.ReadInt16();
            for (int i = 0; i < length; i++)
            {
                AddDelta(ParamDelta.ReadCreation());
            }

            length = NetManager.Reader.ReadUInt16();
            for (int i = 0; i < length; i++)
            {
                AddMultiplier(ParamDelta.ReadCreation());
            }
        }

        /// <summary>
        /// Only clears deltas or deltas and multipliers if the TimeOfLastReset occurred before TimeOfResetRequest
        /// </summary>
        protected bool ShouldReset()
        {
            return TimeOfLastReset < TimeOfResetRequest;
        }

        protected void SmartReset()
        {
            if (ShouldReset()) Reset();
        }

        //This property is not thread safe, use carefully
        public float Value
        {
            get
            {
                // Reads repeated within one game-time stamp return the stored result without
                // updating any entries again.
                if (TimeOfLastValueCalculation != ClientManager.TotalGameTimeSeconds)
                {
                    lock (this)
                    {
                        SmartReset();
                        // Keeps the previous frame's result for ValueChanged. Right after a reset
                        // it stays float.MinValue, so the next ValueChanged reports a change.
                        if (TimeOfLastValueCalculation != float.MinValue)
                            _LastValue = _Value;
                        _Value = _Default;

                        lock (Deltas)
                        {
                            // Walking backwards lets RemoveAt run without skipping entries. Update
                            // runs before an entry's value is read, and a true result drops the
                            // entry instead of adding it.
                            for (int i = Deltas.Count - 1; i >= 0; i--)
                            {
                                if (Deltas[i].Update(Deltas))
                                {
                                    Deltas.RemoveAt(i);
                                }
                                else
                                {
                                    _Value += Deltas[i].Value; //Calculate and add the current value of the delta
                                }
                            }
                        }

                        // Example: default 10 with deltas +5 and -2 gives 13, clamped to [0, 12]
                        // gives 12. A 1.5 multiplier then gives 18, which a multiplied range of
                        // [0, 20] keeps.
                        _Value = MathHelper.Clamp(_Value, _Min, _Max);

                        lock (Multipliers)
                        {
                            for (int i = Multipliers.Count - 1; i >= 0; i--)
                            {
                                if (Multipliers[i].Update(Multipliers))
                                {
                                    Multipliers.RemoveAt(i);
                                }
                                else
                                {
                                    _Value *= Multipliers[i].Value; //Calculate and apply the current value of the multiplier
                                }
                            }
                        }

                        _Value = MathHelper.Clamp(_Value, MultipliedMin, MultipliedMax);

                        TimeOfLastValueCalculation = ClientManager.TotalGameTimeSeconds;
                    }
                }

                return _Value;
            }
        }

        public void Reset()
        {
            ClearDeltas();
            ClearMultipliers();
            ResetDefaults();
        }

        /// <summary>
        /// Reading Value first refreshes the cache, so this compares the current result with the
        /// one from the previous computation.
        /// </summary>
        public bool ValueChanged
        {
            get
            {
                return Value != _LastValue;
            }
        }

        public float Default
        {
            get { return _Default; }
            // Clamped to Min/Max. A Value already computed this time stamp keeps the old result
            // until the time moves on.
            set { _Default = MathHelper.Clamp(value, _Min, _Max); }
        }

        /// <summary>
        /// Setting TimeOfLastValueCalculation to float.MinValue forces the next Value read to
        /// recompute. The added Epsilon puts this reset just after the current time, so a request
        /// stamped at this same time (5 against 5 + Epsilon) does not reset the instance again.
        /// </summary>
        protected void ResetDefaults()
        {
            _Value = _Default;
            _LastValue = float.MinValue;
            TimeOfLastValueCalculation = float.MinValue;
            TimeOfLastReset = ClientManager.TotalGameTimeSeconds + MathUtil.Epsilon;
        }

        /// <summary>
        /// If all the Deltas and Multipliers have expired, return that the smart param is in its default state
        /// </summary>
        public bool InDefaultState()
        {
            // Expired entries leave the lists only while Value computes, so this reflects the
            // state after the last computation.
            return Deltas.Count + Multipliers.Count == 0;
        }

        public float Min
        {
            get { return _Min; }
        }

        public float Max
        {
            get { return _Max; }
        }

        public float LastValue
        {
            get { return _LastValue; }
        }

        public override string ToString()
        {
            // Returns the stored result without recomputing.
            return _Value.ToString();
        }

        public static void ClearAllSmartParams()
        {
            // Only stamps the time; each instance clears itself on its next Value read or added
            // entry.
            TimeOfResetRequest = ClientManager.TotalGameTimeSeconds;
        }

        public void ClearDeltas()
        {
            lock (Deltas)
            {
                Deltas.Clear();
            }
        }

        public void ClearMultipliers()
        {
            lock (Multipliers)
            {
                Multipliers.Clear();
            }
        }

        public static implicit operator float(SmartParam s)
        {
            // Goes through Value, so converting may recompute and update entries.
            return s.Value;
        }
    }
}
