/*
 * Adds a set of stat modifiers to the affected entity's Statistics when the buff is applied and
 * undoes them when it is removed. The constructor also derives the buff-type tags from the
 * modifiers: the stat kind, subtype and sign of each modifier's amount choose a tag, and each tag
 * is recorded once. CopyTo passes the same modifier array on to the copy.
 */
namespace CydeTia.Gameplay.Buffs.BaseTypes {
    using Enums;
    using Entities;
    using Items.Stat;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
    using Graphics.ThreeDimensional.LineSystem.Data;
    using Graphics.ThreeDimensional.Sprite3D;
    using Microsoft.Xna.Framework;
    using Items;
    using System.Collections.Generic;
    using CydeTia.Gameplay.Entities;

    public class StatBuff : Buff {
        /// <summary>
        /// Shared by reference with any buff filled by CopyTo.
        /// </summary>
        public StatModifier[] StatModifiers;

        // For serialization.
        public StatBuff() { }

        public StatBuff(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName, params StatModifier[] statModifiers) : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName) {
            StatModifiers = statModifiers;
            // Every case checks Contains before adding, so each tag appears once. For example, two
            // speed modifiers of +5 and +3 yield a single MoveSpeedUp.
            List<BuffType> buffTypes = new List<BuffType>();
            for (int i = 0; i < StatModifiers.Length; i++) {
                switch (StatModifiers[i].ModifiedStat) {                
                    // Heat modifiers add no tag.
                    case StatType.Heat:
                        break;
                    case StatType.Speed:
                        // An amount of exactly 0 falls to the else branch and is tagged
                        // MoveSpeedDown.
                        if(StatModifiers[i].Amount > 0f) {
                            if(!buffTypes.Contains(BuffType.MoveSpeedUp)) {
                                buffTypes.Add(BuffType.MoveSpeedUp);
                            }
                        }
                        else {
                            if (!buffTypes.Contains(BuffType.MoveSpeedDown)) {
                                buffTypes.Add(BuffType.MoveSpeedDown);
                            }
                        }
                        break;
                    case StatType.Hull:
                        // Only the Regen and AbsoluteRegen subtypes add a tag: positive gives
                        // HPRegenUp, negative gives HPRegenDown, and zero gives none. Other hull
                        // subtypes add nothing.
                        if (StatModifiers[i].SubType == SubStatType.Regen || StatModifiers[i].SubType == SubStatType.AbsoluteRegen) {
                            if (StatModifiers[i].Amount > 0f) {
                                if (!buffTypes.Contains(BuffType.HPRegenUp)) {
                                    buffTypes.Add(BuffType.HPRegenUp);
                                }
                            }
                        }
                        if (StatModifiers[i].SubType == SubStatType.Regen || StatModifiers[i].SubType == SubStatType.AbsoluteRegen) {
                            if (StatModifiers[i].Amount < 0f) {
                                if (!buffTypes.Contains(BuffType.HPRegenDown)) {
                                    buffTypes.Add(BuffType.HPRegenDown);
                                }
                            }
                        }
                        break;
                    case StatType.Shield:
                        // Shield regen uses the same HPRegen tags as hull regen, so a hull and a
                        // shield regen bonus together produce only one HPRegenUp.
                        if (StatModifiers[i].SubType == SubStatType.Regen || StatModifiers[i].SubType == SubStatType.AbsoluteRegen) {
                            if (StatModifiers[i].Amount > 0f) {
                                if (!buffTypes.Contains(BuffType.HPRegenUp)) {
                                    buffTypes.Add(BuffType.HPRegenUp);
                                }
                            }
                        }
                        if (StatModifiers[i].SubType == SubStatType.Regen || StatModifiers[i].SubType == SubStatType.AbsoluteRegen) {
                            if (StatModifiers[i].Amount < 0f) {
                                if (!buffTypes.Contains(BuffType.HPRegenDown)) {
                                    buffTypes.Add(BuffType.HPRegenDown);
                                }
                            }
                        }
                        break;
                    case StatType.Stealth:
                        // Zero stealth adds neither StealthUp nor StealthDown.
                        if (StatModifiers[i].Amount > 0f) {
                            if (!buffTypes.Contains(BuffType.StealthUp)) {
                                buffTypes.Add(BuffType.StealthUp);
                            }
                        }
                        if (StatModifiers[i].Amount < 0f) {
                            if (!buffTypes.Contains(BuffType.StealthDown)) {
                                buffTypes.Add(BuffType.StealthDown);
                            }
                        }
                        break;
                    case StatType.Energy:
                        // Energy is tagged regardless of the amount's sign or the subtype.
                        if (!buffTypes.Contains(BuffType.EnergyRegenChange)) {
                            buffTypes.Add(BuffType.EnergyRegenChange);
                        }
                        break;
                    default:
                        break;
                }
            }
            // If no modifier matches a tagged case, BuffTypes ends up as an empty array.
            BuffTypes = buffTypes.ToArray();
        }

        protected override void DoSpecialApplyLogic(Entity effected) {
            // Modifiers are applied in array order; DoSpecialUnapplyLogic undoes them in the same
            // order.
            for (int i = 0; i < StatModifiers.Length; i++) {
                StatModifiers[i].Apply(effected.Statistics);
            }
        }

        protected override void DoSpecialUnapplyLogic(Entity effected) {
            for (int i = 0; i < StatModifiers.Length; i++) {
                StatModifiers[i].Undo(effected.Statistics);
            }
        }

        public override void CopyTo(Buff copyTo) {
            base.CopyTo(copyTo);
            StatBuff statBuff = copyTo as StatBuff;
            // The array reference is shared, so both buffs work on the same modifier entries.
            statBuff.StatModifiers = StatModifiers;
        }
    }
}
