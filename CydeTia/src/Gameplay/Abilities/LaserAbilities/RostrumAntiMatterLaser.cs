/*
 * Plays the anti-matter beam effects after the base laser activation and kills any entity the beam
 * hits unless it carries an invulnerability buff. All effects take the owner's position and face
 * direction, and every tinted effect uses the Rostrum anti-matter tint: a wave line and a long
 * particle burst along the beam, sparks and a blink burst at the muzzle, hit sparks at the tip,
 * and a 3D sound at the owner. Friendly hits go through the same kill check as enemy hits. Clone
 * rebuilds the laser through the private constructor so global cooldown and ID carry over.
 */
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Input;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.LaserAbilities
{
    /// <summary>
    /// A laser that destroys any entity it hits unless that entity has an invulnerability buff.
    /// </summary>
    public class RostrumAntiMatterLaser : LaserAbility
    {
         public RostrumAntiMatterLaser(string name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets, int hitsEnemies, 
            int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, float cooldown, float energyCost, float heatCost, float shieldCost, 
            float hullCost, byte maxPayload) : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies, hitsEnemyProjectiles, 
            hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Fires on the press itself rather than another button state.
            ActivationState = ButtonWrapperState.Pressed;
        }

         /// <summary>
         /// Private, so within this class it is reached only from Clone; it forwards the global
         /// cooldown and ID to the base.
         /// </summary>
         private RostrumAntiMatterLaser(string name, AbilityType type, AbilityAlignment alignment, float length, float width, int canHitMultipleTargets, int hitsEnemies,
            int hitsFriendlies, int hitsEnemyProjectiles, int hitsFriendlyProjectiles, float cooldown, float energyCost, float heatCost, float shieldCost,
            float hullCost, byte maxPayload, float globalCooldown, ushort id) : base(name, type, alignment, length, width, canHitMultipleTargets, hitsEnemies, hitsFriendlies,
            hitsEnemyProjectiles, hitsFriendlyProjectiles, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id) { }

        public override void Activate()
        {
            // The base activation runs before any visuals are created.
            base.Activate();
            DoMedia(RostrumManager.AntiMatterTint);
        }

        private void DoMedia(Color tint)
        {
            // The owner must still be present in EByID, or this lookup fails before any effect
            // plays.
            Entity owner = ClientManager.EByID[OwnerUID];
            // The line runs CollisionLength from the owner along its face direction, so the drawn
            // beam matches the beam's collision length.
            Graphics.ThreeDimensional.LineSystem.LineBatch.AddDirLine(owner.Position2D, owner.SimulationState.FaceDirection, CollisionLength, 6, 
                0.25f, tint, Graphics.ThreeDimensional.LineSystem.LineDataManager.Wave, 1, 1, 1, true);
            // The burst's last argument scales with beam length: a 1500-unit beam gives 1.
            Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(owner.Position2D, owner.SimulationState.FaceDirection * CollisionLength, 
                Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.L_RostrumKillLaser, tint, 6, 1, 1, CollisionLength / 1500);
            // These two bursts start at the owner, and their direction vectors are only 2 and 0.5
            // times the face direction, far shorter than the CollisionLength vector of the beam
            // burst.
            Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(owner.Position2D, owner.SimulationState.FaceDirection * 2, 
                Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.E_Sparks, tint, 20, 1, 1);
            Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(owner.Position2D, owner.SimulationState.FaceDirection * 0.5f, 
                Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.A_BlinkDestination, tint, 10, 1, 1);
            // Impact sparks are placed at the beam's tip, CollisionLength along the face
            // direction.
            Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(new Vector2(owner.Position2D.X + owner.SimulationState.FaceDirection.X * CollisionLength, 
                owner.Position2D.Y + owner.SimulationState.FaceDirection.Y * CollisionLength), owner.SimulationState.FaceDirection, 
                Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.E_LaserHit, tint, 45, 1, 1);
            // The sound is positioned at the owner, not at the beam's tip.
            Audio.AudioManager.PlaySound3D(Audio.SBType.Ability, "laser", ref owner.Position2D, 1f);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The hit entity is looked up by UID, so it must still be present in EByID when the
            // hit is reported.
            Entity entity = ClientManager.EByID[entityUID];
            // Any count of invulnerability buffs blocks the kill; there is no partial damage.
            if (entity.GetNumberOfBuffsByID(BuffManager.E_Invulnerability.ID) == 0)
            {
                entity.Kill(false);
            }
        }

        public override void OnFriendlyHit(ushort entityUID)
        {
            // Friendly hits follow the same rule, so a friendly without invulnerability is killed
            // as well.
            OnEnemyHit(entityUID);
        }

        public override Ability Clone()
        {
            // Passes every configured value, including MaxPayload, GlobalCooldown and ID, so the
            // clone behaves like this instance.
            return new RostrumAntiMatterLaser(Name, Type, Alignment, Length, Width, CanHitMultipleTargets, HitsEnemies, HitsFriendlies, HitsEnemyProjectiles, HitsFriendlyProjectiles,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
