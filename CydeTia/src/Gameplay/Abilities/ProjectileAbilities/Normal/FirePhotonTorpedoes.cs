/*
 * Fires one torpedo per activation. Locally, Activate creates the torpedo from the owner, plays
 * its sound and writes an activation packet. On other clients, ActivateRemote rebuilds it from the
 * packet's position and direction, gives it the sender's projectile ID and predicts it forward by
 * latency. CreateRemoteProjectile builds the same torpedo from the packet fields but sets no ID
 * and applies no prediction.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FirePhotonTorpedoes : ProjectileAbility
    {
        public FirePhotonTorpedoes(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
            float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost,
            float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            IsRocketAbility = true;
        }

        protected FirePhotonTorpedoes(string name, AbilityType type, AbilityAlignment alignment, float pLifetime ,float pAcceleration,
            float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            :base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            
        }

        public override void Activate()
        {
            //Create the Photon Torpedo in the Clientmanager
            ClientManager.AddProjectile(new PhotonTorpedo(OwnerUID, this));

            //Play the offensive soundcue!
            AudioManager.PlaySound3D(SBType.Ability, "photon", ref ActivationPosition, 1f);

            //Write a packet about this activation!
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            //Create the Photon Torpedo in the Clientmanager
            PhotonTorpedo pt = new PhotonTorpedo(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            // The ID comes from the received packet rather than being newly assigned.
            pt.ID = ProjectileID;
            // Prediction advances the torpedo from the packet's NetworkActivationTime using the
            // caller's latency.
            pt.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(pt);

            //Play the offensive soundcue!
            AudioManager.PlaySound3D(SBType.Ability, "photon", ref ActivationPosition, 1f);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // The returned torpedo has no packet ID and no prediction applied; any such setup is
            // left to the caller.
            PhotonTorpedo pt = new PhotonTorpedo(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
            return pt;
        }

        public override Ability Clone()
        {
            // Clone goes through the protected constructor, passing the current
            // MaxDistanceOfProjectile, GlobalCooldown and ID.
            return new FirePhotonTorpedoes(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, 
                MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown,
                EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
