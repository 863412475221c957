/*
 * Homing rocket ability that aims at targets the owner has marked with beacons. Activate collects
 * the owner's beacon target UIDs and keeps those within MaxDistanceOfProjectile and line of sight.
 * It picks the one closest to the owner's facing direction, removes that beacon from the owner,
 * and launches a SmartRocket at it. If no target is left, the rocket is launched with target 0.
 * ActivateRemote skips the search and uses the networked TargetUID, position and direction. It
 * also removes the same beacon and applies latency prediction.
 */
using System;
using CydeTia.GUI;
using CydeTia.Audio;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Util.DataStructures;
namespace CydeTia.Gameplay.Abilities.ProjectileAbilities
{
  public class FireSmartRocket : HomingProjectileAbility
  {
    /// <summary>
    /// Concrutor for Server Side.
    /// </summary>
    /// <param name="pLifetime">Lifespan of the projectile</param>
    public FireSmartRocket(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
      float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius,
      string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
			byte maxPayload, float initialSpeed)
      : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius,
      pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
    {
			InitialSpeed = initialSpeed;
			IsRocketAbility = true;
			ActivationState = ButtonWrapperState.Pressed;
    }
    /// <summary>
    /// Concrutor for Client Side.
    /// </summary>
    private FireSmartRocket(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
      float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewAngleCosine, float pScale, float pDamage, ushort pImpactRadius,
      string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
      float globalCooldown, ushort id, float initialSpeed)
      : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine, pScale, pDamage, pImpactRadius,
      pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, false)
    {
			InitialSpeed = initialSpeed;
    }

    /// <summary>
    /// Picks the target from the owner's beacon targets in range and line of sight,
    /// closest to the facing direction, and launches the rocket at it.
    /// </summary>
    public override void Activate()
    {
			// The rocket is first built with the owner's current TargetUID; that value is
			// overwritten at launch with the beacon pick.
			SmartRocket smartRocket = new SmartRocket(OwnerUID, ClientManager.EByID[OwnerUID].TargetUID, this, InitialSpeed);
			Entity owner = ClientManager.EByID[OwnerUID];

			// The shared hit list is reused as the candidate list; AddUnique means a beacon target
			// listed twice counts once.
			HitEnemyEntityUIDs.Clear();
			for (int i = 0; i < owner.BeaconTargetUIDS.Count; ++i)
			{
				HitEnemyEntityUIDs.AddUnique(owner.BeaconTargetUIDS[i]);
			}
			FilterHitsByDistance(HitEnemyEntityUIDs, owner.Position2D, MaxDistanceOfProjectile);
      // Drops candidates whose line from the owner is blocked for projectiles.
      FilterHitsByLOS(HitEnemyEntityUIDs, owner.Faction.Type, owner.Position2D, 1f, ObstructType.Projectile);

      // Reduces the list to the candidate nearest the owner's facing direction; the pick is then
      // read from index 0.
      GetHitClosestToDirection(HitEnemyEntityUIDs, owner.Position2D, owner.SimulationState.FaceDirection);

      if (HitEnemyEntityUIDs.Count > 0)
      {
        TargetUID = HitEnemyEntityUIDs[0];
				// Firing consumes the beacon on the chosen target.
				owner.RemoveOwnedGeminiBeacon(TargetUID);
      }
      else
      {
        // With no valid beacon target the rocket still fires, with target 0.
        TargetUID = 0;
      }
      // Cleared again so the next use of the shared list starts empty.
      HitEnemyEntityUIDs.Clear();

			smartRocket.TargetUID = TargetUID;

			ClientManager.AddProjectile(smartRocket);
			base.Activate();
			AudioManager.PlaySound3D(SBType.Shot, "echoFire", ref ActivationPosition, 1f);
    }

    public override void ActivateRemote(float latency)
    {
			SmartRocket smartRocket = new SmartRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, InitialSpeed);
			smartRocket.ID = ProjectileID;
			smartRocket.TargetUID = TargetUID;
      smartRocket.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
			// The remote path removes the same beacon, so every client drops it from the owner.
			ClientManager.EByID[OwnerUID].RemoveOwnedGeminiBeacon(TargetUID);
			ClientManager.AddProjectile(smartRocket);
			AudioManager.PlaySound3D(SBType.Shot, "echoFire", ref ActivationPosition, 1f);
    }

		public override Projectile CreateRemoteProjectile()
		{
			// The projectile is created with target UID 0.
			return new SmartRocket(OwnerUID, ref ActivationPosition, ref ActivationDirection, 0, this, InitialSpeed);
		}

    /// <summary>
    /// Clones this ability.
    /// </summary>
    public override Ability Clone()
    {
      // Builds the copy through the private constructor, passing the derived max distance, view
      // cone cosine, global cooldown and ID.
      return new FireSmartRocket(Name, Type, Alignment, LifetimeOfProjectile,
        AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ViewConeAngleCosineOfProjectile,
        ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost,
				HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, InitialSpeed);
    }

		/// <summary>
		/// Speed passed to every SmartRocket this ability creates.
		/// </summary>
		public float InitialSpeed;
  }
}
