/*
 * Handles a client's networked gameplay state: stealth visibility between enemy entities, drawing
 * entities and shields, per-tick entity update packets, the join-time client and level creation
 * packets, power-up pickups and spawn placement. Update packets are written by
 * WriteClientEntityUpdatePacket and read by ReadClientEntityUpdatePacket, and ReadClientCreation
 * must consume the fields in exactly the order WriteClientCreationPacket emits them. Level
 * creation has to arrive before client creation, otherwise the client creation payload is
 * discarded. Power-ups are tracked in three shared collections (a list, a UID dictionary and
 * per-faction lists) that every add and remove path keeps in step. Only the host decides pickups
 * and sends new power-ups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.PowerUps.SubClasses;
using CydeTia.GameStateManagement;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Interfaces;
using CydeTia.Networking;
using CydeTia.Networking.Helpers;
using CydeTia.Networking.SmartClasses;
using CydeTia.Util;

namespace CydeTia.Gameplay
{
    public static partial class ClientManager
    {
        /// <summary>
        /// Clears the stored stealth amounts of the entity with this uid, and if it can stealth,
        /// removes its uid from every entity in each enemy list of the faction. An unknown uid
        /// returns without doing anything.
        /// </summary>
        private static void RemoveEntityFromStealthAmounts(Faction faction, ushort uid)
        {
            if (!EByID.ContainsKey(uid))
            {
                return;
            }

            EByID[uid].ClearStealthAmounts();
            if (EByID[uid].CapableOfStealth)
            {
                // EnemyEntities is a list of lists, so both levels are walked to reach every enemy
                // entity.
                for (int i = 0; i < faction.EnemyEntities.Count; ++i)
                {
                    for (int j = 0; j < faction.EnemyEntities[i].Count; ++j)
                    {
                        faction.EnemyEntities[i][j].RemoveStealthAmount(uid);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds an entity's stealth amounts from scratch by clearing them and rerunning the
        /// pairwise logic against the faction's enemies. It does nothing for an entity that is not
        /// registered in EByID.
        /// </summary>
        public static void RefreshEntityStealthAmounts(Faction faction, Entity entity)
        {
            if (!EByID.ContainsKey(entity.UID))
            {
                return;
            }

            entity.ClearStealthAmounts();

            OnEntityAddStealthAmountLogic(faction, entity);
        }

        /// <summary>
        /// Records stealth visibility in both directions between the entity and each candidate
        /// enemy, using 1 for "currently in stealth" and 0 for "capable but not stealthed".
        /// </summary>
        private static void OnEntityAddStealthAmountLogic(Faction faction, Entity entity)
        {
            Entity candidateEnemy;
            for (int i = 0; i < faction.EnemyEntities.Count; ++i)
            {
                for (int j = 0; j < faction.EnemyEntities[i].Count; ++j)
                {
                    candidateEnemy = faction.EnemyEntities[i][j];

                    // First direction: the candidate tracks this entity, which requires the entity
                    // to be stealth-capable, the candidate to detect stealth, and the candidate to
                    // consider the entity an enemy.
                    if (entity.CapableOfStealth && candidateEnemy.DetectsStealth == 1 && candidateEnemy.EntityIsEnemy(entity))
                    {
                        if (entity.InStealth > 0)
                        {
                            candidateEnemy.AddStealthAmount(entity.UID, 1);
                        }
                        else
                        {
                            candidateEnemy.AddStealthAmount(entity.UID, 0);
                        }
                    }

                    // Second direction: this entity tracks the candidate. The UID check keeps an
                    // entity from recording itself if it appears in its own faction's enemy lists.
                    if (entity.DetectsStealth == 1 && entity.EntityIsEnemy(candidateEnemy) && entity.UID != candidateEnemy.UID)
                    {
                        if (candidateEnemy.CapableOfStealth)
                        {
                            if (candidateEnemy.InStealth > 0)
                            {
                                entity.AddStealthAmount(candidateEnemy.UID, 1);
                            }
                            else
                            {
                                entity.AddStealthAmount(candidateEnemy.UID, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws every entity with opaque blending, default depth and counter-clockwise culling.
        /// The states are set here because the shield pass leaves additive blending and read-only
        /// depth behind.
        /// </summary>
        public static void DrawEntities()
        {
            Device.BlendState = BlendState.Opaque;
            Device.DepthStencilState = DepthStencilState.Default;
            Device.RasterizerState = RasterizerState.CullCounterClockwise;

            List<Entity> fList;
            // Faction keys are reached by casting 0..Count-1 to FactionType, so Entities must hold
            // a key for every consecutive value starting at 0.
            for (int i = 0; i < Entities.Keys.Count; ++i)
            {
                fList = Entities[(FactionType)i];
                for (int j = 0; j < fList.Count; ++j)
                {
                    fList[j].Draw();
                }
            }


        }

        /// <summary>
        /// Draws each entity's depth pass. It sets no device state, so it uses whatever blend,
        /// depth and rasterizer state the caller left in place.
        /// </summary>
        public static void DrawEntityDepths()
        {
            List<Entity> fList;
            for (int i = 0; i < Entities.Keys.Count; ++i)
            {
                fList = Entities[(FactionType)i];
                for (int j = 0; j < fList.Count; ++j)
                {
                    fList[j].DrawDepth();
                }
            }
        }

        /// <summary>
        /// Additive blending with read-only depth lets shields glow over the ships without hiding
        /// objects drawn after them. CullNone makes both faces of the shield mesh visible.
        /// </summary>
        public static void DrawEntityShields()
        {
            Device.BlendState = BlendState.Additive;
            Device.RasterizerState = RasterizerState.CullNone;
            Device.DepthStencilState = DepthStencilState.DepthRead;
            
            List<Entity> fList;
            for (int i = 0; i < Entities.Keys.Count; ++i)
            {
                fList = Entities[(FactionType)i];
                for (int j = 0; j < fList.Count; ++j)
                {
                    // Only live entities that have a shield object are drawn, so dead ships never
                    // show a leftover shield.
                    if (fList[j].Live != 0 && fList[j].Shield != null)
                    {
                        fList[j].Shield.Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Appends one ClientEntityUpdate message to ClientUpdateWriter: a type byte, the sender's
        /// clock, a projectile flag, a count, then one length-prefixed update per qualifying local
        /// entity.
        /// </summary>
        public static void WriteClientEntityUpdatePacket()
        {
            NetManager.ClientUpdateWriter.Write((byte)PacketType.ClientEntityUpdate);

            NetManager.ClientUpdateWriter.Write(TotalGameTimeSeconds);

            // The index cycles modulo ClientUpdatesPerProjectileUpdate. For example, with 3 it
            // goes 1, 2, 0, 1, 2, 0, so every third packet is flagged as carrying projectile data.
            ++NetManager.ClientUpdateIndex;

            NetManager.ClientUpdateIndex %= NetManager.ClientUpdatesPerProjectileUpdate;

            NetManager.WritingProjectileUpdate = NetManager.ClientUpdateIndex == 0;

            NetManager.ClientUpdateWriter.Write(NetManager.WritingProjectileUpdate);

            // FilteredEntities is shared scratch storage. It is cleared before filling and again
            // afterwards so it never keeps entity references between calls.
            FilteredEntities.Clear();

            // Only the local client's live entities that report ShouldSendUpdate are sent.
            // Filtering happens first because the count must be written before the entries.
            for (int i = 0; i < ClientIDEntities[LocalClientID].Count; ++i)
            {
                if (ClientIDEntities[LocalClientID][i].Live == 1 && ClientIDEntities[LocalClientID][i].ShouldSendUpdate())
                {
                    FilteredEntities.Add(ClientIDEntities[LocalClientID][i]);
                }
            }

            NetManager.ClientUpdateWriter.WriteDynamicUInt(FilteredEntities.Count);

            for (int i = 0; i < FilteredEntities.Count; ++i)
            {
                // Each update is prefixed with its byte size so a receiver can skip an entity it
                // cannot or chooses not to read.
                NetManager.PrefixPacketSizeToWriterDynamic(FilteredEntities[i].WriteUpdatePacket, NetManager.ClientUpdateWriter);
            }

            FilteredEntities.Clear();
        }

        /// <summary>
        /// Reads one ClientEntityUpdate from NetManager.Reader, adjusting latency for clock drift,
        /// and hands each entity its slice of the packet or skips that slice.
        /// </summary>
        public static void ReadClientEntityUpdatePacket(float latency, int clientId)
        {
            // A client with no clock-delta tracker yet cannot have its timing corrected, so the
            // whole remaining packet is skipped by moving to the end of the stream.
            if (!NetManager.ClockDeltas.Keys.Contains(clientId))
            {
                NetManager.Reader.Position = NetManager.Reader.Length;
                return;
            }

            float remoteClock = NetManager.Reader.ReadSingle();

            // The instantaneous delta is added to the running tracker first, and then its
            // deviation from the average is used. For example, local 100.0 and remote 98.5 give
            // 1.5; with an average of 1.4 the deviation is 0.1, and a latency of 0.05 becomes
            // 0.15.
            float instantaneousClockDelta = TotalGameTimeSeconds - remoteClock;

            NetManager.ClockDeltas[clientId].AddValue(instantaneousClockDelta);

            float currentClockDelta = instantaneousClockDelta - NetManager.ClockDeltas[clientId].AverageValue;



            float currentLatency = latency + currentClockDelta;

            bool projectileUpdate = NetManager.Reader.ReadBoolean();

            ushort totalEntitiesUpdates = NetManager.Reader.ReadDynamicUInt16();

            Entity entity;
            ushort packetSize;
            for (int i = 1; i <= totalEntitiesUpdates; ++i)
            {
                // The size prefix counts the 2-byte entity UID that is read next, so 2 is
                // subtracted. A prefix of 10 leaves 8 payload bytes to skip.
                packetSize = (ushort)(NetManager.Reader.ReadDynamicUInt16() - 2);
                ushort entityUid = NetManager.Reader.ReadUInt16();
                if (EByID.Keys.Contains(entityUid))
                {
                    entity = EByID[entityUid];
                    // An entity can ask for upcoming packets to be skipped, but once
                    // ConsecutiveSkippedPackets reaches MaxSkippedUpdates a read is forced and
                    // both counters reset.
                    if (entity.ShouldSkipReadingNextUpdatePacket == 0 || entity.ConsecutiveSkippedPackets >= NetManager.MaxSkippedUpdates)
                    {
                        entity.ReadUpdatePacket(currentLatency, remoteClock, latency, projectileUpdate);
                        entity.ConsecutiveSkippedPackets = 0;
                        entity.ShouldSkipReadingNextUpdatePacket = 0;
                    }
                    else
                    {
                        // The payload is skipped by advancing the stream, and the remaining-skip
                        // counter decrements so reading resumes when it reaches zero.
                        NetManager.Reader.Position += packetSize;
                        entity.ShouldSkipReadingNextUpdatePacket--;
                        entity.ConsecutiveSkippedPackets++;
                    }
                }
                else
                {
                    // For an unknown UID, a creation request is queued to run after
                    // DurationThreshold, and the payload is skipped so the following entries stay
                    // aligned.
                    DelayedFunctions.Add(new DFunction(NetManager.DurationThreshold, () =>
                    {
                        NetManager.WriteEntityCreationRequest(NetManager.Writer, entityUid);
                    }));
                    NetManager.Reader.Position += packetSize;
                }
            }
        }

        /// <summary>
        /// Builds the ClientCreation packet describing this client's state and sends it to one
        /// peer, or to all remote peers when p is null. The field order must match
        /// ReadClientCreation.
        /// </summary>
        public static void WriteClientCreationPacket(SmartPeer p = null)
        {
            NetManager.RIOWriter.Write((byte)PacketType.ClientCreation);

            NetManager.RIOWriter.Write(NetManager.LocalPeer.Paused);

            NetManager.RIOWriter.Write(TotalElapsedGameTimeSeconds);

            NetManager.RIOWriter.Write((ushort)(ClientIDEntities[LocalClientID].Count));

            for (int i = 0; i < ClientIDEntities[LocalClientID].Count; ++i)
            {
                // Each entity's creation data is size-prefixed. The lambda runs inside
                // PrefixPacketSizeToWriterDynamic during this iteration, so it reads the current
                // i.
                NetManager.PrefixPacketSizeToWriterDynamic(() => { ClientIDEntities[LocalClientID][i].WriteCreationPacketWithoutHeader(NetManager.RIOWriter); }, NetManager.RIOWriter);
            }

            ushort fieldCount = 0;
            // Fields are counted in a first pass because the count has to precede the entries.
            // Only fields whose owner is a local entity are included.
            for (var node = ActiveFields.First; node != null; node = node.Next)
            {
                if (EByID[node.Value.OwnerUID].IsLocal == 1)
                {
                    fieldCount++;
                }
            }

            NetManager.RIOWriter.Write(fieldCount);

            for (var node = ActiveFields.First; node != null; node = node.Next)
            {
                if (EByID[node.Value.OwnerUID].IsLocal == 1)
                {
                    NetManager.RIOWriter.Write(node.Value.AbilityID);
                    NetManager.RIOWriter.Write(node.Value.OwnerUID);
                    // The remaining-duration fraction is packed as an 8-bit alpha, for example 3
                    // of 12 seconds left gives 0.25.
                    NetManager.WriteAsAlpha8(node.Value.DurationLeft / node.Value.Duration, NetManager.RIOWriter);
                    ushort targetUid = 0;
                    if (node.Value.Target != null)
                    {
                        targetUid = node.Value.Target.GetUID();
                    }
                    NetManager.RIOWriter.Write(targetUid);
                    // A target UID of 0 means an untargeted field, so its position is written
                    // explicitly. Targeted fields let the reader take the position from the target
                    // entity.
                    if (targetUid == 0)
                    {
                        NetManager.WriteAsHalfVector2(ref node.Value.Circle.Position, NetManager.RIOWriter);
                    }
                    NetManager.RIOWriter.WriteAsHalfSingle(node.Value.Circle.Radius);
                }
            }

            // The host alone appends the shared match state: finished events, event progress,
            // spawn timers, all power-ups and any active vote.
            NetManager.RIOWriter.Write(IsHost);

            if (IsHost)
            {
                EventManager.WriteFinishedEventIDs(NetManager.RIOWriter);

                EventManager.WriteProgressPackets(NetManager.RIOWriter);

                foreach (var k in SpawnTimers.Keys)
                {
                    SpawnTimers[k].WriteCreationPacket(NetManager.RIOWriter);
                }

                NetManager.RIOWriter.Write((ushort)PowerUpsByID.Count);

                foreach (var pu in PowerUpsByID.Values)
                {
                    pu.WriteCreationPacket(NetManager.RIOWriter, false);
                }

                NetManager.RIOWriter.Write(NetManager.ActiveVote != null);

                if (NetManager.ActiveVote != null)
                {
                    NetManager.ActiveVote.WriteJoinData(NetManager.RIOWriter);
                }
            }

            if (p != null)
            {
                NetManager.SendRIOData(p, 0);
            }
            else
            {
                NetManager.SendRIODataAllRemote(0);
            }

            // Records that creation data has been sent at least once.
            NetManager.HasWrittenClientCreation = true;
        }

        /// <summary>
        /// Applies a peer's ClientCreation packet: paused state, game clock, entities, active
        /// fields, and the match state that only the host sends.
        /// </summary>
        public static void ReadClientCreation(BinaryReader reader, SmartPeer sender, float latency)
        {
            if (!NetManager.LevelCreationRecieved)
            {
                reader.BaseStream.Position = reader.BaseStream.Length; // Skip the rest of the packet since we haven't read the level creation data yet.
                return;
            }

            // Each peer carries a ReadyTag, and a second ClientCreation from the same peer is
            // discarded whole so its entities and fields are not applied twice.
            if (sender.Tag == null)
            {
                sender.Tag = new ReadyTag();
            }

            if (sender.Tag.ClientCreationRecieved)
            {
                reader.BaseStream.Position = reader.BaseStream.Length;
                return;
            }
            sender.Tag.ClientCreationRecieved = true;

            sender.Paused = reader.ReadBoolean();

            float remoteTime = reader.ReadSingle();

            // Only the first creation packet sets the game clock, estimating the sender's current
            // time as its sent time plus the latency.
            if (!NetManager.GameTimeInitialized)
            {
                TotalElapsedGameTimeSeconds = remoteTime + latency;

                NetManager.GameTimeInitialized = true;

                NetManager.UpdateRichPresence(new string[] { "Time" });
            }

            int entityCount = reader.ReadUInt16();

            for (int i = 0; i < entityCount; ++i)
            {
                NetManager.ReadEntityCreation(reader);
            }

            int fieldCount = reader.ReadUInt16();

            ushort abilityID, ownerUID, targetUid;
            float alpha, fieldRadius;
            Vector2 position = new Vector2();
            IAnimated target = null;

            // Every field of an entry is read before the owner is validated, so skipping an entry
            // with continue still leaves the stream at the next entry.
            for (int i = 0; i < fieldCount; ++i)
            {
                target = null;
                abilityID = reader.ReadUInt16();
                ownerUID = reader.ReadUInt16();
                alpha = reader.ReadAlpha8();
                targetUid = reader.ReadUInt16();
                if (targetUid == 0)
                {
                    // Without a target, the position comes from the packet. With a known target,
                    // it is taken from the target's X and Z, mapping 3D simulation space onto the
                    // 2D plane.
                    position = reader.ReadHalfVector2();
                }
                else if (EByID.Keys.Contains(targetUid))
                {
                    target = EByID[targetUid];
                    position.X = EByID[targetUid].SimulationState.Position.X;
                    position.Y = EByID[targetUid].SimulationState.Position.Z;
                }
                else
                {
                    // If the target entity is not known here, alpha becomes 0, so the field is
                    // created with no remaining duration.
                    alpha = 0;
                }

                fieldRadius = reader.ReadHalfSingle();

                // Entries owned by an unknown entity, or with an ability index beyond the owner's
                // abilities, are dropped after being read.
                if (!EByID.ContainsKey(ownerUID) || abilityID >= EByID[ownerUID].Abilities.Count())
                {
                    continue;
                }

                EByID[ownerUID].Abilities[abilityID].ActivationPosition = position;
                EByID[ownerUID].Abilities[abilityID].CreateField(target, position, alpha, fieldRadius);
            }

            bool isHost = reader.ReadBoolean();

            // This block mirrors the host-only block in WriteClientCreationPacket and must read
            // the same items in the same order.
            if (isHost)
            {
                EventManager.ReadFinishedEventIDs(reader);

                EventManager.ReadProgressPackets(reader);

                foreach (var k in SpawnTimers.Keys)
                {
                    SpawnTimers[k].ReadCreationPacket(reader);
                }

                int powerUpCount = reader.ReadUInt16();

                for (int i = 0; i < powerUpCount; ++i)
                {
                    NetManager.ReadPowerUpCreationPacket(reader);
                }

                if (NetManager.Reader.ReadBoolean())
                {
                    NetManager.CallVote(Vote.ReadJoinData());
                }

                // Marks that the host's match state has been applied on this client.
                NetManager.HostCreationRecieved = true;
            }

            // Requests a network rebalance once a peer's creation has been applied.
            NetManager.RequestBalanceNetwork();
        }

        /// <summary>
        /// Sends a joining peer the level setup: its UID section and UID bounds, mission ID and
        /// creation data, seeds, difficulty, light intensity, and an optional boundary.
        /// </summary>
        public static void WriteLevelCreation(SmartPeer p)
        {
            NetManager.RIOWriter.Write((byte)PacketType.LevelCreation);

            // The joining peer is assigned a UID section, which is written first so it can derive
            // its UIDs before reading anything else.
            byte sectionUpper = NetManager.GetOpenUIDSection(p);

            NetManager.RIOWriter.Write(sectionUpper); // Write section number to connecting peer.

            NetManager.RIOWriter.Write(GetPlayerUIDInSection(sectionUpper)); // Write the recipient peer's last used UID number. Recipient will use this number + 1 to generate their UID.

            ushort nextOpenUid = GetOpenUIDAfterHighestUsedInSection(sectionUpper);

            NetManager.RIOWriter.Write(nextOpenUid); // Write next highest open UID for recipient to use after using up all its allowed UIDs.

            NetManager.RIOWriter.Write(GameScreenManager.ActiveGameplayScreen.Mission.ID);

            GameScreenManager.ActiveGameplayScreen.Mission.WriteCreation(NetManager.RIOWriter);

            // Both seeds are sent so the joining peer generates the same mission and satellite
            // content as the sender.
            NetManager.RIOWriter.Write(MissionManager.Seed);

            NetManager.RIOWriter.Write(SatelliteManager.Seed);

            NetManager.RIOWriter.Write((byte)OptionsManager.GetDifficultyIndex(OptionsManager.CurrentDifficulty));
            
            NetManager.RIOWriter.Write(SatelliteManager.GetLightIntensityMultiplier());

            // A flag precedes the boundary data so the reader knows whether to expect it.
            NetManager.RIOWriter.Write(DBoundary != null);

            if (DBoundary != null)
            {
                DBoundary.WriteCreationPacket(NetManager.RIOWriter);
            }

            NetManager.SendRIOData(p, 0);
        }

        /// <summary>
        /// Resets all power-up collections. PowerUpsByType holds one default-constructed instance
        /// per type, kept apart from the live power-ups in PowerUps.
        /// </summary>
        public static void InitializePowerUpDictionary()
        {
            PowerUps = new List<PowerUp>();

            PowerUpsByID = new Dictionary<ushort, PowerUp>();

            int factionCount = typeof(FactionType).GetFields().Length - 1; // -1 because we don't return the id of None for faction mappings

            PowerUpsByFaction = new Dictionary<FactionType, List<PowerUp>>(FactionTypeEqualityComparer.Default);

            // Faction keys are created by casting 0..factionCount-1, so faction values are assumed
            // to be consecutive from 0. AddPowerUp indexes these lists directly.
            for (int i = 0; i < factionCount; ++i)
            {
                PowerUpsByFaction.Add((FactionType)i, new List<PowerUp>());
            }

            PowerUpsByType = new Dictionary<PowerUpType, PowerUp>(PowerUpTypeEqualityComparer.Default);

            PowerUpsByType.Add(PowerUpType.Mitigate, new PowerUpMitigate());
            PowerUpsByType.Add(PowerUpType.Repair, new PowerUpRepair());
            PowerUpsByType.Add(PowerUpType.Reload, new PowerUpReload());
            PowerUpsByType.Add(PowerUpType.DamageAmp, new PowerUpDamageAmp());
            PowerUpsByType.Add(PowerUpType.Haste, new PowerUpHaste());
            PowerUpsByType.Add(PowerUpType.Plex, new PowerUpPlex());
            PowerUpsByType.Add(PowerUpType.Sage, new PowerUpSage());
        }

        /// <summary>
        /// Registers a new power-up on the host only. On a non-host client the call does nothing,
        /// and power-ups arrive instead through AddRemotePowerUp.
        /// </summary>
        public static void AddPowerUp(PowerUp powerUp)
        {
            if (IsHost)
            {
                if (NetManager.ShouldWritePackets == 1)
                {
                    // The creation packet is written before the power-up is registered locally.
                    // Dictionary.Add throws if the UID is already present.
                    powerUp.WriteCreationPacket(NetManager.Writer, true);
                }
                PowerUps.Add(powerUp);
                PowerUpsByID.Add(powerUp.UID, powerUp);
                DoPowerUpMediaLogic(powerUp);
                // The power-up is added to the list of each faction allowed to collect it, and
                // UpdatePowerUps only tests pickups against those lists.
                for (int i = 0; i < powerUp.EligibleFactions.Length; ++i)
                {
                    PowerUpsByFaction[powerUp.EligibleFactions[i]].Add(powerUp);
                }
            }
        }

        /// <summary>
        /// From the array of provided powerup types, picks one at random and creates a powerup of
        /// that type at the given position.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="eligibleFactions"></param>
        /// <param name="types"></param>
        public static void CreatePowerUp(Vector2 position, FactionType[] eligibleFactions, params PowerUpType[] types)
        {
            // Picks one type uniformly from the given types. A type with no case in the switch
            // leaves powerUp null, and it is passed to AddPowerUp as null.
            PowerUpType powerUpType = types[Rand.Next(types.Length)];

            PowerUp powerUp = null;

            switch (powerUpType)
            {
                case PowerUpType.DamageAmp:
                    powerUp = new PowerUpDamageAmp(position, eligibleFactions);
                    break;
                case PowerUpType.Mitigate:
                    powerUp = new PowerUpMitigate(position, eligibleFactions);
                    break;
                case PowerUpType.Haste:
                    powerUp = new PowerUpHaste(position, eligibleFactions);
                    break;
                case PowerUpType.Reload:
                    powerUp = new PowerUpReload(position, eligibleFactions);
                    break;
                case PowerUpType.Repair:
                    powerUp = new PowerUpRepair(position, eligibleFactions);
                    break;
                case PowerUpType.Plex:
                    powerUp = new PowerUpPlex(position, eligibleFactions);
                    break;
                case PowerUpType.Sage:
                    powerUp = new PowerUpSage(position, eligibleFactions);
                    break;
            }

            AddPowerUp(powerUp);
        }

        public static void CreateRandomPermanentPowerUp(Vector2 position, params FactionType[] eligibleFactions)
        {
            // Provided Rand.Next(n) returns 0..n-1, the cast yields enum value 1, 2 or 3.
            PowerUpType type = (PowerUpType)(Rand.Next(3) + 1);

            CreatePowerUp(position, eligibleFactions, type);
        }

        public static void CreateNonPlexPowerUp(Vector2 position, params FactionType[] eligibleFactions)
        {
            // Under the same assumption, this yields enum value 1 through 5.
            PowerUpType type = (PowerUpType)(Rand.Next(5) + 1);

            CreatePowerUp(position, eligibleFactions, type);
        }

        /// <summary>
        /// Registers a power-up received from the network. A UID that is already known is ignored,
        /// so repeated creation packets do not add it twice. Nothing is written back to the
        /// network.
        /// </summary>
        public static void AddRemotePowerUp(PowerUp powerUp)
        {
            if (PowerUpsByID.Keys.Contains(powerUp.UID))
            {
                return;
            }

            PowerUps.Add(powerUp);
            PowerUpsByID.Add(powerUp.UID, powerUp);
            DoPowerUpMediaLogic(powerUp);
            for (int i = 0; i < powerUp.EligibleFactions.Length; ++i)
            {
                PowerUpsByFaction[powerUp.EligibleFactions[i]].Add(powerUp);
            }
        }

        /// <summary>
        /// Attaches a temporary particle emitter that lasts for the power-up's lifetime, and starts
        /// a looping 3D sound when the local ship can collect it.
        /// </summary>
        private static void DoPowerUpMediaLogic(PowerUp powerUp)
        {
            powerUp.Emitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, powerUp.Lifetime,
                TempEmitterDataManager.PowerUp, Color.White, powerUp, 1, 1);

            // Scale, size and velocity multipliers all use MaxProjectileSpeed times the square
            // root of two.
            powerUp.Emitter.Emitter.ScaleMultiplier = MaxProjectileSpeed * MathUtil.SqrtTwo;
            powerUp.Emitter.Emitter.SizeMultiplier = MaxProjectileSpeed * MathUtil.SqrtTwo;
            powerUp.Emitter.Emitter.VelocityMultiplier = MaxProjectileSpeed * MathUtil.SqrtTwo;

            // The sound is tied to the local ship's faction, so power-ups other factions cannot
            // use stay silent here.
            if (powerUp.EligibleFactions.Contains(LocalShip.Faction.Type))
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, "powerUp", powerUp, 1f);
            }
        }

        /// <summary>
        /// Removes the power-up from the per-faction lists, the main list and the UID dictionary.
        /// The emitter and sound are not touched here.
        /// </summary>
        public static void RemovePowerUp(PowerUp powerUp)
        {
            for (int i = 0; i < powerUp.EligibleFactions.Length; ++i)
            {
                PowerUpsByFaction[powerUp.EligibleFactions[i]].Remove(powerUp);
            }
            PowerUps.Remove(powerUp);
            PowerUpsByID.Remove(powerUp.UID);
        }

        /// <summary>
        /// Updates every power-up against the local ship on all clients. After that, only the host
        /// tests pickups.
        /// </summary>
        public static void UpdatePowerUps()
        {
            // The loop runs from the end, which keeps it valid if an Update call removes its own
            // power-up.
            for (int i = PowerUps.Count - 1; i >= 0; --i)
            {
                PowerUps[i].Update(LocalShip);
            }

            if (!IsHost)
            {
                return;
            }

            List<Entity> entityList;

            List<PowerUp> pUpList;

            float distBuff;

            Vector2 dir;

            Entity entity;

            foreach (var fType in PowerUpsByFaction.Keys)
            {
                pUpList = PowerUpsByFaction[fType];

                // Entities must have a list for every faction key in PowerUpsByFaction.
                entityList = Entities[fType];

                for (int i = 0; i < entityList.Count; ++i)
                {
                    entity = entityList[i];

                    // Dead or unmanned entities cannot pick up power-ups.
                    if (entity.Live == 0 || !entity.IsManned())
                    {
                        continue;
                    }

                    // The loop runs backwards so that a DoEffect which removes the power-up does
                    // not shift the entries still to be tested.
                    for (int j = pUpList.Count - 1; j >= 0; --j)
                    {
                        dir.X = entity.Position2D.X - pUpList[j].Position.X;
                        dir.Y = entity.Position2D.Y - pUpList[j].Position.Y;

                        // The overlap test uses squared distances to avoid a square root. With a
                        // ship radius of 3 and PowerUp.Radius of 2 the threshold is 25, so an
                        // offset of (3, 4) counts as a pickup because the comparison is inclusive.
                        distBuff = entity.BoundingSphere.Radius + PowerUp.Radius;
                        distBuff *= distBuff;

                        if (dir.X * dir.X + dir.Y * dir.Y <= distBuff && !pUpList[j].IsInvalidRecipient(entity))
                        {
                            pUpList[j].DoEffect(entityList[i], true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a spawnpoint.  If the given factions array is null or length 0, then the spawnpoint
        /// will be added to all factions.
        /// </summary>
        /// <param name="spawnPoint"></param>
        /// <param name="factions"></param>
        /// <returns></returns>
        public static SpawnPoint AddSpawnPoint(SpawnPoint spawnPoint, params FactionType[] factions)
        {
            // An empty factions argument, including a call that passes none, falls back to all
            // playable factions.
            if (factions.Length == 0)
            {
                factions = FactionManager.PlayableFactions;
            }

            // The faction array is stored on the spawn point so RemoveSpawnPoint knows which lists
            // to remove it from.
            spawnPoint.Factions = factions;

            for (int i = 0; i < factions.Length; ++i)
            {
                SpawnPoints[factions[i]].Add(spawnPoint);
            }

            return spawnPoint;
        }

        /// <summary>
        /// Removes the spawn point from each faction list recorded in its Factions array. Lists
        /// that do not contain it are left unchanged.
        /// </summary>
        public static void RemoveSpawnPoint(SpawnPoint spawnPoint)
        {
            for (int i = 0; i < spawnPoint.Factions.Length; ++i)
            {
                if (SpawnPoints[spawnPoint.Factions[i]].Contains(spawnPoint))
                {
                    SpawnPoints[spawnPoint.Factions[i]].Remove(spawnPoint);
                }
            }
        }

        /// <summary>
        /// Sets the spawn location of, and returns the position of a spawnpoint that is nearest to
        /// the given entity's position.
        /// </summary>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        public static Vector3 GetNearestSpawnLocation(Entity relativeTo)
        {
            // Only spawn points of the entity's own faction are searched. Because the comparison
            // is strict, ties go to the earlier list entry.
            float lowestDistSqrd = float.MaxValue;

            float currentDistSqrd;

            List<SpawnPoint> lstSpawn = SpawnPoints[relativeTo.Faction.Type];

            SpawnPoint nearestLoc = null;

            for (int i = 0; i < lstSpawn.Count; ++i)
            {
                currentDistSqrd = lstSpawn[i].GetDistanceSquaredFromPoint(relativeTo.Position2D);

                if (currentDistSqrd < lowestDistSqrd)
                {
                    lowestDistSqrd = currentDistSqrd;
                    nearestLoc = lstSpawn[i];
                }
            }

            // When a spawn point is found, the entity is moved there and its spawn direction is
            // applied. With no spawn points, its current position is returned and nothing changes.
            if (nearestLoc != null)
            {
                Vector3 spawnPosition = nearestLoc.GetSpawnPosition(relativeTo);
                relativeTo.SimulationState.Position = spawnPosition;

                nearestLoc.SetSpawnDirection(relativeTo);

                return spawnPosition;
            }

            return relativeTo.SimulationState.Position;
        }

        /// <summary>
        /// Causes the given entity to set its heading towards the nearest non-stealth enemy.
        /// </summary>
        /// <param name="entity"></param>
        public static void SetHeadingToNearestNonStealthEnemy(Entity entity)
        {
            float lowestDistSqrd = float.MaxValue;

            float currentDistSqrd;

            List<Entity> eList;

            Entity enemyEntity;

            Entity nearestEnemyEntity = null;

            Vector2 dir = new Vector2();

            Vector2 nearestDir = new Vector2();

            // Searches every enemy faction for the closest enemy that is not stealthed, not the
            // entity itself or owned with it, alive, and of priority at least 0.01.
            for (int i = 0; i < entity.Faction.EnemyFactions.Length; ++i)
            {
                eList = Entities[entity.Faction.EnemyFactions[i]];

                for (int j = 0; j < eList.Count; ++j)
                {
                    enemyEntity = eList[j];

                    if (enemyEntity.InStealth != 0 || SameOrOwned(entity.UID, enemyEntity.UID) ||
                        enemyEntity.Live == 0 || enemyEntity.Priority < 0.01f)
                    {
                        continue;
                    }

                    // The distance is measured on the X/Z plane. Here the Y component of the 2D
                    // vector holds the 3D Z difference.
                    dir.X = enemyEntity.SimulationState.Position.X - entity.SimulationState.Position.X;
                    dir.Y = enemyEntity.SimulationState.Position.Z - entity.SimulationState.Position.Z;

                    currentDistSqrd = dir.X * dir.X + dir.Y * dir.Y;

                    if (currentDistSqrd < lowestDistSqrd)
                    {
                        lowestDistSqrd = currentDistSqrd;
                        nearestEnemyEntity = enemyEntity;
                        nearestDir.X = dir.X;
                        nearestDir.Y = dir.Y;
                    }
                }
            }

            if (nearestEnemyEntity != null)
            {
                // Epsilon keeps the division finite when the enemy sits exactly on the entity.
                float dist = (float)Math.Sqrt(lowestDistSqrd) + MathUtil.Epsilon;
                nearestDir.X /= dist;
                nearestDir.Y /= dist;

                // The Y component is negated for the rotation. For example, a normalized direction
                // of (0, 1) gives Atan2(-1, 0), which is -π/2.
                entity.SimulationState.Rotation = (float)Math.Atan2(-nearestDir.Y, nearestDir.X);
            }
        }
    }
}
