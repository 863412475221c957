/*
 * Applies a set of debuffs to entities the owner hits with an ability, when both the ability
 * condition and the target condition pass. OnDealDirectDamage reacts to EventManager's
 * direct-damage event and filters each hit. GetDuration scales the debuff time by the damage
 * dealt. The debuffs are then applied at once when there is no cooldown; otherwise they go through
 * TryActivate on the owner's local client. Other clients read the target, hit direction and
 * duration in the order WriteUniqueActivationData writes them, and then ActivateRemote applies the
 * debuffs.
 */
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalOnDamageDebuff : ConditionalPassive
    {
        public float Duration;
        public float DamagePerDuration;
        public Buff[] Debuffs;

        /// <summary>
        /// Reading and writing both branch on this flag, so every client must hold the same value
        /// for the packet layout to line up.
        /// </summary>
        protected bool WriteHitDirection;
        Vector2 HitDirection;

        /// <summary>
        /// Debuff length from the latest qualifying hit, already reduced by latency; the damage
        /// handler, the packet writer and CommonActivate all use it.
        /// </summary>
        float ActualDuration;

		public ConditionalTargetDelegate TargetCondition;
		/// <summary>
		/// Optional extra handler. It runs on every owner hit made with an ability, whether or not
		/// the conditions passed.
		/// </summary>
		public OnDealDirectDamageEvent DamageLogic;

		public ConditionalOnDamageDebuff(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, ConditionalTargetDelegate targetCondition,
            bool writeHitDirection, float cooldown, float duration, float damagePerDuration, params Buff[] debuffs)
            : base(name, alignment, condition)
        {
            Duration = duration;
            DamagePerDuration = damagePerDuration;
            Debuffs = debuffs;

            WriteHitDirection = writeHitDirection;
            Cooldown = cooldown;

            TargetCondition = targetCondition;
        }

        protected ConditionalOnDamageDebuff(
            string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, ConditionalTargetDelegate targetCondition,
            bool writeHitDirection, float cooldown, float duration, float damagePerDuration, params Buff[] debuffs)
            : base(name, alignment, id, condition)
        {
            Duration = duration;
            DamagePerDuration = damagePerDuration;
            Debuffs = debuffs;

            WriteHitDirection = writeHitDirection;
            Cooldown = cooldown;
            // A nonzero cooldown sends debuffs through the activation path, so activation cost
            // logic is enabled only in that case.
            if (Cooldown != 0)
            {
                DoActivationCostLogic = true;
            }

            HitDirection = default(Vector2);

            TargetCondition = targetCondition;

            // The subscription is made in this constructor, which Clone uses, and not in the
            // public one. Dispose removes it.
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            // A TargetUID of zero means no target was recorded, so nothing is applied.
            if (TargetUID != 0)
            {
                for (int i = 0; i < Debuffs.Length; i++)
                {
                    Debuffs[i].Apply(OwnerUID, TargetUID, ActualDuration, HitDirection.X, HitDirection.Y);
                }
            }
        }

        public override void WriteUniqueActivationData()
        {
            WriteTarget();
            if (WriteHitDirection)
            {
                NetManager.WriteAsHalfVector2(HitDirection);
            }
            // Duration is sent only when it depends on damage; otherwise the reader takes it from
            // Duration.
            if (DamagePerDuration != 0)
            {
                NetManager.WriteAsHalfSingle(ActualDuration);
            }
        }

        public override void ReadActivationPacket()
        {
            ReadTarget();
            if (WriteHitDirection)
            {
                HitDirection = NetManager.ReadHalfVector2();
            }
            if (DamagePerDuration != 0)
            {
                ActualDuration = NetManager.ReadHalfSingle();
            }
            else
            {
                ActualDuration = Duration;
            }
            // The reader subtracts its own latency estimate on top of what the sender already
            // subtracted in GetDuration.
            ActualDuration -= EstimatedLatency;
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (ability != null && dealerUID == OwnerUID)
            {
				if (Condition(ability) && TargetCondition(ClientManager.EByID[recieverUID]))
                {
                    ActualDuration = GetDuration(damage);
                    // With no cooldown, each client that raises this event applies the debuffs
                    // itself, and no packet is involved.
                    if (Cooldown == 0)
                    {
                        for (int i = 0; i < Debuffs.Length; i++)
                        {
                            Debuffs[i].Apply(OwnerUID, recieverUID, ActualDuration, hitDirection.X, hitDirection.Y);
                        }
                    }
                    else
                    {
                        // Only the owner's local client starts an activation. Target and direction
                        // are stored first because Activate and the packet writer read them from
                        // these fields.
                        if (ClientManager.EByID[OwnerUID].IsLocal == 1)
                        {
							HitDirection = hitDirection;
                            TargetUID = recieverUID;
                            TryActivate(false);
                        }
                    }
                }

				if (DamageLogic != null)
				{
					DamageLogic(ability, damage, dealerUID, recieverUID, hitDirection);
				}
            }
        }

        private float GetDuration(float damage)
        {
            // Starts at minus the latency. Example: Duration 4, DamagePerDuration 100, damage 50
            // and latency 0.1 give 4 * 0.5 - 0.1 = 1.9 seconds.
            float amount =- EstimatedLatency;
            
            if (DamagePerDuration == 0)
            {
                amount += Duration;
            }
            else
            {
                amount += Duration * (damage / DamagePerDuration);
            }

            return amount;
        }

        public override Ability Clone()
        {
            // DamageLogic is not a constructor parameter, so the initializer copies it. The same
            // Debuffs array is passed, so the clone shares it.
            return new ConditionalOnDamageDebuff(Name, Alignment, ID, Condition, TargetCondition, WriteHitDirection, Cooldown, Duration, DamagePerDuration, Debuffs)
			{
				DamageLogic = DamageLogic
			};
        }

        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
}
