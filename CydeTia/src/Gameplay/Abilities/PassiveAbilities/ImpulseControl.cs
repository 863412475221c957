/*
 * A passive with two event hooks, registered only by the copy constructor. It raises direct damage
 * from the owner's impulse abilities by Amplifier, and it scales abrupt impulses that enemies
 * apply to the owner by Mitigation. Each case also shows a sprite on the owner. Both handlers
 * change the value through ref and return it as well, and Dispose removes both hooks.
 */
using Microsoft.Xna.Framework;
using CydeTia;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.PassiveAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.GUI;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ImpulseControl : Ability
    {
        public float Mitigation;
        public float Amplifier;

        /// <summary>
        /// A cyan tint shared by both sprites.
        /// </summary>
        private static Color Tint = new Color(0, 255, 255);

        /// <summary>
        /// Always passive and neutral, with zero cooldown, zero costs and zero payload.
        /// </summary>
        public ImpulseControl(string name, float mitigation, float amplifier) 
            : base(name, 
            AbilityType.Passive, 
            AbilityAlignment.Neutral, 
            0, 0, 0, 0, 0, 0)
        {
            Mitigation = mitigation;
            Amplifier = amplifier;
        }

        protected ImpulseControl(string name, float mitigation, float amplifier, ushort id) 
            : base(name, 
            AbilityType.Passive, 
            AbilityAlignment.Neutral, 
            0, 0, 0, 0, 0, 0, 0, id)
        {
            Mitigation = mitigation;
            Amplifier = amplifier;

            EventManager.ModifyDirectDamage += ModifyDirectDamage;
            EventManager.ModifyAbruptImpulse += ModifyAbruptImpulse;
        }

        private float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // Only impulse abilities used by the owner are amplified. Damage with no ability
            // passes through unchanged.
            if (ability != null && ability.IsImpulseAbility && dealerUID == OwnerUID)
            {
                // Example: 100 damage with an Amplifier of 1.5 becomes 150.
                damage *= Amplifier;
                // The sprite gets a random rotation over the full circle and lasts
                // GlobalCooldownLong.
                ClientManager.AddAnimatedSprite("attract", AnimationType.Stop, BlendType.Additive, Tint, 255, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.ScaleAlphaRotationZero, GlobalCooldownLong, 0, 3, 3, 0, 0, 0, MathHelper.TwoPi * ExtensionsUtil.NextFloat(ClientManager.Rand), 0.1f, ClientManager.EByID[OwnerUID], (byte)ClientManager.Rand.Next(0xff));
            }
            return damage;
        }

        private Vector2 ModifyAbruptImpulse(Ability ability, ushort applierUID, ushort effectedUID, ref Vector2 impulse)
        {
            // Only impulses from entities the owner treats as enemies are scaled. Impulses from
            // friends pass through unchanged.
            if (effectedUID == OwnerUID && ClientManager.EByID[effectedUID].EntityIsEnemySmart(ClientManager.EByID[applierUID]))
            {
                // Example: a Mitigation of 0.25 turns an impulse of (40, 0) into (10, 0).
                impulse *= Mitigation;
                ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, Tint, 255, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 0.25f, 1, 1, 1, 0, 0, 0, 0, 0, ClientManager.EByID[OwnerUID], 0);
            }
            return impulse;
        }

        public override Ability Clone()
        {
            return new ImpulseControl(Name, Mitigation, Amplifier, ID);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Both hooks are removed so a disposed copy no longer alters damage or impulses.
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            EventManager.ModifyAbruptImpulse -= ModifyAbruptImpulse;
        }
    }
}
