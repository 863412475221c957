/*
 * A projectile that traces a rose curve around InitialPosition instead of flying in a straight
 * line. Each update computes its position directly from the elapsed lifetime, using radius =
 * Radius × cos(NumPetals × angle) and angle = Frequency × elapsed. It then runs the base update
 * with zero velocity, and afterwards stores the per-frame displacement as Velocity. The curve
 * parameters and start point are sent in the creation packet as half-precision values, so remote
 * copies recompute the same path.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using System.IO;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

#region Using Directives
#endregion

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class BlossomShot : Projectile
    {
        #region Properties

        /// <summary>
        /// Rotates the whole curve; it is added to the angle before the polar offset is converted
        /// to x and y.
        /// </summary>
        public float InitialAngle;
        /// <summary>
        /// Number of cosine cycles in the radius per unit of angle.
        /// </summary>
        public byte NumPetals;
        public float Radius;
        public float Frequency;
        public Vector2 InitialPosition;

        #endregion

        #region Constructors

        public BlossomShot(
            ushort ownerUID, ProjectileAbility ability, float initialAngle, byte numPetals, float radius, 
            float frequency
            ) : base (ownerUID, ability)
        {
            InitialAngle = initialAngle;
            NumPetals = numPetals;
            Radius = radius;
            Frequency = frequency;

            DoCreationBurst();
        }

        public BlossomShot(
            ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float initialAngle, byte numPetals, float radius,
            float frequency
            ) : base(ownerUID, ref position, ref direction, ability)
        {
            InitialAngle = initialAngle;
            NumPetals = numPetals;
            Radius = radius;
            Frequency = frequency;

            DoCreationBurst();
        }

        public BlossomShot(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float initialAngle, byte numPetals, float radius,
            float frequency
            )
            : base(ownerUID, ref position, ref direction, ability)
        {
            InitialAngle = initialAngle;
            NumPetals = numPetals;
            Radius = radius;
            Frequency = frequency;

            DoCreationBurst();
        }        

        #endregion    

        #region Methods

        protected override void Initialize()
        {
            BlendMode = CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Additive;

            // Infinite mass and CanBeKilled false mean the projectile only hits enemies (HitsEnemy
            // 1, HitsFriendly 0) and is not destroyed itself.
            Mass = float.MaxValue;
            CanBeKilled = false;

            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            HitsFriendly = 0;
            HitsEnemy = 1;

            AngularVelocity = 0.0f;

            AudioManager.PlaySmartSound3D(SBType.Loop, "sine", this, 1.0f);

            VStreamBatch.AddEmitter(
                        Lifetime, 0.5f, "rostrumLine", BlendType.Additive,
                        this, TintColor, TintColor,
                        0.0f, VStreamData.CasterShot, 1.0f, 0, 1.0f, -1.5f, 0.0f, 0.0f, -1.0f, 1.0f,
                        0.0f, 0.0f, 1.0f, 1f, 1f, 0f, true, true
                        );

            // The emitter is added while AngularVelocity is 0, and the rotation rate is set to 0.2
            // only afterwards.
            AngularVelocity = 0.2f;

            // Every later position is an offset from this point, so it is captured at
            // initialization.
            InitialPosition = Position;
        }

        /// <summary>
        /// Applies the same curve formula as Update to place the projectile, then plays a hit burst
        /// at twice the projectile's scale.
        /// </summary>
        private void DoCreationBurst()
        {
            float dT = Lifetime - LifetimeRemaining;
            float angle = (Frequency * dT);
            // Example: NumPetals 3 and Frequency 2 at elapsed 0 give angle 0 and radius = Radius.
            // At angle pi/6, cos(pi/2) is 0, so the shot passes back through InitialPosition.
            float radius = (Radius * (float)Math.Cos(NumPetals * angle));

            Position = InitialPosition;            
            Position.X += radius * (float)Math.Cos(angle + InitialAngle);
            Position.Y += radius * (float)Math.Sin(angle + InitialAngle);

            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_LaserHit, TintColor, Scale * 2f, 1f, 1, 1f, false);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            Vector2 p = Vector2.Zero;
            if (LifetimeRemaining > KillLifetimeRemaining)
            {
                float dT = Lifetime - LifetimeRemaining;
                float angle = (Frequency * dT);
                float radius = (Radius * (float)Math.Cos(NumPetals * angle));

                // The previous position is kept so the frame displacement can be turned into a
                // velocity.
                Vector2 prev = Position;
                Position = InitialPosition;
                Position.X += radius * (float)Math.Cos(angle + InitialAngle);
                Position.Y += radius * (float)Math.Sin(angle + InitialAngle);

                // The displacement is scaled by TimeSmoothReciprocal to express it as a velocity;
                // it stays zero once LifetimeRemaining reaches KillLifetimeRemaining.
                p = ((Position - prev) * ClientManager.TimeSmoothReciprocal);
            }

            // Velocity is zeroed during base.Update so the base movement does not shift the
            // position already set from the curve, and then restored to the computed value.
            Velocity = Vector2.Zero;
            var b = base.Update(timeSmooth, isPredictionUpdate);
            Velocity = p;

            return b;
        }

        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);

            // Written as half-precision floats, with NumPetals as a raw byte; ReadCreationPacket
            // must read the fields in this same order.
            NetManager.WriteAsHalfSingle(InitialAngle, writer);
            NetManager.WriteAsHalfVector2(InitialPosition, writer);
            NetManager.WriteAsHalfSingle(Radius, writer);
            NetManager.WriteAsHalfSingle(Frequency, writer);

            writer.Write(NumPetals);
        }

        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);

            InitialAngle = reader.ReadHalfSingle();
            InitialPosition = reader.ReadHalfVector2();
            Radius = reader.ReadHalfSingle();
            Frequency = reader.ReadHalfSingle();

            NumPetals = reader.ReadByte();
        }

        protected override void OnDeathMedia()
        {
            // Uses the plain Scale, half the creation burst's size, and plays the hit sound at the
            // final curve position.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_LaserHit, TintColor, Scale, 1f, 1, 1f, false);
            AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1f);
        }

        #endregion
    }
}
