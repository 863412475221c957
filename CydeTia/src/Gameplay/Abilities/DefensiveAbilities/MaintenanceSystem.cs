/*
 * Provides an emergency repair that is allowed only when hull is at or below 75 percent.
 * Activation restores hull to its absolute maximum and, in return, disables the owner and applies
 * a hard effect for the latency-adjusted duration, shown by a particle emitter of crosses. Local
 * and remote activation share one routine, and only the local path also calls the base Activate.
 * AI ships score the ability by missing hull, and only when no enemy is within a set radius.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class MaintenanceSystem : Ability
    {
        //constants
        public const float HullRatioThreshold = 0.75f;

        //fields
        public float Duration;

        //constructor
        public MaintenanceSystem(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float duration) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
        }
        protected MaintenanceSystem(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
        }

        //behavior
        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            if (owner.Statistics.Hull.CurrentRatio <= HullRatioThreshold)
                return true;
            else
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityHullMustBeBelowCertainThreshold, null, MathUtil.GetLerpAmount(1.0f, HullRatioThreshold, owner.Statistics.Hull.CurrentRatio));
                return false;
            }
        }
        public override void Activate()
        {
            CommonActivate();
            // Local activation applies the effects before base.Activate, while the remote path
            // skips base.ActivateRemote altogether.
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            //logic
            owner.EffectStatistic(StatType.Hull, owner.Statistics.Hull.AbsoluteMax - owner.Statistics.Hull.Current, OwnerUID, false);
            // Both self-debuffs are shortened by the estimated latency, so they end when the
            // remote copies do.
            float effectiveDuration = Duration - EstimatedLatency;
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, effectiveDuration, 0.0f, 0.0f);
            BuffManager.F_Hard.Apply(OwnerUID, OwnerUID, effectiveDuration, 0.0f, 0.0f);

            
            //sound fx
            AudioManager.PlaySmartSound3D(SBType.Ability, "hullRepair", owner, 1.0f);

            //visuals
            TempEmitter temp = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, effectiveDuration,
                TempEmitterDataManager.PowerUp, PowerUps.PowerUp.InteractableTint, owner, owner.BoundingSphere.Radius * MathUtil.SqrtTwo, MathUtil.OneOverRootTwo);
            temp.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["cross"];
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            //update logic
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 1250.0f, true, true);

            //prioritization
            if (HitEnemyEntityUIDs.Count == 0)
                return ai.Statistics.Hull.InverseCurrentRatio;
            else
            {
                // The list is cleared only when it holds enemies, and the AI does not use the
                // ability while those enemies are near, because the ability disables its own user.
                ClearHitLists();
                return 0.0f;
            }
        }
        public override Ability Clone()
        {
            return new MaintenanceSystem(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }
    }
}
