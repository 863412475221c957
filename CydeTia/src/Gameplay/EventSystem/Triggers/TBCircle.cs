/*
 * A mission trigger region shaped as a circle, placed either at a fixed position or on attached
 * targets, that reports overlap with circular objects and can mark itself with a buoy. On the
 * host, Initialize spawns the buoy object and a crosshair model scaled to the radius. Dispose
 * plays arrival feedback unless the mission is over or the gameplay screen is exiting, and then
 * sets the buoy's priority to zero. Clone rebuilds the trigger through the protected constructor
 * with every setting copied.
 */
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;
using CydeTia.GameStateManagement;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
	/// <summary>
	/// This is a BoundingVolumeTrigger that checks for whether an object is within a specified radius of a position
	/// </summary>
	public class TBCircle : BoundingVolumeTrigger
	{
		public float Radius;
		public bool AddBuoy;
		private WObject Buoy;

		/// <summary>
		/// Builds a circle fixed at a position.
		/// </summary>
		public TBCircle(float radius, Vector2 position, ETargets canBeTriggeredBy, ushort intersectionsNeeded, bool addWaypoint = false, bool mustBeLive = true, bool addBuoy = false)
			: base(position, canBeTriggeredBy, intersectionsNeeded, addWaypoint, mustBeLive)
		{
			Radius = radius;
			AddBuoy = addBuoy;
		}

		/// <summary>
		/// Builds a circle that follows the given targets.
		/// </summary>
		public TBCircle(float radius, ETargets attachedTo, ETargets canBeTriggeredBy, ushort intersectionsNeeded, bool addWaypoint = false, bool mustBeLive = true, bool addBuoy = false)
			: base(attachedTo, canBeTriggeredBy, intersectionsNeeded, addWaypoint, mustBeLive)
		{
			Radius = radius;
			AddBuoy = addBuoy;
		}

		protected TBCircle(float radius, Vector2 position, ETargets attachedTo, ETargets canBeTriggeredBy, ushort intersectionsNeeded, bool addWaypoint,
			bool mustBeLive, bool addBuoy)
			: base(position, attachedTo, canBeTriggeredBy, intersectionsNeeded, addWaypoint, mustBeLive)
		{
			Radius = radius;
			AddBuoy = addBuoy;

			SimpleModelManager.GetModelByName(WObjectData.WPBuoy.ModelNames[0]);
		}

		public override bool Intersects(Vector2 position, float radius)
		{
			Vector2 diff;
			diff.X = position.X - Position.X;
			diff.Y = position.Y - Position.Y;

			float dist = Radius + radius;
			// Compares squared lengths to avoid a square root. With R = 10, r = 5 and offset (9,
			// 12), 81 + 144 = 225 ≤ 225, so touching counts as intersecting.
			if (diff.X * diff.X + diff.Y * diff.Y <= dist * dist)
			{
				return true;
			}
			return false;
		}

		public override float GetRadius()
		{
			return Radius;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Buoy objects are created only on the host.
			if (AddBuoy && ClientManager.IsHost)
			{
				// Update runs before Position is read for the buoy's placement.
				Update();
				Buoy = ClientManager.CreateAndAddWObject(Position, Vector2.Zero, WObjectData.WPBuoy, 0, FactionType.CIR);

				ClientManager.AddAttachedModel(this, SimpleModelManager.CrossHair, DrawUtil.TargetReticleGreen, BlendType.Additive,
					float.MaxValue, Radius, Radius, 1.0f, 0.2f,
					0.2f, 1.0f, 0, 0, 0, 0, -WObjectData.WPBuoy.AngularVelocity.Y * 0.25f, 0, 0, false, 0.35f);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (AddBuoy)
			{
				// No sound or burst is played once the mission is complete or while the gameplay
				// screen is missing or exiting.
				if (!EventManager.MissionComplete && GameScreenManager.ActiveGameplayScreen != null 
					&& GameScreenManager.ActiveGameplayScreen.TransitionState != GameStateManagement.Enums.ScreenTransitionState.Exiting)
				{
					AudioManager.PlaySound(SBType.Ability, "waypointArrive");
					ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_CircleOutline, DrawUtil.TargetReticleGreen, Radius, 1.0f, 0);
				}
				if (Buoy != null)
				{
					Buoy.Priority = 0;
				}
			}
		}

		public override EventTrigger Clone()
		{
			return new TBCircle(Radius, Position, AttachedTo, Targets, CountRequired, AddWaypoint, MustBeLive, AddBuoy);
		}

		public override string ToString()
		{
			return CommonToString("TBCircle") + ", Radius: " + Radius;
		}
	}
}
