/*
 * Tracks one statistic: a current value bounded by a minimum and a maximum and moved each frame by
 * regeneration. Assigning Max derives the effective maximum (base times multiplier, clamped by
 * MinClamp and MaxClamp), the absolute maximum (effective plus OverMax) and cached reciprocals.
 * Update uses these to clamp Current, set the end flags and compute ratios. Writes through the
 * indexer go through the same properties, so they recompute derived values too.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics;
using CydeTia.Util;

namespace CydeTia.Gameplay.Items.Stat
{
    public class Statistic
    {
        /// <summary>
        /// Creates the statistic class.
        /// </summary>
        public Statistic(StatType type)
        {
            Type = type;
        }

        #region Fields
        public StatType Type;

        #region Maximum
        /// <summary>
        /// The private values are derived by the Max setter; writing _OverMax or _MaxMultiplier
        /// directly, or changing MinClamp or MaxClamp, leaves them stale until Max is assigned
        /// again.
        /// </summary>
        public float _BaseMax;
        private float _EffectiveMax;
        public float _OverMax;
        public float _MaxMultiplier = 1.0f;
        private float _AbsoluteMax;
        private float _MaxReciprocal;
        private float _AbsoluteMaxReciprocal;
        #endregion

        #region Minimum
        public float _BaseMin;
        /// <summary>
        /// Lower bound for both Min and the effective maximum; the default float.MinValue leaves
        /// both unconstrained.
        /// </summary>
        public float MinClamp = float.MinValue;
        #endregion

        #region Regeneration
        public float Regen;
        public float RegenMultiplier = 1.0f;

        /// <summary>
        /// Added every frame without the bounds checks Regen gets, so it can push Current past the
        /// effective maximum into the OverMax range, up to the absolute maximum.
        /// </summary>
        public float AbsoluteRegen;
        public float AbsoluteRegenMultiplier = 1.0f;
        #endregion

        #region Current Value
        public float Current;
        public float CurrentRatio;
        public float InverseCurrentRatio;
        #endregion

        #region Clamping
        public float MaxClamp = float.MaxValue;
        #endregion

        #region End Flags
        /// <summary>
        /// Each is 1 only on a frame where Update had to clamp Current; a clamp at one end leaves
        /// the other flag unchanged, and the next unclamped frame resets both to 0.
        /// </summary>
        public int ReachedMax;
        public int ReachedMin;
        #endregion

        #endregion

        #region Logic Function
        /// <summary>
        /// This function should be called once per frame.
        /// </summary>
        public void Update()
        {
            #region Non Absolute Regeneration
            //First apply regeneration and get the new value.
            float regenTotal = Regen * RegenMultiplier * ClientManager.TimeSmoothMultiplier;
            // Positive Regen fills only up to the effective maximum, not the absolute one: with
            // Max 100, OverMax 20, Current 95 and a regen total of 10, Current stops at 100.
            if (Current < _EffectiveMax && regenTotal > 0)
            {
                Current += regenTotal; //if the regeneration is a positive value and the current value is less than the max, we add the value.
                Current = Math.Min(Current, _EffectiveMax);
            }
            else if (Current > Min && regenTotal < 0)
            {
                Current += regenTotal; //if the regeneration is a negative value and the current value is greater than the min, we add the value.
                Current = Math.Max(Current, Min);
            }
            #endregion

            #region Absolute Regeneration
            Current += AbsoluteRegen * AbsoluteRegenMultiplier * ClientManager.TimeSmoothMultiplier;
            #endregion

            #region Clamp Value and Set Flags
            //Clamp the statistic and set required flags so that we always know when a statistic has been reached.
            //Flags should be set regardless of whether regen is positive or negative.
            if (Current > _AbsoluteMax)
            {
                // A value exactly at a bound does not count as reached; Current 130 with absolute
                // maximum 120 becomes 120 with ReachedMax 1.
                ReachedMax = 1;
                Current = _AbsoluteMax;
            }
            else if (Current < Min)
            {
                ReachedMin = 1;
                Current = Min;
            }
            else
            {
                ReachedMin = 0;
                ReachedMax = 0;
            }
            #endregion

            #region Calculate Ratios
            // Relative to the absolute maximum, so a stat sitting at its effective maximum reads
            // below 1 whenever OverMax is positive.
            CurrentRatio = Current * AbsoluteMaxReciprocal;
            InverseCurrentRatio = 1 - CurrentRatio;
            #endregion
        }
        #endregion

        #region Amplification by Multipliers

        public float Max
        {
            get { return _EffectiveMax; }
            set
            {
                // Stores the unmultiplied value, while reading Max returns the effective one:
                // assigning 100 with MaxMultiplier 1.5 and MaxClamp 120 reads back 120.
                _BaseMax = value;
                _EffectiveMax = MathHelper.Clamp(_BaseMax * MaxMultiplier, MinClamp, MaxClamp);
                _AbsoluteMax = _EffectiveMax + OverMax;
                // A zero maximum divides by MathUtil.Epsilon instead, which keeps both reciprocals
                // finite.
                _AbsoluteMaxReciprocal = 1 / (_AbsoluteMax != 0 ? _AbsoluteMax : MathUtil.Epsilon);
                _MaxReciprocal = 1 / (_EffectiveMax != 0 ? _EffectiveMax : MathUtil.Epsilon);
            }
        }

        public float MaxReciprocal { get { return _MaxReciprocal; } }

        public float MaxMultiplier
        {
            // A negative multiplier reads as 0, so the effective maximum becomes 0 clamped by
            // MinClamp and MaxClamp.
            get { return Math.Max(0, _MaxMultiplier); }
            // Re-running the Max setter with the stored base value applies the new multiplier.
            set { _MaxMultiplier = value; Max = _BaseMax; }
        }

        public float OverMax 
        { 
            get { return Math.Max(0, _OverMax); } 
            // Only the absolute maximum and its reciprocal change here, and a negative value
            // counts as 0.
            set { _OverMax = value; _AbsoluteMax = Max + OverMax; _AbsoluteMaxReciprocal = 1 / (_AbsoluteMax != 0 ? _AbsoluteMax : MathUtil.Epsilon); }
        }

        public float Min
        {
            // A _BaseMin below MinClamp is raised to MinClamp when read.
            get { return Math.Max(MinClamp, _BaseMin); }
            set { _BaseMin = value; } 
        }

        public float AbsoluteMax { get { return _AbsoluteMax; } }

        public float AbsoluteMaxReciprocal { get { return _AbsoluteMaxReciprocal; } }

        #endregion

        #region Vital Misc

        public override string ToString()
        {
            return "[" + Type + "]: Current: (" + Current + "), Max: (" + _BaseMax + "/" + _AbsoluteMax + "), Regen: (" + Regen + "/" + AbsoluteRegen + "), Min: (" + _BaseMin + ")";
        }

        /// <summary>
        /// Measured between Min and the effective Max, so values in the OverMax range exceed 1: Min
        /// 0, Max 100 and Current 110 give 1.1.
        /// </summary>
        public float CurrentRatioNonAbsolute { get { return (Current - Min) / (Max - Min); } }

        public float ClampedCurrent { get { return MathHelper.Clamp(Current, Min, _AbsoluteMax); } }

        public float this[SubStatType subStat]
        {
            get
            {
                switch (subStat)
                {
                    case SubStatType.OverMax:
                        return OverMax;
                    case SubStatType.AbsoluteRegen:
                        return AbsoluteRegen;
                    case SubStatType.AbsoluteRegenMultiplier:
                        return AbsoluteRegenMultiplier;
                    case SubStatType.Max:
                        return Max;
                    case SubStatType.MaxMultiplier:
                        return MaxMultiplier;
                    case SubStatType.Min:
                        return Min;
                    case SubStatType.Regen:
                        return Regen;
                    case SubStatType.RegenMultiplier:
                        return RegenMultiplier;
                    // Sub-stat types without a case read as 0, and the setter ignores them.
                    default:
                        return 0;
                }
            }
            set
            {
                switch (subStat)
                {
                    case SubStatType.OverMax:
                        OverMax = value;
                        return;
                    case SubStatType.AbsoluteRegen:
                        AbsoluteRegen = value;
                        return;
                    case SubStatType.AbsoluteRegenMultiplier:
                        AbsoluteRegenMultiplier = value;
                        return;
                    case SubStatType.Max:
                        Max = value;
                        return;
                    case SubStatType.MaxMultiplier:
                        MaxMultiplier = value;
                        return;
                    case SubStatType.Min:
                        Min = value;
                        return;
                    case SubStatType.Regen:
                        Regen = value;
                        return;
                    case SubStatType.RegenMultiplier:
                        RegenMultiplier = value;
                        return;
                }
            }
        }

        #endregion
    }
}
