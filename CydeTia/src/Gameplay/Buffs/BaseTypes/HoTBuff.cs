/*
 * Heals the affected entity by a fixed amount each time the accumulated game time reaches the tick
 * interval, optionally only hulls or only shields. The base constructor is always called with zero
 * for the debuff flag and one for removal on the affected entity's death.
 */
namespace CydeTia.Gameplay.Buffs.BaseTypes {
    
    using CydeTia.Gameplay.Buffs.Enums;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
    using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
    using CydeTia.Graphics.ThreeDimensional.Sprite3D;
    using Microsoft.Xna.Framework;
    using System;

    public class HoTBuff : Buff {

        public float Heal;
        public float TickInterval;
        public float ElapsedTime;
        public bool HealHulls;
        public bool HealShields;

        // For serialization.
        public HoTBuff() { }

        public HoTBuff(float heal, float tickInterval, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName, bool healHulls = true, bool healShields = true) : base(0, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, 1, emitter, tempEmitterData, lineData, sprite, tint, soundCueName) {
            BuffTypes = new BuffType[1];
            BuffTypes[0] = BuffType.HoT;
            Heal = heal;
            // The tick interval is clamped to at least 1/60 s. Each UniqueUpdate subtracts only
            // one interval, so there is at most one heal per call. The leftover time carries over:
            // with an interval of 0.5 and 0.6 elapsed, one heal fires and 0.1 remains.
            TickInterval = Math.Max(tickInterval, 1f / 60f);
            HealHulls = healHulls;
            HealShields = healShields;
        }

        public override void UniqueUpdate() {
            ElapsedTime += ClientManager.ElapsedGameTimeSeconds;
            if(ElapsedTime >= TickInterval) {
                // Heal is given the buff owner's UID along with the hull and shield flags.
                ClientManager.EByID[EffectedEntityUID].Heal(null, Heal, OwnerUID, HealHulls, HealShields);
                ElapsedTime -= TickInterval;
            }
        }

        public override void CopyTo(Buff copyTo) {
            base.CopyTo(copyTo);
            HoTBuff hotBuff = copyTo as HoTBuff;
            hotBuff.Heal = Heal;
            hotBuff.TickInterval = TickInterval;
            hotBuff.HealHulls = HealHulls;
            hotBuff.HealShields = HealShields;
            // The copy starts a fresh tick cycle instead of inheriting this buff's partial
            // progress.
            hotBuff.ElapsedTime = 0f;
        }
    }
}
