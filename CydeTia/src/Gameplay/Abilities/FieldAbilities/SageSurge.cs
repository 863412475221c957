/*
 * Grants the owner a timed sage surge plus a surge resist buff, then vents all heat, refills
 * energy and calls PayloadAdjust(1f). Activate runs the shared effect and then base activation,
 * while ActivateRemote runs only the shared effect. An AI scoring method rates the ability higher
 * as energy drains and heat builds.
 */
using System;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class SageSurge : Ability
    {
        public const float ResistMultiplier = 0.5f;
        public float Duration;

        /// <summary>
        /// Only this public constructor sets IsSageAbility; the protected one used by Clone also
        /// takes the global cooldown and ID.
        /// </summary>
        public SageSurge(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsSageAbility = true;
            Duration = duration;
        }
        protected SageSurge(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, float duration, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
        }
        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            // Both buffs last Duration minus EstimatedLatency, so Duration 6 with 0.1 seconds of
            // latency gives 5.9 seconds.
            float effectiveDuration = Duration - EstimatedLatency;

            // BeginPackage and EndPackage enclose the two Apply calls so that both buffs are
            // applied together as one group.
            BuffManager.BeginPackage();
            BuffManager.E_SageSurge.Apply(OwnerUID, OwnerUID, effectiveDuration);
            BuffManager.E_SurgeResist.Apply(OwnerUID, OwnerUID, effectiveDuration);
            BuffManager.EndPackage();

            Entities.Entity entity = ClientManager.EByID[OwnerUID];
            entity.Statistics.Heat.Current = entity.Statistics.Heat.Min;
            // Because it takes the larger of current and maximum, energy ends at no less than its
            // maximum, which refills it from any level.
            entity.Statistics.Energy.Current = Math.Max(entity.Statistics.Energy.Current, entity.Statistics.Energy.Max);
            entity.PayloadAdjust(1f);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Squares of the inverse energy ratio and the heat ratio are added, e.g. empty energy
            // (1) and half heat (0.5) score 1 + 0.25 = 1.25.
            return ai.Statistics.Energy.InverseCurrentRatio * ai.Statistics.Energy.InverseCurrentRatio + ai.Statistics.Heat.CurrentRatio * ai.Statistics.Heat.CurrentRatio;
        }
        public override Ability Clone()
        {
            return new SageSurge(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Duration, ID);
        }
    }
}
