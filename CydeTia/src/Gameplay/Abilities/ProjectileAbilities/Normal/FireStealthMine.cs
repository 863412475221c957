/*
 * Drops a mine projectile for the owner, rebuilds it on remote clients from the activation packet,
 * and scores the drop for aggressive AI ships. Activate adds a StealthMine, plays a drop sound and
 * writes the packet, whose extra field is the owner's velocity. ReadActivationPacket stores that
 * velocity in ActivationVelocity. ActivateRemote places it on the owner only while the mine is
 * created and predicted, then restores the saved velocity. CreateRemoteProjectile builds a mine
 * from the packet's position and direction without that swap.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary> A Ranger ability </summary>
    public class FireStealthMine : ProjectileAbility
    {
        /// <summary>
        /// Friction, Delay, Lighting, FlashSpeed and FlashRange are only passed on, to every
        /// StealthMine this class creates and to the clone.
        /// </summary>
        public float Friction;
        public float Delay;
        public string Lighting;
        public byte FlashSpeed;
        public float FlashRange;

        /// <summary>
        /// This is used for setting the velocity momentarily for the mine spawn location
        /// </summary>
        protected Vector2 ActivationVelocity;

        /// <summary>
        /// Template overload; the protected overload adds max distance, global cooldown and ID.
        /// </summary>
        public FireStealthMine( string name, AbilityType type, AbilityAlignment alignment,
                                float pLifetime,
                                float pAcceleration,
                                float pMaxSpeed,
                                float pScale,
                                float pDamage,
                                ushort pImpactRadius,
                                string pAnimationName,
                                string pLighting,
                                float cooldown,
                                float energyCost,
                                float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                float friction, 
                                float activationTime,
                                byte flashSpeed,
                                float flashRange )
            : base( name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload )
        {
            Lighting = pLighting;
            Friction = friction;
            // The activationTime argument is stored as Delay, not as ActivationTime.
            Delay = activationTime;
            FlashSpeed = flashSpeed;
            FlashRange = flashRange;
            IsMineAbility = true;
            // Fires while the button is held, not on release.
            ActivationState = CydeTia.Gameplay.Input.ButtonWrapperState.Pressed;
        }

        /// <summary>
        /// Used by Clone. ID is the last parameter here, so arguments must follow this list rather
        /// than the base constructor's order.
        /// </summary>
        protected FireStealthMine( string name, AbilityType type, AbilityAlignment alignment,
                                float pLifetime,
                                float pAcceleration,
                                float pMaxSpeed,
                                float pMaxDistance, 
                                float pScale,
                                float pDamage,
                                ushort pImpactRadius,
                                string pAnimationName,
                                string pLighting,
                                float cooldown,
                                float energyCost,
                                float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                float globalCooldown,
                                float friction,
                                float activationTime,
                                byte flashSpeed,
                                float flashRange, 
                                ushort ID )
            : base( name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID )
        {
            Lighting = pLighting;
            Friction = friction;
            Delay = activationTime;
            FlashSpeed = flashSpeed;
            FlashRange = flashRange;
        }

        /// <summary>
        /// Local path: it adds the mine, plays the drop sound at ActivationPosition, then sends the
        /// packet that ReadActivationPacket decodes on the other side.
        /// </summary>
        public override void Activate()
        {
            // This overload gets no position or direction, unlike the one used by ActivateRemote
            // and CreateRemoteProjectile.
            Projectile proj1 = new Gameplay.Projectiles.Normal.StealthMine(OwnerUID, this, Friction, Delay, FlashSpeed, FlashRange, Lighting);
            ClientManager.AddProjectile(proj1);
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            WriteActivationPacket();
        }

        /// <summary>
        /// Works from the values the packet read stored, including ActivationVelocity.
        /// </summary>
        public override void ActivateRemote( float latency )
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The owner's velocity is swapped to the sender's value for the mine constructor and
            // prediction, then restored; moving the restore earlier would spawn the mine with the
            // local velocity.
            Vector3 oldVelocity = owner.SimulationState.Velocity;
            // Only X and Z are replaced; the Y of the three-dimensional velocity keeps its local
            // value.
            owner.SimulationState.Velocity.X = ActivationVelocity.X;
            // The 2D Y component maps to the simulation Z axis.
            owner.SimulationState.Velocity.Z = ActivationVelocity.Y;

            Projectile proj1 = new Gameplay.Projectiles.Normal.StealthMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, Delay, FlashSpeed, FlashRange, Lighting);
            // Sets the ID from ProjectileID, as the cannon's remote path does.
            proj1.ID = ProjectileID;
            // Prediction runs with 0.5 as the last argument, while the swapped velocity is still
            // on the owner.
            proj1.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(proj1);

            // The whole saved vector is put back, so the Y component is also unchanged.
            owner.SimulationState.Velocity = oldVelocity;

            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
        }

        public override void WriteUniqueActivationData()
        {
            // Owner velocity is written after the base data; ReadActivationPacket reads it in the
            // same order.
            base.WriteUniqueActivationData();
            WriteOwnerVelocity();
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();
            // This value is kept until the next packet read; local Activate does not read it.
            ActivationVelocity = ReadOwnerVelocity();
        }

        /// <summary>
        /// Unlike ActivateRemote, it neither swaps in ActivationVelocity nor sets an ID or
        /// prediction.
        /// </summary>
        public override CydeTia.Gameplay.Projectiles.Projectile CreateRemoteProjectile()
        {
            return new Gameplay.Projectiles.Normal.StealthMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, Delay, FlashSpeed, FlashRange, Lighting);
        }

        /// <summary>
        /// The weight is zero unless the AI plays Aggressive. Each term is clamped at zero or is a
        /// count, so the result is never negative.
        /// </summary>
        public override float ShouldActivateUniqueLogic( AIShip ai )
        {
            float weight = 0;
            if (ai.ActiveStrategy == AIStrategy.Aggressive)
            {
                if (ai.TargetUID != 0)
                {
                    // A high-piloting AI near its target scores higher; every 1000 units of
                    // distance removes 1 from the piloting value.
                    weight += Math.Max(0, ai.Piloting - ai.DistanceToTarget*0.001f);

                    // Adds weight when the target moves toward the AI, which suits dropping a mine
                    // in its path.
                    weight += Math.Max(0, Vector2.Dot(-ai.NormalizedVectorToTarget, ClientManager.EByID[ai.TargetUID].VelocityDirection)) * ai.Piloting;
                }
                // Each enemy within 1000 units adds 0.1; the hit lists are cleared so they do not
                // carry over to other checks.
                ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 1000, true, true);
                // e.g. three enemies in range add 0.3. This term counts even when the AI has no
                // target.
                weight += HitEnemyEntityUIDs.Count * 0.1f;
                ClearHitLists();
            }

            // Strategies other than Aggressive reach here with a weight of 0.
            return weight;
        }

        /// <summary>
        /// Passes every stored field, with ID last, matching the protected constructor.
        /// </summary>
        public override Ability Clone()
        {
            return new FireStealthMine( Name, Type, Alignment,
                                        LifetimeOfProjectile,
                                            AccelerationRateOfProjectile,
                                            SpeedCapOfProjectile,
                                            MaxDistanceOfProjectile,
                                            ProjectileScale,
                                            ProjectileDamage,
                                            ProjectileImpactRadius,
                                            ProjectileAnimationName,
                                            Lighting,
                                            Cooldown,
                                            EnergyCost,
                                            HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown,
                                            Friction, 
                                            Delay,
                                            FlashSpeed,
                                            FlashRange, 
                                            ID );
        }
    }
}
