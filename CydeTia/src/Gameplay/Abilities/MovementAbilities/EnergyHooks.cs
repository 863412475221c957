/*
 * A movement ability aimed at an enemy in front of the owner. The activation check queries a cone
 * along the owner's facing, keeps enemies not blocked for movement, and narrows them with
 * GetHitClosestToDirection; with no hits it fails and may show an error. Hit logic applies a
 * G_EnergyHooks buff with prediction from the activation position, a light buff on the hit enemy
 * and energy protection on the owner. Activation lowers the owner's heat instead of raising it.
 * The activation packet carries position, time and hits to remote copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class EnergyHooks : Ability
    {
        public float ConeAngle;
        /// <summary>
        /// Cached cosine and sine of ConeAngle, passed to the cone collision query.
        /// </summary>
        private float CosConeAngle, SinConeAngle;
        public float Length;

        private List<float> Distances;
        /// <summary>
        /// Heat change applied on activation, equal to minus the configured HeatCost.
        /// </summary>
        private float HeatReduction;

        public EnergyHooks(string name,
                    AbilityType type,
                    AbilityAlignment alignment,
                    float cooldown,
                    float energyCost,
                    float heatCost,
                    float shieldCost,
                    float hullCost,
                    byte payload,
                    float coneAngle,
                    float length)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload)
        {
            // Clamped just under 90 degrees so the cone never widens into a half-plane.
            ConeAngle = Math.Min(coneAngle, MathHelper.PiOver2 - MathUtil.Epsilon);
            Length = length;
            IsMovementAbility = true;
        }

        protected EnergyHooks(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float globalCooldown,
            ushort id,
            float coneAngle,
            float length)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                globalCooldown,
                id)
        {
            ConeAngle = coneAngle;
            CosConeAngle = (float)Math.Cos(coneAngle);
            SinConeAngle = (float)Math.Sin(coneAngle);
            Length = length;

            Distances = new List<float>();
            // The heat cost is turned into a reduction and HeatCost is zeroed, so HeatCost 20
            // becomes a -20 heat change in Activate instead of a charge.
            HeatReduction = -HeatCost;
            HeatCost = 0.0f;
        }

        public override bool UniqueCanActivate()
        {
            // The hit list is rebuilt on every check so targets from an earlier check cannot pass.
            ClearHitLists();
            Gameplay.Entities.Entity OwnerEntity = ClientManager.EByID[OwnerUID];
            ActivationPosition = OwnerEntity.Position2D;
            ClientManager.GetEnemyConeCollisions(OwnerUID, ActivationPosition, OwnerEntity.SimulationState.FaceDirection,
                Length, CosConeAngle, SinConeAngle, HitEnemyEntityUIDs, false, true);
            
            FilterHitsByLOS(HitEnemyEntityUIDs, OwnerEntity.Faction.Type, ActivationPosition, OwnerEntity.BoundingSphere.Radius, 
                ObstructType.Movement);

            // The enemies left after the line-of-sight filter are narrowed by how close they lie
            // to the facing direction.
            GetHitClosestToDirection(HitEnemyEntityUIDs, ActivationPosition, OwnerEntity.SimulationState.FaceDirection);
            
            if (HitEnemyEntityUIDs.Count > 0)
            {
                return true;
            }
            else if (CanAddErrorMessage())
            {
                AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null, 0f);
            }
            return false;
        }

        public override void Activate()
        {
            // Hits found by UniqueCanActivate drive DoLocalHitLogic, so this call must come before
            // ClearHitLists below.
            DoLocalHitLogic();
            base.Activate();

            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID], 1f);
            
            ClearHitLists();

            Gameplay.Entities.Entity OwnerEntity = ClientManager.EByID[OwnerUID];
            // Records a maneuver time, as ActivateRemote also does.
            OwnerEntity.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
            OwnerEntity.EffectStatistic(Items.StatType.Heat, HeatReduction, OwnerEntity.UID, true);
        }

        public override void ActivateRemote(float latency)
        {
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID], 1f);
            ClientManager.EByID[OwnerUID].TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            float accurateLatency = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
            // This is GlobalCooldownMedium less the measured latency since NetworkActivationTime,
            // e.g. 0.5 s with 0.1 s gives 0.4 s, and the bonus protection below then lasts 1.4 s.
            float remaining = GlobalCooldownMedium - accurateLatency;
            BuffManager.BeginPackage();
            // G_EnergyHooks gets the full GlobalCooldownMedium, with entityUID and OwnerUID in the
            // reverse order of F_Light, and its prediction uses the activation position and
            // latency.
            BuffManager.G_EnergyHooks.Apply(entityUID, OwnerUID, GlobalCooldownMedium, 0f, 0f)
                .OnApplyPrediction(ActivationPosition, OwnerUID, accurateLatency);
            BuffManager.F_Light.Apply(OwnerUID, entityUID, remaining, 0f, 0f);
            BuffManager.EndPackage();

            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[entityUID], 1f);
            
            // bonus energy protection!
            BuffManager.E_EnvProtection75.Apply(OwnerUID, OwnerUID, remaining + 1f, 0f, 0f);
        }

        public override void WriteUniqueActivationData()
        {
            // ReadActivationPacket reads position, time and hits in this same order.
            WriteActivationPosition();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadHitPacket();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Fires only under the aggressive strategy, with a target nearer than Length and a
            // move target less than 90 degrees from the target direction (positive dot product).
            if ((int)(ai.ActiveStrategy) == (int)(AIStrategy.Aggressive) &&
                ai.TargetUID != 0 &&
                ai.DistanceToTarget < Length &&
                (ai.NormalizedVectorToMoveTarget.X * ai.NormalizedVectorToTarget.X +
                    ai.NormalizedVectorToMoveTarget.Y * ai.NormalizedVectorToTarget.Y) > 0f)
            {
                // Farther targets score higher: a target 300 away with a Length of 600 scores 0.5.
                return ai.DistanceToTarget / Length;
            }
            return 0f;
        }

        public override Ability Clone()
        {
            // Goes through the protected constructor, which computes the cone's cosine and sine
            // and creates the distance list.
            return new EnergyHooks(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, ConeAngle, Length);
        }
    }
}
