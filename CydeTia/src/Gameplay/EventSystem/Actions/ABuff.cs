/*
 * Event action that applies a set of buffs, stored as buff IDs, to the entities its targets
 * resolve to. DoActionLocal resolves the targets itself and applies every buff to each one.
 * DoActionRemote applies the buffs to a single given entity, with the duration shortened by the
 * pending delay. In both paths an optional Owner target set picks, for each target, the owner
 * entity nearest to that target's position, falling back to the target itself. Buffs created this
 * way are flagged as added through an event.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ABuff : TargetableAction
    {
        #region Fields

        /// <summary>
        /// The full duration passed to Apply; the remote path subtracts the pending delay from it
        /// first.
        /// </summary>
        public float BuffDuration;
        /// <summary>
        /// IDs looked up in BuffManager.Buffs; the public constructor fills them from the IDs of
        /// the given Buff instances.
        /// </summary>
        public ushort[] BuffsToApply;

        /// <summary>
        /// When null, each buff's owner is the target itself.
        /// </summary>
        public ETargets Owner;
        /// <summary>
        /// Unpacked to a Vector2 each time the action runs and passed to Apply as two separate
        /// floats.
        /// </summary>
        public HalfVector2 Direction;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// This constructor leaves Owner null and Direction at its default value.
        /// </summary>
        public ABuff(ETargets targets, float buffDuration, params Buff[] buffsToApply)
            : base(targets)
        {
            BuffDuration = buffDuration;
            InitBuffsToApply(buffsToApply);

            ForceSynch = true;
        }
        /// <summary>
        /// Used by Clone; it keeps the same BuffsToApply array reference rather than copying the
        /// array.
        /// </summary>
        protected ABuff(ETargets targets, ETargets owner, float buffDuration, HalfVector2 direction, params ushort[] buffsToApply)
            : base(targets)
        {
            Owner = owner;
            BuffDuration = buffDuration;
            BuffsToApply = buffsToApply;

            Direction = direction;

            ForceSynch = true;
        }

        #endregion Constructors

        #region Methods

        private void InitBuffsToApply(Buff[] buffs)
        {
            BuffsToApply = new ushort[buffs.Length];

            for (int i = 0; i < BuffsToApply.Length; i++)
            {
                BuffsToApply[i] = buffs[i].ID;
            }
        }

        public override void DoActionLocal()
        {
            // Fills Targets.TargetUIDs, which the loop below then reads.
            Targets.GetTargets(true);

            Vector2 direction = Direction.ToVector2();

            for (int i = 0; i < Targets.TargetUIDs.Count; i++)
            {
                // The owner is found from this target's own position, so with several owner
                // candidates each target may get a different owner.
                ushort ownerUID = GetOwnerUID(ClientManager.EByID[Targets.TargetUIDs[i]].Position2D);

                for (int j = 0; j < BuffsToApply.Length; j++)
                {
                    // An owner UID of 0 means no owner was found, so the target becomes the owner
                    // of its own buff.
                    Buff buff =
                        BuffManager.Buffs[BuffsToApply[j]].Apply((ownerUID == 0) ? Targets.TargetUIDs[i] : ownerUID, 
                            Targets.TargetUIDs[i],
                            BuffDuration,
                            direction.X, direction.Y);

                    // Apply can return null, in which case there is nothing to flag.
                    if (buff != null)
                        buff.AddedThroughEvent = true;
                }
            }
        }

        public override void DoActionRemote(ushort uid)
        {
            Vector2 direction = Direction.ToVector2();

            // For example, a BuffDuration of 5 with a pending delay of 1.5 gives 3.5. If the delay
            // is 5 or more, nothing is applied.
            float duration = (BuffDuration - GetPendingDelay());
            if (duration > 0)
            {
                ushort ownerUID = GetOwnerUID(ClientManager.EByID[uid].Position2D);

                for (int j = 0; j < BuffsToApply.Length; j++)
                {
                    Buff buff =
                        BuffManager.Buffs[BuffsToApply[j]].Apply((ownerUID == 0) ? uid : ownerUID, 
                            uid,
                            duration,
                            direction.X, direction.Y);

                    if (buff != null)
                        buff.AddedThroughEvent = true;
                }
            }
        }

        private ushort GetOwnerUID(Vector2 position)
        {
            // Stays 0 when Owner is null, and callers read 0 as "use the target itself".
            ushort owner = 0;
            if (Owner != null)
                owner = Owner.GetNearestToPoint(position, true);

            return owner;
        }

        /// <summary>
        /// The copy shares the same Targets and Owner objects as the original.
        /// </summary>
        public override EventAction Clone()
        {
            return new ABuff(Targets, Owner, BuffDuration, Direction, BuffsToApply);
        }

        public override string ToString()
        {
            return
                "[ABuff] - " +
                "Targets: " + ETargets.ToString(Targets) + ", " +
                "Duration: " + BuffDuration + ", " +
                "Owner: " + ETargets.ToString(Owner) + ", " +
                "Buffs: " + BuffsToApply.SmartToString(id => BuffManager.Buffs[id].GetType().Name);
        }

        #endregion Methods
    }
}
