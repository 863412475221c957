/*
 * Implements a sapping laser. On activation it draws an electrical beam with bursts and a sound.
 * On each enemy hit it deals damage that scales with the target's energy and moves energy from the
 * target to the owner. Activate runs the base activation and then these effects, while
 * ActivateRemote replays only the effects. The AI score favours firing when the target holds
 * energy and the AI does not.
 */
using System;
using CydeTia.Gameplay.Abilities;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Audio;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class SappingBeam : LaserAbility
    {
        /// <summary>
        /// Damage bounds. OnEnemyHit interpolates between them by the target's current energy
        /// ratio, so a full target takes MaxDamage and an empty one takes MinDamage.
        /// </summary>
        public float MinDamage;
        public float MaxDamage;

        /// <summary>
        /// Multipliers on EnergyCost. The target's energy changes by −1× the cost and the owner's
        /// by 1.5× the cost, so with EnergyCost 20 the target loses 20 and the owner gains 30.
        /// </summary>
        public const float EnergyGainRatio = 1.5f;
        public const float EnergyDrainRatio = -1;
        /// <summary>
        /// Static, so every instance shares this colour for the activation line and both bursts.
        /// </summary>
        public static Color Tint = new Color(160, 220, 255, 200);

        public SappingBeam(String name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets,
            int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, 
            float minDamage, float maxDamage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, 
            hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            ActivationState = ButtonWrapperState.Pressed;

            MinDamage = minDamage;
            MaxDamage = maxDamage;
        }

        /// <summary>
        /// Used by Clone, and it also takes the global cooldown and id so the copy keeps them.
        /// </summary>
        SappingBeam(String name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets,
            int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, 
            float minDamage, float maxDamage)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, 
            hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            MinDamage = minDamage;
            MaxDamage = maxDamage;
        }

        public override void Activate()
        {
            base.Activate();

            DoActivateMedia();
        }

        public override void ActivateRemote(float latency)
        {
            DoActivateMedia();
        }

        void DoActivateMedia()
        {
            // The line runs CollisionLength from the muzzle, so it ends where the collision test
            // stopped, and the bursts mark both the muzzle and CollisionPoint.
            LineBatch.AddDirLine(ActivationPosition, ActivationDirection, CollisionLength, Width, .25f, Tint, LineDataManager.Electrical, EnergyGainRatio);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_LaserHit, Tint, Width * 2);
            ParticleCreator.Burst(ref CollisionPoint, ref ActivationDirection, BurstDataManager.E_LaserHit, Tint, Width * 2);
            AudioManager.PlaySoundOnRay(SBType.Shot, "sappingLaser", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The second line starts at the beam's far end and points back toward the owner, in a
            // colour different from Tint.
            LineBatch.AddDirLine(ActivationPosition + ActivationDirection * CollisionLength, -ActivationDirection, CollisionLength, Width, .25f, new Color(255, 150, 255, 255), LineDataManager.Electrical);

            Entity ihit = ClientManager.EByID[entityUID];
            // For example, MinDamage 10, MaxDamage 30 and a target energy ratio of 0.25 give 15.
            // The offset passed runs from the target's position to the collision point.
            ihit.DealDirectDamage(this, MathHelper.Lerp(MinDamage,MaxDamage,ihit.Statistics.Energy.CurrentRatio), OwnerUID, CollisionPoint - ClientManager.EByID[entityUID].Position2D,true);
            ihit.EffectStatistic(StatType.Energy, EnergyCost * EnergyDrainRatio, OwnerUID, false);
            (ClientManager.EByID[OwnerUID] as Entity).EffectStatistic(StatType.Energy, EnergyCost * EnergyGainRatio, OwnerUID, true);
            AudioManager.PlaySoundOnRay(SBType.Shot, "sapLaserTransfer", ClientManager.EByID[OwnerUID].Position2D, CollisionPoint);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // With no target (UID 0) the score is 0.
            if (ai.TargetUID != 0)
            {
                Entity e = ClientManager.EByID[ai.TargetUID];
                // For ratios in [0,1], each factor lies between 0.45 and 1.45. A full target with
                // an AI InverseCurrentRatio of 1 gives about 1.45 × 1.45 = 2.10, and the opposite
                // case gives about 0.20. The square roots lift low ratios, so 0.25 becomes 0.5.
                return base.ShouldActivateUniqueLogic(ai) * ((float)System.Math.Sqrt(e.Statistics.Energy.CurrentRatio) + .45f) * ((float)System.Math.Sqrt(ai.Statistics.Energy.InverseCurrentRatio) + .45f);
            }
            return 0;
        }

        public override Ability Clone()
        {
            // Copies every setting, GlobalCooldown and ID included, through the private
            // constructor.
            return new SappingBeam(Name, Type, Alignment, Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MinDamage, MaxDamage);
        }
    }
}
