/*
 * Describes an equippable afterburner: an Equipment item that carries four stat modifiers
 * (afterburner thrust, top speed, afterburner energy and afterburner heat, each on the Max
 * sub-stat) and the particle emitters with their scale, velocity and lifetime multipliers.
 * Equipping passes this whole instance to the ship's EquipAfterburner, and unequipping calls the
 * ship's UnEquipAfterburner.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;

namespace CydeTia.Gameplay.Items.Equip.Specialized
{
    public class Afterburner : Equipment
    {
        #region Attributes
        public Emitter[] Emitters;
        public float ParticleScaleMod, ParticleVelocityMod, ParticleLifetimeMod;
        #endregion

        /// <summary>
        /// The stat arguments go to the base constructor in the order thrust, speed, energy, heat.
        /// Their order differs from the parameter list, so heatGeneration and energyCost swap
        /// places.
        /// </summary>
        public Afterburner(byte size, float particleScaleMod, float particleVelocityMod, float particleLifetimeMod, float thrust, float topSpeedAdjust, float heatGeneration, float energyCost, params Emitter[] emitters)
            : base("", EquipType.Null, 1f, size, null, false, new StatModifier(StatType.AfterburnerThrust, SubStatType.Max, thrust), new StatModifier(StatType.Speed, SubStatType.Max, topSpeedAdjust), new StatModifier(StatType.AfterburnerEnergy, SubStatType.Max, energyCost), new StatModifier(StatType.AfterburnerHeat, SubStatType.Max, heatGeneration))
        {
            ParticleScaleMod = particleScaleMod;
            ParticleVelocityMod = particleVelocityMod;
            ParticleLifetimeMod = particleLifetimeMod;
            Emitters = emitters;
            RemoveZeroStatMods();
        }

        public override void DoEquipLogic(Ship ship)
        {
            ship.EquipAfterburner(this);
        }

        public override void DoUnequipLogic(Ship ship)
        {
            ship.UnEquipAfterburner();
        }
    }
}
