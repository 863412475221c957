/*
 * Flies a projectile along a widening spiral around a straight line. Each Update recomputes
 * Position from the start position, the initial velocity, the spiral start angle and the elapsed
 * lifetime instead of adding velocity step by step. Any copy given the same three start values and
 * lifetime therefore traces the same path, and the creation packet carries exactly those values.
 * While base.Update runs, Velocity is held at zero so the base does not move the shot a second
 * time. Afterwards Velocity is set to the displacement the spiral produced in that step.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class SpiralShot : Projectile
    {
        /// <summary>
        /// Offset in radians added to the spiral angle, so shots with different offsets start at
        /// different points on the circle.
        /// </summary>
        public float InitialSpiralAngle;
        private Vector2 InitialPosition;
        private Vector2 InitialVelocity;
        public SpiralShot(ushort ownerUID, ProjectileAbility ability,float initialSpiralAngle,ref Vector2 initialVelocity)
            : base(ownerUID, ability)
        {
            InitialSpiralAngle = initialSpiralAngle;
            InitialVelocity = initialVelocity;
        }

        public SpiralShot(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability,float initialSpiralAngle,ref Vector2 initialVelocity)
            : base(ownerUID, ref position, ref direction, ability)
        {
            InitialSpiralAngle = initialSpiralAngle;
            InitialVelocity = initialVelocity;
        }

        /// <summary>
        /// Creates a spiral shot
        /// </summary>
        /// <param name="ownerUID">The ID of the creating Player</param>
        /// <param name="position">The position of the missle</param>
        /// <param name="direction">The direction that the missle faces</param>
        public SpiralShot(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float initialSpiralAngle, ref Vector2 initialVelocity)
            : base(ownerUID, ref position, ref direction, ability)
        {
            InitialSpiralAngle = initialSpiralAngle;
            InitialVelocity = initialVelocity;
        }

        protected override void Initialize()
        {
            
            this.BlendMode = BlendType.Additive;
            Mass = Single.MaxValue;
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsFriendly = 0;
            HitsEnemy = 1;
            AngularVelocity = 0.0f;

            //[DEBUG] this sets the projectile to only make a noise every other shot,
            //reducing the "wall of noise" factor, and matching the spiral shot effect aurally.
            if (ClientManager.EByID[this.OwnerUID].ActiveProjectiles.Count % 2 == 0)
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, "sine", this, 1.0f);
            }


            VStreamBatch.AddEmitter(Lifetime, .5f,
                "rostrumLine", BlendType.Additive, this,
                TintColor, TintColor, 0.0f, VStreamData.CasterShot, 1.0f, 0.0f, 1.0f, -1.5f, 0, //spawn rate, range , emit count, emitter sprite scale, sprite alpha
                0, -1.0f, 1.0f, 0, 0, 1.0f, 1.0f, 1.0f, 0, true, true, Single.MinValue);

            // This overwrites the earlier 0, so 0.2 is the angular velocity in effect after
            // Initialize.
            AngularVelocity = 0.2f;

            // Every Update measures from this point; on a copy built from a packet,
            // ReadCreationPacket overwrites it with the sent value.
            InitialPosition = Position;
        }

       
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //this runs every loop, setting position to set velocity to 0
            //sets position perfectly to the archimedian corkscrew that is derived from the equation

            Vector2 actualVelocity = Vector2.Zero;

            // Once the shot is dying, its Position is left as is and Velocity ends up zero.
            if (LifetimeRemaining > KillLifetimeRemaining) //dont update the dying proj
            {
                float deltaT = this.Lifetime - LifetimeRemaining;
                // normT runs from 0 at spawn to 1 at the end of Lifetime.
                float normT = deltaT / this.Lifetime;

                // The angle sweeps 3π (one and a half turns) over the lifetime while the radius
                // grows linearly from 0 to 300; at normT 0.5 that is the start angle plus 1.5π
                // with radius 150.
                float angle = InitialSpiralAngle + (float)(Math.PI * 3 * normT);
                float radius = 300 * normT;
                

                //IMPORTANT!
                //these serve to simulate proper synchronization.
                Vector2 oldPos = Position;
                Position = InitialPosition;
                // The center line moves by InitialVelocity times deltaT times 60; for velocity (5,
                // 0) and deltaT 2 that is 600 units along X.
                Position += InitialVelocity * deltaT * 60;





                //not relative to old pos!
                Position.X += (float)(Math.Cos(angle) * radius);
                Position.Y += (float)(Math.Sin(angle) * radius);


                // Displacement scaled by TimeSmoothReciprocal; this is restored as Velocity after
                // the base update.
                actualVelocity = (Position - oldPos) * ClientManager.TimeSmoothReciprocal;
            }

            // Zeroed so base.Update cannot move the Position that was just placed; the real motion
            // is put back right after.
            Velocity = Vector2.Zero;
            int result = base.Update(timeSmooth, isPredictionUpdate);

            Velocity = actualVelocity;
            return result;
        }

        #region Multiplayer Code

        public override void WriteCreationPacket(System.IO.BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            // These are sent at half precision, so the receiver's path uses rounded values; the
            // write order must match ReadCreationPacket.
            NetManager.WriteAsHalfVector2(InitialPosition, writer);
            NetManager.WriteAsHalfVector2(InitialVelocity, writer);
            NetManager.WriteAsHalfSingle(InitialSpiralAngle, writer);
        }

        public override void ReadCreationPacket(System.IO.BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            InitialPosition = reader.ReadHalfVector2();
            InitialVelocity = reader.ReadHalfVector2();
            InitialSpiralAngle = reader.ReadHalfSingle();
        }
        #endregion

        protected override void OnDeathMedia()
        {
            // The spiral burst is sized by ImpactRadius, while the laser-hit burst uses the
            // projectile's Scale.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_SpiralShot, TintColor, (float)ImpactRadius, 1.0f,0, 1.0f, false);
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_LaserHit, TintColor, Scale, 1.0f, 0, 1.0f, false);
            AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1.0f);
        }
    }
}
