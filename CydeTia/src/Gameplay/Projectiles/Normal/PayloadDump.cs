/*
 * Payload dumped from an owner: it is launched with a given velocity that friction bleeds off, and
 * it only begins to hit enemies after a per-Index activation time. Index selects its friction,
 * activation time and death burst from the parallel DumpPayload tables. AccelerationRate splits
 * two behaviours. A positive rate plays a loop sound, trails smoke in the owner's faction colour
 * and accelerates along its rotation. A rate of zero gets a random spin angle and no thrust. An
 * optional light sprite follows the projectile's rotation.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Missions;
using CydeTia.Interfaces;
using CydeTia.Util;
using Color = Microsoft.Xna.Framework.Color;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class PayloadDump : Projectile
    {
        /// <summary>
        /// Stays null when the constructor got an empty animation name; Update checks for null
        /// before touching it.
        /// </summary>
        public AnimatedSprite Light;
        /// <summary>
        /// Position in the DumpPayload tables (Frictions, ActivationTimes and the burst and
        /// explosion tables); must be valid for each one.
        /// </summary>
        public byte Index;

        public PayloadDump(ushort ownerUID, ProjectileAbility ability, string lightAnimation, Vector2 initialVelocity, float angularVelocity, byte index)
            : base(ownerUID, ability)
        {
            Velocity = initialVelocity;
            // Facing starts along the launch velocity; DoRotationLogic may replace it with a
            // random angle.
            RotateToVelocityDirection();

            InitializeLightAnimation(lightAnimation);

            AngularVelocity = angularVelocity;
            DoRotationLogic();

            // Set last; Update and OnDeathMedia are the members that read it.
            Index = index;
        }

        public PayloadDump(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, string lightAnimation, Vector2 initialVelocity, float angularVelocity, byte index)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Velocity = initialVelocity;
            RotateToVelocityDirection();

            InitializeLightAnimation(lightAnimation);

            AngularVelocity = angularVelocity;
            DoRotationLogic();

            Index = index;
        }
        public PayloadDump(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, string lightAnimation, Vector2 initialVelocity, float angularVelocity, byte index)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Velocity = initialVelocity;
            RotateToVelocityDirection();

            InitializeLightAnimation(lightAnimation);

            AngularVelocity = angularVelocity;
            DoRotationLogic();

            Index = index;
        }

        protected override void Initialize()
        {
            TintColor = Color.White;

            // Both hit counts start at zero; Update enables enemy hits once the activation time
            // has passed.
            HitsFriendly = 0;
            HitsEnemy = 0;

            #region Acceleration sound and smoke

            // Only a thrusting payload gets the loop sound and the smoke trail.
            if (AccelerationRate > 0)
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, "longbow", this);

                // Smoke uses the owner's faction BrightTint, so it is looked up through EByID by
                // OwnerUID.
                Color smokeColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

                VStreamBatch.AddEmitter(
                    Lifetime,
                    MathUtil.LerpRand(0.7f, 0.8f),
                    "smokeThick",
                    BlendType.Alpha,
                    this,
                    smokeColor,
                    smokeColor,
                    0f,
                    VStreamData.Smoke,
                    0.2f,
                    MathUtil.LerpRand(10f, 14f),
                    MathUtil.LerpRand(10f, 14f),
                    MathUtil.LerpRand(0.125f, 0.175f),
                    MathUtil.LerpRand(125f, 175f),
                    MathUtil.LerpRand(10f, 20f),
                    -1f,
                    1f,
                    -0.1f,
                    TimeBetweenSynchs,
                    0.5f,
                    MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f),
                    2f,
                    0.8f,
                    false,
                    false,
                    float.MinValue
                );
            }

            #endregion
        }

        private void InitializeLightAnimation(string lightAnimation)
        {
            // An empty string means no light at all; Light is then left null.
            if (lightAnimation != "")
            {
                Light = ClientManager.AddAnimatedSprite(
                    lightAnimation,
                    AnimationType.Loop,
                    BlendType.Additive,
                    ClientManager.EByID[OwnerUID].Faction.Tint,
                    255,
                    ref TDManager.ScaleAlphaRotationZero,
                    0f,
                    ref TDManager.ScaleAlphaRotationZero,
                    0f,
                    Lifetime,
                    1f,
                    1f,
                    0f,
                    0f,
                    0f,
                    0f,
                    0f,
                    this,
                    0
                );

                //the light doesn't blend, if the alpha is up above 255
                Light.Tint.A = 255;
            }
        }

        /// <summary>
        /// For a payload with no thrust, replaces the velocity-based facing with a random angle in
        /// [0, 2π).
        /// </summary>
        private void DoRotationLogic()
        {
            if (AccelerationRate == 0)
            {
                Rotation = (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi;
            }
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Friction for this Index, adjusted by ClientManager.TimeSmoothMultiplier, scales the
            // velocity down.
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(DumpPayload.Frictions[Index], ClientManager.TimeSmoothMultiplier);
            // Facing follows Rotation each update, and thrust below is applied along that facing.
            SetFaceDirectionToRotation();

            // With AccelerationRate zero this is a zero vector, so only the launch velocity and
            // friction move the payload.
            Acceleration = FaceDirection * AccelerationRate;

            if (Light != null)
            {
                // Keeps the light sprite turned the same way as the payload.
                Light.Rotation = Rotation;
            }

            //if enough time has elapsed since firing the weapon go hit enemies now
            if (Lifetime - LifetimeRemaining >= DumpPayload.ActivationTimes[Index])
            {
                // Once set, it is not cleared again in this class.
                HitsEnemy = 1;
            }

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        //very simple quick onDeathMedia effects
        protected override void OnDeathMedia()
        {
            // Burst effect data, colour multipliers, size, velocity alignment and particle count
            // all come from DumpPayload tables at Index. Size is ImpactRadius times that Index's
            // scale multiplier, and the current velocity is passed in as well.
            ParticleCreator.Burst(
                Position,
                Velocity,
                DumpPayload.BurstData[Index],
                DumpPayload.BurstColorMultipliers[Index],
                ImpactRadius * DumpPayload.BurstScaleMultipliers[Index],
                1f,
                DumpPayload.BurstRotateToVelocityDir[Index],
                DumpPayload.BurstAmountMultipliers[Index], 
                false
            );

            // Each Index has its own explosion cue.
            AudioManager.PlaySound3D(SBType.Explosion, DumpPayload.ExplosionCueNames[Index], ref Position);
        }

        //add a way to quickly kill the dump payload
        public override void Kill(bool writeKillPacket = false)
        {
            // Turns on enemy hits before the base Kill, even if the activation time hasn't passed
            // yet.
            HitsEnemy = 1;
            base.Kill(writeKillPacket);
        }
    }
}
