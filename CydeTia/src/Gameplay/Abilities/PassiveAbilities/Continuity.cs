/*
 * Caps how much direct damage the owner can take within a time window at a fraction of its max HP.
 * ModifyDirectDamage clamps each incoming hit to the allowance left and adds it to DamageBuffer.
 * CommonUpdate runs on both local and remote updates and clears the buffer once more than Interval
 * seconds have passed since the window started.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using System;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class Continuity : ConditionalPassive
    {
        public float HPRatio;
        public float Interval;

        float ElapsedInterval;
        /// <summary>
        /// Damage already taken in the current window; zero means no window is open.
        /// </summary>
        float DamageBuffer;

        public Continuity(string name, AbilityAlignment alignment, float hpRatio, float interval)
            : base(name, alignment, null)
        {
            HPRatio = hpRatio;
            Interval = interval;
        }

        protected Continuity(
            string name, AbilityAlignment alignment, ushort id, float hpRatio, float interval)
            : base(name, alignment, id, null)
        {
            HPRatio = hpRatio;
            Interval = interval;

            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }

        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }

        private void CommonUpdate()
        {
            if (DamageBuffer > 0)
            {
                ElapsedInterval += ClientManager.ElapsedGameTimeSeconds;
                if (ElapsedInterval > Interval)
                {
                    DamageBuffer = 0;
                }
            }
        }

        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (recieverUID == OwnerUID)
            {
                // The timer restarts only when the buffer is empty, so the window is measured from
                // its first hit.
                if (DamageBuffer == 0)
                {
                    ElapsedInterval = 0;
                }

                float allowedDamage = ClientManager.EByID[OwnerUID].MaxHP * HPRatio;
                // Example: MaxHP 1000 and HPRatio 0.2 allow 200. With 150 buffered, an 80 hit
                // becomes 50, and later hits become 0 until the reset.
                damage = Math.Min(damage, allowedDamage - DamageBuffer);
                DamageBuffer += damage;
            }

            return damage;
        }

        public override Ability Clone()
        {
            return new Continuity(Name, Alignment, ID, HPRatio, Interval);
        }

        public override void Dispose()
        {
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }
    }
}
