/*
 * Fires an orb that teleports its owner when it hits an enemy. Local and remote activation create
 * the Teleorb the same way as the other projectile abilities. Each local update runs hit
 * detection, sends that tick's hits and clears the lists. On an enemy hit, the owner is moved to
 * ActivationPosition, turned to face the hit entity and given its velocity. That position travels
 * in the hit packet, so receivers move the owner to the same point.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireTeleorb : ProjectileAbility
    {
        public FireTeleorb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage,
                            ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                            float shieldCost, float hullCost, byte maxPayload)

            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            IsMovementAbility = true;
        }

        protected FireTeleorb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage,
                              ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost,
                              float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)

            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                    cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
        }

        public override void Activate()
        {
            ClientManager.AddProjectile(new Teleorb(OwnerUID, this));

            AudioManager.PlaySound3D(SBType.Shot, "sapLaserTransfer", ref ActivationPosition, 1.0f);

            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            Teleorb proj = new Teleorb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            proj.ID = ProjectileID;
            proj.ApplyPrediction(
                NetworkActivationTime, latency,
                0.5f);

            ClientManager.AddProjectile(proj);

            AudioManager.PlaySound3D(SBType.Shot, "sapLaserTransfer", ref ActivationPosition, 1.0f);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Order matters: hits are found, then sent, then cleared, so the next tick starts
            // empty and no hit is sent twice.
            DoLocalHitLogic();
            WriteTickHitPacket();
            ClearHitLists();

            base.UpdateLocalAbilityLogic();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity hit = ClientManager.EByID[entityUID];

            // Distortion burst at the owner's position before the move, marking the departure
            // point; its size comes from the owner's bounding radius.
            ParticleCreator.Burst(owner.Position2D, Vector2.Zero,
                                  BurstDataManager.E_DistortSphere, Color.White,
                                  owner.BoundingSphere.Radius, 1.0f, 0, 1.0f, false);

            AudioManager.PlaySound3D(SBType.Ability, "blinkDepart", ref owner.Position2D, 1.0f);

            // The 2D Y of ActivationPosition maps to the 3D Z axis.
            owner.SimulationState.Position.X = ActivationPosition.X;
            owner.SimulationState.Position.Z = ActivationPosition.Y;
            // Faces from the landing point toward the hit entity.
            owner.SimulationState.FaceDirection = (hit.Position2D - ActivationPosition).AccurateNormalize();
            owner.SimulationState.SetRotationToFaceDir();
            // Takes the hit entity's displayed velocity, so the owner matches its motion on
            // arrival.
            owner.SimulationState.Velocity = hit.DisplayState.Velocity;
            // Called only after position, facing and velocity are all set.
            owner.ResolveTeleport();

            // Records this teleport as the owner's latest maneuver time.
            owner.TimeOfLastManuever = ClientManager.TotalElapsedGameTimeSeconds;
        }

        public override void WriteOnActivateHitPacket()
        {
            // The landing point is written ahead of the base hit data, and ReadHitPacket reads it
            // in the same place so both sides agree on it.
            WriteActivationPosition();

            base.WriteOnActivateHitPacket();
        }

        public override void ReadHitPacket()
        {
            ReadActivationPosition();

            base.ReadHitPacket();
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new Teleorb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Example: at half the max range the base score is multiplied by 0.5^0.4 ≈ 0.76, at
            // full range by 1, and by more beyond it, so close targets make the AI less inclined
            // to teleport.
            return base.ShouldActivateUniqueLogic(ai) * (float)System.Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 0.4f);
        }

        public override Ability Clone()
        {
            return new FireTeleorb(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
                                                ProjectileScale, ProjectileDamage,
                                                ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                                                GlobalCooldown, ID);
        }
    }
}
