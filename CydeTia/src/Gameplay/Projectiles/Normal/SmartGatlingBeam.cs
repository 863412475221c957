/*
 * Homing gatling projectile: the HomingProjectile base is given the target UID, and this class
 * sets the beam's look and hit rules and keeps its sprite and facing aligned with its motion.
 * Constructors copy only the X and Y of the given velocity. Initialize sets float.MaxValue mass,
 * the owner's faction tint and enemy-only hits.
 */
namespace CydeTia.Gameplay.Projectiles.Normal
{
    using Microsoft.Xna.Framework;
    using CydeTia.Gameplay.Abilities.ProjectileAbilities;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using CydeTia.Graphics.ThreeDimensional.VertexStreams;
    /// <summary>
    /// Projectile of the smart gatlings, seeks out target but is not extremely adept at maneuvering towards them.
    /// </summary>
    public class SmartGatlingBeam : HomingProjectile
    {
        public SmartGatlingBeam(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability, Vector2 initialVelocity)
            : base(ownerUID, targetUID, ability)
        {
            Velocity.X = initialVelocity.X;
            Velocity.Y = initialVelocity.Y;
        }
        public SmartGatlingBeam(ushort ownerUID, ushort targetUID, ref Vector2 position, ref Vector2 direction, HomingProjectileAbility ability, Vector2 initialVelocity)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            Velocity.X = initialVelocity.X;
            Velocity.Y = initialVelocity.Y;
        }
        public SmartGatlingBeam(ushort ownerUID, ushort targetUID, ref Vector3 position, ref Vector2 direction, HomingProjectileAbility ability, Vector2 initalVelocity)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            Velocity.X = initalVelocity.X;
            Velocity.Y = initalVelocity.Y;
        }
        protected override void Initialize()
        {
            Mass = float.MaxValue;
            BlendMode = BlendType.Additive;
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsFriendly = 0;
            HitsEnemy = 1;
            RotateToFaceDirection();
        }
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // The base update runs first, then the sprite turns to the resulting velocity and
            // FaceDirection is taken from that rotation, so facing follows the actual motion.
            var updated = base.Update(timeSmooth, isPredictionUpdate);
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            return updated;
        }
        protected override void OnDeathMedia()
        {
            // The death burst uses the laser-hit data at 0.35 of the beam's velocity and twice its
            // scale.
            ParticleCreator.Burst(Position, Velocity*0.35f, BurstDataManager.E_LaserHit, TintColor, Scale*2, 1, 1, 0.5f, false);
        }
    }
}
