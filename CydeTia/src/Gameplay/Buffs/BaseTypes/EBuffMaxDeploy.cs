/*
 * Shifts an entity's maximum deploy count by MaxDelta while the buff is applied. Applying
 * subscribes OnGetMaxDeploy to EventManager.OnGetMaxDeploy and unapplying removes it, so the
 * change holds only between those two calls.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class EBuffMaxDeploy : Buff
    {
        public int MaxDelta;

        #region Constructors

        public EBuffMaxDeploy()
        {}

        public EBuffMaxDeploy(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, Graphics.ThreeDimensional.Sprite3D.AnimatedSprite sprite, Color tint, string soundCueName, int maxDeployDelta, params BuffType[] buffTypes)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            MaxDelta = maxDeployDelta;
            BuffTypes = buffTypes;
        }

        #endregion

        #region Logic

        protected override void DoSpecialApplyLogic(Entities.Entity effected)
        {
            EventManager.OnGetMaxDeploy += OnGetMaxDeploy;
        }

        protected override void DoSpecialUnapplyLogic(Entities.Entity effected)
        {
            EventManager.OnGetMaxDeploy -= OnGetMaxDeploy;
        }

        /// <summary>
        /// Adds to the running max only for the entity this buff affects. Each subscribed buff adds
        /// its own delta, so effects stack: a max of 3 with deltas 2 and -1 ends at 4.
        /// </summary>
        public int OnGetMaxDeploy(ushort owner, ref int max)
        {
            if (EffectedEntityUID == owner)
            {
                max += MaxDelta;
            }

            return max;
        }

        #endregion

        #region Cloning

        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);
            // copyTo must be an EBuffMaxDeploy, because the result of the as-cast is used without
            // a check.
            var cast = copyTo as EBuffMaxDeploy;
            cast.MaxDelta = MaxDelta;
        }

        #endregion
    }
}
