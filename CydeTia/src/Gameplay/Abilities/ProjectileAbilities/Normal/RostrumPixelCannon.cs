/*
 * Fires RostrumPixel projectiles. The local owner creates one, plays the photon sound and sends an
 * activation packet, while remote clients rebuild the projectile from the networked position and
 * direction and advance it to make up for latency. Clone goes through the protected constructor so
 * max distance, global cooldown and ID carry over.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.GUI.Controls;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GUI;
using CydeTia.Audio;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
	public class RostrumPixelCannon : ProjectileAbility
	{
		public RostrumPixelCannon(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius,
			string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
			: base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, 
			energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			// Activation is tied to the Pressed button state for abilities built with this
			// constructor.
			ActivationState = ButtonWrapperState.Pressed;
		}

		protected RostrumPixelCannon(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius,
			string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
			: base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost,
			heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
		{
		}

		public override void Activate()
		{
			ClientManager.AddProjectile(new RostrumPixel(OwnerUID, this));

			AudioManager.PlaySound3D(SBType.Ability, "photon", ref ActivationPosition);
			// Sent after the local projectile is added so remote clients replay the same shot
			// through ActivateRemote.
			WriteActivationPacket();
		}

		public override void ActivateRemote(float latency)
		{
			RostrumPixel proj = new RostrumPixel(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
			// Takes the networked projectile ID so later messages about this projectile match the
			// sender's copy.
			proj.ID = ProjectileID;
			// Moves the projectile forward from its networked activation time by the given latency
			// before it is added.
			proj.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
			ClientManager.AddProjectile(proj);
			AudioManager.PlaySound3D(SBType.Ability, "photon", ref ActivationPosition);
		}

		public override Projectile CreateRemoteProjectile()
		{
			// Builds the projectile from the networked state without setting an ID or applying
			// prediction, unlike ActivateRemote.
			return new RostrumPixel(OwnerUID, ref ActivationPosition, ref ActivationDirection, this);
		}

		public override Ability Clone()
		{
			// Uses the protected constructor so MaxDistanceOfProjectile, GlobalCooldown and ID
			// carry over.
			return new RostrumPixelCannon(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage,
				ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
		}
	}
}
