/*
 * Advances the shared per-frame timing state and drives one full simulation step of the client's
 * game world, then creates and recycles the short-lived objects that step updates: projectiles, IA
 * nodes, animated sprites, after-image generators, AI decoys and attached models. FrameStartUpdate
 * must run first in a frame, since every later update reads the elapsed times and time-smoothed
 * ease factors it stores in static fields. FrameEndUpdate then walks entities, fields, projectiles
 * and the other collections in a fixed order. Most collections are updated in place and drop an
 * item when its Update reports it is finished. Attached models go back to a queue for reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using CydeTia.Audio;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Factions;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.AfterImage;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Interfaces;
using CydeTia.Util;
#region Steam Namespaces
using CommunityExpressNS;
#endregion

namespace CydeTia.Gameplay
{
    public static partial class ClientManager
    {
        #region Global State Update Methods

        /// <summary>
        /// Should be called at the beginning of an update, when new time stamp information is known.
        /// </summary>
        public static void FrameStartUpdate(GameTime gameTime)
        {
            // All derived timing below comes from this frame's ElapsedGameTime, so it must be
            // stored before any other update of the frame reads these fields.
            GameTime = gameTime;
            GameTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The scaled times include GameTimeMultiplier, so slowing game time slows simulation.
            // GameTimeSeconds and TotalGameTimeSeconds keep the real, unscaled time.
            ElapsedGameTimeSeconds = ((float)gameTime.ElapsedGameTime.TotalSeconds) * ((float)GameTimeMultiplier);
            ElapsedGameTimeMilliseconds = ((float)gameTime.ElapsedGameTime.TotalMilliseconds) * ((float)GameTimeMultiplier);
            TotalElapsedGameTimeSeconds += ElapsedGameTimeSeconds;
            TotalGameTimeSeconds += ((float)gameTime.ElapsedGameTime.TotalSeconds);

            // TimeSmoothMultiplier counts how many reference frames this update covers. For
            // example, with RefreshRate 60, a 1/30 s frame and multiplier 1, it is 2.
            TimeSmoothMultiplier = ElapsedGameTimeSeconds * RefreshRate;
            // Clamped to Epsilon so a zero-length or fully slowed frame does not divide by zero.
            TimeSmoothReciprocal = 1f / Math.Max(MathUtil.Epsilon, TimeSmoothMultiplier);

            // TS is the unscaled counterpart of TimeSmoothMultiplier, built from real seconds
            // rather than game-time seconds.
            TS = GameTimeSeconds * RefreshRate;

            // Each ease below turns a fixed per-reference-frame stiffness into one adjusted for
            // this frame's TimeSmoothMultiplier, so easing speed does not depend on frame rate.
            EngineRatioEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.1f, TimeSmoothMultiplier);
            AfterburnerRatioEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.05f, TimeSmoothMultiplier);
            SpacebrakeRatioEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.075f, TimeSmoothMultiplier);
            VelocityEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                VelocityEase, TimeSmoothMultiplier);
            ProjectileCorrectionEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.02f, TimeSmoothMultiplier);
            EntityCorrectionEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.125f, TimeSmoothMultiplier);
            EntityCorrectionEaseStiffTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.2f, TimeSmoothMultiplier);
            CollisionRadiusEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.0375f, TimeSmoothMultiplier);
            EntityAlphaEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.02f, TimeSmoothMultiplier);
            WaypointOffsetEaseTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(
                0.001f, TimeSmoothMultiplier);

            ShieldAlphaTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(0.0275f, TimeSmoothMultiplier);
            // Friction goes through its own helper rather than the ease-stiffness one used for the
            // shield alpha and direction.
            ShieldFrictionTS = MathUtil.FrictionSubjectToTimeSmooth(0.975f, TimeSmoothMultiplier);
            ShieldDirTS = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(0.015f, TimeSmoothMultiplier);

            // A nominal 1/60 s frame scaled by GameTimeMultiplier, not the measured frame time.
            AverageFrameTimeInSecondsGTM = (1f / 60f) * (float)GameTimeMultiplier;

            // The boundary spring constant scales linearly with the frame's time-smooth
            // multiplier.
            BoundarySpringConstantTS = BoundarySpringConstant * TimeSmoothMultiplier;

            // Steam callbacks are pumped once per frame. Any exception they throw is swallowed, so
            // a Steam failure never interrupts the game update.
            if (SteamEnabled)
            {
                try
                {
                    CommunityExpress.Instance.RunCallbacks();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Should be called at the end of an update, after all updateable objects have been added/updated.
        /// </summary>
        public static void FrameEndUpdate()
        {
            // Faction keys are visited by casting 0..Count-1 to FactionType, so this relies on the
            // dictionary's keys being those consecutive byte values.
            for (int i = 0; i < Entities.Keys.Count; i++)
            {
                List<Entity> entities = Entities[(FactionType)((byte)i)];
                // Iterating from the end keeps remaining indices valid if an entity's Update
                // removes it from its list.
                for (int j = entities.Count - 1; j >= 0; j--)
                    entities[j].Update();
            }

            // Entities update before power-ups, fields, projectiles and the rest. Projectile
            // collisions run after projectiles and obstacles have moved, and buffs update last.
            UpdatePowerUps();

            #region Update Fields
            // The next node is read before a finished field is removed, because LinkedList.Remove
            // detaches the node and clears its Next link.
            System.Collections.Generic.LinkedListNode<Field> field = ActiveFields.First;
            while (field != null)
            {
                var nextField = field.Next;
                if (field.Value.Update() == 0)
                    ActiveFields.Remove(field);
                field = nextField;
            }
            #endregion

            UpdateProjectiles();
            UpdateIANodes();
            UpdateAnimatedSprites();
            UpdateAttachedModels();

            // A generator whose Update returns 0 is finished and is dropped. Walking backward
            // keeps RemoveAt from skipping an element.
            for (int i = AfterImageGenerators.Count - 1; i >= 0; i--)
                if (AfterImageGenerators[i].Update() == 0)
                    AfterImageGenerators.RemoveAt(i);

            UpdateObstacles();
            UpdatePaths();
            CheckProjectileCollisions();
            UpdateStealthLogic();
            UpdateAIDecoyLogic();
            UpdateSpawnLogic();
            DoBoundaryUpdate();
            UpdateSpecialCases();
            UpdateDelayedFunctions();

            BuffManager.Update();
        }

        #region Projectiles
        /// <summary>
        /// Each projectile is advanced by TimeSmoothMultiplier, and one whose Update returns 0 is
        /// removed from every projectile list.
        /// </summary>
        static void UpdateProjectiles()
        {
            #region Update Projectiles
            foreach (FactionType faction in ActiveProjectiles.Keys)
            {
                var projList = ActiveProjectiles[faction];
                System.Collections.Generic.LinkedListNode<Projectile> projectile = projList.First;
                while (projectile != null)
                {
                    Projectile p = projectile.Value;
                    // The successor is taken before RemoveProjectile can unlink the current node.
                    var nextP = projectile.Next;
                    if (p.Update(TimeSmoothMultiplier, false) == 0)
                        RemoveProjectile(faction, p);
                    projectile = nextP;
                }
            }
            #endregion
        }

        /// <summary>
        /// Undoes what AddProjectile registers: spatial partitions, the faction list and the
        /// blend-mode lists. Removing from a list that never held the projectile does nothing.
        /// </summary>
        public static void RemoveProjectile(FactionType faction, Projectile p)
        {
            p.RemoveFromPartitions();
            ActiveProjectiles[faction].Remove(p);
            // A stealth projectile may sit in both its blend list and DistortionProjectiles, so
            // all three lists are cleared. AddProjectile never puts it in DistortionProjectiles
            // twice, so one Remove is enough.
            AdditiveProjectiles.Remove(p);
            AlphaProjectiles.Remove(p);
            DistortionProjectiles.Remove(p);
        }
        #endregion

        #region IANodes
        public static void UpdateIANodes()
        {
            for (int i = IANodes.Count - 1; i >= 0; i--)
            {
                // Unlike most updates here, an IA node signals completion by returning true.
                if (IANodes[i].Update(TimeSmoothMultiplier, ElapsedGameTimeSeconds))
                    IANodes.RemoveAt(i);
            }
        }
        #endregion

        #region Animated Sprites
        public static void UpdateAnimatedSprites()
        {
            // The static flag stays true during the per-frame validity pass. It is set false only
            // while AddAnimatedSprite unpools a new sprite.
            AnimatedSprite._CheckTargetLive = true;
            AnimatedSprites.UpdateValidity();
        }
        #endregion

        #region AI Decoys
        /// <summary>
        /// Called after field and projectile updates so that it doesn't matter whether things are drawn before or after drawing.
        /// </summary>
        static void UpdateAIDecoyLogic()
        {
            // Each decoy queued since the last frame is offered to every entity of every faction
            // exactly once before it joins the checked list.
            for (int i = 0; i < Entities.Keys.Count; i++)
            {
                List<Entity> entities = Entities[(FactionType)((byte)i)];
                for (int j = entities.Count - 1; j >= 0; j--)
                    for (int k = 0; k < AIDecoysToBeChecked.Count; k++)
                        entities[j].CheckAIDecoy(AIDecoysToBeChecked[k]);
            }
            // Moving from the back reverses the order of newly checked decoys inside
            // AIDecoysChecked. A decoy checked this frame is also updated in the same call.
            for (int i = AIDecoysToBeChecked.Count - 1; i >= 0; i--)
            {
                AIDecoysChecked.Add(AIDecoysToBeChecked[i]);
                AIDecoysToBeChecked.RemoveAt(i);
            }
            // A decoy's Update returns true when it is finished.
            for (int i = AIDecoysChecked.Count - 1; i >= 0; i--)
            {
                bool end = AIDecoysChecked[i].Update();
                if (end)
                    AIDecoysChecked.RemoveAt(i);
            }
        }
        #endregion

        #region Stealth Logic
        /// <summary>
        /// Recomputes stealth visuals. It refreshes one faction's stealth amounts per call, eases
        /// how stealthy the local ship and every other entity appear, and fades enemy stealth
        /// projectile trails depending on where the local ship faces.
        /// </summary>
        static void UpdateStealthLogic()
        {
            // The index alternates 0, 1, 0, 1 across calls, so each of the two factions with those
            // values is refreshed every second frame.
            StealthFactionUpdateIndex = ((byte)(StealthFactionUpdateIndex + 1)) % 2;

            List<Entity> entities;
            // Because a given faction list is reached only every second call, the ease passed is
            // two frames' worth of TimeSmoothMultiplier.
            float stealthEase = TimeSmoothMultiplier * 2f;
            #region Update entity net and visual stealth
            entities = Entities[(FactionType)((byte)StealthFactionUpdateIndex)];
            for (int i = 0; i < entities.Count; i++)
                entities[i].UpdateStealthAmounts(stealthEase);

            // FreeLancers entities are refreshed on the frame whose index equals Spectator.
            if (StealthFactionUpdateIndex == (int)FactionType.Spectator)
            {
                entities = Entities[(FactionType)((byte)FactionType.FreeLancers)];
                for (int i = 0; i < entities.Count; i++)
                    entities[i].UpdateStealthAmounts(stealthEase);
            }
            #endregion

            #region Update local ship's visual stealth
            List<List<Entity>> enemies = LocalShip.Faction.EnemyEntities;
            float stealth;
            // When the local ship is stealthed, its shown stealth eases toward the lowest amount
            // any enemy that detects stealth sees, starting from fully stealthed at 1. Entities
            // that are the local ship or owned by it are skipped. When it is not stealthed, its
            // value is left untouched here.
            if (LocalShip.InStealth > 0)
            {
                stealth = 1f;
                for (int i = 0; i < enemies.Count; i++)
                    for (int j = 0; j < enemies[i].Count; j++)
                        if (enemies[i][j].DetectsStealth == 1 && !SameOrOwned(LocalShip.UID, enemies[i][j].UID))
                        {
                            float stealthAmount = enemies[i][j].StealthAmountOf(LocalShip.UID);
                            if (stealthAmount < stealth)
                                stealth = stealthAmount;
                        }
                #region Update local player's stealth
                // Eased rather than set, so detection changes fade in over several frames at
                // EntityAlphaEaseTS.
                MathUtil.Ease(ref LocalShip.Statistics.Stealth.Current, stealth, EntityAlphaEaseTS);
                #endregion

            }

            // Every other entity's shown stealth eases toward how stealthy it is from the local
            // ship's point of view.
            foreach (ushort uid in EByID.Keys)
                if (uid != LocalShip.UID)
                {
                    Entity e = EByID[uid];
                    MathUtil.Ease(ref e.Statistics.Stealth.Current, LocalShip.StealthAmountOf(uid), EntityAlphaEaseTS);
                }
            #endregion

            #region Update enemy projectile trail visual stealth
            // Trail fading is done only while the local ship is live.
            if (LocalShip.Live == 1)
            {
                //EVIL MAGIC NUMBERS WOAH MAGIC NUMBERS

                float stealthDirectionEase = 375f * LocalShip.Statistics.StealthDetection.Max * TimeSmoothMultiplier;
                // Every frame each enemy stealth projectile loses stealthAppearEase alpha, 4 per
                // reference frame. Left alone, 255 fades to 0 in about 64 frames.
                float stealthAppearEase = 4f * TimeSmoothMultiplier;

                // This walk only changes tint. It removes nothing, so advancing to Next afterward
                // is enough.
                foreach (FactionType key in ActiveProjectiles.Keys)
                {
                    LinkedList<Projectile> projList = ActiveProjectiles[key];
                    LinkedListNode<Projectile> projectile = projList.First;
                    while (projectile != null)
                    {
                        Projectile p = projectile.Value;

                        // Owner hostility is judged with EntityIsEnemySmart from the local ship's
                        // side.
                        if (p.IsStealth && LocalShip.EntityIsEnemySmart(EByID[p.OwnerUID]))
                        {
                            //do trail stealth update logic
                            p.TintColor.A = (byte)Math.Max(0f, p.TintColor.A - stealthAppearEase);

                            // The 2D plane is X and Z in world space, so the local ship's Z serves
                            // as y against the projectile's 2D Position.
                            float x = p.Position.X - LocalShip.DisplayState.Position.X;
                            float y = p.Position.Y - LocalShip.DisplayState.Position.Z;
                            // norm is the reciprocal of the distance. Multiplying by it makes (x,
                            // y) the unit direction from the local ship to the projectile.
                            float norm = 1f / (float)Math.Sqrt(x * x + y * y);

                            x *= norm;
                            y *= norm;

                            // Alpha is regained as sqrt of the facing dot product (0 when behind),
                            // times min(1/distance, 0.01)^0.75, times the direction ease. With Max
                            // 1 and multiplier 1, a projectile dead ahead within 100 units gains
                            // about 375·0.0316 ≈ 11.9, a net +7.9 after the fade. At 400 units it
                            // gains about 4.2, roughly balancing the fade.
                            p.TintColor.A = (byte)Math.Min(255f, p.TintColor.A +
                                ((float)Math.Sqrt(Math.Max(x * LocalShip.DisplayState.FaceDirection.X +
                                y * LocalShip.DisplayState.FaceDirection.Y, 0f)) *
                                (float)Math.Pow(Math.Min(norm, 0.01f), 0.75) * stealthDirectionEase));
                        }

                        projectile = projectile.Next;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region Projectile collisions
        /// <summary>
        /// Tests each projectile owned by a local entity against nearby entities with a 2D
        /// circle-overlap check. A hit triggers OnHit and removal.
        /// </summary>
        static void CheckProjectileCollisions()
        {
            #region Projectile Collisions
            Vector2 dif;
            float radSum;
            foreach (FactionType key in ActiveProjectiles.Keys)
            {
                System.Collections.Generic.LinkedListNode<Projectile> projectile = ActiveProjectiles[key].First, next;
                while (projectile != null)
                {
                    next = projectile.Next;
                    Projectile p = projectile.Value;
                    Entity owner = EByID[p.OwnerUID];

                    // Only projectiles whose owner is local are resolved here. Others are skipped
                    // entirely.
                    if (owner.IsLocal == 1)
                    {
                        // The spatial partition narrows the candidates to entities near the
                        // projectile before the exact distance test.
                        EntityByPartition.Filter(p.Position, p.BoundingSphere.Radius);
                        for (int i = 0; i < EntityByPartition.FilteredResult.Count; i++)
                        {
                            Entity entity = EntityByPartition.FilteredResult[i];

                            dif.X = p.Position.X - entity.Position2D.X;
                            dif.Y = p.Position.Y - entity.Position2D.Y;
                            radSum = p.BoundingSphere.Radius + entity.CollisionSphere.Radius;
                            // Squared distances avoid a square root. For radii 3 and 4, a hit
                            // needs dx²+dy² < 49, and exactly touching does not count.
                            if (dif.X * dif.X + dif.Y * dif.Y < radSum * radSum)
                            {
                                // An enemy hit needs HitsEnemy. A friendly hit needs HitsFriendly
                                // and never targets the owner itself.
                                bool hitEnemy = owner.EntityIsEnemySmart(entity);
                                if (
                                    (p.HitsEnemy == 1 && (hitEnemy == true)) ||
                                    (p.HitsFriendly == 1 && entity.UID != p.OwnerUID && (hitEnemy == false)))
                                {
                                    p.OnHit(entity.UID);
                                    RemoveProjectile(owner.Faction.Type, p);
                                    // After a hit the projectile is gone, so the scan stops. A
                                    // projectile hits at most one entity per frame, the first
                                    // overlapping one in filter order.
                                    break;
                                }
                            }
                        }
                    }

                    projectile = next;
                }
            }
            #endregion
        }
        #endregion

        #region Boundary Update
        static void DoBoundaryUpdate()
        {
            // The boundary updates only while a gameplay screen is active and a boundary exists.
            if (
                GameStateManagement.GameScreenManager.ActiveGameplayScreen != null &&
                DBoundary != null)
                DBoundary.Update();
        }
        #endregion

        #region SpecialCaseUpdate
        /// <summary>
        /// Must run before UpdateSpecialCases, which reads the dictionary created here. The removal
        /// subscription drops an entity's entry when it leaves the game.
        /// </summary>
        public static void InitSpecialCaseUpdates()
        {
            SpecialCaseUpdates = new Dictionary<ushort, InstanceMethod<Entity>>();
            EventManager.OnEntityRemoved += SpecialCaseUpdateRemove;
        }
        static void UpdateSpecialCases()
        {
            // Each callback receives its entity looked up by UID, and null entries are skipped.
            // Callbacks must not add or remove dictionary entries while this foreach is running.
            foreach (ushort uid in SpecialCaseUpdates.Keys)
                if (SpecialCaseUpdates[uid] != null)
                    SpecialCaseUpdates[uid](EByID[uid]);
        }
        #endregion

        #region Delayed Functions
        /// <summary>
        /// A delayed function's Update returns true once it has run out and can be dropped.
        /// </summary>
        static void UpdateDelayedFunctions()
        {
            for (int i = DelayedFunctions.Count - 1; i >= 0; i--)
                if (DelayedFunctions[i].Update())
                    DelayedFunctions.RemoveAt(i);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Hopefully, forces memory release of entity by making sure
        /// no dictionaries still include it (resolves subscriber memory leaking)
        /// </summary>
        static void SpecialCaseUpdateRemove(ushort uid)
        {
            // Unknown UIDs are ignored, so this handler runs harmlessly for entities that never
            // registered a special case.
            if (SpecialCaseUpdates.ContainsKey(uid))
            {
                SpecialCaseUpdates[uid] = null;
                SpecialCaseUpdates.Remove(uid);
            }
        }
        #endregion
        #endregion

        #region Object Creation

        /// <summary>
        /// Assigns or adopts the projectile's ID, then registers it with its owner, the blend
        /// lists, its faction list and the spatial partitions, and raises the creation event.
        /// </summary>
        public static void AddProjectile(Projectile projectile)
        {
            Entity owner = EByID[projectile.OwnerUID];
            if (owner.IsLocal == 1)
            {
                // Local owners number their own projectiles. The counter wraps modulo 65535, so
                // after 65534 comes 0 and 65535 is never assigned.
                owner.CurrentProjectileID = (ushort)((owner.CurrentProjectileID + 1) % 65535);
                projectile.ID = owner.CurrentProjectileID;
            }
            else
                owner.CurrentProjectileID = projectile.ID;

            // An ID already active for this owner kills the new projectile and registers nothing.
            if (owner.ActiveProjectiles.Keys.Contains(projectile.ID))
            {
                projectile.ForcedKill();
                return;
            }

            // The radius is Scale/√2. For example, scale 10 gives about 7.07.
            projectile.BoundingSphere.Radius = projectile.Scale * MathUtil.OneOverRootTwo;

            owner.ActiveProjectiles.Add(projectile.ID, projectile);

            // Blend mode picks the draw list. A Distortion-blend stealth projectile skips this
            // case because the stealth branch below adds it, so it is listed only once.
            switch (projectile.BlendMode)
            {
                case BlendType.Additive:
                    AdditiveProjectiles.AddLast(projectile);
                    break;
                case BlendType.Alpha:
                    AlphaProjectiles.AddLast(projectile);
                    break;
                case BlendType.Distortion:
                    if (!projectile.IsStealth)//stealth projectiles blend independent of blendtype as per stealth laser discrepancy discussion 10/28
                        DistortionProjectiles.AddLast(projectile);
                    break;
            }

            if (projectile.IsStealth)
                DistortionProjectiles.AddLast(projectile);

            // The faction list is chosen by the owner's faction, which is also the key
            // UpdateProjectiles later uses to remove it.
            ActiveProjectiles[owner.Faction.Type].AddLast(projectile);

            projectile.AddToPartitions();

            // Listeners see the projectile only after it is fully registered.
            if (EventManager.OnProjectileCreation != null)
                EventManager.OnProjectileCreation(projectile);
        }

        /// <summary>
        /// Returns false if another mine is already being occupied by the position and size of the ProjectileAbility
        /// (used when a mine ability wants to be created there -- i.e., almost as if the mine is occupying the space it
        /// should be put in with its size)
        /// </summary>
        public static bool CheckForValidMineCreation(ProjectileAbility ability)
        {
            // The candidate mine would sit at the owner's current 2D position.
            Vector2 position = EByID[ability.OwnerUID].Position2D;
            // Uses the same Scale/√2 radius AddProjectile gives projectiles, so the footprint
            // tested matches the mine that would be created.
            float spawnRadius = ability.ProjectileScale * MathUtil.OneOverRootTwo;

            Projectile p;
            Vector2 dif = new Vector2();

            ProjectileByPartition.Filter(position, spawnRadius);
            for (int i = 0; i < ProjectileByPartition.FilteredResult.Count; i++)
            {
                p = ProjectileByPartition.FilteredResult[i];
                if (p.IsMine)
                {
                    dif.X = p.Position.X - position.X;
                    dif.Y = p.Position.Y - position.Y;
                    float radSum = p.BoundingSphere.Radius + spawnRadius;
                    // Unlike the hit test, touching counts here (<=), so mines whose circles only
                    // meet also block creation.
                    if (dif.X * dif.X + dif.Y * dif.Y <= radSum * radSum)
                        return false;
                }
            }

            return true;
        }

        public static IANode AddIANode(Vector3 position, Vector3 velocity,
            Vector3 acceleration, float radius, float lifetime)
        {
            // Pooled nodes are reused, so every field this method sets is reassigned, including
            // the remaining lifetime and the live flag.
            IANode node = IANodes.Unpool();
            node.Position = position;
            node.Velocity = velocity;
            node.Acceleration = acceleration;
            node.Radius = radius;
            node.Lifetime = lifetime;

            node.LifetimeRemaining = lifetime;
            node.Live = 1;

            return node;
        }

        /// <summary>
        /// 2D
        /// </summary>
        public static IANode AddIANode(Vector2 position, Vector2 velocity,
            Vector2 acceleration, float radius, float lifetime)
        {
            IANode node = IANodes.Unpool();
            // 2D coordinates map onto the X/Z plane with Y = 0, the same convention the stealth
            // code uses.
            node.Position = new Vector3(position.X, 0f, position.Y);
            node.Velocity = new Vector3(velocity.X, 0f, velocity.Y);
            node.Acceleration = new Vector3(acceleration.X, 0f, acceleration.Y);
            node.Radius = radius;
            node.Lifetime = lifetime;
            node.LifetimeRemaining = lifetime;
            node.Live = 1;

            return node;
        }

        public static AnimatedSprite AddAnimatedSprite(string animationName, AnimationType animationType,
            BlendType blend, Color tint, byte alpha,
            ref TransitionData inTransition, float inTransitionDuration,
            ref TransitionData outTransition, float outTransitionDuration,
            float lifetime, float scaleX, float scaleY, float offsetX, float offsetZ, float yPosition, float rotation,
            float angularVelocity,
            IAnimated target, byte cellOffset = 0)
        {
            // Looks up the named animation in the particle sprite sheet. The ref transitions are
            // handed to the overload by value.
            return AddAnimatedSprite(SpriteSheetManager.ParticleSheet.Animations[animationName],
                animationType,
                blend,
                tint, alpha,
                inTransition, inTransitionDuration,
                outTransition, outTransitionDuration,
                lifetime, scaleX, scaleY, offsetX, offsetZ, yPosition, rotation,
                angularVelocity,
                target,
                cellOffset);
        }


        public static AnimatedSprite AddAnimatedSprite(AnimationData2D animation, AnimationType animationType,
            BlendType blend, Color tint, byte alpha,
            TransitionData inTransition, float inTransitionDuration,
            TransitionData outTransition, float outTransitionDuration,
            float lifetime, float scaleX, float scaleY, float offsetX, float offsetZ, float yPosition, float rotation,
            float angularVelocity,
            IAnimated target, byte cellOffset = 0)
        {
            // Arguments are staged in AnimatedSprite's static fields rather than passed to a
            // constructor, so all of them must be set before Unpool below.
            AnimatedSprite._Target = target;
            // Zero or negative transition durations become Epsilon.
            AnimatedSprite._InTime = Math.Max(inTransitionDuration, MathUtil.Epsilon);
            AnimatedSprite._OutTime = Math.Max(outTransitionDuration, MathUtil.Epsilon);
            AnimatedSprite._CellOffset = cellOffset;
            AnimatedSprite._InTransition = inTransition;
            AnimatedSprite._OutTransition = outTransition;
            AnimatedSprite._Animation = animation;
            AnimatedSprite._AnimType = animationType;
            AnimatedSprite._Tint = tint;
            AnimatedSprite._Alpha = alpha;
            AnimatedSprite._Scale = new Vector2(scaleX, scaleY);
            AnimatedSprite._Offset = new Vector2(offsetX, offsetZ);
            AnimatedSprite._YPosition = yPosition;
            AnimatedSprite._Rotation = rotation;
            AnimatedSprite._AngularVelocity = angularVelocity;
            AnimatedSprite._Lifetime = lifetime;

            // The flag is cleared only for this unpool. UpdateAnimatedSprites sets it back to true
            // on the next frame.
            AnimatedSprite._CheckTargetLive = false;
            return AnimatedSprites.Unpool(blend).Value;
        }

        /// <summary>
        /// Iterates through each animated sprite, checking its validity. If it is valid, it will be perform the modification.
        /// </summary>
        public static void ModifyAnimatedSprites(InstanceBool<AnimatedSprite> valid, InstanceMethod<AnimatedSprite> modification)
        {
            // Visits every sprite in every blend list once, applying the modification only where
            // the predicate returns true.
            LinkedListNode<AnimatedSprite> aspr;
            foreach (BlendType key in AnimatedSprites.LinkedLists.Keys)
            {
                aspr = AnimatedSprites.LinkedLists[key].First;
                while (aspr != null)
                {
                    if (valid(aspr.Value))
                        modification(aspr.Value);
                    aspr = aspr.Next;
                }
            }
        }

        #region AfterImageGenerators
        /// <summary>
        /// The generator emits after-images at a fixed time interval. FrameEndUpdate updates it and
        /// drops it when its Update returns 0.
        /// </summary>
        public static void AddTimeBasedAfterImageGenerator(IGameModel model, float lifetime,
            float afterImageLifetime, float afterImageAlphaPower, float tickInterval)
        {
            AfterImageGenerators.Add(new GameModelAfterImageByTime(model, lifetime,
                afterImageLifetime, afterImageAlphaPower, tickInterval));

        }

        /// <summary>
        /// Same as the time-based generator, but spaced by distance travelled instead of elapsed
        /// time.
        /// </summary>
        public static void AddDistanceBasedAfterImageGenerator(IGameModel model, float lifetime,
            float afterImageLifetime, float afterImageAlphaPower,
            float distancePerImage)
        {
            AfterImageGenerators.Add(new GameModelAfterImageByDistance(model, lifetime,
                afterImageLifetime, afterImageAlphaPower, distancePerImage));
        }

        /// <summary>
        /// Adds an already built generator of any kind to the same per-frame update list.
        /// </summary>
        public static void AddAfterImageGenerator(GameModelAfterImageGenerator generator)
        {
            AfterImageGenerators.Add(generator);
        }

        #endregion

        #region AIDecoys
        public static void AddAIDecoy(ushort ownerUID, IAnimated target,
            float chanceToDistract = 0.8f, float relativeToPilotRanking = 0.5f, float potency = 1f)
        {
            // The value passed is ln(relativeToPilotRanking)/ln(1−chanceToDistract), each argument
            // clamped to at least Epsilon. The defaults give ln 0.5/ln 0.2 ≈ 0.431.
            AIDecoysToBeChecked.Add(new AIDecoy(ownerUID, (float)(Math.Log(Math.Max(MathUtil.Epsilon, relativeToPilotRanking)) /
                Math.Log(Math.Max(MathUtil.Epsilon, 1f - chanceToDistract))), potency, target));
            // The event receives the decoy just queued. It is offered to entities on the next
            // FrameEndUpdate.
            if (EventManager.OnDecoyCreation != null)
                EventManager.OnDecoyCreation(ownerUID, AIDecoysToBeChecked.Last());
        }
        #endregion AIDecoys

        #region AttachedModel

        public static AttachedModel AddAttachedModel(IAnimated target, ISimpleModel model, Color emissiveTint,
            BlendType blendType = BlendType.Alpha, float lifetime = 1f,
            float scaleStart = 1f, float scaleEnd = 1f, float scalePower = 1f,
            float alphaStart = 1f, float alphaEnd = 1, float alphaPower = 1f,
            float xRot = 0f, float yRot = 0f, float zRot = 0f,
            float xAngVel = 0f, float yAngVel = 0f, float zAngVel = 0f, float endAngVelRatio = 0f,
            bool mimicTargetFaceDirection = false, float targetDeathLifeRemaining = 0.35f)
        {
            // Reuses an inactive model from the queue, creating one only when the queue is empty,
            // then resets every visual, motion and lifetime field.
            AttachedModel attachedModel = null;

            if (InactiveAttachedModels.Count == 0)
                InactiveAttachedModels.Enqueue(new AttachedModel());

            attachedModel = InactiveAttachedModels.Dequeue();

            attachedModel.Model = model.GetModel();
            attachedModel.Color = model.GetColorMap();
            attachedModel.Emissive = model.GetEmissiveMap();
            attachedModel.SpecularPower = model.GetSpecularPower();
            attachedModel.SpecularColor = model.GetSpecularColor();

            attachedModel.Position = target.GetPosition();
            attachedModel.Velocity = Vector3.Zero;
            var scale = model.GetScale();
            // Start and end scales are multiplied by the model's own scale.
            attachedModel.ScaleStart = scaleStart * scale;
            attachedModel.ScaleEnd = scaleEnd * scale;
            attachedModel.ScaleLerpPower = scalePower;
            attachedModel.AlphaStart = alphaStart;
            attachedModel.AlphaEnd = alphaEnd;
            attachedModel.AlphaLerpPower = alphaPower;
            attachedModel.CurrentRotation.X = xRot;
            attachedModel.CurrentRotation.Y = yRot;
            attachedModel.CurrentRotation.Z = zRot;
            attachedModel.AngularVelocitiesStart.X = xAngVel;
            attachedModel.AngularVelocitiesStart.Y = yAngVel;
            attachedModel.AngularVelocitiesStart.Z = zAngVel;
            // End angular velocities are the start values times endAngVelRatio, so the default
            // ratio 0 gives an end spin of zero.
            attachedModel.AngularVelocitiesEnd.X = xAngVel * endAngVelRatio;
            attachedModel.AngularVelocitiesEnd.Y = yAngVel * endAngVelRatio;
            attachedModel.AngularVelocitiesEnd.Z = zAngVel * endAngVelRatio;
            attachedModel.Lifetime = lifetime;
            attachedModel.LifetimeRemaining = lifetime;
            attachedModel.EmissiveTint = emissiveTint.ToVector4();
            attachedModel.Target = target;
            attachedModel.MimicTargetFaceDirection = mimicTargetFaceDirection;
            attachedModel.Tris = model.GetTris();
            attachedModel.RoughVolume = model.GetRoughVolume();
            attachedModel.RoughSurfaceArea = model.GetRoughSurfaceArea();

            attachedModel.TargetDeathLifeRemaining = targetDeathLifeRemaining;

            // Any blend type other than Alpha goes to the additive list.
            if (blendType == BlendType.Alpha)
                AttachedModelsAlpha.Add(attachedModel);
            else
                AttachedModelsAdditive.Add(attachedModel);

            // The model is updated once on creation. LifetimeRemaining then gets one frame's
            // ElapsedGameTimeSeconds added back after that first Update(false).
            attachedModel.Update(false);
            attachedModel.LifetimeRemaining += ElapsedGameTimeSeconds;

            return attachedModel;
        }

        public static void UpdateAttachedModels()
        {
            for (int i = AttachedModelsAlpha.Count - 1; i >= 0; i--)
            {
                // A model whose Update returns 0 is finished and goes back to
                // InactiveAttachedModels for AddAttachedModel to reuse. Walking backward keeps
                // RemoveAt safe.
                if (AttachedModelsAlpha[i].Update(true) == 0)
                {
                    InactiveAttachedModels.Enqueue(AttachedModelsAlpha[i]);
                    AttachedModelsAlpha.RemoveAt(i);
                }
            }
            for (int i = AttachedModelsAdditive.Count - 1; i >= 0; i--)
            {
                if (AttachedModelsAdditive[i].Update(true) == 0)
                {
                    InactiveAttachedModels.Enqueue(AttachedModelsAdditive[i]);
                    AttachedModelsAdditive.RemoveAt(i);
                }
            }
        }
        #endregion
        #endregion
    }
}
