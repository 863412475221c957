/*
 * Gives the owning entity a timed pair of shield and energy amp buffs, and refuses to start while
 * the owner's shields are disabled. Local activation and remote replays both go through
 * CommonActivate, which applies the two buffs, flashes the shields and plays a sound. Only the
 * local path then calls base.Activate. The AI score multiplies a shield-ratio term by the generic
 * avoidance score. Clone rebuilds the ability through the protected constructor so the global
 * cooldown and ID carry over.
 */
using System;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    /// <summary>
    /// Short boost that applies shield and energy amp buffs to the owner for Duration.
    /// </summary>
    public class AmpShields : Ability
    {
        public const float RadiusMultiplier = 6.0f;
        public float Duration;

        public AmpShields(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Duration = duration;
        }

        /// <summary>
        /// Used by Clone, so a copy keeps the global cooldown and ID of the ability it was made
        /// from.
        /// </summary>
        protected AmpShields(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Duration = duration;
        }

        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[this.OwnerUID];

            // Blocked while shields are disabled; the progress bar follows the longest ShieldsDown
            // debuff, or none if there is no such debuff.
            if (owner.CanShield < 1)
            {
                if (this.CanAddErrorMessage())
                {
                    EventSystem.FloatDelegate getProgress = null;
                    Buff buff = Buff.GetHighestDurationLeftOfType(Buffs.Enums.BuffType.ShieldsDown, owner.Debuffs);
                    if (buff != null)
                    {
                        // The delegate holds the buff and reads its LifeRatio each time it is
                        // called, so the bar follows that debuff live rather than a value taken
                        // once.
                        getProgress = delegate() { return 1.0f - buff.LifeRatio; };
                    }
                    this.AddErrorMessage(GUI.ErrorMessage.AbilityShieldsDisabled, getProgress, 0);
                }
                return false;
            }

            return true;
        }

        public override void Activate()
        {
            this.CommonActivate();
            // Only the local activation calls base.Activate; ActivateRemote runs CommonActivate
            // alone.
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            this.CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[this.OwnerUID];
            // Remote copies shorten the buff by the estimated latency to end together with the
            // owner.
            float effectiveDuration = this.Duration - this.EstimatedLatency;
            // Owner is both source and target of each buff, e.g. Duration 5 with an estimated
            // latency of 0.1 applies the buffs for 4.9 seconds.
            BuffManager.S_AmpShields.Apply(this.OwnerUID, this.OwnerUID, effectiveDuration, 0, 0);
            BuffManager.E_AmpShields.Apply(this.OwnerUID, this.OwnerUID, effectiveDuration, 0, 0);
            owner.FlashShields(0.2f);

            AudioManager.PlaySmartSound3D(SBType.Ability, "flashUp", owner, 1.0f);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Higher current shield raises the score; the avoidance check looks within six times
            // the AI's radius.
            return (float)Math.Pow(ai.Statistics.Shield.CurrentRatio, ai.OneMinusPiloting * 0.8f) *
            AIShip.DoGenericAvoidanceLogic(this, ai, ai.BoundingSphere.Radius * AmpShields.RadiusMultiplier, false, false, false);
        }

        public override Ability Clone()
        {
            return new AmpShields(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID,
                this.Duration);
        }
    }
}
