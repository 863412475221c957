/*
 * Picks the nearest enemy in range that projectiles can reach by line of sight, stores it as
 * TargetUID, and fires a HomingMissile aimed at where that target is predicted to be. Activate
 * reads the TargetUID and ActivationPosition that UniqueCanActivate leaves behind. The owner sends
 * position, time, direction, target and projectile ID in one packet. Remote clients read those
 * fields back in the same order, rebuild the missile under the same ID and move it forward by the
 * latency. The AI scores the ability only for aggressive ships that have a target, and the score
 * rises as the ship gets closer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing
{
    /// <summary>
    /// Fires one homing missile at the nearest enemy in range that has line of sight.
    /// </summary>
    public class FireIlliadMissle : HomingProjectileAbility
    {
        /// <summary>
        /// Launch speed of each missile, also fed to the intercept prediction so the aim matches
        /// how fast the missile actually leaves.
        /// </summary>
        public float InitialSpeed;

        /// <summary>
        /// Scratch list handed to SortEnemyHitsByDistance on each search, kept as a field so it is
        /// reused instead of reallocated.
        /// </summary>
        private List<float> Distances;

        public FireIlliadMissle(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                               float pMaxSpeed, float pViewAngle, float pScale, float pDamage,ushort pImpactRadius,string pAnimationName,
                               float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float initialSpeed)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius, pAnimationName,
                   cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            InitialSpeed = initialSpeed;
            IsRocketAbility = true;
            ActivationState = ButtonWrapperState.Pressed;
        }

        /// <summary>
        /// Used by Clone; takes the already derived max distance and view-cone cosine plus global
        /// cooldown and id, so nothing is recomputed.
        /// </summary>
        private FireIlliadMissle(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                               float pMaxSpeed, float pMaxDistance, float pViewAngleCosine, float pScale, float pDamage,ushort pImpactRadius,
                               string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
                               byte maxPayload, float globalCooldown, ushort id ,float initialSpeed)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine ,pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            InitialSpeed = initialSpeed;
            // Clones never require a preselected target, since UniqueCanActivate picks its own
            // target.
            RequiresValidTarget = false;
            Distances = new List<float>();
        }

        public override bool UniqueCanActivate()
        {
            // Hit lists are cleared so targets from a previous search do not linger.
            ClearHitLists();
            Entity owner = ClientManager.EByID[OwnerUID];
            // The search circle and the missile's spawn point are both the owner's position at the
            // moment of the check.
            ActivationPosition = owner.Position2D;
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, MaxDistanceOfProjectile, false, true);
            // Candidates are filtered by WObject type, then by line of sight, before the nearest
            // one is chosen.
            FilterOutWObjectHitsSmart(HitEnemyEntityUIDs);
            FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, ActivationPosition, 1f, ObstructType.Projectile);
            if (HitEnemyEntityUIDs.Count > 0)
            {
                SortEnemyHitsByDistance(Distances);
                // After sorting by distance only the closest enemy is kept; removing from the end
                // avoids shifting the list.
                for (int i = HitEnemyEntityUIDs.Count - 1; i >= 1; --i)
                {
                    HitEnemyEntityUIDs.RemoveAt(i);
                }
                // Example: after filtering, A is 300 away and B is 120; sorting puts B first, the
                // loop drops A, and B becomes the target.
                TargetUID = HitEnemyEntityUIDs[0];
                return true;
            }
            else
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);
                }
            }
            // False blocks activation, so Activate never runs without a target chosen here.
            return false;
        }

        public override void Activate()
        {
            if (Button != null)
            {
                // Button direction has its Y flipped to suit world coordinates; the aim-prediction
                // call then overwrites ActivationDirection.
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1f;
            }
            // Looks up the entity chosen in UniqueCanActivate; its velocity vector is rebuilt as
            // direction times magnitude for the prediction.
            Entity target = ClientManager.EByID[TargetUID];
            // Aims at where the target will be, using its current velocity and the missile's
            // initial speed.
            MathUtil.GetDirectionAndLengthToPredictedProjectileIntersection(ActivationPosition, InitialSpeed, LifetimeOfProjectile,
                                                                            target.Position2D, target.VelocityDirection*target.VelocityMagnitude,
                                                                            out ActivationDirection);
            // The missile is spawned locally before base.Activate runs.
            ClientManager.AddProjectile(new HomingMissile(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this,
                                                          InitialSpeed));
            base.Activate();
        }

        /// <summary>
        /// Uses the position, direction, target and ID just filled in by ReadActivationPacket
        /// rather than any local state.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            HomingMissile m = new HomingMissile(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, 
                                                InitialSpeed);
            // Giving the copy the owner's projectile ID lets both sides refer to the same missile.
            m.ID = ProjectileID;
            m.TargetUID = TargetUID;
            // Advances the missile from NetworkActivationTime by the latency so it roughly lines
            // up with the owner's copy.
            m.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(m);
        }

        public override void WriteUniqueActivationData()
        {
            // Field order must mirror ReadActivationPacket exactly.
            WriteActivationPosition();
            WriteActivationTime();
            WriteActivationDirection();
            WriteTarget();
            WriteProjectileID();
        }

        /// <summary>
        /// Reads the fields in the exact order WriteUniqueActivationData writes them; any mismatch
        /// would misread every later field.
        /// </summary>
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadActivationDirection();
            ReadTarget();
            ReadProjectileID();
        }

        /// <summary>
        /// Builds the missile from the current activation fields only, without setting an ID or
        /// applying prediction.
        /// </summary>
        public override Projectiles.Projectile CreateRemoteProjectile()
        {
            return new HomingMissile(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this,
                                     InitialSpeed);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Example: with MaxDistanceOfProjectile 1000 and OneMinusPiloting 0.25 the scaled
            // range is 1250, so a target 500 away scores 1 − 0.4 = 0.6.
            if (ai.ActiveStrategy == AIStrategy.Aggressive && ai.TargetUID != 0)
            {
                // Score is 1 at zero distance and drops with range; worse piloting stretches the
                // range, so the score can go negative beyond it.
                return 1f - ai.DistanceToSimulatedTarget / (MaxDistanceOfProjectile * (1f + ai.OneMinusPiloting));
            }
            // Ships that are not aggressive, or have no target, never choose this ability.
            return 0f;
        }

        /// <summary>
        /// Copies every setting, including ID and GlobalCooldown, so the clone behaves the same as
        /// the template it came from.
        /// </summary>
        public override Ability Clone()
        {
            return new FireIlliadMissle(Name, Type, Alignment, LifetimeOfProjectile,
                                        AccelerationRateOfProjectile, SpeedCapOfProjectile,
                                        MaxDistanceOfProjectile, ViewConeAngleCosineOfProjectile,
                                        ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                                        Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, 
                                        ID, InitialSpeed);
        }
    }
}
