using System;
using System.IO;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// One stage of a cluster rocket. Index 0 is the rocket that flies forward; any other index is
    /// a child missile. Index selects a row in every FireClusterBomb per-index table, so it must be
    /// below the length of those tables.
    /// </summary>
    public class ClusterShot : Projectile
    {
        #region Fields and Properties
        public byte Index;
        #endregion




        #region Constructors
        public ClusterShot(ushort ownerUID, ProjectileAbility ability, byte index, Vector2 inertia) : base(ownerUID, ability) { Initialize(index, inertia); }
        public ClusterShot(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, byte index, Vector2 inertia) : base(ownerUID, ref position, ref direction, ability) { Initialize(index, inertia); }
        public ClusterShot(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, byte index, Vector2 inertia) : base(ownerUID, ref position, ref direction, ability) { Initialize(index, inertia); }
        /// <summary>
        /// This overload only stores the index and inertia and never runs DoIndexLogic, so no
        /// stats, sprite or emitters are set here. ReadCreationPacket applies them once the index
        /// arrives.
        /// </summary>
        public ClusterShot(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, byte index, Vector2 inertia, bool isRemote) : base(ownerUID, ref position, ref direction, ability) { Index = index; Velocity = inertia; }
        #endregion


        

        #region Methods

        #region Initialization
        private void Initialize(byte index, Vector2 inertia)
        {
            Index = index;
            // Inertia is stored first so the launch speed added in DoIndexLogic stacks on top of
            // it, not in place of it.
            Velocity = inertia;

            //Setup
            DoIndexLogic();
        }
        /// <summary>
        /// Every stat comes from the FireClusterBomb tables at Index. Calling this again resets
        /// lifetime and velocity and adds another smoke emitter.
        /// </summary>
        private void DoIndexLogic()
        {
            //Setup
            WritesDeathPacket = false;

            //Sprite and color parameters
            BlendMode = BlendType.Alpha;
            TintColor = Color.White;
            // The square root softens the global sprite light value; for example, 0.25 becomes a
            // multiplier of 0.5.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5));
            Animation = SpriteSheetManager.ProjectileSheet.Animations[FireClusterBomb.Animations[Index]];
            Scale = FireClusterBomb.Scales[Index];
            // Scale times 1/√2, so a scale of 2 gives a radius of about 1.41.
            BoundingSphere.Radius = Scale * MathUtil.OneOverRootTwo;
            Damage = FireClusterBomb.Damages[Index];
            ImpactRadius = FireClusterBomb.ImpactRadii[Index];

            //Inertia logic
            Velocity += FaceDirection * FireClusterBomb.InitialSpeeds[Index] * ChargeRatio;
            AngularVelocity = FireClusterBomb.AngularVelocities[Index];

            //Life parameters
            Lifetime = FireClusterBomb.Lifetimes[Index];
            // Lifetime must be set before the emitters below, because they are created with
            // Lifetime as their duration.
            LifetimeRemaining = Lifetime;
            Mass = FireClusterBomb.Masses[Index];
            HitsEnemy = FireClusterBomb.HitsEnemy[Index];
            CanBeKilled = FireClusterBomb.CanBeKilled[Index];
            SpeedCap = FireClusterBomb.SpeedCaps[Index];
            AccelerationRate = FireClusterBomb.AccelerationMagnitudes[Index];

            //Tint for gradiant emitter
            Color particleStreamTint = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            //Index 0 is the dummy that flies forward before spawning children. Thus it needs audio and VFX logic.
            if (Index == 0)
            {
                //Set rotation to velocity
                RotateToFaceDirection();

                //Audio
                AudioManager.PlaySmartSound3D(SBType.Loop, "clusterRocket", this, 1f);

                //Create emitter of smoke particles that follow the back of the rocket
                VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.5f, 0.575f), "smokeThick", BlendType.Alpha, this, particleStreamTint, particleStreamTint, 0f, VStreamData.Smoke, 0.2f, 
                    MathUtil.LerpRand(8f, 10f), MathUtil.LerpRand(8f, 10f), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(450f, 500f), MathUtil.LerpRand(10f, 25f), -1f, 1f, -0.1f, TimeBetweenSynchs, 0.5f,
                    MathUtil.LerpRand(0.3f, 0.35f), 2f, 1.2f, false, false);
            }
            //All other projectiles need to point to the direction of their velocity
            else
            {
                //Set rotation to velocity
                RotateToVelocityDirection();

                //Create emitter of smoke particles that follow the front of the missiles
                //We need RotateToVelocityDirection's rotation here, else the particle direction will be wrong
                VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.35f, 0.45f), "smokeThick", BlendType.Alpha, this, particleStreamTint, particleStreamTint, 0f, VStreamData.Smoke, 0.2f,
                    MathUtil.LerpRand(4f, 6f), MathUtil.LerpRand(4f, 6f), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(125f, 175f), MathUtil.LerpRand(10f, 20f), -1f, 1f, -0.1f, TimeBetweenSynchs, 0.5f,
                    MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f), 2f, 0.8f, false, true);
            }
        }
        #endregion


        #region Death
        /// <summary>
        /// This runs on every client. Only the owner's local copy of the index 0 rocket tells the
        /// ability to spawn the children, so each rocket splits once and not once per client.
        /// </summary>
        protected override void OnDeathMedia()
        {
            //Blast VFX
            ParticleCreator.Burst(Position, Velocity * FireClusterBomb.BurstVelocityMultipliers[Index], FireClusterBomb.BurstData[Index], Color.White, Scale * FireClusterBomb.BurstScaleMultipliers[Index], 1f, 1, FireClusterBomb.BurstAmountMultipliers[Index], false);

            //Blast audio
            AudioManager.PlaySound3D(SBType.Explosion, FireClusterBomb.ExplosionCueNames[Index], ref Position, 1f);

            //Notify launching client to spawn cluster shots if this is the dummy
            if (Index == 0 && ClientManager.EByID[OwnerUID].IsLocal == 1)
                (ClientManager.EByID[OwnerUID].Abilities[AbilityID] as FireClusterBomb).ProjectileDeath(this);
        }
        #endregion


        #region Update
        /// <summary>
        /// Friction is applied before acceleration, so a missile reaches a steady speed where
        /// thrust equals drag, and the step is scaled by timeSmooth.
        /// </summary>
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //Because missiles will eventually speed up, they will experience less friction. (Fake aero body effects)
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(FireClusterBomb.Frictions[Index], timeSmooth);


            //Acceleration
            Acceleration = AccelerationRate * FaceDirection;


            //Run base logic
            return base.Update(timeSmooth, isPredictionUpdate);
        }
        #endregion


        #region Network
        /// <summary>
        /// Index is written after the base data, and ReadCreationPacket reads it back in that same
        /// order.
        /// </summary>
        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            writer.Write(Index);
        }

        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            byte index = reader.ReadByte();
            // A byte over the wire can hold up to 255, so it is checked against the table length
            // before any table is indexed. Lifetimes is assumed to be as long as the other tables.
            if (index >= FireClusterBomb.Lifetimes.Length)
                throw new InvalidDataException("Cluster shot index out of range.");
            Index = index;

            //Note that this creates the particle streams again. This waste of resources is little, and is easier than serializing a bool.
            DoIndexLogic();
        }
        #endregion

        #endregion
    }
}
