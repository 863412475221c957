/*
 * Sends float values to triggers by name. The static Ping passes a value to every live TReg
 * registered under that name, and each one turns it into Progress against its Threshold.
 * Initialize adds an instance to the static table and Dispose removes it, deleting a name once its
 * list is empty. Accumulating triggers sum their pings, and only they carry Value in progress
 * packets.
 */
using System.Collections.Generic;
using System.IO;
using CydeTia.Networking;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TReg : EventTrigger
    {
        /// <summary>
        /// Static, so every TReg in the process shares one name-to-triggers table.
        /// </summary>
        private static Dictionary<string, List<TReg>> RegisteredTriggers = new Dictionary<string,List<TReg>>();
        protected string Name;
        protected float Threshold;
        public bool Accumalitive;

        protected float Value;

        public TReg(string name, float threshold = 1f)
        {
            Name = name;
            Threshold = threshold;
        }

        public override void Initialize()
        {
            base.Initialize();

            if (!RegisteredTriggers.ContainsKey(Name))
            {
                RegisteredTriggers.Add(Name, new List<TReg>());
            }
            
            // The Contains check stops a second entry when Initialize runs again through Reset.
            if (!RegisteredTriggers[Name].Contains(this))
            {
                RegisteredTriggers[Name].Add(this);
            }

            // Value is zeroed on every Initialize, including the one that Reset triggers.
            Value = 0f;
        }

        public override void Dispose()
        {
            base.Dispose();

            if (RegisteredTriggers.ContainsKey(Name))
            {
                RegisteredTriggers[Name].Remove(this);

                // An empty list is removed so the name no longer matches in Ping.
                if (RegisteredTriggers[Name].Count == 0)
                {
                    RegisteredTriggers.Remove(Name);
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Re-registers the trigger and zeroes Value after the base reset.
            Initialize();
        }

        protected void _Ping(float value)
        {
            if (!Accumalitive)
            {
                // Each ping stands alone: with Threshold 4, a ping of 2 gives 0.5 and a later ping
                // of 1 gives 0.25.
                Progress = value / Threshold;
            }
            else
            {
                // Pings add up: with Threshold 4, pings of 2 then 1 give 0.5 and then 0.75.
                Value += value;
                Progress = Value / Threshold;
            }
        }

        public override void WriteProgress(BinaryWriter writer)
        {
            // Non-accumulating triggers write nothing, and ReadProgress reads nothing for them, so
            // both sides must agree on Accumalitive.
            if (Accumalitive)
            {
                writer.Write(Value);
            }
        }

        public override void ReadProgress(BinaryReader reader)
        {
            if (Accumalitive)
            {
                Value = reader.ReadSingle();
            }
        }

        public override EventTrigger Clone()
        {
            // Accumalitive is copied, but the accumulated Value is not.
            return new TReg(Name, Threshold) { Accumalitive = Accumalitive };
        }

        #region /// Static ///

        public static void Ping(string register, float value)
        {
            if (RegisteredTriggers.ContainsKey(register))
            {
                for (int i = 0; i < RegisteredTriggers[register].Count; i++)
                {
                    RegisteredTriggers[register][i]._Ping(value);
                }
            }
        }

        public static void ClearRegisters()
        {
            // Empties the table without calling Dispose; a trigger disposed later finds no entry
            // and skips removal.
            RegisteredTriggers.Clear();
        }

        #endregion

        public override string ToString()
        {
            return "[TReg] - Name: " + Name + ", Threshold: " + Threshold + ", Accumalitive: " + Accumalitive +
                ", Value: " + Value;
        }
    }
}
