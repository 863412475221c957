/*
 * Implements a passive pick-up ability: while its cooldown runs, an attached model on the owner
 * grows and fades in. Once ready, the nearest live manned entity found from the owner's position
 * is recorded as a friendly hit and the ability fires. Firing applies every configured buff to
 * that entity, plays its sound and effect media, bursts particles at the owner, and restarts the
 * cooldown by adding a null field to ClientManager.ActiveFields. The attached graphic is created
 * lazily from spawn and entity-added events for the owner, and remote clients replay the hit
 * through the hit packet pair.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
	public class RacePowerUp : Ability
	{
		public Buff[] Buffs;
		/// <summary>
		/// How long to apply the buffs once an entity is hit.
		/// </summary>
		public float Duration;
		public SBType SoundBank;
		public string SoundCue;
		/// <summary>
		/// Emissive tint used once the cooldown has finished; kept as a vector so CommonUpdate can
		/// copy it channel by channel.
		/// </summary>
		public Vector3 Tint;
		/// <summary>
		/// Colour form of the tint, used for the particle burst in OnFriendlyHit.
		/// </summary>
		private Color TintColor;
		public SimpleModel Model;
		/// <summary>
		/// Owner-attached model, null until a matching spawn or add event creates it, and
		/// CommonUpdate does nothing while it is null.
		/// </summary>
		private AttachedModel Graphic;
		public float Scale;
		public Vector3 AngularSpeeds;
		public InstanceMethod<Entity> EffectMedia;
		/// <summary>
		/// Emissive tint shown while the ability is still cooling down.
		/// </summary>
		private static Vector3 InactiveTint = new Vector3(1, 0, 0);

		public RacePowerUp(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
			float heatCost, float shieldCost, float hullCost, byte maxPayload, SimpleModel model, float scale, Vector3 angularSpeeds, Color tint,
			SBType soundBank, string soundCue, float duration, InstanceMethod<Entity> effectMedia,
			params Buff[] buffs)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
		{
			Model = model;
			Scale = scale;
			AngularSpeeds = angularSpeeds;
			TintColor = tint;
			Tint = tint.ToVector3();
			SoundBank = soundBank;
			SoundCue = soundCue;
			Duration = duration;
			EffectMedia = effectMedia;
			Buffs = buffs;
			IsPassiveAbility = true;
		}

		private RacePowerUp(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
			float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, SimpleModel model, float scale, Vector3 angularSpeeds, 
			Vector3 tint, Color tintColor, SBType soundBank, string soundCue, float duration, InstanceMethod<Entity> effectMedia,
			Buff[] buffs)
			: base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
		{
			Model = model;
			Scale = scale;
			AngularSpeeds = angularSpeeds;
			TintColor = tintColor;
			Tint = tint;
			SoundBank = soundBank;
			SoundCue = soundCue;
			Duration = duration;
			EffectMedia = effectMedia;
			Buffs = buffs;

			// Only instances built by Clone subscribe here; Dispose removes both handlers again.
			EventManager.OnSpawn += OnSpawn;
			EventManager.OnEntityAdded += OnEntityAdd;
		}

		#region Properties

		public override void Activate()
		{
			// Hit logic runs first so the entity picked in UpdateLocalAbilityLogic gets its buffs
			// before ClearHitLists empties the lists.
			DoLocalHitLogic();
			base.Activate();
			ClearHitLists();
			// A ratio of 1 restarts the full cooldown; this CreateField ignores the target,
			// position and radius arguments.
			CreateField(null, Vector2.Zero, 1);
		}

		public override void ActivateRemote(float latency)
		{
			// Shortens the remote copy's cooldown by the estimated delay, e.g. Cooldown 10 and
			// EstimatedLatency 0.2 give a ratio of 0.98 and 9.8 remaining.
			CreateField(null, Vector2.Zero, 1 - EstimatedLatency / Cooldown);
		}

		public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1.0F)
		{
			// The same CooldownRemaining value is handed to the new field as its duration
			// argument.
			CooldownRemaining = Cooldown * durationLeftRatio;
			ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, OwnerUID, ID,
				CooldownRemaining, 1, 0, Vector2.Zero,
				null, null, null, Color.White, ""));
		}

		public override void UpdateLocalAbilityLogic()
		{
			CommonUpdate();
			// The owner looks for a receiver only after the cooldown has finished; the lists are
			// cleared first so an earlier pick does not carry over.
			if (IsReady == 1)
			{
				HitEnemyEntityUIDs.Clear();
				HitFriendlyEntityUIDs.Clear();
				var owner = ClientManager.EByID[OwnerUID];
				// Scale is passed as the second argument, so the graphic size and this lookup
				// share one value; a null result leaves the ability waiting for a later update.
				var nearest = ClientManager.GetNearestLiveMannedEntity(owner.Position2D, Scale);
				if (nearest != null)
				{
					HitFriendlyEntityUIDs.Add(nearest.UID);
					// ForceCanActivate is set right before TryActivate so the activation goes
					// through from this update.
					ForceCanActivate = true;
					TryActivate(false);
				}
			}
			base.UpdateLocalAbilityLogic();
		}

		public override void UpdateRemoteAbilityLogic()
		{
			CommonUpdate();
			base.UpdateRemoteAbilityLogic();
		}

		private void CommonUpdate()
		{
			if (Graphic == null) return;
			// Fraction of the cooldown elapsed, capped at 1: Cooldown 20 with 5 remaining gives
			// 0.75, so the model is drawn at 75% of Scale with emissive alpha 0.3.
			float ready = Math.Min(1, 1 - CooldownRemaining / Cooldown);
			if (ready < 1)
			{
				Graphic.EmissiveTint.X = InactiveTint.X;
				Graphic.EmissiveTint.Y = InactiveTint.Y;
				Graphic.EmissiveTint.Z = InactiveTint.Z;
			}
			else
			{
				Graphic.EmissiveTint.X = Tint.X;
				Graphic.EmissiveTint.Y = Tint.Y;
				Graphic.EmissiveTint.Z = Tint.Z;
			}
			Graphic.ScaleEnd = Scale * ready;
			// Alpha tops out at 0.4 when fully ready.
			Graphic.EmissiveTint.W = ready * 0.4f;
		}

		public void OnSpawn(ushort uid)
		{
			CommonGraphicLogic(uid);
		}

		public void OnEntityAdd(ushort uid)
		{
			CommonGraphicLogic(uid);
		}

		private void CommonGraphicLogic(ushort uid)
		{
			// Built once, and only for events about the owner's entity, since both spawn and add
			// events can arrive for it.
			if (Graphic != null) return;
			if (uid == OwnerUID)
			{
				// Each angular speed is divided by 60 before being handed to the attached model.
				Graphic = ClientManager.AddAttachedModel(ClientManager.EByID[OwnerUID], Model, Color.Transparent, BlendType.Additive, float.MaxValue,
					20, 20, 0, 
					1, 1,
					0, 0, 0, 0,
					AngularSpeeds.X / 60, AngularSpeeds.Y / 60, AngularSpeeds.Z / 60, 1, false, 0.35f);
			}
		}

		public override void OnFriendlyHit(ushort entityUID)
		{
			// Buff time is reduced by the estimated latency, e.g. Duration 10 and EstimatedLatency
			// 0.15 give 9.85.
			float visualDuration = Duration - EstimatedLatency;
			for (int i = 0; i < Buffs.Length; i++)
				Buffs[i].Apply(OwnerUID, entityUID, visualDuration);

			// Play sound near owner of effected
			if (SoundCue != null)
				AudioManager.PlaySmartSound3D(SoundBank, SoundCue, ClientManager.EByID[entityUID]);

			// Play effect media
			if (EffectMedia != null)
				EffectMedia(ClientManager.EByID[entityUID]);

			// Burst at owner position
			ParticleCreator.Burst(ClientManager.EByID[OwnerUID].Position2D, Vector2.Zero, BurstDataManager.E_PowerUpDeath, TintColor, Scale, 1, 0, 1, false);
		}

		public override void OnEnemyHit(ushort entityUID)
		{
			// Enemy hits take the same path, so the buffs apply whatever the receiver's alignment.
			OnFriendlyHit(entityUID);
		}

		#endregion

		#region Networking

		public override void WriteUniqueActivationData()
		{
			// Paired with ReadActivationPacket below, which reads the same hit packet on the
			// receiving side.
			WriteOnActivateHitPacket();
		}

		public override void ReadActivationPacket()
		{
			ReadHitPacket();
		}

		#endregion

		public override void Dispose()
		{
			base.Dispose();
			// Matches the two subscriptions made in the cloning constructor.
			EventManager.OnSpawn -= OnSpawn;
			EventManager.OnEntityAdded -= OnEntityAdd;
		}

		public override Ability Clone()
		{
			// Passes Tint and TintColor separately so the clone keeps both as they are, and the
			// private constructor carries over the global cooldown and ID.
			return new RacePowerUp(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID,
				Model, Scale, AngularSpeeds, Tint, TintColor, SoundBank, SoundCue, Duration, EffectMedia,
				Buffs);
		}
	}
}
