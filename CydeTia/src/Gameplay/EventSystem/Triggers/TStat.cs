/*
 * Event trigger that fires when any target's chosen stat ratio reaches a threshold, either at or
 * below it or at or above it. Each update fetches the targets again, optionally only living ones.
 * For each target it reads either the absolute or the non-absolute current ratio of the stat. The
 * first match sets Progress to 1 before the base update runs.
 */
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TStat: EventTrigger
    {
        public ETargets Targets;
        public byte StatIndex;
        public float Ratio;
        public bool BelowRatio;
        public bool AbsoluteRatio;
        public bool MustBeAlive;

        public TStat(ETargets targets, StatType stat, float ratio, bool belowRatio = true, bool absoluteRatio = false, bool mustBeAlive = true)
        {
            Targets = targets;
            // The stat is stored as a byte index into the entity's stats array.
            StatIndex = (byte)stat;
            Ratio = ratio;
            BelowRatio = belowRatio;
            AbsoluteRatio = absoluteRatio;
            MustBeAlive = mustBeAlive;
        }

        public override bool Update()
        {
            Targets.GetTargets(MustBeAlive);

            Entity toCalc;
            float statRatio;
            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                toCalc = ClientManager.EByID[Targets.TargetUIDs[i]];
                if (AbsoluteRatio) statRatio = toCalc.Statistics.Stats[StatIndex].CurrentRatio;
                else statRatio = toCalc.Statistics.Stats[StatIndex].CurrentRatioNonAbsolute;

                // Both comparisons include the threshold. Example: Ratio 0.25 with BelowRatio
                // fires for a target at 0.25 or 0.2, but not at 0.3.
                if (BelowRatio && statRatio <= Ratio)
                {
                    Progress = 1f;
                    return base.Update();
                }
                if (!BelowRatio && statRatio >= Ratio)
                {
                    Progress = 1f;
                    return base.Update();
                }
            }

            return base.Update();
        }

        public override EventTrigger Clone()
        {
            return new TStat(Targets, (StatType)StatIndex, Ratio, BelowRatio, AbsoluteRatio, MustBeAlive);
        }

        public override string ToString()
        {
            return "[TStat] - " + 
                                 "Targets: " + ETargets.ToString(Targets) +
                                 ", Stat: " + (StatType)StatIndex +
                                 ", Ratio: " + Ratio +
                                 ", BelowRatio: " + BelowRatio +
                                 ", AbsoluteRatio: " + AbsoluteRatio;
        }
    }
}
