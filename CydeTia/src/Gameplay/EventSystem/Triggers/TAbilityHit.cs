/*
 * Counts hits by abilities and projectiles that pass three optional filters, advancing the counter
 * trigger on each one. Initialize subscribes both handlers to EventManager and Dispose
 * unsubscribes them, so counting happens only between those two calls. Projectile hits are turned
 * into ability hits and go through the same checks.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Projectiles;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TAbilityHit : CounterTrigger
    {
        public ETargets Activators;
        public ETargets Targets;
        public EAbilities Abilities;

        public TAbilityHit(ETargets validActivators, ETargets targets, EAbilities abilities, ushort numHitsNeeded, string message = null)
            : base(numHitsNeeded, message)
        {
            Activators = validActivators;
            Targets = targets;
            Abilities = abilities;
        }

        public override void Initialize()
        {
            EventManager.OnAbilityEntityHit += OnAbilityHit;
            EventManager.OnProjectileHit += OnProjectileHit;
            base.Initialize();
        }

        public override void Dispose()
        {
            EventManager.OnAbilityEntityHit -= OnAbilityHit;
            EventManager.OnProjectileHit -= OnProjectileHit;
            base.Dispose();
        }

        /// <summary>
        /// A null filter passes. The hit counts only when activator, target and ability all pass,
        /// with the activator being the ability's owner looked up in ClientManager.EByID.
        /// </summary>
        public void OnAbilityHit(Ability ability, Entity entity, bool isEnemy)
        {
            bool valid1 = true;
            bool valid2 = true;
            bool valid3 = true;
            if (Activators != null)
            {
                valid1 = Activators.CheckValid(ClientManager.EByID[ability.OwnerUID], false);
            }
            if (Targets != null)
            {
                valid2 = Targets.CheckValid(entity, false);
            }
            if (Abilities != null)
            {
                valid3 = Abilities.CheckValid(ability);
            }
            if (valid1 &&
                valid2 &&
                valid3)
            {
                Increment();
            }
        }

        public void OnProjectileHit(Projectile projectile, ushort hitUID, bool isEnemy)
        {
            // Resolves the ability from the owner's Abilities by the projectile's AbilityID and
            // the hit entity by hitUID, then applies the ability-hit checks.
            OnAbilityHit(ClientManager.EByID[projectile.OwnerUID].Abilities[projectile.AbilityID], ClientManager.EByID[hitUID], isEnemy);
        }

        public override EventTrigger Clone()
        {
            // The copy shares the same filter objects and keeps CountRequired and ProgressMessage.
            return new TAbilityHit(Activators, Targets, Abilities, CountRequired, ProgressMessage);
        }

        public override string ToString()
        {
            return "[TAbilityHit] - Activators: " + ETargets.ToString(Activators) + ", Targets: "
                + ETargets.ToString(Targets) + ", Abilities: " + EAbilities.ToString(Abilities) + ", " + ProgressString();
        }
    }
}
