/*
 * Handles a freeze beam that spends time particles and freezes the enemies it hits.
 * UniqueCanActivate compares RostrumManager.EffectiveTimeParticleCount against TFreezeBeamCost.
 * Activate removes that many particles nearest ActivationPosition and draws the beam from the
 * owner's current position and facing. OnEnemyHit either freezes a target, recording its velocity
 * in RostrumManager.FrozenVelocities and applying two debuffs for TFreezeBeamDuration, or strips
 * one stack of each from a target that is already frozen. Clone passes the configured values plus
 * GlobalCooldown and ID to the private constructor.
 */
using System;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Rostrum;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    public class RostrumTFreezeBeam : LaserAbility
    {
        #region Constructors
        /// <summary>
        /// ActivationState is set to Pressed only here; the private constructor that Clone uses
        /// leaves it to LaserAbility.
        /// </summary>
        public RostrumTFreezeBeam(string name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.ActivationState = ButtonWrapperState.Pressed;
        }
        /// <summary>
        /// Called by Clone; it also forwards the global cooldown and ability ID, which the public
        /// constructor does not take.
        /// </summary>
        private RostrumTFreezeBeam(string name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets, int hitsEnemies, int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id)
            : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
        }
        #endregion

        public override bool UniqueCanActivate()
        {
            // Activation needs at least TFreezeBeamCost time particles to be available.
            if (RostrumManager.EffectiveTimeParticleCount >= RostrumManager.TFreezeBeamCost)
            {
                return true;
            }
            else
            {
                // CanAddErrorMessage decides whether a message is posted, so a failed check does
                // not always show one.
                if (this.CanAddErrorMessage())
                {
                    // The last argument is the fraction of the cost that is currently available.
                    AddErrorMessage(ErrorMessage.AbilityInsufficientChroneons, null, (float)RostrumManager.EffectiveTimeParticleCount / RostrumManager.TFreezeBeamCost);
                }
                return false;
            }
        }

        public override void Activate()
        {
            // The LaserAbility activation runs before any particle is spent or any effect is
            // drawn.
            base.Activate();
            // Remove the spent Chroneons
            for (int i = 0; i < RostrumManager.TFreezeBeamCost; i++)
            {
                // Removes one particle nearest to the firing point per unit of cost.
                RostrumManager.KillNearestTimeParticle(this.ActivationPosition);
            }
            // Every beam effect uses the same time-particle tint.
            DoMedia(RostrumManager.TimeParticleTint);
        }
        private void DoMedia(Color tint)
        {
            // Effects start from the owner's current position and facing, looked up by OwnerUID,
            // not from ActivationPosition.
            Entity owner = ClientManager.EByID[OwnerUID];
            // Draws the beam as a line of CollisionLength along the face direction.
            LineBatch.AddDirLine(owner.Position2D, owner.SimulationState.FaceDirection, this.CollisionLength, 6f, .25f, tint, LineDataManager.Wave, 1f, 1f, 1f, true, 0f);
            // The last numeric argument grows with the beam length; for example, a 750-unit beam
            // gives 750 / 1500 = 0.5.
            ParticleCreator.Burst(owner.Position2D, owner.SimulationState.FaceDirection * CollisionLength, BurstDataManager.L_RostrumKillLaser, tint, 6f, 1f, 1, CollisionLength / 1500f, false);
            ParticleCreator.Burst(owner.Position2D, owner.SimulationState.FaceDirection * 2f, BurstDataManager.E_Sparks, tint, 20);
            ParticleCreator.Burst(owner.Position2D, owner.SimulationState.FaceDirection * .5f, BurstDataManager.A_BlinkDestination, tint, 10);
            // Places the hit burst at the far end of the beam; for example, facing (1,0) from
            // (100,50) with length 300 puts it at (400,50).
            ParticleCreator.Burst(new Vector2(owner.Position2D.X + (owner.SimulationState.FaceDirection.X * CollisionLength), owner.Position2D.Y + (owner.SimulationState.FaceDirection.Y * CollisionLength)), owner.SimulationState.FaceDirection, BurstDataManager.E_LaserHit, tint, 45);
            AudioManager.PlaySound3D(SBType.Ability, "chroneonBeam", ref owner.Position2D);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The friction debuff count alone decides whether a target is treated as frozen.
            Entity e = ClientManager.EByID[entityUID];
            // Hitting a target that is not frozen freezes it; hitting one that is already frozen
            // removes one stack of each freeze debuff instead.
            if (e.GetNumberOfDebuffsByID(BuffManager.RostrumTFreezeFriction.ID, 0) == 0)
            {
                // The horizontal velocity is stored, with Z mapped to Y, before states are
                // stopped, so it is kept for later use. Add throws if this UID is already present
                // in FrozenVelocities.
                RostrumManager.FrozenVelocities.Add(entityUID, new Vector2(e.SimulationState.Velocity.X, e.SimulationState.Velocity.Z));
                e.StopAllEntityStates();
                // Both debuffs share the owner, target and TFreezeBeamDuration, so they run out
                // together unless they are removed earlier.
                BuffManager.RostrumTFreezeFriction.Apply(OwnerUID, entityUID, RostrumManager.TFreezeBeamDuration, 0, 0);
                BuffManager.RostrumTFreezeMass.Apply(OwnerUID, entityUID, RostrumManager.TFreezeBeamDuration, 0, 0);
            }
            else
            {
                // Passing 1 takes a single stack of each debuff, so a second hit undoes one
                // freeze.
                e.RemoveDebuffsByID(BuffManager.RostrumTFreezeFriction.ID, 1, 0);
                e.RemoveDebuffsByID(BuffManager.RostrumTFreezeMass.ID, 1, 0);
            }
        }

        public override Ability Clone()
        {
            return new RostrumTFreezeBeam(this.Name, this.Type, this.Alignment, this.Length, this.Width, this.CanHitMultipleTargets, this.HitsEnemies, this.HitsFriendlies, this.HitsEnemyProjectiles, this.HitsFriendlyProjectiles, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
        }
    }
}
