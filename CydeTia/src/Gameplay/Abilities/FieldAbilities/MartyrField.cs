/*
 * Implements a healing field attached to its owner that heals nearby allies whenever a friendly
 * unit within Radius takes direct damage. The field has no effects of its own. Healing is driven
 * by the global direct-damage event: when the field is live and the damaged unit is an ally within
 * Radius of the owner, the other nearby allies are healed by a share of the damage. Large heals
 * also draw a link line. The field reference is kept across ability transfer and dropped once the
 * field is no longer live.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Interfaces;
using CydeTia.Util;
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    #region MartyrField (Healing)
    #region Ability MartyrField
    public class MartyrField : Ability
    {
        /// <summary>
        /// Heals below this amount draw no link line.
        /// </summary>
        public const float HealMediaThreshold = 20f;
        /// <summary>
        /// Heals at or above this get the full line width and alpha.
        /// </summary>
        public const float HealMediaEffectiveMax = 250f;

        public float Duration;
        public float HealRatio;
        public float Radius;

        /// <summary>
        /// The live field; it is set by CreateField, copied on transfer and cleared once it stops
        /// being live.
        /// </summary>
        public Field Field;
        /// <summary>
        /// UID of the damaged entity, which OnFriendlyHit uses as the line start.
        /// </summary>
        public ushort HitUID;
        /// <summary>
        /// Heal for the current damage event, set before hits are resolved.
        /// </summary>
        public float HealAmount;
        public MartyrField(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
            byte payload, float duration, float healRatio, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
            HealRatio = healRatio;
            Radius = radius;
            IsSageAbility = true;
        }
        protected MartyrField(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
            byte payload, float globalCooldown, ushort id, float duration, float healRatio, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
            HealRatio = healRatio;
            Radius = radius;
            // Only this constructor, which Clone uses, subscribes to the damage event; Dispose
            // unsubscribes.
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }
        public override void Activate()
        {
            CreateField(ClientManager.EByID[OwnerUID], ActivationPosition, 1f, 1f);
            base.Activate();
        }
        public override void ActivateRemote(float latency)
        {
            CreateField(ClientManager.EByID[OwnerUID], ActivationPosition, 1f - EstimatedLatency / Duration, 1f);
        }
        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (Field != null)
            {
                // Drops the reference once the field expires, so later events exit at the null
                // check.
                if (Field.IsLive() == 0)
                {
                    Field = null;
                    return;
                }
                Entity dealer = ClientManager.EByID[OwnerUID];
                Entity reciever = ClientManager.EByID[recieverUID];

                // Ignores damage to entities hostile to the owner.
                if (dealer.EntityIsEnemySmart(reciever))
                {
                    return;
                }
                // Collects allies within Radius of the owner, which is where the attached field
                // is.
                ClientManager.GetFriendlyCircleCollisions(this, dealer.Position2D, Radius, true, true);
                if (HitFriendlyEntityUIDs.Contains(reciever.UID))
                {
                    // Example: 80 damage at HealRatio 0.25 heals 20, exactly the line threshold.
                    HealAmount = damage * HealRatio;
                    HitUID = reciever.UID;
                    // Removes the damaged unit itself, so DoLocalHitLogic heals only the other
                    // allies in range.
                    HitFriendlyEntityUIDs.Remove(reciever.UID);
                    DoLocalHitLogic();
                }
                // Clears the lists in both cases, whether or not the damaged unit was in range.
                ClearHitLists();
            }
        }
        public override void OnFriendlyHit(ushort entityUID)
        {
            Entity entity = ClientManager.EByID[HitUID];
            Entity ownerE = ClientManager.EByID[entityUID];
            // Heals the ally being hit, passing the damaged entity's UID.
            ownerE.Heal(this, HealAmount, entity.UID, true, true);
            if (HealAmount >= HealMediaThreshold)
            {
                // Example: a heal of 125 gives 0.5, so the line is 1.75 wide at half alpha.
                float lerpAmount = Math.Min(HealAmount, HealMediaEffectiveMax) / HealMediaEffectiveMax;
                LineBatch.AddAttachedLine(entity, ownerE, MathHelper.Lerp(1f, 2.5f, lerpAmount), 1f,
                    DrawUtil.SetAlpha(DrawUtil.TargetReticleGreen, lerpAmount),
                    LineDataManager.Solid, 1f, 1f, 1f, true, 0f);
            }
        }
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            ClientManager.GetFriendlyCircleCollisions(this, ai.Position2D, Radius, true, true);
            FilterOutWObjectHits(HitFriendlyEntityUIDs);

            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, Radius, true, true);
            FilterOutWObjectHits(HitEnemyEntityUIDs);

            // Excludes the AI itself.
            HitFriendlyEntityUIDs.Remove(ai.UID);

            // Enemies times allies beyond the first, halved. Example: 3 enemies and 3 other allies
            // give 3 × 2 × 0.5 = 3, and with one ally or none the rating is 0.
            float rating = HitEnemyEntityUIDs.Count * Math.Max(HitFriendlyEntityUIDs.Count - 1, 0) * 0.5f;
            ClearHitLists();
            return rating;
        }
        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1f)
        {
            // Attached to target (the owner) rather than a fixed point, so it moves with the
            // owner; the effect array is empty.
            Field = new Field(
                FieldType.Null, true, false, OwnerUID, ID,
                Duration * durationLeftRatio, Radius, 0, target,
                new Cone(1f, ConeDataManager.MartyrField, ClientManager.EByID[OwnerUID].Faction.BrightTintV4),
                null, null, DrawUtil.TargetReticleGreen, "lightSustain", new FieldEffect[0]);
            ClientManager.ActiveFields.AddLast(Field);
        }
        public override Ability Clone()
        {
            return new MartyrField(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Duration, HealRatio, Radius);
        }
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            // Keeps the original's live field so healing continues for the new owner while the
            // field is live.
            MartyrField originalMF = (MartyrField)originalAbility;
            Field = originalMF.Field;
            base.SpecialCaseTransferLogic(originalAbility, newOwner);
        }
        public override void Dispose()
        {
            // Unsubscribes so a disposed ability no longer handles damage events.
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
            base.Dispose();
        }
    }
    #endregion
    #endregion
}
