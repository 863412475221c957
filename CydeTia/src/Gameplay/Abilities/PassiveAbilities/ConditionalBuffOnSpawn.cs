/*
 * Applies a fixed set of buffs to the owner each time the owner spawns. Only clones made through
 * Clone hook the spawn event; the public constructor stores the settings without subscribing.
 * Dispose unhooks the event.
 */
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Networking;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalBuffOnSpawn : ConditionalPassive
    {
        public float Duration;
        public Buff[] Buffs;
        public ConditionalBuffOnSpawn(string name, AbilityAlignment alignment, float duration, params Buff[] buffs)
            : base(name, alignment, null)
        {
            Duration = duration;
            this.Buffs = buffs;
        }
        protected ConditionalBuffOnSpawn(string name, AbilityAlignment alignment, ushort id, float duration, params Buff[] buffs)
            : base(name, alignment, id, null)
        {
            Duration = duration;
            this.Buffs = buffs;
            EventManager.OnSpawn += new EventManager.UIDEvent(OnSpawn);
        }

        public void OnSpawn(ushort uid)
        {
            if (uid == OwnerUID)
            {
                // Buff time is cut by the estimated latency: Duration 5 with latency 0.1 gives
                // each buff 4.9.
                float buffDur = Duration - EstimatedLatency;
                for (int x = 0; x < Buffs.Length; x++)
                    Buffs[x].Apply(OwnerUID, OwnerUID, buffDur, 0, 0);
            }
        }
        public override Ability Clone()
        {
            // The clone gets the same Buffs array reference, not a copy.
            return new ConditionalBuffOnSpawn(Name, Alignment, ID, Duration, Buffs);
        }
        public override void Dispose()
        {
            EventManager.OnSpawn -= new EventManager.UIDEvent(OnSpawn);
            base.Dispose();
        }
    }
}
