/*
 * A cone ability that finds enemies and friendlies inside a cone of given length and angle from
 * the activation point. Enemies lose stealth detection and are briefly disabled, while friendlies
 * are granted stealth. Locally, Activate fills the shared hit lists, plays effects, runs hit logic
 * and the base activation, then clears the lists; remote copies only play the effects. Activation
 * packets carry position, direction and hits in one fixed order on both write and read. AI scoring
 * reuses the same cone query aimed at the current target.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class DisruptorCone : Ability
    {
        public float                                Length;
        public float                                ConeAngle;
        public float                                Duration;
        /// <summary>
        /// Cosine and sine of the cone angle, handed to the cone collision queries in place of the
        /// angle itself; they are derived in the protected constructor that Clone uses.
        /// </summary>
        private float                               CosConeAngle;
        private float                               SinConeAngle;
        
        public DisruptorCone(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte payload, float length, float coneAngle, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Length = length;
            ConeAngle = Math.Min(coneAngle, MathHelper.PiOver2 - MathUtil.Epsilon); //if we don't --->
            Duration = duration;
            IsAEAbility = true;
            IsStealthAbility = true;
        }
        /// <summary>
        /// Used by Clone; it takes the angle as given and derives CosConeAngle and SinConeAngle
        /// from it, so a clone of an instance built by the public constructor inherits the already
        /// clamped angle.
        /// </summary>
        protected DisruptorCone(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte payload, float globalCooldown, ushort id, float length, float coneAngle, float duration)
            :  base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Length = length;
            ConeAngle = coneAngle; // ---> need the min(coneAngle, pi/2-eps) then cos.f(min(~)). otherwise coneAngle = pi = inf cone!
            CosConeAngle = (float)Math.Cos(coneAngle);
            SinConeAngle = (float)Math.Sin(coneAngle);
            Duration = duration;
        }
        /// <summary>
        /// Fixed length of the disable buffs on enemies, independent of Duration.
        /// </summary>
        public const float DisableDuration = 0.5f;

        public override void Activate()
        {
            /* Check for Hits */
            if (Button != null)
            {
                // The button direction has its Y negated before it serves as the world activation
                // direction; without a button the ActivationDirection already set is used.
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1;
            }

            ClientManager.GetEnemyConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length, CosConeAngle, SinConeAngle, HitEnemyEntityUIDs, true, true);
            ClientManager.GetFriendlyConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length, CosConeAngle, SinConeAngle, HitFriendlyEntityUIDs, true, true);

            /* Activate Media Effects */
            DoActivateMedia();
            DoLocalHitLogic();
            
            base.Activate();

            // Clearing last keeps the hit lists filled through the local hit logic and
            // base.Activate, and leaves them empty for the next query, since
            // ShouldActivateUniqueLogic fills the same lists.
            ClearHitLists();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote copies only play the effects; the latency argument is not used here.
            DoActivateMedia();
        }

        private void DoActivateMedia()
        {
            // The burst is tinted with the owner's faction colour, spans Length and ConeAngle, and
            // lasts Duration scaled by GlobalCooldownMedium.
            ParticleCreator.Burst(ref ActivationPosition, ref ActivationDirection, BurstDataManager.C_DisruptorCone,
                ClientManager.EByID[OwnerUID].Faction.BrightTint, Length, Duration * GlobalCooldownMedium, 
                0, ConeAngle, false);
            AudioManager.PlaySound3D(SBType.Ability, "disruptionCone", ref ActivationPosition, 1f);
        }

        public override void WriteUniqueActivationData()
        {
            // Position, direction and hits are written in the same order ReadActivationPacket
            // reads them; changing one side alone misaligns the packet.
            WriteActivationPosition();
            WriteActivationDirection();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadHitPacket();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // Each buff is shortened by the estimated latency, e.g. Duration 3 with latency 0.1
            // gives 2.9 and the disables 0.5 - 0.1 = 0.4; the two disable buffs sit between
            // BeginPackage and EndPackage as one group.
            BuffManager.S_StealthDetectionDisable.Apply(OwnerUID, entityUID, Duration - (EstimatedLatency), 0, 0);
            BuffManager.BeginPackage();
            BuffManager.State_Disable.Apply(OwnerUID, entityUID, DisableDuration - (EstimatedLatency), 0, 0);
            BuffManager.V_Disable.Apply(OwnerUID, entityUID, DisableDuration - (EstimatedLatency), 0, 0);
            BuffManager.EndPackage();
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            float modDur = Duration - (EstimatedLatency);
            // The hit entity is both source and target of its own stealth buffs; if entities own
            // beacons on it, the last listed owner removes its beacon.
            BuffManager.State_Stealth.Apply(entityUID, entityUID, modDur, 0, 0);
            BuffManager.S_StealthRegenWeak.Apply(entityUID, entityUID, modDur, 0, 0);
            var ent = ClientManager.EByID[entityUID];
            if (ent.BeaconOwnerUIDs.Count > 0)
                ClientManager.EByID[ent.BeaconOwnerUIDs.Last()].RemoveOwnedGeminiBeacon(entityUID);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float weight = 0.0f;
            if (ai.TargetUID != 0)
            {
                // ActivationDirection is left pointing at the target after scoring.
                ActivationDirection = ai.NormalizedVectorToTarget;
                ClientManager.GetEnemyConeCollisions(ai.UID, ai.Position2D, ai.NormalizedVectorToTarget, Length, CosConeAngle, SinConeAngle, HitEnemyEntityUIDs, false, true);
                ClientManager.GetFriendlyConeCollisions(ai.UID, ai.Position2D, ai.NormalizedVectorToTarget, Length, CosConeAngle, SinConeAngle, HitFriendlyEntityUIDs, false, true);
                // Every hit, enemy or friendly, adds 0.4: two enemies and one friendly give 1.2,
                // and with no target the weight stays 0.
                weight = (HitEnemyEntityUIDs.Count + HitFriendlyEntityUIDs.Count) * 0.4f;
                ClearHitLists();
            }
            return weight;
        }

        public override Ability Clone()
        {
            return new DisruptorCone(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Length, ConeAngle, Duration);
        }
    }
}
