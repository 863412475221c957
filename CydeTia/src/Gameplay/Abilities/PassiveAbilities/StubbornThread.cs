/*
 * Death-prevention ability: a hit that would take the owner to or below its effective HP while the
 * ability is ready is zeroed, and on the owner's client the ability activates. Activation, local
 * or remote, starts the cooldown and shows fortify-tinted effects: a cylinder, a streak sprite, a
 * sparkle emitter, a burst and a sound. It also grants short invulnerability plus a 90 percent
 * mitigation buff. Only the protected constructor used by Clone registers the damage hook, and
 * Dispose removes it.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Input;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class StubbornThread : Ability
    {
        public float Duration;

        public StubbornThread(String name, AbilityType type, AbilityAlignment alignment,
                             float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                             float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            //allow activation while disabled
            DisabledActivateEnabled = true;
            Duration = duration;
        }

        /// <summary>
        /// Clone instances skip the base cost handling and subscribe ModifyDirectDamage to the
        /// death-prevent damage event. Dispose must run to unsubscribe, since the event holds a
        /// reference to the instance and keeps calling it.
        /// </summary>
        protected StubbornThread(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
                                float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                                float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            DoActivationCostLogic = false;
            EventManager.ModifyDamageDeathPrevent += new ModifyDirectDamageEvent(ModifyDirectDamage);
            Duration = duration;
        }

        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Set in the shared path so remote copies, which skip base.Activate, also start the
            // cooldown.
            CooldownRemaining = Cooldown;

            // Visuals and mitigation are shortened by the estimated latency: a Duration of 3 with
            // 0.1 latency gives 2.9 seconds.
            float trueDuration = Duration - EstimatedLatency;
            float size = 200f * owner.BoundingSphere.Radius;
            ClientManager.AddAttachedModel(owner, SimpleModelManager.AimCylinder, DrawUtil.FortifyTint, BlendType.Additive,
                                          trueDuration, size, size, 1f, 1f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, false, 0.35f);
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, DrawUtil.FortifyTint,
                (byte)255, ref TDManager.AlphaRotationZero, 0.1f, ref TDManager.AlphaRotationZero, 0.2f, trueDuration, 6f, 6f, 0f, 0f, 0f, 0f, 0.075f, owner, 0);

            ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, trueDuration, TempEmitterDataManager.SageSurgeDoubleScale, DrawUtil.FortifyTint,
                owner, owner.BoundingSphere.Radius * 1.5f, 0.35f);
            AudioManager.PlaySmartSound3D(SBType.Ability, "cometArrive", owner, 1f);
            ParticleCreator.Burst(owner.Position2D, Vector2.Zero, BurstDataManager.A_SageBreak, DrawUtil.FortifyTint, owner.BoundingSphere.Radius);

            // Invulnerability lasts one second minus latency (0.9 seconds at 0.1 latency), while
            // mitigation runs the full shortened duration.
            BuffManager.E_Invulnerability.Apply(OwnerUID, OwnerUID, 1 - EstimatedLatency, 0f, 0f);
            BuffManager.E_DamageMitigate90.Apply(OwnerUID, OwnerUID, trueDuration, 0f, 0f);
        }

        /// <summary>
        /// Returns the possibly changed damage; hits on any receiver other than the owner pass
        /// through unchanged.
        /// </summary>
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
           
            if (recieverUID == OwnerUID)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                // The >= makes a hit exactly equal to the remaining effective HP count as lethal.
                // Because IsReady must equal 1, a lethal hit while the ability is not ready goes
                // through.
                if (damage >= owner.CurrentHPEffective && IsReady == 1)
                {
                    damage = 0f;
                    // Every client holding this ability zeroes the hit, but only the owner's
                    // client starts the activation.
                    if (owner.IsLocal == 1)
                        TryActivate(false);
                }
            }
            return damage;
        }

        public override Ability Clone()
        {
            return new StubbornThread(Name, Type, Alignment, Cooldown, EnergyCost,
                                     HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }

        public override void Dispose()
        {
            // A new delegate over the same instance and method compares equal, so this removes the
            // one added in the constructor.
            EventManager.ModifyDamageDeathPrevent -= new ModifyDirectDamageEvent(ModifyDirectDamage);
            base.Dispose();
        }
    }
}
