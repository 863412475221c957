/*
 * A charged dash. While charging, the owner is disabled, a crosshair shrinks around it and two
 * afterimages close in on its sides. On activation the owner is pushed along ActivationDirection,
 * gets smoke trails, particles and afterimages, and carries a FalconDive state buff for the
 * latency-shortened stun time. When that buff is removed, a live local owner checks for enemies
 * within Radius, damages them, plays the explosion, sends update and hit packets and clears its
 * hit lists. A short disable and two further buffs follow for every owner. EffectiveAcceleration
 * is computed locally and sent in the activation packet, so remote copies push with the same
 * value.
 */
using System;
using System.Linq;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Audio;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class FalconDive : Ability
    {
        public float Damage;
        public float Radius;
        public float Force;
        public float DisableTime;

        /// <summary>
        /// Force times the owner's reciprocal maximum mass, e.g. Force 200 on mass 50 gives 4. Set
        /// in Activate, or read from the activation packet on remote copies.
        /// </summary>
        float EffectiveAcceleration;

        /// <summary>
        /// The disable applied for the charge; CommonActivate ends it early if it is still set.
        /// </summary>
        Buff ChargeDisable;
        AttachedModel Model;

        /// <summary>
        /// Mirrored afterimages that charging slides in from the owner's sides; both are ended and
        /// nulled in EndChargeIndicator.
        /// </summary>
        GameModelAfterImage Left = null;
        GameModelAfterImage Right = null;

        public FalconDive(string name, float cooldown, float heatCost, float energyCost, float damage, float radius, float force, float disableTime)
            : base(name, AbilityType.Movement, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0.0f, 0.0f, 0)
        {
            Damage = damage;
            Radius = radius;
            Force = force;
            DisableTime = disableTime;

            // Set only in this constructor; the constructor below, which Clone uses, does not set
            // them.
            IsMovementAbility = true;
            IsAEAbility = true;
        }

        public FalconDive(string name, float cooldown, float heatCost, float energyCost, float damage, float radius, float force, float disableTime, float globalCooldown, ushort id)
            : base(name, AbilityType.Movement, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0.0f, 0.0f, 0, globalCooldown, id)
        {
            Damage = damage;
            Radius = radius;
            Force = force;
            DisableTime = disableTime;

            // Event subscriptions happen only in this constructor. Dispose removes them with fresh
            // delegates, which works because delegate equality compares target and method.
            EventManager.OnBuffUnapply += new BuffEvent(OnBuffRemove);
            EventManager.OnSpawn += new EventManager.UIDEvent(OnSpawn);
        }

        public override void BeginChargeIndicator(IANode node)
        {
            Entity effOwner = ClientManager.EByID[OwnerUID];
            // The owner is disabled for the whole possible charge time, and the buff is flagged as
            // added through an event.
            ChargeDisable = BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, ChargingAbility.MaxChargeTime, 0, 0);
            ChargeDisable.AddedThroughEvent = true;

            // One full turn spread over MaxChargeTime*60 steps, e.g. a 1 second charge gives 2π/60
            // per step.
            float spinRate = MathHelper.TwoPi / (ChargingAbility.MaxChargeTime * 60.0f);

            Model = ClientManager.AddAttachedModel(node, SimpleModelManager.CrossHair, effOwner.Faction.Tint, BlendType.Additive, float.MaxValue, 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f, 0.0f, 0.0f, spinRate, 0.0f, 1, false, 0.35f);
            Left = TransperencyAndDistortionManager.Instance.AddAfterImage( effOwner.GetGameModel(), ChargingAbility.MaxChargeTime, 1.0f, 0.0f);
            Right = TransperencyAndDistortionManager.Instance.AddAfterImage(effOwner.GetGameModel(), ChargingAbility.MaxChargeTime, 1.0f, 0.0f);

            ClientManager.AddAfterImageGenerator(new GameModelAfterImageAttachGen(Left, Left, ChargingAbility.MaxChargeTime, 0.5f, 1.0f, 0.075f) { ElapsedTickTime = 0 });
            ClientManager.AddAfterImageGenerator(new GameModelAfterImageAttachGen(Right, Right, ChargingAbility.MaxChargeTime, 0.5f, 1.0f, 0.075f) { ElapsedTickTime = 0 });
            // True only from the start of the charge until CommonActivate or a respawn of the
            // owner clears it.
            DisabledActivateEnabled = true;
        }
        public override void UpdateChargeIndicator(IANode node, float chargeRatio)
        {
            base.UpdateChargeIndicator(node, chargeRatio);
            Entity effOwner = ClientManager.EByID[OwnerUID];
            node.SetPosition(effOwner.Position2D);

            if (Model != null)
            {
                // The crosshair shrinks linearly to nothing as charging completes: radius 10 at
                // ratio 0.4 gives (1-0.4)*10*5 = 30.
                Model.ScaleStart = (1.0f - chargeRatio) * effOwner.BoundingSphere.Radius * 5.0f;
                Model.ScaleEnd = Model.ScaleStart;
            }

            if (Left != null)
            {
                float off = effOwner.BoundingSphere.Radius * 5.0f * (1.0f - chargeRatio);
                // The facing direction rotated a quarter turn gives the sideways axis; the
                // afterimages sit at plus and minus this offset, with 2D Y mapped to the model's
                // Z.
                Vector2 side = new Vector2(-effOwner.DisplayState.FaceDirection.Y, effOwner.DisplayState.FaceDirection.X);
                side *= off;

                Left.Position.X = effOwner.Position2D.X + side.X;
                Left.Position.Z = effOwner.Position2D.Y + side.Y;

                Right.Position.X = effOwner.Position2D.X - side.X;
                Right.Position.Z = effOwner.Position2D.Y - side.Y;
            }
        }
        public override void EndChargeIndicator(IANode node)
        {
            base.EndChargeIndicator(node);

            Model = null;

            // Zeroing the lifetimes ends both afterimages; nulling the fields stops
            // UpdateChargeIndicator from moving them.
            Left.LifetimeRemaining = 0f;
            Right.LifetimeRemaining = 0f;
            Left = null;
            Right = null;
        }

        public override void Activate()
        {
            Entity effOwner = ClientManager.EByID[OwnerUID];
            // Computed before CommonActivate, which reads it to build the impulse.
            EffectiveAcceleration = Force * effOwner.Statistics.Mass.MaxReciprocal;
            CommonActivate();
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            // The stun is shortened by measured latency but kept positive: DisableTime 0.5 with
            // latency 0.1 gives 0.4, and latency 0.7 falls back to Epsilon.
            float latencyTime = NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
    
            float adjustedStunTime = Math.Max(DisableTime - latencyTime, MathUtil.Epsilon);
            Entity effOwner = ClientManager.EByID[OwnerUID];
            // The impulse is the activation direction scaled by EffectiveAcceleration on both
            // axes.
            Vector2 force = new Vector2(ActivationDirection.X * EffectiveAcceleration, ActivationDirection.Y * EffectiveAcceleration);
            effOwner.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, force, null, 1.0f, 0.0f, ActivationPosition);


            Color tint = effOwner.Faction.BrightTint;
            TempEmitter tempEmit;

            VStreamBatch.AddEmitter(adjustedStunTime, MathUtil.LerpRand(0.9f, 1.1f), "smokeThick", BlendType.Additive, effOwner, tint, tint, 0, VStreamData.Smoke,
                                               0.5f, MathUtil.LerpRand(5f, 7f), MathUtil.LerpRand(5f, 7f), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(175f, 225f), 0, -1, 1, 0, 0.1f,
                                               0.5f, MathUtil.LerpRand(0.25f, 0.5f), 2f, 0.8f, false, true, float.MinValue);
            VStreamBatch.AddEmitter(adjustedStunTime, MathUtil.LerpRand(0.9f, 1.1f), "smokeBand", BlendType.Additive, effOwner, tint, tint, 0, VStreamData.Smoke,
                                                0.5f, MathUtil.LerpRand(5f, 7f), MathUtil.LerpRand(5f, 7f), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(175f, 225f), 0, -1, 1, 0, 0.1f,
                                                0.5f, MathUtil.LerpRand(0.25f, 0.5f), 2f, 0.8f, false, true, float.MinValue);
            ParticleCreator.Burst(effOwner.Position2D, Vector2.Zero, BurstDataManager.E_HeatWaveNoTint, tint, effOwner.BoundingSphere.Radius * 5, 1.0f, 0, GlobalCooldownMedium, false);
            tempEmit = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat, adjustedStunTime, TempEmitterDataManager.Overheat, effOwner.Faction.BrightTint, effOwner,
                                                        effOwner.BoundingSphere.Radius, 0.2f);

            // The overheat emitter's particles live 1.5 times longer, and their velocity is scaled
            // by GlobalCooldownMedium.
            tempEmit.Emitter.LifetimeMultiplier *= 1.5f;
            tempEmit.Emitter.VelocityMultiplier *= GlobalCooldownMedium;

            ClientManager.AddDistanceBasedAfterImageGenerator(effOwner, adjustedStunTime, adjustedStunTime, 1f, effOwner.BoundingSphere.Radius);
            // This buff lasts as long as the trails, and its removal triggers the explosion in
            // OnBuffRemove.
            Buff falconDive = BuffManager.State_FalconDive.Apply(OwnerUID, OwnerUID, adjustedStunTime, 0.0f, 0.0f);
            falconDive.AddedThroughEvent = true;

            // Ends the charge disable at once so the owner is no longer held by it during the
            // dash.
            if (ChargeDisable != null)
            {
                ChargeDisable.DurationLeft = 0;
                ChargeDisable = null;
            }


            AudioManager.PlaySmartSound3D(SBType.Ability, "joust", effOwner, 1.0f);
            DisabledActivateEnabled = false;
        }

        public void OnBuffRemove(Buff b)
        {
            // Every buff removal arrives here, so only this owner's FalconDive state buff is acted
            // on.
            if (b.EffectedEntityUID == OwnerUID && b.ID == BuffManager.State_FalconDive.ID)
            {
                Entity effOwner = ClientManager.EByID[OwnerUID];
                // Only the live local owner detects hits and sends packets. Remote copies get the
                // explosion through ReadUpdatePacket.
                if (effOwner.Live == 1 && effOwner.IsLocal == 1)
                {
                    // The blast centres on where the dive ended. The hit lists are cleared last,
                    // after hit logic, media and both packets.
                    ActivationPosition = effOwner.Position2D;
                    ClientManager.GetEnemyCircleCollisions(this, effOwner.Position2D, Radius, true, true);
                    DoLocalHitLogic();
                    ExplodeMedia();
                    WriteUpdatePacket();
                    WriteTickHitPacket();
                    ClearHitLists();
                }

                // This runs on every matching removal, local or not: a 0.25 second disable plus
                // two buffs for the same span.
                float unstoppableTime = 0.25f;
                BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, unstoppableTime, 0.0f, 0.0f);
                BuffManager.F_Hard.Apply(OwnerUID, OwnerUID, unstoppableTime, 0.0f, 0.0f);
                BuffManager.F_Medium.Apply(OwnerUID, OwnerUID, unstoppableTime, 0.0f, 0.0f);
            }
        }
        public void OnSpawn(ushort uid)
        {
            if (OwnerUID == uid)
            {
                DisabledActivateEnabled = false;
            }
        }


        private void ExplodeMedia()
        {
            // Twelve sprites with an argument falling from 1 toward 0.1 as 0.1^(i/12): i=0 gives
            // 1, i=6 about 0.32, i=11 about 0.12.
            int numExplosions = 12;
            IANode node = ClientManager.AddIANode(ActivationPosition, Vector2.Zero,Vector2.Zero, Radius, 1.0f);

            Color tint = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            for (int i = 0; i < numExplosions; i++)
            {
                ClientManager.AddAnimatedSprite("falcon", AnimationType.None, BlendType.Additive, tint, 127, ref TDManager.ScaleAlphaRotationZero,
                    (float)Math.Pow(0.1f, (float)i / (float)numExplosions), ref TDManager.AlphaRotationZero, 0.25f, 0.0f, 1.0f, 1.0f, 0, 0, 0, 0, 0, node, 0);
            }

            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_EnergeticBurst, tint, Radius, 1, 1, 1.0f, false);
            AudioManager.PlaySound3D(SBType.Ability, "falcon", ActivationPosition, 1.0f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity hit = ClientManager.EByID[entityUID];
            hit.DealDirectDamage(this, Damage, OwnerUID, ActivationPosition - hit.Position2D);
        }
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            // Sent at half precision, so remote copies receive a rounded acceleration.
            NetManager.Writer.WriteAsHalfSingle(EffectiveAcceleration);
        }
        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            EffectiveAcceleration = NetManager.Reader.ReadHalfSingle();
        }
        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationPosition();
        }
        /// <summary>
        /// Remote copies take the end position from the packet and play the explosion there.
        /// </summary>
        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            ExplodeMedia();
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // Scores zero without a target or a clear movement line of sight.
            if (ai.TargetUID == 0)
                return 0.0f;

            if (!ai.HasMovementLOS)
                return 0.0f;

            Entity target = ClientManager.EByID[ai.TargetUID];
            // Projects the target forward by its velocity over the charge and stun time, at 60
            // steps per second.
            Vector2 targetPoweredPosition = target.Position2D + (target.Velocity2D * (ChargingAbility.MaxChargeTime + DisableTime) * 60);

            // Projects the AI forward by its drift during the charge plus a dash along its facing
            // of DisableTime*75 times its top speed.
            Vector2 aiPoweredPosition = ai.Position2D + (ai.Velocity2D * ChargingAbility.MaxChargeTime * 60) + ai.SimulationState.FaceDirection * DisableTime * 75f * ai.GetTopSpeed();
            Vector2 offset = new Vector2(targetPoweredPosition.X - aiPoweredPosition.X, targetPoweredPosition.Y - aiPoweredPosition.Y);

            float length = (float)Math.Sqrt(offset.X * offset.X + offset.Y * offset.Y);

            // Closeness of the two projections scored against a reach of
            // Radius*(1+OneMinusPiloting): Radius 100 and OneMinusPiloting 0.2 give 120. A
            // distance of 60 then gives 0.5, raised to Piloting 0.8 for about 0.57. Anything
            // beyond the reach scores zero.
            return (float)Math.Pow(Math.Max(0.0f, 1 - (length / (Radius * (1 + ai.OneMinusPiloting)))), ai.Piloting);
        }

        public override Ability Clone()
        {
            // Uses the constructor that subscribes to the buff and spawn events and keeps
            // GlobalCooldown and ID.
            return new FalconDive(Name, Cooldown, HeatCost, EnergyCost, Damage, Radius, Force, DisableTime, GlobalCooldown, ID);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes both handlers so a disposed instance no longer reacts to buff removals or
            // spawns.
            EventManager.OnBuffUnapply -= new BuffEvent(OnBuffRemove);
            EventManager.OnSpawn -= new EventManager.UIDEvent(OnSpawn);
        }

    }
}
