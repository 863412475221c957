/*
 * Defines a passive that reduces damage taken by its owner from hits with no ability attached, for
 * a while after the owner fires a movement ability. Activation events record the time and show a
 * sprite for the duration. The direct-damage hook then scales damage by 1 − MaxMitigation·(1 −
 * t/Duration)^Power, which gives no reduction once Duration has passed. Event handlers are hooked
 * in the protected constructor, which Clone uses, and unhooked in Dispose.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    using System;
    using Microsoft.Xna.Framework;
    using CydeTia.Graphics.ThreeDimensional.Sprite3D;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Graphics.ThreeDimensional.LineSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Util;
    using CydeTia.Audio;

    public class BouncePlating : ConditionalPassive
    {
        public float MaxMitigation;
        public float Duration;
        public float Power;
        private float TimeOfLastMovementAbility;

        public BouncePlating(string name, AbilityAlignment alignment, float maxMitigation, float duration, float power)
            : base(name, alignment, null)
        {
            MaxMitigation = maxMitigation;
            Duration = duration;
            Power = power;
        }
        protected BouncePlating(string name, AbilityAlignment alignment, ushort id, float maxMitigation, float duration, float power)
            : base(name, alignment, id, null)
        {
            MaxMitigation = maxMitigation;
            Duration = duration;
            Power = power;

            EventManager.ModifyDirectDamage += ModifyDirectDamage;
            EventManager.OnAbilityActivation += OnAbilityActivation;
        }

        public void OnAbilityActivation(Ability ability, bool actualActivation)
        {
            // Activation notices that are not actual activations are ignored.
            if (!actualActivation)
            {
                return;
            }
            if (ability != null)
            {
                // Every subscribed instance receives every activation, so only the owner's own
                // movement abilities restart the window.
                if (ability.OwnerUID == OwnerUID && ability.IsMovementAbility)
                {
                    TimeOfLastMovementAbility = ClientManager.TotalElapsedGameTimeSeconds;
                    // The sprite's 0.1 and Duration − 0.1 timings add up to Duration, matching the
                    // mitigation window.
                    ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, DrawUtil.TargetReticleGreen, 255, ref TDManager.AlphaRotationZero, 0.1f, ref TDManager.AlphaRotationZero, Duration - 0.1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, ClientManager.EByID[OwnerUID], 0);
                }
            }
        }

        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (recieverUID == OwnerUID)
            {
                // Only hits with no ability attached are mitigated.
                if (ability == null)
                {
                    float timeSince = ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastMovementAbility;
                    // For example, MaxMitigation 0.5, Duration 2 and Power 2 at t = 1 give 0.5² =
                    // 0.25, a factor of 0.125, and turn 100 damage into 87.5. At t ≥ 2 the factor
                    // is 0.
                    float dividend = (float)Math.Pow(Math.Max(0f, 1f - (timeSince / Duration)), Power);
                    float mitigationFactor = MaxMitigation * dividend;
                    damage *= (1f - mitigationFactor);
                }
            }
            // The new value is both written through the ref and returned.
            return damage;
        }

        public override Ability Clone()
        {
            return new BouncePlating(Name, Alignment, ID, MaxMitigation, Duration, Power);
        }

        public override void Dispose()
        {
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            EventManager.OnAbilityActivation -= OnAbilityActivation;
            base.Dispose();
        }
    }
}
