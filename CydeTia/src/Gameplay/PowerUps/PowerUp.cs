/*
 * Defines a power-up pickup lying at a 2D ground position for a limited lifetime, usable only by
 * entities of the listed factions. On the host, creation assigns a UID unused in
 * ClientManager.PowerUpsByID, and consuming or expiring the pickup writes a network message before
 * removing it. Clients rebuild instances from WriteCreationPacket's data via ReadCreationPacket.
 * Update counts down the lifetime and sets the tint and emitter state for a reference entity.
 * TransferVertexData copies the pickup into a sprite instance buffer. Subclasses supply the actual
 * effect and an empty clone.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.PowerUps
{
    public abstract class PowerUp : IAnimated, IMoveable, ILocation, IVertexTransfer<VertexSprite>
    {
        #region Definitions

        /// <summary>
        /// Scale serves as the sprite size, the burst size, and the radius for surface rays and
        /// area.
        /// </summary>
        public const float Scale = 30f;
        public const float Lifetime_Def = 30f;
        public const byte MaxStacks = 4;

        public static readonly Color InteractableTint = new Color(90, 255, 170, 255);
        public static readonly Color InvalidTint = new Color(125, 125, 125, 125);
        public static readonly float Radius = 60f;

        protected const float AnimSpriteScale = 1.5f;
        public const float AnimSpriteYOffset = -1f;
        public const float AnimSpriteLife = 0f;
        public const float AnimSpriteTrans = 1f;
        public const float AnimSpriteTransOut = 2.5f;

        public static PowerUpType[] AllButPlex = new PowerUpType[]
        { PowerUpType.DamageAmp, PowerUpType.Haste, PowerUpType.Mitigate, PowerUpType.Reload, PowerUpType.Repair };
        public static PowerUpType[] Permanent = new PowerUpType[]
        { PowerUpType.DamageAmp, PowerUpType.Haste, PowerUpType.Mitigate };

        #endregion

        #region Instance Fields

        /// <summary>
        /// Live is 1 until the pickup is consumed or expires, and IsLive reports it.
        /// </summary>
        public byte Live = 1;

        public Vector2 Position;
        public Vector2 TexCoordLocation;
        public Vector2 TexCoordSize;
        public Color Tint;
        public FactionType[] EligibleFactions;

        public PowerUpType Type;
        public ushort UID;

        public float Lifetime;
        public float LifetimeRemaining;

        public abstract void DoUniqueEffect(Entity entity);
        /// <summary>
        /// CloneEmpty gives a blank instance of the same subclass for ReadCreationPacket to fill.
        /// </summary>
        public abstract PowerUp CloneEmpty();
        /// <summary>
        /// Emitter must be assigned before Update, which writes through it unconditionally.
        /// </summary>
        public TempEmitter Emitter;

        #endregion

        #region Constructors
        public PowerUp() { }

        /// <summary>
        /// This constructor sets only appearance and lifetime. UID, position and factions stay
        /// unset until ReadCreationPacket.
        /// </summary>
        public PowerUp(string animName, float lifetime)
        {
            AnimationData2D anim = SpriteSheetManager.ProjectileSheet.Animations[animName];
            TexCoordLocation = anim.Locations[0];
            TexCoordSize = anim.Size;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
        }
        public PowerUp(float lifetime, string animName, Vector2 position, PowerUpType type, params FactionType[] eligibleFactions)
        {
            AnimationData2D anim = SpriteSheetManager.ProjectileSheet.Animations[animName];
            TexCoordLocation = anim.Locations[0];
            TexCoordSize = anim.Size;
            Position = position;
            Type = type;
            EligibleFactions = eligibleFactions;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;

            if (ClientManager.IsHost)
            {
                // Picks a random start in 0..65534 and steps upward until the UID is unused,
                // wrapping by % 65535. A taken 65534 steps to 0.
                UID = (ushort)(ClientManager.Rand.Next(65535));
                while (ClientManager.PowerUpsByID.Keys.Contains(UID))
                {
                    UID++;
                    UID %= 65535;
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The message (17, pickup UID, entity UID) is written only when the host triggers the
        /// effect itself and packet writing is on. Calls with ActivatedLocally false skip it. The
        /// effect and death visuals run before the pickup is marked dead and removed.
        /// </summary>
        public void DoEffect(Entity entity, bool ActivatedLocally = true)
        {
            if (ActivatedLocally && (ClientManager.IsHost && NetManager.ShouldWritePackets == 1))
            {
                NetManager.Writer.Write((byte)17);
                NetManager.Writer.Write(UID);
                NetManager.Writer.Write(entity.UID);
            }

            DoUniqueEffect(entity);
            DoDeathMedia();

            Live = 0;
            Emitter = null;
            ClientManager.RemovePowerUp(this);
        }
        /// <summary>
        /// Same as DoEffect without applying an effect, announced with message 18 and the UID only.
        /// </summary>
        public void DoDeath(bool ActivatedLocally = true)
        {
            if (ActivatedLocally && (ClientManager.IsHost && NetManager.ShouldWritePackets == 1))
            {
                NetManager.Writer.Write((byte)18);
                NetManager.Writer.Write(UID);
            }

            DoDeathMedia();

            Live = 0;
            ClientManager.RemovePowerUp(this);
        }
        public virtual void DoDeathMedia()
        {
            ParticleCreator.Burst(Position, new Vector3(0, Scale, 0), BurstDataManager.E_PowerUpDeath, Tint,
                Scale, 1f, 0, 1f, false);
        }

        public virtual bool IsInvalidRecipient(Entity e) { return false; }
        /// <summary>
        /// Only the host expires pickups. Execution continues after DoDeath, so the tint and
        /// emitter are still set in this call.
        /// </summary>
        public void Update(Entity referenceEntity)
        {
            LifetimeRemaining -= ClientManager.ElapsedGameTimeSeconds;
            if (LifetimeRemaining <= 0 && ClientManager.IsHost)
                DoDeath();

            // A faction the reference entity may use, and that is not rejected by
            // IsInvalidRecipient, gets the active tint and a running emitter. Anything else is
            // greyed out and the emitter is stopped.
            if (EligibleFactions.ContainsGL(referenceEntity.Faction.Type, FactionTypeEqualityComparer.Default) && 
                !IsInvalidRecipient(referenceEntity))
            {
                Tint = GetActiveTint();
                Emitter.Emitter.ColorMultiplier = Tint;
                Emitter.Emitter.IsActive = 1;
            }
            else
            {
                Tint = InvalidTint;
                Emitter.Emitter.IsActive = 0;
            }
        }
        public virtual Color GetActiveTint()
        {
            return InteractableTint;
        }

        /// <summary>
        /// Layout: optional header 16, type byte, UID, half-precision position, remaining lifetime
        /// as a fraction, faction count, then one byte per faction. Lifetime 30 with 12 remaining
        /// writes 0.4, and a negative remainder writes 0.
        /// </summary>
        public virtual void WriteCreationPacket(BinaryWriter writer, bool writeHeader = true)
        {
            if (writeHeader) { writer.Write((byte)16); }
            writer.Write((byte)Type);
            writer.Write(UID);
            NetManager.WriteAsHalfVector2(Position, writer);
            NetManager.WriteAsAlpha8(Math.Max(0, LifetimeRemaining / Lifetime), writer);
            writer.Write((byte)EligibleFactions.Length);
            for (int i = 0; i < EligibleFactions.Length; i++)
            { writer.Write((byte)EligibleFactions[i]); }
        }
        /// <summary>
        /// Reads from the UID onward, so the header and type byte must already be consumed. The
        /// remaining lifetime is rescaled by this instance's Lifetime, which must match the
        /// sender's.
        /// </summary>
        public virtual void ReadCreationPacket(BinaryReader reader)
        {
            UID = reader.ReadUInt16();
            Position = reader.ReadHalfVector2();
            LifetimeRemaining = reader.ReadAlpha8() * Lifetime;
            byte numFactions = reader.ReadByte();
            EligibleFactions = new FactionType[numFactions];
            for (int i = 0; i < numFactions; i++)
            { EligibleFactions[i] = (FactionType)reader.ReadByte(); }
        }

        #region Interface Implementations
        public int IsLive() { return Live; }
        public ushort GetUID() { return 0; }
        public float Visibility() { return 1.0f; }
        public Vector3 GetVelocity() { return Vector3.Zero; }
        public Vector2 GetVelocity2D() { return Vector2.Zero; }
        public void SetVelocity(Vector3 velocity) { }
        public float GetRadius() { return Radius; }
        public Ray GetSurfaceRay() { return MathUtil.GetUpwardRayInDisc(Position, Scale, ParticleCreator.Rand); }
        public float GetApproximateVolume() { return 0f; }
        /// <summary>
        /// Half the area of a disc of radius Scale: 0.5 * π * 30² ≈ 1413.7.
        /// </summary>
        public float GetApproximateSurfaceArea() { return (float)(0.5 * Math.PI * Scale * Scale); }
        /// <summary>
        /// The 2D position maps to the ground plane as (X, 0, Y).
        /// </summary>
        public Vector3 GetPosition() { return new Vector3(Position.X, 0, Position.Y); }
        public Vector2 GetPosition2D() { return Position; }
        public Vector2 GetFaceDirection() { return Vector2.UnitX; }
        public float GetRotation() { return 0f; }

        #endregion
        /// <summary>
        /// Writes one sprite at the shared index and advances it. When the buffer is already full
        /// the pickup is skipped and the index is left unchanged.
        /// </summary>
        public void TransferVertexData(VertexSprite[] instanceData, ref int index)
        {
            if (index == instanceData.Length)
                return;

            instanceData[index].Position = Position;
            instanceData[index].Rotation = 0;
            instanceData[index].Scale.X = Scale;
            instanceData[index].Scale.Y = Scale;
            instanceData[index].TexCoordLocation = TexCoordLocation;
            instanceData[index].TexCoordSize = TexCoordSize;
            instanceData[index].TintColor = Tint;
            instanceData[index].YPosition = 0;
            index++;
        }
        #endregion

        #region Private Methods
        #endregion


    }
}
