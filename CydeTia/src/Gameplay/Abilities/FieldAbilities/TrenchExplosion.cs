/*
 * Field ability for an owner that is a super entity. On activation it places a field just behind
 * the owner and marks the owner for death. On every tick interval, a laser-shaped hit pass runs
 * from the field, and its length grows as the field runs down. Hits push victims along the owner's
 * facing and deal damage, and victims that share the owner take that damage multiplied. When the
 * owner dies, OnDeath runs one full-size pass at 9999 damage and stamps DeathTime; from then on,
 * tick passes continue only for PostDeathDuration seconds.
 */
using System;
using Microsoft.Xna.Framework;

using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class TrenchExplosion : Ability
    {
        public float Duration;
        public float Force;
        public float Damage;
        public float TickInterval;
        /// <summary>
        /// This accumulates frame time and is drained one TickInterval at a time, keeping the
        /// remainder.
        /// </summary>
        public float ElapsedTickInterval;
        /// <summary>
        /// This sets the width of each hit pass as a fraction of the field radius.
        /// </summary>
        public float WidthRadiusRatio;
        public Field Field;
        public float PostDeathDuration;
        /// <summary>
        /// This stays float.MaxValue until the owner dies, so the post-death window test passes
        /// before death.
        /// </summary>
        private float DeathTime;

        public TrenchExplosion(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float duration, float force, float damage, float tickInterval, float widthRadiusRatio, float postDeathDuration) 
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            this.Duration = duration;
            this.Force = force;
            this.Damage = damage;
            this.WidthRadiusRatio = widthRadiusRatio;
            // The tick is floored at one 60 Hz frame, so 0.005 becomes about 0.0167, since an
            // update runs at most one hit pass.
            this.TickInterval = (float)Math.Max(tickInterval, 1.0f / 60.0f);
            this.PostDeathDuration = postDeathDuration;
        }

        protected TrenchExplosion(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float duration, float force, float damage, float tickInterval, float widthRadiusRatio, float postDeathDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            this.Duration = duration;
            this.Force = force;
            this.Damage = damage;
            this.WidthRadiusRatio = widthRadiusRatio;
            this.TickInterval = tickInterval;
            this.PostDeathDuration = postDeathDuration;
            this.DeathTime = float.MaxValue;

            // Copies built here listen for deaths so they can fire the final blast; the handler
            // and Dispose remove the subscription.
            EventManager.OnDeath += OnDeath;
        }

        public override void Activate()
        {
            Entity owner = ClientManager.EByID[this.OwnerUID];

            // The activation point is moved back one bounding radius against the owner's facing,
            // so the field starts at the owner's rear.
            this.ActivationPosition.X -= owner.SimulationState.FaceDirection.X * owner.BoundingSphere.Radius;
            this.ActivationPosition.Y -= owner.SimulationState.FaceDirection.Y * owner.BoundingSphere.Radius;



            this.CreateField(null, this.ActivationPosition, 1.0f);
            (owner as AI_SuperEntity).DeathTriggered = true;
            // The owner is recorded as its own last hitter when it is marked for death.
            owner.LastHitterUID = this.OwnerUID;

            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote copies shorten the field by the latency's share of Duration; for example, 0.2
            // s of latency over 4 s gives a ratio of 0.95.
            this.CreateField(null, this.ActivationPosition, 1.0f - this.EstimatedLatency / this.Duration);
        }

        public override void UpdateLocalAbilityLogic()
        {
            if (this.Field != null)
            {
                this.ElapsedTickInterval += ClientManager.ElapsedGameTimeSeconds;
                // The ratio stays 0 until the time left drops below Duration − 4.5, then rises to
                // 1 at expiry. With a 6 s field it is 0 until 1.5 s remain, 0.5 at 0.75 s left and
                // 1 at 0 s.
                float displayedAmplitudeRatio = MathHelper.Clamp(1.0f - this.Field.DurationLeft / (this.Field.Duration - 4.5f), 0.0f, 1.0f);
                float displayedRadius = this.Field.GetRadius() * displayedAmplitudeRatio;
                if (this.ElapsedTickInterval >= this.TickInterval)
                {
                    // A pass needs a nonzero length and must fall before the post-death window
                    // closes; before death, DeathTime is MaxValue, so the window check holds.
                    if (displayedRadius > 0 && (ClientManager.TotalElapsedGameTimeSeconds - this.DeathTime) <= this.PostDeathDuration)
                    {
                        // The pass length is the growing displayed radius, and its width is the
                        // full field radius times WidthRadiusRatio.
                        ClientManager.GetLaserCollisions(this, displayedRadius, this.Field.GetRadius() * this.WidthRadiusRatio, 1, 1, 1, 0, 0, true);
                        this.ActivationTime = ClientManager.TotalElapsedGameTimeSeconds;
                        this.NetworkActivationTime = ClientManager.TotalGameTimeSeconds;

                        this.DoLocalHitLogic();

                        // The order matters: hits are applied, then sent, and then the lists are
                        // cleared so the next tick starts empty.
                        this.WriteTickHitPacket();
                        this.ClearHitLists();
                    }
                    // The tick interval is subtracted rather than the counter reset, so leftover
                    // frame time carries into the next tick.
                    this.ElapsedTickInterval -= this.TickInterval;
                }
            }

            base.UpdateLocalAbilityLogic();
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity victim = ClientManager.EByID[entityUID];

            // The push is scaled by the victim's reciprocal mass, so heavier ships move less.
            float force = this.Force * victim.Statistics.Mass.MaxReciprocal;
            victim.SimulationState.Velocity.X += this.ActivationDirection.X * force;
            // The facing's 2D Y maps to the velocity's Z axis.
            victim.SimulationState.Velocity.Z += this.ActivationDirection.Y * force;
            float damage = Damage;
            // Victims owned by the same owner as this ability take 100 times the damage.
            if (victim.UIDofOwner == OwnerUID)
            {
                damage *= 100;
            }

            victim.DealDirectDamage(this, damage, this.OwnerUID, new Vector2(victim.Position2D.X - this.ActivationDirection.X, victim.Position2D.Y - this.ActivationDirection.Y), false);
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            // Friendly hits get the same push and damage as enemy hits.
            this.OnEnemyHit(entityUID);
        }

        public override void WriteUniqueActivationData()
        {
            this.WriteActivationPosition();
        }

        public override void ReadActivationPacket()
        {
            this.ReadActivationPosition();
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1.0f)
        {
            // The tick counter is reset so the first pass waits a full interval.
            this.ElapsedTickInterval = 0;

            Entity owner = ClientManager.EByID[this.OwnerUID];
            this.ActivationPosition = position;
            this.ActivationDirection = owner.SimulationState.FaceDirection;

            // The field radius is twice the owner's bounding radius and is centred on the given
            // position. It carries no field effects.
            this.Field = new Field(FieldType.Null, true, false, this.OwnerUID, this.ID, this.Duration, owner.BoundingSphere.Radius + owner.BoundingSphere.Radius, 1, position + new Vector2(0, 0), null, null, null, Color.White, "", new FieldEffect[0]);
            ClientManager.ActiveFields.AddLast(this.Field);
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // On the owner's death one full-size hit pass runs at damage 9999, then the handler
            // unsubscribes so it fires only once. A segment shot down before it fired has no
            // field to blast.
            if (dead.UID == this.OwnerUID && this.Field != null)
            {
               // Damage stays 9999 afterwards, so any tick passes still inside the post-death
               // window also deal it.
               Damage = 9999;
                ClientManager.GetLaserCollisions(this, Field.GetRadius(), Field.GetRadius() * WidthRadiusRatio, 1, 1, 1, 0, 0, true);
                DoLocalHitLogic();
                WriteTickHitPacket();
                ClearHitLists();
                // This time starts the PostDeathDuration window checked in
                // UpdateLocalAbilityLogic.
                this.DeathTime = ClientManager.TotalElapsedGameTimeSeconds;
                EventManager.OnDeath -= OnDeath;
            }

            return false;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Every AI query is scored at the largest float value, regardless of target or
            // distance.
            return Single.MaxValue;
        }

        public override Ability Clone()
        {
            return new TrenchExplosion(this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID,
                this.Duration, this.Force, this.Damage, this.TickInterval, this.WidthRadiusRatio, this.PostDeathDuration);
        }

        public override void Dispose()
        {

            // This unsubscribes so a disposed instance no longer reacts to deaths.
            EventManager.OnDeath -= OnDeath;
            this.Field = null; // It is now unaccessible from here.
            base.Dispose();
        }

        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            TrenchExplosion originalTrench = originalAbility as TrenchExplosion;
            // The new owner's copy keeps the running field, so tick passes continue on it.
            this.Field = originalTrench.Field;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
    }
}
