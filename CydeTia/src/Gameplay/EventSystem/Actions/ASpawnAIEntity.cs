/*
 * Event actions that spawn AI entities, teleport entities and play 3D sound cues. On the
 * activating side, DoActionLocal does the work and records its result: the spawned UIDs, or a
 * success flag with the resolved location. WriteActivationPacketWithoutHeader serializes that
 * result, and ReadActivationPacket reads the same layout back on the receiving side. Spawning and
 * teleporting both spread entities evenly around a circle, starting from a seed angle and stepping
 * by 2π divided by the entity count. SpawnUIDs and TeleportLocation are overwritten on every
 * activation, so a packet always describes the latest run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Missions;
using CydeTia.Util;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// Creates NumEntities AI entities around each spawn center, sets their faction, lives and AI
    /// tuning, adds them to ClientManager and reports their UIDs through OnSpawnAction. Subclasses
    /// change behaviour through the virtual hooks GetNumEntities, GetSpawnLocations,
    /// DoUniqueSpawnLogic, PostEntityAddLogic and DisallowSpawning, all called from DoActionLocal.
    /// </summary>
    public class ASpawnAIEntity : EventAction
    {
        public string Name;
        public ushort EntityID;
        /// <summary>
        /// When set, this is evaluated once per spawn center, rounded to the nearest whole number,
        /// clamped to 0–255, and written over NumEntities.
        /// </summary>
        public OutDelegate<float> NumEntitiesLogic;
        public byte NumEntities;

        public FactionType EntityFaction;
        public Vector2 SpawnLocation;
        /// <summary>
        /// A radius of 0 places every entity of a group on the center point itself.
        /// </summary>
        public float SpawnRadius;
        /// <summary>
        /// float.MinValue is a sentinel that makes GetSpawnLocations pick a random starting angle
        /// instead.
        /// </summary>
        public float SpawnRotation;
        /// <summary>
        /// Null makes SpawnLocation an absolute point. Otherwise SpawnLocation is an offset, and
        /// every entity this resolves to gets its own group.
        /// </summary>
        public ETargets SpawnRelativeTo;

        public float Piloting;
        /// <summary>
        /// Each entity's Hostility is drawn from MinHostility to MaxHostility by
        /// MathUtil.LerpExtrema, using a random fraction from MissionManager.Rand and
        /// HostilityPower as the extra argument.
        /// </summary>
        public float MinHostility;
        public float MaxHostility;
        public float HostilityPower;

        public float Priority;
        public float LeadershipMultiplier;
        /// <summary>
        /// Applied to both MaxLives and LivesRemaining, so every spawned entity starts with all its
        /// lives.
        /// </summary>
        public byte NumLives;
        public bool SpawnImmediate;

        public ushort MaxEntityClamp; // max number of a certain type of entity being controlled by AI at once.
        /// <summary>
        /// Null means the cap counts ETargets.MannedEntitiesByFaction for EntityFaction.
        /// </summary>
        public ETargets MaxEntityTarget;
        /// <summary>
        /// UIDs spawned by the most recent activation. Both DoActionLocal and ReadActivationPacket
        /// clear the list before filling it, and the list object itself is handed to OnSpawnAction
        /// listeners.
        /// </summary>
        protected List<ushort> SpawnUIDs = new List<ushort>(0);

        public ASpawnAIEntity(string name, ETargets spawnRelativeTo, Vector2 spawnLocation, Entity entity, FactionType entityFaction, bool spawnImmediate = true, byte numLives = 1,
            float priority = 2, float leadershipMultiplier = 1, float piloting = 0.45f, float minHostility = 0.5f, float maxHostility = 0.5f, float hostilityPower = 1f, byte numEntities = 1,
            float spawnRadius = 0, float spawnRotation = 0, ushort maxEntityClamp = 0, OutDelegate<float> numEntitiesLogic = null, ETargets maxEntityTarget = null)
        {
            Name = name;
            // With a null entity, EntityID keeps its default value.
            if (entity != null)
                EntityID = entity.ID;
            NumEntities = numEntities;
            EntityFaction = entityFaction;
            SpawnRelativeTo = spawnRelativeTo;
            SpawnLocation = spawnLocation;
            SpawnRadius = spawnRadius;
            SpawnRotation = spawnRotation;
            Piloting = piloting;
            MinHostility = minHostility;
            MaxHostility = maxHostility;
            HostilityPower = hostilityPower;
            Priority = priority;
            LeadershipMultiplier = leadershipMultiplier;
            NumLives = numLives;
            SpawnImmediate = spawnImmediate;
            MaxEntityClamp = maxEntityClamp;
            NumEntitiesLogic = numEntitiesLogic;
            MaxEntityTarget = maxEntityTarget;
        }

        public override void DoActionLocal()
        {
            // Clearing first makes the activation packet and OnSpawnAction carry only this run's
            // entities.
            SpawnUIDs.Clear();

            Vector2[] spawnCenters;
            // The result is one spawn center per group: a single absolute point, or one point per
            // resolved target.
            if (SpawnRelativeTo == null)
            {
                spawnCenters = new [] { SpawnLocation };
            }
            else
            {
                SpawnRelativeTo.GetTargets(false);
                spawnCenters = new Vector2[SpawnRelativeTo.TargetUIDs.Count];

                for (int j = 0; j < spawnCenters.Length; j++)
                {
                    // Targets are looked up by UID, and their 2D position is offset by
                    // SpawnLocation. For example, a target at (100, 50) with SpawnLocation (10, 0)
                    // gives a center of (110, 50).
                    Entity spawnEntity = ClientManager.EByID[SpawnRelativeTo.TargetUIDs[j]];
                    spawnCenters[j] = spawnEntity.GetPosition2D() + SpawnLocation;
                }
            }
            for (int j = 0; j < spawnCenters.Length; j++)
            {
                NumEntities = GetNumEntities(); //In the case of NumEntitiesLogic causing this to change each activation.
                // GetSpawnLocations sizes its array from NumEntities, so it has to run after
                // GetNumEntities has refreshed that value.
                Vector2[] spawnLocations = GetSpawnLocations(spawnCenters[j]);
                for (int i = 0; i < NumEntities; i++)
                {
                    // The cap is checked again before every entity. Hitting it ends only the
                    // current group; the next spawn center checks again.
                    if (DisallowSpawning())
                        break;

                    // Each pass configures whatever entity DoUniqueSpawnLogic returns.
                    Entity entity = DoUniqueSpawnLogic();
                    entity.Faction = FactionManager.Factions[(byte)EntityFaction];
                    entity.Priority = Priority;
                    entity.MaxLives = NumLives;
                    entity.LivesRemaining = NumLives;

                    entity.Piloting = Piloting;
                    // Leadership is scaled rather than assigned, so the multiplier applies to the
                    // value the entity already carries.
                    entity.Leadership *= LeadershipMultiplier;
                    entity.Hostility = MathUtil.LerpExtrema(MinHostility, MaxHostility, (float) MissionManager.Rand.NextDouble(), HostilityPower);

                    // The 2D spawn point maps onto the ground plane, with X to X, Y to Z and
                    // height 0. Position2D mirrors the same values so both positions agree.
                    entity.SimulationState.Position.X = spawnLocations[i].X;
                    entity.SimulationState.Position.Y = 0;
                    entity.SimulationState.Position.Z = spawnLocations[i].Y;
                    entity.Position2D.X = entity.SimulationState.Position.X;
                    entity.Position2D.Y = entity.SimulationState.Position.Z;
                    
                    // PostEntityAddLogic runs after the entity is registered, and the UID is
                    // recorded only after both steps.
                    ClientManager.AddEntity(entity);
                    PostEntityAddLogic(entity);
                    SpawnUIDs.Add(entity.UID);

                    // Copying the simulation state into the previous and display states makes all
                    // three match the spawn point.
                    entity.PreviousState = entity.SimulationState;
                    entity.DisplayState = entity.SimulationState;
                    // The last argument to Spawn is true only once more than 2.5 seconds of game
                    // time have elapsed.
                    if (SpawnImmediate)
                        entity.Spawn(true, false, ClientManager.TotalElapsedGameTimeSeconds > 2.5f); // hacky check to see if this is happening at start of map.
                }
            }
            // Listeners are notified only for named actions, and they receive the live SpawnUIDs
            // list.
            if (Name != null && EventManager.OnSpawnAction != null)
                EventManager.OnSpawnAction(Name, SpawnUIDs);
        }

        protected virtual byte GetNumEntities()
        {
            // Adding 0.5 before the byte cast rounds to the nearest value. For example, 3.4
            // becomes 3.9 and then 3, while 3.6 becomes 4.1 and then 4. Negative results become 0,
            // and anything above 255 becomes 255.
            return NumEntitiesLogic == null ? NumEntities : (byte)MathHelper.Clamp(NumEntitiesLogic() + 0.5f, 0, byte.MaxValue);
        }

        protected virtual Vector2[] GetSpawnLocations(Vector2 center)
        {
            // With NumEntities at 0, the array is empty and the loop body never runs.
            Vector2[] offsets = new Vector2[NumEntities];

            // A random seed angle falls in [0, 2π).
            float seedRotation = (SpawnRotation != float.MinValue) ? SpawnRotation : (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi;
            // For example, 4 entities at radius 100 with rotation 0 land at offsets (100, 0), (0,
            // 100), (-100, 0) and (0, -100) from the center.
            float dRadians = MathHelper.TwoPi / NumEntities; // Divide circle evenly
            for (int i = 0; i < offsets.Length; i++)
            {
                // Each element already includes the center, so the array holds absolute positions
                // rather than offsets.
                offsets[i] = center + new Vector2((float)Math.Cos(seedRotation) * SpawnRadius, (float)Math.Sin(seedRotation) * SpawnRadius);
                seedRotation += dRadians;
            }

            return offsets;
        }

        /// <summary>
        /// The base version fetches the entity for EntityID from EntityManager. Subclasses replace
        /// this to build the entity another way.
        /// </summary>
        protected virtual Entity DoUniqueSpawnLogic()
        {
            return EntityManager.GetLocalEntityByID(EntityID);
        }

        /// <summary>
        /// An empty hook that runs right after ClientManager.AddEntity and before the UID is
        /// recorded.
        /// </summary>
        protected virtual void PostEntityAddLogic(Entity entity) {}

        /// <summary>
        /// Returns true once the counted target set holds at least MaxEntityClamp entities. A clamp
        /// of 0 disables the check. For example, with a clamp of 5 and 4 counted, one more is
        /// allowed.
        /// </summary>
        protected virtual bool DisallowSpawning()
        {
            if (MaxEntityClamp != 0)
            {
                // The target set is queried again on every call, so the count reflects the world
                // at that moment.
                ETargets Targets = (MaxEntityTarget == null) ? ETargets.MannedEntitiesByFaction[EntityFaction] : MaxEntityTarget;
                Targets.GetTargets(true);
                if (Targets.TargetUIDs.Count >= MaxEntityClamp)
                    return true;
            }

            return false;
        }

        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            // The layout is one count byte followed by each UID as a ushort, in the same order
            // ReadActivationPacket reads them.
            writer.Write((byte)SpawnUIDs.Count);
            for (int i = 0; i < SpawnUIDs.Count; i++)
                writer.Write(SpawnUIDs[i]);
        }

        public override void ReadActivationPacket()
        {
            SpawnUIDs.Clear();
            // This mirrors WriteActivationPacketWithoutHeader: a count byte, then that many ushort
            // UIDs.
            byte numUIDs = NetManager.Reader.ReadByte();
            for (int i = 0; i < numUIDs; i++)
                SpawnUIDs.Add(NetManager.Reader.ReadUInt16());
            // The receiving side spawns nothing here; it only takes the host's UIDs and notifies
            // listeners.
            if (EventManager.OnSpawnAction != null)
                EventManager.OnSpawnAction(Name, SpawnUIDs);
        }

        public override EventAction Clone()
        {
            // The template entity is looked up again from EntityManager.Entities by EntityID. The
            // ETargets objects and the NumEntitiesLogic delegate are passed by reference, and
            // NumEntities is passed as its current, possibly recomputed, value.
            return new ASpawnAIEntity(Name, SpawnRelativeTo, SpawnLocation, EntityManager.Entities[EntityID], EntityFaction, SpawnImmediate, NumLives,
                Priority, LeadershipMultiplier, Piloting, MinHostility, MaxHostility, HostilityPower, NumEntities, SpawnRadius, SpawnRotation, MaxEntityClamp, NumEntitiesLogic, MaxEntityTarget);
        }

        /// <summary>
        /// A shared description for ToString overrides, which pass in their own tag.
        /// </summary>
        protected string CommonToString(string name)
        {
            return "[" + name + "] - Name: " + (Name != null ? Name : "N/A") + ", NumEntities: " + NumEntities + ", Faction: " + EntityFaction + ", SpawnRelative: " + ETargets.ToString(SpawnRelativeTo) + ", Location: " + SpawnLocation + ", NumLives: " + NumLives + ", Piloting: " + Piloting + ", Priority: " + Priority + ", MinHostility: " + MinHostility + ", MaxHostility: " + MaxHostility;
        }
    }

    /// <summary>
    /// Moves every target onto a circle around TeleportLocation. That point is either absolute or
    /// offset from the first entity in TargetsToTelportTo. Only the resolved point travels in the
    /// activation packet.
    /// </summary>
    public class ATeleport : TargetableAction
    {
        /// <summary>
        /// Set to false only when a destination target set was given but resolved to no entities.
        /// This flag decides whether a location is written to the packet.
        /// </summary>
        private bool SuccessfulTeleport = true;
        /// <summary>
        /// Holds the constructor's location unchanged, because TeleportLocation is overwritten with
        /// the resolved point whenever a destination target is used.
        /// </summary>
        private Vector2 BaseTeleportLocation;

        public Vector2 TeleportLocation;
        public float TeleportRadius;
        public float TeleportRotation;

        public ETargets TargetsToTelportTo;

        /// <summary>
        /// When true, targets are gathered with GetTargets(false) instead of GetTargets(true).
        /// </summary>
        public bool TeleportDead;

        /// <summary>
        /// Without a destination target set, TargetsToTelportTo stays null and TeleportLocation is
        /// used as an absolute point.
        /// </summary>
        public ATeleport(ETargets targetsToTeleport, Vector2 teleportLocation, float teleportRadius = 0, float teleportRotation = 0, bool teleportDead = false) : base(targetsToTeleport)
        {
            TeleportLocation = teleportLocation;
            TeleportRadius = teleportRadius;
            BaseTeleportLocation = teleportLocation;
            TeleportRotation = teleportRotation;
            TeleportDead = teleportDead;
        }

        public ATeleport(ETargets targetsToTeleport, ETargets targetsToTeleportTo, Vector2 teleportLocation, float teleportRadius = 0, float teleportRotation = 0, bool teleportDead = false) : base(targetsToTeleport)
        {
            TargetsToTelportTo = targetsToTeleportTo;
            TeleportLocation = teleportLocation;
            BaseTeleportLocation = teleportLocation;
            TeleportRadius = teleportRadius;
            TeleportRotation = teleportRotation;
            TeleportDead = teleportDead;
        }

        public override void DoActionLocal()
        {
            SuccessfulTeleport = true;
            // With no targets, nothing moves, but SuccessfulTeleport stays true, so the packet
            // still carries the current TeleportLocation.
            Targets.GetTargets(!TeleportDead);
            if (Targets.TargetUIDs.Count > 0)
            {                
                if (TargetsToTelportTo != null)
                {
                    TargetsToTelportTo.GetTargets(true);
                    if (TargetsToTelportTo.TargetUIDs.Count > 0)
                    {
                        // Only the first destination entity is used, with its X and Z positions
                        // offset by BaseTeleportLocation. For example, an entity at X 500, Z 200
                        // with a base of (0, 50) gives a location of (500, 250).
                        Entity teleport_to = ClientManager.EByID[TargetsToTelportTo.TargetUIDs[0]];
                        TeleportLocation.X = teleport_to.SimulationState.Position.X + BaseTeleportLocation.X;
                        TeleportLocation.Y = teleport_to.SimulationState.Position.Z + BaseTeleportLocation.Y;
                    }
                    else
                    {
                        // Nobody is moved, and the packet sends false, which makes the receiving
                        // side skip the teleport.
                        SuccessfulTeleport = false;
                        return;
                    }
                }

                //Telport all targets in a circle centered around TeleportLocation. Similar to ASpawnAIEntity.
                float dRadians = MathHelper.TwoPi * (1f / Targets.TargetUIDs.Count);
                // The step between targets is 2π divided by the target count, so 3 targets are
                // 2π/3 apart. A radius of 0 stacks them all on TeleportLocation.
                float seedRotation = TeleportRotation;
                for (int i = 0; i < Targets.TargetUIDs.Count; i++)
                {
                    Entity entity = ClientManager.EByID[Targets.TargetUIDs[i]];
                    // Departure and arrival effects play only for entities with Live == 1, but
                    // every gathered target is moved regardless.
                    if (entity.Live == 1)
                    {
                        CydeTia.Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(entity.Position2D, new Vector3(0, 1650, 0), CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.L_ShipSpawn,
                            entity.Faction.Tint, entity.BoundingSphere.Radius);
                        CydeTia.Audio.AudioManager.PlaySound3D(CydeTia.Audio.SBType.Ability, "blinkDepart", ref entity.Position2D, 1.0f);
                    }
                    entity.SimulationState.Position.X = TeleportLocation.X + TeleportRadius * (float)Math.Cos(seedRotation);
                    entity.SimulationState.Position.Z = TeleportLocation.Y + TeleportRadius * (float)Math.Sin(seedRotation);
                    seedRotation += dRadians;
                    entity.Position2D.X = entity.SimulationState.Position.X;
                    entity.Position2D.Y = entity.SimulationState.Position.Z;
                    // Entity states are stopped after the new position has been written, and
                    // ResolveTeleport is called last.
                    entity.StopAllEntityStates();
                    if (entity.Live == 1)
                    {
                        CydeTia.Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(entity.Position2D, new Vector3(0, 1650, 0), CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.L_ShipSpawn,
                            entity.Faction.Tint, entity.BoundingSphere.Radius);
                        CydeTia.Audio.AudioManager.PlaySound3D(CydeTia.Audio.SBType.Ability, "blinkArrive", ref entity.Position2D, 1.0f);
                    }
                    entity.ResolveTeleport();
                }
            }
        }

        /// <summary>
        /// Applies a teleport received in a packet. It uses TeleportLocation as set by
        /// ReadActivationPacket and never resolves TargetsToTelportTo. Unlike DoActionLocal, it
        /// plays effects for every target, zeroes velocity, syncs the display and previous states,
        /// and does not call StopAllEntityStates.
        /// </summary>
        public void RemoteActivation()
        {
            Targets.GetTargets(!TeleportDead);
             if (Targets.TargetUIDs.Count > 0)
            {
                //Telport all targets in a circle centered around TeleportLocation. Similar to ASpawnAIEntity.
                float dRadians = MathHelper.TwoPi * (1f / Targets.TargetUIDs.Count);
                float seedRotation = TeleportRotation;
                for (int i = 0; i < Targets.TargetUIDs.Count; i++)
                {
                    Entity entity = ClientManager.EByID[Targets.TargetUIDs[i]];
                    CydeTia.Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(entity.Position2D, new Vector3(0, 1650, 0), CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.L_ShipSpawn,
                        entity.Faction.Tint, entity.BoundingSphere.Radius);
                    CydeTia.Audio.AudioManager.PlaySound3D(CydeTia.Audio.SBType.Ability, "blinkDepart", ref entity.Position2D, 1.0f);
                    entity.SimulationState.Position.X = TeleportLocation.X + TeleportRadius * (float)Math.Cos(seedRotation);
                    entity.SimulationState.Position.Z = TeleportLocation.Y + TeleportRadius * (float)Math.Sin(seedRotation);
                    seedRotation += dRadians;
                    entity.Position2D.X = entity.SimulationState.Position.X;
                    entity.Position2D.Y = entity.SimulationState.Position.Z;
                    entity.SimulationState.Velocity = Vector3.Zero;
                    entity.DisplayState = entity.SimulationState;
                    entity.PreviousState = entity.SimulationState;
                    CydeTia.Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(entity.Position2D, new Vector3(0, 1650, 0), CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.L_ShipSpawn,
                        entity.Faction.Tint, entity.BoundingSphere.Radius);
                    CydeTia.Audio.AudioManager.PlaySound3D(CydeTia.Audio.SBType.Ability, "blinkArrive", ref entity.Position2D, 1.0f);
                    entity.ResolveTeleport();
                }
            }
        }

        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer)
        {
            writer.Write(SuccessfulTeleport);
            // The location is sent as a half-precision vector only on success, so the receiver
            // gets a rounded copy of the host's point.
            if(SuccessfulTeleport)
                writer.WriteAsHalfVector2(TeleportLocation);
        }

        public override void ReadActivationPacket()
        {
            // A false flag means a failed resolve on the host, and the receiver does nothing.
            if (NetManager.Reader.ReadBoolean())
            {
                TeleportLocation = NetManager.ReadHalfVector2();
                RemoteActivation();
            }
        }
        public override EventAction Clone()
        {
            return new ATeleport(Targets, TargetsToTelportTo, TeleportLocation, TeleportRadius, TeleportRotation, TeleportDead);
        }
        public override string ToString()
        {
            return "[ATeleport] - Teleporters: " + ETargets.ToString(Targets) + ", TeleportTo: " + ETargets.ToString(TargetsToTelportTo) + ", Location: " + TeleportLocation;
        }
    }

    /// <summary>
    /// Plays a sound cue, either once at Position or once per target entity.
    /// </summary>
    public class ACue3D : TargetableAction
    {
        public SBType SoundBank;
        public string CueName;

        //Optional
        public bool IsSmartSound;
        /// <summary>
        /// An absolute position when there are no targets; otherwise an offset added to each
        /// target's display position.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Passes null targets, so DoActionLocal takes the branch that plays the cue once at
        /// Position.
        /// </summary>
        public ACue3D(SBType soundBank, string cueName, Vector3 position) : base(null)
        {
            SoundBank = soundBank;
            CueName = cueName;
            Position = position;
            IsSmartSound = false;
        }

        public ACue3D(SBType soundBank, string cueName, ETargets targets, Vector3 position, bool isSmartSound = false) : base(targets)
        {
            SoundBank = soundBank;
            CueName = cueName;
            Position = position;
            IsSmartSound = isSmartSound;
        }

        public override void DoActionLocal()
        {
            if (Targets != null)
            {
                Targets.GetTargets(true);
                Vector3 positionOffset = Position;
                for (int i = 0; i < Targets.TargetUIDs.Count; i++)
                {
                    var entity = ClientManager.EByID[Targets.TargetUIDs[i]];
                    // Smart sounds are handed the entity itself, and Position is ignored.
                    if (IsSmartSound)
                        AudioManager.PlaySmartSound3D(SoundBank, CueName, entity, 1.0f);
                    else
                    {
                        // The sound uses the entity's display-state position, not its simulation
                        // position, plus the offset.
                        Vector3 soundPosition = (entity.DisplayState.Position + positionOffset);
                        AudioManager.PlaySound3D(SoundBank, CueName, ref soundPosition, 1.0f);
                    }
                }
            }
            else
                AudioManager.PlaySound3D(SoundBank, CueName, ref Position, 1.0f);
        }

        public override EventAction Clone()
        {
            return new ACue3D(SoundBank, CueName, Targets, Position, IsSmartSound);
        }

        public override string ToString()
        {
            return "[ACue3D] - SBank: " + SoundBank + ", CueName: " + CueName + ", Position: " + Position + ", Target: " + ETargets.ToString(Targets) + ", IsSmartSound: " + IsSmartSound;
        }
    }
}
