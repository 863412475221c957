/*
 * A passive shield ability that triggers itself when the shields of its locally owned ship are
 * penetrated. Activation clears ShieldsDown debuffs, restores a fraction of the maximum shield,
 * applies a shield regen buff and flashes the shields. The remote path repeats those effects
 * without the base activation. The event subscription is made in the protected constructor that
 * Clone uses and is removed in Dispose.
 */
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
    public class AuxiliaryShielding : Ability {
        /// <summary>
        /// Fraction of Shield.AbsoluteMax healed on activation; for example, 0.25 with an
        /// AbsoluteMax of 400 restores 100.
        /// </summary>
        public float ShieldBackRatio;
        public float ShieldRegenDuration;

        public AuxiliaryShielding(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float shieldBackRatio, float shieldRegenDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload) {
            ShieldBackRatio = shieldBackRatio;
            ShieldRegenDuration = shieldRegenDuration;

        }

        protected AuxiliaryShielding(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float shieldBackRatio, float shieldRegenDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id) {
            ShieldBackRatio = shieldBackRatio;
            ShieldRegenDuration = shieldRegenDuration;

            // Subscribing here means instances built through Clone react to shield penetration.
            EventManager.OnShieldPenetration += OnShieldPenetration;
            
        }

        public override void Activate() {
            CommonActivate();

            base.Activate();

        }

        public override void ActivateRemote(float latency) {
            CommonActivate();
        }

        private void CommonActivate() {
            AudioManager.PlaySound3D(SBType.Shot, "shieldUp", ref ActivationPosition);

            Entity owner = ClientManager.EByID[OwnerUID];
            owner.RemoveDebuffsByType(BuffType.ShieldsDown, int.MaxValue);
            owner.Heal(this, owner.Statistics.Shield.AbsoluteMax * ShieldBackRatio, OwnerUID, false, true);
            
            // The regen buff lasts ShieldRegenDuration shortened by EstimatedLatency.
            BuffManager.S_ShieldRegenMultiplier_100.Apply(OwnerUID, OwnerUID, ShieldRegenDuration - EstimatedLatency, 0, 0);

            owner.FlashShields(0.25f);
        }

        public void OnShieldPenetration(ushort penetrateeUID, ushort penetraterUID, float duration) {
            // Only the owning client triggers the ability; other clients get the effects through
            // ActivateRemote.
            if (penetrateeUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1) {
                TryActivate(false);

            }

        }

        public override Ability Clone() {
            return new AuxiliaryShielding(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, ShieldBackRatio, ShieldRegenDuration);

        }

        public override void Dispose() {
            // Unsubscribing stops a disposed ability from still reacting to shield penetration.
            EventManager.OnShieldPenetration -= OnShieldPenetration;

            base.Dispose();

        }

    }

}
