/*
 * Shortens the remaining cooldown of the owner's abilities when one of them is activated and the
 * inherited Condition accepts it. The event hookup is made only in the protected constructor,
 * which Clone uses, so an instance built by the public constructor does not react; Dispose removes
 * the handler.
 */
using Microsoft.Xna.Framework;


using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items;

using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalQuicken : ConditionalPassive
    {
        /// <summary>
        /// Fraction of the remaining cooldown removed per qualifying activation: 0 leaves it
        /// unchanged and 1 clears it.
        /// </summary>
        public float CooldownReductionRatio;

        public ConditionalQuicken(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, float cooldownReductionRatio)
            : base(name, alignment, condition)
        {
            this.CooldownReductionRatio = cooldownReductionRatio;
        }
        protected ConditionalQuicken(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, float cooldownReductionRatio)
            : base(name, alignment, id, condition)
        {
            this.CooldownReductionRatio = cooldownReductionRatio;
            EventManager.OnAbilityActivation += OnAbilityActivate;
        }

        /// <summary>
        /// The owner check keeps abilities that belong to other entities from being shortened, and
        /// actualActivation is not read. Example: a ratio of 0.25 with 8 seconds remaining leaves 8
        /// × 0.75 = 6.
        /// </summary>
        public void OnAbilityActivate(Ability activatedAbility, bool actualActivation)
        {
            if (activatedAbility.OwnerUID == OwnerUID && Condition(activatedAbility))
            {
                activatedAbility.MultiplyCooldownRemaining(1 - CooldownReductionRatio);
            }
        }

        public override Ability Clone()
        {
            return new ConditionalQuicken(this.Name, this.Alignment, this.ID, this.Condition, this.CooldownReductionRatio);
        }

        public override void Dispose()
        {
            EventManager.OnAbilityActivation -= OnAbilityActivate;
            base.Dispose();
        }
    }
}
