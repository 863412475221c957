/*
 * Applies a heat-dispersal buff to the owner, aimed at the owner, for a set duration, and ends
 * that buff early once the owner's heat ratio reaches zero. Local activation applies the buff for
 * the full Duration and then runs base activation. Remote activation applies it for Duration minus
 * EstimatedLatency. Both per-frame update paths run the same early-end check on the stored buff
 * reference. Moving the ability to a new owner copies that reference across. AI scoring rises with
 * the owner's current heat ratio.
 */
using System;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class DisperseHeat : Ability
    {
        public float Duration;

        /// <summary>
        /// The buff applied by the last activation, kept so the update methods can cut it short;
        /// null means nothing is being tracked.
        /// </summary>
        Buff Buff;

        public DisperseHeat(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
        }

        protected DisperseHeat(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,float globalCooldown, float duration, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
        }

        public override void Activate()
        {
            Buff = BuffManager.S_DisperseHeat.Apply(OwnerUID, OwnerUID, Duration, 0, 0);
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            // The remote copy is shortened by EstimatedLatency, e.g. Duration 5 with 0.2 estimated
            // gives 4.8 seconds.
            Buff = BuffManager.S_DisperseHeat.Apply(OwnerUID, OwnerUID, Duration - EstimatedLatency, 0, 0);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Heat must be exactly zero. Zeroing DurationLeft lets the buff expire, and nulling
            // the field keeps later frames from touching it again.
            if (Buff != null && ClientManager.EByID[OwnerUID].Statistics.Heat.CurrentRatio == 0)
            {
                Buff.DurationLeft = 0;
                Buff = null;
            }
            base.UpdateLocalAbilityLogic();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            if (Buff != null && ClientManager.EByID[OwnerUID].Statistics.Heat.CurrentRatio == 0)
            {
                Buff.DurationLeft = 0;
                Buff = null;
            }
            base.UpdateRemoteAbilityLogic();
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The heat ratio is raised to PilotingSquared*12, so partial heat scores low for
            // skilled pilots: ratio 0.5 with PilotingSquared 0.25 gives 0.5^3 = 0.125.
            return (float)Math.Pow(ai.Statistics.Heat.CurrentRatio, ai.PilotingSquared * 12);
        }

        public override Ability Clone()
        {
            // Uses the protected constructor so the copy keeps GlobalCooldown and ID.
            return new DisperseHeat(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Duration,ID);
        }


        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            DisperseHeat originalDisperseHeat = originalAbility as DisperseHeat;
            // Carries the tracked buff over so the new instance can still end it early.
            Buff = originalDisperseHeat.Buff;
        }
    }
}
