/*
 * Gives its owner's mines extra damage that grows with how long each mine has existed. When one of
 * the owner's mines appears, OnProjectileCreation records the game time at which it effectively
 * came into being and attaches a reversed power-up effect to it. When that mine hits an enemy,
 * OnProjectileHit deals direct damage scaled by the mine's age and forgets the entry. The two
 * handlers share only the dictionary of creation times, keyed by projectile ID.
 */
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using System.Collections.Generic;
using System.Linq;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class HarvestMineCores : Ability
    {
        public float DamageRatioPerSecond;
        public Dictionary<ushort, float> MineCreationTimes;

        public HarvestMineCores(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, 
            float heatCost, float shieldCost, float hullCost, byte payload, float damageRatioPerSecond)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            DamageRatioPerSecond = damageRatioPerSecond;
        }

        protected HarvestMineCores(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, 
            float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float damageRatioPerSecond)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            DamageRatioPerSecond = damageRatioPerSecond;
            DoActivationCostLogic = false;
            // Subscriptions happen here and not in the public constructor, so only instances built
            // through this constructor (as Clone does) listen to events. Dispose must run to
            // remove them, or the handlers keep firing.
            EventManager.OnProjectileHit += OnProjectileHit;
            EventManager.OnProjectileCreation += OnProjectileCreation;
            MineCreationTimes = new Dictionary<ushort, float>();
        }

        public void OnProjectileCreation(Projectile projectile)
        {
            if (projectile.OwnerUID == OwnerUID && projectile.IsMine && !MineCreationTimes.ContainsKey(projectile.ID))
            {
                // Back-dates the entry by the mine's age, so a mine that is already partway
                // through its life counts from its real start. At game time 100 s, with Lifetime
                // 20 and LifetimeRemaining 17, the stored time is 97.
                MineCreationTimes.Add(projectile.ID, ClientManager.TotalElapsedGameTimeSeconds - (projectile.Lifetime - projectile.LifetimeRemaining));

                TempEmitter emitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, 60f, TempEmitterDataManager.PowerUp, ClientManager.EByID[OwnerUID].Faction.BrightTint,
                    projectile, projectile.BoundingSphere.Radius * 3f, 0.8f);
                emitter.PlayInReverse = 1;
                // Shortens the effect by the same age, so it stays in step with a mine that is
                // older than zero.
                emitter.DurationLeft -= projectile.Lifetime - projectile.LifetimeRemaining;
            }
        }

        public void OnProjectileHit(Projectile projectile, ushort hitUID, bool isEnemy)
        {
            if (projectile.OwnerUID == OwnerUID)
            {
                // Only hits on enemies by tracked mines pay out; any other hit leaves the entry in
                // place.
                if (isEnemy && MineCreationTimes.Keys.Contains(projectile.ID))
                {
                    Entity hit = ClientManager.EByID[hitUID];
                    // The bonus is ratio × mine damage × age. For example, ratio 0.1, damage 50
                    // and a mine created 4 s ago deal 20 extra.
                    hit.DealDirectDamage(this, DamageRatioPerSecond * projectile.Damage * 
                        (ClientManager.TotalElapsedGameTimeSeconds - MineCreationTimes[projectile.ID]), OwnerUID, projectile.Position - hit.Position2D, false);
                    // Removing the entry means each mine pays the bonus at most once.
                    MineCreationTimes.Remove(projectile.ID);
                }
            }
        }

        public override Ability Clone()
        {
            return new HarvestMineCores(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, DamageRatioPerSecond);
        }

        public override void Dispose()
        {
            EventManager.OnProjectileHit -= OnProjectileHit;
            EventManager.OnProjectileCreation -= OnProjectileCreation;
            base.Dispose();
        }
    }
}
