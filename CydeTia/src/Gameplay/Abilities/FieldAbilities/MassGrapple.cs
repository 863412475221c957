/*
 * Area grapple against every enemy within Radius of the owner that is in line of sight.
 * UniqueCanActivate fills HitEnemyEntityUIDs and refuses activation with an error if the list ends
 * up empty. Activate runs hit logic on that list and clears it after the base activation. Each hit
 * enemy gets an energy chain buff from the owner and half environment protection, while the owner
 * gets full environment protection and a mass multiplier. The activation packet carries the
 * activation time and the hit list.
 */
#region Using Statements

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using Microsoft.Xna.Framework;

#endregion

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{

    public class MassGrapple : Ability
    {
        /// <summary>
        /// Search radius around the owner's position.
        /// </summary>
        public float Radius;
        public float Duration;

        public MassGrapple(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Radius = radius;
            Duration = duration;
            IsAEAbility = true;
        }

        private MassGrapple(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float radius, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Radius = radius;
            Duration = duration;
        }

        #region Special logic
        public override bool UniqueCanActivate()
        {
            // Cleared first so stale entries from an earlier check don't count as targets.
            HitEnemyEntityUIDs.Clear();
            //we are an ae ability so we test owner position as a target
            Entity owner = ClientManager.EByID[OwnerUID];
            ClientManager.GetEnemyCircleCollisions(this, owner.Position2D, Radius, false, false);

            //we filter out obstructed location hits
            FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, owner.Position2D, 20,
                Obstacles.ObstructType.Laser); 
            
            // One visible enemy is enough; the list stays filled for Activate and
            // ShouldActivateUniqueLogic.
            if (HitEnemyEntityUIDs.Count > 0)
            {
                return true;
            }
            else
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(GUI.ErrorMessage.AbilityNoTargetsFound);

                return false;
            }
        }
        #endregion
        #region Activation logic
        public override void Activate()
        {
            //Assume we hit everybody
            DoLocalHitLogic();
            // Hit logic runs while the list from UniqueCanActivate is still filled; the list is
            // cleared only after base.Activate.
            base.Activate();

            ClearHitLists();
            CommonActivate();

        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            // The latency is taken off and one second is added; Duration 4 with 0.2 s latency
            // gives 4.8 s.
            float duration = Duration - (float)EstimatedLatency + 1;
            //To remove waits, we just sub the latency
            BuffManager.E_EnvProtection100.Apply(OwnerUID, OwnerUID, duration, 0, 0);
            BuffManager.S_MultiplyMass4.Apply(OwnerUID, OwnerUID, duration, 0, 0);
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID]);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // Delay between the owner's network activation time and now, as reported by
            // GetAccurateLatency.
            float delay = (float)NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
            float duration = Duration - delay;

            // The energy chain uses the full Duration while the protection uses the
            // latency-reduced duration. Prediction is given the target's current position and the
            // delay.
            BuffManager.G_EnergyChain.Apply(OwnerUID, entityUID, Duration, 0, 0).OnApplyPrediction(ClientManager.EByID[entityUID].Position2D, OwnerUID, delay);
            BuffManager.E_EnvProtection50.Apply(OwnerUID, entityUID, duration, 0, 0);

            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[entityUID]);
        }
        #endregion
        #region Network logic
        public override void WriteUniqueActivationData()
        {
            WriteActivationTime();
            WriteOnActivateHitPacket(); 
        }
        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            ReadHitPacket();
        }
        #endregion


        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores 0.5 per enemy currently in HitEnemyEntityUIDs; three enemies give 1.5.
            return HitEnemyEntityUIDs.Count*.5f;
        }

        public override Ability Clone()
        {
            return new MassGrapple(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Radius, Duration);
        }
    }
}
