/*
 * Equipment whose two stat modifiers set the Max of the space brake friction and heat stats.
 * Equipping registers it with the ship and derives AppliedFriction from Friction and the ship's
 * mass, and unequipping only detaches it from the ship.
 */
using System;
using System.Collections.Generic;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Util;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Items.Equip.Specialized
{
    public class SpaceBrake : Equipment
    {
        

        /// <summary>
        /// The emitters that are emitted from the rear of the ship to represent thrusters.
        /// </summary>
        public List<Emitter> Emitters;

        /// <summary>
        /// Applied friction.
        /// </summary>
        public float Friction;

        /// <summary>
        /// The friction that has been currently applied.
        /// </summary>
        public float AppliedFriction;

        /// <summary>
        /// RemoveZeroStatMods runs after the base constructor has already received both modifiers.
        /// </summary>
        public SpaceBrake(byte size, Emitter emitter, float friction, float heatGeneration)
            : base(String.Empty, EquipType.Null, 1f, size, null, false, new StatModifier(StatType.SpaceBrakeFriction, SubStatType.Max, friction), new StatModifier(StatType.SpaceBrakeHeat, SubStatType.Max, heatGeneration))
        {
            Emitters = new List<Emitter>(1);
            Emitters.Add(emitter);
            Friction = friction;

            RemoveZeroStatMods();
        }

        public override void DoEquipLogic(Ship ship)
        {
            ship.EquipSpaceBrake(this);
            // The inner term reduces to Friction, giving 1 - Friction * 10 / max mass: Friction
            // 0.5 with max mass 100 gives 0.95, and heavier ships land nearer 1.
            AppliedFriction = 1f - ((1 - (1 - Friction)) * ship.Statistics.Mass.MaxReciprocal * 10f);
        }

        public override void DoUnequipLogic(Ship ship)
        {
            ship.UnEquipSpaceBrake();
        }
    }
}
