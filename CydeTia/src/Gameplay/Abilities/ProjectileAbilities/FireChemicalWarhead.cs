/*
 * Homing rocket ability that chooses its target before firing and then launches a ChemicalWarhead
 * at it. UniqueCanActivate looks for enemy hits in a very large circle around the owner, filters
 * them by whether they are attached, and sorts them by distance. It then stores the owner of the
 * first hit's attach node in TargetUID, and Activate reads that value, so the check has to run
 * first. ActivateRemote rebuilds the projectile from networked activation data and predicts it
 * forward by the latency. Both paths finish in CommonActivate, which plays a sound and applies a
 * buff to the owner.
 */
using System;
using System.Collections.Generic;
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
  public class FireChemicalWarhead : HomingProjectileAbility
  {
    /// <summary>
    /// Speed handed to every ChemicalWarhead this ability creates; Clone carries it over to the
    /// copy.
    /// </summary>
    public float InitialSpeed;
    /// <summary>
    /// Scratch list handed to SortEnemyHitsByDistance; it is allocated in the constructor that
    /// Clone calls.
    /// </summary>
    private List<float> Distances;

    /// <summary>
    /// Concrutor for Server Side.
    /// </summary>
    /// <param name="pLifetime">Lifespan of the projectile</param>
    public FireChemicalWarhead(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
      float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius,
      string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
      byte maxPayload, float initialSpeed)
      : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius,
      pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
    {
			InitialSpeed = initialSpeed;
			IsRocketAbility = true;
    }
    /// <summary>
    /// Concrutor for Client Side.
    /// </summary>
    private FireChemicalWarhead(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
      float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewAngleCosine, float pScale, float pDamage, ushort pImpactRadius,
      string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
      float globalCooldown, ushort id, float initialSpeed)
      : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine, pScale, pDamage, pImpactRadius,
      pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, false)
    {
			InitialSpeed = initialSpeed;
      Distances = new List<float>();
    }

    public override bool UniqueCanActivate()
    {
      Entity owner = ClientManager.EByID[OwnerUID];

      // Empties the shared hit lists so results from an earlier query do not mix into this search.
      ClearHitLists();
      // A radius of 1e8 makes the search around the owner's 2D position effectively unbounded.
      ClientManager.GetEnemyCircleCollisions(this, owner.Position2D, 1e8f, false, true);
      // Filters candidates on each entity's IsAttached flag; the lookup below reads the chosen
      // hit's AttachNode.
      FilterOutHits(HitEnemyEntityUIDs, (e) => { return e.IsAttached; });
      if (HitEnemyEntityUIDs.Count > 0)
      {
        // After sorting, index 0 is the candidate that gets targeted.
        SortEnemyHitsByDistance(Distances);
        // The target is the entity that owns the hit's attach node, not the hit entity itself.
        TargetUID = ClientManager.EByID[HitEnemyEntityUIDs[0]].AttachNode.OwnerUID;
        return true;
      }
      else
      {
        // With no candidates, the AbilityNoTargetsFound message is shown only when
        // CanAddErrorMessage allows it, and activation is refused.
        if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityNoTargetsFound, null, 0f);
        return false;
      }
    }

    public override void Activate()
    {
			// Relies on the TargetUID chosen in UniqueCanActivate.
			ChemicalWarhead chemicalWarhead = new ChemicalWarhead(OwnerUID, TargetUID, this, InitialSpeed);
			ClientManager.AddProjectile(chemicalWarhead);
			base.Activate();
      CommonActivate();
    }

    public override void ActivateRemote(float latency)
    {
			ChemicalWarhead chemicalWarhead = new ChemicalWarhead(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, InitialSpeed);
			// Gives the copy the projectile ID received over the network so both sides refer to
			// the same projectile.
			chemicalWarhead.ID = ProjectileID; 
			// Moves the projectile forward by the time since NetworkActivationTime plus latency,
			// so it appears where the sender's copy already is.
			chemicalWarhead.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
			ClientManager.AddProjectile(chemicalWarhead);
      CommonActivate();
    }

    private void CommonActivate()
    {
			AudioManager.PlaySound3D(SBType.Shot, "echoFire", ref ActivationPosition, 1f);
			// Applies the F_Medium buff from the owner to itself, with a duration argument of 3.
			BuffManager.F_Medium.Apply(OwnerUID, OwnerUID, 3f, 0f, 0f);
    }

    public override Projectile CreateRemoteProjectile()
    {
			// The projectile is created with target UID 0.
			return new ChemicalWarhead(OwnerUID, ref ActivationPosition, ref ActivationDirection, 0, this, InitialSpeed);
    }

    /// <summary>
    /// Clones this ability.
    /// </summary>
    public override Ability Clone()
    {
      // Builds the copy through the private constructor, passing derived values such as max
      // distance, view cone cosine, global cooldown and ID.
      return new FireChemicalWarhead(Name, Type, Alignment, LifetimeOfProjectile,
        AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ViewConeAngleCosineOfProjectile,
        ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost,
				HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, InitialSpeed);
    }
  }
}
