/*
 * A generic deploy ability that spawns an AI entity built from a HullTemplateData. The blueprint
 * holds factory delegates and optional AI and buff hooks. When a copy is made, CopyFromBlueprint
 * (run from the base constructor) calls those factories to fill Template and EntityID.
 * UniqueCanActivate refuses when no template exists and places the spawn point at a rotated offset
 * from the owner's facing. Activate fits the looked-up entity with a clone of the template's hull,
 * deploys it and plays effects, while the equip and buff overrides apply the template and the
 * listed buffs.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class DeployTemplate : DeployAbility
    {
        /// <summary>
        /// These factories are invoked once per copy, in CopyFromBlueprint, and their results are
        /// stored in Template and EntityID.
        /// </summary>
        public Construct<HullTemplateData> GetTemplate;
        public Construct<Entity> GetEntity;
        /// <summary>
        /// Optional hook. When it is null, ShouldActivateUniqueLogic returns 0, so the AI never
        /// chooses this ability on its own.
        /// </summary>
        public DoubleInstanceOut<DeployTemplate, AIShip, float> AILogic;
        public InstanceMethod<Entity> SpecialCaseBuffLogic;
        public HullTemplateData Template;
        public ushort EntityID;

        /// <summary>
        /// Buff IDs, used as indexes into BuffManager.Buffs rather than holding Buff objects.
        /// </summary>
        public ushort[] BuffsToApply;
        public float BuffDuration;

        /// <summary>
        /// Cached cosine and sine of the spawn rotation. The default of Pi gives cos -1 and sin 0,
        /// which turns the facing vector around so the entity spawns straight behind.
        /// </summary>
        private float SRCos, SRSin;

        /// <summary>
        /// Added to SpawnRadius when computing the spawn distance.
        /// </summary>
        public float ExtraOffset = 0;

        /// <summary>
        /// The public constructor builds the blueprint. With no buffs passed, BuffsToApply is an
        /// empty array and DoBuffLogic's loop does nothing.
        /// </summary>
        public DeployTemplate(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, float priority, byte maxActive, float effectiveRadius, Construct<HullTemplateData> getTemplate, Construct<Entity> getEntity = null, float spawnRotation = MathHelper.Pi, float buffDuration = 0, params Buff[] buffsToApply) 
            : base(name, 
            type, 
            alignment, 
            cooldown, 
            energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, priority, 0.5f)
        {
            EffectiveRadius = effectiveRadius;
            GetEntity = getEntity;
            GetTemplate = getTemplate;
            SRCos = (float)Math.Cos(spawnRotation);
            SRSin = (float)Math.Sin(spawnRotation);
            BuffDuration = buffDuration;
            BuffsToApply = new ushort[buffsToApply.Length];
            for (int i = 0; i < BuffsToApply.Length; i++)
            {
                BuffsToApply[i] = buffsToApply[i].ID;
            }
        }

        /// <summary>
        /// Copy constructor used by Clone. BuffsToApply is assigned as a reference, so every copy
        /// shares the same array with its source.
        /// </summary>
        private DeployTemplate(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, float priority, byte maxActive, float effectiveRadius, float srCos, float srSin, float buffDuration, ushort[] buffsToApply)
            : base(name,
            type,
            alignment,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, priority, 0.5f)
        {
            EffectiveRadius = effectiveRadius;
            // CopyFromBlueprint, called from the base constructor, has already set Template, so a
            // clone's spawn radius is its hull's DefaultScale.
            if (Template != null)
            {
                SpawnRadius = HullManager.Hulls[(int)Template.ID].DefaultScale;
            }
            SRCos = srCos;
            SRSin = srSin;
            BuffDuration = buffDuration;
            BuffsToApply = buffsToApply;
        }

        public override void CopyFromBlueprint(Ability blueprint)
        {
            base.CopyFromBlueprint(blueprint);
            DeployTemplate dt = blueprint as DeployTemplate;
            Template = dt.GetTemplate();
            // With no entity factory, the AI_Turret entity is used as the deployed entity.
            EntityID = dt.GetEntity != null ? dt.GetEntity().ID : EntityManager.AI_Turret.ID;
            AILogic = dt.AILogic;
            SpecialCaseBuffLogic = dt.SpecialCaseBuffLogic;
            // CheckForEntityCollision is taken from the blueprint so that copies keep its
            // collision setting.
            CheckForEntityCollision = dt.CheckForEntityCollision;
        }

        public override bool UniqueCanActivate()
        {
            // Template is null when the blueprint's GetTemplate returned null. The error message
            // is shown only when CanAddErrorMessage allows it.
            if (Template == null)
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityWouldHaveNoEffect, null, 0);
                }
                return false;
            }
            // Example: owner radius 30, SpawnRadius 10, ExtraOffset 5 and rotation Pi put the
            // spawn point 45 units directly behind the owner.
            SpawnOffset = MathUtil.RotateVector2(ClientManager.EByID[OwnerUID].SimulationState.FaceDirection, SRCos, SRSin) * (ClientManager.EByID[OwnerUID].BoundingSphere.Radius + (SpawnRadius + ExtraOffset));
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            AIShip ai = EntityManager.GetLocalEntityByID(EntityID) as AIShip;
            // The hull is chosen by using Template.ID as an index into HullManager.Hulls.
            ai.SetHull(HullManager.Hulls[(int)Template.ID].Clone());
            DeployAI(ai, false);
            base.Activate();
            // CommonActivate comes last because it reads LastDeployed.
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1, 0, 1, false);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            Template.ApplyToEmptyShip(shipToEquip);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // Buffs are shortened by the estimated latency: a BuffDuration of 10 with a latency of
            // 0.1 gives 9.9. All listed buffs use the deployed entity as both source and target.
            float dur = BuffDuration - EstimatedLatency;
            for (int i = 0; i < BuffsToApply.Length; i++)
            {
                BuffManager.Buffs[(int)BuffsToApply[i]].Apply(shipToBuff.UID, shipToBuff.UID, dur, 0, 0);
            }
            // The special-case hook runs after the listed buffs have been applied.
            if (SpecialCaseBuffLogic != null)
            {
                SpecialCaseBuffLogic(shipToBuff);
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (AILogic != null)
            {
                return AILogic(this, ai);
            }
            return 0;
        }

        public override Ability Clone()
        {
            // ExtraOffset is carried over through an object initializer because the copy
            // constructor has no parameter for it.
            return new DeployTemplate(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, Priority, MaxActive, EffectiveRadius, SRCos, SRSin, BuffDuration, BuffsToApply) { ExtraOffset = ExtraOffset };
        }
    }
}
