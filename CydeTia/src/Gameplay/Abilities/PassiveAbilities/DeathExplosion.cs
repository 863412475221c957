/*
 * Detonates an area-of-effect blast at the owner's position when the owning local entity dies,
 * damaging, buffing and optionally shoving enemies and projectiles inside Radius. The OnDeath
 * handler forces activation; Activate then collects circle hits, runs the per-hit callbacks, and
 * plays the burst and sound shared with remote clients. Damage and push both fall off linearly
 * from the centre. The activation packet's field order is mirrored exactly by
 * ReadActivationPacket.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Util;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class DeathExplosion : Ability
    {
        public float Radius;
        public float Damage;
        public float Force;

        public Color BurstTint;
        public BurstData[] BurstData;
        public SBType SB;
        public string SoundCue;

        public ushort[] BuffIDs;
        public float Duration;

        public DeathExplosion(string name, AbilityAlignment alignment, float radius, float damage, float force,
            ushort[] buffIDs, float duration, SBType sb, string soundCue, Color burstTint, params BurstData[] burstData)
            : base(name, AbilityType.Passive_DeathExplosion, alignment, 0f, 0f, 0f, 0f, 0f, 0)
        {
            this.Radius = radius;
            this.Damage = damage;
            this.BuffIDs = buffIDs;
            this.Duration = duration;
            this.SB = sb;
            this.SoundCue = soundCue;
            this.BurstTint = burstTint;
            this.BurstData = burstData;
            this.Force = force;

            // A positive Force turns on the impulse path, which also pulls projectiles into the
            // hit test and sends an activation time over the network.
            IsImpulseAbility = Force > 0f;
            WritesRelativeHitPositions = IsImpulseAbility;

            IsAEAbility = true;
        }

        protected DeathExplosion(string name, AbilityAlignment alignment, ushort id, float radius, float damage, float force,
            ushort[] buffIDs, float duration, SBType sb, string soundCue, Color burstTint, BurstData[] burstData)
            : base(name, AbilityType.Passive_DeathExplosion, alignment, 0f, 0f, 0f, 0f, 0f, 0, 0f, id)
        {
            this.Radius = radius;
            this.Damage = damage;
            this.BuffIDs = buffIDs;
            this.Duration = duration;
            this.SB = sb;
            this.SoundCue = soundCue;
            this.BurstTint = burstTint;
            this.BurstData = burstData;
            this.Force = force;

            // Cooldown and resource costs are skipped, since this fires on death rather than from
            // player input.
            DoActivationCostLogic = false;

            // Only instances built by this constructor, which Clone uses, listen for deaths;
            // Dispose removes the handler again.
            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);
        }

        public override void Activate()
        {
            // Fills the hit lists that DoLocalHitLogic walks to call OnEnemyHit for each enemy in
            // range.
            ClientManager.GetEnemyCircleCollisions(this, ActivationPosition, Radius, true, true);

            if (IsImpulseAbility)
            {
                ClientManager.GetEnemyProjectileCircleCollisions(this, ActivationPosition, Radius, true, false, true);
                ClientManager.GetFriendlyProjectileCircleCollisions(this, ActivationPosition, Radius, true, false, true);
            }

            DoLocalHitLogic();
            base.Activate();
            // Hit lists are cleared only after base.Activate, so anything it reads from them still
            // sees this blast's hits.
            ClearHitLists();

            // Visuals and sound run last, through the same path a remote activation uses.
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }
        private void CommonActivate()
        {
            ParticleCreator.Burst(ActivationPosition, Vector2.Zero, BurstData, BurstTint, Radius, 1f);
            AudioManager.PlaySound3D(SB, SoundCue, ref ActivationPosition, 1f);
        }
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            Entity target = ClientManager.EByID[entityUID];

            Vector2 normalHitDirection;
            // This vector points from the target toward the blast centre and is reused below for
            // the push.
            normalHitDirection.X = ActivationPosition.X - target.Position2D.X;
            normalHitDirection.Y = ActivationPosition.Y - target.Position2D.Y;

            // Epsilon keeps the length above zero, so the later divisions cannot divide by zero
            // when the target sits on the centre.
            float hitDirMag = (float)System.Math.Sqrt(normalHitDirection.X * normalHitDirection.X + normalHitDirection.Y * normalHitDirection.Y) + MathUtil.Epsilon;
            // Linear falloff clamped at zero: with Radius 200 and distance 50, spread is 1 - 0.25
            // = 0.75, so 75% of Damage lands.
            float spread = Math.Max(0f, 1 - hitDirMag / Radius);
            target.DealDirectDamage(this, Damage * spread, OwnerUID, normalHitDirection, true);

            if (BuffIDs != null)
            {
                // Buff time is shortened by the estimated latency.
                float time = Duration - EstimatedLatency;

                for (int i = 0; i < BuffIDs.Length; i++)
                {
                    BuffManager.Buffs[BuffIDs[i]].Apply(OwnerUID, entityUID, time, 0f, 0f);
                }
            }

            if (IsImpulseAbility)
            {
                // Flipping the vector makes it point away from the blast, then dividing by its
                // length gives a unit direction.
                normalHitDirection.X = normalHitDirection.X * -1;
                normalHitDirection.Y = normalHitDirection.Y * -1;

                normalHitDirection.X = normalHitDirection.X / hitDirMag;
                normalHitDirection.Y = normalHitDirection.Y / hitDirMag;

                // Scaled by the falloff and by the target's reciprocal mass, so heavier targets
                // move less.
                float mag = Force * spread * target.Statistics.Mass.MaxReciprocal;

                target.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(normalHitDirection.X * mag, normalHitDirection.Y * mag));
            }
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            Vector2 normalHitDir;
            // Unlike entity hits, this vector already points from the centre out to the
            // projectile.
            normalHitDir.X = projectile.Position.X - ActivationPosition.X;
            normalHitDir.Y = projectile.Position.Y - ActivationPosition.Y;

            float hitDirMag = (float)System.Math.Sqrt(normalHitDir.X * normalHitDir.X + normalHitDir.Y * normalHitDir.Y) + MathUtil.Epsilon;
            normalHitDir.X = normalHitDir.X / hitDirMag;
            normalHitDir.Y = normalHitDir.Y / hitDirMag;

            float mag = Force * (1 - hitDirMag / Radius) / projectile.Mass;
            // Projectiles get only a fifth of the push that the mass-scaled formula gives.
            mag *= 0.2f;
            projectile.ApplyAbruptImpulse(new Vector2(normalHitDir.X * mag, normalHitDir.Y * mag));
        }

        public override void OnFriendlyProjectileHit(Projectile projectile)
        {
            // Friendly and enemy projectiles are pushed the same way.
            OnEnemyProjectileHit(projectile);
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // Only the client that owns the dead entity activates, so the blast is started once
            // and then relayed.
            if (dead.UID == OwnerUID && dead.IsLocal == (byte)1)
            {
                // ForceCanActivate is set before TryActivate.
                ForceCanActivate = true;
                TryActivate(false);
            }

            // Always returns false.
            return false;
        }

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();

            if (IsImpulseAbility)
            {
                WriteActivationTime(); //time
            }

            // The hit data goes last; ReadActivationPacket must keep this same order and the same
            // impulse condition.
            WriteOnActivateHitPacket(); //hitdata
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();

            if (IsImpulseAbility)
            {
                ReadActivationTime();
            }

            ReadHitPacket();
        }

        public override Ability Clone()
        {
            return new DeathExplosion(Name, Alignment, ID, Radius, Damage, Force, BuffIDs, Duration, SB, SoundCue, BurstTint, BurstData);
        }

        public override void Dispose()
        {
            EventManager.OnDeath -= new EventManager.OnDeathEvent(OnDeath);

            base.Dispose();
        }
    }
}
