/*
 * Implements a rocket boost. On activation the owner receives a boost buff for Duration, along
 * with a field and a smoke emitter attached to its ship. Every update checks the emitter. When its
 * lifetime ends or the ship dies, the local owner explodes at its current position, damaging
 * everything the circle query returns, and sends that position so remote copies can play the
 * explosion. Emitter is the shared state: it is non-null while the rocket is burning and is
 * carried over when the ability moves to a new owner.
 */
using System;
using System.Linq;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Fields;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Gameplay.Abilities.MovementAbilities
{
    public class TheRocket : Ability
    {
        /// <summary>
        /// Extra thrust used here only in the AI's estimate of how far a boost could carry the
        /// ship.
        /// </summary>
        public const float Thrust = 20f;
        public float Duration;
        public float Radius;
        public float Damage;

        /// <summary>
        /// Non-null while the boost is running. CommonUpdate uses it to detect when to explode.
        /// </summary>
        public VStreamEmitter Emitter;

        public TheRocket(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float duration, float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            Radius = radius;
            Damage = damage;

            IsAEAbility = true;
            IsMovementAbility = true;
        }

        protected TheRocket(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float duration, float radius, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload,
            globalCooldown, id)
        {
            Duration = duration;
            Radius = radius;
            Damage = damage;
        }

        public override void Activate()
        {
            // The local owner starts the field at its full duration.
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1f);
            CommonActivate(0f);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // The remote field is shortened by the latency. For example, a Duration of 3 with 0.3
            // seconds of latency gives a ratio of 0.9, so the field lasts 2.7 seconds.
            CreateField(ClientManager.EByID[OwnerUID], Vector2.Zero, 1f - EstimatedLatency / Duration);
            // The remote buff uses the owner-specific latency measured from the network activation
            // time.
            CommonActivate(NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime));
            base.ActivateRemote(latency);
        }

        public override void CreateField(Interfaces.IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            Entity ship = ClientManager.EByID[OwnerUID];
            var dur = durationLeftRatio * Duration;
            // The field has type Null, follows the ship, plays the "theRocketLoop" sound and
            // carries no field effects.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID, dur, 1, 1, ship,
                null, null, null, Color.White, "theRocketLoop", new FieldEffect[0]));
            Color c = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // The emitter's lifetime equals the field's duration, so expiry in CommonUpdate lines
            // up with the end of the field. The random ranges vary the smoke on each use.
            Emitter = VStreamBatch.AddEmitter(Duration * durationLeftRatio, MathUtil.LerpRand(.5f, .575f), "smokeThick",
                BlendType.Alpha, ship, c, c, 0f, VStreamData.Smoke, 0.5f,
                MathUtil.LerpRand(8f, 10f), MathUtil.LerpRand(8f, 10f), MathUtil.LerpRand(.125f, .175f),
                MathUtil.LerpRand(450f, 500f), MathUtil.LerpRand(10f, 25f), -1,
                1f, -.1f, .333f, .5f, MathUtil.LerpRand(.3f, .35f), 2, .8f);
        }

        private void CommonActivate(float latency)
        {
            // Do client and server logic
            BuffManager.TheRocketBoost.Apply(OwnerUID, OwnerUID, Duration - latency);
        }

        private void DoExplosionMedia()
        {
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_EnergeticBurst,
                ClientManager.EByID[OwnerUID].Faction.BrightTint, Radius, 1f);
            AudioManager.PlaySound3D(SBType.Explosion, "theRocketExplosion", ActivationPosition);
            // Clearing Emitter stops CommonUpdate from exploding twice on a copy that has received
            // the update packet.
            Emitter = null;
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
            // Do server and client logic
            if (Emitter != null)
            {
                Entity ship = ClientManager.EByID[OwnerUID];
                // The rocket explodes either when its emitter burns out or when the ship dies
                // first.
                if (Emitter.Lifetime <= 0 || ship.Live == 0)
                {
                    // Only the local owner, and only while allowed to use hostile abilities, deals
                    // damage. Otherwise the emitter is just dropped, with no explosion.
                    if (ship.IsLocal == 1 && ship.CanUseHostileAbility > 0)
                    {
                        // The current ship position becomes the explosion center. That center is
                        // both the query point and the value sent in the update packet.
                        ActivationPosition = ship.Position2D;
                        ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius,
                            true, true);
                        // The position packet is written before the hits are applied. The tick hit
                        // packet follows the hit logic, and the lists are cleared before the media
                        // plays.
                        WriteUpdatePacket();
                        DoLocalHitLogic();
                        WriteTickHitPacket();
                        ClearHitLists();
                        DoExplosionMedia();
                    }
                    Emitter = null;
                }
            }
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity sourceEntity = ClientManager.EByID[OwnerUID];
            Entity target = ClientManager.EByID[entityUID];
            // The damage direction points from the target toward the rocket owner.
            target.DealDirectDamage(this, Damage, OwnerUID, sourceEntity.Position2D - target.Position2D);
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            // Friendly hits take the same damage path as enemy hits.
            OnEnemyHit(entityUID);
        }

        public override void WriteUniqueActivationData()
        {
            // Sending the activation time lets remote copies compute the latency-adjusted buff.
            WriteActivationTime();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTime();
        }

        public override void WriteUniqueUpdatePacket()
        {
            WriteActivationPosition();
        }

        public override void ReadUpdatePacket(float latency)
        {
            ReadActivationPosition();
            // Remote copies play the explosion as soon as they learn the position, which also
            // clears their Emitter.
            DoExplosionMedia();
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                var toActivate = 0f;
                if (ai.HasMovementLOS)
                {
                    var s = ai.Statistics;
                    // The estimate adds max speed to the total thrust divided by mass. For
                    // example, a speed of 5, a combined thrust of 100 and a reciprocal mass of .01
                    // give 6, so a 2-second Duration reaches 6 × 60 × 2 = 720.
                    var acceleration = s.Speed.Max + (s.EngineThrust.Max + s.AfterburnerThrust.Max + TheRocket.Thrust) * s.Mass.MaxReciprocal;
                    var potentialDistTraveled = acceleration * 60f * Duration;
                    // The score is signed facing squared, times distance over reach capped at 1,
                    // times the health-and-shield fraction to the power 0.25. For example, facing
                    // .8, distance 360 of 720 and half health give .64 × .5 × .84 ≈ .27. Facing
                    // away makes the score negative.
                    toActivate = ai.FaceDirectionDotToMoveTarget * Math.Abs(ai.FaceDirectionDotToMoveTarget) * Math.Min(1f, ai.DistanceToMoveTarget / potentialDistTraveled)
                        * (float)Math.Pow((ai.Statistics.Hull.Current + ai.Statistics.Shield.Current) / (ai.Statistics.Hull.AbsoluteMax + ai.Statistics.Shield.AbsoluteMax), .25);
                }
                // Generic avoidance can still trigger the boost when there is no movement line of
                // sight. Its score is scaled by GlobalCooldownMedium, and the larger of the two
                // scores wins.
                return Math.Max(toActivate, AIShip.DoGenericAvoidanceLogic(this, ai, 500f, false, false, false, 1f) * GlobalCooldownMedium);
            }
            // Without a target the rocket is never chosen.
            return 0;
        }

        public override Ability Clone()
        {
            return new TheRocket(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, Duration, Radius, Damage);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            var theRocket = originalAbility as TheRocket;
            // The running emitter moves to the new ability instance and is retargeted, so the
            // smoke and explosion follow the new owner.
            Emitter = theRocket.Emitter;
            if (Emitter != null)
            {
                Emitter.Target = newOwner;
            }
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
