namespace CydeTia.Gameplay.Buffs.BaseTypes
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Audio;
    using Entities;
    using EventSystem;
    using Graphics.ThreeDimensional.LineSystem;
    using Graphics.ThreeDimensional.LineSystem.Data;
    using Graphics.ThreeDimensional.LineSystem.Lines;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using Graphics.ThreeDimensional.Models.AfterImage;
    using Graphics.ThreeDimensional.Sprite3D;
    using Interfaces;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics.PackedVector;
    using Util;
    using Util.DataStructures;

    using Enums;
    using CydeTia.Gameplay.Entities;

    /// <summary>
    /// Parent of all buffs
    /// One of SuperSprite, Particle, or Line Data must be non null
    /// </summary>
    public abstract class Buff : IAnimated, IMoveable, ILocation, ICopy<Buff>
    {
        // all types this buff generally would apply
        public BuffType[] BuffTypes;

        // how long the buff lasts in seconds
        public float Duration;

        // how much life left... variables in others can be invalid
        public float DurationLeft;

        // if true, this listed under a different category, allows to remove the debuffs
        public bool IsDebuff;

        // if true, if owner entity becomes disabled, then the buff will be removed
        public bool IsRemovedOnOwnerDisable;

        // if true, if owner entity becomes dead, then the buff will be remvoed... does not apply in the case of direct lines on non line buffs
        public bool IsRemovedOnOwnerDeath;

        // if true, if the entity effected dies, the buff will be removed.
        public bool IsRemovedOnEffectedDeath;

        public ushort OwnerUID;                 // the entity UID who applied this object
        public ushort EffectedEntityUID;        // the entity the owner effected
        public Color Tint;                      // modulate color
        public Emitter Emitter;                 // if not-null, emitted like a homing missile

        public TempEmitterData TempEmitterData;
        public LineData[] LineData;             // if not-null, is generated as a direct line to the particle
        public AnimatedSprite Sprite;           // sprite
        public byte InitialSpriteAlpha;         // used for calc when sprite has in/out transitions
        public Line Line;                       // The live line to the target
        public GameModelAfterImageGenerator AfterImageGenerator;

        public ushort ID;                       // the id of the template buff in the BuffManager
        public Vector2 Direction;
        public bool HasBeenUnapplied;
        public bool AddedThroughEvent;
        public byte MaxStacks;                  // 0 means no stack limit
        public string SoundCueName = "";

        protected Buff() { }

        protected Buff(int isDebuff, int isRemovedOnOwnerDisable, int isRemovedOnOwnerDeath, int isRemovedOnEffectedDeath,
                       Emitter emitter, TempEmitterData tempEmitterData, LineData[] lineData,
                       AnimatedSprite sprite, Color tint, string soundCueName)
        {
            Duration = 1;
            DurationLeft = 1;
            // Flags arrive as ints; only 1 counts as true.
            IsDebuff = isDebuff == 1;
            IsRemovedOnOwnerDisable = isRemovedOnOwnerDisable == 1;
            IsRemovedOnOwnerDeath = isRemovedOnOwnerDeath == 1;
            IsRemovedOnEffectedDeath = isRemovedOnEffectedDeath == 1;
            Emitter = emitter;
            TempEmitterData = tempEmitterData;
            LineData = lineData;
            Sprite = sprite;
            Tint = tint;
            SoundCueName = soundCueName;

            if (sprite != null)
            {
                // Caps the fade-out time so a buff sprite does not linger past the entity limit.
                sprite.OutTransitionDuration = Math.Min(sprite.OutTransitionDuration, Entity.MaxBuffSpriteOutDuration);
            }

            // Registers this instance as a template in BuffManager; runtime copies from the pool
            // use the parameterless constructor and skip this step.
            OneTimeInit();
        }

        /// <summary>
        /// Copys a created object from this data.  Should be overridden to take other buff objects.
        /// </summary>
        public virtual void CopyTo(Buff copyTo)
        {
            copyTo.BuffTypes = BuffTypes;
            copyTo.Duration = Duration;
            // A copy always starts with full duration, not with the template's remaining time.
            copyTo.DurationLeft = Duration;
            copyTo.Direction = Direction;
            copyTo.IsDebuff = IsDebuff;
            copyTo.IsRemovedOnOwnerDisable = IsRemovedOnOwnerDisable;
            copyTo.IsRemovedOnOwnerDeath = IsRemovedOnOwnerDeath;
            copyTo.IsRemovedOnEffectedDeath = IsRemovedOnEffectedDeath;
            copyTo.OwnerUID = OwnerUID;
            copyTo.EffectedEntityUID = EffectedEntityUID;
            copyTo.MaxStacks = MaxStacks;

            Entity effected = ClientManager.EByID[copyTo.EffectedEntityUID];

            Color unifiedTint = Tint;

            // Sentinel tints are replaced with the colours of the affected entity's faction.
            if (Tint == DrawUtil.FactionBright)
            {
                unifiedTint = effected.Faction.BrightTint;
            }
            else if (Tint == DrawUtil.FactionTint)
            {
                unifiedTint = effected.Faction.Tint;
            }

            copyTo.ID = ID;
            copyTo.HasBeenUnapplied = false;
            copyTo.AddedThroughEvent = false;

            if (Emitter != null)
            {
                // The emitter is attached to the copy, so it follows the affected entity for the
                // buff's duration.
                ParticleCreator.AddAttachedTempEmitter(Emitter, Duration, TempEmitterData, unifiedTint, copyTo, effected.BoundingSphere.Radius, 1f);
            }

            if (LineData != null)
            {
                // Each line overwrites copyTo.Line, so only the last created line is kept in that
                // field.
                for (int i = 0; i < LineData.Length; i++)
                {
                    copyTo.Line =
                        LineBatch.AddAttachedLine(ClientManager.EByID[copyTo.OwnerUID], copyTo,
                                                  LineData[i].DefaultWidth, float.MaxValue, unifiedTint, LineData[i], 1, 1, 1, true,
                                                    GetBreakLength());
                }
            }

            if (Sprite != null)
            {
                copyTo.Sprite = ClientManager.AddAnimatedSprite(Sprite.Animation, Sprite.AnimationType, Sprite.Blend, unifiedTint,
                                                                Sprite.Tint.A, Sprite.InTransition, Sprite.InTransitionDuration, Sprite.OutTransition,
                                                                Sprite.OutTransitionDuration, float.MaxValue, Sprite.CurrentTransition.Scale.X,
                                                                Sprite.CurrentTransition.Scale.Y, Sprite.CurrentTransition.Offset.X,
                                                                Sprite.CurrentTransition.Offset.Y, Sprite.YPosition, Sprite.Rotation,
                                                                Sprite.LiveTransition.AngularVelocity, copyTo);
                // Stored so in and out transitions can be computed against the starting alpha.
                copyTo.InitialSpriteAlpha = Sprite.Tint.A;
            }
            else
            {
                copyTo.Sprite = null;
            }

            if (SoundCueName != "")
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, SoundCueName, copyTo, 1);
            }

            if (AfterImageGenerator != null)
            {
                ClientManager.AddAfterImageGenerator(AfterImageGenerator.Clone(effected, Duration));
            }
        }

        protected void OneTimeInit()
        {
            // IDs are handed out in creation order, so BuffManager.Buffs[ID] must index this
            // template; TransferToEntity relies on that.
            ID = BuffManager.BuffID++;

            BuffManager.Buffs.Add(this);

            // Visual buffs attach to the affected entity, so they are forced to be removed when it
            // dies.
            if (Sprite != null || Emitter != null || LineData != null)
            {
                if (!IsRemovedOnEffectedDeath)
                {
                    IsRemovedOnEffectedDeath = true;
                }
            }

            // Lines run from the owner, so they are forced to be removed when the owner dies.
            if (LineData != null && !IsRemovedOnOwnerDeath)
            {
                IsRemovedOnOwnerDeath = true;
            }
        }

        /// <summary>
        /// Updates this BUff and returns if the buff should be removed from the list it's placed in
        /// Specifies the IsLive returns, only does specific logic if returns 1 (is live)
        /// </summary>
        public int Update()
        {
            // The timer is decremented before IsLive, so expiry is seen on the same frame.
            DurationLeft -= ClientManager.ElapsedGameTimeSeconds;

            int ret = IsLive();

            if (ret == 1)
            {
                UniqueUpdate();
            }
            else
            {
                // Unapply does nothing after the first call, so calling it on every dead frame is
                // harmless.
                Unapply();
            }

            return ret;
        }

        /// <summary>
        /// Place custom update logic here - will be skipped if returning false
        /// </summary>
        public virtual void UniqueUpdate() { }

        public virtual void BeginPrediction() { }

        public virtual void PredictionUpdate(Entity entity, ref EntityState state, float timeSmooth) { }

        /// <summary>
        /// Applies an instance of this object for its own Duration
        /// </summary>
        public Buff Apply(ushort ownerUID, ushort targetUID)
        {
            return Apply(ownerUID, targetUID, Duration);
        }

        /// <summary>
        /// Applies an instance of this object to the effected entity
        /// </summary>
        public Buff Apply(ushort ownerUID, ushort targetUID, float duration,
                          float xDirection = 0, float yDirection = 0)
        {
            OwnerUID = ownerUID;
            EffectedEntityUID = targetUID;
            // Clamped to Epsilon so LifeRatio never divides by zero.
            Duration = Math.Max(duration, MathUtil.Epsilon);
            Direction.X = xDirection;
            Direction.Y = yDirection;

            Entity effected = ClientManager.EByID[targetUID];

            // Runs against the template's fields, which were just overwritten with this call's
            // arguments.
            if (!ShouldApply(effected)) { return null; }

            // The pooled copy is filled through CopyTo, which reads the owner and target just set
            // on the template.
            Buff buff = BuffManager.BuffPool.UnpoolAndCopyFrom(this);

            if (!IsDebuff)
            {
                effected.Buffs.Add(buff);
            }
            else
            {
                effected.Debuffs.Add(buff);
            }

            buff.DoSpecialApplyLogic(effected);

            // Throws if the owner is not in EByID; Unapply checks before decrementing, but Apply
            // does not.
            ClientManager.EByID[ownerUID].NumOwnedBuffs++;

            if (EventManager.OnBuffApply != null)
            {
                EventManager.OnBuffApply(buff);
            }

            // Once the stack limit is exceeded, the copy with the least remaining time is dropped,
            // which may be the new one. Example: MaxStacks 2 with 3 live copies removes the one
            // closest to expiry.
            if (MaxStacks != 0)
            {
                ushort numFound = 0;
                Buff longestBuff = buff;
                var list = IsDebuff ? effected.Debuffs : effected.Buffs;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].ID == buff.ID && !list[i].HasBeenUnapplied)
                    {
                        numFound++;
                        if (list[i].DurationLeft < longestBuff.DurationLeft)
                        {
                            longestBuff = list[i];
                        }
                    }
                }

                if (numFound <= MaxStacks) { longestBuff = null; }

                if (longestBuff != null) { longestBuff.Unapply(); }
            }

            return buff;
        }

        protected virtual bool ShouldApply(Entity effected)
        {
            return true;
        }

        /// <summary>
        /// Can be overridden to do more things after being applied to the host
        /// </summary>
        protected virtual void DoSpecialApplyLogic(Entity effected)
        {

        }

        /// <summary>
        /// Unapplies this Buff object from an entity, this is called automatically
        /// once the buff times out
        /// </summary>
        public void Unapply()
        {
            // This guard makes a second Unapply call do nothing, so the owner count is not
            // decremented twice.
            if (HasBeenUnapplied) { return; }

            HasBeenUnapplied = true;

            if (EventManager.OnBuffUnapply != null)
            {
                EventManager.OnBuffUnapply(this);
            }

            // Indexes EByID directly, so the affected entity must still be registered.
            DoSpecialUnapplyLogic(ClientManager.EByID[EffectedEntityUID]);

            if (ClientManager.EByID.ContainsKey(OwnerUID))
            {
                ClientManager.EByID[OwnerUID].NumOwnedBuffs--;
            }

            Dispose();
        }

        /// <summary>
        /// Adds specific logic when unapplying a buff
        /// </summary>
        protected virtual void DoSpecialUnapplyLogic(Entity effected)
        {

        }

        /// <summary>
        /// Used to transfer control to another entity, handled in entity transfer class'
        /// </summary>
        public void TransferToEntity(ushort recievingEntityUID)
        {
            // Reapplies through the template with the remaining time; zeroing DurationLeft then
            // ends this copy on its next Update.
            BuffManager.Buffs[ID].Apply(OwnerUID, recievingEntityUID, DurationLeft, Direction.X, Direction.Y);

            DurationLeft = 0;
        }


        /// <summary>
        /// Transfers ownership of the buff to another player
        /// </summary>
        public void TransferOwnerShip(ushort newOwnerUID)
        {
            BuffManager.Buffs[ID].Apply(newOwnerUID, EffectedEntityUID, DurationLeft, Direction.X, Direction.Y);

            DurationLeft = 0;
        }

        /// <summary>
        /// Script to do logic when apply is called by a ping-adjusted packet
        /// </summary>
        public virtual void OnApplyPrediction(Vector2 position, ushort applierUID, float latency)
        {
            // default - do Nothing
        }

        /// <summary>
        /// Called from within entity creation
        /// </summary>
        public void WriteCreationPacketFromWithinEntityCreation(BinaryWriter writer)
        {
            writer.Write(ID);
            writer.Write(OwnerUID);

            // Remaining time is sent as a half float to save packet space.
            HalfSingle hs = new HalfSingle(DurationLeft);
            writer.Write(hs.PackedValue);

            WriteDirection(writer);

            writer.Write(AddedThroughEvent);
        }

        protected virtual void WriteDirection(BinaryWriter writer)
        {
            // Sent as an angle, with Y negated; only the direction survives, not the length.
            NetManager.WriteAsHalfSingle((float)Math.Atan2(-Direction.Y, Direction.X), writer);
        }

        /// <summary>
        /// Should this buff be written out to a packet when creating the entity
        /// </summary>
        public bool ShouldWriteCreation()
        {
            return !HasBeenUnapplied;
        }

        /// <summary>
        /// Overrides the cached buff types for this object
        /// </summary>
        public void OverrideBuffTypes(params BuffType[] buffTypes)
        {
            BuffTypes = buffTypes;
        }

        /// <summary>
        /// Returns the Buff object with the highest DurationLeft in a list of buffs that satisfies the type condition
        /// </summary>
        public static Buff GetHighestDurationLeftOfType(BuffType type, List<Buff> buffs)
        {
            // Returns null when no buff matches the type or when the list is empty.
            float highest = float.MinValue;
            Buff buff = null;
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].DurationLeft > highest && buffs[i].BuffTypes.ContainsGL(type, BuffTypeEqualityComparer.Default))
                {
                    buff = buffs[i];
                    highest = buffs[i].DurationLeft;
                }
            }

            return buff;
        }

        /// <summary>
        /// Gets the Line Length when line breaks, used to set up the speed of the line breaking
        /// </summary>
        public virtual float GetBreakLength() { return 0; }

        /// <summary>
        /// returns the clamped value of DurationLeft so it can be used as a denominator
        /// </summary>
        public float ClampedDurationLeft()
        {
            return Math.Max(DurationLeft, MathUtil.Epsilon);
        }

        /// <summary>
        /// returns the ratio of remaining life
        /// </summary>
        public float LifeRatio
        {
            // Duration is at least Epsilon after Apply, so this division is safe there.
            get { return MathHelper.Clamp(DurationLeft / Duration, 0, 1f); }
        }

        #region IAnimated Members
        /// <summary>
        /// Computes whether or not the host entity is alive
        /// </summary>
        public int IsLive()
        {
            // if the owner hasn't been found yet, return 0
            if (HasBeenUnapplied ||!ClientManager.EByID.ContainsKey(OwnerUID))  { return 0; }
            
            Entity owner = ClientManager.EByID[OwnerUID];

            if (IsRemovedOnEffectedDeath && ClientManager.EByID[EffectedEntityUID].Live == 0)
            {
                DurationLeft = 0;
                return 0;
            }

            if (IsRemovedOnOwnerDeath && owner.Live == 0)
            {
                DurationLeft = 0;
                return 0;
            }

            if (IsRemovedOnOwnerDisable && owner.CanUseShipAbility != 1)
            {
                DurationLeft = 0;
                return 0;
            }
       
            return DurationLeft > 0 ? 1 : 0;
        }

        // returns the bounding sphere value's radius
        public float GetRadius()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].BoundingSphere.Radius : 1;
        }

        // returns the surface ray of the connected entity, if possible
        public Ray GetSurfaceRay()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].GetSurfaceRay() : new Ray(MathUtil.OffScreen3, Vector3.Up);
        }

        // returns no meaningful UID in this case
        public ushort GetUID() { return 0; }

        // returns the visibility of the connected entity
        public float Visibility() { return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].Visibility() : 1; }
        #endregion

        #region IMoveable Members
        // returns the  velocity vector
        public Vector3 GetVelocity()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].DisplayState.Velocity : Vector3.Zero;
        }

        public Vector2 GetVelocity2D()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].Velocity2D : Vector2.Zero; 
        }

        // this has no function at all for a buff type object!
        public void SetVelocity(Vector3 velocity)
        {
        }

        // returns the connected entity's volume, or one if not found
        public float GetApproximateVolume()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].GetApproximateVolume() : 1;
        }

        // returns the connected entity's surface area, or one if not found
        public float GetApproximateSurfaceArea()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].GetApproximateSurfaceArea() : 1;
        }
        #endregion

        #region ILocation Members
        public Vector3 GetPosition()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].GetPosition() : MathUtil.OffScreen3;
        }

        public Vector2 GetPosition2D()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].GetPosition2D() : MathUtil.OffScreen;
        }

        public Vector2 GetFaceDirection()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].DisplayState.FaceDirection : Vector2.UnitX;
        }

        public float GetRotation()
        {
            return ClientManager.EByID.ContainsKey(EffectedEntityUID) ? ClientManager.EByID[EffectedEntityUID].DisplayState.Rotation : 0;
        }
        #endregion

        public virtual void Dispose()
        {
            DurationLeft = 0;
            Emitter = null;
            TempEmitterData = null;
            LineData = null;
            Line = null;
            Sprite = null;
            AfterImageGenerator = null;

            // Queued for return to the pool, so references to this object must not be used
            // afterwards.
            BuffManager.RepoolBuffer.Enqueue(this);
        }
    }
}
