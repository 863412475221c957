/*
 * Ability that launches a world object at a randomised angle. Each activation first applies a
 * configured set of buffs to the owner. It then adds a random offset to LaunchRotation before the
 * base launch runs. It can always activate, and its AI scoring methods all return 1
 * unconditionally.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Audio;
namespace CydeTia.Gameplay.Abilities.RostrumAbilities
{
  public class RostrumParticleDisperse : LaunchWObject
  {
    /// <summary>
    /// 2π/3, or 120°; the random result is halved, so each activation shifts the rotation by at
    /// most ±60°.
    /// </summary>
    private static float MaxAngleBetweenParticleLaunches = MathHelper.TwoPi / 3f;

    /// <summary>
    /// Concrutor for Server Side.
    /// </summary>
    /// <param name="pLifetime">Lifespan of the projectile</param>
    public RostrumParticleDisperse(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
      float pMaxSpeed, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
			string dataName, float launchRotation, float duration, params ushort[] buffIDs)
      : base(name, type, alignment, pLifetime, pMaxSpeed, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, dataName, launchRotation)
    {
			Duration = duration;
      BuffIDs = buffIDs;
    }
    /// <summary>
    /// Concrutor for Client Side.
    /// </summary>
    protected RostrumParticleDisperse(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
      float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
      float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID,
      WObjectData data, float launchRotation, float duration, ushort[] buffIDs)
      : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName,
      cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID, data, launchRotation)
    {
      Duration = duration;
      BuffIDs = buffIDs;
    }

    public override bool UniqueCanActivate()
    {
      // No extra conditions are required to activate.
      return true;
    }

    public override void Activate()
    {
      // Launches at full charge whatever charge was built up.
      ChargeRatio = 1f;
      for (int i = 0; i < BuffIDs.Length; ++i)
      {
				// Each ID indexes BuffManager.Buffs; the buff is applied by the owner to itself
				// for Duration.
				BuffManager.Buffs[BuffIDs[i]].Apply(OwnerUID, OwnerUID, Duration, 0f, 0f);
      }
      // The offset is added to the running LaunchRotation, so it builds up over activations.
      // Example: NextDouble 0.75 gives Lerp(-2.094, 2.094, 0.75) = 1.047, and halving that adds
      // about 0.524 rad (30°).
      LaunchRotation += MathHelper.Lerp(-MaxAngleBetweenParticleLaunches, MaxAngleBetweenParticleLaunches, (float)(ClientManager.Rand.NextDouble())) * 0.5f;
      base.Activate();
    }

    public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
    {
      // The AI scores are the constant 1, whatever the ship's state.
      return 1f;
    }

    public override float ShouldActivateUniqueLogic(AIShip ai)
    {
      return 1f;
    }

    public override float ShouldBeginCharging(AIShip ai)
    {
      return 1f;
    }

    /// <summary>
    /// Clones this ability.
    /// </summary>
    public override Ability Clone()
    {
      // Looks up WObjectData again by DataName and passes the current, already offset
      // LaunchRotation. The copy shares the same BuffIDs array.
      return new RostrumParticleDisperse(Name, Type, Alignment, LifetimeOfProjectile,
        AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile,
        ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName,
        Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown,
        ID, WObjectData.DataByName[DataName], LaunchRotation, Duration, BuffIDs);
    }

    public ushort[] BuffIDs;
    public float Duration;
  }
}
