/*
 * Restores a chosen stat on the owner at a rate that climbs with its speed, from MinRegen when
 * still to MaxRegen at the speed cap. Each local update turns speed into a 0–1 ratio, shapes it
 * with a cubic spline interpolant, and applies the lerped amount to the stat. GetDescription turns
 * the stored per-frame values back into per-second figures for display.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class SpeedBasedStatRegen : Ability
    {
        /// <summary>
        /// The reciprocal of the speed cap is stored so each update multiplies instead of divides.
        /// </summary>
        public float MaxSpeedClampReciprocal;
        public float MinRegen, MaxRegen;
        public StatType Stat;
        public bool PreventCriticalState;

        public SpeedBasedStatRegen(string name, AbilityAlignment alignment, StatType stat, float minRegenCapacityEquivalance,
            float maxRegenCapacityEquivalance, float maxSpeedClamp, bool preventCriticalState = true)
            : base(name, AbilityType.Passive_SpeedBasedStatRegen, alignment, 0f, 0f, 0f, 0f, 0f, 0)
        {
            this.Stat = stat;
            // This constructor keeps the capacity equivalents as given; only the protected
            // constructor converts them with StatPerCapacity.
            this.MinRegen = minRegenCapacityEquivalance;
            this.MaxRegen = maxRegenCapacityEquivalance;
            this.MaxSpeedClampReciprocal = 1f / maxSpeedClamp;
            this.PreventCriticalState = preventCriticalState;
        }

        protected SpeedBasedStatRegen(string name, AbilityAlignment alignment, ushort id, StatType stat,
            float minRegenCapacityEquivalance, float maxRegenCapacityEquivalance, float maxSpeedClampReciprocal, bool preventCriticalState)
            : base(name, AbilityType.Passive_SpeedBasedStatRegen, alignment, 0f, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            this.Stat = stat;

            // A stat with a Regen entry uses it; any other stat falls back to its AbsoluteRegen
            // entry.
            if (EquipmentManager.StatPerCapacity[Stat].Keys.Contains(SubStatType.Regen))
            {
                MinRegen = EquipmentManager.StatPerCapacity[Stat][SubStatType.Regen] * minRegenCapacityEquivalance;
                MaxRegen = EquipmentManager.StatPerCapacity[Stat][SubStatType.Regen] * maxRegenCapacityEquivalance;
            }
            else
            {
                MinRegen = EquipmentManager.StatPerCapacity[Stat][SubStatType.AbsoluteRegen] * minRegenCapacityEquivalance;
                MaxRegen = EquipmentManager.StatPerCapacity[Stat][SubStatType.AbsoluteRegen] * maxRegenCapacityEquivalance;
            }

            // The value taken here is already a reciprocal, unlike the public constructor's
            // maxSpeedClamp.
            this.MaxSpeedClampReciprocal = maxSpeedClampReciprocal;
            this.PreventCriticalState = preventCriticalState;
        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // Regen is applied only while the owner is live.
            if (owner.Live == 1)
            {
                // With a cap of 10 and a velocity of 5, the ratio is 0.5; any speed at or above
                // the cap gives 1.
                float speed = Math.Min(owner.VelocityMagnitude * MaxSpeedClampReciprocal, 1f);
                // TimeSmoothMultiplier scales the per-update amount by the frame timing.
                float regen = MathHelper.Lerp(MinRegen, MaxRegen, MathUtil.CubicSplineInterpolant(speed)) * ClientManager.TimeSmoothMultiplier;
                // PreventCriticalState is passed through with the amount.
                owner.SmartEffectStatistic(this, Stat, regen, OwnerUID, PreventCriticalState);
            }

            base.UpdateLocalAbilityLogic();
        }


        public override Ability Clone()
        {
            return new SpeedBasedStatRegen(Name, Alignment, ID, Stat, MinRegen, MaxRegen, MaxSpeedClampReciprocal, PreventCriticalState);
        }

        public string GetDescription()
        {
            return "Gain [" + Stat + "] regen based on your speed. " +
                "From [" + GetRegenAmount(MinRegen) + " p/s]" +
                " to [" + GetRegenAmount(MaxRegen) + " p/s] when traveling between [0 m/s]" +
                " and [" + GetSpeedAmount(1f / MaxSpeedClampReciprocal) + " m/s] respectively.";
        }

        private float GetRegenAmount(float input)
        {
            SubStatType regenType = EquipmentManager.StatPerCapacity[Stat].Keys.Contains(SubStatType.Regen) ? SubStatType.Regen : SubStatType.AbsoluteRegen;
            // Multiplies by the stat's regen rate per capacity and by 60 to give the per-second
            // figure, rounded to 0.01.
            return (input * EquipmentManager.StatPerCapacity[Stat][regenType] * 60f).RoundToNearestMultipleOf(0.01f);
        }

        private float GetSpeedAmount(float input)
        {
            // A cap of 5 per frame shows as 300 m/s.
            return (input * 60f).RoundToNearestMultipleOf(1f);
        }

    }
}
