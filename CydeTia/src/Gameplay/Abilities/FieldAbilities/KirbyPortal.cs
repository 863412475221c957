/*
 * A two-stage targeted ability. The first activation opens a gravity portal behind the target.
 * When an enemy is hit, OnEnemyHit closes the portal, pulls that enemy onto the owner, shrinks it
 * and holds it with six buffs kept in AbsorbBuffs. While those buffs last, the next activation
 * switches to launch mode, and so does their running out, through UpdateLocalAbilityLogic. Launch
 * mode places the captured enemy at ActivationPosition, disables it, pushes it along
 * ActivationDirection and ends the absorb buffs. UniqueCanActivate chooses ActivateType, which is
 * written first in the activation packet and read back on remote clients, so Activate and
 * ActivateRemote share CommonActivationLogic. Portal, AbsorbBuffs[0] and TargetUID form the shared
 * state that each stage checks.
 */
using System;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Buffs;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class KirbyPortal : TargettedAbility
    {
        /// <summary>
        /// The stage is chosen in UniqueCanActivate and sent as one byte, so remote clients run the
        /// same branch.
        /// </summary>
        private enum ActivationType : byte
        {
            Portal,
            Launch
        }

        private const float FadeTime = 1.0f;
        /// <summary>
        /// Seconds the portal lasts, before CreateField shortens it for latency.
        /// </summary>
        public float PortalDuration;
        /// <summary>
        /// Strength given to the gravity effect; its square root also sets the emitter scale.
        /// </summary>
        public float PortalMass;
        public float PortalRadius;
        /// <summary>
        /// Extra gap, beyond the target's radius and the portal's diameter, used when placing the
        /// portal.
        /// </summary>
        public float PortalOffsetLength;
        /// <summary>
        /// The open portal, or null when none is open; UniqueCanActivate needs null before it
        /// allows a new portal.
        /// </summary>
        [NonSerialized]
        public Field Portal;

        /// <summary>
        /// How long a captured enemy is held, before latency is subtracted.
        /// </summary>
        public float AbsorbedDuration;
        /// <summary>
        /// Buffs holding the captured enemy; a non-null slot 0 (the lock-to-owner buff) marks that
        /// an enemy is held.
        /// </summary>
        [NonSerialized]
        public Buff[] AbsorbBuffs;

        /// <summary>
        /// Launch impulse, multiplied by the target's Mass.MaxReciprocal when applied.
        /// </summary>
        public float LaunchForce;
        /// <summary>
        /// Disable and spin time after launch, before latency is subtracted.
        /// </summary>
        public float LaunchOutOfControlDuration;

        private ActivationType ActivateType;

        /// <summary>
        /// The owner's velocity at launch, taken from the 3D X and Z components; remote clients
        /// read it from the packet.
        /// </summary>
        private Vector2 ActivationVelocity;

        public TempEmitter AbsorbEmitter;

        public SmartCue3D AbsorbSound;

        /// <summary>
        /// Scratch output for the AI projectile scan.
        /// </summary>
        private Vector2 DirectionToIntersection;

        public KirbyPortal(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
                           float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                           float portalDuration, float portalMass, float portalRadius, float portalOffsetLength,
                           float absorbedDuration, float launchForce, float launchOutOfControlDuration, float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            PortalDuration = portalDuration;
            PortalMass = portalMass;
            PortalRadius = portalRadius;
            PortalOffsetLength = portalOffsetLength;

            AbsorbedDuration = absorbedDuration;

            LaunchForce = launchForce;
            LaunchOutOfControlDuration = launchOutOfControlDuration;

            CanHitImmovable = false;
        }

        protected KirbyPortal(string name, AbilityType type, AbilityAlignment alignment, float cooldown,
                              float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                              float globalCooldown, ushort id,
                              float portalDuration, float portalMass, float portalRadius, float portalOffsetLength,
                              float absorbedDuration, float launchForce, float launchOutOfControlDuration, float range)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id, range)
        {
            PortalDuration = portalDuration;
            PortalMass = portalMass;
            PortalRadius = portalRadius;
            PortalOffsetLength = portalOffsetLength;

            AbsorbedDuration = absorbedDuration;

            LaunchForce = launchForce;
            LaunchOutOfControlDuration = launchOutOfControlDuration;

            // Six slots, one for each buff applied in OnEnemyHit, so a clone starts with an empty
            // array.
            AbsorbBuffs = new Buff[6];

            CanHitImmovable = false;
        }

        public override bool UniqueCanActivate()
        {
            // Nothing open and nothing held means the portal stage, which still goes through the
            // base check.
            if(Portal == null && AbsorbBuffs[0] == null)
            {
                ActivateType = ActivationType.Portal;
                ForceCanActivate = false;
                return base.UniqueCanActivate();
            }
            else if(AbsorbBuffs[0] != null)
            {
                // An enemy is held, so the launch stage skips the base check and sets
                // ForceCanActivate.
                ActivateType = ActivationType.Launch;
                ForceCanActivate = true;
                return true;
            }

            // A portal is open but has caught nothing, so the ability cannot be used again yet.
            return false;
        }

        public override void Activate()
        {
            if(ActivateType == ActivationType.Portal)
            {
                Entity target = ClientManager.EByID[TargetUID];
                // Example: a target radius of 20, PortalRadius 30 and an offset of 10 give 20 + 60
                // + 10 = 90 units behind the target, against its facing direction.
                float distance = target.BoundingSphere.Radius + (PortalRadius * 2) + PortalOffsetLength;
                ActivationPosition.X = target.Position2D.X - (distance * target.DisplayState.FaceDirection.X);
                ActivationPosition.Y = target.Position2D.Y - (distance * target.DisplayState.FaceDirection.Y);
                // The point is then passed through CorrectBallCollisions for a ball of
                // PortalRadius against Movement obstructions.
                ActivationPosition = ClientManager.CorrectBallCollisions(null, target.Faction.Type, ObstructType.Movement, ActivationPosition, PortalRadius, true);
            }
            else
            {
                Entity owner = ClientManager.EByID[OwnerUID];
                // The 3D Z velocity becomes the 2D Y.
                ActivationVelocity.X = owner.SimulationState.Velocity.X;
                ActivationVelocity.Y = owner.SimulationState.Velocity.Z;
            }
            
            // The packet is written from the state just set, before the shared logic runs, so
            // remote clients replay the same stage.
            WriteActivationPacket();
            CommonActivationLogic();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivationLogic();
        }

        private void CommonActivationLogic()
        {
            if(ActivateType == ActivationType.Portal)
            {
                CreateField(null, ActivationPosition, 1 - EstimatedLatency);
            }
            else
            {
                Entity enemy = ClientManager.EByID[TargetUID];
                Entity manager = ClientManager.EByID[OwnerUID];

                // A dead target is neither moved nor launched, but the absorb buffs below are
                // still ended.
                if(enemy.Live == 1)
                {
                    // The time out of control is the configured duration less the latency measured
                    // since NetworkActivationTime.
                    float lockedOutTime = LaunchOutOfControlDuration - NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);
                    enemy.SimulationState.Position.X = ActivationPosition.X;
                    enemy.SimulationState.Position.Z = ActivationPosition.Y;
                    enemy.SimulationState.Velocity.X = ActivationVelocity.X;
                    enemy.SimulationState.Velocity.Z = ActivationVelocity.Y;
                    enemy.SimulationState.Rotation = (float)Math.Atan2(-ActivationDirection.Y, ActivationDirection.X);
                    enemy.ResolveTeleport();

                    // The lock-out becomes the clamped time the disable buff actually received, so
                    // the spin below matches it.
                    lockedOutTime = BuffManager.State_Disable.Apply(OwnerUID, TargetUID, lockedOutTime).ClampedDurationLeft();
                    enemy.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, ActivationDirection * (LaunchForce * enemy.Statistics.Mass.MaxReciprocal));
                    enemy.SpinOutOfControl(lockedOutTime);
                    enemy.SetStealthAmounts(0);

                    AudioManager.PlaySound3D(SBType.Ability, "repel", ref ActivationPosition);
                }

                // A DurationLeft of -1 ends each buff, and clearing slot 0 returns
                // UniqueCanActivate to the portal stage.
                if(AbsorbBuffs[0] != null)
                {
                    for(int i = 0; i < AbsorbBuffs.Length; i++)
                    {
                        AbsorbBuffs[i].DurationLeft = -1;
                        AbsorbBuffs[i] = null;
                    }
                }
            }
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // Example: PortalDuration 8 with a ratio of 0.9 (0.1 s of latency) gives 7.2 s; the
            // three sprites below share this duration.
            float duration = PortalDuration * durationLeftRatio;
            Color buffBlendColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // The field carries a gravity effect of strength PortalMass and an AbilityFieldEffect
            // tied to this ability.
            Portal = new Field(FieldType.Gravity, false, false, OwnerUID, ID, duration, PortalRadius, 1, position,
                               new Cone(2, ConeDataManager.Wave), EmitterManager.C_SageSparkle, TempEmitterDataManager.GravityField,
                               ClientManager.EByID[OwnerUID].Faction.BrightTint, "grav1",
                               new FieldEffect[] {
                                                         new GravityFieldEffect(PortalMass, 0, 1, 0, 0, 0, 0),
                                                         new AbilityFieldEffect(this, 1, 0, 1, 0, 0, 0)
                                                     });

            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Additive, buffBlendColor, 255, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 1, duration, 1, 1, 0, 0, 0, 0, 0,
                                            Portal);
            ClientManager.AddAnimatedSprite("attract", AnimationType.None, BlendType.Additive, buffBlendColor, 255, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 1, duration, 2.25f, 2.25f, 0, 0, 0, 0, 0.0333f,
                                            Portal);
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.None, BlendType.Additive, buffBlendColor, 255, ref TDManager.AlphaRotationZero, 0.25f, ref TDManager.AlphaRotationZero, 1, duration, 6, 6, 0, 0, 0, 0, 0.0666f,
                                            Portal);
            // The emitter scale is √(PortalMass × 0.2), e.g. a mass of 20 gives 2; it is then
            // enlarged 1.5×, with emission times ×2.25 and the cone length ×2.5.
            Portal.Emitter.Emitter.ScaleEmitter((float)Math.Sqrt(PortalMass * 0.2f));
            Portal.Emitter.Emitter.ScaleMultiplier *= 1.5f;
            Portal.Emitter.MultiplyEmissionTimes(2.25f);
            Portal.Cone.Length *= 2.5f;

            // The field goes into ClientManager.ActiveFields, while Portal keeps a reference for
            // this ability's own checks.
            ClientManager.ActiveFields.AddLast(Portal);
            AudioManager.PlaySound3D(SBType.Ability, "kirbyPortalCreate", position);
        }

        public override void UpdateLocalAbilityLogic()
        {
            // Can only hit one target.
            FilterOutUnmannedAndObjects(HitEnemyEntityUIDs);
            // Only the first hit is kept: with three hits, indices 2 and 1 are removed and index 0
            // stays.
            if(HitEnemyEntityUIDs.Count > 1)
            {
                for(int i = HitEnemyEntityUIDs.Count - 1; i > 0; i--)
                {
                    HitEnemyEntityUIDs.RemoveAt(i);
                }
            }

            DoLocalHitLogic();

            // The hits are written before the lists are cleared, so the packet carries them.
            WriteTickHitPacket();
            ClearHitLists();

            base.UpdateLocalAbilityLogic();

            // An expired portal is dropped so a new one can be cast.
            if(Portal != null && Portal.DurationLeft <= 0)
            {
                Portal = null;
            }
            if(AbsorbBuffs[0] != null)
            {
                // The loop's power is 1 minus the hold buff's LifeRatio.
                AbsorbSound.SetPowerRatio(1 - AbsorbBuffs[0].LifeRatio);
                if (AbsorbBuffs[0].DurationLeft <= 0.0f)
                {
                    // When the hold runs out, the launch fires on its own through TryActivate.
                    TryActivate(false);
                }
            }
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity target = ClientManager.EByID[entityUID];
            Entity owner = ClientManager.EByID[OwnerUID];

            // The first capture closes the portal, drawing lines from it to the owner before
            // DoDeathLogic.
            if (Portal != null)
            {
                float distance = target.GetHull().DefaultScale * GlobalCooldownMedium;
                ClientManager.AddAnimatedSprite("atmosphere", AnimationType.None, BlendType.Additive, owner.Faction.BrightTint, 255, ref TDManager.Identity, 0, ref TDManager.ScaleRotationZero, GlobalCooldownLong, 0, 1, 1, 0, 0, 0, 0, 0,
                                            Portal);
                // A line's lifetime is the inverse of its line type's FadeTime.
                float lifetime = 1.0f / LineDataManager.Electrical.FadeTime;
                LineBatch.AddAttachedLine(Portal, owner, distance * 0.666f, 0, owner.Faction.BrightTint, LineDataManager.Electrical, 1, 1, lifetime, true, 0);
                lifetime = 1.0f / LineDataManager.Zap.FadeTime;
                LineBatch.AddAttachedLine(Portal, owner, distance, 0, owner.Faction.BrightTint, LineDataManager.Zap, 2, 2, lifetime, true, 0);

                Portal.DoDeathLogic();
                Portal = null;
            }

            // Only the owning client strips grapple effects and the death-blossom debuff, inside a
            // synched unapply block.
            if(owner.IsLocal == 1)
            {
                BuffManager.BeginSynchedUnapply();
                target.RemoveBuffsByType(BuffType.Grapple);
                target.RemoveDebuffsByType(BuffType.Grapple);
                target.RemoveDebuffsByID(BuffManager.State_DeathBlossom.ID, 99999, 0);
                BuffManager.EndSynchedUnapply();
            }
            LineBatch.AddLine(target.Position2D, owner.Position2D, (owner.BoundingSphere.Radius + target.BoundingSphere.Radius) * GlobalCooldownMedium, 0.25f, new Color(255, 255, 255, 60), LineDataManager.SineWaveDistort, 1, 1, 1, true, 0);
            // The target is moved onto the owner and given the owner's velocity, then shrunk
            // almost to nothing.
            target.SimulationState.Position.X = owner.SimulationState.Position.X;
            target.SimulationState.Position.Z = owner.SimulationState.Position.Z;
            target.SimulationState.Velocity.X = owner.SimulationState.Velocity.X;
            target.SimulationState.Velocity.Z = owner.SimulationState.Velocity.Z;
            target.ResolveTeleport();
            target.ScaleMultiplier = MathUtil.Epsilon;

            // Example: an AbsorbedDuration of 3 with 0.1 s of latency gives 2.9 s for all six
            // buffs.
            float duration = AbsorbedDuration - EstimatedLatency;
            // BeginPackage and EndPackage group the six buffs; MostRecentBuffPackage below reads
            // their remaining time.
            BuffManager.BeginPackage();
            AbsorbBuffs[0] = BuffManager.Gen_LockToOwner.Apply(OwnerUID, entityUID, duration, 0, 0);
            AbsorbBuffs[1] = BuffManager.State_CinLock.Apply(OwnerUID, entityUID, duration, 0, 0);
            AbsorbBuffs[2] = BuffManager.State_Phase.Apply(OwnerUID, entityUID, duration, 0, 0);
            AbsorbBuffs[3] = BuffManager.State_TargetJamming.Apply(OwnerUID, entityUID, duration, 0, 0);
            AbsorbBuffs[4] = BuffManager.S_ScaleTo0.Apply(OwnerUID, entityUID, duration, 0, 0);
            AbsorbBuffs[5] = BuffManager.State_Disarm.Apply(OwnerUID, entityUID, duration, 0, 0);
            BuffManager.EndPackage();

            // The held entity becomes TargetUID, which the launch stage acts on.
            TargetUID = entityUID;

            AudioManager.PlaySound3D(SBType.Ability, "kirbyIn", ref target.Position2D);
            AudioManager.PlaySound3D(SBType.Ability, "kirbyIn", ref owner.Position2D);
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstDataManager.E_SparkImplode, owner.Faction.BrightTint, PortalRadius * 0.25f, 1, 1, 0.3333f, false);
            // The visuals use the package's remaining time so they end together with the hold.
            float newDuration = BuffManager.MostRecentBuffPackage.GetDurationLeft();
            AbsorbEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat, newDuration, TempEmitterDataManager.SageSurge, owner.Faction.BrightTint, owner, owner.BoundingSphere.Radius, GlobalCooldownMedium);
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Alpha, owner.Faction.BrightTint, 255, ref TDManager.AlphaRotationZero, newDuration, ref TDManager.ScaleAlphaRotationZero, LaunchOutOfControlDuration, 0, 2, 2, 0, 0, 0, 0, 0,
                                            owner);
            ClientManager.AddAnimatedSprite("sageCircle", AnimationType.None, BlendType.Alpha, owner.Faction.BrightTint, 255, ref TDManager.ScaleAlphaRotationZero, newDuration, ref TDManager.ScaleAlphaRotationZero, LaunchOutOfControlDuration, 0, 2, 2, 0, 0, 0, 0, 0,
                                            owner);
            // The charge loop is tied to the hold buff in slot 0.
            AbsorbSound = AudioManager.PlaySmartSound3D(SBType.Loop, "charge", AbsorbBuffs[0]);
        }

        public override void WriteUniqueActivationData()
        {
            // The stage byte is written and read first, and the fields after it must stay in the
            // same order as in ReadActivationPacket.
            NetManager.Writer.Write((byte)ActivateType);
            if(ActivateType == ActivationType.Portal)
            {
                WriteActivationPosition();
            }
            else
            {
                // Launch sends the position, time, direction, owner velocity and target.
                WriteActivationPosition();
                WriteActivationTime();
                WriteActivationDirection();
                WriteOwnerVelocity();
                WriteTarget();
            }
        }

        public override void ReadActivationPacket()
        {
            ActivateType = (ActivationType)NetManager.Reader.ReadByte();
            if(ActivateType == ActivationType.Portal)
            {
                ReadActivationPosition();
            }
            else
            {
                ReadActivationPosition();
                ReadActivationTime();
                ReadActivationDirection();
                // Remote clients take the owner's velocity from the packet instead of from the
                // owner entity.
                ActivationVelocity = ReadOwnerVelocity();
                ReadTarget();
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if(Portal == null && AbsorbBuffs[0] == null)
            {
                if(ai.TargetUID != 0)
                {
                    Entity target = ClientManager.EByID[ai.TargetUID];
                    // The score is clamp(−face · targetVelocityDir, 0, 1) raised to Piloting,
                    // times √(distance / Range); e.g. a head-on target (dot 1) at a quarter of
                    // Range scores √0.25 = 0.5.
                    return (float)Math.Pow(MathHelper.Clamp(-ai.SimulationState.FaceDirection.X * target.VelocityDirection.X +
                                                       -ai.SimulationState.FaceDirection.Y * target.VelocityDirection.Y,
                                                      0, 1), ai.Piloting) *
                           (float)Math.Sqrt(ai.DistanceToTarget / Range);
                }
            }
            else if(AbsorbBuffs[0] != null)
            {
                // The cone angle narrows from π/3 at Piloting 0 to π/6 at Piloting 1.
                float angle = MathHelper.Lerp(MathHelper.Pi / 3, MathHelper.Pi / 6, ai.Piloting);
                // Friendly projectiles within 300 units inside that cone fill
                // HitFriendlyProjectiles.
                ClientManager.GetFriendlyProjectileConeCollisions(ai.UID, ai.Position2D, ai.SimulationState.FaceDirection, 300, (float)Math.Cos(angle), (float)Math.Sin(angle), HitFriendlyProjectiles, true, true, true);
                float sum = 0;
                Entity target = ClientManager.EByID[TargetUID];
                foreach(Projectile p in HitFriendlyProjectiles)
                {
                    // Projectiles whose age is at most OneMinusSqrtPiloting are skipped.
                    if(p.Lifetime - p.LifetimeRemaining <= ai.OneMinusSqrtPiloting)
                        continue;

                    MathUtil.GetDirectionAndLengthToPredictedProjectileIntersection(p, ai.Position2D, (ai.VelocityDirection * ai.VelocityMagnitude) + (ai.SimulationState.FaceDirection * LaunchForce * target.Statistics.Mass.MaxReciprocal),
                                                                                    out DirectionToIntersection);
                    sum += (DirectionToIntersection.X * ai.SimulationState.FaceDirection.X + DirectionToIntersection.Y * ai.SimulationState.FaceDirection.Y) * p.Damage * .01f;
                }
                // Cleared so the next call starts with an empty list.
                HitFriendlyProjectiles.Clear();
            }

            return 0;
        }

        public override Ability Clone()
        {
            // Uses the protected constructor, which also allocates a fresh AbsorbBuffs array.
            return new KirbyPortal(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, PortalDuration, PortalMass, PortalRadius, PortalOffsetLength, AbsorbedDuration, LaunchForce, LaunchOutOfControlDuration, Range);
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            KirbyPortal original = originalAbility as KirbyPortal;
            // These are reference assignments, so the new owner's instance and the original share
            // the same portal, buff array, emitter and cue, and a capture in progress carries on.
            Portal = original.Portal;
            AbsorbBuffs = original.AbsorbBuffs;
            AbsorbEmitter = original.AbsorbEmitter;
            AbsorbSound = original.AbsorbSound;
            TargetUID = original.TargetUID;
        }
    }
}
