/*
 * Drives a stationary AI base built from attached modules. Each update turns its hub, shields,
 * repair modules and utility slots to fixed offsets from the base's rotation. Module deaths
 * trigger side effects: disabling the base, disabling every live attached entity, changing the
 * faction spawn timer, or killing the whole base when the hub goes. On spawn it registers a
 * faction waypoint path from its attach nodes, and attached repulsors add cone obstacles for enemy
 * pathfinding. Death plays a randomized sinking and tilting animation with fading alpha, followed
 * by a flash, a particle burst and a sound.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.GameStateManagement;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using System.IO;
using System.Collections.Generic;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
	public class AI_LargeBase : AI_SuperEntity
	{
		/// <summary>
		/// Duration passed to both disable buffs when the power plant module dies.
		/// </summary>
		private const float PowerPlantDisableTime = 30;
		public const float DeathAnimTime = 12;

		public AI_LargeBase(Hull hull, params Equipment[] equipment)
			: base(hull, equipment)
		{
			IsMobile = false;
		}

		protected AI_LargeBase(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
			: base(hull, isLocal, id, defaultEquipmentIDs, true, true)
		{
			// Only this constructor, used by both clone methods, sets the death animation length
			// and subscribes to attach events; Dispose unsubscribes.
			DeathAnimationTime = DeathAnimTime;
			IsMobile = false;

			EventManager.OnEntityAttached += OnEntityAttached;
		}

		#region Update

		public override void SpecialCaseAttachedEntityUpdate()
		{
			float baseAngle = SimulationState.Rotation;

			// Repair module and protection uses angle as well
			SetAttachedRotation("Hub", baseAngle);
			// Shields sit at quarter turns from the base angle and repair modules at the diagonals
			// between them, e.g. with a base angle of 0.5, NShield gets about 2.07 and NERep about
			// 1.29.
			SetAttachedRotation("EShield", baseAngle);
			SetAttachedRotation("NShield", baseAngle + (float)Math.PI / 2);
			SetAttachedRotation("WShield", baseAngle + (float)Math.PI);
			SetAttachedRotation("SShield", baseAngle - (float)Math.PI / 2);
			SetAttachedRotation("NERep", baseAngle + (float)Math.PI / 4);
			SetAttachedRotation("NWRep", baseAngle + (float)Math.PI / 2 + (float)Math.PI / 4);
			SetAttachedRotation("SWRep", baseAngle + (float)Math.PI + (float)Math.PI / 4);
			SetAttachedRotation("SERep", baseAngle - (float)Math.PI / 4);

			// Utility slots use the conditional setter with the same quarter-turn offsets as the
			// shields.
			SetAttachedRotationConditional("EUtil", baseAngle);
			SetAttachedRotationConditional("NUtil", baseAngle + (float)Math.PI / 2);
			SetAttachedRotationConditional("WUtil", baseAngle + (float)Math.PI);
			SetAttachedRotationConditional("SUtil", baseAngle - (float)Math.PI / 2);
		}

		public override void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
		{
			// The burst package covers only the remaining animation time, e.g. 12 minus 2 elapsed
			// leaves 10.
			ParticleCreator.AddBurstPackage(this, BurstDataManager.BP_BaseDeath, DeathAnimationTime - elapsedTime, 1, 1);

			base.OnDeathAnimationTrigger(elapsedTime, deathSeed);

			float randomNormal = (float)Rand.NextDouble();
			float randomUI = (float)Rand.NextDouble();

			// X tilt lies between π/12 and π/4, skewed toward the low end by the 1.5 power, given
			// a random sign and shrunk as randomNormal grows.
			DeathXRotation = MathHelper.Lerp(MathHelper.Pi / 12, MathHelper.Pi / 4, (float)Math.Pow(randomUI, 1.5)) *
				Math.Sign(Rand.NextDouble() * 2 - 1) * (float)Math.Pow(1 - randomNormal, 0.475f);
			// Z tilt and sink depth share randomNormal, so a deeper sink comes with a steeper Z
			// tilt and a smaller X tilt; randomNormal 0.5 gives about -0.445 and -425.
			DeathZRotation = MathHelper.Lerp(-MathHelper.Pi / 12, -MathHelper.Pi / 5, randomNormal);
			DeathYPosition = MathHelper.Lerp(-250, -600, randomNormal);

			AudioManager.PlaySmartSound3D(SBType.Explosion, "explosionMegaLongPart1", this, float.MaxValue);
			IsIncinerating = true;
		}

		public override void DeathAnimationUpdate(float elapsedDeathRatio)
		{
			// Square-root fade: three quarters of the way through the animation the hull is drawn
			// at alpha 0.5.
			Hull.Model.Alpha = (float)Math.Pow(1 - elapsedDeathRatio, .5f);
			base.DeathAnimationUpdate(elapsedDeathRatio);
		}

		public override void DoDeathMedia()
		{
			// The flash plays only when the base's bounding sphere is at least partly inside the
			// active camera's frustum.
			if (CameraManager.ActiveCamera.Frustum.Contains(BoundingSphere) != ContainmentType.Disjoint)
				PostProcessManager.PlayLargeExplosionFlash(this);

			ParticleCreator.Burst(this, Vector3.Zero, BurstDataManager.SB_LargeBaseDeath, 1.765f, Faction.BrightTint, 27, 4);
			AudioManager.PlaySound3D(SBType.Explosion, "explosionMegaLongPart2", DisplayState.Position, float.MaxValue, true);
		}

		protected override void OnSpawnLogic()
		{
			base.OnSpawnLogic();
			// The path's waypoints come from the hull's attach nodes in sorted key order.
			ClientManager.AddPath(new WaypointSystem.Path(FactionManager.OFactions[Faction.Type], 0.25f, 0, true, 
				Obstacle.ParseWaypointsFromAttachNodes(Hull.SortedAttachNodeKeys, Hull.EntityAttachNodes)));
		}

		public override void OnAttachedDeath(Entity deadAttached)
		{
			// --- Spawn module death ---
			if (deadAttached.GetHull().ID == HullManager.Util_Gravector.ID)
			{
				// An existing base gravector buff is cut to 5 rather than removed; the base itself
				// is then disabled with no end time.
				var gravector = GetBuffByID(BuffManager.S_GravectorBaseBuff.ID);
				if (gravector != null)
					gravector.DurationLeft = 5;

				// Disable player gravector as well as another layer of sanity to reset their anchor state and animation
				BuffManager.State_Disable.Apply(UID, UID, float.MaxValue, 0, 0);
			}
			
			// --- Power Plant Death ---
			if (deadAttached.GetHull().ID == HullManager.Util_PowerPlant.ID)
			{
				Entity target;
				// Every live entity in ActiveEntityUIDs gets both disable buffs from this base.
				for (int i = 0; i < ActiveEntityUIDs.Count; i++)
				{
					target = ClientManager.EByID[ActiveEntityUIDs[i]];
					if (target.Live == 1)
					{
						BuffManager.State_Disable.Apply(UID, target.UID, PowerPlantDisableTime, 0, 0);
						BuffManager.V_Disable.Apply(UID, target.UID, PowerPlantDisableTime, 0, 0);
					}
				}
			}

			if (deadAttached.GetHull().ID == HullManager.Util_PlexCapacitor.ID)
			{
				// Each plex capacitor death passes 15 to the faction's spawn timer.
				ClientManager.SpawnTimers[this.Faction.Type].AdjustMaxSpawnTime(15);
			}

			// --- Defensive Shield Death ---
			if (Hull.EntityAttachNodes["Hub"].AttachedUID == deadAttached.UID)
			{
				// Losing whatever sits in the Hub node ends the whole base; this check is a
				// separate if, so it still runs after any module check above has matched.
				DeathTriggered = true;
				// Destroy all of the other shit
				Entity target;
				// Walks backwards and rechecks the count on each pass in case a kill shrinks
				// ActiveEntityUIDs; only local, live entities other than the dead one are killed.
				for (int i = ActiveEntityUIDs.Count - 1; i >= 0; i--)
				{
					if (i >= ActiveEntityUIDs.Count) continue;
					target = ClientManager.EByID[ActiveEntityUIDs[i]];
					if (target.UID != deadAttached.UID && target.IsLocal == 1 && target.Live == 1)
					{
						// Copies the base's last hitter onto each killed entity so its kill is
						// attributed to whoever last hit the base.
						target.LastHitterUID = LastHitterUID;
						target.Kill(false);
					}
				}
			}
		}

		public void OnEntityAttached(Entity owner, string nodeName, Entity attached)
		{
			// Reacts only to large repulsors attached to this base.
			if (owner.UID == UID && attached.GetHull().ID == HullManager.Base_LargeRepulsor.ID)
			{
				// The cone uses 85% of the default repulsor cone radius and obstructs pathfinding
				// for the attached entity's faction enemies.
				ClientManager.AddObstacle(new O_Cone(attached, AbilityManager.Def_RepulsorCone.Radius * 0.85f, AbilityManager.Def_RepulsorCone.ConeAngle, ObstacleMaterialType.Metal),
					FactionManager.FactionEnemies[attached.Faction.Type], true, ObstructType.Pathfinding);
			}
		}

		protected override void DecideCurrentStrategy()
		{
			if (StrategyTimeRemaining <= 0)
			{
				// Once the strategy timer runs out, the base is set to Sleep with no end time.
				SetStrategy(AIStrategy.Sleep, float.MaxValue);
			}
		}

		protected override void SleepStrategyLogic()
		{
			// Sleeping still requests a desired angular velocity ratio of 1.
			DesiredAngularVelocityRatio = 1;
		}

		#endregion

		/// <summary>
		/// Clones this entity into a simple entity without anything fancy such as updating or connecting for
		/// performancebuffs.
		/// </summary>
		public override Entity Clone(BinaryReader reader)
		{
			// The hull is chosen by a ushort ID read from the stream; the copy is non-local and
			// has no default equipment IDs.
			return new AI_LargeBase(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
		}

		public override Entity CloneAsLocal()
		{
			// Same hull and ID, marked local.
			return new AI_LargeBase(Hull, 1, ID, null);
		}

		public override void Dispose()
		{
			EventManager.OnEntityAttached -= OnEntityAttached;
			base.Dispose();
		}
	}
}
