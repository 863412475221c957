/*
 * A cone-shaped push. A local activation collects enemy entities and both sides' projectiles
 * inside a cone of reach Length in front of ActivationPosition. DoLocalHitLogic then handles them,
 * with the On…Hit methods pushing each one straight away from the activation point. The push
 * weakens linearly to zero at Length. The hit lists are written into the activation packet and
 * read back by remote clients, whose ActivateRemote only plays the burst and sound. The AI weighs
 * casting by how close a movable target is, plus generic avoidance.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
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

namespace CydeTia.Gameplay.Abilities.ArchetypeAbilities
{
    public class DirectionalRepulse : Ability
    {
        /// <summary>
        /// Length is both the cone's reach and the distance where the push reaches zero. Force is
        /// the base impulse before falloff and mass are applied.
        /// </summary>
        public float Length, ConeAngle, Force;

        /// <summary>
        /// Cached cosine and sine of ConeAngle, handed to the ClientManager cone queries. They are
        /// computed in the constructor that Clone uses.
        /// </summary>
        private float CosConeAngle, SinConeAngle;

        public DirectionalRepulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float length, float coneAngle, float force)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Length = length;
            // Clamped just below π/2, which keeps the cone's cosine above zero. An input of 2.0
            // becomes π/2 minus Epsilon.
            ConeAngle = Math.Min(coneAngle, (float)Math.PI / 2f - MathUtil.Epsilon);
            Force = force;

            WritesRelativeHitPositions = true;

            IsImpulseAbility = true;
        }

        protected DirectionalRepulse(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
            float length, float coneAngle, float force)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Length = length;
            ConeAngle = coneAngle;
            CosConeAngle = (float)Math.Cos(coneAngle);
            SinConeAngle = (float)Math.Sin(coneAngle);
            Force = force;
        }

        public override void Activate()
        {
            if (Button != null)
            {
                ActivationDirection = Button.Direction; 
                ActivationDirection.Y *= -1.0f; 
            }

            // Enemy entities and the projectiles of both sides are collected; projectiles are
            // pushed but never removed.
            ClientManager.GetEnemyConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length, CosConeAngle, SinConeAngle, HitEnemyEntityUIDs);
            ClientManager.GetEnemyProjectileConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length, CosConeAngle, SinConeAngle, HitEnemyProjectiles);
            ClientManager.GetFriendlyProjectileConeCollisions(OwnerUID, ActivationPosition, ActivationDirection, Length, CosConeAngle, SinConeAngle, HitFriendlyProjectiles);

            // The media plays first, then the hit logic runs on the collected lists. ClearHitLists
            // runs last, after base.Activate, so the next cast starts with empty lists.
            DoActivateMedia();

            DoLocalHitLogic();

            base.Activate();

            ClearHitLists();
        }

        /// <summary>
        /// Remote clients only show the effect. The pushes reach them through the hit data read in
        /// ReadActivationPacket.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            DoActivateMedia();
        }

        private void DoActivateMedia()
        {
            // The burst is sized by Length and ConeAngle and tinted with the owner's faction
            // colour.
            ParticleCreator.Burst(ref ActivationPosition, ref ActivationDirection, BurstDataManager.C_RepulseCone, ClientManager.EByID[OwnerUID].Faction.BrightTint, Length, 1, 1, ConeAngle);

            AudioManager.PlaySound3D(SBType.Ability, "repel", ref ActivationPosition, 1.0f);
        }

        #region Sending

        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationDirection();
            WriteActivationTime();
            // Hit data follows position, direction and time, matching the read order in
            // ReadActivationPacket.
            WriteOnActivateHitPacket();
        }

        #endregion Sending

        #region Reading

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationDirection();
            ReadActivationTime();
            ReadHitPacket();
        }

        #endregion Reading

        #region Hits
        
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity hit = ClientManager.EByID[entityUID];

            Vector2 direction = hit.Position2D - ActivationPosition;
            float distance = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);

            // An entity exactly at the activation point is pushed along +X instead of dividing by
            // zero.
            if (distance == 0)
            {
                direction = new Vector2(1, 0);
            }
            else
            {
                direction /= distance;
            }

            // The push falls off linearly and is scaled by the target's reciprocal max mass. With
            // a Force of 100 and a Length of 400, a target at 100 gets 100 × 0.75 = 75 times its
            // reciprocal mass. Anything at or past Length gets 0.
            float impulseMagnitude = Force * (float)Math.Max(0, (1 - distance / Length)) * hit.Statistics.Mass.MaxReciprocal;

            hit.ApplyAbruptImpulse(this, NetworkActivationTime, OwnerUID, new Vector2(direction.X * impulseMagnitude, direction.Y * impulseMagnitude), BuffManager.F_Medium, 1, 1);
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            Vector2 direction = projectile.Position - ActivationPosition;
            float distance = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);

            if (distance == 0)
            {
                direction = new Vector2(1, 0);
            }
            else
            {
                direction /= distance;
            }

            // Projectiles take a fifth of the force divided by their mass. With a Force of 100, a
            // Length of 400, a distance of 200 and a mass of 2, that gives 100 × 0.2 × 0.5 / 2 =
            // 5.
            float impulseMagnitude = Force * 0.2f * (float)Math.Max(0, (1 - distance / Length)) / projectile.Mass;

            projectile.ApplyAbruptImpulse( new Vector2(impulseMagnitude * direction.X, impulseMagnitude * direction.Y));
        }

        public override void OnFriendlyProjectileHit(Projectile projectile)
        {
            // Friendly projectiles are pushed exactly like enemy ones.
            OnEnemyProjectileHit(projectile);
        }

        #endregion Hits

        #region AI

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float weight = 0;

            // The range the AI considers is stretched by OneMinusSqrtPiloting. A Length of 400
            // with a value of 0.3 gives 520.
            float repulsiveness = Length * (1 + ai.OneMinusSqrtPiloting);

            ActivationDirection = ai.NormalizedVectorToTarget;

            // Only collidable, movable targets count. At 260 of 520, the weight added is 0.5 × 0.8
            // = 0.4 times the manoeuvre response multiplier.
            if (ai.TargetUID != 0 && ClientManager.EByID[ai.TargetUID].CanCollide == 1 && !ClientManager.EByID[ai.TargetUID].IsImmovable)
            {
                weight += (float)Math.Max(0, 1 - ai.DistanceToTarget / repulsiveness) * 0.8f * ai.ManueverResponseMultiplier();
            }

            weight += AIShip.DoGenericAvoidanceLogic(this, ai, repulsiveness, false, true, false, 0);

            return weight;
        }

        #endregion AI
        
        public override Ability Clone()
        {
            return new DirectionalRepulse(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Length, ConeAngle, Force);
        }
    }
}
