/*
 * Activation applies the three PowerToEngine buffs and E_EnvProtection100 to the owner, adds a
 * distance-based afterimage trail and plays a sound. Local and remote activation share that step,
 * and only the local path then calls base.Activate, after the buffs. The AI score depends on the
 * active strategy.
 */
using System;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class PowerToEngines : Ability
    {
        public const float DamageDealtMultiplier = 0.5f;
        public const float DamageReceivedMultiplier = 1.5f;
        public float Duration;

        public PowerToEngines(String name, AbilityType type, AbilityAlignment alignment, 
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Duration = duration;
            IsMovementAbility = true;
        }

        protected PowerToEngines(String name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Duration = duration;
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

        void CommonActivate()
        {
            // Durations are shortened by EstimatedLatency, so Duration 3 with latency 0.1 gives
            // the buffs 2.9 seconds.
            float localDuration = Duration - EstimatedLatency;
            BuffManager.E_PowerToEngineDealt.Apply(OwnerUID, OwnerUID, localDuration);
            BuffManager.E_PowerToEngineReceived.Apply(OwnerUID, OwnerUID, localDuration);
            BuffManager.S_PowerToEngineSpeedEnhance.Apply(OwnerUID, OwnerUID, localDuration);
            // Continuing the example, environmental protection lasts 2.9 + 0.25 = 3.15 seconds,
            // outliving the other three buffs.
            BuffManager.E_EnvProtection100.Apply(OwnerUID, OwnerUID, localDuration + 0.25f);
            //always sync EnvP, small penalty if not fully accurate, tiny window of opportunity for people to cheese envp

            Entity o = ClientManager.EByID[OwnerUID];

            // The trail lasts as long as the buffs and is sized from the owner's bounding radius.
            ClientManager.AddDistanceBasedAfterImageGenerator(o, localDuration, 0.35f, 1, o.BoundingSphere.Radius);

            AudioManager.PlaySmartSound3D(SBType.Ability, "speedUp", o, 1);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.ActiveStrategy == AIStrategy.Retreat)
            {
                // When retreating, the score rises as the shield falls, taken straight from its
                // InverseCurrentRatio.
                return ai.Statistics.Shield.InverseCurrentRatio;
            }

            if (ai.ActiveStrategy == AIStrategy.Evasive)
            {
                // The exponent PilotingSquared × 8 sharpens the curve. With InverseCurrentRatio
                // 0.5 and PilotingSquared 0.25 the exponent is 2 and the score 0.25, so only badly
                // drained shields score high.
                return (float)Math.Pow(ai.Statistics.Shield.InverseCurrentRatio, ai.PilotingSquared*8);
            }

            if(ai.ActiveStrategy == AIStrategy.Aggressive)
            {
                if(ai.ActiveProjectileAbility != null)
                {
                    const float farRange = 1;
                    // Positive only when the target is beyond the projectile's reach. Distance
                    // 1500 with MaxDistanceOfProjectile 1000 scores 0.5, and inside that range the
                    // score is negative.
                    return (ai.DistanceToTarget / ai.ActiveProjectileAbility.MaxDistanceOfProjectile) - farRange;
                }
            }

            // Other strategies, or Aggressive with no projectile ability, score 0.
            return 0;
        }

        public override Ability Clone()
        {
            // Copies the settings, GlobalCooldown and ID included, through the protected
            // constructor.
            return new PowerToEngines(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration);
        }
    }
}
