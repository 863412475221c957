/*
 * Turns the owner's current velocity into a melee dash whose damage grows with speed and maximum
 * mass. Activate clamps and stores the velocity, pushes the owner with an opposing impulse, and
 * spawns an after-image field. It then sends the velocity, position, time and first hits, and
 * ActivateRemote rebuilds the same result from the velocity it receives. Each local tick gathers
 * hits, sends them and clears the lists, and OnEnemyHit deals the stored Damage. On clones the
 * heat cost is taken out of normal cost handling and applied to the owner after activation
 * instead.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities.MovementAbilities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Networking;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Audio;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class GhostJoust : Ability
    {
        /// <summary>
        /// Damage per unit of speed per unit of the owner's maximum mass.
        /// </summary>
        public float DamagePerInertia;
        /// <summary>
        /// Lifetime of the after-image and field; ShouldActivateUniqueLogic multiplies it by 60 to
        /// compare it with frame counts.
        /// </summary>
        public float Duration;

        /// <summary>
        /// Clamped velocity at activation, sent in the activation packet and reused for the
        /// impulse, the after-image's drift and the direction of each hit.
        /// </summary>
        private Vector2 ActivationVelocity;
        /// <summary>
        /// Recomputed on every local and remote activation, before any hit reads it.
        /// </summary>
        private float Damage;
        private float HeatReduction;

        public GhostJoust(string name, AbilityType type, AbilityAlignment alignment,
                        float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float damagePerInertia, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsMovementAbility = true;
            IsMeleeAbility = true;

            DamagePerInertia = damagePerInertia;
            Duration = duration;
        }
        protected GhostJoust(string name, AbilityType type, AbilityAlignment alignment,
                                 float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                                 float globalCooldown, ushort id, float damagePerInertia, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            DamagePerInertia = damagePerInertia;
            Duration = duration;
            // Clones move the configured heat cost here, negated, and zero HeatCost so cost
            // handling skips heat; Activate applies it to the owner afterwards. Templates built by
            // the public constructor keep HeatReduction at 0.
            HeatReduction = -HeatCost;
            HeatCost = 0f;
        }
        public override void Activate()
        {
            // Speed is capped at twice top speed: with top speed 20 and speed 50, vMag is 40; with
            // DamagePerInertia 0.01 and maximum mass 200, Damage is 0.01 * 40 * 200 = 80.
            Entity e = ClientManager.EByID[OwnerUID]; float vMag = Math.Min(e.VelocityMagnitude, e.GetTopSpeed() * 2f);
            ActivationVelocity = e.VelocityDirection * vMag; Damage = DamagePerInertia * vMag * e.Statistics.Mass.Max;
            CommonActivate(e.VelocityDirection, vMag);
            CreateField(null, ActivationPosition, 1f, 1f);
            // Hits found here stay in the hit lists through base.Activate and are cleared only
            // after it; WriteUniqueActivationData writes an on-activate hit packet.
            DoLocalHitLogic();
            base.Activate();
            ClearHitLists();
            // Applies the negated heat cost stored by the clone constructor.
            e.EffectStatistic(Items.StatType.Heat, HeatReduction, e.UID, true);
        }
        public override void ActivateRemote(float latency)
        {
            // The magnitude is rebuilt from the half-precision velocity that was received; Epsilon
            // keeps the division below from being by zero when that velocity is zero.
            float vMag = (float)Math.Sqrt(ActivationVelocity.X * ActivationVelocity.X + ActivationVelocity.Y * ActivationVelocity.Y) + MathUtil.Epsilon;
            Damage = DamagePerInertia * vMag * ClientManager.EByID[OwnerUID].Statistics.Mass.Max;
            CommonActivate(ActivationVelocity / vMag, vMag);
            // The field is shortened by the share of its lifetime lost to latency: Duration 2 and
            // EstimatedLatency 0.2 give a ratio of 0.9.
            CreateField(null, ActivationPosition, 1f - (EstimatedLatency / Duration), 1f);
        }

        private void CommonActivate(Vector2 velocityDirection, float velocityMagnitude)
        {
            Entity e = ClientManager.EByID[OwnerUID];
            // Impulse opposite the activation velocity, applied at the activation position.
            e.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, -ActivationVelocity, null, 1f, 0f, ActivationPosition);
            e.StopAllEntityStates();
            //Create FX. Velocity Direction is set to 0 if StopAllEntityStates had any effect.
            ParticleCreator.Burst(ActivationPosition, velocityDirection, BurstDataManager.C_AllStop, new Color(210, 200, 200, 255), velocityMagnitude * 2.75f, 1f, 0, (float)Math.PI * .125f);
            // Sound power rises by 0.075 per unit of speed and is capped at 1, which it reaches at
            // about 13.3.
            AudioManager.PlaySound3D(SBType.Loop, "ghostJoust", ref ActivationPosition, 1f).SetPowerRatio(MathHelper.Clamp(velocityMagnitude * 0.075f, 0f, 1f));
        }
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            Entity e = ClientManager.EByID[OwnerUID];
            float dur = Duration * durationLeftRatio;
            // The after-image starts at the activation position, with 2D Y mapped to 3D Z. It
            // takes the owner's current yaw and drifts along the activation velocity for the
            // scaled duration.
            GameModelAfterImage gmai = TransperencyAndDistortionManager.Instance.AddAfterImage(e.GetGameModel(), new Vector3(ActivationPosition.X, 0, ActivationPosition.Y), new Vector3(0, e.DisplayState.Rotation, 0), new Vector3(ActivationVelocity.X, 0, ActivationVelocity.Y), dur);
            AudioManager.PlaySmartSound3D(SBType.Loop, "ghostJoustLoop", gmai, 1f);
            // The field follows the after-image, uses the owner's bounding radius and routes its
            // effect back to this ability.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, (ushort)ID, dur, e.BoundingSphere.Radius, 0, gmai,
                                                         null, EmitterManager.F_ShipBreaks_Generic, TempEmitterDataManager.Friction,
                                                         Color.White, "", new AbilityFieldEffect(this, 1, 0, 1, 0, 0, 0)));
        }
        public override void UpdateLocalAbilityLogic()
        {
            // Clearing after the tick packet keeps any hit from being sent twice.
            DoLocalHitLogic();
            WriteTickHitPacket();
            ClearHitLists();
            base.UpdateLocalAbilityLogic();
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            // Damage is pushed along the reverse of the activation velocity.
            ClientManager.EByID[entityUID].DealDirectDamage(this, Damage, OwnerUID, -ActivationVelocity, true);
        }

        public override void WriteUniqueActivationData()
        {
            // Write order must match ReadActivationPacket exactly: velocity, position, time, then
            // hits.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            WriteActivationPosition();
            WriteActivationTime();
            WriteOnActivateHitPacket();
        }
        public override void ReadActivationPacket()
        {
            ActivationVelocity = NetManager.ReadHalfVector2();
            ReadActivationPosition();
            ReadActivationTime();
            ReadHitPacket();
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                Entity e = ClientManager.EByID[ai.TargetUID];
                // Collision time is found in the XZ plane, with the AI's radius enlarged by (1 +
                // OneMinusPiloting).
                float time = MathUtil.CalculateTimeToBallCollision(ai.Position2D, new Vector2(ai.DisplayState.Velocity.X, ai.DisplayState.Velocity.Z),
                                     ai.BoundingSphere.Radius * (1f + ai.OneMinusPiloting), e.Position2D, new Vector2(e.DisplayState.Velocity.X, e.DisplayState.Velocity.Z),
                                     e.BoundingSphere.Radius);
                float durFrames = Duration * 60f;
                // Only a collision predicted within the joust's duration scores, and a negative
                // time gives 0. With Duration 1 (60 frames), a collision in 15 frames and speed
                // 100, the score is sqrt(0.75) * 100 * 0.2, about 17.3.
                if (time >= 0 && time < durFrames)
                    return (float)Math.Sqrt(1f - time / durFrames) * ai.VelocityMagnitude * .2f;
            }
            return 0f;
        }
        public override Ability Clone()
        {
            // Goes through the protected constructor, which is the one that moves HeatCost into
            // HeatReduction.
            return new GhostJoust(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, DamagePerInertia, Duration);
        }
    }
}
