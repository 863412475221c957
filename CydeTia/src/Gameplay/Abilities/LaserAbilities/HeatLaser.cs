/*
 * A laser ability whose hit damage grows with how hot the target already is, and which then adds
 * heat to that target. A local activation runs the base laser activation and then the beam,
 * particle and sound effects, while a remote activation only replays those effects. Hits arrive
 * through OnEnemyHit, which reads the target's heat ratio, deals the scaled damage and only
 * afterwards raises the target's heat by Intensity. Clone copies every setting, including global
 * cooldown and ID, into a new instance through the private constructor.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Factions;

namespace CydeTia.Gameplay.Abilities.LaserAbilities {
    public class HeatLaser : LaserAbility {
        /// <summary>
        /// Applied after the heat-based interpolation, so the 0.5x to 2x range of Intensity becomes
        /// 0.4x to 1.6x.
        /// </summary>
        private const float DamageMultiplier = 0.8f;

        // overload the config properties so that we can use them properly
        public float Intensity; //is the heat
        /// <summary>
        /// Holds the damage of the most recent hit only; OnEnemyHit overwrites it on every hit.
        /// </summary>
        public float Damage;
        /// <summary>
        /// Both bounds are computed from intensity in the constructors, so changing Intensity
        /// afterwards does not move them.
        /// </summary>
        private float HalfDam;
        private float DoubleDam;

        /// <summary>
        /// Shared by every HeatLaser for its lines and particle bursts.
        /// </summary>
        private static Color Tint = new Color(255, 130, 80, 255);

        public HeatLaser(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float length,
            float width,
            int canHitMultipleTargets,
            int hitsEnemies,
            int hitsFriendlies,
            int hitsEnemyProjectiles,
            int hitsFriendlyProjectiles,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float intensity)

            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload) {

            Intensity = intensity;
            HalfDam = intensity * 0.5f;
            DoubleDam = intensity * 2f;

            // Makes the ability fire on the Pressed state of its input button.
            ActivationState = ButtonWrapperState.Pressed;

        }

        private HeatLaser(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float length,
            float width,
            int canHitMultipleTargets,
            int hitsEnemies,
            int hitsFriendlies,
            int hitsEnemyProjectiles,
            int hitsFriendlyProjectiles,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte maxPayload,
            float globalCooldown,
            float intensity,
            ushort id)

            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id) {


            Intensity = intensity;
            HalfDam = intensity * 0.5f;
            DoubleDam = intensity * 2f;

        }

        public override void Activate() {
            base.Activate();

            DoActivateMedia();

        }

        public override void ActivateRemote(float latency) {
            DoActivateMedia();

        }

        private void DoActivateMedia() {
            // All the visual stuffs
            LineBatch.AddLinesWidthGain(2, 0.5f, ActivationPosition, ActivationDirection, CollisionLength, Width, 0.2f, Tint, LineDataManager.Wave);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit, Tint, Width * 2, 1.0f, 1);
            // The first burst sits at the activation position with no direction; this one sits at
            // the collision point, aimed along the activation direction.
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit, Tint, Width * 2f, 1f, 1);
            // The sound plays along the ray from the owner's current position to the collision
            // point.
            AudioManager.PlaySoundOnRay(SBType.Shot, "heatLaser", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint);

        }

        public override void OnEnemyHit(ushort entityUID) {
            // Worked example with Intensity 10: at heat ratio 0.5, Lerp(5, 20, 0.5) = 12.5, and
            // 12.5 × 0.8 = 10 damage. At ratio 0 the damage is 4, and at ratio 1 it is 16.
            Damage = MathHelper.Lerp(HalfDam, DoubleDam, ClientManager.EByID[entityUID].Statistics.Heat.CurrentRatio) * DamageMultiplier;

            ClientManager.EByID[entityUID].DealDirectDamage(this, Damage, OwnerUID, CollisionPoint - ClientManager.EByID[entityUID].Position2D);
            // Heat is added after the damage, so the damage uses the target's heat from before
            // this hit.
            ClientManager.EByID[entityUID].EffectStatistic(StatType.Heat, Intensity, OwnerUID, false);

        }

        /// <summary>
        /// Goes through the private constructor so GlobalCooldown and ID carry over to the copy.
        /// </summary>
        public override Ability Clone() {
            return new HeatLaser(Name,
                Type,
                Alignment, 
                Length, 
                Width, 
                CanHitMultipleTargets,
                HitsEnemies,
                HitsFriendlies,
                HitsEnemyProjectiles,
                HitsFriendlyProjectiles,
                Cooldown, 
                EnergyCost, 
                HeatCost,
                ShieldCost,
                HullCost,
                MaxPayload,
                GlobalCooldown,
                Intensity,
                ID);

        }

    }

}
