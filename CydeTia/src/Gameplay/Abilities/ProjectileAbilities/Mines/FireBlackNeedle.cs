/*
 * Lets a ship drop a needle mine. Locally, Activate builds a BlackNeedle from the owner and then
 * sends an activation packet. Remote clients read that packet and rebuild the mine from its
 * position, direction and projectile ID, then move it ahead by the latency. The friction and two
 * timing values are passed unchanged into each BlackNeedle. AI scores the ability only by the
 * distance to its target.
 */
using System;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.GUI;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Mines;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Mines
{
    /// <summary>
    /// Drops a needle mine that arms after TimeToActivate and lasts LifetimeAfterAttack once it
    /// strikes.
    /// </summary>
    public class FireBlackNeedle : ProjectileAbility
    {
        /// <summary>
        /// This class never reads these values itself; they are only handed to each BlackNeedle it
        /// creates.
        /// </summary>
        public float LifetimeAfterAttack, TimeToActivate;
        public float Friction;

        public FireBlackNeedle(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                              float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                              float lifetimeAfterAttack, float timeToActivate, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
                   cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
            Friction = friction;

            IsMineAbility = true;
            // Drops on button press.
            ActivationState = ButtonWrapperState.Pressed;
        }

        /// <summary>
        /// Used by Clone. Unlike the public constructor, it also takes the max distance, global
        /// cooldown and ID from the original, and it leaves IsMineAbility and ActivationState as
        /// the base sets them.
        /// </summary>
        protected FireBlackNeedle(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                                 float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName,
                                 float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                                 float globalCooldown, ushort ID,
                                 float lifetimeAfterAttack, float timeToActivate, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
                  cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            LifetimeAfterAttack = lifetimeAfterAttack;
            TimeToActivate = timeToActivate;
            Friction = friction;
        }

        public override void Activate()
        {
            // The local mine uses the owner-based BlackNeedle constructor, so its start comes from
            // the owner rather than from packet data.
            ClientManager.AddProjectile(new BlackNeedle(OwnerUID, this as ProjectileAbility, Friction, LifetimeAfterAttack, TimeToActivate));

            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);
            // Sent after the local mine is added; WriteUniqueActivationData decides what the
            // packet carries.
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Built from the packet's position and direction rather than from the owner's current
            // state, so it matches where the mine was dropped.
            BlackNeedle canister = new BlackNeedle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this as ProjectileAbility, Friction, LifetimeAfterAttack, TimeToActivate);
            //set projectile network id
            canister.ID = ProjectileID;
            //position Mine ahead
            canister.ApplyPrediction(NetworkActivationTime, latency, 0.5f);

            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);
            ClientManager.AddProjectile(canister);
        }

        #region AI
        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            // Uses this class's distance-based score.
            return ShouldActivateUniqueLogic(ai);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // With a TargetUID of zero the score is 0, so the AI never picks or fires this without
            // a target.
            if (ai.TargetUID != 0)
            {
                // Goes from 1 at zero distance to 0 at MaxDistanceOfProjectile and is clamped
                // there; for example, half the range gives 0.75.
                return Math.Max(0f, 1f - (float)Math.Pow(ai.DistanceToTarget / MaxDistanceOfProjectile, 2));
            }
            return 0f;
        }
        #endregion

        #region Network
        public override void WriteUniqueActivationData()
        {
            // The order must match ReadActivationPacket exactly (position, time, projectile ID),
            // or the remote side reads fields into the wrong values.
            WriteActivationPosition();
            WriteActivationTime();
            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds the same mine as ActivateRemote but leaves the network ID and latency
            // prediction unset, so the caller must apply them.
            return new BlackNeedle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this as ProjectileAbility, Friction, LifetimeAfterAttack, TimeToActivate);
        }
        #endregion

        public override Ability Clone()
        {
            // Passes the current MaxDistanceOfProjectile, GlobalCooldown and ID to the protected
            // constructor, so a clone keeps the original's values for them.
            return new FireBlackNeedle(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                              SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
                              Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
                              LifetimeAfterAttack, TimeToActivate, Friction);
        }
    }
}
