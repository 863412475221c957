/*
 * Applies a set of buffs to the owner whenever the owner deals direct damage with an ability that
 * passes Condition. With zero Cooldown the buffs are applied straight from the damage event on
 * whichever client receives it, using that event's hit direction. With a nonzero Cooldown only the
 * owner's local client reacts: it stores the hit direction and calls TryActivate. The buffs then
 * go through the normal activation path and reach other clients through ActivateRemote, with the
 * hit direction optionally carried in the packet. Buff durations are shortened by
 * EstimatedLatency.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalOnDamageBuff : ConditionalPassive
    {
        public float Duration;
        public Buff[] Buffs;
        /// <summary>
        /// Both the writer and the reader check this flag, so sender and receiver must agree; Clone
        /// copies it.
        /// </summary>
        protected bool WriteHitDirection;
        /// <summary>
        /// Last hit direction handed to CommonActivate. It starts at zero and stays unchanged on
        /// remote clients when WriteHitDirection is false.
        /// </summary>
        private Vector2 HitDirection;

        //No need for serialization []

        public ConditionalOnDamageBuff(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, bool writeHitDirection, float cooldown, float duration, params Buff[] buffs)
            : base(name, alignment, condition)
        {
            this.Duration = duration;
            this.Buffs = buffs;
            this.WriteHitDirection = writeHitDirection;
            this.Cooldown = cooldown;
        }
        protected ConditionalOnDamageBuff(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, bool writeHitDirection, float cooldown, float duration, params Buff[] buffs)
            : base(name, alignment, id, condition)
        {
            this.Duration = duration;
            this.Buffs = buffs;
            this.WriteHitDirection = writeHitDirection;
            this.Cooldown = cooldown;
            // Activation costs are processed only for the cooldown-gated path; the zero-cooldown
            // path never goes through activation.
            if (Cooldown != 0)
            {
                DoActivationCostLogic = true;
            }
            this.HitDirection = Vector2.Zero;

            EventManager.OnDealDirectDamage += new OnDealDirectDamageEvent(OnDealDirectDamage);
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
            // Buffs last Duration minus the latency estimate, so 3.0 with 0.1 estimated latency
            // gives 2.9.
            float dur = Duration - EstimatedLatency;
            for (int i = 0; i < Buffs.Length; i++)
            {
                Buffs[i].Apply(OwnerUID, OwnerUID, dur, HitDirection.X, HitDirection.Y);
            }
        }

        public override void WriteUniqueActivationData()
        {
            if (WriteHitDirection)
            {
                NetManager.WriteAsHalfVector2(HitDirection);
            }
        }
        public override void ReadActivationPacket()
        {
            if (WriteHitDirection)
            {
                HitDirection = NetManager.ReadHalfVector2();
            }
        }



        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (ability != null)
            {
                if (dealerUID == OwnerUID && Condition(ability))
                {
                    // Zero cooldown applies the buffs immediately with the event's own hit
                    // direction, with no locality check, no activation and no packet.
                    if (Cooldown == 0)
                    {
                        float dur = Duration - EstimatedLatency;
                        for (int i = 0; i < Buffs.Length; i++)
                        {
                            Buffs[i].Apply(OwnerUID, OwnerUID, dur, hitDirection.X, hitDirection.Y);
                        }
                    }
                    else
                    {
                        if (ClientManager.EByID[OwnerUID].IsLocal == 1)
                        {
                            // Stored before TryActivate because CommonActivate and
                            // WriteUniqueActivationData read this field rather than the event
                            // argument.
                            this.HitDirection = hitDirection;
                            TryActivate(false);
                        }
                    }
                }
            }
        }

        public override Ability Clone()
        {
            // The Buffs array reference is passed on, so the clone and this instance share the
            // same Buff objects.
            return new ConditionalOnDamageBuff(Name, Alignment, ID, Condition, WriteHitDirection, Cooldown, Duration, Buffs);
        }
        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
}
