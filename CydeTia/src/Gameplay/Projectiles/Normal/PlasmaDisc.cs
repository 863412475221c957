/*
 * Runs a damaging disc that circles its owner at a fixed distance. Initialize attaches a sprite, a
 * damage field, a looping sound and a particle trail, then places the disc just outside the owner
 * along its facing. Each Update recomputes the position from the owner's position and elapsed
 * lifetime. Only the starting angle travels in the creation packet, since the rest of the orbit
 * follows from time and owner.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Networking;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// A disc that orbits around the owner.
    /// </summary>
    public class PlasmaDisc : Projectile
	{
        /// <summary>
        /// Radians from atan2 of the facing at spawn, so the orbit starts on the side the disc was
        /// fired toward.
        /// </summary>
        public float InitialOrbitAngle;
        public float OrbitAngularVelocity;
        /// <summary>
        /// Sum of the disc's and owner's bounding radii, used as the orbit radius so the two just
        /// touch.
        /// </summary>
        public float CombineRadii;

        public PlasmaDisc(ushort ownerUID, ProjectileAbility ability, float cyclesPerSecond)
            : base(ownerUID, ability)
        {
            // Turns revolutions into radians per unit of elapsed lifetime: 0.5 cycles gives π,
            // half a turn per unit.
            OrbitAngularVelocity = cyclesPerSecond * MathHelper.TwoPi;
        }
        public PlasmaDisc(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float cyclesPerSecond)
            : base(ownerUID, ref position, ref direction, ability)
        {
            OrbitAngularVelocity = cyclesPerSecond * MathHelper.TwoPi;
        }
        public PlasmaDisc(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float cyclesPerSecond)
            : base(ownerUID, ref position, ref direction, ability)
        {
            OrbitAngularVelocity = cyclesPerSecond * MathHelper.TwoPi;
        }

        protected override void Initialize()
        {
            // Only Update lifts this, and only to kill the disc once its owner can no longer
            // sustain it.
            CanBeKilled = false;
			BlendMode = BlendType.Additive;
            var owner = ClientManager.EByID[OwnerUID];
            TintColor = owner.Faction.BrightTint;
            // HitsEnemy is 0 because damage comes from the DamageFieldEffect field built below,
            // which is given the disc and its bounding radius.
            HitsEnemy = 0;
            AngularVelocity = -.35f;
            Mass = float.MaxValue;

            ClientManager.AddAnimatedSprite("overload", 0, BlendType.Additive, TintColor, 255, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0f, 0f, 0f, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, AngularVelocity * StealthAlphaMultiplier, this);

			var cdAura = new Field(FieldType.Null, true, false, OwnerUID, AbilityID, Lifetime, BoundingSphere.Radius, 0, this, null, null, null, Color.White, "",
			                       new DamageFieldEffect(Damage, OwnerUID, AbilityID, .05f, 1));
			ClientManager.ActiveFields.AddLast(cdAura);

            AudioManager.PlaySmartSound3D(SBType.Loop, "buzzSaw", this, 1f);

            //Particle trail
			VStreamBatch.AddEmitter(Lifetime, .125f, "solid", BlendType.Additive, this, TintColor, TintColor, 0, VStreamData.Engine, .8f, .5f, 10, 0f, 0f, 0f, -1f, 1f, -.2f, .5f, .5f, 1f, 1, 0f, true, true, float.MinValue);

            InitialOrbitAngle = (float)Math.Atan2(FaceDirection.Y, FaceDirection.X);
            CombineRadii = BoundingSphere.Radius + owner.BoundingSphere.Radius;
            Position.X += FaceDirection.X * CombineRadii;
            Position.Y += FaceDirection.Y * CombineRadii;

            // Receivers derive the position from InitialOrbitAngle, the owner and elapsed
            // lifetime, so periodic updates are turned off.
            WritesPeriodicUpdatePacket = false;
        }

		public override int Update(float timeSmooth, bool isPredictionUpdate = false)
		{
			var oldPos = Position;
            var owner = ClientManager.EByID[OwnerUID];
            // A dead owner or a CanUseHostileAbility other than 1 ends the disc; CanBeKilled is
            // set first because Initialize cleared it.
            if (owner.Live == 0 || owner.CanUseHostileAbility != 1)
            {
                CanBeKilled = true;
                Kill(false);
            }

            // Angle grows linearly with elapsed lifetime: with OrbitAngularVelocity π, one unit
            // in, the disc is half a turn from its start.
            float angle = InitialOrbitAngle + (Lifetime - LifetimeRemaining) * OrbitAngularVelocity;
            Position.X = owner.Position2D.X + (float)Math.Cos(angle) * CombineRadii;
            Position.Y = owner.Position2D.Y + (float)Math.Sin(angle) * CombineRadii;

            // Zeroing Velocity gives base.Update no motion of its own. Afterwards Velocity becomes
            // this step's displacement times TimeSmoothReciprocal, so the death burst and other
            // readers see the real orbital motion.
            Velocity = Vector2.Zero;
            int ret = base.Update(timeSmooth, isPredictionUpdate);
            Velocity = (Position - oldPos) * ClientManager.TimeSmoothReciprocal;
            return ret;
        }

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_LaserHit, TintColor, Scale, 1f, 1);
			AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1f);
        }

        public override void WriteCreationPacket(System.IO.BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            // Must follow base data in the same order ReadCreationPacket reads it; the
            // half-precision write rounds the angle.
            NetManager.WriteAsHalfSingle(InitialOrbitAngle, writer);
        }
        public override void ReadCreationPacket(System.IO.BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            InitialOrbitAngle = reader.ReadHalfSingle();
        }
    }
}
