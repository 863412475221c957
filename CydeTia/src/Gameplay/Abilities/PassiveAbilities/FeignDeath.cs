/*
 * Passive escape that fakes the owner's death. When the local owner takes direct damage with no
 * shield and hull at or below three quarters, it flings the owner away from the damage dealer at
 * double top speed. It also applies stealth, target jamming, disable and phase, plays death media
 * and drops a short-lived AI decoy at a random point around the activation position.
 * OnDealDirectDamage stores the dealer UID that Activate reads, so it must run before Activate.
 * Remote copies take the owner's velocity from the activation packet instead of recomputing it.
 * The damage hookup is made only in the protected constructor used by Clone.
 */
using Microsoft.Xna.Framework;


using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items;
using CydeTia.Interfaces;

using CydeTia.Util;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class FeignDeath : Ability
    {
        /// <summary>
        /// Hull fraction at or below which damage triggers the ability. Example: 600 current hull
        /// with a reciprocal max of 1/1000 gives 0.6, which qualifies.
        /// </summary>
        public const float HullRatioThreshold = 3f / 4;
        /// <summary>
        /// Durations are in seconds, matching the game-time difference checked in CommonUpdate;
        /// each buff duration is shortened by EstimatedLatency when it is applied.
        /// </summary>
        public const float DecoyLifetime = 2;
        public const float StealthDuration = 6;
        public const float TargetJammingDuration = 2;
        public const float DisableDuration = 1;
        /// <summary>
        /// Distance from ActivationPosition at which the decoy is placed.
        /// </summary>
        public const float DecoyRadius = 4000;
        public const float SpeedBoostMultiplier = 2f;

        /// <summary>
        /// Set by OnDealDirectDamage just before TryActivate, so Activate knows which entity to
        /// flee from.
        /// </summary>
        private ushort DamageDealerUID;
        /// <summary>
        /// Point handed to the AI as a decoy. It is null when no decoy is active and is cleared by
        /// CommonUpdate after DecoyLifetime.
        /// </summary>
        private PositionNode Decoy;

        public FeignDeath(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.IsStealthAbility = true;
        }
        protected FeignDeath(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.DoActivationCostLogic = false;
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        public override void Activate()
        {
            CommonActivate();

            Entity entity = ClientManager.EByID[OwnerUID];
            Entity enemyEntity = ClientManager.EByID[DamageDealerUID];

            // Points from the attacker toward the owner and is normalized below. 2D Y maps onto
            // world Z, so Velocity.Z takes outwardDir.Y and the rotation uses the negated Y.
            Vector2 outwardDir = entity.Position2D - enemyEntity.Position2D;
            float length = (float)System.Math.Sqrt(outwardDir.X * outwardDir.X + outwardDir.Y * outwardDir.Y) + MathUtil.Epsilon; //with an epsilon to prevent divide by zero
            outwardDir.X /= length;
            outwardDir.Y /= length;

            entity.SimulationState.FaceDirection.X = outwardDir.X;
            entity.SimulationState.FaceDirection.Y = outwardDir.Y;
            entity.SimulationState.Rotation = (float)System.Math.Atan2(-outwardDir.Y, outwardDir.X);
            entity.SimulationState.Velocity.X = outwardDir.X * entity.Statistics.Speed.Max * SpeedBoostMultiplier;
            entity.SimulationState.Velocity.Z = outwardDir.Y * entity.Statistics.Speed.Max * SpeedBoostMultiplier;
            entity.ResolveTeleport();

            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();

            // ActivationDirection arrives as the owner's raw velocity from ReadActivationPacket,
            // so it becomes the velocity first and is normalized afterwards for facing and
            // rotation.
            Entity entity = ClientManager.EByID[OwnerUID];
            entity.SimulationState.Velocity.X = ActivationDirection.X;
            entity.SimulationState.Velocity.Z = ActivationDirection.Y;

            float length = (float)System.Math.Sqrt(ActivationDirection.X * ActivationDirection.X + ActivationDirection.Y * ActivationDirection.Y) + MathUtil.Epsilon; //with an epsilon to prevent divide by zero
            ActivationDirection.X /= length;
            ActivationDirection.Y /= length;

            entity.SimulationState.FaceDirection = ActivationDirection;
            entity.SimulationState.Rotation = (float)System.Math.Atan2(-ActivationDirection.Y, ActivationDirection.X);
            entity.ResolveTeleport();
        }

        /// <summary>
        /// Shared by local and remote activation: it restarts the cooldown, applies the four
        /// self-buffs, makes the owner fully stealthed, plays death media and places the decoy.
        /// </summary>
        private void CommonActivate()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            CooldownRemaining = Cooldown;
            // Example: with 0.1 seconds of EstimatedLatency, stealth lasts 5.9 seconds and target
            // jamming lasts 1.9 seconds.
            BuffManager.State_Stealth.Apply(OwnerUID, OwnerUID, StealthDuration - EstimatedLatency, 0, 0);
            BuffManager.State_TargetJamming.Apply(OwnerUID, OwnerUID, TargetJammingDuration - EstimatedLatency, 0, 0);
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, DisableDuration - EstimatedLatency, 0, 0);
            // Phase reuses DisableDuration as its length.
            BuffManager.State_Phase.Apply(OwnerUID, OwnerUID, DisableDuration - EstimatedLatency, 0, 0);
            entity.SetStealthAmounts(1);
            entity.DoDeathMedia();
            // Only the owning client strips grapple buffs, grapple debuffs and movement-impairing
            // debuffs, and it wraps the removals in a synched unapply block.
            if (entity.IsLocal == 1)
            {
                BuffManager.BeginSynchedUnapply();
                entity.RemoveBuffsByType(BuffType.Grapple);
                entity.RemoveDebuffsByType(BuffType.Grapple);
                entity.RemoveDebuffsByType(BuffType.MoveImpare);
                BuffManager.EndSynchedUnapply();
            }

            // A random angle in [0, 2π) picks the decoy's spot on a circle of DecoyRadius around
            // ActivationPosition, on the ground plane Y = 0.
            double angle = MathUtil.TwoPi * ClientManager.Rand.NextDouble();

            Decoy = new PositionNode(new Vector3(ActivationPosition.X + (float)System.Math.Cos(angle) * DecoyRadius, 0, ActivationPosition.Y + (float)System.Math.Sin(angle) * DecoyRadius));
            ClientManager.AddAIDecoy(OwnerUID, Decoy, 0.95f, 0.5f, 1.5f);
        }

        public override void UpdateLocalAbilityLogic()
        {
            CommonUpdate();
            base.UpdateLocalAbilityLogic();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            CommonUpdate();
            base.UpdateRemoteAbilityLogic();
        }

        /// <summary>
        /// Runs on local and remote copies. Once DecoyLifetime seconds have passed since
        /// ActivationTime, it sets the decoy's Live flag to 0 and drops the reference so the check
        /// stops.
        /// </summary>
        private void CommonUpdate()
        {
            if (Decoy != null && (ClientManager.TotalElapsedGameTimeSeconds - ActivationTime) >= DecoyLifetime)
            {
                Decoy.Live = 0;
                Decoy = null;
            }
        }

        /// <summary>
        /// Sends the owner's velocity, which ReadActivationPacket on the receiving side stores in
        /// ActivationDirection for ActivateRemote.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteOwnerVelocity();
        }
        public override void ReadActivationPacket()
        {
            ActivationDirection = ReadOwnerVelocity();
        }

        /// <summary>
        /// The ability starts only for damage to this owner on the owning client, while the owner
        /// is alive, with shield at exactly 0 and hull at or below HullRatioThreshold. TryActivate
        /// decides whether it actually activates.
        /// </summary>
        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (recieverUID == OwnerUID)
            {
                Entity entity = ClientManager.EByID[OwnerUID];
                if (entity.IsLocal == 1 && entity.Live == 1 && (entity.Statistics.Shield.Current == 0) && ((entity.Statistics.Hull.Current * entity.Statistics.Hull.AbsoluteMaxReciprocal) <= HullRatioThreshold))
                {
                    DamageDealerUID = dealerUID;
                    TryActivate(false);
                }
            }
        }

        public override Ability Clone()
        {
            return new FeignDeath(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
        }

        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
}
