/*
 * Static gameplay helpers that read the shared entity, projectile and spawn tables and drive
 * one-off visual and audio effects. The queries walk the faction-keyed Entities lists or the EByID
 * map and pick a result by squared distance, perpendicular offset from a ray, owner chains or
 * wrap-around order; several reuse the shared FilteredEntities scratch list. The network helpers
 * keep ClientIDEntities and each entity's ClientID in step when ownership moves between clients.
 * The effect methods queue line, particle, sprite, after-image, post-process and sound requests on
 * other managers and return at once.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
#endregion

namespace CydeTia.Gameplay
{
    public static partial class ClientManager
    {
        #region Logic

        /// <summary>
        /// Advances every faction's spawn points and its spawn timer; SpawnTimers needs an entry
        /// for each faction key in SpawnPoints.
        /// </summary>
        private static void UpdateSpawnLogic()
        {
            foreach (FactionType f in SpawnPoints.Keys)
            {
                List<SpawnPoint> points = SpawnPoints[f];
                // Walks backwards so RemoveAt does not shift points that are still to be visited;
                // a point whose Update returns true is dropped.
                for (int j = points.Count - 1; j >= 0; j--)
                {
                    if (points[j].Update())
                        points.RemoveAt(j);
                }
                SpawnTimers[f].Update();
            }
        }

        /// <summary>
        /// True when both UIDs resolve to the same top-level owner. Each entity is followed through
        /// UIDofOwner until a UID of 0 is reached, so an entity and a drone it owns, or two drones
        /// of one ship, match.
        /// </summary>
        public static bool SameOrOwned(ushort uidA, ushort uidB)
        {
            if (uidA == uidB)
                return true;

            Entity owner;
            Entity entity;
            entity = EByID[uidA];
            owner = EByID[uidB];

            // Each owner link must be present in EByID and the chain must end at 0, or this loop
            // does not finish.
            while (entity.UIDofOwner != 0)
            {
                entity = EByID[entity.UIDofOwner];
            }

            while (owner.UIDofOwner != 0)
            {
                owner = EByID[owner.UIDofOwner];
            }

            return entity.UID == owner.UID;
        }

        /// <summary>
        /// Picks the live, manned entity of the given factions that sits closest to the ray from
        /// position along direction, skipping uidToIgnore, and returns null when none qualifies.
        /// </summary>
        public static Entity GetMannedEntityOfFactionNearestToDirectionFromPosition(Vector2 position, Vector2 direction, ushort uidToIgnore, params FactionType[] factions)
        {
            float minAngle = float.MaxValue;
            List<Entity> es;
            Entity closestEntity = null;
            Entity entity = null;
            Vector2 toEntity = new Vector2();
            for (int i = 0; i < factions.Length; i++)
            {
                es = Entities[factions[i]];
                for (int j = 0; j < es.Count; j++)
                {
                    entity = es[j];
                    if (entity.Live != 0 &&
                        entity.IsManned() &&
                        uidToIgnore != entity.UID)
                    {
                        toEntity.X = entity.Position2D.X - position.X;
                        toEntity.Y = entity.Position2D.Y - position.Y;

                        float dot = toEntity.X * direction.X + toEntity.Y * direction.Y;

                        // A negative dot product means the entity is behind position; a dot of
                        // zero, exactly sideways, is still accepted.
                        if (!(dot < 0))
                        {
                            // The magnitude of the 2D cross product is the perpendicular distance
                            // to the ray's line times the length of direction, so it ranks
                            // nearness to the line rather than a true angle. With direction (1,0),
                            // an entity at offset (10,2) scores 2 and beats one at (3,3), which
                            // scores 3.
                            float cross = Math.Abs(toEntity.X * direction.Y - toEntity.Y * direction.X);

                            if (cross < minAngle)
                            {
                                minAngle = cross;
                                closestEntity = entity;
                            }
                        }
                    }
                }
            }

            return closestEntity;
        }

        /// <summary>
        /// Cycles to the next live, manned entity of one faction after uid, wrapping from the last
        /// to the first; Spectator searches all playable factions instead.
        /// </summary>
        public static Entity GetNextMannedEntityOfFaction(ushort uid, FactionType faction)
        {
            if (faction == FactionType.Spectator)
                return GetNextMannedEntity(uid);

            List<Entity> entities = Entities[faction];
            // Fallback result when no entity qualifies: the entity for uid, or null when uid is 0.
            Entity curEntity = (uid != 0) ? EByID[uid] : null;
            FilteredEntities.Clear();

            int uidIndex = 0;
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].Live == 1 &&
                    entities[i].IsManned())
                {
                    // If uid is 0 or not among the filtered entities, uidIndex stays 0, so the
                    // pick becomes the second entry, or the only one when there is just one.
                    if (entities[i].UID == uid)
                        uidIndex = FilteredEntities.Count;

                    FilteredEntities.Add(entities[i]);
                }
            }

            if (FilteredEntities.Count > 0)
            {
                uidIndex += 1;
                // Wraps past the end: with entries [A, B, C] and uid at C, index 2 + 1 = 3 becomes
                // 0, giving A.
                uidIndex %= FilteredEntities.Count;
                curEntity = FilteredEntities[uidIndex];
            }

            // FilteredEntities is shared scratch space, so it is left empty again before
            // returning.
            FilteredEntities.Clear();
            return curEntity;
        }

        /// <summary>
        /// Same cycling as GetNextMannedEntityOfFaction, but the candidate list runs through every
        /// playable faction in FactionManager.PlayableFactions order, so stepping past the last
        /// entity of one faction reaches the first of the next.
        /// </summary>
        public static Entity GetNextMannedEntity(ushort uid)
        {
            Entity curEntity = (uid != 0) ? EByID[uid] : null;
            FilteredEntities.Clear();
            int uidIndex = 0;

            foreach (FactionType f in FactionManager.PlayableFactions)
            {
                List<Entity> entities = Entities[f];
                for (int i = 0; i < entities.Count; i++)
                {
                    if (entities[i].Live == 1 &&
                        entities[i].IsManned())
                    {
                        if (entities[i].UID == uid)
                            uidIndex = FilteredEntities.Count;

                        FilteredEntities.Add(entities[i]);
                    }
                }
            }

            if (FilteredEntities.Count > 0)
            {
                uidIndex += 1;
                uidIndex %= FilteredEntities.Count;
                curEntity = FilteredEntities[uidIndex];
            }

            FilteredEntities.Clear();
            return curEntity;
        }

        /// <summary>
        /// Returns the entity nearest to pos among those not pending removal that validEntity
        /// accepts, or null when none does. Squared lengths are compared, which keeps the same
        /// ordering without a square root.
        /// </summary>
        public static Entity GetNearestEntity(Vector2 pos, InstanceBool<Entity> validEntity)
        {
            Entity entity;
            Entity closestEntity = null;
            Vector2 diff = new Vector2();
            float minDist = float.MaxValue;

            foreach (ushort id in EByID.Keys)
            {
                entity = EByID[id];
                if (!entity.IsPendingRemoval() &&
                    validEntity(entity))
                {
                    diff.X = pos.X - entity.Position2D.X;
                    diff.Y = pos.Y - entity.Position2D.Y;

                    float sqrLength = diff.X * diff.X + diff.Y * diff.Y;

                    if (sqrLength < minDist)
                    {
                        minDist = sqrLength;
                        closestEntity = entity;
                    }
                }
            }

            return closestEntity;
        }

        /// <summary>
        /// Nearest live, manned entity whose bounding sphere reaches within radius of pos, or null.
        /// </summary>
        public static Entity GetNearestLiveMannedEntity(Vector2 pos, float radius = float.MaxValue)
        {
            Entity entity;
            Entity closestEntity = null;
            Vector2 diff = new Vector2();
            float minDist = float.MaxValue;
            float sqrLength, sqrRadius;

            foreach (ushort id in EByID.Keys)
            {
                entity = EByID[id];
                if (entity.Live == 1 &&
                    entity.IsManned())
                {
                    // The search radius grows by the entity's own bounding radius before squaring.
                    // Radius 100 and bounding radius 20 give 14400, so an entity 110 away (12100)
                    // is accepted. With the default float.MaxValue the square overflows to
                    // infinity and every candidate passes.
                    sqrRadius = radius + entity.BoundingSphere.Radius;
                    sqrRadius *= sqrRadius;

                    diff.X = pos.X - entity.Position2D.X;
                    diff.Y = pos.Y - entity.Position2D.Y;

                    sqrLength = diff.X * diff.X + diff.Y * diff.Y;

                    if (sqrLength < sqrRadius &&
                        sqrLength < minDist)
                    {
                        minDist = sqrLength;
                        closestEntity = entity;
                    }
                }
            }

            return closestEntity;
        }

        /// <summary>
        /// Fills the caller's list with every entity in the commander's friendly factions that
        /// CanBeCommandedBy accepts; the list is cleared first, so it can be reused between calls.
        /// </summary>
        public static void GetCommandableEntities(List<Entity> output, Entity commander)
        {
            output.Clear();

            List<Entity> entities;
            Entity e;

            foreach (FactionType f in commander.Faction.FriendlyFactions)
            {
                entities = Entities[f];

                for (int j = 0; j < entities.Count; j++)
                {
                    e = entities[j];

                    if (e.CanBeCommandedBy(commander))
                        output.Add(e);
                }
            }
        }

        #endregion

        #region Other

        /// <summary>
        /// Blocks until the audio thread finishes, then until the particle creation thread
        /// finishes.
        /// </summary>
        public static void WaitForRunningThreads()
        {
            AudioManager.WaitForThreadToFinish();
            ParticleCreator.WaitForThreadToFinish();
        }

        /// <summary>
        /// Unlocks and owns all hulls and equipment, unlocks every campaign mission and unlocks all
        /// pilot content.
        /// </summary>
        public static void UnlockAll()
        {
            HullManager.UnlockAndOwnAll();
            EquipmentManager.UnlockAndOwnAll();
            MissionManager.UnlockAllCampaignMissions();
            Pilot.UnlockAll();
        }

        /// <summary>
        /// With Conditional("DEBUG") the compiler drops calls to this method from builds without
        /// DEBUG. It prints buffer counts for the particle, line, 3D sprite and vertex-stream
        /// batches.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowStatus(string calledBy = "N/A")
        {
            ParticleBatch.CBuffer.ShowCounts("Particles");
            LineBatch.CBuffer.ShowCounts("Lines");
            Sprite3DBatch.CBuffer.ShowCounts("Sprites");
            VStreamBatch.CBuffer.ShowCounts("Streams");
        }

        /// <summary>
        /// Calls are compiled in only when XBOX is defined; elsewhere no forced collection takes
        /// place.
        /// </summary>
        [System.Diagnostics.Conditional("XBOX")]
        public static void XboxGC()
        {
            GC.Collect();
        }

        /// <summary>
        /// Load weight of one client: the NetworkBalanceWeight of its entities that are not pending
        /// removal, plus the room's player count when this client is the host. Entities weighing
        /// 1.5 and 2 on a host with 3 players give 6.5. ClientIDEntities must hold an entry for id.
        /// </summary>
        public static float GetNetworkBalanceWeightOfClient(int id)
        {
            List<Entity> entities = ClientIDEntities[id];
            float weight = 0;

            for (int i = 0; i < entities.Count; i++)
            {
                if (!entities[i].IsPendingRemoval())
                    weight += entities[i].NetworkBalanceWeight;
            }

            if (NetManager.Room != null &&
                id == NetManager.HostID)
            {
                weight += NetManager.Room.PlayerCount;
            }

            return weight;
        }

        /// <summary>
        /// Moves an entity's network ownership to clientId. The per-client lists change first and
        /// then ClientID, so the entity is listed under exactly one client; clientId must already
        /// have a list.
        /// </summary>
        public static void TransferEntityToClient(ushort uid, int clientId)
        {
            Entity entity = EByID[uid];

            if (ClientIDEntities.ContainsKey(entity.ClientID))
                ClientIDEntities[entity.ClientID].Remove(entity);
            ClientIDEntities[clientId].Add(entity);

            entity.ClientID = clientId;

            // A newly local entity has its ShouldSkipReadingNextUpdatePacket counter raised and
            // runs its transfer logic.
            if (clientId == LocalClientID)
            {
                entity.ShouldSkipReadingNextUpdatePacket++;
                entity.DoNetworkTransferLogic();
            }
            else
            {
                // A newly remote entity has its display and previous states set to the current
                // simulation state and IsLocal cleared.
                entity.DisplayState = entity.SimulationState;
                entity.PreviousState = entity.SimulationState;
                entity.IsLocal = 0;
            }
        }

        /// <summary>
        /// Returns the networking IDs to a single-player state: this client is the host and both
        /// IDs are 0.
        /// </summary>
        public static void ResetIDs()
        {
            IsHost = true;
            LocalClientID = 0;
            NetManager.HostID = 0;
        }

        public static string GetPlayerHullLegacy()
        {
            return LocalShip.Hull.GetLegacy();
        }

        /// <summary>
        /// Draws an anchor jump from the entity's position to Position2D + direction * length; a
        /// non-unit direction scales that reach. Three lines of rising width run along the ray,
        /// bursts fire along it and at the origin, and a trail of after-images follows. The camera
        /// flash and the sound are skipped when doSoundAndPostPro is false.
        /// </summary>
        public static void PlayAnchorJump(Entity e, Vector2 direction, float length = 25000, bool doSoundAndPostPro = true)
        {
            float time = 3f;

            float x;
            int b;
            float ang;
            float scale;
            {
                x = time * 3f;
                // Line widths are multiples of the entity's bounding radius (0.75, 1.5 and 6), and
                // x sets their durations from time.
                LineBatch.AddDirLine(e.Position2D, direction, length, e.BoundingSphere.Radius * 0.75f, 0f, e.Faction.BrightTint, LineDataManager.Electrical, 1f, 1f, x, true);

                x = time * 3f;
                LineBatch.AddDirLine(e.Position2D, direction, length, e.BoundingSphere.Radius * 1.5f, 0f, e.Faction.BrightTint, LineDataManager.Zap, 1f, 1f, x, true);

                x = time * 5f;
                LineBatch.AddDirLine(e.Position2D, direction, length, e.BoundingSphere.Radius * 6f, 0f, new Color(255, 255, 255, 20), LineDataManager.SageWaveDistort, 2f, 2f, 0, x, true);

                ParticleCreator.Burst(
                    e.Position2D, direction * length,
                    BurstDataManager.L_RostrumRectCollision, e.Faction.BrightTint,
                    e.BoundingSphere.Radius * 0.225f, time * 2f, 1, 12f);

                ParticleCreator.Burst(
                    e.Position2D, Vector2.Zero,
                    BurstDataManager.E_StealthFieldRing, Color.White,
                    e.BoundingSphere.Radius * 12, time, 0, 1f);

                ParticleCreator.Burst(
                    e.Position2D, Vector2.Zero,
                    BurstDataManager.E_DistortSphere, Color.White,
                    e.BoundingSphere.Radius * 1.5f, time, 0, 1.5f);

                b = 64;
                ang = MathUtil.GetRotationFromDirection(direction);
                scale = time;
                // Places 64 after-images at the fraction (i/64)^9 of the jump, so they bunch at
                // the start: i = 32 gives about 0.002 of the length and i = 63 about 0.87. ang
                // turns each one to face the jump direction.
                for (int i = 0; i < b; i++)
                {
                    TransperencyAndDistortionManager.Instance.AddAfterImage(e.GetGameModel(), e.DisplayState.Position + MathUtil.ToV3(direction * length * (float)Math.Pow((float)i / (float)b, 9)), new Vector3(0, ang, 0), Vector3.Zero, scale, 1f, false, 1f);
                }
            }

            if (!doSoundAndPostPro)
                return;
            {
                // Uses the point on the jump segment nearest the camera, so a jump passing close
                // by flashes even when it starts far away.
                Vector2 flashPos = MathUtil.FindPointOnLineSegmentClosestToPoint(e.Position2D, e.Position2D + direction * length, CameraManager.ActiveCamera.GetPosition2D());
                float dist = (flashPos - CameraManager.ActiveCamera.GetPosition2D()).Length();
                float spotMaxRad = 1000;

                if (dist < spotMaxRad)
                {
                    // Power falls off linearly to zero at 1000 units and is capped at 0.75: a
                    // distance of 400 gives (1 - 0.4) * 0.75 = 0.45. The flash is tied to a node
                    // placed at that point.
                    float flashPower = 1.0f - (dist / spotMaxRad);
                    flashPower *= 0.75f;

                    PostProcessManager.PlayLargeExplosionFlash(AddIANode(flashPos, Vector2.Zero, Vector2.Zero, 1f, 16f), flashPower);
                }

                AudioManager.PlaySoundOnRay(SBType.Ability, "anchorDrive", e.Position2D, e.Position2D + direction * length, 2f);
            }
        }

        /// <summary>
        /// Runs logic on each attached model that valid accepts, first through the additive list
        /// and then the alpha list.
        /// </summary>
        public static void EffectAttachedModels(InstanceBool<AttachedModel> valid, InstanceMethod<AttachedModel> logic)
        {
            for (int i = 0; i < AttachedModelsAdditive.Count; i++)
            {
                if (valid(AttachedModelsAdditive[i]))
                    logic(AttachedModelsAdditive[i]);
            }

            for (int i = 0; i < AttachedModelsAlpha.Count; i++)
            {
                if (valid(AttachedModelsAlpha[i]))
                    logic(AttachedModelsAlpha[i]);
            }
        }

        /// <summary>
        /// Rainbow aura around an animated object. Six expanding rings, 16 attached sparkle
        /// emitters that last for duration, four lens streaks, a ping sound and a full-power flash
        /// are queued, with the colours picked at random across the full hue range.
        /// </summary>
        public static void PlayGoRainbowMedia(IAnimated e, float duration = float.MaxValue)
        {
            float rings = 6f;
            for (int i = 0; i < rings; i++)
            {
                // Ring i has a radius of object radius * lerp(0.5, 1.5, i/6) * 1.5, so the six
                // range from 0.75 to 2.0 times the radius.
                ParticleCreator.Burst(e.GetPosition2D(), Vector2.Zero, BurstDataManager.A_SageBreak, DrawUtil.GetRandomColor(0f, 360f, 0.3f, 0.4f, 1f, 1f), e.GetRadius() * MathHelper.Lerp(0.5f, 1.5f, i / rings) * 1.5f, 3f, 1, 2f / rings);
            }

            AudioManager.PlaySmartSound3D(SBType.Ability, "periliumPing", e, 1f);

            int count2 = 16;
            for (int i = 0; i < count2; i++)
            {
                TempEmitter emitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, duration, TempEmitterDataManager.SageSurgeDoubleScale, DrawUtil.GetRandomColor(0f, 360f, 0.3f, 0.4f, 1f, 1f), e, e.GetRadius() * MathHelper.Lerp(0.3333f, 1f, Rand.NextFloat()), count2 * 0.5f);
                // Each sparkle emitter's particle lifetime is tripled after creation.
                emitter.Emitter.LifetimeMultiplier *= 3f;
            }

            float count3 = 4;
            for (int i = 0; i < count3; i++)
            {
                // Streak lengths are 3, 4.67, 6.33 and 8. The random spin is divided by length, so
                // longer streaks turn more slowly.
                float length = MathHelper.Lerp(3f, 8f, i / (count3 - 1));
                AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, DrawUtil.GetRandomColor(0f, 360f, 0.3f, 0.4f, 1f, 1f), 110, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 0.2f, float.MaxValue, length, length, 0, 0, 0, MathHelper.TwoPi * Rand.NextFloat(), MathUtil.LerpExtrema(-1 / 4f, 1 / 4f, Rand.NextFloat(), 9) / length, e, 0);
            }

            PostProcessManager.PlayLargeExplosionFlash(e, 1);
        }

        /// <summary>
        /// Large death effect: six colour rings, 36 bursts of lightning spokes, a full flash, a
        /// change to the game time multiplier and a long explosion sound. rMin and rMax set the hue
        /// range passed to GetRandomColor.
        /// </summary>
        public static void PlayValkarosDeath(Entity e)
        {
            float rings = 6f;
            float rMin = 0f, rMax = MaxProjectileSpeed;
            float rFillMin = 0.3f, rFillMax = 0.75f;
            float ringDuration = 8;

            for (int i = 0; i < rings; i++)
            {
                ParticleCreator.Burst(e.Position2D, Vector2.Zero, BurstDataManager.A_SageBreak, DrawUtil.GetRandomColor(rMin, rMax, rFillMin, rFillMax, 1f, 1f), e.BoundingSphere.Radius * MathHelper.Lerp(0.5f, 1.5f, i / rings) * 0.3f, ringDuration, 1, 8f / rings);
            }
            AudioManager.PlaySmartSound3D(SBType.Ability, "periliumPing", e, 1f);

            int lightningLines = 36;
            // Shared centre node, alive for ringDuration; every spoke's lines start here.
            IAnimated flashCenter = AddIANode(e.Position2D, Vector2.Zero, Vector2.Zero, 1, ringDuration);

            for (int i = 0; i < lightningLines; i++)
            {
                float l1length = MathHelper.Lerp(6f, 14f, Rand.NextFloat());
                Color color = DrawUtil.GetRandomColor(rMin, rMax, rFillMin, rFillMax, 1f, 1f);
                float dur2 = MathHelper.Lerp(ringDuration * 0.5f, ringDuration, Rand.NextFloat());
                Vector2 r = MathUtil.GetRandomUnitVector2(Rand);
                // Each spoke ends at its own node, which leaves the centre in a random direction
                // at a speed of 5 to 10.
                IAnimated flashDir = AddIANode(e.Position2D, r * MathHelper.Lerp(5f, 10f, Rand.NextFloat()), Vector2.Zero, 1, ringDuration);
                // Three lines share the spoke's colour and random duration (4 to 8 seconds):
                // electrical at 0.6666, zap at 1.15 and pulse at 1 of l1length.
                LineBatch.AddAttachedLine(flashCenter, flashDir, l1length * 0.6666f, dur2, color, LineDataManager.Electrical, 1 * MathHelper.Lerp(0.75f, 1.25f, Rand.NextFloat()), MathHelper.Lerp(0.75f, 1.25f, Rand.NextFloat()), 1, true, 0f);
                LineBatch.AddAttachedLine(flashCenter, flashDir, l1length * 1.15f, dur2, color, LineDataManager.Zap, 1.5f * MathHelper.Lerp(0.75f, 1.25f, Rand.NextFloat()), 2f * MathHelper.Lerp(0.75f, 1.25f, Rand.NextFloat()), 1, true, 0f);
                LineBatch.AddAttachedLine(flashCenter, flashDir, l1length, dur2, color, LineDataManager.Pulse, 1.5f * MathHelper.Lerp(0.75f, 1.25f, Rand.NextFloat()), 2f * MathHelper.Lerp(0.75f, 1.25f, Rand.NextFloat()), 1, true, 0f);
            }

            PostProcessManager.PlayLargeExplosionFlash(e, 1);
            GameTimeMultiplier.AddDelta(new PD_Spline(0f, -0.5f, 0.1f, 5f, 3f));
            AudioManager.PlaySound3D(SBType.Explosion, "explosionMegaLongPart2", e.Position2D, float.MaxValue);
        }

        /// <summary>
        /// Black bubble of the given radius growing around the entity over time, topped by a bright
        /// blue additive ring. Every sprite is attached to one node created with that radius and
        /// lifetime.
        /// </summary>
        public static void PlayInfraBubble(Entity e, float radius, float time)
        {
            float intervals = 10f;
            // Ten steps over a quarter turn give increments of pi/20.
            float inc = MathHelper.PiOver2 / intervals;
            float ang = 0;

            IAnimated flashDir = AddIANode(e.Position2D, Vector2.Zero, Vector2.Zero, radius, time);

            for (float i = 0; i < intervals; i++)
            {
                // Circles offset by ±sin(ang) and scaled by cos(ang) trace points on a unit
                // circle, so the pairs stack as slices of a sphere.
                float x = (float)Math.Sin(ang);
                float y = (float)Math.Cos(ang);

                // The fade-in time grows with the square root of progress: i = 0 gives 0 and i = 4
                // gives about 0.63 * time.
                float dur = (float)Math.Pow(i / intervals, 0.50) * time;

                AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Alpha, Color.Black, 255, ref TDManager.ScaleAlphaRotationZero, dur, ref TDManager.AlphaRotationZero, 0, time, y, y, 0, 0, x, 0, 0, flashDir, 0);
                AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Alpha, Color.Black, 255, ref TDManager.ScaleAlphaRotationZero, dur, ref TDManager.AlphaRotationZero, 0, time, y, y, 0, 0, -x, 0, 0, flashDir, 0);
                ang += inc;
            }

            AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, DrawUtil.BrightCIRBlue, 255, ref TDManager.ScaleAlphaRotationZero, time, ref TDManager.AlphaRotationZero, 0, time, 1, 1, 0, 0, 0, 0, 0, flashDir, 0);
        }

        #endregion

        #region Map

        /// <summary>
        /// Removes the current mission's boundary: each of the four edges in camera view plays a
        /// sound and two particle streams, every boundary-red line is deactivated, the mission
        /// boundary is replaced and the game time multiplier gets a delta.
        /// </summary>
        public static void ShatterBoundaries()
        {
            RectangleF boundaries = MissionManager.CurrentMission.Boundaries;

            // Holds the four rectangle edges as consecutive start and end pairs, so the loop steps
            // by two.
            Vector2[] points = new[] { boundaries.TopLeft, boundaries.TopRight, boundaries.TopRight, boundaries.BottomRight, boundaries.BottomRight, boundaries.BottomLeft, boundaries.BottomLeft, boundaries.TopLeft };

            int thickness = 4;
            int count = 4;
            float streamLength = 0.0005f;
            float velocity = streamLength;

            for (int i = 0; i < points.Length; i += 2)
            {
                if (MathUtil.LineInCamera(points[i], points[i + 1], CameraManager.ActiveCamera))
                {
                    Vector2 dir = points[i + 1] - points[i];

                    AudioManager.PlaySoundOnRay(SBType.Ability, "periliumPing", points[i], points[i + 1], 1f);
                    // dir is the whole edge vector, and the burst scale is its length times
                    // 0.0005, so longer edges give longer streams.
                    ParticleCreator.Burst(points[i], dir, BurstDataManager.L_RostrumRectCollision, DrawUtil.BoundaryRed, thickness * 2f, count, 1, dir.Length() * streamLength);
                    ParticleCreator.Burst(points[i], dir, BurstDataManager.L_RostrumKillLaser, DrawUtil.BoundaryRed, thickness * 2.5f, count * 0.75f, 1, dir.Length() * velocity);
                }
            }

            // Finds lines by tint alone, so any line drawn in BoundaryRed is deactivated as well.
            List<Line> lines = LineBatch.GetLines(l => l.Vertex.Tint == DrawUtil.BoundaryRed);
            for (int i = 0; i < lines.Count; i++)
                lines[i].Deactivate();

            // Built from 1e8f values, so the mission's boundary checks afterwards use this
            // rectangle.
            MissionManager.CurrentMission.Boundaries = new RectangleF(1e8f, 1e8f);

            GameTimeMultiplier.AddDelta(new PD_Spline(0f, -0.5f, 0.1f, 1f, 1f));
        }

        #endregion

        #region Collections

        /// <summary>
        /// Returns a new list of every entity in EByID that valid accepts; unlike
        /// GetCommandableEntities it allocates on each call.
        /// </summary>
        public static List<Entity> GetEntities(InstanceBool<Entity> valid)
        {
            List<Entity> items = new List<Entity>();
            foreach (ushort uid in EByID.Keys)
            {
                if (valid(EByID[uid]))
                    items.Add(EByID[uid]);
            }

            return items;
        }

        /// <summary>
        /// Removes each active projectile, in every faction, whose OwnerUID matches owner.
        /// </summary>
        public static void RemoveAllProjectilesOwnedBy(ushort owner)
        {
            LinkedList<Projectile> pList;
            LinkedListNode<Projectile> next;
            Projectile projectile;

            foreach (FactionType f in ActiveProjectiles.Keys)
            {
                pList = ActiveProjectiles[f];
                for (LinkedListNode<Projectile> current = pList.First;
                    current != null;
                    current = next)
                {
                    projectile = current.Value;
                    // Taken before RemoveProjectile runs, so the walk can go on even if the
                    // current node is unlinked, which clears its Next.
                    next = current.Next;

                    if (projectile.OwnerUID == owner)
                        RemoveProjectile(f, projectile);
                }
            }
        }

        /// <summary>
        /// Removes every entity listed in the owner's ActiveEntityUIDs; the owner must be present
        /// in EByID.
        /// </summary>
        public static void RemoveAllEntitiesOwnedBy(ushort owner)
        {
            Entity owningEntity = EByID[owner];

            // Runs backwards in case RemoveEntity shrinks this list. The ContainsKey check skips
            // UIDs that no longer map to an entity.
            for (int i = owningEntity.ActiveEntityUIDs.Count - 1; i >= 0; i--)
            {
                ushort uid = owningEntity.ActiveEntityUIDs[i];

                if (EByID.ContainsKey(uid))
                    RemoveEntity(uid, true);
            }
        }

        /// <summary>
        /// Rate limiter keyed by name: returns true at most once per interval of game time. The
        /// first call seeds float.MinValue, so it always passes. With interval 2 and a last pass at
        /// 10, a call at 11.5 returns false and one at 12 returns true and stores 12.
        /// </summary>
        public static bool Signal(string name, float interval)
        {
            if (!Signals.ContainsKey(name))
                Signals.Add(name, float.MinValue);

            bool result = TotalGameTimeSeconds - Signals[name] >= interval;
            if (result)
                Signals[name] = TotalGameTimeSeconds;
            return result;
        }

        #endregion

        /// <summary>
        /// DEBUG-only check that throws ArgumentException carrying message when f is NaN; calls
        /// vanish from other builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void CheckNaN(float f, string message = "")
        {
            if (float.IsNaN(f))
                throw new ArgumentException(message);
        }

        /// <summary>
        /// Same DEBUG-only check across several values, throwing at the first NaN found.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void CheckNaN(string message, params float[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (float.IsNaN(values[i]))
                    throw new ArgumentException(message);
            }
        }
    }
}
