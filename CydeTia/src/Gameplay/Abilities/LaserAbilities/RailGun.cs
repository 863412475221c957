/*
 * RailGun is a laser ability that fires once per press. Activate runs the base activation and then
 * plays the beam media. ActivateRemote plays only the media. The media draws along
 * ActivationDirection from ActivationPosition for CollisionLength, adds bursts at both ends, and
 * plays a sound along the ray. OnEnemyHit applies a flat Damage. Its hit direction comes from
 * where the beam's rectangle meets the target's bounding sphere. Clone builds a copy through the
 * private constructor.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using CydeTia.Gameplay.Input;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    /// <summary>
    /// Single-shot laser that fires once per press. It draws three layered lines plus bursts at
    /// both ends.
    /// </summary>
    public class RailGun : LaserAbility
    {
        /// <summary>
        /// This field is static and public, so every RailGun shares it. It colours only the two end
        /// bursts, while the lines use the owner's faction tint.
        /// </summary>
        public static Color Tint = new Color(255, 127, 90, 255);

        /// <summary>
        /// The same amount is applied on every hit. The overlap found in OnEnemyHit changes only
        /// the hit direction, not this value.
        /// </summary>
        public float Damage;
        public RailGun(string name, AbilityType type, AbilityAlignment alignment, 
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float damage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Fires only on the press transition, not while the button is held.
            ActivationState = ButtonWrapperState.JustPressed;
            Damage = damage;
            // This marks the beam as a single-target line rather than an area effect.
            IsAEAbility = false;
        }

        /// <summary>
        /// Clone calls this constructor so the copy keeps the source's global cooldown and ID as
        /// well as its other settings.
        /// </summary>
        private RailGun(string name, AbilityType type, AbilityAlignment alignment,
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float damage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown,id)
        {
            Damage = damage;
        }

        public override void Activate()
        {
            base.Activate();
            DoActivateMedia();
            Entity owner = ClientManager.EByID[OwnerUID];
        }
        /// <summary>
        /// Remote clients skip base.Activate and ignore latency. They only play the beam media.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            DoActivateMedia();
        }

        private void DoActivateMedia()
        {
            Entity effOwner = ClientManager.EByID[OwnerUID];

            Color fadedTint = effOwner.Faction.BrightTint;
            // The outer lines use alpha 150. The inner core uses the full tint.
            fadedTint.A = 150;

            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width, 0.4f, fadedTint, LineDataManager.RailGun, GlobalCooldownMedium, 1.33f, 0, 1, true);
            // The solid core is 35% of the beam width. For example, a width of 10 gives a core 3.5
            // wide, drawn between the two faded outer lines.
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width*0.35f, 0.4f, effOwner.Faction.BrightTint, LineDataManager.Solid, 1, 1, 1, true);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width, 0.4f, fadedTint, LineDataManager.SineForward, 1.5f, 1.33f, 1f, true);

            // The muzzle burst has no direction. The impact burst below is given
            // ActivationDirection by ref, so it is oriented along the beam.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit, Tint, Width * 2, 1.0f, 1, 1.0f);
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit, Tint, Width * 2, 1.0f, 1, 1.0f);

            // The last argument scales the burst by the fraction of maximum length the beam
            // reached. For example, a beam stopped at 300 of 600 gives 0.5.
            ParticleCreator.Burst(ActivationPosition, new Vector2(ActivationDirection.X * CollisionLength, ActivationDirection.Y * CollisionLength), BurstDataManager.L_RostrumKillLaser, effOwner.Faction.BrightTint, Width * 0.7f, 1, 0, CollisionLength / Length);

            // The sound is placed on the ray from the owner's current position to the collision
            // point.
            AudioManager.PlaySoundOnRay(SBType.Shot, "sniperShot", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint, 1.0f);
        }


        public override void OnEnemyHit(ushort entityUID)
        {
            Entity effOwner = ClientManager.EByID[OwnerUID];
            Entity hit = ClientManager.EByID[entityUID];
            // The hit direction points from the target to the spot at effectiveOverlap along the
            // beam from its origin.
            float effectiveOverlap = MathUtil.RectangleRayCirlceIntersection(new RectangleRay(ref ActivationPosition, ref ActivationDirection, Length, Width), hit.BoundingSphere);
            // The owner's shot counts as the source, and the offset vector sets where the hit
            // lands relative to the target's centre.
            hit.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition + ActivationDirection * effectiveOverlap - hit.Position2D);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // AI pilots weight this ability at 2.25× the base laser score.
            return base.ShouldActivateUniqueLogic(ai) * 2.25f;
        }


        public override Ability Clone()
        {
            // GlobalCooldown and ID are passed through, so the clone has the same identity and
            // shared cooldown as the template.
            return new RailGun(Name, Type, Alignment,Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles, Cooldown, EnergyCost, HeatCost,
                ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Damage);
        }
    }
}
