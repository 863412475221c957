/*
 * A world object driven by a WObjectData record. SetData copies scale, mass, durability, speed and
 * display values into the hull and statistics. Spawning then attaches an optional obstacle, a
 * random model and sprites, and applies permanent buffs. A local update steps buffs, stats and
 * physics with planar friction, then pushes radius and mass into the model and obstacle. Velocity
 * changes and collisions request a network sync. Creation packets carry the data ID and owner UID,
 * and the owner link waits until that owner entity is added.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Util;
namespace CydeTia.Gameplay.Entities.Ships
{
    public class WObject : Ship
    {
        #region Fields
        public WObjectData Data;
        public AttachedModel AttachedModel;
        /// <summary>
        /// This is set in OnSpawnLogic only when Data.Obstructs is present, and it is updated each
        /// frame with the current mass and radius.
        /// </summary>
        public O_Billiard Obstacle;
        /// <summary>
        /// Holds an owner UID from a creation packet whose owner was not yet known;
        /// PendingAddActiveEntityLogic compares newly added UIDs against it.
        /// </summary>
        protected ushort PendingUIDOfOwner;
        protected UpdatePacketData UpdatePacketData;
        #endregion

        #region Constructors & Destructors
        #region Normal
        public WObject(Hull hull)
            : base(hull)
        {
            // This constructor adds the hull's integrity, mass and maneuverability to fresh
            // maxima. SetData later overwrites the mass and hull maxima.
            Statistics = new Statistics();

            Statistics.Hull.Max += hull.Integrity;
            Statistics.Mass.Max += hull.Mass;
            Statistics.Manueverability.Max += hull.Maneuverability;
            DetectsStealth = 0;
            CapableOfStealth = false;
        }

        protected WObject(Hull hull, int isLocal, ushort id)
            : base(hull, isLocal, id)
        {
            DetectsStealth = 0;
            CapableOfStealth = false;
        }
        #endregion

        #region Update Methods
        public override void UpdateLocal()
        {
            UpdateBuffs();
            Statistics.Update();
            DoPositionCorrectionLogic();
            // Uses this class's override, so friction is applied on top of the base physics step.
            UpdateState(ref SimulationState, ClientManager.TimeSmoothMultiplier);
            DoAttachedNodeLogic();
            DoPhysicStateAndBoundingUpdate();

            UpdateAbilityLogic();
            UpdateActiveProjectileLifetimes();

            // Display state is copied only after physics, abilities and projectiles have run, so
            // it matches the state just simulated.
            DisplayState = SimulationState;

            // Runs last so the attached model and obstacle pick up this frame's radius and mass.
            UpdateAttachedModelAndObstacleData();
        }

        public override void UpdateRemote()
        {
            base.UpdateRemote();
            UpdateAttachedModelAndObstacleData();
        }

        public override void UpdateState(ref EntityState state, float timeSmooth, bool limitMaxVelocity = true, bool doCollisionLogic = true)
        {
            base.UpdateState(ref state, timeSmooth, limitMaxVelocity, doCollisionLogic);
            // Friction acts on the velocity the base step has just produced.
            Deccelerate(ref state, timeSmooth);
        }

        /// <summary>
        /// Slows only the X/Z velocity, along its own direction, by Data.Friction times timeSmooth,
        /// capped at the current planar speed so it stops rather than reverses. Y is left alone.
        /// For example, velocity (3,0,4) has length 5, and with friction 2 it becomes (1.8,0,2.4);
        /// with friction 10 the cap of 5 gives (0,0,0).
        /// </summary>
        private void Deccelerate(ref EntityState state, float timeSmooth)
        {
            float length = (float)Math.Sqrt(state.Velocity.X * state.Velocity.X + state.Velocity.Z * state.Velocity.Z);
            // At zero planar speed the step is skipped, which avoids dividing by zero.
            if (length > 0.0f)
            {
                Vector2 v;
                v.X = state.Velocity.X / length;
                v.Y = state.Velocity.Z / length;
                float fric = Math.Min(length, Data.Friction * timeSmooth);
                state.Velocity.X -= v.X * fric;
                state.Velocity.Z -= v.Y * fric;
            }
        }

        private void UpdateAttachedModelAndObstacleData()
        {
            if (AttachedModel != null)
            {
                // Both scale ends take the bounding radius, which SetData sets from Data.Scale.
                AttachedModel.ScaleStart = BoundingSphere.Radius;
                AttachedModel.ScaleEnd = BoundingSphere.Radius;
            }
            if (Obstacle != null)
            {
                Obstacle.Mass = Statistics.Mass.Max;
                Obstacle.Radius = BoundingSphere.Radius;
            }
        }

        #endregion

        #region Draw Methods

        public override void Draw() { }

        public override void DrawDepth() { }

        public override void DrawStealth() { }

        #endregion

        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);

            // The base spawn runs first. ReadCreationPacket calls OnSpawnLogic as well, for live
            // remote copies.
            OnSpawnLogic();

            // Energy is reset to zero on every spawn.
            Statistics.Energy.Current = 0;

            // Each permanent system debuff lasts float.MaxValue and is applied only when none is
            // present, so respawning does not stack it.
            if (GetNumberOfDebuffsByID(BuffManager.S_MINHEAT.ID, 0) == 0)
                BuffManager.S_MINHEAT.Apply(UID, UID, float.MaxValue, 0f, 0f);
            if (GetNumberOfDebuffsByID(BuffManager.S_MINENERGY.ID, 0) == 0)
                BuffManager.S_MINENERGY.Apply(UID, UID, float.MaxValue, 0f, 0f);

            if (!Data.CanRegenHull && GetNumberOfDebuffsByID(BuffManager.S_NoHullRegen.ID, 0) == 0)
                BuffManager.S_NoHullRegen.Apply(UID, UID, float.MaxValue, 0f, 0f);

            // Data buffs get the same count check, in the list they go to, so a respawn does not
            // stack them either.
            for (int i = 0; i < Data.BuffIDs.Length; i++)
            {
                Buff buff = BuffManager.Buffs[Data.BuffIDs[i]];
                if ((buff.IsDebuff ? GetNumberOfDebuffsByID(buff.ID, 0) : GetNumberOfBuffsByID(buff.ID, 0)) == 0)
                    buff.Apply(UID, UID, float.MaxValue, 0f, 0f);
            }

            if (doMedia)
            {
                if (Data.SpawnBurst != null)
                    ParticleCreator.Burst(ref SimulationState.Position, ref SimulationState.Velocity, Data.SpawnBurst, Data.EmissiveTint, Data.Scale, 1f, (int)Data.SBRotateToVel);
                if (Data.SpawnCue != null)
                    AudioManager.PlaySound3D(Data.SpawnSB, Data.SpawnCue, ref SimulationState.Position);
            }
        }

        protected void OnSpawnLogic()
        {
            Vector3 rot = Data.Rotation;
            Vector3 angRot = Data.AngularVelocity;

            if (Data.Randomize)
            {
                // Rotation and angular velocity are scaled by separate random factors taken from
                // LerpExtrema over -1 to 1.
                rot *= MathUtil.LerpExtrema(-1f, 1f, (float)ClientManager.Rand.NextDouble(), 2f);
                angRot *= MathUtil.LerpExtrema(-1f, 1f, (float)ClientManager.Rand.NextDouble(), 2f);
            }

            if (Data.Obstructs != null)
                Obstacle = ClientManager.AddObstacle(new O_Billiard(this, Data.Scale, Statistics.Mass.Max, Data.MaterialType), FactionManager.PlayableFactions, true, Data.Obstructs) as O_Billiard;

            if (Data.ModelNames != null)
                AttachedModel = ClientManager.AddAttachedModel(this, SimpleModelManager.GetModelByName(Data.ModelNames[ClientManager.Rand.Next(Data.ModelNames.Length)]),
                    Data.EmissiveTint, Data.Blend, float.MaxValue, Data.Scale, Data.Scale, 1f, 1f, 1f, 1f,
                    rot.X, rot.Y, rot.Z, angRot.X, angRot.Y, angRot.Z, 1f, Data.RotateToFace, 0);

            if (Data.SpriteData != null)
                for (int i = 0; i < Data.SpriteData.Length; i++)
                    Data.SpriteData[i].AddSprite(this, Data.EmissiveTint, float.MaxValue);
        }

        public override void DoDeathMedia()
        {
            if (Data.DeathCue != null)
                AudioManager.PlaySound3D(Data.DeathSB, Data.DeathCue, ref DisplayState.Position);

            if (Data.DeathBurst != null)
            {
                Vector3 vel = new Vector3();
                vel = DisplayState.Velocity;
                // Epsilon keeps a stationary object from dividing by zero. Only X and Z are
                // normalized, and the whole vector is then scaled by the planar speed to the power
                // 0.85. For example, a speed of 16 gives a factor of about 10.6.
                float length = (float)Math.Sqrt(vel.X * vel.X + vel.Z * vel.Z) + MathUtil.Epsilon;
                vel.X /= length;
                vel.Z /= length;
                // The burst size is 2.75 times the square root of the radius, so a radius of 4
                // gives 5.5.
                ParticleCreator.Burst(DisplayState.Position, vel * (float)Math.Pow(length, 0.85), Data.DeathBurst, Data.EmissiveTint,
                    (float)Math.Pow(BoundingSphere.Radius, 0.5) * 2.75f, 1f, (int)Data.DBRotateToVel);
            }
        }

        protected override void InitPoolEmitters()
        {
        }

        protected override void UpdatePoolStateGraphics()
        {
        }
        
        public override void SetVelocity(Vector3 velocity)
        {
            base.SetVelocity(velocity);
            // Any direct velocity change asks the network layer for a state sync.
            WriteSynchRequest();
        }

        public override void OnDynamicCollision(Obstacle o)
        {
            base.OnDynamicCollision(o);
            WriteSynchRequest();
        }

        public override float Visibility()
        {
            // Enemies of the local ship see this object at 1 minus its current stealth; everyone
            // else sees it fully.
            return ClientManager.LocalShip.EntityIsEnemySmart(this) ? 1f - Statistics.Stealth.Current : 1f;
        }

        public override void DoPowerUpDropLogic()
        {
            if (Data.PowerUps == null)
                base.DoPowerUpDropLogic();
            else
            {
                // Data-defined power-ups drop with probability PowerUpChance.
                if (ClientManager.Rand.NextDouble() < Data.PowerUpChance)
                    ClientManager.CreatePowerUp(Position2D, Faction.EnemyFactions, Data.PowerUps);
            }
        }

        #region Networking

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            base.WriteCreationPacketWithoutHeader(writer);
            // ReadCreationPacket reads these fields in the same order, after the base fields.
            writer.Write(Data.ID);
            writer.Write(UIDofOwner);
        }
        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientId)
        {
            base.ReadCreationPacket(reader, uid, clientId);

            // Passing false here skips re-equipping, which only the local side does.
            SetData(WObjectData.Data[reader.ReadUInt16()], false);
            // Spawn visuals and the enemy health bar reset happen only if the object arrives live.
            if (Live == 1)
            {
                OnSpawnLogic();
                HudMainScreen.ResetEnemyHealthBar(this);
            }

            UIDofOwner = reader.ReadUInt16();
            if (UIDofOwner != 0)
            {
                if (ClientManager.EByID.ContainsKey(UIDofOwner))
                    ClientManager.EByID[UIDofOwner].AddActiveEntity(this, false, false);
                else
                {
                    // The owner has not arrived yet, so its UID is parked here and UIDofOwner is
                    // cleared until the OnEntityAdded event reports that owner.
                    PendingUIDOfOwner = UIDofOwner;
                    UIDofOwner = 0;
                    EventManager.OnEntityAdded += PendingAddActiveEntityLogic;
                }

            }
        }

        protected void PendingAddActiveEntityLogic(ushort uid)
        {
            if (uid == PendingUIDOfOwner)
            {
                // The handler unsubscribes after its first match, so the owner link is made once.
                ClientManager.EByID[uid].AddActiveEntity(this, false, false);
                EventManager.OnEntityAdded -= PendingAddActiveEntityLogic;
            }
        }

        public override bool ShouldSendUpdate()
        {
            return UpdatePacketData.ShouldSendPacket(this);
        }

        /// <summary>
        /// Network balancing weights this object by its position correction stiffness.
        /// </summary>
        public override float NetworkBalanceWeight { get { return PositionCorrectionStiffness; } }

        protected override void WriteSynchRequest()
        {
            UpdatePacketData.SendSynchRequest(this);
        }

        public override void SynchRequested()
        {
            base.SynchRequested();
            UpdatePacketData.SynchRequested = true;
        }
        #endregion

        public override Entity Clone(BinaryReader reader)
        {
            return new WObject(HullManager.Hulls[reader.ReadUInt16()], 0, ID);
        }

        public override Entity CloneAsLocal()
        {
            return new WObject(Hull, 1, ID);
        }
        public override void Dispose()
        {
            base.Dispose();
        }
        #region setters
        public void SetData(WObjectData data, bool calledLocally = true)
        {
            Data = data;

            Hull.DefaultScale = data.Scale;
            BoundingSphere.Radius = data.Scale;
            Hull.Model.SpecularColor = data.SpecularColor;
            Hull.Model.SpecularPower = data.SpecularPower;
            // Mass is clamped to at least 1. For example, a scale of 0.5 with a mass rating of 1
            // gives 1, not 0.5, while hull is scale times durability, so 2 × 50 gives 100.
            Statistics.Mass.Max = Math.Max(1, data.Scale * data.MassRating);
            Statistics.Hull.Max = data.Scale * data.DurabilityRating;
            Hull.Name = data.DisplayName;
            Statistics.Speed.Max = data.MaxSpeed;
            Hull.Rank = data.Rank;
            Priority = data.Priority;

            // The -1 slot argument is passed for each equipment ID in Data.
            if (calledLocally)
                for (int i = 0; i < data.EquipIDs.Length; i++)
                    Equip(EquipmentManager.EquipmentByID[data.EquipIDs[i]], -1);
        }
        #endregion

        #endregion
    }
}
