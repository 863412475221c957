/*
 * Fires a laser that damages the first enemy hit and attaches the owner's Gemini beacon to that
 * enemy. Activate lets LaserAbility.Activate do the firing, then plays the beam line, bursts at
 * both ends and a ray sound. Remote clients run only that media step. OnEnemyHit does the beacon
 * attachment and the damage.
 */
using System;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Util;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class GeminiLaser : LaserAbility
    {
        /// <summary>
        /// Being static, this one colour is shared by every GeminiLaser's line, bursts and any
        /// other code that reads it.
        /// </summary>
        public static Color Tint = new Color(120, 255, 170, 255);
        public float Damage;

        public GeminiLaser(string name, AbilityType type, AbilityAlignment alignment,
            float length, float width, int canHitMultipleTargets,
            int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float damage)
            : base(name, type, alignment,
            length, width, canHitMultipleTargets,
            hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,
            cooldown, energyCost, heatCost,
            shieldCost, hullCost, maxPayload)
        {
            ActivationState = ButtonWrapperState.Pressed;
            this.Damage = damage;
            IsGeminiBuilder = true;
        }

        private GeminiLaser(string name, AbilityType type, AbilityAlignment alignment,
            float length, float width, int canHitMultipleTargets,
            int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id, float damage)
            : base(name, type, alignment,
            length, width, canHitMultipleTargets,
            hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,
            cooldown, energyCost, heatCost,
            shieldCost, hullCost, maxPayload,
            globalCooldown, id)
        {
            ActivationState = ButtonWrapperState.Pressed;
            this.Damage = damage;
        }

        public override void Activate()
        {
            // The media step reads the activation position, direction, collision length and
            // collision point, so it runs after base.Activate.
            base.Activate();
            DoActivateMedia();
        }

        public override void ActivateRemote(float latency)
        {
            DoActivateMedia();
        }

        private void DoActivateMedia()
        {
            // The beam is drawn from ActivationPosition along ActivationDirection for
            // CollisionLength, so it stops where the ray hit.
            LineBatch.AddLinesWidthGain(2, 0.5f, ActivationPosition, ActivationDirection, CollisionLength, Width, 0.25f, Tint,
                LineDataManager.Wave, 1f, 1f, 1f, true);
            // The first burst sits at the muzzle with no direction. The second sits at the
            // collision point and follows the beam direction.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit,
                Tint, Width * 2, 1f, 1, 1f, false);
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit,
               Tint, Width * 2, 1f, 1, 1f, false);
            // The sound runs from the owner's current position, not ActivationPosition, to the
            // collision point.
            AudioManager.PlaySoundOnRay(SBType.Shot, "spookLaser", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint, 1f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The beacon is attached before the damage is dealt. The damage direction points from
            // the target toward the collision point.
            owner.AttachGeminiBeaconTo(entityUID);
            ClientManager.EByID[entityUID].DealDirectDamage(this, Damage, OwnerUID, CollisionPoint - ClientManager.EByID[entityUID].Position2D, true);
        }

        public override Ability Clone()
        {
            // Clone copies every hit flag and the damage through the private constructor. That
            // constructor also sets ActivationState to Pressed.
            return new GeminiLaser(Name, Type, Alignment, Length, Width, CanHitMultipleTargets,
            HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles,
            Cooldown, EnergyCost, HeatCost,
            ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
            Damage);
        }
    }
}
