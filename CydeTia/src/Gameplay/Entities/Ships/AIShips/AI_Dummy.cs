/*
 * Defines a stationary AI ship that sleeps for a strategy time of 1, then turns aggressive for
 * good and only spins in place at a fixed rate. The spin rate travels in the creation packet and
 * is passed into every pooled clone, so local and remote copies turn alike. Dynamic-obstacle
 * collisions and incoming sync requests are routed through UpdatePacketData, which also decides
 * when updates are sent. A subclass keeps this behaviour but has no emitters, skips pool graphics
 * and never asks to be drawn.
 */
using System.Collections.Generic;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using System.IO;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Entities.Ships.AIShips
{
    public class AI_Dummy : AIShip
    {
        public UpdatePacketData UpdatePacketData;
        /// <summary>
        /// Used as the desired angular velocity ratio on every aggressive update; sent after the
        /// base creation data.
        /// </summary>
        public float RotationInputConstant;

        public AI_Dummy(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
        }
        protected AI_Dummy(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs, float rotationInputConstant)
            : base(hull, isLocal, id, defaultEquipmentIDs)
        {
            // Ships built through this constructor, which both clone methods use, start asleep and
            // immobile.
            this.SetStrategy(AIStrategy.Sleep, 1f);
            this.IsMobile = false;
            this.RotationInputConstant = rotationInputConstant;
        }

        #region IShip Implementation
        protected override void DecideCurrentStrategy()
        {
            if (this.StrategyTimeRemaining <= 0)
            {
                // If the remaining time is counted down by subtracting ordinary time steps,
                // float.MaxValue rounds back to itself, so the aggressive strategy never expires
                // and this switch happens once.
                this.SetStrategy(AIStrategy.Aggressive, float.MaxValue);
            }
        }
        protected override void AggressiveStrategyLogic()
        {
            // No thrust or afterburner, only a constant turn, so the ship spins on the spot.
            this.DesiredEngineAccelerationRatio = 0;
            this.IsAfterburning = 0;
            this.DesiredAngularVelocityRatio = this.RotationInputConstant;
        }
        public override bool ShouldSendUpdate()
        {
            return this.UpdatePacketData.ShouldSendPacket(this);
        }
        public override float NetworkBalanceWeight
        {
            get { return .5f; }
        }
        #endregion

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            base.WriteCreationPacketWithoutHeader(writer);
            // Must follow the base data, in the order ReadCreationPacket reads it back.
            writer.Write(this.RotationInputConstant);
        }
        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID)
        {
            base.ReadCreationPacket(reader, uid, clientID);
            this.RotationInputConstant = reader.ReadSingle();
        }

        #region Collision Overrides
        public override void OnDynamicCollision(Obstacle o)
        {
            base.OnDynamicCollision(o);
            // After base handling, every dynamic collision sends a sync request through
            // UpdatePacketData.
            this.WriteSynchRequest();
        }
        protected override void WriteSynchRequest()
        {
            this.UpdatePacketData.SendSynchRequest(this);
        }
        public override void SynchRequested()
        {
            base.SynchRequested();
            this.UpdatePacketData.SynchRequested = true;
        }
        #endregion

        #region PooledEntity Method Overrides
        public override Entity Clone(BinaryReader reader)
        {
            // The remote clone reads the hull index from the packet and is built non-local (0);
            // CloneAsLocal keeps this hull and passes 1. Both pass on the ID, default equipment
            // list and spin rate.
            return new AI_Dummy(HullManager.Hulls[reader.ReadUInt16()], 0, ID, this.DefaultEquipmentIDs, RotationInputConstant);
        }
        public override Entity CloneAsLocal()
        {
            return new AI_Dummy(this.Hull, 1, ID, this.DefaultEquipmentIDs, RotationInputConstant);
        }
        #endregion

    }
    public class AI_InvisDummy : AI_Dummy
    {
        public AI_InvisDummy(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
        }
        protected AI_InvisDummy(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs, float rotationInputConstant)
            : base(hull, isLocal, id, defaultEquipmentIDs, rotationInputConstant)
        {
            this.IsSuperEntity = true;
            this.DetectsStealth = 0;
        }

        protected override void UpdatePoolStateGraphics()
        {
        }
        protected override void InitPoolEmitters()
        {
        }
        protected override void ShouldDrawLogic()
        {
            // ShouldDraw is set to 0 on every check.
            this.ShouldDraw = 0;
        }

        public override Entity Clone(BinaryReader reader)
        {
            // Overridden so pooled and local clones stay AI_InvisDummy; the inherited versions
            // would build a plain AI_Dummy.
            return new AI_InvisDummy(HullManager.Hulls[reader.ReadUInt16()], 0, ID, this.DefaultEquipmentIDs, RotationInputConstant);
        }
        public override Entity CloneAsLocal()
        {
            return new AI_InvisDummy(this.Hull, 1, ID, this.DefaultEquipmentIDs, RotationInputConstant);
        }
    }
}
