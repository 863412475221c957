/*
 * Damage-over-time buff that is always created as a debuff tagged BuffType.DoT, removed when its
 * target dies. While live, it deals Damage to the affected entity once per TickInterval on behalf
 * of the owner. CopyTo carries these settings into a pooled instance and restarts its tick timer.
 */
namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    using Entities;
    using Graphics.ThreeDimensional.LineSystem.Data;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using Graphics.ThreeDimensional.Sprite3D;
    using Microsoft.Xna.Framework;
    using System;

    using Enums;

    /// <summary>
    /// Automatically will start BuffType.DoT, and requires a damage and TickInterval
    /// </summary>
    public class DoTBuff : Buff
    {
        public float Damage;
        public float TickInterval;
        public float ElapsedTime;
        public bool TickOnlyAtDeath;    // Overrides TickInterval
        public bool PlayHitAudio;       // Plays the weapon's default hit audio when proc'd

        public ushort AbilityID;        // 65535 is null, -1

        public DoTBuff() { }

        /// <summary>
        /// The literal 1s passed to the base constructor make every DoT a debuff that is removed
        /// when the affected entity dies.
        /// </summary>
        public DoTBuff(float damage, float tickInterval, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath,
            Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint,
            string soundCueName, bool tickOnlyAtDeath = false, bool playHitAudio = true, ushort abilityID = 65535)
            : base(1, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, 1, emitter, tempEmitterData, lineData, sprite,
                    tint, soundCueName)
        {
            BuffTypes = new BuffType[1];
            BuffTypes[0] = BuffType.DoT;

            Damage = damage;
            // The interval is floored at 1/60 second.
            TickInterval = Math.Max(tickInterval, 1f / 60f);
            TickOnlyAtDeath = tickOnlyAtDeath;
            PlayHitAudio = playHitAudio;
            AbilityID = abilityID;
        }

        /// <summary>
        /// Called of the buff is still valid
        /// </summary>
        public override void UniqueUpdate()
        {
            ElapsedTime += ClientManager.ElapsedGameTimeSeconds;

            // At most one tick fires per update and the remainder carries over. With a 0.5
            // interval, an elapsed 0.6 ticks once and keeps 0.1.
            if (ElapsedTime >= TickInterval)
            {
                // AbilityID 65535 passes a null ability; any other value indexes the owner's
                // Abilities.
                ClientManager.EByID[EffectedEntityUID].DealDirectDamage(AbilityID == 65535 ? null : ClientManager.EByID[OwnerUID].Abilities[AbilityID], Damage, OwnerUID, Vector2.Zero, PlayHitAudio);
                ElapsedTime -= TickInterval;
            }
        }

        /// <summary>
        /// Copys this data to a buff type
        /// </summary>
        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);

            DoTBuff buff = copyTo as DoTBuff;

            buff.Damage = Damage;
            buff.TickInterval = TickInterval;
            buff.TickOnlyAtDeath = TickOnlyAtDeath;
            buff.PlayHitAudio = PlayHitAudio;
            // The copy starts its tick timer at zero rather than inheriting the template's
            // progress.
            buff.ElapsedTime = 0;
            buff.AbilityID = AbilityID;

            if (TickOnlyAtDeath)
            {
                // With TickOnlyAtDeath the interval becomes the Duration, so the single tick falls
                // when elapsed time reaches the full duration.
                buff.TickInterval = Duration;
            }
        }
    }
}
