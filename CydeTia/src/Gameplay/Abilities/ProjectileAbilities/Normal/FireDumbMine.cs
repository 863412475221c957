/*
 * Projectile ability that drops a DumbMine configured with friction, delay, flash settings and a
 * lighting particle. Locally, Activate creates the mine, plays a sound and sends an activation
 * packet that carries the owner's velocity after the base data. Remote clients read that velocity
 * and briefly put it on the owner while building and predicting their copy of the mine.
 * ShouldActivateUniqueLogic gives AI ships a weight for laying mines when they play aggressively.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal {
   /// <summary>
   /// A projectile ability that lays a mine which arms after a delay.
   /// </summary>
   public class FireDumbMine : ProjectileAbility {

      public float Friction;

      public float Delay;

      /// <summary>
      /// The name of another library particle to emit in addition to the appropriate trail.
      /// </summary>
      public string Lighting;

      public byte FlashSpeed;

      public float FlashRange;

      /// <summary>
      /// The owner's velocity at activation, read from the activation packet and applied to the owner while the
      /// remote mine is created and predicted.
      /// </summary>
      protected Vector2 ActivationVelocity;

      public FireDumbMine(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
         float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, string pLighting,
         float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
         float friction, float activationTime, byte flashSpeed, float flashRange) : base(name, type, alignment, pLifetime,
         pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost,
         shieldCost, hullCost, maxPayload) {
         Lighting = pLighting;
         Friction = friction;
         // The activationTime parameter is stored as Delay and passed on to every DumbMine.
         Delay = activationTime;
         FlashSpeed = flashSpeed;
         FlashRange = flashRange;

         IsMineAbility = true;

         // The public constructor also marks this as a mine ability and sets activation on button
         // press; the protected constructor used by Clone does not set these.
         ActivationState = ButtonWrapperState.Pressed;
      }

      protected FireDumbMine(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
         float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, 
         string pAnimationName, string pLighting, float cooldown, float energyCost, float heatCost, float shieldCost, 
         float hullCost, byte maxPayload, float globalCooldown, float friction, float activationTime, byte flashSpeed, 
         float flashRange, ushort ID) : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, 
         pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload,
         globalCooldown, ID) {
         Lighting = pLighting;
         Friction = friction;
         Delay = activationTime;
         FlashSpeed = flashSpeed;
         FlashRange = flashRange;
      }

      public override void Activate() {
         DumbMine mine = new DumbMine(OwnerUID, this, Friction, Delay, FlashSpeed, FlashRange, Lighting);

         ClientManager.AddProjectile(mine);

         AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);

         WriteActivationPacket();
      }

      public override void ActivateRemote(float latency) {
         Entity owner = ClientManager.EByID[OwnerUID];

         // The owner's full 3D velocity is saved so it can be restored once the mine exists.
         Vector3 restoreVelocity = owner.SimulationState.Velocity;
         owner.SimulationState.Velocity.X = ActivationVelocity.X;
         // The packet's 2D velocity maps X to X and Y to Z, the ground plane; the vertical
         // component is left as it was.
         owner.SimulationState.Velocity.Z = ActivationVelocity.Y;

         DumbMine mine = new DumbMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, Delay, FlashSpeed, FlashRange, Lighting);
         mine.ID = ProjectileID;
         // Creation and prediction both happen while the packet velocity is in place; the restore
         // follows them.
         mine.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
         ClientManager.AddProjectile(mine);

         owner.SimulationState.Velocity = restoreVelocity;

         AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
      }

      public override void WriteUniqueActivationData() {
         // Velocity is written after the base data, and ReadActivationPacket reads in the same
         // order; swapping either side misreads the packet.
         base.WriteUniqueActivationData();

         WriteOwnerVelocity();
      }

      public override void ReadActivationPacket() {
         base.ReadActivationPacket();

         ActivationVelocity = ReadOwnerVelocity();
      }

      public override Projectile CreateRemoteProjectile() {
         return new DumbMine(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, Delay, FlashSpeed, FlashRange, Lighting);
      }

      public override float ShouldActivateUniqueLogic(AIShip ai) {
         float weight = 0;
         if (ai.ActiveStrategy == AIStrategy.Aggressive) {
            if (ai.TargetUID != 0) {
               // With Piloting 1 and 400 units to the target this adds 0.6; beyond 1000 units it
               // adds nothing.
               weight += System.Math.Max(0f, ai.Piloting - ai.DistanceToTarget * 0.001f);
               // Adds Piloting times how directly the target moves toward the AI: head-on gives 1
               // × Piloting, moving away gives 0.
               weight += System.Math.Max(0f, Vector2.Dot(-ai.NormalizedVectorToTarget, ClientManager.EByID[ai.TargetUID].VelocityDirection)) * ai.Piloting;
            }

            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 1000f, true, true);
            // Each enemy within 1000 units adds 0.1, so three enemies add 0.3; ClearHitLists then
            // empties the hit list so this probe leaves no hits behind.
            weight += HitEnemyEntityUIDs.Count * 0.1f;
            ClearHitLists();
         }

         // Strategies other than Aggressive always score 0.
         return weight;
      }

      public override Ability Clone() {
         return new FireDumbMine(
            Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile,
            MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, 
            Lighting, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Friction,
            Delay, FlashSpeed, FlashRange, ID);
      }
   }
}
