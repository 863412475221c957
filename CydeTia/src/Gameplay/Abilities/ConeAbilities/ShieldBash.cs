/*
 * Implements a melee cone bash that also acts as a directional shield while it charges.
 * BeginChargeIndicator creates a long-lived shield node, and each update keeps that node in front
 * of the owner. While the node exists, ModifyDirectDamage (a handler on the global direct-damage
 * event) turns part of the incoming frontal damage into an energy change. Activation spawns three
 * fading shield images, applies a buff to the owner and plays a sound. Each hit enemy takes damage
 * and a mass-scaled push. Dispose removes the node and the event handler.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class ShieldBash : ConeAbility
    {
        //constants
        public const float Mitigation = 0.5f;
        /// <summary>
        /// Energy change per point of mitigated damage; a negative value, so absorbed damage drains
        /// energy.
        /// </summary>
        public const float EnergyPerDamage = -0.25f;
        /// <summary>
        /// Exponent applied to the facing dot product; 0.5 is a square root, which widens the
        /// mitigation falloff.
        /// </summary>
        const float MitigatePower = 0.5f;
        /// <summary>
        /// Multiple of the owner's bounding radius at which the shield node sits in front of the
        /// ship.
        /// </summary>
        const float ShieldOffset = 1.25f;

        //fields
        public float Damage, Force;
        /// <summary>
        /// Charge-indicator node. It is non-null only between InitNode and DisposeNode, and that
        /// window also turns mitigation on.
        /// </summary>
        IANode Node = null;

        //constructor
        public ShieldBash(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, PersistentCone cone, float damage, float force)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, "", cone)
        {
            Damage = damage;
            Force = force;
            IsMeleeAbility = true;
            IsAEAbility = false;
            WritesRelativeHitPositions = true;
        }
        private ShieldBash(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, PersistentCone cone, ushort id, float damage, float force)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, "", cone, id)
        {
            Damage = damage;
            Force = force;
            // The damage hook is subscribed in this constructor, which Clone uses, and it stays
            // attached until Dispose removes it.
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        //behavior
        public override bool UniqueCanActivate()
        {
            return true;
        }
        public override void Activate()
        {
            base.Activate();
            CommonActivate();
        }
        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            CommonActivate();
        }
        private void CommonActivate()
        {
            //get base datas
            Entity owner = ClientManager.EByID[OwnerUID];
            // The buff is shortened by the estimated latency, so it ends in step with the cooldown
            // on other clients.
            float duration = Cooldown - EstimatedLatency;
            float previousAlpha = Mitigation;
            Color previousColor = DrawUtil.EnergyTint;
            Vector2 direction = owner.DisplayState.FaceDirection;
            Vector2 position = owner.Position2D;
            float dispersion = MathUtil.Epsilon;
            // Scales the cone length by twice the cone angle over root two, which equals
            // Cone.Length * ConeAngle * √2.
            float length = Cone.Length * Cone.ConeAngle * 2 * MathUtil.OneOverRootTwo;
            for (int i = 0; i < 3; i++)
            {
                //iaNode
                IANode node = ClientManager.AddIANode(position, (direction * (Cone.Length / (previousAlpha * 60.0f))) + owner.Velocity2D, Vector2.Zero, 1.0f, previousAlpha);

                //attachedModel
                ClientManager.AddAttachedModel(node, SimpleModelManager.Shield, previousColor, BlendType.Additive, previousAlpha,
                dispersion, length, 1.0f, 1.0f, 0.0f, 2.0f, 0.0f,
                (float)Math.Atan2(-direction.Y, direction.X), -1.1780972f, 0.0f, 0.0f, 0.0f, 0.0f, false, 0.35f);
                // Each of the three images gets a smaller alpha than the one before it.
                previousAlpha *= GlobalCooldownMedium;
            }

            //state change
            BuffManager.DSP_ShieldBash.Apply(OwnerUID, OwnerUID, duration, direction.X, direction.Y);

            //sound
            AudioManager.PlaySmartSound3D(SBType.Ability, "shieldBash", ClientManager.EByID[OwnerUID], 1.0f);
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
        private void CommonUpdate()
        {
            if (Node != null)
            {
                //update iaNode position and velocity - updating velocity fixes some occasional strangeness with effects
                Entity owner = ClientManager.EByID[OwnerUID];
                // Places the node at 1.25 bounding radii along the facing direction; a radius of
                // 40 puts it 50 units ahead.
                Node.SetPosition(owner.Position2D + (owner.DisplayState.FaceDirection * owner.BoundingSphere.Radius * ShieldOffset));
                Node.Velocity.X = owner.DisplayState.FaceDirection.X;
                // The 2D facing Y is written into the node's Z velocity, so the ground plane is
                // X/Z.
                Node.Velocity.Z = owner.DisplayState.FaceDirection.Y;
            }
        }
        public override void BeginChargeIndicator(IANode node)
        {
            //base fields
            InitNode();
            base.BeginChargeIndicator(node);
        }
        private void InitNode()
        {
            //get base datas
            Entity owner = ClientManager.EByID[OwnerUID];
            float dispersionDist = owner.BoundingSphere.Radius * ShieldOffset * Cone.ConeAngle * 2 * MathUtil.OneOverRootTwo;

            //iaNode
            Node = ClientManager.AddIANode(owner.Position2D, Vector2.Zero, Vector2.Zero, 1.0f, float.MaxValue);
            // Positions the node at once, so it does not sit at the ship centre until the next
            // update.
            CommonUpdate();

            //attached model
            ClientManager.AddAttachedModel(Node, SimpleModelManager.Shield, DrawUtil.EnergyTint, BlendType.Additive, float.MaxValue,
                dispersionDist, dispersionDist, 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, -1.1780972f, 0.0f, 0.0f, 0.0f, 0.0f, true, MathUtil.Epsilon);
        }
        public override void EndChargeIndicator(IANode node)
        {
            //dispose entity
            DisposeNode();

            //base fields
            base.EndChargeIndicator(node);
        }
        private void DisposeNode()
        {
            if (Node != null)
            {
                Node.LifetimeRemaining = 0.0f;
                Node = null;
            }
        }
        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // The event fires for all damage, so only hits on this owner during charging are
            // changed.
            if (recieverUID == OwnerUID && Node != null)
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                // The ratio is √max(0, dot) × 0.5: a hit straight along the facing (dot 1) gives
                // 0.5, dot 0.25 gives 0.25, and a dot of zero or below gives nothing.
                float mitigateRatio = (float)(Math.Pow(Math.Max(0.0f, Vector2.Dot(hitDirection, owner.DisplayState.FaceDirection)), MitigatePower)) * Mitigation;
                float mitigated = damage * mitigateRatio;
                owner.EffectStatistic(StatType.Energy, mitigated * EnergyPerDamage, OwnerUID, false);
                // With 40 damage and a ratio of 0.5, the owner takes 20 damage and 20 × -0.25 = -5
                // energy; the reduced value goes both into the ref argument and into the return
                // value.
                damage -= mitigated;

            }
            return damage;
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity hit = ClientManager.EByID[entityUID];
            // The hit direction passed is from the struck entity toward the owner.
            hit.DealDirectDamage(this, Damage, OwnerUID, ClientManager.EByID[OwnerUID].Position2D - hit.Position2D, true);
            ParticleCreator.Burst(hit.Position2D, hit.SimulationState.Velocity * 0.25f, BurstDataManager.E_Sparks, Color.White, 25.0f, 1.0f, 1, 1.0f, false);
            // The push points away from the activation position and shrinks with mass: Force 500
            // and a reciprocal mass of 0.01 give an impulse of 5.
            hit.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, SVector2.Normalize(hit.Position2D - ActivationPosition) * Force * hit.Statistics.Mass.MaxReciprocal, BuffManager.F_Light, 0.5f);
        }

        public override void WriteUniqueActivationData()
        {
            // The time is written before the base data, and ReadActivationPacket reads them in
            // that same order.
            WriteActivationTime();
            base.WriteUniqueActivationData();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            base.ReadActivationPacket();
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            bool shouldMeleeAvoid = false;
            return AIShip.DoGenericAvoidanceLogic(this, ai, 150.0f, false, false, shouldMeleeAvoid, 1.0f);
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Takes the larger of the boosted base score and one minus the charge desire; for
            // example, base 0.4 gives 0.5 and a charge score of 0.3 gives 0.7, so the result is
            // 0.7.
            return Math.Max(base.ShouldActivateUniqueLogic(ai) * 1.25f, 1.0f - ShouldBeginCharging(ai));
        }
        public override Ability Clone()
        {
            return new ShieldBash(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Cone, ID, Damage, Force);
        }

        public override void Dispose()
        {
            if (Node != null)
            {
                Node.LifetimeRemaining = 0.0f;
                Node = null;
            }
            // Unsubscribing stops a disposed ability from still changing its owner's damage and
            // lets the global event release it.
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }
    }
}
