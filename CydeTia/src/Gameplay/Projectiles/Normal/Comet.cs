/*
 * Builds the comet projectile and its effects when it is set up, and plays a burst and sound when
 * it dies. Initialize makes the comet unkillable and gives it maximum mass and full speed. It then
 * attaches a damage-and-gravity field to it, a metal ball obstacle bound to that field, a spinning
 * model, two particle emitters and two looping sounds. It then moves the scale into Radius and
 * shrinks Scale to epsilon, so OnDeathMedia reads Radius for its closing burst.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class Comet : Projectile
    {
        /// <summary>
        /// Keeps the scale from before Initialize shrinks it, for the death burst.
        /// </summary>
        protected float Radius;
        public Comet(ushort ownerUID, ProjectileAbility ability) : base(ownerUID, ability)
        { }
        public Comet(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability) : base(ownerUID, ref position, ref direction, ability)
        { }
        public Comet(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability) : base(ownerUID, ref position, ref direction, ability)
        { }

        protected override void Initialize()
        {
            CanBeKilled = false;

            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            HitsEnemy = 0;
            // The comet starts at its speed cap in the direction it faces, with no ramp-up.
            Velocity = FaceDirection * SpeedCap;
            Mass = float.MaxValue;
            // This burst still uses the full Scale, because Scale is not shrunk until the end of
            // Initialize.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_SolarFlare, TintColor, Scale, 1.0f, 0, UpdatePacketLifetimeRemainingCutOff);

            // The field lasts as long as the comet, shares its bounding radius and follows the
            // comet. It carries two effects: damage dealt by the owner and ability, and a gravity
            // pull.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, AbilityID, Lifetime, BoundingSphere.Radius, 0, this, null, null, null, Color.White, "", new FieldEffect[] { new DamageFieldEffect(Damage, OwnerUID, AbilityID, 0.05f, 1, 0, false), new GravityFieldEffect(100000, 0, 1, 1, 0, 1, 0) }));

            // ActiveFields.Last.Value is the field added just above. Adding any other field
            // between the two lines would bind the obstacle to the wrong field.
            ClientManager.AddObstacle(new O_Ball(ClientManager.ActiveFields.Last.Value, BoundingSphere.Radius, ObstacleMaterialType.Metal), FactionManager.PlayableFactions, true, Obstacle.ObstructWeapons);

            // Each spin rate is a random lerp. For example, a NextDouble of 0.75 gives 0.0225 for
            // the first rate, and 0.5 gives 0 for either rate.
            ClientManager.AddAttachedModel(this, SimpleModelManager.Comet, TintColor, BlendType.Alpha, Lifetime, BoundingSphere.Radius, BoundingSphere.Radius, 1, 1, 0, 26, 0, 0, 0, MathHelper.Lerp(-0.045f, 0.045f, (float)ClientManager.Rand.NextDouble()), MathHelper.Lerp(-0.025f, 0.025f, (float)ClientManager.Rand.NextDouble()), 0, 1);

            TempEmitter tempEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, Lifetime, TempEmitterDataManager.Comet, TintColor, this, 1, 1);
            tempEmitter.Emitter.BlendType = BlendType.Additive;
            tempEmitter.Emitter.Type = EmitterType.Sphere;
            tempEmitter.Emitter.FadeInPower = StealthAlphaMultiplier;
            tempEmitter.Emitter.ScaleMultiplier = BoundingSphere.Radius * 2;
            tempEmitter.Emitter.SizeMultiplier = BoundingSphere.Radius * 1.25f;
            tempEmitter.Emitter.VelocityMultiplier = BoundingSphere.Radius;

            // The second emitter is a faint white distortion layer sized from the bounding radius.
            // A radius of 2 gives a ScaleMultiplier of 20 and a VelocityMultiplier of 1.
            tempEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, Lifetime, TempEmitterDataManager.Comet, new Color(255, 255, 255, 22), this, 1, 1);
            tempEmitter.Emitter.BlendType = BlendType.Distortion;
            tempEmitter.Emitter.Type = EmitterType.Sphere;
            tempEmitter.Emitter.FadeInPower = 0.35f;
            tempEmitter.Emitter.ScaleMultiplier = BoundingSphere.Radius * 10;
            tempEmitter.Emitter.SizeMultiplier = BoundingSphere.Radius * StealthAlphaMultiplier;
            tempEmitter.Emitter.VelocityMultiplier = BoundingSphere.Radius * 0.5f;
            tempEmitter.Emitter.OffsetLength = BoundingSphere.Radius * StealthAlphaMultiplier;
            // Multiplying every milliseconds-per-emission bound by 5 makes this layer emit one
            // fifth as often as the template data.
            tempEmitter.Data.StartMsPerEmissionMin *= 5;
            tempEmitter.Data.StartMsPerEmissionMax *= 5;
            tempEmitter.Data.EndMsPerEmissionMin *= 5;
            tempEmitter.Data.EndMsPerEmissionMax *= 5;

            AudioManager.PlaySmartSound3D(SBType.Loop, "noiseHighL", this);
            AudioManager.PlaySmartSound3D(SBType.Loop, "comet", this);

            // Radius must be set before Scale changes. Swapping these two lines would store
            // epsilon.
            Radius = Scale;
            Scale = MathUtil.Epsilon;
        }

        protected override void OnDeathMedia()
        {
            // Radius is used here because Scale now holds epsilon.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_SolarFlare, TintColor, Radius, 1.0f, 0, UpdatePacketLifetimeRemainingCutOff);
            AudioManager.PlaySound3D(SBType.Explosion, "cometVanish", ref Position);
        }
    }
}
