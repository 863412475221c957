/*
 * May spawn a moving afterimage of the owner that acts as an AI decoy after the owner lands a
 * damaging hit. OnDealDirectDamage runs on the owner's local client and rolls a chance that grows
 * with damage. On success it calls TryActivate with the hit entity as target. Activate works out
 * the afterimage velocity and rotation, and CommonActivate spawns the image, plays a sound and
 * registers the decoy. Velocity and rotation travel in the packet so remote clients can build the
 * same afterimage.
 */
using Microsoft.Xna.Framework;
using System;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Audio;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
	public class ReflectedDecoy : Ability
	{
		public const float DamageCap = 240;
		/// <summary>
		/// Precomputed 1/240, so the chance roll multiplies instead of dividing.
		/// </summary>
		public static float DamageCapReciprocal = 1f / DamageCap;

		public float Duration;
		private Vector2 ActivationVelocity;
		private float ActivationRotation;


		public ReflectedDecoy(string name, AbilityType type, AbilityAlignment alignment,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
			float duration)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
		{
			Duration = duration;
			IsHologramAbility = true;
		}

		protected ReflectedDecoy(string name, AbilityType type, AbilityAlignment alignment,
			float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
			float globalCooldown, ushort id, float duration)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
		{
			Duration = duration;
			EventManager.OnDealDirectDamage += OnDealDirectDamage;
		}

		public override void Activate()
		{
			Entity owner = ClientManager.EByID[OwnerUID];
			Entity target = ClientManager.EByID[TargetUID];

			Vector2 dir = target.Position2D - owner.Position2D;
			// Epsilon keeps the division finite when owner and target share a position.
			float dirMag = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) + MathUtil.Epsilon;

			dir.X = dir.X / dirMag;
			dir.Y = dir.Y / dirMag;

			ActivationVelocity.X = owner.VelocityDirection.X;
			ActivationVelocity.Y = owner.VelocityDirection.Y;
			// The speed used is the owner's current speed, capped at its maximum speed stat.
			ActivationVelocity *= Math.Min(owner.Statistics.Speed.Max, owner.VelocityMagnitude);

			// The capped velocity is reflected with respect to the unit direction toward the
			// target.
			ActivationVelocity = MathUtil.ReflectV2(ActivationVelocity, dir);

			// The facing toward the target, with Y negated, becomes the afterimage's rotation
			// about the vertical axis.
			ActivationRotation = (float)Math.Atan2(-dir.Y, dir.X);

			CommonActivate();

			base.Activate();
		}

		public override void ActivateRemote(float latency)
		{
			CommonActivate();
		}

		private void CommonActivate()
		{
			// The 2D activation data is lifted into 3D, with X and Y mapped to X and Z.
			GameModelAfterImage GMAfterImage = TransperencyAndDistortionManager.Instance.AddAfterImage(
				ClientManager.EByID[OwnerUID].GetGameModel(),
				new Vector3(ActivationPosition.X, 0, ActivationPosition.Y),
				new Vector3(0f, ActivationRotation, 0f),
				new Vector3(ActivationVelocity.X, 0, ActivationVelocity.Y),
				Duration, .25f, true);
			AudioManager.PlaySmartSound3D(SBType.Ability, "haunt", GMAfterImage);

			ClientManager.AddAIDecoy(OwnerUID, GMAfterImage, 0.5f, 0.5f, 0.5f);
		}

		public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
		{
			if (ability != null && dealerUID == OwnerUID && ClientManager.EByID[OwnerUID].IsLocal == 1)
			{
				// The chance is damage / 240. A 60-damage hit triggers 25% of the time, and 240 or
				// more always triggers.
				if (damage * DamageCapReciprocal > ClientManager.Rand.NextDouble())
				{
					TargetUID = recieverUID;
					TryActivate(false);
				}
			}
		}

		public override void WriteUniqueActivationData()
		{
			WriteActivationPosition();
			// Velocity and rotation are written in half precision after the position, in the same
			// order ReadActivationPacket reads them.
			NetManager.WriteAsHalfVector2(ActivationVelocity);
			NetManager.WriteAsHalfSingle(ActivationRotation);
		}

		public override void ReadActivationPacket()
		{
			ReadActivationPosition();
			ActivationVelocity = NetManager.ReadHalfVector2();
			ActivationRotation = NetManager.ReadHalfSingle();
		}

		public override Ability Clone()
		{
			return new ReflectedDecoy(Name, Type, Alignment,
				Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
				GlobalCooldown, ID, Duration);
		}

		public override void Dispose()
		{
			EventManager.OnDealDirectDamage -= OnDealDirectDamage;
			base.Dispose();
		}
	}
}
