/*
 * Records which entities and projectiles an ability's field touches, and sorts each into the
 * ability's enemy or friendly hit lists by checking whether the target's faction is in the owner's
 * enemy factions. Hits are recorded only when the owner entity is local, or when AlwaysEffect is
 * set. AlwaysEffect also makes RequiresPrediction true, so PredictionUpdate calls the ability's
 * hit callbacks directly under a temporarily swapped time-smooth multiplier. A one-time effect
 * remembers every target it has already handled so each is added once; a continuous effect instead
 * gets a minimum tick interval.
 */
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Gameplay.Fields.FieldEffects
{
    /// <summary>
    /// Base field effect for abilities.
    /// </summary>
    public class AbilityFieldEffect : FieldEffect
    {
        /// <summary>
        /// The ability causing this field effect.
        /// </summary>
        public Ability Ability;

        /// <summary>
        /// Whether or not this is a one time effect or a constant effect.
        /// </summary>
        public int OneTimeEffect;

        /// <summary>
        /// EntityUIDs that have been subjected to a one time field effect.
        /// </summary>
        private List<ushort> EffectedEntities;

        /// <summary>
        /// Projectiles that have been subjected to a one time field effect.
        /// </summary>
        private List<Projectile> EffectedProjectiles;

        /// <summary>
        /// When true, hits are recorded even on machines where the owner is not local, and
        /// prediction updates are requested.
        /// </summary>
        public bool AlwaysEffect;

        public override bool RequiresPrediction
        {
            get { return AlwaysEffect; }
        }

        public AbilityFieldEffect(Ability ability, int oneTimeEffect, float tickInterval, int effectsEnemyEntities, int effectsEnemyProjectiles, int effectsFriendlyEntities, int effectsFriendlyProjectiles)
            : base(tickInterval, effectsEnemyEntities, effectsEnemyProjectiles, effectsFriendlyEntities, effectsFriendlyProjectiles)
        {
            this.Ability = ability;
            this.OneTimeEffect = oneTimeEffect;

            // Only one-time effects allocate the dedup lists. For any other value they stay null,
            // and every read of them sits behind the same OneTimeEffect == 1 check.
            if (oneTimeEffect == 1)
            {
                this.EffectedEntities = new List<ushort>();
                this.EffectedProjectiles = new List<Projectile>();
            }
            else
            {
                // A continuous effect ticks no faster than once per sixtieth of a second; for
                // example a tick interval of 0 becomes about 0.0167.
                this.TickInterval = Math.Max(this.TickInterval, 1f / 60f);
            }
        }

        /// <summary>
        /// Adds the entity to the ability's appropriate friendly or enemy hit list.
        /// </summary>
        public override void DoEntityEffect(Entity entity, ref Circle circle)
        {
            // The owner is looked up by UID on every call, so the owner must still be registered
            // in EByID while the field is active.
            if (ClientManager.EByID[this.Ability.OwnerUID].IsLocal == 1 ||
                AlwaysEffect)
            {
                if (circle.Intersected == 1)
                {
                    if (this.OneTimeEffect == 1)
                    {
                        // Entities are deduplicated by UID, so a second intersection by the same
                        // entity returns before either hit list is touched.
                        if (this.EffectedEntities.Contains(entity.UID))
                        {
                            return;
                        }
                        this.EffectedEntities.Add(entity.UID);
                    }

                    // Any faction missing from the owner's enemy list, including the owner's own
                    // faction, counts as friendly.
                    if (ClientManager.EByID[this.Ability.OwnerUID].Faction.EnemyFactions.Contains(entity.Faction.Type))
                    {
                        this.Ability.HitEnemyEntityUIDs.Add(entity.UID);
                    }
                    else
                    {
                        this.Ability.HitFriendlyEntityUIDs.Add(entity.UID);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the projectile to the ability's appropriate friendly or enemy hit list.
        /// </summary>
        public override void DoProjectileEffect(Projectile projectile, ref Circle circle, float timeSmooth)
        {
            if (ClientManager.EByID[this.Ability.OwnerUID].IsLocal == 1 ||
                AlwaysEffect)
            {
                if (circle.Intersected == 1)
                {
                    if (this.OneTimeEffect == 1)
                    {
                        // Projectiles are deduplicated by reference, not by an ID.
                        if (this.EffectedProjectiles.Contains(projectile))
                        {
                            return;
                        }
                        this.EffectedProjectiles.Add(projectile);
                    }

                    // A projectile's side comes from the faction of its owning entity, looked up
                    // through the projectile's OwnerUID.
                    if (ClientManager.EByID[this.Ability.OwnerUID].Faction.EnemyFactions.Contains(ClientManager.EByID[projectile.OwnerUID].Faction.Type))
                    {
                        this.Ability.HitEnemyProjectiles.Add(projectile);
                    }
                    else
                    {
                        this.Ability.HitFriendlyProjectiles.Add(projectile);
                    }
                }
            }
        }

        public override void PredictionUpdate(Entity entity, ref EntityState state, ref Circle circle, float timeSmooth)
        {
            // Unlike the two Do*Effect methods, this path checks neither for a local owner nor for
            // one-time hits; it fires a callback on every intersecting prediction update.
            if (RequiresPrediction)
            {
                if (circle.Intersected == 1)
                {
                    // The global multiplier is set to this prediction step's timeSmooth so the hit
                    // callbacks scale by it, and it is restored afterwards for the rest of the
                    // frame.
                    float oldTimeSmoothMultiplier = ClientManager.TimeSmoothMultiplier;
                    ClientManager.TimeSmoothMultiplier = timeSmooth;
                    if (ClientManager.EByID[this.Ability.OwnerUID].Faction.EnemyFactions.Contains(entity.Faction.Type))
                    {
                        this.Ability.OnEnemyHit(entity.UID);
                    }
                    else
                    {
                        this.Ability.OnFriendlyHit(entity.UID);
                    }
                    ClientManager.TimeSmoothMultiplier = oldTimeSmoothMultiplier;
                }
            }
        }
    }
}
