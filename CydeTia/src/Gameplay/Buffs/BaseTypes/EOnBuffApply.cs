/*
 * While applied, this buff hooks the global buff-applied event and unhooks when removed. Each
 * incoming buff is first matched by direction: it landed on the effected entity, or that entity
 * owns it. It is then filtered by debuff status, self-infliction and type list. A match calls
 * OnBuff with this buff's effected entity, the entity the incoming buff landed on, and the buff.
 * CopyTo carries all settings to another instance.
 */
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Networking;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    /// <summary>
    /// Buff that calls OnBuff whenever a matching buff is applied, either to the effected entity or
    /// by it, depending on TriggerOnApplyToEffected.
    /// </summary>
    public class EOnBuffApply : Buff
    {
        /// <summary>
        /// Arguments are this buff's effected entity, the entity the incoming buff landed on, and
        /// the incoming buff; with TriggerOnApplyToEffected set, the first two are the same entity.
        /// </summary>
        public TripleInstanceMethod<Entity, Entity, Buff> OnBuff;
        public bool TriggerOnApplyToEffected;
        public bool OnDebuffsOnly;
        public bool IgnoreSelfInflicted;
        public BuffType[] ValidBuffTypes;

        public EOnBuffApply() { }

        public EOnBuffApply(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
            Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName,
            TripleInstanceMethod<Entity, Entity, Buff> onBuff, bool triggerOnApplyToEffected = true, bool onDebuffsOnly = true, bool ignoreSelfInflicted = true, params BuffType[] validBuffTypes)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath,
            emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            OnBuff = onBuff;
            TriggerOnApplyToEffected = triggerOnApplyToEffected;
            OnDebuffsOnly = onDebuffsOnly;
            IgnoreSelfInflicted = ignoreSelfInflicted;
            ValidBuffTypes = validBuffTypes;
            // This buff has no types of its own; ValidBuffTypes only filters incoming buffs.
            BuffTypes = new BuffType[0];
        }

        /// <summary>
        /// Shortcut with fixed base settings: not a debuff, removed only on the effected entity's
        /// death, no emitter, lines or sprite, white tint and an empty sound cue name.
        /// </summary>
        public EOnBuffApply(TripleInstanceMethod<Entity, Entity, Buff> onBuff, bool triggerOnApplyToEffected = true, bool onDebuffsOnly = true, bool ignoreSelfInflicted = true, params BuffType[] validBuffTypes)
            : this(0, 0, 0, 1, null, null, null, null, Color.White, "", onBuff, triggerOnApplyToEffected, onDebuffsOnly, ignoreSelfInflicted, validBuffTypes)
        {
        }

        protected override void DoSpecialApplyLogic(Entity effected)
        {
            // Paired with the removal in DoSpecialUnapplyLogic; if that never runs, OnBuff keeps
            // firing for buffs applied after this one is gone.
            EventManager.OnBuffApply += OnBuffApply;
        }

        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            EventManager.OnBuffApply -= OnBuffApply;
        }

        public void OnBuffApply(Buff buff)
        {
            // With TriggerOnApplyToEffected set it reacts to buffs landing on the effected entity;
            // otherwise it reacts to buffs that entity owns.
            if ((TriggerOnApplyToEffected && buff.EffectedEntityUID == EffectedEntityUID) ||
                (!TriggerOnApplyToEffected && EffectedEntityUID == buff.OwnerUID))
            {
                // Both UIDs are looked up in EByID without a check, so each must already be
                // present there.
                if (ValidBuff(buff))
                    OnBuff(ClientManager.EByID[EffectedEntityUID], ClientManager.EByID[buff.EffectedEntityUID], buff);
            }
        }

        private bool ValidBuff(Buff buff)
        {
            // Example: with the default OnDebuffsOnly true, a beneficial buff is rejected here,
            // before the self-infliction and type checks run.
            if (OnDebuffsOnly && !buff.IsDebuff)
                return false;
            // Self-inflicted buffs are skipped, except Overheat and Overload, which still trigger.
            if (IgnoreSelfInflicted && buff.OwnerUID == OwnerUID && !buff.BuffTypes.ContainsGL(BuffType.Overheat, BuffTypeEqualityComparer.Default) && !buff.BuffTypes.ContainsGL(BuffType.Overload, BuffTypeEqualityComparer.Default))
                return false;
            // An empty ValidBuffTypes accepts any type. Otherwise at least one of the buff's types
            // must match.
            if (ValidBuffTypes.Length > 0)
            {
                // Example: ValidBuffTypes {A} and incoming types {B, A} match at i = 1 and return
                // true; an incoming buff with no types never matches and returns false.
                for (int i = 0; i < buff.BuffTypes.Length; i++)
                    if (ValidBuffTypes.ContainsGL(buff.BuffTypes[i], BuffTypeEqualityComparer.Default))
                        return true;
                return false;
            }
            return true;
        }

        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);

            // The copy gets the same ValidBuffTypes array reference, not a new array, so changing
            // its elements affects both buffs.
            EOnBuffApply bf = copyTo as EOnBuffApply;
            bf.OnBuff = OnBuff;
            bf.TriggerOnApplyToEffected = TriggerOnApplyToEffected;
            bf.OnDebuffsOnly = OnDebuffsOnly;
            bf.IgnoreSelfInflicted = IgnoreSelfInflicted;
            bf.ValidBuffTypes = ValidBuffTypes;
        }
    }
}
