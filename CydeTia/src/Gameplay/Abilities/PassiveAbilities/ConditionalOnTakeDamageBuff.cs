/*
 * Applies buffs to the owner itself whenever it takes direct damage from an ability that passes
 * the condition. It listens to EventManager's direct-damage event and keeps only hits whose
 * receiver is the owner. Buff length comes from GetDuration, which scales by damage when
 * DamagePerDuration is nonzero. With no cooldown the buffs are applied on the spot on each client;
 * otherwise the owner's local client runs TryActivate. The activation packet then carries the
 * target, the optional hit direction and the duration to the other clients.
 */
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalOnTakeDamageBuff : ConditionalPassive
    {
        public float Duration;
        public float DamagePerDuration;
        public Buff[] Buffs;

        /// <summary>
        /// Both WriteUniqueActivationData and ReadActivationPacket branch on this flag, so it
        /// decides the packet layout.
        /// </summary>
        protected bool WriteHitDirection;
        Vector2 HitDirection;

        /// <summary>
        /// Latest computed buff length, with latency already subtracted; it is set by the damage
        /// handler or by the packet reader.
        /// </summary>
        float ActualDuration;

        public ConditionalOnTakeDamageBuff(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition,
            bool writeHitDirection, float cooldown, float duration, float damagePerDuration, params Buff[] buffs)
            : base(name, alignment, condition)
        {
            Duration = duration;
            DamagePerDuration = damagePerDuration;
            Buffs = buffs;

            WriteHitDirection = writeHitDirection;
            Cooldown = cooldown;
        }

        protected ConditionalOnTakeDamageBuff(
            string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition,
            bool writeHitDirection, float cooldown, float duration, float damagePerDuration, params Buff[] buffs)
            : base(name, alignment, id, condition)
        {
            Duration = duration;
            DamagePerDuration = damagePerDuration;
            Buffs = buffs;

            WriteHitDirection = writeHitDirection;
            Cooldown = cooldown;
            // Activation costs apply only when a cooldown routes buffs through TryActivate.
            if (Cooldown != 0)
            {
                DoActivationCostLogic = true;
            }

            HitDirection = default(Vector2);

            // The damage handler is hooked up only in this constructor; Dispose removes it.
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
            // Zero means no target, so no buffs are applied.
            if (TargetUID != 0)
            {
                for (int i = 0; i < Buffs.Length; i++)
                {
                    Buffs[i].Apply(OwnerUID, TargetUID, ActualDuration, HitDirection.X, HitDirection.Y);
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
            // Sent only when the duration varies with damage; otherwise both sides use Duration.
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
            // Latency is taken off again on the receiving side.
            ActualDuration -= EstimatedLatency;
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // There is no target condition here; only the ability condition and the receiver being
            // the owner are checked.
            if (ability != null && recieverUID == OwnerUID && Condition(ability))
            {
                ActualDuration = GetDuration(damage);
                // Without a cooldown, buffs go straight onto the owner, using the direction of the
                // incoming hit.
                if (Cooldown == 0)
                {
                    for (int i = 0; i < Buffs.Length; i++)
                    {
                        Buffs[i].Apply(OwnerUID, OwnerUID, ActualDuration, hitDirection.X, hitDirection.Y);
                    }
                }
                else
                {
                    // Only the owner's local client activates. The fields are set before
                    // TryActivate because Activate and the packet writer read them.
                    if (ClientManager.EByID[OwnerUID].IsLocal == 1)
                    {
						HitDirection = hitDirection;
                        TargetUID = OwnerUID;
                        TryActivate(false);
                    }
                }
            }
        }

        private float GetDuration(float damage)
        {
            // Example: Duration 2, DamagePerDuration 50, damage 75 and latency 0.05 give 2 * 1.5 -
            // 0.05 = 2.95 seconds.
            float amount = -EstimatedLatency;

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
            // The same Buffs array is passed, so the clone and the original share it.
            return new ConditionalOnTakeDamageBuff(Name, Alignment, ID, Condition, WriteHitDirection, Cooldown, Duration, DamagePerDuration, Buffs);
        }

        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
}
