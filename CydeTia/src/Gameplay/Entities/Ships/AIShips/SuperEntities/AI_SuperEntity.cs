/*
 * Drives large AI ships that have entities attached at hull nodes, a staged death animation and
 * spawn points. The first Kill on a live instance only sets DeathTriggered and kills active
 * entities. On the local side, Update then sees the trigger, starts the animation with a random
 * seed and sends a SuperEntityDeath packet. From then on each update passes the elapsed fraction
 * to DeathAnimationUpdate until it reaches 1 and the base Kill runs. Deaths of attached entities,
 * reported through EventManager.OnDeath, shrink the obstacle circle. Creation packets carry
 * IsDynamic and the animation progress, so a newly created copy resumes the animation at the same
 * point.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;

using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public abstract class AI_SuperEntity : AIShip
    {
        /// <summary>
        /// Seeded from DeathSeed in OnDeathAnimationTrigger, so every instance given the same seed
        /// gets the same sequence.
        /// </summary>
        public Random Rand;

        public bool HasBegunDeathAnimation;
        /// <summary>
        /// Game-clock seconds, moved back by the elapsed time passed to OnDeathAnimationTrigger.
        /// </summary>
        public float TimeOfDeathAnimationStart;
        /// <summary>
        /// Length of the death animation in seconds, used as the divisor of the elapsed ratio;
        /// LevelPiece sets 12.
        /// </summary>
        public float DeathAnimationTime;
        public short DeathSeed;

        /// <summary>
        /// Set by the first Kill, read by TriggerDeathAnimation, and reset on Spawn.
        /// </summary>
        public bool DeathTriggered;

        /// <summary>
        /// Final tilt angles at the end of the animation; DeathAnimationUpdate scales them linearly
        /// by the ratio.
        /// </summary>
        public float DeathXRotation;
        public float DeathZRotation;
        /// <summary>
        /// Final Y offset, reached along a quadratic curve of the ratio.
        /// </summary>
        public float DeathYPosition = 0;

        public O_Circle ObstacleCircle;
        /// <summary>
        /// Counts attached deaths since the last spawn; it sets how far the obstacle circle has
        /// shrunk.
        /// </summary>
        int NumAttachedDead = 0;

        public List<SpawnPoint> SpawnPoints;

        #region Properties
        public override bool ShowWireframe
        {
            get { return IsDynamic; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Unlike the protected constructor, this one does not subscribe to OnDeath, build an
        /// obstacle circle or create SpawnPoints.
        /// </summary>
        public AI_SuperEntity(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
            IsSuperEntity = true;
            DetectsStealth = 0;
            CapableOfStealth = false;
        }


        protected AI_SuperEntity(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs, bool obstacleCircle = true,
            bool initSpawnPoints = true)
            : base(hull, isLocal, id, defaultEquipmentIDs)
        {
            IsSuperEntity = true;
            DetectsStealth = 0;
            CapableOfStealth = false;
            Statistics.Speed.Max = 0;

            // Paired with the unsubscription in Dispose.
            EventManager.OnDeath += OnDeath;

            if (obstacleCircle)
            {
                // The circle starts at the full hull scale; OnDeath shrinks it as attached
                // entities die.
                ObstacleCircle = new O_Circle(this, Hull.DefaultScale, ObstacleMaterialType.Metal, 10);
            }

            // Either branch leaves SpawnPoints non-null: filled from attach nodes, or an empty
            // list.
            if (initSpawnPoints)
            {
                InitSpawnPoints();
            }

            else
            {
                SpawnPoints = new List<SpawnPoint>();
            }
        }
        #endregion

        #region Update
        public override void Update()
        {
            base.Update();
            if (Live == 1)
            {
                SpecialCaseAttachedEntityUpdate();

                if (!HasBegunDeathAnimation)
                {
                    // Only the local instance decides when the death starts; it picks the seed and
                    // sends it with WriteSuperDeathPacket.
                    if (IsLocal == 1 && TriggerDeathAnimation())
                    {
                        OnDeathAnimationTrigger(0, (short)ClientManager.Rand.Next(Int16.MaxValue));
                        WriteSuperDeathPacket();
                    }

                    // Returning here means the animation does not advance in the frame it is
                    // triggered; it starts on the next update.
                    return;
                }
                // Started at 100 s with a 12 s animation, at 106 s the ratio is 0.5.
                DeathAnimationUpdate((ClientManager.TotalElapsedGameTimeSeconds - TimeOfDeathAnimationStart) / DeathAnimationTime);
            }
        }

        public override void UpdateLocal()
        {
            // Non-dynamic pieces skip the base movement update and only decide whether to draw.
            if (IsDynamic)
            {
                base.UpdateLocal();
                UpdateAttachPositions();
            }
            else
            {
                ShouldDrawLogic();
            }
        }

        public override void UpdateRemote()
        {
            if (IsDynamic)
            {
                base.UpdateRemote();
                UpdateAttachPositions();
            }
            else
            {
                ShouldDrawLogic();
            }
        }

        protected virtual bool TriggerDeathAnimation()
        {
            return DeathTriggered;
        }

        public virtual void SpecialCaseAttachedEntityUpdate()
        {

        }

        public virtual void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
        {
            DeathSeed = deathSeed;

            HasBegunDeathAnimation = true;
            // Moving the start back by elapsedTime lets a copy read from a creation packet
            // continue partway through; the local trigger passes 0.
            TimeOfDeathAnimationStart = ClientManager.TotalElapsedGameTimeSeconds - elapsedTime;

            // Spawn sets both back to 1 when a death animation had begun.
            CanMove = Int32.MinValue;
            CanRotate = Int32.MinValue;
            Hull.RotationEaseStiffness = 0;
            ZEaseSpeed = 0;

            Rand = new Random(DeathSeed);
        }

        public virtual void DeathAnimationUpdate(float elapsedDeathRatio)
        {
            if (elapsedDeathRatio >= 1)
            {
                // Calls the base Kill directly, so this class's Kill override, which only sets the
                // trigger, is skipped.
                base.Kill(false);
            }
            else
            {
                // At ratio 0.5 with DeathYPosition −20, the Y position is 0.25 × −20 = −5. The
                // display state is copied so the drawn position matches at once.
                XRotation = elapsedDeathRatio * DeathXRotation;
                ZRotation = elapsedDeathRatio * DeathZRotation;
                SimulationState.Position.Y = elapsedDeathRatio * elapsedDeathRatio * DeathYPosition;
                DisplayState.Position.Y = SimulationState.Position.Y;
            }
        }

        /// <summary>
        /// Places each attached ship at its node by writing the simulation, display and previous
        /// positions and the world matrix translation, so no interpolation pulls it away. Nodes
        /// whose UID is 0 or not in EByID are skipped.
        /// </summary>
        protected void UpdateAttachPositions()
        {
            Ship ship;
            EntityAttachNode node;

            foreach (string n in Hull.EntityAttachNodes.Keys)
            {
                node = Hull.EntityAttachNodes[n];
                if (node.AttachedUID != 0 && ClientManager.EByID.ContainsKey(node.AttachedUID))
                {
                    ship = ClientManager.EByID[node.AttachedUID] as Ship;

                    ship.SimulationState.Position = node.Position;
                    ship.DisplayState.Position = ship.SimulationState.Position;
                    ship.PreviousState.Position = ship.SimulationState.Position;
                    ship.Hull.Model.World.M41 = ship.DisplayState.Position.X;
                    ship.Hull.Model.World.M42 = ship.DisplayState.Position.Y;
                    ship.Hull.Model.World.M43 = ship.DisplayState.Position.Z;
                }
            }
        }

        /// <summary>
        /// Handles every death in the game and acts only on entities attached to this one. With 4
        /// nodes and 1 dead, the radius is (3/4)² = 0.5625 × DefaultScale; when all are dead it is
        /// 0. It records the killer as LastHitterUID and always returns false.
        /// </summary>
        public virtual bool OnDeath(Entity dead, Entity killer)
        {
            if (dead.AttachNode != null && dead.AttachNode.OwnerUID == UID)
            {
                NumAttachedDead++;

                if (ObstacleCircle != null)
                {
                    ObstacleCircle.Radius = MathHelper.Lerp(0, Hull.DefaultScale, (float)Math.Pow((float)(Hull.EntityAttachNodes.Count - NumAttachedDead) /
                        (float)Hull.EntityAttachNodes.Count, 2));
                }

                LastHitterUID = killer.UID;

                OnAttachedDeath(dead);
            }

            return false;
        }

        public virtual void OnAttachedDeath(Entity deadAttached)
        {

        }
        #endregion

        #region Draw
        protected override void InitPoolEmitters()
        {

        }

        protected override void UpdatePoolStateGraphics()
        {

        }
        #endregion

        #region Spawn & Kill
        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            // The death animation locked movement and rotation; a respawn lifts those locks.
            if (HasBegunDeathAnimation)
            {
                CanMove = 1;
                CanRotate = 1;
            }
            HasBegunDeathAnimation = false;
            DeathTriggered = false;
            NumAttachedDead = 0;

            SetAttachNodesLiveValue(1);

            OnSpawnLogic();

            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);
        }

        public override void OnDeath(bool forcePacket = false)
        {
            base.OnDeath(forcePacket);

            // Marks the attach nodes not live, as PrepareEntityForRemoval also does.
            SetAttachNodesLiveValue(0);
        }

        public override void PrepareEntityForRemoval(bool calledLocally = true, bool doMedia = false, BinaryWriter writer = null)
        {
            base.PrepareEntityForRemoval(calledLocally, doMedia, writer);

            SetAttachNodesLiveValue(0);
        }

        public override void DoDeathMedia()
        {

        }

        public override void SetFactionLogic(Faction oldFaction, Faction newFaction, bool writeData)
        {
            if (ObstacleCircle != null)
            {
                // The obstacle circle is given the new faction's enemy list.
                ObstacleCircle.Factions = newFaction.EnemyFactions;
            }

            for (int i = 0; i < SpawnPoints.Count; i++)
            {
                // A spawn point with factions set counts as registered and is removed first, so
                // re-adding it under the new faction type does not register it twice.
                if (SpawnPoints[i].Factions != null)
                {
                    ClientManager.RemoveSpawnPoint(SpawnPoints[i]);
                }

                ClientManager.AddSpawnPoint(SpawnPoints[i], newFaction.Type);
            }

            base.SetFactionLogic(oldFaction, newFaction, writeData);
        }

        public override void Kill(bool forcePacket = false)
        {
            // The first Kill on a live entity only starts the staged death. Any later call, or a
            // call when not live, goes straight to the base Kill.
            if (Live == 1 && !DeathTriggered)
            {
                DeathTriggered = true;
                KillActiveEntities();
            }
            else
            {
                base.Kill(forcePacket);
            }
        }
        #endregion

        #region Networking
        public override float NetworkBalanceWeight
        {
            get { return 0.3333f; }
        }

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            base.WriteCreationPacketWithoutHeader(writer);

            // The write order must match ReadCreationPacket: IsDynamic, the death flag, then the
            // half-precision elapsed time and the seed only when the animation has begun.
            writer.Write(IsDynamic);
            writer.Write(HasBegunDeathAnimation);
            if (HasBegunDeathAnimation)
            {
                NetManager.WriteAsHalfSingle(ClientManager.TotalElapsedGameTimeSeconds - TimeOfDeathAnimationStart, writer);
                writer.Write(DeathSeed);
            }
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID)
        {
            base.ReadCreationPacket(reader, uid, clientID);

            IsDynamic = reader.ReadBoolean();
            HasBegunDeathAnimation = reader.ReadBoolean();
            if (HasBegunDeathAnimation)
            {
                // Passing the elapsed time back-dates the start, so the animation continues where
                // the sender was.
                OnDeathAnimationTrigger(reader.ReadHalfSingle(), reader.ReadInt16());
            }
            // A live copy gets its world matrix, bounds and spawn points set up right away.
            if (Live == 1)
            {
                OnSpawnLogic();
            }
        }

        protected void WriteSuperDeathPacket()
        {
            // The packet is written only when ShouldWritePackets is 1.
            if (NetManager.ShouldWritePackets == 1)
            {
                // The SuperEntityDeath packet holds the type byte, the UID and the seed.
                NetManager.Writer.Write((byte)PacketType.SuperEntityDeath); NetManager.Writer.Write(UID);
                NetManager.Writer.Write((short)DeathSeed);
            }
        }

        protected void WriteSpawnPoints(BinaryWriter writer)
        {
            // Only the count is written, as a single byte, so ReadSpawnPoints reads back a value
            // from 0 to 255.
            byte numSpawnPoints = (byte)SpawnPoints.Count;
            writer.Write(numSpawnPoints);
        }

        protected void ReadSpawnPoints(BinaryReader reader)
        {
            // Appends that many default spawn points for this entity to the existing list and
            // registers each one under the current faction type.
            byte numSpawnPoints = reader.ReadByte();
            for (int i = 0; i < numSpawnPoints; i++)
            {
                SpawnPoints.Add(new SpawnPoint(this));
                ClientManager.AddSpawnPoint(SpawnPoints[SpawnPoints.Count - 1], Faction.Type);
            }
        }
        #endregion

        #region Misc
        protected virtual void OnSpawnLogic()
        {
            // Yaw comes from SimulationState.Rotation, pitch from XRotation and roll from
            // ZRotation, followed by the translation to the spawn position.
            Hull.Model.World = Matrix.CreateFromYawPitchRoll(SimulationState.Rotation, XRotation, ZRotation)
                * Matrix.CreateTranslation(SimulationState.Position);
            Hull.Model.Scale = Hull.DefaultScale;
            Hull.Update(true);
            Hull.Update(true);
            BoundingSphere.Center = SimulationState.Position;
            // The bounding sphere radius is the model scale, which LevelPiece later uses to size
            // its cull bounds.
            BoundingSphere.Radius = Hull.Model.Scale;

            for (int i = 0; i < SpawnPoints.Count; i++)
            {
                SpawnPoints[i].Update();
            }
        }

        /// <summary>
        /// Writes all three states so the attached entity takes the angle at once, with no
        /// interpolation.
        /// </summary>
        public void SetAttachedRotation(string nodeName, float rotation)
        {
            Entity attached = GetAttachedEntity(nodeName);

            if (attached != null)
            {
                attached.SimulationState.Rotation = rotation;
                attached.DisplayState.Rotation = rotation;
                attached.PreviousState.Rotation = rotation;
            }
        }

        public void SetAttachedRotationConditional(string nodeName, float rotation)
        {
            Entity attached = GetAttachedEntity(nodeName);
            if (attached == null)
            {
                return;
            }
            Hull attachedHull = attached.GetHull();
            if (attachedHull == null)
            {
                return;
            }

            // Locked copies the angle as given. ConstantSpeed subtracts elapsed game time ×
            // maximum manoeuvrability: rotation 1, 10 s and 0.2 give −1. Other types leave the
            // entity unchanged.
            switch (attachedHull.AttachedRotType)
            {
                case AttachedRotationType.Locked:
                    attached.SimulationState.Rotation = rotation;
                    attached.DisplayState.Rotation = rotation;
                    attached.PreviousState.Rotation = rotation;
                    break;
                case AttachedRotationType.ConstantSpeed:
                    rotation -= ClientManager.TotalElapsedGameTimeSeconds * attached.Statistics.Manueverability.Max;
                    attached.SimulationState.Rotation = rotation;
                    attached.DisplayState.Rotation = rotation;
                    attached.PreviousState.Rotation = rotation;
                    break;
            }
        }

        protected void InitSpawnPoints()
        {
            SpawnPoints = new List<SpawnPoint>();
            foreach (string key in Hull.EntityAttachNodes.Keys)
            {
                // Only nodes with a positive SpawnRadiusMultiplier become spawn points.
                // Registration with ClientManager is left to SetFactionLogic.
                if (Hull.EntityAttachNodes[key].SpawnRadiusMultiplier > 0)
                {
                    SpawnPoints.Add(new SpawnPoint(Hull.EntityAttachNodes[key]));
                }
            }
        }

        public void CreateDefaultSpawnPoint()
        {
            // Unlike InitSpawnPoints, this registers the point under the current faction type
            // straight away.
            SpawnPoint SP = new SpawnPoint(this);
            SpawnPoints.Add(SP);
            ClientManager.AddSpawnPoint(SP, Faction.Type);
        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            // Removes the OnDeath handler added by the protected constructor before the base
            // cleanup runs.
            EventManager.OnDeath -= OnDeath;
            base.Dispose();
        }
        #endregion
    }
}
