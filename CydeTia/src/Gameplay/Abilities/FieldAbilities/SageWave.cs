/*
 * Sends a wave forward from the activation point. Two nodes travel along ActivationDirection at
 * Speed while spreading sideways up to Amplitude, and whatever lies between them is hit on each
 * update. CommonActivate attaches lines, emitters, sprites and a looping sound to BaseNode,
 * EndNode and SoundNode. UpdateCommon then moves those nodes, runs a laser-style collision between
 * them and pushes hit enemies and projectiles. The nodes stay Live until Duration has passed, and
 * UniqueCanActivate refuses a new wave until then.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.Cameras;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class SageWave : Ability
    {
        /// <summary>
        /// Duration is in seconds and Speed in distance per second. Amplitude is each node's
        /// largest sideways offset from the centre line, and Frequency is the rate, in radians per
        /// second, at which that offset grows.
        /// </summary>
        public float Duration, Speed, Force,
                     Amplitude, Frequency, Width;

        protected PositionNode BaseNode, EndNode, SoundNode;
        protected VStreamEmitter Emitter;

        public SageWave(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte payload, float duration, float speed, float force,
            float amplitude, float width, float expandTime) : base(name, type,
            alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsSageAbility = true;
            Duration = duration;
            Speed = speed;
            Force = force;
            Amplitude = amplitude;
            Width = width;
            // Frequency makes the sine reach PiOver2 after expandTime seconds. Example: expandTime
            // 0.5 gives Frequency π, so at 0.25 s the offset is sin(π/4) ≈ 0.71 of Amplitude, and
            // from 0.5 s on it stays at full Amplitude.
            Frequency = MathHelper.PiOver2 / expandTime;
        }
        protected SageWave(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte payload, float globalCooldown, float duration, float speed, 
            float force, float amplitude, float width, float frequency, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, 
                payload, globalCooldown, id)
        {
            Duration = duration;
            Speed = speed;
            Force = force;
            Amplitude = amplitude;
            Width = width;
            Frequency = frequency;

            // The nodes are created here, so each clone owns its own set.
            BaseNode = new PositionNode(Vector3.Zero);
            EndNode = new PositionNode(Vector3.Zero);
            SoundNode = new PositionNode(Vector3.Zero);
        }

        public override bool UniqueCanActivate()
        {
            // Live stays 1 until UpdateCommon sees Duration pass, so a second wave is refused
            // while one is running. The error message shows elapsed time as a fraction of
            // Duration.
            if (BaseNode.Live == 1)
            {
                if (CanAddErrorMessage())
                    AddErrorMessage(ErrorMessage.AbilityOnCooldown, delegate() { return (ClientManager.TotalElapsedGameTimeSeconds -
                        ActivationTime) / Duration; }, 0.0f);

                return false;
            }

            return true;
        }
        public override void Activate()
        {
            CommonActivate();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        public void CommonActivate()
        {
            // Marks all three nodes live and places them at the start point; UpdateCommon spreads
            // them apart from the next update on.
            BaseNode.Live = 1;
            EndNode.Live = 1;
            SoundNode.Live = 1;
            BaseNode.SetPosition(ActivationPosition);
            BaseNode.SetPosition(ActivationPosition);
            EndNode.SetPosition(ActivationPosition);
            EndNode.SetPosition(ActivationPosition);
            SoundNode.SetPosition(ActivationPosition);
            SoundNode.SetPosition(ActivationPosition);

            AudioManager.PlaySound3D(SBType.Ability, "sageWaveRelease",
                ref ActivationPosition, 1.0f);
            AudioManager.PlaySmartSound3D(SBType.Loop, "sageWave",
                SoundNode, 1.0f);

            // subCol is the faction tint with alpha 80, a translucent copy used for the Electrical
            // lines.
            Color col = ClientManager.EByID[OwnerUID].Faction.BrightTint,
                subCol = col;
            subCol.A = 80;

            // Each line joins BaseNode and EndNode, so it stretches as the nodes separate.
            LineBatch.AddDoubleAttachedLine(BaseNode, EndNode, Width * 0.33f, Duration,
                subCol, LineDataManager.Electrical, 1.0f, 1.0f, 1.0f, true, 0.0f);
            LineBatch.AddAttachedLine(BaseNode, EndNode, Width * 0.33f, Duration,
                col, LineDataManager.Zap,
                1.3f, 1.9f, 1.0f, true, 0.0f);
            LineBatch.AddAttachedLine(EndNode, BaseNode, Width * 0.33f, Duration,
                col, LineDataManager.Zap,
                1.5f, 2.1f, 1.0f, true, 0.0f);
            LineBatch.AddDoubleAttachedLine(BaseNode, EndNode, Width * 0.66f, Duration,
                subCol, LineDataManager.Electrical, 0.5f, 1.0f, 1.0f, true, 0.0f);
            LineBatch.AddDoubleAttachedLine(BaseNode, EndNode, Width * 0.66f, Duration,
                col, LineDataManager.Zap, 0.65f, 1.9f, 1.0f, true, 0.0f);
            LineBatch.AddDoubleAttachedLine(EndNode, BaseNode, Width * 0.66f, Duration,
                col, LineDataManager.Zap, GlobalCooldownMedium, 2.1f, 1.0f, true, 0.0f);

            TempEmitter baseEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, 100000000.0f,
                TempEmitterDataManager.SageSurgeDoubleScale, Color.White, BaseNode, Width * 0.7f, 0.65f),
                endEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, 100000000.0f,
                TempEmitterDataManager.SageSurgeDoubleScale, Color.White, EndNode, Width * 0.7f, 0.65f);
            baseEmitter.Emitter.BlendType = endEmitter.Emitter.BlendType = BlendType.Distortion;
            baseEmitter.Emitter.ColorMultiplier.A = endEmitter.Emitter.ColorMultiplier.A = 127;

            ClientManager.AddAnimatedSprite("atmosphere", AnimationType.Loop,
                BlendType.Additive, col, 255, ref TDManager.ScaleAlphaRotationZero,
                200.0f * 0.001f, ref TDManager.ScaleAlphaRotationZero, 200.0f * 0.001f,
                Duration, Width * GlobalCooldownMedium, Width, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, BaseNode, 0);
            ClientManager.AddAnimatedSprite("atmosphere", AnimationType.Loop,
                BlendType.Additive, col, 255, ref TDManager.ScaleAlphaRotationZero,
                200.0f * 0.001f, ref TDManager.ScaleAlphaRotationZero, 200.0f * 0.001f,
                Duration, Width * GlobalCooldownMedium, Width, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, EndNode, 0);

            // OneOver60 is 1/60, so a Speed measured per second becomes a distance per 60 Hz
            // frame for the node.
            IANode node = ClientManager.AddIANode(ActivationPosition +
                ActivationDirection * Width, ActivationDirection * Speed * MathUtil.OneOver60,
                Vector2.Zero, 1.0f, Duration);

            // Attached to the IANode, which starts Width ahead of the activation point and moves
            // forward each frame.
            Emitter = VStreamBatch.AddEmitter(Duration, 1.0f, "sineDouble", BlendType.Distortion,
                node, Color.White, Color.White, 0.0f, VStreamData.Engine, 1.0f, 0.25f,
                Amplitude * 0.2f, 0.275f, 200.0f * 2.0f, 0.0f, -1.0f, 1.0f, 0.0f, 0.5f,
                0.0f, 0.5f, 2.0f, 0.0f, true, true, float.MinValue);
        }
        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();

            UpdateCommon();
        }
        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();

            UpdateCommon();
        }
        private void UpdateCommon()
        {
            // Measured from ActivationTime, which ReadActivationPacket has already shifted on
            // remote clients.
            float elapsed = ClientManager.TotalElapsedGameTimeSeconds - ActivationTime;

            if (elapsed < Duration)
            {
                // The centre moves Speed * elapsed along the direction. normal is the direction
                // turned a quarter turn, so (1,0) gives (0,-1). The nodes sit angle either side of
                // the centre, which makes their gap 2 * angle.
                Vector2 direction = ActivationDirection;
                Vector2 baseV2 = ActivationPosition + direction * Speed * elapsed,
                    normal = new Vector2(direction.Y, -direction.X);
                float angle = (float)Math.Sin(Math.Min(MathHelper.PiOver2,
                    elapsed * Frequency)) * Amplitude;
                Vector2 baseExpandedPosition = baseV2 + normal * angle;
                Vector2 endExpandedPosition = baseV2 - normal * angle;
                BaseNode.SetPosition(baseExpandedPosition);
                EndNode.SetPosition(endExpandedPosition);
                Vector2 collisionSeperator = endExpandedPosition - baseExpandedPosition;
                // Epsilon keeps the division below from dividing by zero at elapsed 0, when both
                // nodes coincide and the gap is 0.
                float magnitude = (float)Math.Sqrt(collisionSeperator.X *
                    collisionSeperator.X + collisionSeperator.Y * collisionSeperator.Y) +
                    MathUtil.Epsilon;
                Emitter.WidthRatio = angle * GlobalCooldownLong;

                collisionSeperator.X /= magnitude;
                collisionSeperator.Y /= magnitude;
                // Sound plays from the point on the segment nearest the listener. The listener's X
                // and Z serve as the 2D plane, matching OnEnemyHit, where 2D Y maps to world Z.
                SoundNode.SetPosition(MathUtil.FindPointOnLineSegmentClosestToPoint(baseExpandedPosition,
                    collisionSeperator, magnitude, new Vector2(AudioManager.Listener.Position.X,
                    AudioManager.Listener.Position.Z)));

                // GetLaserCollisions works from ActivationPosition and ActivationDirection, so
                // these are set to the base node and to the unit vector toward the end node, over
                // length magnitude. They are restored before DoLocalHitLogic, so later code and
                // the next update see the wave's real start point and travel direction.
                Vector2 originalActivationPosition = ActivationPosition,
                    originalActivationDirection = ActivationDirection;
                ActivationDirection = collisionSeperator;
                ActivationPosition = baseExpandedPosition;
                ClientManager.GetLaserCollisions(this, magnitude, Width, 1, 1, 0, 1, 0, false);
                ActivationDirection = originalActivationDirection;
                ActivationPosition = originalActivationPosition;

                DoLocalHitLogic();
                ClearHitLists();
            }
            else
            {
                // Clearing Live ends the wave and lets UniqueCanActivate pass again.
                BaseNode.Live = 0;
                EndNode.Live = 0;
                SoundNode.Live = 0;
            }
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity entity = ClientManager.EByID[entityUID];
            // The push scales with the reciprocal of mass (MaxReciprocal) and with
            // TimeSmoothMultiplier; 2D X and Y go to world X and Z. Example: Force 100,
            // MaxReciprocal 0.01 and a multiplier of 1 add 1 unit of velocity along the direction
            // on each call.
            float force = Force * entity.Statistics.Mass.MaxReciprocal *
                ClientManager.TimeSmoothMultiplier;
            entity.SimulationState.Velocity.X += ActivationDirection.X * force;
            entity.SimulationState.Velocity.Z += ActivationDirection.Y * force;
        }
        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            // Projectiles get half the push, divided by their own Mass, applied to their 2D X and
            // Y velocity.
            float force = Force * ClientManager.TimeSmoothMultiplier / projectile.Mass;
            force *= 0.5f;
            projectile.Velocity.X += ActivationDirection.X * force;
            projectile.Velocity.Y += ActivationDirection.Y * force;
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();

            // ActivationTime is moved forward by EstimatedLatency and back by the owner's measured
            // latency. Example: a time of 10.0, EstimatedLatency 0.1 and a measured latency of
            // 0.15 give 9.95.
            ActivationTime += EstimatedLatency;
            ActivationTime -= NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Tests a ray from the AI ship along its facing, half the wave's full travel distance
            // long and Amplitude wide, then clears the hits and restores the real activation data.
            // Each enemy hit adds 0.25 and the avoidance result adds half its value: three enemies
            // and an avoidance of 0 give 0.75.
            Vector2 originalActivationPosition = ActivationPosition,
                originalActivationDirection = ActivationDirection;
            ActivationPosition = ai.Position2D;
            ActivationDirection = ai.SimulationState.FaceDirection;
            ClientManager.GetLaserCollisions(this, Speed * Duration * 0.5f, Amplitude, 1, 1, 0, 0, 0, false);
            float value = HitEnemyEntityUIDs.Count * 0.25f +
                AIShip.DoGenericAvoidanceLogic(this, ai, 500.0f, false, true, false, 1.0f) *
                0.5f;
            ClearHitLists();
            ActivationPosition = originalActivationPosition;
            ActivationDirection = originalActivationDirection;
            return value;
        }
        public override Ability Clone()
        {
            // Passes the derived Frequency straight to the protected constructor instead of
            // recomputing it from expandTime.
            return new SageWave(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, Duration, Speed, Force, Amplitude, Width, Frequency, ID);
        }
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            // The new owner's copy takes over the original's nodes and ActivationTime, so a wave
            // already in flight keeps being driven and still blocks reactivation.
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
            SageWave newAbility = originalAbility as SageWave;
            BaseNode = newAbility.BaseNode;
            EndNode = newAbility.EndNode;
            SoundNode = newAbility.SoundNode;
            ActivationTime = newAbility.ActivationTime;
        }
    }
}
