/*
 * Turns one chosen status effect into buff-type tags and into paired changes to counters on the
 * affected entity. The constructor stores State and derives BuffTypes from it. DoSpecialApplyLogic
 * mostly lowers per-entity counters and raises IsOverheated or IsOverloaded. DoSpecialUnapplyLogic
 * reverses the same changes in a matching switch. Because the counters change by one per buff,
 * overlapping buffs stack: two Disable buffs lower CanMove by two, and CanMove returns to its
 * earlier value only after both are removed. CopyTo carries State across when a buff is
 * duplicated.
 */
using System;
using System.Collections.Generic;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class StatusBuff : Buff
    {
        #region Field(s)

        /// <summary>
        /// Selects the case in both switches and in the BuffTypes mapping; if it changed between
        /// apply and unapply, the unapply switch would restore a different set of counters from the
        /// one lowered.
        /// </summary>
        public Enums.StatusEffectType State;

        #endregion Field(s)

        #region Contructor(s)

        /// <summary>
        /// Leaves State at the enum's default value and does not set BuffTypes here; CopyTo can
        /// fill State afterwards.
        /// </summary>
        public StatusBuff() : base() { }

        /// <summary>
        /// The first ten arguments pass unchanged to Buff; only state is handled by this class.
        /// </summary>
        public StatusBuff(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
            Emitter emitter, Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts.TempEmitterData tempEmitterData,
            LineData[] lineData, AnimatedSprite sprite, Microsoft.Xna.Framework.Color tint, string soundCueName,
            Enums.StatusEffectType state)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath,
            emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            State = state;

            // A list, because Overheat, Overload and CinematicLock each map to two buff types.
            List<Enums.BuffType> buffTypes = new List<Enums.BuffType>();
            switch (state)
            {
                case Enums.StatusEffectType.Disable:
                    buffTypes.Add(Enums.BuffType.Disable);
                    break;
                case Enums.StatusEffectType.Disarm:
                    buffTypes.Add(Enums.BuffType.Disarm);
                    break;
                case Enums.StatusEffectType.Adrift:
                    buffTypes.Add(Enums.BuffType.Adrift);
                    break;
                case Enums.StatusEffectType.Exposed:
                    buffTypes.Add(Enums.BuffType.Exposed);
                    break;
                case Enums.StatusEffectType.Phased:
                    buffTypes.Add(Enums.BuffType.Phased);
                    break;
                case Enums.StatusEffectType.Stealth:
                    buffTypes.Add(Enums.BuffType.Stealth);
                    break;
                case Enums.StatusEffectType.ShieldsDown:
                    buffTypes.Add(Enums.BuffType.ShieldsDown);
                    break;
                // Overheat and Overload are also tagged Disable, matching their apply logic, which
                // lowers the same four counters as Disable before raising their own flag.
                case Enums.StatusEffectType.Overheat:
                    buffTypes.Add(Enums.BuffType.Overheat);
                    buffTypes.Add(Enums.BuffType.Disable);
                    break;
                case Enums.StatusEffectType.Overload:
                    buffTypes.Add(Enums.BuffType.Overload);
                    buffTypes.Add(Enums.BuffType.Disable);
                    break;
                case Enums.StatusEffectType.TargetJamming:
                    buffTypes.Add(Enums.BuffType.TargetJamming);
                    break;
                case Enums.StatusEffectType.SageLock:
                    buffTypes.Add(Enums.BuffType.SageLock);
                    break;
                // CinematicLock has no buff type of its own; its Disable and SageLock tags mirror
                // its apply logic, which combines the Disable counters with CanUseSageAbility.
                case Enums.StatusEffectType.CinematicLock:
                    buffTypes.Add(Enums.BuffType.Disable);
                    buffTypes.Add(Enums.BuffType.SageLock);
                    break;
            }
            // A state with no case in the switch yields an empty array, so the buff carries no
            // buff-type tags.
            BuffTypes = buffTypes.ToArray();
        }

        #endregion Contructor(s)

        #region Method(s)

        /// <summary>
        /// Each case lowers counters by exactly one, and the same case in DoSpecialUnapplyLogic
        /// raises them by one, so every apply must be paired with one unapply for the entity's
        /// counters to balance.
        /// </summary>
        protected override void DoSpecialApplyLogic(Entities.Entity effected)
        {
            switch (State)
            {
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Disable:
                    effected.CanMove--;
                    effected.CanUseShipAbility--;
                    effected.CanStealth--;
                    effected.CanRotate--;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Disarm:
                    effected.CanUseHostileAbility--;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Adrift:
                    effected.CanMove--;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Exposed:
                    effected.CanStealth--;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Phased:
                    effected.CanCollide--;
                    break;
                // Stealth is the only case that calls a method rather than changing a counter; it
                // is paired with ExitStealth on unapply.
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Stealth:
                    effected.EnterStealth();
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.ShieldsDown:
                    effected.CanShield--;
                    break;
                // Overheat raises IsOverheated instead of lowering it; unapply lowers it again.
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Overheat:
                    effected.CanMove--;
                    effected.CanRotate--;
                    effected.CanUseShipAbility--;
                    effected.CanStealth--;
                    effected.IsOverheated++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Overload:
                    effected.CanMove--;
                    effected.CanRotate--;
                    effected.CanUseShipAbility--;
                    effected.CanStealth--;
                    effected.IsOverloaded++;
                    break;
                // TargetJamming lowers IsTargetable, and unapply raises it by the same amount.
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.TargetJamming:
                    effected.IsTargetable--;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.SageLock:
                    effected.CanUseSageAbility--;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.CinematicLock:
                    effected.CanMove--;
                    effected.CanUseShipAbility--;
                    effected.CanStealth--;
                    effected.CanRotate--;
                    effected.CanUseSageAbility--;
                    break;
            }
        }

        /// <summary>
        /// Reverses DoSpecialApplyLogic case for case. Overheat and Overload also reset a statistic
        /// on removal, a step that has no counterpart in apply.
        /// </summary>
        protected override void DoSpecialUnapplyLogic(Entities.Entity effected)
        {
            switch (State)
            {
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Disable:
                    effected.CanMove++;
                    effected.CanUseShipAbility++;
                    effected.CanStealth++;
                    effected.CanRotate++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Disarm:
                    effected.CanUseHostileAbility++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Adrift:
                    effected.CanMove++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Exposed:
                    effected.CanStealth++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Phased:
                    effected.CanCollide++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Stealth:
                    effected.ExitStealth();
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.ShieldsDown:
                    effected.CanShield++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Overheat:
                    effected.CanMove++;
                    effected.CanRotate++;
                    effected.CanUseShipAbility++;
                    effected.CanStealth++;
                    effected.IsOverheated--;
                    // Heat is set to zero on every removal; if two Overheat buffs overlap,
                    // removing the first already zeroes heat while IsOverheated is still raised by
                    // the second.
                    effected.Statistics.Heat.Current = 0;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.Overload:
                    effected.CanMove++;
                    effected.CanRotate++;
                    effected.CanUseShipAbility++;
                    effected.CanStealth++;
                    effected.IsOverloaded--;
                    // Energy is refilled to its maximum rather than restored to any earlier value.
                    effected.Statistics.Energy.Current = effected.Statistics.Energy.Max;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.TargetJamming:
                    effected.IsTargetable++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.SageLock:
                    effected.CanUseSageAbility++;
                    break;
                case CydeTia.Gameplay.Buffs.Enums.StatusEffectType.CinematicLock:
                    effected.CanMove++;
                    effected.CanUseShipAbility++;
                    effected.CanStealth++;
                    effected.CanRotate++;
                    effected.CanUseSageAbility++;
                    break;
            }
        }

        /// <summary>
        /// base.CopyTo runs first for the shared fields. The cast uses as, so a target that is not
        /// a StatusBuff gives null, and the assignment then throws a NullReferenceException.
        /// </summary>
        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);
            StatusBuff buff = copyTo as StatusBuff;
            buff.State = State;
        }

        #endregion Method(s)
    }
}
