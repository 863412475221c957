/*
 * A buff that runs a supplied action whenever the affected entity goes through ability cost logic.
 * Applying the buff subscribes it to the cost event and unapplying removes the subscription, so
 * every apply must be paired with an unapply. While subscribed, OnAbilityCost passes on only
 * abilities owned by the affected entity.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class EBuffOnAbilityCost : Buff
    {
        public OnAbilityEvent Action;

        public EBuffOnAbilityCost()
        {

        }

        public EBuffOnAbilityCost(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
            Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName,
            OnAbilityEvent action, params BuffType[] buffTypes)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath, emitter, tempEmitterData,
            lineData, sprite, tint, soundCueName)
        {
            Action = action;
            BuffTypes = buffTypes;
        }

        protected override void DoSpecialApplyLogic(Entity effected)
        {
            // Each applied buff adds its own handler, so two applied copies each run Action.
            EventManager.OnAbilityCostLogic += OnAbilityCost;
        }

        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            EventManager.OnAbilityCostLogic -= OnAbilityCost;
        }

        public void OnAbilityCost(Ability ability)
        {
            // The check uses EffectedEntityUID, so the action follows the buff's target rather
            // than whoever applied the buff.
            if (EffectedEntityUID == ability.OwnerUID)
                Action(ability);
        }
        
        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);

            EBuffOnAbilityCost ebd = (EBuffOnAbilityCost)copyTo;
            // The delegate reference is shared rather than rebuilt, so every copy runs the same
            // action.
            ebd.Action = Action;
        }
    }
}
