/*
 * Combines several child triggers into one that holds only while every child has fired within the
 * last SynchTime seconds of game time. Each Update first polls an optional fail trigger, which
 * switches the whole trigger off until Reset. It then polls the children, stamping the time of
 * each firing and resetting that child so it can fire again. Initialize, Dispose, Reset, Clone and
 * progress serialization all pass through to the fail trigger and the children.
 */
using System;
using System.Linq;
using System.IO;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.EventSystem.Triggers {
    public class TSynch : EventTrigger {
        public float SynchTime;
        public EventTrigger FailTrigger;

        private bool HasFailed;
        public EventTrigger[] Triggers;
        public float[] TriggerTimes;

        public TSynch(float synchTime, EventTrigger failTrigger, params EventTrigger[] triggers) {
            // The cap keeps SynchTime far below the gap between any game time and float.MinValue,
            // so a child that has never fired always counts as too old. With float.MaxValue, that
            // difference would round to MaxValue and would not be greater than it.
            this.SynchTime = Math.Min(synchTime, 1e+08f);
            this.FailTrigger = failTrigger;
            this.Triggers = triggers;
            this.TriggerTimes = new float[triggers.Length];
            for(int i = 0; i < this.TriggerTimes.Length; i++) {
                // float.MinValue marks a child as not yet fired.
                this.TriggerTimes[i] = float.MinValue;
            }
        }

        public override void Initialize() {
            if(this.FailTrigger != null) {
                this.FailTrigger.Initialize();
            }
            for(int i = 0; i < this.Triggers.Length; i++) {
                this.Triggers[i].Initialize();
            }
            base.Initialize();
        }

        public override void Dispose() {
            if(this.FailTrigger != null) {
                this.FailTrigger.Dispose();
            }
            for(int i = 0; i < this.Triggers.Length; i++) {
                this.Triggers[i].Dispose();
            }
            base.Dispose();
        }

        public override bool Update() {
            // Once the fail trigger fires, HasFailed stays true and the fail trigger is not polled
            // again until Reset.
            if(!this.HasFailed && this.FailTrigger != null && FailTrigger.Update()) {
                this.HasFailed = true;
            }
            if(this.HasFailed) {
                return false;
            }
            for(int i = 0; i < this.Triggers.Length; i++) {
                if(this.Triggers[i].Update()) {
                    this.TriggerTimes[i] = ClientManager.TotalElapsedGameTimeSeconds;
                    this.Triggers[i].Reset();
                }
            }
            // Example with SynchTime 5: children fired at 10 and 13 give true at time 13, and
            // false from just after 15 unless the first child fires again. With no children this
            // loop is empty and Update returns true.
            for(int i = 0; i < this.TriggerTimes.Length; i++) {
                if(ClientManager.TotalElapsedGameTimeSeconds - this.TriggerTimes[i] > this.SynchTime) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the fail trigger's progress first, then each child's time followed by that
        /// child's progress; ReadProgress must read them back in the same order.
        /// </summary>
        public override void WriteProgress(BinaryWriter writer) {
            if(this.FailTrigger != null) {
                this.FailTrigger.WriteProgress(writer);
            }
            for(int i = 0; i < this.Triggers.Length; i++) {
                writer.WriteAsHalfSingle(this.TriggerTimes[i]);
                Triggers[i].WriteProgress(writer);
            }
        }

        public override void ReadProgress(BinaryReader reader) {
            if(this.FailTrigger != null) {
                this.FailTrigger.ReadProgress(reader);
            }
            for(int i = 0; i < this.Triggers.Length; i++) {
                TriggerTimes[i] = reader.ReadHalfSingle();
                Triggers[i].ReadProgress(reader);
            }
        }

        public override void Reset() {
            this.HasFailed = false;
            if(this.FailTrigger != null) {
                this.FailTrigger.Reset();
            }
            for(int i = 0; i < this.Triggers.Length; i++) {
                this.Triggers[i].Reset();
                this.TriggerTimes[i] = float.MinValue;
            }
            base.Reset();
        }

        /// <summary>
        /// Clones the fail trigger and every child, so the copy shares no trigger objects. Its
        /// times start as not yet fired and HasFailed starts false.
        /// </summary>
        public override EventTrigger Clone() {
            EventTrigger failTrigger = this.FailTrigger;
            if(this.FailTrigger != null) {
                failTrigger = FailTrigger.Clone();
            }
            EventTrigger[] clonedTriggers = new EventTrigger[this.Triggers.Length];
            for(int i = 0; i < clonedTriggers.Length; i++) {
                clonedTriggers[i] = Triggers[i].Clone();
            }
            return new TSynch(this.SynchTime, failTrigger, clonedTriggers);
        }

        public override string ToString() {
            string value = "[TSynch] - SynchTime: "+this.SynchTime+", FailTrigger: "+(this.FailTrigger != null ? this.FailTrigger.ToString() : "N/A")+", HasFailed: "+this.HasFailed;
            value += "\n\t[Triggers]";
            for(int i = 0; i < this.Triggers.Length; i++) {
                value += "\n\t\t~"+this.Triggers[i].ToString();
            }
            return value;
        }
    }
}
