/*
 * Fires one pulse round whose velocity is the aim direction times the projectile speed cap plus
 * the owner's current 2D velocity, and replays that shot on other clients. Activate computes and
 * stores the velocity, spawns the round, plays the sound and sends an activation packet.
 * WriteUniqueActivationData writes the velocity and charge ratio after the base data.
 * ReadActivationPacket reads them back in the same order, so that ActivateRemote or
 * CreateRemoteProjectile can build a matching round. The sound depends on whether the charge ratio
 * reached 1.
 */
using System;

using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FirePulseCannon : ProjectileAbility
    {
        #region Static Fields

        //----------------------------------------

        public const float ChargeScaleMultiplier = 2.0f;
        public const float ChargeDamageMultiplier = 7.0f;
        public const ushort MaxChargeImpactRadius = 175;

        #endregion //Static Fields

        #region Instance Fields

        //----------------------------------------

        Microsoft.Xna.Framework.Vector2 ActivationVelocity;

        #endregion //Instance Fields

        #region Constructors

        //----------------------------------------

        public FirePulseCannon(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed,
            pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Only this constructor sets the laser flag. The protected constructor relies on the
            // base class for it.
            IsLaserAbility = true;
        }

        /// <summary>
        /// Takes the full stat set, including max distance, global cooldown and ID, so that Clone
        /// can rebuild an exact copy of an existing ability.
        /// </summary>
        protected FirePulseCannon(string name, AbilityType type, AbilityAlignment alignment,
            float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance,
            float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance,
            pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
        }

        #endregion //Constructors

        #region Ability Methods

        //----------------------------------------

        public override void Activate()
        {
            // The owner's velocity is added so the round carries the ship's motion. For example,
            // direction (1,0), speed cap 800 and owner velocity (0,100) give (800,100). It is kept
            // in a field because WriteActivationPacket later serializes it.
            ActivationVelocity = (ActivationDirection * SpeedCapOfProjectile) + ClientManager.EByID[OwnerUID].Velocity2D;

            // The round is created before the packet is written, and ActivationVelocity is already
            // set at that point, so the remote side gets the same value.
            ClientManager.AddProjectile(new PulseRound(OwnerUID, this, ActivationVelocity));

            // CommonActivate comes before WriteActivationPacket. It only plays sound and reads
            // ChargeRatio, which it does not change.
            CommonActivate();
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // The adjustment runs before the round is built, so the adjusted ProjectileID is the
            // one assigned to it.
            AdjustProjectileIDForChargedAbility(1);

            PulseRound proj = new PulseRound(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, ActivationVelocity) { ID = ProjectileID };
            // The round is moved forward using the network activation time and the measured
            // latency before it joins the world, so it appears roughly where the sender's copy is.
            proj.ApplyPrediction(NetworkActivationTime, latency, 0.25f);
            ClientManager.AddProjectile(proj);

            CommonActivate();
        }


        /// <summary>
        /// On a remote client, ChargeRatio here is the value just read by ReadChargeRatio. A ratio
        /// below 1.0 plays the uncharged sound, and 1.0 or more plays the full sound.
        /// </summary>
        private void CommonActivate()
        {
            if (ChargeRatio < 1.0f)
                Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "pulseCannonUncharged", ref ActivationPosition);
            else
                Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "pulseCannonFull", ref ActivationPosition);
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // The AI's lead on a moving target is computed from the projectile speed cap, the same
            // speed used to build ActivationVelocity.
            CalculateAttackOffsetSubjectToInertia(ai, SpeedCapOfProjectile);
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Uses whatever ActivationVelocity was last computed or read from a packet.
            return new PulseRound(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, ActivationVelocity);
        }

        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();

            // The write order is base data, then velocity as a half-precision vector, then charge
            // ratio. ReadActivationPacket must read in exactly this order. Half precision means
            // the remote velocity can differ slightly from the local one.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            WriteChargeRatio();
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();

            // The read order matches WriteUniqueActivationData: base data, half vector, then
            // charge ratio.
            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadChargeRatio();
        }

        public override Ability Clone()
        {
            // Goes through the protected constructor, so max distance, global cooldown and ID
            // carry over to the copy.
            return new FirePulseCannon(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale,
                ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }

        #endregion //Ability Methods
    }
}
