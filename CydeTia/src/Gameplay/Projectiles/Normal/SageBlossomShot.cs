/*
 * Moves a projectile along a rose-curve pattern around an anchor point that drifts forward along
 * its facing. Update does not step the position by a velocity. It rebuilds Position from
 * InitialPosition and the elapsed lifetime each time, then hides that motion from the base update
 * by zeroing Velocity. The four shape parameters travel in the creation packet, so receivers
 * rebuild the same path.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using System.IO;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class SageBlossomShot : Projectile
    {
        /// <summary>
        /// Phase offset added to the polar angle of the curve.
        /// </summary>
        public float InitialAngle;
        public byte NumPetals;
        /// <summary>
        /// Peak petal offset, reached once TimeToMaxRadius has elapsed.
        /// </summary>
        public float Radius;
        public float Frequency;
        public Vector2 InitialPosition;

        public SageBlossomShot(ref Vector2 pos, ref Vector2 dir, ushort ownerUID, ProjectileAbility ability, float initialAngle, byte numPetals, float radius, float frequency)
            : base(ownerUID, ref pos, ref dir, ability)
        {
            this.InitialAngle = initialAngle;
            this.NumPetals = numPetals;
            this.Radius = radius;
            this.Frequency = frequency;
        }

        protected override void Initialize()
        {
            //Effects
            this.BlendMode = BlendType.Additive;
            //Stats
            Mass = float.MaxValue;
            CanBeKilled = false;
            // Random hue from 0 to 360 with low saturation gives each shot its own pale tint.
            TintColor = new Color(DrawUtil.HSVToRGB(new Vector3(ClientManager.Rand.NextFloat() * 360, 0.35f, 1)));

            HitsFriendly = 0;
            HitsEnemy = 1;
            AngularVelocity = MathUtil.LerpExtrema(-0.2f, 0.2f, ClientManager.Rand.NextFloat(), 9);

            //streak
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, TintColor, (byte)255, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f,
                this.Lifetime, 4, 4, 0, 0, 0, ClientManager.Rand.NextFloat() * MathHelper.TwoPi, MathUtil.LerpExtrema(-0.125f, 0.125f, ClientManager.Rand.NextFloat(), 9), this, 0);

            //emitters
            VStreamBatch.AddEmitter(this.Lifetime, 0.2f, "rostrumLine", BlendType.Additive, this, TintColor, TintColor, 0, VStreamData.Default,
                0.625f, 0f, 1, -1.5f, 0, 0, -1, 1,
                0, 0, 1, 1,
                1, 0, true, true, float.MinValue);
            // Only every third projectile of the owner (IDs 0, 3, 6, and so on) starts the loop
            // sound.
            if (ClientManager.EByID[this.OwnerUID].CurrentProjectileID % 3 == 0)
            {
                AudioManager.PlaySmartSound3D(CydeTia.Audio.SBType.Loop, "sageNova", this);
            }
            // The anchor is captured here, and every later position is measured from it.
            this.InitialPosition = Position;
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            Vector2 oldVelocity = Vector2.Zero;
            // Past KillLifetimeRemaining the path stops updating, and oldVelocity stays zero.
            if (this.LifetimeRemaining > KillLifetimeRemaining)
            {
                float currentLifetime = (Lifetime - LifetimeRemaining);
                float angle = this.Frequency * currentLifetime;
                // The cosine of NumPetals times the angle sets the petal shape, and the Min term
                // ramps the radius in linearly. At half of TimeToMaxRadius, |magnitude| is at most
                // Radius / 2.
                float magnitude = Radius * (float)Math.Cos(NumPetals * angle) * Math.Min(1, currentLifetime / FireSageBlossom.TimeToMaxRadius);
                Vector2 oldPosition = Position;
                Position = this.InitialPosition;
                Vector2 sinComponent = new Vector2();
                sinComponent.X += magnitude * (float)Math.Cos(angle + this.InitialAngle);
                sinComponent.Y += magnitude * (float)Math.Sin(angle + this.InitialAngle);
                // The whole petal offset is rotated by an angle that grows at 8 times the elapsed
                // lifetime, so the flower spins as it flies.
                sinComponent = MathUtil.RotateVector2(sinComponent, currentLifetime * 8);
                // Forward drift grows linearly with time; IdealOperatingFramerate turns the
                // per-frame Speed into per-second terms.
                sinComponent += this.FaceDirection * FireSageBlossom.Speed * currentLifetime * Ship.IdealOperatingFramerate;
                Position += sinComponent;
                // The velocity is inferred from this update's displacement rather than stored, so
                // Velocity matches the rebuilt path.
                oldVelocity = (Position - oldPosition) * ClientManager.TimeSmoothReciprocal;
            }
            // The base update runs with zero velocity after Position is already set, and the
            // inferred velocity is put back afterwards.
            this.Velocity = Vector2.Zero;
            int value = base.Update(timeSmooth, isPredictionUpdate);
            this.Velocity = oldVelocity;
            return value;
        }

        protected override void OnDeathMedia()
        {
            // Velocity here is the inferred value restored after the last Update.
            ParticleCreator.Burst(Position, Velocity * 0.333f, BurstDataManager.E_LaserHit, TintColor, Scale * 1.25f);
            AudioManager.PlaySound3D(CydeTia.Audio.SBType.Shot, "starShotHit", ref this.Position);
        }

        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            // Half precision means the receiver gets rounded shape parameters.
            writer.WriteAsHalfSingle(this.InitialAngle);
            writer.Write(this.NumPetals);
            writer.WriteAsHalfSingle(this.Radius);
            writer.WriteAsHalfSingle(this.Frequency);
        }

        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            this.InitialAngle = reader.ReadHalfSingle();
            this.NumPetals = reader.ReadByte();
            this.Radius = reader.ReadHalfSingle();
            this.Frequency = reader.ReadHalfSingle();
        }
    }
}
