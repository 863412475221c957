/*
 * Runs a stored callback each time the entity this buff affects activates an ability. Applying the
 * buff subscribes its handler to EventManager.OnAbilityActivation and unapplying removes it, so
 * the callback only fires while the buff is applied. The handler ignores activations by other
 * owners. CopyTo passes the same delegate to the copy.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    public class EBuffOnAbilityActivate : Buff
    {
        /// <summary>
        /// Receives the activated ability. It is called whatever the actualActivation flag says.
        /// </summary>
        public OnAbilityEvent Action;

        /// <summary>
        /// Leaves Action null; CopyTo can fill it from another instance.
        /// </summary>
        public EBuffOnAbilityActivate() { }

        public EBuffOnAbilityActivate(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath,
            int isRemovedOnEffectedDeath, Emitter emitter, TempEmitterData tempEmitterData,
            LineData[] lineData, AnimatedSprite sprite, Color tint, string soundCueName, OnAbilityEvent action,
            params BuffType[] buffTypes)
            : base(isDebuff, isRemovedOnOwnerDisable, isRemovedOnOwnerDeath, isRemovedOnEffectedDeath,
            emitter, tempEmitterData, lineData, sprite, tint, soundCueName)
        {
            Action = action;
            BuffTypes = buffTypes;
        }

        protected override void DoSpecialApplyLogic(Entity effected)
        {
            // Each apply adds one more handler, so applying twice without an unapply makes the
            // callback fire twice per activation.
            EventManager.OnAbilityActivation += OnAbilityActivate;
        }

        protected override void DoSpecialUnapplyLogic(Entity effected)
        {
            EventManager.OnAbilityActivation -= OnAbilityActivate;
        }

        public void OnAbilityActivate(Ability ability, bool actualActivation)
        {
            // Compares UIDs, because the event is raised for every ability activation, not only
            // this entity's.
            if (EffectedEntityUID == ability.OwnerUID)
            {
                Action(ability);
            }
        }

        public override void CopyTo(Buff copyTo)
        {
            base.CopyTo(copyTo);

            EBuffOnAbilityActivate b = copyTo as EBuffOnAbilityActivate;
            // The copy shares this delegate rather than getting a new one.
            b.Action = Action;
        }
    }
}
