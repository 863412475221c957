/*
 * Implements a projectile that travels in a straight line at SpeedCap while swinging side to side
 * on a sine wave. Its position is computed from elapsed time rather than integrated. Initialize
 * fixes the launch point and the sideways axis. Update rebuilds the position each tick and derives
 * a velocity from the displacement. The creation packet carries the wave settings so a receiver
 * can rebuild the path.
 */
using System.IO;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Audio;
using System;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal {
    public class SineShot : Projectile {

        #region Instance Fields
        public float Frequency;
        public float Amplitude;
        Vector2 Perpendicular;
        /// <summary>
        /// Only its sign survives networking: positive is sent as 1, anything else as -1.
        /// </summary>
        public int DirectionMultiplier;
        #endregion

        #region Constructors
        public SineShot(ushort ownerUID, ProjectileAbility ability, float frequency, float amplitude, int directionMultiplier)
            : base(ownerUID, ability) {
            Frequency = frequency;
            Amplitude = amplitude;
            DirectionMultiplier = directionMultiplier;
        }
        public SineShot(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float frequency, float amplitude, int directionMultiplier)
            : base(ownerUID, ref position, ref direction, ability) {
            Frequency = frequency;
            Amplitude = amplitude;
            DirectionMultiplier = directionMultiplier;
        }
        public SineShot(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float frequency, float amplitude, int directionMultiplier)
            : base(ownerUID, ref position, ref direction, ability) {
            Frequency = frequency;
            Amplitude = amplitude;
            DirectionMultiplier = directionMultiplier;
        }
        #endregion

        #region Inherited Methods
        protected override void Initialize() {
            BlendMode = BlendType.Additive;
            Mass = float.MaxValue;
            // Tint comes from the owner's faction, looked up by OwnerUID in ClientManager.EByID.
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsFriendly = 0;
            HitsEnemy = 1;
            AngularVelocity = 0;

            AudioManager.PlaySmartSound3D(SBType.Loop, "sine", this);
            VStreamBatch.AddEmitter(Lifetime, .3333f, "rostrumLine", BlendType.Additive, this, this.TintColor, this.TintColor, 0, VStreamData.CasterShot, 1,
                                    0, 1, -1.5f, 0,
                                    0, -1, 1, 0,
                                    0, 1, 1, 1, 0, true, true);

            // FaceDirection turned 90 degrees counterclockwise; the wave swings along this axis.
            // For FaceDirection (1, 0) it is (0, 1).
            Perpendicular = new Vector2(-FaceDirection.Y, FaceDirection.X);
            // Anchors the whole path to the position at initialization.
            InitialPosition = Position;
        }
        Vector2 InitialPosition;
        public override int Update(float timeSmooth, bool isPredictionUpdate = false) {
            Vector2 trueVelocity = Vector2.Zero;
            // Once the remaining lifetime reaches KillLifetimeRemaining, the position is no longer
            // rebuilt and trueVelocity stays zero.
            if (LifetimeRemaining > KillLifetimeRemaining)
            {
                var time = Lifetime - LifetimeRemaining;
                Vector2 lastPosition = Position;
                // InitialPosition plus FaceDirection * SpeedCap * time * 60 plus Perpendicular *
                // Amplitude * sin(Frequency * time) * DirectionMultiplier. At time 0 this is
                // exactly InitialPosition, and since it is rebuilt from scratch, errors do not
                // pile up between ticks.
                Position = (float)Math.Sin(Frequency * time) * Amplitude * Perpendicular * DirectionMultiplier + SpeedCap * FaceDirection * time * 60f + InitialPosition;
                // Turns the step into a velocity by scaling with
                // ClientManager.TimeSmoothReciprocal.
                trueVelocity = (Position - lastPosition) * ClientManager.TimeSmoothReciprocal;
            }

            Velocity = Vector2.Zero;
            // Velocity is zero while base.Update runs and is restored afterward, so the base sees
            // no velocity while later code reads the true movement.
            int ret = base.Update(timeSmooth, isPredictionUpdate);
            Velocity = trueVelocity;
            return ret;
        }
        public override void WriteCreationPacket(BinaryWriter writer) {
            base.WriteCreationPacket(writer);

            // Written in the same order ReadCreationPacket reads, at half precision, so the
            // receiver's path can differ slightly.
            NetManager.WriteAsHalfVector2(InitialPosition, writer);
            NetManager.WriteAsHalfSingle(Amplitude, writer);
            NetManager.WriteAsHalfSingle(Frequency, writer);
            writer.Write(DirectionMultiplier > 0); 
        }
        public override void ReadCreationPacket(BinaryReader reader) {
            base.ReadCreationPacket(reader);

            InitialPosition = reader.ReadHalfVector2();
            Amplitude = reader.ReadHalfSingle();
            Frequency = reader.ReadHalfSingle();
            DirectionMultiplier = reader.ReadBoolean() ? 1 : -1;
            // Rebuilt here from the FaceDirection present after the base read, since Initialize's
            // value depends on it.
            Perpendicular = new Vector2(-FaceDirection.Y, FaceDirection.X);
        }
        protected override void OnDeathMedia() {
            // Spawns a hit burst at the final position, then plays the hit sound there.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_LaserHit, TintColor, Scale * 1.5f, 1, 1, .4f, false);
            AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1);
        }
        #endregion
    }
}
