/*
 * A passive that turns direct damage dealt by its owner into a stat change on the receiver
 * whenever the ability used passes Condition. Only the protected copy constructor subscribes to
 * OnDealDirectDamage, so blueprints made with the public constructor never react. Each copy must
 * be disposed to end its subscription.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalDamageStat : ConditionalPassive
    {
        public StatType Stat;
        public float DamageToStatConversionRatio;

        public ConditionalDamageStat(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, StatType stat, float damageToStatConversionRatio)
            : base(name, alignment, condition)
        {
            Stat = stat;
            DamageToStatConversionRatio = damageToStatConversionRatio;
        }

        protected ConditionalDamageStat(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, StatType stat, float damageToStatConversionRatio)
            : base(name, alignment, id, condition)
        {
            Stat = stat;
            DamageToStatConversionRatio = damageToStatConversionRatio;

            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Damage with no ability is ignored, as is damage dealt by anyone other than the
            // owner.
            if (ability != null && dealerUID == OwnerUID && Condition(ability))
            {
                // Example: 200 damage with a ratio of 0.1 changes Stat on the receiver by 20,
                // credited to the owner.
                ClientManager.EByID[recieverUID].EffectStatistic(Stat, damage * DamageToStatConversionRatio, OwnerUID, false);
            }
        }

        public override Ability Clone()
        {
            // The copy shares the same Condition delegate.
            return new ConditionalDamageStat(Name, Alignment, ID, Condition, Stat, DamageToStatConversionRatio);
        }

        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
}
