/*
 * Makes a cone ability that passes a negative stealth amount to each enemy for which OnEnemyHit is
 * called. The public constructor negates the given amount. Clone sends the stored, already
 * negative value through the private constructor, which keeps its sign. The AI check allows
 * activation only against a target in stealth, then falls back to the base cone-distance chance.
 */
using System;

using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    /// <summary>
    /// Cone that lowers the stealth of enemies it hits on every tick.
    /// </summary>
    public class StealthScanner : ConeAbility
    {
        public float StealthDetectPerTick;

        public StealthScanner(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, PersistentCone cone,
            string coneSound, float stealthDetectPerTick)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, coneSound, cone)
        {
            // The amount is stored negated, so a given 5 makes OnEnemyHit pass -5 to
            // AdjustStealthAmounts.
            StealthDetectPerTick = -stealthDetectPerTick;
        }

        private StealthScanner(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, PersistentCone cone, ushort id, string coneSound, float stealthDetectPerTick)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
            globalCooldown, coneSound, cone, id)
        {
            // This constructor does not negate, because Clone already passes the stored negative
            // value. Negating again would flip it back to positive.
            StealthDetectPerTick = stealthDetectPerTick;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            ClientManager.EByID[entityUID].AdjustStealthAmounts(StealthDetectPerTick);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The AI never uses it unless its target is in stealth.
            if (ai.TargetUID == 0 || ClientManager.EByID[ai.TargetUID].InStealth <= 0)
            {
                return 0;
            }
            return base.ShouldActivateUniqueLogic(ai);
        }

        public override Ability Clone()
        {
            // The base constructor clones this Cone and registers the copy, so the clone does not
            // share the cone.
            return new StealthScanner(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost,
                HullCost, MaxPayload, GlobalCooldown, Cone, ID, ConeSoundCueName, StealthDetectPerTick);
        }
    }
}
