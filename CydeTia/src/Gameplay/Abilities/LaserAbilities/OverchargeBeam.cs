/*
 * Implements a laser ability that can fire only while its owner is overpowered. A local Activate
 * runs the inherited laser logic and then the beam and impact visuals and sound. ActivateRemote
 * plays only those visuals and the sound. Each enemy hit takes Damage and receives an energy
 * effect of twice the ability's energy cost.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.Cameras;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class OverchargeBeam : LaserAbility
    {
        /// <summary>
        /// Shared colour for every instance's beam lines and bursts.
        /// </summary>
        public static Color Tint = new Color(200, 255, 255, 200);

        /// <summary>
        /// Multiplier on EnergyCost for the energy effect applied in OnEnemyHit.
        /// </summary>
        public const float EnergyGainRatio = 2;
        public float Damage;
        public OverchargeBeam(string name, AbilityType type, AbilityAlignment alignment,
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float damage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            ActivationState = ButtonWrapperState.Pressed;
            Damage = damage;
        }
        /// <summary>
        /// Private, and called by Clone to keep GlobalCooldown and ID.
        /// </summary>
        private OverchargeBeam(string name, AbilityType type, AbilityAlignment alignment,
            float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id,
            float damage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
            globalCooldown, id)
        {
            Damage = damage;
        }

        public override bool UniqueCanActivate()
        {
            Entity e = ClientManager.EByID[OwnerUID];
            // An overpowered owner passes at once; otherwise the call returns false.
            if (e.Overpowered) return true;

            // The error message is gated by CanAddErrorMessage. Its delegate reports the owner's
            // current energy fraction; 45 of 100 gives 0.45.
            if (CanAddErrorMessage())
                AddErrorMessage(ErrorMessage.AbilityMustBeOvercharged, delegate { return e.Statistics.Energy.Current / e.Statistics.Energy.Max; });

            return false;
        }
        public override void Activate()
        {
            // Media runs after base.Activate, so the drawing uses the activation and collision
            // values as they stand after that call.
            base.Activate();

            DoActivateMedia();
        }
        public override void ActivateRemote(float latency)
        {
            // The remote path calls no base activation and only shows the beam and sound.
            DoActivateMedia();
        }
        private void DoActivateMedia()
        {
            // Two electrical lines from ActivationPosition over CollisionLength: one is Width ×
            // GlobalCooldownMedium wide and the other Width wide.
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width * GlobalCooldownMedium,
                0.25f, Tint, LineDataManager.BebopBeamElectrical, 1, 1, 1, true, 0);
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width,
                0.25f, Tint, LineDataManager.BebopBeamElectrical2, 1, 1, 1, true, 0);

            // Bursts at the origin and at CollisionPoint, the second aimed along the beam.
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit, Tint,
                Width * 2, 1, 1, 1, false);
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit, Tint,
                Width * 2, 1, 1, 1, false);

            // The shot sound follows the ray from the owner's current position to CollisionPoint.
            AudioManager.PlaySoundOnRay(SBType.Shot, "overloadLaser", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint);
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];

            // The direction vector points from the hit entity back to ActivationPosition.
            e.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - ClientManager.EByID[entityUID].Position2D, true);
            // EnergyCost 30 gives an energy effect of 60 on the hit entity, with OwnerUID as the
            // source.
            e.EffectStatistic(Items.StatType.Energy, EnergyCost * EnergyGainRatio, OwnerUID, false);
        }
        public override Ability Clone()
        {
            return new OverchargeBeam(Name, Type, Alignment, Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Damage);
        }
    }
}
