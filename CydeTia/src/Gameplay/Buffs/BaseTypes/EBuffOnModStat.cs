/*
 * A buff that, while applied, listens to the global ModifyEffectStatistic event and hands any stat
 * change involving its affected entity to a supplied delegate. OnStatRecieved decides whether the
 * match is against the entity receiving the effect or the one causing it. Applying the buff
 * subscribes and unapplying unsubscribes. CopyTo carries the delegate and flag over to copies.
 */
using System;
using System.Collections.Generic;

using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class EBuffOnModStat : Buff
    {
        #region Instance Fields

        //----------------------------------------

        public EventManager.ModifyEffectStatisticEvent Action;
        /// <summary>
        /// When true, the buff reacts to changes made to its affected entity. When false, it reacts
        /// to changes that entity makes to others.
        /// </summary>
        public bool OnStatRecieved;

        #endregion //Instance Fields

        #region Constructors

        //----------------------------------------

        public EBuffOnModStat()
        {
        }

        public EBuffOnModStat(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
            Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Microsoft.Xna.Framework.Color tint, string soundCueName,
            EventManager.ModifyEffectStatisticEvent action, bool onStatRecieved = true, params BuffType[] buffTypes)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            Action = action;
            OnStatRecieved = onStatRecieved;
            // The params array becomes BuffTypes directly, and may be empty when no types are
            // passed.
            BuffTypes = buffTypes;
        }

        #endregion //Constructors

        #region Buff Methods

        //----------------------------------------

        protected override void DoSpecialApplyLogic(Entity effected)
        {
            // Each apply adds one subscription, so every matching event goes through Action once
            // per time the buff has been applied.
            EventManager.ModifyEffectStatistic += new EventManager.ModifyEffectStatisticEvent(ModifyEffectStatistic);
            
        }

        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            // A freshly created delegate removes the earlier subscription because .NET delegates
            // compare equal when their target and method match.
            EventManager.ModifyEffectStatistic -= new EventManager.ModifyEffectStatisticEvent(ModifyEffectStatistic);
        }

        #endregion //Buff Methods

        #region Misc. Methods

        //----------------------------------------

        public float ModifyEffectStatistic(Items.StatType stat, Entity effected, Entity effecter, ref float amount)
        {
            if (OnStatRecieved)
            {
                // The result of Action replaces the amount only for a matching entity.
                if (EffectedEntityUID == effected.UID)
                    return Action(stat, effected, effecter, ref amount);
            }
            else
            {
                if (EffectedEntityUID == effecter.UID)
                    return Action(stat, effected, effecter, ref amount);
            }

            // Events about other entities pass the amount back unchanged.
            return amount;
        }

        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);
            // The cast expects the target to be an EBuffOnModStat. The same Action delegate
            // instance is shared with the copy, not recreated.
            EBuffOnModStat eCopy = copyTo as EBuffOnModStat;
            eCopy.Action = Action;
            eCopy.OnStatRecieved = OnStatRecieved;
        }

        #endregion //Misc. Methods
    }
}
