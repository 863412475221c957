/*
 * Counts buff application and/or removal events that pass a set of filters, advancing a counter
 * trigger towards its required count. Initialize subscribes OnBuffEvent to the EventManager buff
 * events selected by OnApply and OnUnapply, and Dispose removes those same subscriptions. Each
 * event is checked against the owner targets, the affected targets, the allowed buff IDs and the
 * allowed buff types. A null filter accepts everything, and only an event passing all four calls
 * Increment.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs.Enums;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TBuff : CounterTrigger
    {
        public bool OnApply;
        public bool OnUnapply;

        public ETargets Owners;
        public ETargets Effected;

        public ushort[] BuffIDs;
        public BuffType[] BuffTypes;

        /// <summary>
        /// Keeps only the IDs of the given buffs, so BuffTypes stays null and no type check
        /// applies.
        /// </summary>
        public TBuff(ETargets owners, ETargets effected, ushort numNeeded, bool onApply, bool onUnapply, params Buff[] validBuffs)
            : base(numNeeded, null)
        {
            this.Owners = owners;
            this.Effected = effected;
            this.OnApply = onApply;
            this.OnUnapply = onUnapply;
            this.BuffIDs = new ushort[validBuffs.Length];
            for (int i = 0; i < validBuffs.Length; i++)
            {
                BuffIDs[i] = validBuffs[i].ID;
            }
        }

        /// <summary>
        /// Filters by type only, leaving BuffIDs null.
        /// </summary>
        public TBuff(ETargets owners, ETargets effected, ushort numNeeded, bool onApply, bool onUnapply, params BuffType[] validBuffTypes)
            : base(numNeeded, null)
        {
            this.Owners = owners;
            this.Effected = effected;
            this.OnApply = onApply;
            this.OnUnapply = onUnapply;
            this.BuffTypes = validBuffTypes;
        }

        /// <summary>
        /// Used by Clone to carry both filters over; the same array references are passed, not
        /// copies.
        /// </summary>
        protected TBuff(ETargets owners, ETargets effected, ushort numNeeded, bool onApply, bool onUnapply, ushort[] buffIds, BuffType[] buffTypes)
            : base(numNeeded, null)
        {
            this.Owners = owners;
            this.Effected = effected;
            this.OnApply = onApply;
            this.OnUnapply = onUnapply;
            this.BuffIDs = buffIds;
            this.BuffTypes = buffTypes;
        }

        public override void Initialize()
        {
            if (this.OnApply) { EventManager.OnBuffApply += new BuffEvent(OnBuffEvent); }
            if (this.OnUnapply) { EventManager.OnBuffUnapply += new BuffEvent(OnBuffEvent); }

            base.Initialize();
        }

        public override void Dispose()
        {
            // Removing a newly created delegate works because delegates compare equal when they
            // wrap the same method on the same instance.
            if (this.OnApply) { EventManager.OnBuffApply -= new BuffEvent(OnBuffEvent); }
            if (this.OnUnapply) { EventManager.OnBuffUnapply -= new BuffEvent(OnBuffEvent); }

            base.Dispose();
        }

        public void OnBuffEvent(Buff buff)
        {
            if (this.Owners != null && !this.Owners.CheckValid(ClientManager.EByID[buff.OwnerUID], false)) { return; }
            if (this.Effected != null && !this.Effected.CheckValid(ClientManager.EByID[buff.EffectedEntityUID], false)) { return; }

            // make sure this buff is of the correct ID;
            if (this.BuffIDs != null && !this.BuffIDs.Contains(buff.ID)) { return; }

            // The type filter passes if the buff carries any one of the listed types.
            if (this.BuffTypes != null)
            {
                bool contained = false;

                for (int i = 0; i < this.BuffTypes.Length; i++)
                {
                    if (buff.BuffTypes.ContainsGL(this.BuffTypes[i], BuffTypeEqualityComparer.Default))
                    {
                        contained = true;
                        break;
                    }
                }

                if (!contained) { return; }
            }

            this.Increment();
        }

        public override EventTrigger Clone()
        {
            return new TBuff(this.Owners, this.Effected, this.CountRequired, this.OnApply, this.OnUnapply, this.BuffIDs, this.BuffTypes); 
        }

        public override string ToString()
        {
            return "[TBuff] - Owners: " + ETargets.ToString(this.Owners) + ", Effected: " + ETargets.ToString(this.Effected)
                + ", " + this.ProgressString();
        }
    }
}
