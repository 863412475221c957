/*
 * A beam ability that deals a fixed Damage to each enemy reported through OnEnemyHit, and shows a
 * beam line, impact bursts and a shot sound when fired. Local activation runs base activation and
 * then the media. Remote activation only plays the media. The media reads the activation position,
 * direction, collision length and collision point held by the laser base. AI scoring scales the
 * base score up sharply within a second of the last activation and damps it by 0.85 otherwise.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Audio;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Factions;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class MercurialBeam : LaserAbility
    {
       
        public float Damage;
        public MercurialBeam(string name, AbilityType type, AbilityAlignment alignment, 
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float damage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Only this constructor sets the activation button state; the private constructor
            // leaves it to the base.
            ActivationState = ButtonWrapperState.Pressed;
            Damage = damage;
        }

        /// <summary>
        /// Used by Clone so the copy keeps GlobalCooldown and ID alongside the public settings.
        /// </summary>
        private MercurialBeam(string name, AbilityType type, AbilityAlignment alignment, 
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float damage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Damage = damage;
        }

        public override void Activate()
        {
            // Base activation runs first, and the media then reads ActivationPosition,
            // ActivationDirection, CollisionLength and CollisionPoint.
            base.Activate();
            DoActivateMedia();
        }
        public override void ActivateRemote(float latency)
        {
            DoActivateMedia();
        }

        private void DoActivateMedia()
        {
            Entity effOwner = ClientManager.EByID[OwnerUID];

            // The line is drawn for CollisionLength rather than Length, so the visible beam stops
            // where it collided.
            LineBatch.AddLinesWidthGain(2, 0.5f, ActivationPosition, ActivationDirection, CollisionLength, Width, 0.15f, effOwner.Faction.BrightTint, LineDataManager.Solid, 1, 1, 1, true);

            // One burst at the muzzle with no direction and one at the collision point along the
            // beam direction, both sized at twice the beam width.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit, effOwner.Faction.BrightTint, Width * 2, 1.0f, 1, 1.0f);
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit, effOwner.Faction.BrightTint, Width * 2, 1.0f, 1, 1.0f);

            // The sound is placed along the ray from the owner's current position to the collision
            // point.
            AudioManager.PlaySoundOnRay(SBType.Shot, "pewLow", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint, 1.0f);
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity hit = ClientManager.EByID[entityUID];
            // The offset from the target's centre to CollisionPoint goes along with the damage as
            // the hit direction.
            hit.DealDirectDamage(this, Damage, OwnerUID, CollisionPoint - hit.Position2D);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float timeElapsed = ClientManager.TotalElapsedGameTimeSeconds - ActivationTime;
            // Within the first second the base score is divided by the elapsed time, e.g. 0.25 s
            // gives four times the base score. The strict bounds also keep a zero elapsed time
            // from being divided by. Any other time, including zero or negative, takes the 0.85
            // damping.
            if (timeElapsed < 1 && timeElapsed > 0)
            {
                return base.ShouldActivateUniqueLogic(ai) / timeElapsed;
            }

            return base.ShouldActivateUniqueLogic(ai) * 0.85f;

        }
        public override Ability Clone()
        {
            return new MercurialBeam(Name, Type, Alignment, Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles, Cooldown, EnergyCost, HeatCost,
                ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Damage);
        }
    }
}
