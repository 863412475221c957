/*
 * Groups the buffs queued in BuffManager.BuffsToPackage so that unapplying any one of them
 * unapplies them all and returns the package to BuffManager.BuffPackagePool. OnValid takes the
 * queued buffs and subscribes to EventManager.OnBuffUnapply; Clean only unsubscribes.
 * GetDurationLeft reports the shortest remaining duration among the members.
 */
namespace CydeTia.Gameplay.Buffs {

    using BaseTypes;
    using EventSystem;
    using System.Collections.Generic;
    using System;
    using Util;
    using CydeTia.Gameplay.Buffs.BaseTypes;

    public class BuffPackage {

        public List<Buff> Buffs;

        public BuffPackage() {
            Buffs = new List<Buff>();
        }

        public static void OnValid(BuffPackage buffPackage) {
            // Leftovers from an earlier use are dropped before the queued buffs are moved in. The
            // queue is emptied afterwards so the next package does not take these buffs too.
            buffPackage.Buffs.Clear();
            EventManager.OnBuffUnapply += buffPackage.OnBuffUnapply;
            for (int i = 0; i < BuffManager.BuffsToPackage.Count; i++) {
                buffPackage.Buffs.Add(BuffManager.BuffsToPackage[i]);
            }
            BuffManager.BuffsToPackage.Clear();
        }

        public static void Clean(BuffPackage buffPackage) {
            EventManager.OnBuffUnapply -= buffPackage.OnBuffUnapply;
        }

        public void OnBuffUnapply(Buff buff) {
            // The membership check makes the package ignore unapply events for buffs it does not
            // hold.
            if (Buffs.Contains(buff)) {
                BuffManager.BuffPackagePool.Repool(this);
                for (int i = 0; i < Buffs.Count; i++) {
                    Buffs[i].Unapply();
                }
                Buffs.Clear();
            }
        }

        public float GetDurationLeft() {
            // An empty package returns this starting value. A minimum of exactly 0 is reported as
            // MathUtil.Epsilon, so the result is positive whenever no member has a negative
            // duration.
            float dur = 100000000;
            for(int i = 0; i < Buffs.Count; i++) {
                dur = Math.Min(dur, Buffs[i].DurationLeft);
            }
            if (dur == 0) {
                return MathUtil.Epsilon;
            }
            return dur;
        }
    }
}
