/*
 * Defines a buff whose behavior comes from optional delegates supplied at construction. The apply
 * and unapply hooks receive the effected entity. The update hook receives the owner, the effected
 * entity and the buff itself. Each hook is skipped when null. CopyTo passes the same delegate
 * references to the copy, so copies share one set of logic.
 */
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util.SmartParams;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    /// <summary>
    /// A general buff. Implements extra logic end buff types. Is overriden by all other buffs
    /// </summary>
    public class BuffGen : Buff
    {
        public TripleInstanceMethod<Entity, Entity, Buff> UpdateLogic; // Common arguments and the buff itself
        public InstanceMethod<Entity> ApplyLogic, UnapplyLogic;

        public BuffGen() : base() { }

        public BuffGen(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
            Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName,
            TripleInstanceMethod<Entity, Entity, Buff> update = null, InstanceMethod<Entity> apply = null, InstanceMethod<Entity> unapply = null, params BuffType[] buffTypes) 
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            UpdateLogic = update;
            ApplyLogic = apply;
            UnapplyLogic = unapply;
            // With no buff types passed, the params array is empty rather than null.
            BuffTypes = buffTypes;
        }

        protected override void DoSpecialApplyLogic(Entity effected)
        {
            if (ApplyLogic != null)
                ApplyLogic(effected);
        }

        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            if (UnapplyLogic != null)
                UnapplyLogic(effected);
        }

        /// <summary>
        /// Looks up both the owner and the effected entity by UID on every update, so both must
        /// still be present in EByID while UpdateLogic is set.
        /// </summary>
        public override void UniqueUpdate()
        {
            if (UpdateLogic != null)
                UpdateLogic(ClientManager.EByID[OwnerUID], ClientManager.EByID[EffectedEntityUID], this);
        }

        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);
            // copyTo must be a BuffGen, because the cast result is dereferenced without a check;
            // the copy gets the same delegate references rather than new ones.
            BuffGen target = copyTo as BuffGen;
            target.UpdateLogic = UpdateLogic;
            target.ApplyLogic = ApplyLogic;
            target.UnapplyLogic = UnapplyLogic;
        }
    }
}
