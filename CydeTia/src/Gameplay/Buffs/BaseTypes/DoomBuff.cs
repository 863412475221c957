/*
 * Damage-over-time debuff that kills the affected entity when the buff runs its full duration, and
 * credits the kill to the buff's owner.
 */
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Gameplay.Buffs.Enums;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class DoomBuff : Buff
    {
        #region Initialization

        public DoomBuff()
        {}

        public DoomBuff(int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, Graphics.ThreeDimensional.Sprite3D.AnimatedSprite sprite, Color tint, string soundCueName)
            : base(1, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, 1, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            BuffTypes = new BuffType[] { BuffType.DoT };
        }

        #endregion

        #region Logic
        
        protected override void DoSpecialUnapplyLogic(Entities.Entity effected)
        {
            // The kill needs an expired duration, not an early removal, on a live entity simulated
            // locally. LastHitterUID is set first so the death is attributed to OwnerUID.
            if (DurationLeft <= 0 && effected.Live == 1 && effected.IsLocal == 1)
            {
                effected.LastHitterUID = OwnerUID;
                effected.Kill(false);
            }
        }

        #endregion
    }
}
