/*
 * An area ability that freezes enemies in time. It can activate only when RostrumManager holds
 * enough time particles. On activation it places a field that re-runs this ability's hit logic for
 * the freeze duration, shows a burst and plays a sound. It then gathers the enemy projectiles
 * within Radius and processes the pending hits. Each enemy entity hit has its planar velocity
 * stored in RostrumManager.FrozenVelocities, its states stopped, and friction and mass debuffs
 * applied. Each projectile hit is slowed and pushed away from the center. Every pass of hit logic,
 * whether from Activate or UpdateLocalAbilityLogic, ends by clearing the hit lists.
 */
using System;
using CydeTia.Gameplay.Fields;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Audio;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class RostrumTFreezeNova : Ability
    {
        // properties
        public float Radius;

        #region Initialization

        public RostrumTFreezeNova(string name, AbilityType type, AbilityAlignment alignment, float radius, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Radius = radius;
            IsAEAbility = true;
        }

        /// <summary>
        /// Clone uses this overload so that the copy keeps the source's GlobalCooldown and ID.
        /// </summary>
        private RostrumTFreezeNova(string name, AbilityType type, AbilityAlignment alignment, float radius, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Radius = radius;
        }

        #endregion

        #region Logic

        public override bool UniqueCanActivate()
        {
            // Activation needs enough time particles; otherwise the error shows the fraction
            // gathered so far.
            if (RostrumManager.EffectiveTimeParticleCount >= RostrumManager.TFreezeNovaCost)
            {
                return true;
            }

            if (CanAddErrorMessage())
            {
                // The lambda reads EffectiveTimeParticleCount each time it is invoked, not once at
                // this call.
                AddErrorMessage(GUI.ErrorMessage.AbilityInsufficientChroneons, new FloatDelegate(() => { return (float)RostrumManager.EffectiveTimeParticleCount / RostrumManager.TFreezeNovaCost; }), 0f); 
            }

            return false;
        }

        public override void Activate()
        {
            // The field is created before projectile hits are gathered, and both use
            // ActivationPosition as their center.
            CreateField(ClientManager.EByID[OwnerUID], ActivationPosition, 1f);
            
            // do actual hit collect logic
            RostrumManager.GetTimeParticleCollisions(HitEnemyProjectiles, ActivationPosition, Radius);

            // Hits are handled and cleared around base.Activate, so each pass starts with empty
            // hit lists.
            DoLocalHitLogic(); base.Activate(); ClearHitLists();
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            // The field's AbilityFieldEffect re-runs this ability's hit logic for the freeze
            // duration.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID, RostrumManager.TFreezeNovaDuration, Radius, 1, position, null, null, null, Color.White, "", new FieldEffect[]
            {
                new AbilityFieldEffect(this, 1, 1f / 12, 1, 0, 0, 0)
            }));
            ParticleCreator.Burst(position, Vector2.Zero, BurstDataManager.E_EnergeticBurst, RostrumManager.TimeParticleTint, Radius, 1);
            AudioManager.PlaySound3D(SBType.Explosion, "arcaneExplosion", ref ActivationPosition, 1f);
        }

        /// <summary>
        /// Pending hits are processed and cleared before the base update, in the same order that
        /// Activate uses.
        /// </summary>
        public override void UpdateLocalAbilityLogic()
        {
            DoLocalHitLogic();
            ClearHitLists();
            base.UpdateLocalAbilityLogic();
        }

        #endregion

        #region TO BE OVERRIDDEN

        public override void OnEnemyHit(ushort entityUID)
        {
            var entity = ClientManager.EByID[entityUID];

            // removes friction buff if it exists
            if (entity.GetNumberOfDebuffsByID(BuffManager.RostrumTFreezeFriction.ID) != 0)
            {
                // An entity already frozen loses one stack of each debuff before it is frozen
                // again. Only the friction count is checked, so the mass debuff is assumed to be
                // present alongside it.
                entity.RemoveDebuffsByID(BuffManager.RostrumTFreezeFriction.ID, 1);
                entity.RemoveDebuffsByID(BuffManager.RostrumTFreezeMass.ID, 1);
            }

            // Add throws if this entity already has a stored frozen velocity.
            RostrumManager.FrozenVelocities.Add(entityUID, new Vector2(entity.SimulationState.Velocity.X, entity.SimulationState.Velocity.Z));
            // The velocity is stored before StopAllEntityStates runs, so it holds the motion the
            // entity had when hit. The Vector2 takes the 3D velocity's X and Z.
            entity.StopAllEntityStates();
            // Both debuffs last TFreezeBeamDuration, not the TFreezeNovaDuration used for the
            // field.
            BuffManager.RostrumTFreezeFriction.Apply(OwnerUID, entityUID, RostrumManager.TFreezeBeamDuration);
            BuffManager.RostrumTFreezeMass.Apply(OwnerUID, entityUID, RostrumManager.TFreezeBeamDuration);
        }

        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            // Hit projectiles keep a fifth of their life and half their acceleration, with speed
            // capped at 25.
            projectile.LifetimeRemaining *= .2f;
            projectile.AccelerationRate *= .5f;
            projectile.SpeedCap = 25;

            // The direction runs from the nova's center to the projectile, in the plane.
            var direction = new Vector2();
            direction.X = projectile.Position.X - ActivationPosition.X;
            direction.Y = projectile.Position.Y - ActivationPosition.Y;
            // Epsilon avoids a zero divide when the projectile is at the center.
            float length = (float)Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y) + MathUtil.Epsilon;
            direction.X /= length;
            direction.Y /= length;
            // distRatio is 0 at the center and 1 at the edge. For example, a length of 15 with
            // Radius 60 gives 0.25, so invDistRatio is 0.75 and the push below is 18.75.
            var distRatio = length / Radius;
            var invDistRatio = 1 - distRatio;

            // The push fades with distance, e.g. 12.5 at half the radius and none at the edge;
            // past the radius it turns into a pull.
            var projRepulsion = invDistRatio * 25f;
            projectile.Velocity.X += direction.X * projRepulsion;
            projectile.Velocity.Y += direction.Y * projRepulsion;
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            // Radius is passed through as well, so the copy covers the same area as the source.
            return new RostrumTFreezeNova(Name, Type, Alignment, Radius, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }

        #endregion
    }
}
