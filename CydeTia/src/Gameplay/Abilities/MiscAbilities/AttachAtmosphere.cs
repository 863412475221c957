/*
 * Slows enemies and enemy projectiles that overlap friction fields placed over the owner hull's
 * attach nodes whose keys begin with "atmos". AttachNodes, Visibilities and Sprites are parallel
 * per-node lists, which UniqueCanActivate rebuilds. Activate makes one field per node, sized from
 * the node's surface area, and FieldData records each field's centre and radius for
 * EffectiveCoverage. Each local or remote update runs hit logic, where OnEnemyHit and
 * OnEnemyProjectileHit scale velocity by a coverage-weighted friction and keep one tinted emitter
 * per target. It then prunes expired emitters and adds or removes each node's sprite arc as the
 * node enters or leaves the camera frustum.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Projectiles;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Graphics.Cameras;

namespace CydeTia.Gameplay.Abilities.MiscAbilities
{
    public class AttachAtmosphere : Ability
    {
        /// <summary>
        /// Lifetime passed to each per-target emitter; EmitterUpdate drops the emitter from
        /// Emitters once its DurationLeft goes below zero.
        /// </summary>
        const float EmitterLifetime = 0.5f;
        /// <summary>
        /// Exponent used in EffectiveCoverage; 0.5 is a square root, which lifts mid-range values
        /// (0.25 becomes 0.5).
        /// </summary>
        const float FadePower = 0.5f;
        /// <summary>
        /// Scales node surface area into field radius, and scales node radius for the frustum test
        /// sphere and the sprite distances.
        /// </summary>
        const float ScaleMultiplier = 1.25f;
        /// <summary>
        /// Number of sprites in each node's arc, spread from -60° to +60°; each sprite gets a
        /// thirteenth of the tint alpha.
        /// </summary>
        const int NumSprites = 13;

        public float Friction;

        public Color AtmosphereTint;

        List<EntityAttachNode> AttachNodes;

        List<List<AnimatedSprite>> Sprites;

        List<bool> Visibilities;

        /// <summary>
        /// Set when a scan finds no atmos nodes; UniqueCanActivate then returns false without
        /// rescanning.
        /// </summary>
        bool NoValidAttachNodesFound;

        Dictionary<IAnimated, TempEmitter> Emitters;

        //x = ActivationPosition.X; y = ActivationPosition.Y; z = radius
        List<Vector3> FieldData;

        /// <summary>
        /// Holds expired emitter keys so they can be removed after the foreach, because changing a
        /// Dictionary while enumerating it throws.
        /// </summary>
        List<IAnimated> KeysToRemove;

        public AttachAtmosphere(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                                   float shieldCost, float hullCost, byte payload, float friction, Color atmosphereTint)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            DisabledActivateEnabled = true;
            
            Friction = friction;
            AtmosphereTint = atmosphereTint;
        }

        protected AttachAtmosphere(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
                                   float shieldCost, float hullCost, byte payload, float globalCooldown,
                                   ushort id, float friction, Color atmosphereTint)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            // Only this constructor, which Clone uses, allocates the lists and the dictionary.
            AttachNodes = new List<EntityAttachNode>();
            Visibilities = new List<bool>();
            Sprites = new List<List<AnimatedSprite>>();

            Friction = friction;
            AtmosphereTint = atmosphereTint;

            Emitters = new Dictionary<IAnimated, TempEmitter>();
            FieldData = new List<Vector3>();

            KeysToRemove = new List<IAnimated>();
        }



        /// <inheritdoc />
        public override bool UniqueCanActivate()
        {
            // Old sprites are deactivated and the per-node lists cleared before the rescan;
            // because Visibilities restarts empty and false, EmitterUpdate rebuilds the sprites of
            // nodes in view.
            for (int i = 0; i < Sprites.Count; i++)
                for (int j = 0; j < Sprites[i].Count; j++)
                    Sprites[i][j].IsActive = 0;

            AttachNodes.Clear();
            Visibilities.Clear();
            Sprites.Clear();

            if (NoValidAttachNodesFound)
                return false;

            InitAttachNodes();
            NoValidAttachNodesFound = AttachNodes.Count == 0;

            return AttachNodes.Count > 0;
        }

        /// <inheritdoc />
        public override void Activate()
        {
            // Radius is the node's approximate surface area times 1.25, e.g. an area of 40 gives a
            // radius of 50.
            for (int i = 0; i < AttachNodes.Count; i++)
                CreateField(AttachNodes[i], AttachNodes[i].GetPosition2D(), 1f, AttachNodes[i].GetApproximateSurfaceArea() * ScaleMultiplier);
        }

        /// <summary>
        /// Builds a Friction field of the given radius with a duration of 1e+08 and records it in
        /// FieldData for the coverage math; it also fills AttachNodes if no scan has filled them
        /// yet.
        /// </summary>
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            //It is expected that the emitters are added under OnEnemyHit in update logic

            Field f = new Field(FieldType.Friction, false, false, OwnerUID, ID, 1e+08f, radius, 0, position, null, null, null, Color.White, "",
                new AbilityFieldEffect(this, 0, 0f, 1, 1, 0, 0) { AlwaysEffect = true });

            ClientManager.ActiveFields.AddLast(f);

            FieldData.Add(new Vector3(f.GetPosition2D().X, f.GetPosition2D().Y, f.GetRadius()));

            // A call that reaches here before UniqueCanActivate has scanned the hull still gets
            // nodes for EmitterUpdate.
            if (AttachNodes.Count == 0)
                InitAttachNodes();
        }

        void InitAttachNodes()
        {
            Entity entity = ClientManager.EByID[OwnerUID];
            Hull hull = entity.GetHull();

            for (int i = 0; i < hull.SortedAttachNodeKeys.Length; i++)
            {
                string key = hull.SortedAttachNodeKeys[i];

                // Keys shorter than five characters are skipped so that Substring(0, 5) cannot
                // throw; "ATMOS_left" matches case-insensitively, while "atm" is skipped.
                if (key.Length < 5)
                    continue;

                if (string.Compare(hull.SortedAttachNodeKeys[i].Substring(0, 5), "atmos", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // All three lists grow together, so index i refers to the same node in each.
                    AttachNodes.Add(hull.EntityAttachNodes[key]);
                    Visibilities.Add(false);
                    Sprites.Add(new List<AnimatedSprite>(NumSprites));
                }
            }
        }



        /// <inheritdoc />
        public override void UpdateLocalAbilityLogic()
        {
            base.UpdateLocalAbilityLogic();

            CommonUpdate();
        }

        /// <inheritdoc />
        public override void UpdateRemoteAbilityLogic()
        {
            base.UpdateRemoteAbilityLogic();

            CommonUpdate();
        }

        void CommonUpdate()
        {
            //This method also does sprite visibility stuff here for each attachNode

            DoLocalHitLogic();
            // Clearing right after handling means the next update starts with empty hit lists.
            ClearHitLists();

            EmitterUpdate();
        }

        void EmitterUpdate()
        {
            foreach (IAnimated a in Emitters.Keys)
            {
                if (Emitters[a].DurationLeft < 0f)
                    KeysToRemove.Add(a);
            }

            for (int i = 0; i < KeysToRemove.Count; i++)
                Emitters.Remove(KeysToRemove[i]);

            KeysToRemove.Clear();

            //This is a sprite Visibilities update, if it isn't visible, we want to add sprites, if it is, we want to remove sprites
            //Only do all this if it is in the ActiveCamera's frustum because we don't want to cull something unnecessarily
            float radians = -MathHelper.Pi / 3f;
            // The step angle is (-π/3 − π/3) / 12 = -π/18, and subtracting it adds 10° per sprite,
            // so 13 sprites run from -60° to +60°.
            float deltaGamma = (radians + radians) / (NumSprites - 1);

            for (int a = 0; a < AttachNodes.Count; a++)
            {
                radians = -MathHelper.Pi / 3f;

                // Any result other than Disjoint counts as in view; sprites are added only on the
                // change from not visible, so a node that stays in view keeps its existing
                // sprites.
                if (CameraManager.ActiveCamera.Frustum.Contains(new BoundingSphere(AttachNodes[a].Position, AttachNodes[a].Radius * ScaleMultiplier))
                    != ContainmentType.Disjoint)
                {
                    if (!Visibilities[a])
                    {
                        for (int j = 0; j < NumSprites; j++)
                        {
                            float cosTheta = (float)Math.Cos(radians);
                            float sinTheta = (float)Math.Sin(radians);

                            // Distance is cosθ times the scaled node radius, so the middle sprite
                            // at 0° gets 1.25 × Radius and the end sprites at ±60° get half of
                            // that.
                            float distance = cosTheta * ScaleMultiplier * AttachNodes[a].Radius;
                            AttachNodes[a].SpawnRadius = 1f;

                            // Alpha is AtmosphereTint.A / 13 in integer division, e.g. 200 gives
                            // 15; each sprite is tied to the node, with sinθ × distance passed as
                            // a further argument.
                            Sprites[a].Add(ClientManager.AddAnimatedSprite("atmosphere", AnimationType.Loop, BlendType.Alpha, AtmosphereTint, (byte)(AtmosphereTint.A / NumSprites),
                                                                           ref TDManager.AlphaRotationZero, 0f,
                                                                           ref TDManager.AlphaRotationZero, 0f,
                                                                           float.MaxValue, distance, distance, 0f, 0f, sinTheta * distance, 0f, 0f, AttachNodes[a]));
                            radians -= deltaGamma;
                        }

                        Visibilities[a] = true;
                    }
                }
                else
                {
                    if (Visibilities[a])
                    {
                        // Leaving the frustum deactivates and drops the node's sprites, and they
                        // are rebuilt when it returns.
                        for (int j = 0; j < Sprites[a].Count; j++)
                            Sprites[a][j].IsActive = 0;

                        Sprites[a].Clear();
                        Visibilities[a] = false;
                    }
                }
            }
        }



        /// <inheritdoc />
        public override void OnEnemyHit(ushort entityUID)
        {
            Entity e = ClientManager.EByID[entityUID];

            // Pow(Friction, coverage) is 1 at zero coverage and Friction at full coverage;
            // Friction 0.9 with coverage 0.5 gives about 0.949. That value is then adjusted by the
            // inverse max mass and the time-smoothing multiplier. Only X and Z are scaled, so Y is
            // left as it was.
            float coverage = EffectiveCoverage(e.Position2D, e.BoundingSphere.Radius, out _);
            float scale = MathUtil.FrictionSubjectToTimeSmooth(MathUtil.FrictionBasedOnMass((float)Math.Pow(Friction, coverage), e.Statistics.Mass.MaxReciprocal), ClientManager.TimeSmoothMultiplier);
            e.SimulationState.Velocity.X *= scale;
            e.SimulationState.Velocity.Z *= scale;

            DoOnHitEmitterLogic(e, coverage);
        }

        /// <inheritdoc />
        public override void OnEnemyProjectileHit(Projectile projectile)
        {
            if (projectile.Mass == float.MaxValue)
                return;

            float coverage = EffectiveCoverage(projectile.Position, projectile.BoundingSphere.Radius, out _);
            float scale = MathUtil.FrictionSubjectToTimeSmooth(MathUtil.FrictionBasedOnMass((float)Math.Pow(Friction, coverage), 1f / projectile.Mass), ClientManager.TimeSmoothMultiplier);
            // Projectile velocity is scaled on X and Y, whereas entity velocity is scaled on X and
            // Z.
            projectile.Velocity.X *= scale;
            projectile.Velocity.Y *= scale;
            projectile.WritesPeriodicUpdatePacket = true;

            DoOnHitEmitterLogic(projectile, coverage);
        }

        void DoOnHitEmitterLogic(IAnimated a, float coverage)
        {
            // Emitter alpha is tint alpha times coverage cubed, so clamping keeps it in range; 200
            // at a coverage of 0.5 gives 25.
            coverage = MathHelper.Clamp(coverage, 0f, 1f);

            // There is one emitter per target, created on the first hit and reused until
            // EmitterUpdate prunes it; its particle lifetime is tripled and it uses alpha
            // blending.
            if (!Emitters.ContainsKey(a))
            {
                TempEmitter te = ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, EmitterLifetime, TempEmitterDataManager.Atmosphere, AtmosphereTint, a);
                te.Emitter.BlendType = BlendType.Alpha;
                te.Emitter.LifetimeMultiplier *= 3f;
                Emitters.Add(a, te);
            }

            Emitters[a].Emitter.InitColorMin.A = (byte)(AtmosphereTint.A * coverage * coverage * coverage);
            // The start and end alpha in Data are set to the emitter's current value so both match
            // the latest coverage.
            Emitters[a].Data.StartInitColorMin.A = Emitters[a].Emitter.InitColorMin.A;
            Emitters[a].Data.EndInitColorMin.A = Emitters[a].Emitter.InitColorMin.A;
        }

        /// <summary>
        /// For each field that overlaps the circle, measures from the target's nearest edge, floors
        /// that at Epsilon, normalises by the combined radius, applies FadePower, and averages the
        /// results. Example: field radius 100, target radius 20, centres 60 apart gives 40/120 ≈
        /// 0.333, then 1 − 0.333 = 0.667, and its square root ≈ 0.816. With no overlap it returns
        /// 0, because numFields is floored at 1 for the division.
        /// </summary>
        float EffectiveCoverage(Vector2 position, float radius, out int numFields)
        {
            float normalizedLDistance;
            float effectiveCoverage = 0f;
            numFields = 0;

            float totalRadius;

            Vector2 n;
            n = default(Vector2);

            for (int a = 0; a < FieldData.Count; a++)
            {
                n.X = position.X - FieldData[a].X;
                n.Y = position.Y - FieldData[a].Y;

                float dx2dy2 = n.X * n.X + n.Y * n.Y;
                totalRadius = FieldData[a].Z + radius;
                if (dx2dy2 < totalRadius * totalRadius) //contained
                {
                    float distance = (float)Math.Sqrt(dx2dy2);
                    // A target whose edge reaches past the field centre is clamped to Epsilon,
                    // which gives a value close to 1.
                    distance = Math.Max(distance - radius, MathUtil.Epsilon); //we want the closest possible distance
                    normalizedLDistance = 1f - distance / totalRadius;
                    normalizedLDistance = (float)Math.Pow(normalizedLDistance, FadePower);
                    numFields++;
                    effectiveCoverage += normalizedLDistance;
                }
            }

            return effectiveCoverage / Math.Max(numFields, 1);
        }




        /// <inheritdoc />
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Returns a fixed 9999 whatever state ai is in.
            return 9999f;
        }



        /// <inheritdoc />
        public override Ability Clone()
        {
            return new AttachAtmosphere(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Friction, AtmosphereTint);
        }
    }
}
