/*
 * A two-stage melee ability built around a flail world object. The first cast spawns the flail and
 * attaches buffs, sprites and a field that holds a gravity effect and a ticking ability effect.
 * Later casts only "flick" the existing flail with an impulse along the aim, and each flick resets
 * the cooldown to the short FlickCooldown. UniqueCanActivate records which stage applies in
 * IsCreateActivate, which is written first in the activation packet so that remote clients follow
 * the same path. Each local update runs the hit logic and sends a tick hit packet, and OnEnemyHit
 * zaps and damages each target. When the flail dies, OnDeath clears it and restarts the full
 * cooldown.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.SpecialCases
{
    public class ElectricFlail : Ability
    {
        public const float Scale = 40f;
        /// <summary>
        /// The speed added along the aim at spawn, and also the size of each flick impulse.
        /// </summary>
        private const float Speed = 6f;
        private const float FlickCooldown = 0.3333f; //allow for max 3 flicks/sec

        public float Duration, Force, Radius, TickInterval, DamagePerTick;

        /// <summary>
        /// The spawn velocity, which is sent to remote clients as a half-precision vector.
        /// </summary>
        private Vector2 ActivationVelocity;
        private Entity Flail;
        /// <summary>
        /// True when the next activation should spawn a new flail, and false when it should flick
        /// the existing one.
        /// </summary>
        private bool IsCreateActivate;
        /// <summary>
        /// The flail's UID read from a spawn packet, used by ActivateRemote to find the flail.
        /// </summary>
        private ushort SpawnUID;

        public ElectricFlail(string name, float cooldown, float energyCost, float heatCost, float duration, float force, float radius, float tickInterval, float damagePerTick)
            : base(name, AbilityType.Hostile, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0)
        {
            Duration = duration;
            Force = force;
            Radius = radius;
            TickInterval = tickInterval;
            DamagePerTick = damagePerTick;

            IsAEAbility = true;
            IsMeleeAbility = true;
        }

        private ElectricFlail(string name, float cooldown, float energyCost, float heatCost, float duration, float globalCooldown, ushort id,
            float force, float radius, float tickInterval, float damagePerTick)
            : base(name, AbilityType.Hostile, AbilityAlignment.Hostile, cooldown, energyCost, heatCost, 0, 0, 0, globalCooldown, id)
        {
            Duration = duration;
            Force = force;
            Radius = radius;
            TickInterval = tickInterval;
            DamagePerTick = damagePerTick;

            // Only this constructor, which Clone uses, subscribes to OnDeath. Dispose removes the
            // handler.
            EventManager.OnDeath += OnDeath;
        }

        /// <summary>
        /// Never blocks a cast. It only decides whether the cast spawns or flicks, based on whether
        /// a flail is held.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            if (Flail != null)
            {
                IsCreateActivate = false;
            }
            else
            {
                IsCreateActivate = true;
            }

            return true;
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            if (Button != null)
            {
                ActivationDirection = Button.Direction;
                ActivationDirection.Y *= -1.0f;
            }

            if (IsCreateActivate)
            {
                // The flail inherits the owner's motion. An owner velocity of (2,0) with an aim of
                // (0,1) gives (2,6).
                ActivationVelocity = owner.Velocity2D + ActivationDirection * Speed;

                Flail = ClientManager.CreateAndAddWObject(ActivationPosition, ActivationVelocity, WObjectData.EFlail, OwnerUID, owner.Faction.Type, true);

                CreateField(Flail, Vector2.Zero, 1.0f);

                // After a spawn, the next flick is ready in FlickCooldown scaled by the owner's
                // cooldown multiplier: 0.3333 s at a multiplier of 1.
                CooldownRemaining = FlickCooldown * owner.Statistics.CooldownMultiplier.Max; //update from the flick's max cooldown

                //update from flail's position for AI activated (matters more in case of late readin)
                ActivationPosition = Flail.Position2D;
            }
            else
            {
                DoFlickLogic();
            }

            //comment if going to do it at a higher level
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            if (IsCreateActivate)
            {
                // Remote clients pick up the entity the sender created, using the UID from the
                // packet, and give it the sent velocity as an impulse.
                Flail = ClientManager.EByID[SpawnUID];
                Flail.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, ActivationVelocity, position: ActivationPosition);

                CreateField(Flail, Vector2.Zero, 1.0f);
            }
            else
            {
                DoFlickLogic();
            }
        }

        /// <summary>
        /// The target is cast to WObject and becomes Flail. A durationLeftRatio of exactly 1 marks
        /// a fresh field. Only then are the buffs and the flick sound applied, while other ratios
        /// shorten the field.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1.0f)
        {
            WObject targetEntity = target as WObject;
            Flail = targetEntity;
            targetEntity.AttachedModel.EmissiveTint = targetEntity.Faction.BrightTintV4;

            AudioManager.PlaySmartSound3D(SBType.Loop, "electricFlailLoop", targetEntity, distanceMultiplier: 1);

            float durationLeft;

            //starter field-only logic
            if (durationLeftRatio == 1.0f)
            {
                // Latency is subtracted so the buffs end at about the same moment on every client.
                durationLeft = Duration - EstimatedLatency;

                BuffManager.G_ElectricFlail.Apply(OwnerUID, targetEntity.UID, durationLeft, 0, 0);

                // Doom is applied to the flail, with the flail as its own source, for the same
                // duration.
                BuffManager.Doom.Apply(targetEntity.UID, targetEntity.UID, durationLeft, 0, 0);

                AudioManager.PlaySmartSound3D(SBType.Ability, "electricFlailFlick", Flail, distanceMultiplier: 1);
            }

            Color brightTint = targetEntity.Faction.BrightTint;

            ClientManager.AddAnimatedSprite("overload", AnimationType.Loop, BlendType.Additive, brightTint, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, Duration, 1.75f, 1.75f, 0, 0, 0, 0, 0.025f, targetEntity, 0);

            ClientManager.AddAnimatedSprite("overload", AnimationType.Loop, BlendType.Additive, brightTint, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, Duration, 1.5f, 1.5f, 0, 0, 0, 0, -0.03f, targetEntity, 0);

            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, brightTint, 200, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, Duration, 4.0f, 4.0f, 0, 0, 0, 0, 0, target, 0);

            // The field's lifetime is Duration times the ratio: a Duration of 8 at 0.5 gives 4
            // seconds. The AbilityFieldEffect ticks at TickInterval and refers back to this
            // ability.
            Field field = new Field(FieldType.Gravity, true, false, OwnerUID, ID, Duration * durationLeftRatio, Radius, 0, targetEntity, null, null, null, Color.White, "",
                                    new SGravityFieldEffect(Force, 1, 0, targetEntity, 0.0f, 1.1f, false), new AbilityFieldEffect(this, 0, TickInterval, 1, 0, 0, 0));

            ClientManager.ActiveFields.AddLast(field);
        }

        private void DoFlickLogic()
        {
            // A flick does nothing if the flail has already died.
            if (Flail != null)
            {
                //only update activation position from local player, since only it should ever read in history
                if (ClientManager.EByID[OwnerUID].IsLocal == 1) ActivationPosition = Flail.Position2D;

                // A flick sets a velocity change of Speed along the aim and, unlike the spawn,
                // does not add the owner's velocity.
                Flail.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(ActivationDirection.X * Speed, ActivationDirection.Y * Speed), position: ActivationPosition);

                AudioManager.PlaySmartSound3D(SBType.Ability, "electricFlailFlick", Flail, distanceMultiplier: 1);

                CooldownRemaining = FlickCooldown * ClientManager.EByID[OwnerUID].Statistics.CooldownMultiplier.Max; //update from the flick's max cooldown

                // The tether line to the owner lasts exactly as long as the new cooldown.
                LineBatch.AddAttachedLine(Flail, ClientManager.EByID[OwnerUID], 10, CooldownRemaining, new Color(255, 40, 25), LineDataManager.ElectricFlail, 1, 1, 0, 1, true);
            }
        }

        public override void UpdateLocalAbilityLogic()
        {
            DoLocalHitLogic(); //this will take care of flickering the flail back
            // Hits are written into the tick packet before the lists are cleared for the next
            // update.
            WriteTickHitPacket();
            ClearHitLists();

            base.UpdateLocalAbilityLogic();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // A local copy so that the whole hit uses one flail even if Flail is cleared
            // meanwhile.
            Entity flail = Flail;

            if (flail != null) //due to race condition where projectile hits before abilities get updated and destroyed
            {
                Entity source = ClientManager.EByID[OwnerUID];
                Entity hit = ClientManager.EByID[entityUID];

                LineBatch.AddAttachedLine(flail, hit, 10, 0.175f, source.Faction.BrightTint, LineDataManager.Zap, 1, 1, 1, true);
                LineBatch.AddAttachedLine(hit, flail, 8, 0.175f, source.Faction.BrightTint, LineDataManager.Zap, -1.25f, 0.8f, 1, true);

                // The damage direction points from the hit entity toward the flail.
                hit.DealDirectDamage(this, DamagePerTick, OwnerUID, flail.Position2D - hit.Position2D);

                AudioManager.PlaySoundOnRay(SBType.Ability, "electricFlailZap", hit.Position2D, flail.Position2D, 1.0f);
            }
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            //no check for this.Flail == null since it doesn't save this.Flail at the time of the cast
            if (dead == Flail)
            {
                CooldownRemaining = Cooldown;
                Flail = null;
            }

            return false;
        }

        #region Sending

        public override void WriteUniqueActivationData()
        {
            // The stage flag goes first because ReadActivationPacket needs it to choose which
            // fields follow.
            NetManager.Writer.Write(IsCreateActivate);

            if (IsCreateActivate)
            {
                // A spawn sends UID, velocity, position and time. A flick sends position, time and
                // the full-precision direction.
                NetManager.Writer.Write(Flail.UID);
                NetManager.WriteAsHalfVector2(ActivationVelocity);
                WriteActivationPosition();
                WriteActivationTime();
            }
            else
            {
                WriteActivationPosition();
                WriteActivationTime();
                NetManager.Writer.Write(ActivationDirection);
            }
        }

        #endregion Sending

        #region Reading

        public override void ReadActivationPacket()
        {
            IsCreateActivate = NetManager.Reader.ReadBoolean();

            if (IsCreateActivate)
            {
                SpawnUID = NetManager.Reader.ReadUInt16();
                ActivationVelocity = NetManager.ReadHalfVector2();
                ReadActivationPosition();
                ReadActivationTime();
            }
            else
            {
                ReadActivationPosition();
                ReadActivationTime();
                ActivationDirection = NetManager.Reader.ReadVector2();
            }
        }

        #endregion Reading

        #region AI

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];

                float distance;
                Vector2 normalizedVector;

                //if shouldn't recast, check pos based off of flail
                if (Flail != null)
                {
                    // With a flail out, the AI aims from the flail rather than from the ship.
                    // Epsilon keeps the division safe when the two overlap.
                    normalizedVector = target.Position2D - Flail.Position2D;

                    distance = (float)Math.Sqrt(normalizedVector.X * normalizedVector.X + normalizedVector.Y * normalizedVector.Y) + MathUtil.Epsilon;
                    normalizedVector.X /= distance;
                    normalizedVector.Y /= distance;
                }
                else
                {
                    //otherwise use simulated value
                    distance = ai.DistanceToSimulatedTarget;
                    normalizedVector = ai.NormalizedVectorToSimulatedTarget;
                }

                const float sideDistance = 750;
                // The aim is rotated by a random angle of up to ±3π/4, scaled by OneMinusPiloting.
                // A value of 0 aims straight at the target.
                float sideMultiplier = MathHelper.Lerp(-(float)Math.PI / 2f - (float)Math.PI / 4f, (float)Math.PI / 2f + (float)Math.PI / 4f, (float)ClientManager.Rand.NextDouble()) * ai.OneMinusPiloting;
                float cosR = (float)Math.Cos(sideMultiplier), sinR = (float)Math.Sin(sideMultiplier);

                ActivationDirection.X = normalizedVector.X * cosR - normalizedVector.Y * sinR;
                ActivationDirection.Y = normalizedVector.X * sinR + normalizedVector.Y * cosR;

                float attractiveness =   MathHelper.Clamp(distance / sideDistance, 0, 1);
                // Smoothstep of distance over 750: 375 gives 0.5, 750 gives 1, so the weight 1
                // minus this falls to 0 at range; beyond 750 it stays at 0.
                attractiveness = (3 - 2 * attractiveness) * attractiveness * attractiveness;

                // The time since the last cast, clamped to 0..1, gives zero weight right after a
                // spawn or flick and lets it ramp back up over one second.
                return (1 - attractiveness) * MathHelper.Clamp(ClientManager.TotalElapsedGameTimeSeconds - ActivationTime, 0, 1); //for flick cooldown and spawn idle
            }
            else
            {
                return 0;
            }
        }

        #endregion AI

        public override Ability Clone()
        {
            return new ElectricFlail(Name, Cooldown, EnergyCost, HeatCost, Duration, GlobalCooldown, ID, Force, Radius, TickInterval, DamagePerTick);
        }

        public override void Dispose()
        {
            base.Dispose();

            EventManager.OnDeath -= OnDeath;
        }
    }
}
