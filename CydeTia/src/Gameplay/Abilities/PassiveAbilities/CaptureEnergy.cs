/*
 * Restores energy to the owner when the owner kills a ranked enemy. OnDeath is registered on the
 * global death event in the protected constructor and removed in Dispose. It checks that the
 * local, live owner killed a hostile manned ship or structure of rank above zero, puts the victim
 * into HitEnemyEntityUIDs, calls TryActivate and clears the list. Activation runs the hit logic
 * and sends the list in the hit packet. OnEnemyHit then grants energy scaled by the victim's rank,
 * capped at the missing energy, plus a minor energy regeneration buff.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    using System;
    using Audio;
    using Buffs;
    using EventSystem;
    using Gameplay.Entities;
    using Gameplay.Items;
    using Graphics.ThreeDimensional.LineSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Gameplay.Entities;

    public class CaptureEnergy : Ability
    {
        public float ReloadRatioPerRank;

        public CaptureEnergy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float reloadRatioPerRank)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            ReloadRatioPerRank = reloadRatioPerRank;
        }
        protected CaptureEnergy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float reloadRatioPerRank)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            ReloadRatioPerRank = reloadRatioPerRank;

            DoActivationCostLogic = false;

            // Only instances built here listen for deaths, and that includes every Clone; Dispose
            // must run to unhook the handler.
            EventManager.OnDeath += OnDeath;
        }

        public override void Activate()
        {
            DoLocalHitLogic();

            base.Activate();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity enemy = ClientManager.EByID[entityUID];
            byte rank = enemy.GetRank();

            AudioManager.PlaySmartSound3D(SBType.Ability, "captureEnergy", owner, 1f);
            LineBatch.AddAttachedLine(owner, enemy, 2.5f * rank, 1f, new Microsoft.Xna.Framework.Color(120, 225, 255, 255), LineDataManager.ElectricFlail, -1f, 1f, 1, 6f, true, 0f);

            // The gain is a fraction of max energy per rank, capped at the energy missing.
            // Example: Max 200, rank 2 and ReloadRatioPerRank 0.05 give 20. With Current at 190
            // the cap is 10, so 10 is added. If Current is above Max, the cap is 0.
            float current = owner.Statistics.Energy.Max * rank * ReloadRatioPerRank;
            current = Math.Min(current, Math.Max(0f, (owner.Statistics.Energy.Max - owner.Statistics.Energy.Current)));
            owner.EffectStatistic(StatType.Energy, current, OwnerUID, false);

            // The victim's rank is passed to the buff, with the owner as both source and target.
            BuffManager.S_MinorEnergyRegen.Apply(OwnerUID, OwnerUID, rank, 0f, 0f);
        }

        public override void WriteUniqueActivationData()
        {
            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            ReadHitPacket();
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // killer is dereferenced before any other check, so the event must supply a non-null
            // killer. The IsLocal check means only the owner's own client triggers the activation.
            if (killer.UID == OwnerUID && killer.EntityIsEnemySmart(dead) && dead.MannedOrStructure() && dead.GetRank() > 0 && killer.Live == 1 && killer.IsLocal == 1)
            {
                this.HitEnemyEntityUIDs.Add(dead.UID);
                TryActivate(false);

                // Cleared after TryActivate so the victim does not stay in the list for the next
                // kill.
                ClearHitLists();
            }

            return false;
        }

        public override Ability Clone()
        {
            return new CaptureEnergy(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, ReloadRatioPerRank);
        }
        public override void Dispose()
        {
            EventManager.OnDeath -= OnDeath;

			base.Dispose();
        }
    }
}
