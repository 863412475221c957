/*
 * Projectile ability that fires a rocket each time its local owner really activates a movement
 * ability, and shortens the remaining cooldowns of the owner's movement abilities when that rocket
 * hits. Event subscriptions are made only in the protected constructor used by Clone and removed
 * in Dispose. Locally, Activate creates the projectile and sends the activation packet; remote
 * clients rebuild it from the packet in ActivateRemote.
 */
using System;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Abilities.PassiveAbilities;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal {
   /// <summary>
   /// Fires a rocket whenever the owner actually activates a movement ability. When the rocket hits, the remaining
   /// cooldowns of the owner's movement abilities are reduced.
   /// </summary>
   public class DeadlyManuevers : ProjectileAbility {

      public const float CooldownAdjustOnHit = 0.2f;

      public DeadlyManuevers(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
         float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
         float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload) : base(name, type, alignment, pLifetime,
         pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost,
         shieldCost, hullCost, maxPayload) {

         IsRocketAbility = true;
      }

      protected DeadlyManuevers(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
         float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, 
         string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
         byte maxPayload, float globalCooldown, ushort ID) : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, 
         pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
         globalCooldown, ID) {
         DoActivationCostLogic = false;

         // Only this constructor, used by Clone, subscribes; the public one leaves the template
         // without handlers.
         EventManager.OnAbilityActivation += OnAbilityActivate;
         EventManager.OnProjectileHit += OnProjectileHit;
      }

      public override void Activate() {
         Longbow longbow = new Longbow(OwnerUID, this);

         ClientManager.AddProjectile(longbow);

         AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref ActivationPosition, 1f);

         WriteActivationPacket();
      }

      public override void ActivateRemote(float latency) {
         // The remote rocket uses the packet's position and direction, takes ProjectileID from the
         // packet, and is then given the network activation time and latency for prediction.
         Longbow longbow = new Longbow(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
         longbow.ID = ProjectileID;
         longbow.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
         ClientManager.AddProjectile(longbow);

         AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref ActivationPosition, 1f);
      }

      public override Projectile CreateRemoteProjectile() {
         return new Longbow(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
      }

      public void OnAbilityActivate(Ability activatedAbility, bool actualActivation) {
         // Fires only for real activations of movement abilities by this owner, and only on the
         // client where the owner is local; remote copies get the rocket through the packet
         // instead.
         if (actualActivation && activatedAbility.OwnerUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1 &&
            activatedAbility.IsMovementAbility) {
            TryActivate(false);
         }
      }

      public void OnProjectileHit(Projectile projectile, ushort hitUID, bool isEnemy) {
         // Matching both owner and ability ID ignores the owner's other projectiles; isEnemy is
         // not checked, so any hit counts.
         if (projectile.OwnerUID == OwnerUID && projectile.AbilityID == ID) {
            Entity e = ClientManager.EByID[OwnerUID];
            foreach (Ability ability in e.Abilities.Values) {
               if (ability.IsMovementAbility) {
                  // Each hit scales every movement ability's remaining cooldown by 0.8, so 5
                  // seconds left becomes 4, and two hits give 3.2.
                  ability.MultiplyCooldownRemaining(0.8f);
               }
            }
         }
      }

      /// <summary>
      /// Both AI checks return zero weight, so AI scoring never picks this ability; it fires
      /// through movement activations.
      /// </summary>
      public override float ShouldSetAsActiveProjectileAbility(AIShip ai) {
         return 0;
      }

      public override float ShouldActivateUniqueLogic(AIShip ai) {
         return 0;
      }

      public override Ability Clone() {
         return new DeadlyManuevers(
            Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale,
            ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost,
            HullCost, MaxPayload, GlobalCooldown, ID);
      }

      public override void Dispose() {
         EventManager.OnAbilityActivation -= OnAbilityActivate;
         EventManager.OnProjectileHit -= OnProjectileHit;

         base.Dispose();
      }
   }
}
