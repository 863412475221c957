/*
 * Heals the owner when it deals direct damage with an ability that passes the condition. Only the
 * protected constructor subscribes the handler to the damage event, and Clone uses that
 * constructor, so only cloned instances react. Dispose detaches the handler again. The heal amount
 * is the hit's damage times SiphonRatio.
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
    /// <summary>
    /// Passive that heals the owner by a share of direct damage from abilities that meet the
    /// condition.
    /// </summary>
    public class ConditionalLifeSiphon : ConditionalPassive
    {
        /// <summary>
        /// The handler reads this on every hit, so a change applies from the next hit on.
        /// </summary>
        public float SiphonRatio;

        public ConditionalLifeSiphon(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, float siphonRatio)
            : base(name, alignment, condition)
        {
            this.SiphonRatio = siphonRatio;
        }
        protected ConditionalLifeSiphon(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, float siphonRatio)
            : base(name, alignment, id, condition)
        {
            this.SiphonRatio = siphonRatio;
            // Instances built by the public constructor never subscribe here, so they never heal.
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        /// <summary>
        /// The receiver and the hit direction are ignored; the heal always goes to the owner.
        /// </summary>
        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Damage with no ability is never siphoned.
            if (ability != null && dealerUID == OwnerUID && Condition(ability))
            {
                // A ratio of 0.1 on 200 damage heals 20.
                ClientManager.EByID[OwnerUID].Heal(this, damage * SiphonRatio, OwnerUID, true, true);
            }
        }

        public override Ability Clone()
        {
            // Passing the ID selects the protected constructor, which is what attaches the
            // handler.
            return new ConditionalLifeSiphon(Name, Alignment, ID, Condition, SiphonRatio);
        }

        public override void Dispose()
        {
            // Without this the handler stays attached and would keep healing after disposal.
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
}
