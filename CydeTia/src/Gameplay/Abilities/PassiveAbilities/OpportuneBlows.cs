/*
 * Raises the damage the owner deals according to how stealthed the target is towards the owner.
 * The hook on ModifyDirectDamage is added by the id-taking constructor that Clone uses and removed
 * in Dispose.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class OpportuneBlows : Ability
    {
        public float MaxDamageBonus;

        public OpportuneBlows(string name, AbilityAlignment alignment, float maxDamageBonus) : 
            base(name, AbilityType.Trigger, alignment, 0, 0, 0, 0, 0, 0)
        {
            this.MaxDamageBonus = maxDamageBonus;
        }
        protected OpportuneBlows(string name, AbilityAlignment alignment, ushort id, float maxDamageBonus) : base(name, AbilityType.Trigger, alignment, 0, 0, 0, 0, 0, 0, 0, id)
        {
            this.MaxDamageBonus = maxDamageBonus;

            this.DoActivationCostLogic = false;

            EventManager.ModifyDirectDamage += this.ModifyDirectDamage;
        }

        /// <summary>
        /// The multiplier runs linearly from 1 at zero stealth to 1 + MaxDamageBonus at full
        /// stealth. Example: bonus 0.5 with StealthAmountOf 0.4 turns 100 damage into 120. Damage
        /// is updated through the ref and also returned, and damage dealt by other entities passes
        /// through unchanged.
        /// </summary>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (dealerUID == OwnerUID)
            {
                Entity dealerEntity = ClientManager.EByID[OwnerUID];
                Entity recieverEntity = ClientManager.EByID[recieverUID];
                damage = damage * MathHelper.Lerp(1, 1 + MaxDamageBonus, recieverEntity.StealthAmountOf(OwnerUID));
            }
            return damage;
        }

        public override Ability Clone()
        {
            return new OpportuneBlows(Name, Alignment, ID, MaxDamageBonus);
        }
        public override void Dispose()
        {
            base.Dispose();

            EventManager.ModifyDirectDamage -= this.ModifyDirectDamage;
        }
    }
}
