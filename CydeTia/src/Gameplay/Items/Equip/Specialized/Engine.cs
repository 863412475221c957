/*
 * Turns a set of engine numbers into equipment that a ship can mount. The constructor converts
 * thrust, top speed, angular thrust, heat and energy cost into five Max stat modifiers and puts
 * them ahead of any extra modifiers the caller passes. It stores one main exhaust emitter and one
 * turn emitter, each with its own particle scale, velocity and lifetime modifiers, and calls the
 * inherited RemoveZeroStatMods once everything is set. Equipping and unequipping each run the base
 * logic first and then hand the engine to the ship or take it back.
 */
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;

namespace CydeTia.Gameplay.Items.Equip.Specialized
{
    public class Engine : Equipment
    {
        /// <summary>
        /// Holds exactly one emitter after construction, the one passed in, with a list capacity of
        /// one.
        /// </summary>
        public List<Emitter> Emitters;
        public float ParticleScaleMod, ParticleVelocityMod, ParticleLifetimeMod;


        public Emitter TurnEmitter;
        public float TurnParticleScaleMod, TurnParticleVelocityMod, TurnParticleLifetimeMod;


        /// <summary>
        /// The base constructor receives 5 + n modifiers, the five engine stats first and then the
        /// n from statModifiers in their given order. For example, two extra modifiers give an
        /// array of seven, with EngineThrust at index 0.
        /// </summary>
        public Engine(string name, EquipType equipSlot, float potency, byte size, Ability ability,
            Emitter emitter, float particleScaleMod, float particleVelocityMod, float particleLifetimeMod, 
            Emitter turnEmitter, float turnParticleScaleMod, float turnParticleVelocityMod, float turnParticleLifetimeMod,
            float thrust, float topSpeedAdjust, float angularThrust, float heatGeneration, float energyCost, params StatModifier[] statModifiers)
            : base(name, equipSlot, potency, size, ability, true,
                  new StatModifier[] { new StatModifier(StatType.EngineThrust, SubStatType.Max, thrust),
                  new StatModifier(StatType.Speed, SubStatType.Max, topSpeedAdjust), new StatModifier(StatType.RotationSpeed, SubStatType.Max, angularThrust),
                  new StatModifier(StatType.EngineHeat, SubStatType.Max, heatGeneration), new StatModifier(StatType.EngineEnergy, SubStatType.Max, energyCost) }.Concat(statModifiers).ToArray())
        {
            Emitters = new List<Emitter>(1); Emitters.Add(emitter);
            this.ParticleScaleMod = particleScaleMod; this.ParticleVelocityMod = particleVelocityMod; this.ParticleLifetimeMod = particleLifetimeMod;
            this.TurnEmitter = turnEmitter;
            this.TurnParticleScaleMod = turnParticleScaleMod; this.TurnParticleVelocityMod = turnParticleVelocityMod; this.TurnParticleLifetimeMod = turnParticleLifetimeMod;

            // Runs last, so it sees the full combined modifier array that was passed to the base
            // constructor.
            RemoveZeroStatMods();
        }

        public override void DoEquipLogic(Ship ship)
        {
            base.DoEquipLogic(ship);
            
            // Base equip logic runs before the ship records this engine.
            ship.EquipEngine(this);
        }

        public override void DoUnequipLogic(Ship ship)
        {
            base.DoUnequipLogic(ship);

            // UnEquipEngine takes no argument, so the ship drops whatever engine it currently
            // holds after the base unequip logic has run.
            ship.UnEquipEngine();
        }

    }
}
