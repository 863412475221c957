/*
 * Runs the shared state and per-tick logic for a set of charged-particle game modes. `Initialize`
 * sets up the collections, subscribes velocity restore to buff removal and adds a time-multiplier
 * control; `Unload` undoes the subscription and clears the state. `Update` runs the dark-energy
 * drift, the GPU grid and the emissive tint in that order each tick. The other public methods are
 * hooks called with an entity, obstacle or UID: movement for a player entity, collision, spawn and
 * death handlers for breakout, asteroid and surge play, spring and friction tuning for charge
 * links, and queries over the tracked time particles. State shared across calls includes
 * `EMBursts`, the breakout paddle, puck, counters and combo, and the `TimeParticles` list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Lines;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Rostrum;
using CydeTia.Graphics.ThreeDimensional.SpaceSpeck3D;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;

namespace CydeTia.Gameplay.Rostrum
{
	public static class RostrumManager
	{
		public static string EMParticleName = "EM Particle";
		public static Vector2 DesiredDarkEnergyForce = Vector2.Zero;
		/// <summary>
		/// Both EM buffs are copied from `BuffManager` in `Initialize`, so they hold whatever
		/// `BuffManager` has at that moment.
		/// </summary>
		public static Buff EMAttachBuff;
		public static Buff EMFrictionBuff;

		public const float MouseMoveSpeedDef = 24;

		public static int MaxParticles = 80;
		public static int MaxGridAccelerations = 100;
		/// <summary>
		/// Charge of one standard particle; `EMSpringLogic` and `EMFrictionLogic` scale their
		/// results against it, so changing it shifts both curves.
		/// </summary>
		public static int ParticleCharge = 80;

		public static float ParticleScale = 30;
		public static float ParticleMassRatio = .225f;

		public static Color PositiveColor = new Color(40, 80, 255, 255);
		public static Color NegativeColor = new Color(255, 80, 40, 255);
		public static Color NeutralColor = new Color(128, 128, 128, 255);

		public static float ParticleShotChargeTime = 1;
		public static float ParticleShotLaunchSpeed = 12;
		public static float ParticleTopSpeed = 30;

		public static float ParticleGrowthScale = .1f;
		public static float ParticleGrowthMass = 4;

		public static float EMAttachSpringConstant = .025f;
		public static float EMAttachSpringFriction = .935f;
		public static float EMAttachSpringOffset = 150;
		/// <summary>
		/// Worked value: 150 * 3.5 = 525, fixed when the class is first initialized; later edits to
		/// `EMAttachSpringOffset` do not update it.
		/// </summary>
		public static float EMAttachSpringBreakDistance = EMAttachSpringOffset * 3.5f;

		public static int TimeParticleBurstMultiple = 3;
		public static float NumTimeParticlesPerScaleRatioMin = 3;
		public static float NumTimeParticlesPerScaleRatioMax = 6;
		/// <summary>
		/// Last value returned by `TimeParticleControl`, kept between calls so each call eases from
		/// the previous result.
		/// </summary>
		public static float CurrentTimeDelta;
		/// <summary>
		/// Count of time particles within the nova radius of the local ship, recomputed from zero
		/// on every `TimeParticleControl` call.
		/// </summary>
		public static int EffectiveTimeParticleCount;
		public static float TimeParticleScale = 15;
		public static float TimeParticleLifetime = 8;
		public static float TimeParticleLifetimeDelta = 1;
		public static Color TimeParticleTint = new Color(255, 255, 170, 210);
		/// <summary>
		/// Time-particle projectiles scanned by the time-control and kill/collision queries below;
		/// created in `Initialize` and set to null in `Unload`.
		/// </summary>
		public static LinkedList<Projectile> TimeParticles;
		public static float TimeParticleDelta = -.015f;
		public static float TimeDeltaEase = .01f;
		public static float TimeParticleInitSpeed = 7.5f;
		public static float TimeParticleAccel = .3f;

		public static int TFreezeBeamCost = 3;
		public static int TFreezeNovaCost = 15;
		public static float TFreezeBeamDuration = 30;
		public static float TFreezeNovaRadius = 300;
		/// <summary>
		/// Squared once here, 300 * 300 = 90000, so distance tests can skip the square root.
		/// </summary>
		public static float TFreezeNovaRadiusSquared = TFreezeNovaRadius * TFreezeNovaRadius;
		public static float TFreezeNovaDuration = 1;
		/// <summary>
		/// Holds an entity's planar velocity by UID (X goes to velocity X, Y goes to velocity Z);
		/// `FrozenVelocityRestore` writes it back and removes the entry.
		/// </summary>
		public static Dictionary<ushort, Vector2> FrozenVelocities;

		public static Color AntiMatterTint = new Color(225, 125, 255, 255);
		public static Color DarkEnergyTintMin = new Color(60, 160, 235, 255);
		public static Color DarkEnergyTintMax = new Color(98, 198, 235, 255);

		public static float DarkEnergyForceMag_Def = .3f;
		public static float DarkEnergyEaseSpeed = .0125f;

		/// <summary>
		/// Roughly 1/750: a total charge of 375 gives a lerp factor of .5, and totals at or beyond
		/// ±750 saturate to the full positive or negative tint.
		/// </summary>
		private static float ChargeTintMultiplier = .0013333333f;
		private static float EmissiveTintEase = .1f;

		private static Color PositiveEmissiveTint = new Color(0, 255, 255, 255);
		private static Color NeutralEmissiveTint = new Color(0, 0, 0, 255);
		private static Color NegativeEmissiveTint = new Color(255, 120, 75, 255);
		private static Color TimeEmissiveTint = new Color(255, 255, 185, 255);

		public static float EMBurstForceMultiplier = 50;

		/// <summary>
		/// Current force after easing toward `DesiredDarkEnergyForce`; X maps to world X and Y to
		/// world Z.
		/// </summary>
		public static Vector2 DarkEnergyForce;
		/// <summary>
		/// Accumulated scroll offset fed to the space speck background each tick.
		/// </summary>
		public static Vector2 DarkEnergyPosition;
		public static float TotalCharge;
		public static Color EmissiveTint;
		/// <summary>
		/// Each entry packs a planar position in X and Y and a burst strength in Z; entries are
		/// appended by death and puck logic.
		/// </summary>
		public static List<Vector3> EMBursts;

		/// <summary>
		/// Optional callback run at the end of `UpdateEmissiveTint`, after `EmissiveTint` and
		/// `TotalCharge` are set for the tick.
		/// </summary>
		public static VoidDelegate SpecialEmissiveTintLogic;

		public static float MouseMoveSpeed = MouseMoveSpeedDef;
		public static RectangleF MouseMoveRect;
		/// <summary>
		/// Radius of the circle that `UpdateMouseMovementOnCircle` keeps the entity on, centered on
		/// the world origin.
		/// </summary>
		public static float MouseCircleRadius;

		/// <summary>
		/// Lines treated as the back barrier, gathered lazily on the first neutral hit and
		/// recolored as hits accumulate.
		/// </summary>
		private static List<Line> BackBarrierLines;
		public static int MaxBackBarrierHits;
		public static int CurrentBackBarrierHits = 0;
		public static int MaxPaddleHits;
		public static int CurrentPaddleHits = 0;

		private static Field BreakOutPaddleField;
		private static O_Billiard BreakOutPaddleObstacle;
		public static float PaddleScale = 75;
		public static Color BreakOutPaddleTint = Color.White;
		private static Entity BreakOutPuck;
		private static int BreakOutCombo = 0;
		private static int BreakOutBarrierKills = 0;
		public const string TR_BreakOutCombo = "Combo";
		public const string TR_BreakOutBackBarrierKill = "Back Barrier Kill";
		public const string TR_BreakOutPaddleHit = "Paddle Hit";
		public const string TR_BreakOutBackBarrierHit = "Back Barrier Hit";

		public static float LightsOutGridSpace = 200;
		public static readonly Color LightsOnTint = new Color(60, 240, 255);

		public static float SurgeParticleScaleDown = .15f;
		public static float SurgeParticleGrowthRatio = 1;

		/// <summary>
		/// Sets up the per-session state. The frozen-velocity handler is subscribed here and
		/// unsubscribed in `Unload`, so calling this twice without `Unload` subscribes it twice.
		/// The `PD_Control` added to the game time multiplier makes `TimeParticleControl` feed the
		/// time scale.
		/// </summary>
		public static void Initialize()
		{
			EMAttachBuff = BuffManager.EMAttach;
			EMFrictionBuff = BuffManager.EMFriction;

			TimeParticles = new LinkedList<Projectile>();

			FrozenVelocities = new Dictionary<ushort, Vector2>();
			EventManager.OnBuffUnapply += FrozenVelocityRestore;

			ClientManager.GameTimeMultiplier.AddDelta(new PD_Control(TimeParticleControl, float.MaxValue));

			EMBursts = new List<Vector3>();

			DesiredDarkEnergyForce = Vector2.Zero;
			DarkEnergyForce = Vector2.Zero;

			MouseMoveSpeed = MouseMoveSpeedDef;
		}

		/// <summary>
		/// Order matters: dark energy changes velocities before the grid update, and the tint reads
		/// charge last.
		/// </summary>
		public static void Update()
		{
			UpdateDarkEnergy();

			RostrumGridGPU.Update();

			UpdateEmissiveTint();
		}

		/// <summary>
		/// Eases the force per axis toward the desired value, then pushes eligible entities and
		/// scrolls the background.
		/// </summary>
		private static void UpdateDarkEnergy()
		{
			MathUtil.Ease(ref DarkEnergyForce.X, DesiredDarkEnergyForce.X, DarkEnergyEaseSpeed, ClientManager.TimeSmoothMultiplier);
			MathUtil.Ease(ref DarkEnergyForce.Y, DesiredDarkEnergyForce.Y, DarkEnergyEaseSpeed, ClientManager.TimeSmoothMultiplier);

			//Apply Dark Energy Force to all entities, unless they are super entities, immovable, or not objects :(
			if (DarkEnergyForce.LengthSquared() > 0)
			{
				// The push is skipped while the force is exactly zero, which saves the loop over
				// every entity.
				Entity e;
				float multiplier;
				foreach (ushort entUID in ClientManager.EByID.Keys)
				{
					e = ClientManager.EByID[entUID];
					// Only live, movable world objects are pushed; super entities and the breakout
					// puck are left alone.
					if (e.Live != 0 && !e.IsSuperEntity && !e.IsImmovable && e.IsWObject && !ETargets.BreakoutPuck.CheckValid(e, false))
					{
						// The force is scaled by the entity's reciprocal mass, so heavier objects
						// accelerate less. With a force of (.3, 0) and a reciprocal mass of .5,
						// velocity X gains .15 per unit of time smoothing.
						multiplier = e.Statistics.Mass.MaxReciprocal * ClientManager.TimeSmoothMultiplier;
						e.SimulationState.Velocity.X += DarkEnergyForce.X * multiplier;
						e.SimulationState.Velocity.Z += DarkEnergyForce.Y * multiplier;
					}
				}
			}

			// Scaled by 10 so the background drifts faster than the entities; the offset keeps
			// growing for as long as the force is non-zero.
			DarkEnergyPosition += DarkEnergyForce * ClientManager.TimeSmoothMultiplier * 10;
			SpaceSpeck3DManager.PositionOffset = DarkEnergyPosition;
		}

		/// <summary>
		/// Sums `Charge.Max` over live entities, maps the sign and size of the sum to a target
		/// tint, mixes in a time-slow tint, then eases the RGB channels of `EmissiveTint` toward
		/// it.
		/// </summary>
		private static void UpdateEmissiveTint()
		{
			Entity e;
			float totalCharge = 0;
			foreach (ushort entUID in ClientManager.EByID.Keys)
			{
				e = ClientManager.EByID[entUID];
				if (e.Live != 0)
				{
					// Positive and negative charges cancel, so equal opposite charges leave the
					// tint neutral.
					totalCharge += e.Statistics.Charge.Max;
				}
			}

			Color newTint;
			if (totalCharge >= 0)
			{
				// The lerp factor is clamped to 1, so any total at or above about 750 gives the
				// full positive tint.
				newTint = Color.Lerp(NeutralEmissiveTint, PositiveEmissiveTint, Math.Min(1, totalCharge * ChargeTintMultiplier));
			}
			else
			{
				// For a negative total the multiplier is negated so the factor is positive. A
				// total of -375 gives .5 toward the negative tint.
				newTint = Color.Lerp(NeutralEmissiveTint, NegativeEmissiveTint, Math.Min(1, totalCharge * -ChargeTintMultiplier));
			}

			//Mix in Time if possible.
			newTint = Color.Lerp(newTint, TimeEmissiveTint,
				(ClientManager.GameTimeMultiplier.Max - ClientManager.GameTimeMultiplier.Value) / (ClientManager.GameTimeMultiplier.Max - ClientManager.GameTimeMultiplier.Min));

			//Blend new tint with current tint.
			float
				r = EmissiveTint.R,
				g = EmissiveTint.G,
				b = EmissiveTint.B;

			// The channels are eased as floats because `Color` stores bytes; the alpha of
			// `EmissiveTint` is never written here.
			float stiffness = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(EmissiveTintEase, ClientManager.TimeSmoothMultiplier);
			MathUtil.Ease(ref r, newTint.R, stiffness);
			MathUtil.Ease(ref g, newTint.G, stiffness);
			MathUtil.Ease(ref b, newTint.B, stiffness);

			// Adding .5 before the byte cast rounds to the nearest value instead of truncating.
			// For example, 127.6 becomes 128.
			EmissiveTint.R = (byte)(r + .5f);
			EmissiveTint.G = (byte)(g + .5f);
			EmissiveTint.B = (byte)(b + .5f);
			TotalCharge = totalCharge;

			if (SpecialEmissiveTintLogic != null)
			{
				SpecialEmissiveTintLogic();
			}
		}

		/// <summary>
		/// Moves the entity around a circle of radius `MouseCircleRadius` about the origin by
		/// turning its current direction by a small angle. Velocity is then set to the offset from
		/// the current position to the target point on the circle.
		/// </summary>
		public static void UpdateMouseMovementOnCircle(Entity e)
		{
			Vector2 dir = Vector2.Normalize(e.Position2D);

			float d;

			// Three degrees is the turn scale for gamepad input.
			float oneDTrigAngle = MathUtil.OneDegree * 3;

			if (InputManager.PrimaryController.Index != SPlayerIndex.KeyboardAndMouse)
			{
				// The stick is raised to the power 1.5 before the dot product, which softens small
				// deflections. A component of .5 becomes about .35.
				d = Vector2.Dot(ExtensionsUtil.Pow(InputManager.PrimaryController.ThumbSticks.Left, 1.5f), new Vector2(dir.Y, dir.X)) * oneDTrigAngle;
			}
			else
			{
				// Mouse input is scaled by the sensitivity option and `MouseMoveSpeed`, and
				// divided by `ClientManager.TS`.
				d = Vector2.Dot(SKeyboard.MouseDelta, new Vector2(dir.Y, dir.X)) * OptionsManager.Numbers["Game"]["Mouse Sensitivity"] * MouseMoveSpeed / ClientManager.TS;
			}

			// `d` is used as the rotation angle applied to the unit direction before it is scaled
			// back out to the circle radius.
			Vector2 nextPos = MathUtil.RotateVector2(dir, d) * MouseCircleRadius;
			e.SimulationState.Velocity.X = nextPos.X - e.Position2D.X;
			e.SimulationState.Velocity.Z = nextPos.Y - e.Position2D.Y;
			// After moving, the entity faces the center of the circle.
			e.LookAt(Vector2.Zero);
		}

		/// <summary>
		/// Gives the entity soft-bounded planar movement inside `MouseMoveRect` from stick or mouse
		/// input, with friction and a speed cap of 40. It also drives the breakout puck's drift and
		/// trail.
		/// </summary>
		public static void UpdateMouseMovement(Entity e)
		{
			Vector2 mDelta = new Vector2();
			float mouseMoveSpeedActual = 40; //Max Speed for consistency.

			float multiplier;

			if (InputManager.PrimaryController.Index != SPlayerIndex.KeyboardAndMouse)
			{
				// On a gamepad the stick maps to at most 40 * .1 = 4 units per tick; the stick Y
				// axis is negated.
				mDelta.X = InputManager.PrimaryController.ThumbSticks.Left.X * mouseMoveSpeedActual * .1f;
				mDelta.Y = InputManager.PrimaryController.ThumbSticks.Left.Y * -mouseMoveSpeedActual * .1f;
			}
			else
			{
				// The mouse Y delta is also negated below, so both input paths share the same sign
				// convention for Z.
				multiplier = OptionsManager.Numbers["Game"]["Mouse Sensitivity"] * MouseMoveSpeed / ClientManager.TS;
				mDelta.X = SKeyboard.MouseDelta.X * multiplier;
				mDelta.Y = -SKeyboard.MouseDelta.Y * multiplier;
			}

			// Outside the rectangle the entity is not clamped; velocity gains a fraction of the
			// overshoot each tick, pulling it back like a spring.
			float stiffness = MathUtil.CalculateEaseStiffnessSubjectToTimeSmooth(.25f, ClientManager.TimeSmoothMultiplier);

			if (e.SimulationState.Position.X > MouseMoveRect.Right)
			{
				e.SimulationState.Velocity.X += (MouseMoveRect.Right - e.SimulationState.Position.X) * stiffness;
			}
			else if (e.SimulationState.Position.X < MouseMoveRect.Left)
			{
				e.SimulationState.Velocity.X += (MouseMoveRect.Left - e.SimulationState.Position.X) * stiffness;
			}

			// Bottom is tested with `<` and Top with `>`, so this rectangle has Top at the larger
			// Z value.
			if (e.SimulationState.Position.Z < MouseMoveRect.Bottom)
			{
				e.SimulationState.Velocity.Z += (MouseMoveRect.Bottom - e.SimulationState.Position.Z) * stiffness;
			}
			else if (e.SimulationState.Position.Z > MouseMoveRect.Top)
			{
				e.SimulationState.Velocity.Z += (MouseMoveRect.Top - e.SimulationState.Position.Z) * stiffness;
			}

			e.SimulationState.Velocity.X += mDelta.X * ClientManager.TimeSmoothMultiplier;
			e.SimulationState.Velocity.Z += mDelta.Y * ClientManager.TimeSmoothMultiplier;
			// Friction is applied after input is added, so holding steady input settles at a speed
			// below the cap.
			e.SimulationState.Velocity *= MathUtil.FrictionSubjectToTimeSmooth(.8f, ClientManager.TimeSmoothMultiplier);

			float v = e.SimulationState.Velocity.Length();

			// Worked example: a velocity of length 50 is divided by 50 and multiplied by 40, which
			// keeps its direction at length 40.
			if (v > mouseMoveSpeedActual)
			{
				e.SimulationState.Velocity /= v;
				e.SimulationState.Velocity *= mouseMoveSpeedActual;
			}

			// The puck is looked up once; when none exists yet, every call searches again until
			// one appears.
			if (BreakOutPuck == null)
			{
				ETargets.BreakoutPuck.GetTargets(true);
				if (ETargets.BreakoutPuck.TargetUIDs.Count > 0)
				{
					BreakOutPuck = ClientManager.EByID[ETargets.BreakoutPuck.TargetUIDs[0]];
					// The first time the puck is found it gets a long-lived afterimage emitter
					// attached, sized to its radius times √2.
					TempEmitter t = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_AfterImage, float.MaxValue, TempEmitterDataManager.AfterImage, TimeParticleTint, BreakOutPuck, BreakOutPuck.GetRadius() * MathUtil.SqrtTwo, .025f);
					t.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["sageCircle"];
					t.Emitter.LifetimeMultiplier = .5f;
				}
			}
			else
			{
				// Each tick after that, the puck drifts toward negative X and adds an EM burst
				// whose strength is 10 times its speed.
				BreakOutPuck.SimulationState.Velocity.X -= .04f * ClientManager.TimeSmoothMultiplier;
				EMBursts.Add(new Vector3(BreakOutPuck.Position2D.X, BreakOutPuck.Position2D.Y, BreakOutPuck.VelocityMagnitude * 10));
			}
		}

		/// <summary>
		/// Stores the movement bounds and, only when `width` is positive, draws the four edges as
		/// lines.
		/// </summary>
		public static void MouseBoundSet(RectangleF rect, float width, Color tint, params LineData[] lineData)
		{
			MouseMoveRect = rect;
			if (width > 0)
			{
				LineBatch.AddDoubleLine(rect.TopLeft, rect.TopRight, width, float.MaxValue, tint, lineData);
				LineBatch.AddDoubleLine(rect.TopRight, rect.BottomRight, width, float.MaxValue, tint, lineData);
				LineBatch.AddDoubleLine(rect.BottomRight, rect.BottomLeft, width, float.MaxValue, tint, lineData);
				LineBatch.AddDoubleLine(rect.BottomLeft, rect.TopLeft, width, float.MaxValue, tint, lineData);
			}
		}

		/// <summary>
		/// Applies asteroid-mode rules each tick: screen-wraps entities and projectiles to the
		/// camera's view of the game plane, steers chasers toward the local ship, and switches off
		/// diagonal lens streaks on world objects. The incoming `e` is reused as a loop variable
		/// and not read.
		/// </summary>
		public static void UpdateAsteroidLogic(Entity e)
		{
			RectangleF screenRect = MathUtil.GetCameraGamePlaneIntersect(CameraManager.ActiveCamera);

			float boundary = .1f;

			ETargets.AllButAsteroidChaser.GetTargets(true);
			for (int i = 0; i < ETargets.AllButAsteroidChaser.TargetUIDs.Count; i++)
			{
				e = ClientManager.EByID[ETargets.AllButAsteroidChaser.TargetUIDs[i]];

				// Only player-controlled entities that actually wrapped call `ResolveTeleport`.
				if (ScreenWrap(e, screenRect) && e.IsPlayerControlled)
				{
					e.ResolveTeleport();
				}
			}

			foreach (FactionType ft in ClientManager.ActiveProjectiles.Keys)
			{
				for (LinkedListNode<Projectile> node = ClientManager.ActiveProjectiles[ft].First; node != null; node = node.Next)
				{
					Projectile p = node.Value;

					if (p.AbilityID != AbilityManager.Sage_Nova.ID) //Nova Dies On Contact Nearly Immediately... So just wrap it.
					{
						// Projectiles wrap using their bounding radius, so they leave one edge
						// fully before reappearing just outside the opposite one.
						float r = p.BoundingSphere.Radius;

						// The two checks run per axis with `else`, so at most one vertical and one
						// horizontal wrap happen per projectile per tick.
						if (p.Position.Y + r < screenRect.Bottom - boundary)
						{
							p.Position.Y = screenRect.Top + r;
						}
						else if (p.Position.Y - r > screenRect.Top + boundary)
						{
							p.Position.Y = screenRect.Bottom - r;
						}

						if (p.Position.X - r > screenRect.Right + boundary)
						{
							p.Position.X = screenRect.Left - r;
						}
						else if (p.Position.X + r < screenRect.Left - boundary)
						{
							p.Position.X = screenRect.Right + r;
						}
					}
				}
			}

			ETargets.AsteroidChaser.GetTargets(true);

			Vector2 dir = new Vector2();
			// Each chaser gains .1 units of velocity per unit of time smoothing along the unit
			// direction to the local ship.
			float accel = .1f * ClientManager.TimeSmoothMultiplier;

			for (int i = 0; i < ETargets.AsteroidChaser.TargetUIDs.Count; i++)
			{
				e = ClientManager.EByID[ETargets.AsteroidChaser.TargetUIDs[i]];

				dir.X = ClientManager.LocalShip.Position2D.X - e.Position2D.X;
				dir.Y = ClientManager.LocalShip.Position2D.Y - e.Position2D.Y;
				// The offset is normalized by hand so `dir` is a unit vector before it is scaled
				// by `accel`.
				float d = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y);
				dir.X /= d;
				dir.Y /= d;

				e.SimulationState.Velocity.X += dir.X * accel;
				e.SimulationState.Velocity.Z += dir.Y * accel;
			}

			// Any animated sprite that targets a world object and uses the `lensStreakDiag`
			// animation is switched off.
			ClientManager.ModifyAnimatedSprites(
				s => s.Target != null && s.Target is WObject && s.Animation == SpriteSheetManager.ParticleSheet.Animations["lensStreakDiag"],
				s => { s.IsActive = 0; }
			);
		}

		/// <summary>
		/// Wraps one entity across the rectangle `b` using its bounding radius and a .1 margin. It
		/// returns true only when the simulated position changed.
		/// </summary>
		private static bool ScreenWrap(Entity e, RectangleF b)
		{
			Vector3 prevPos = e.SimulationState.Position;
			float boundary = .1f;
			float r = e.BoundingSphere.Radius;

			// The 2D Y of the entity is compared against the rectangle's vertical edges, but the
			// write goes to world Z.
			if (e.Position2D.Y + r < b.Bottom - boundary)
			{
				e.SimulationState.Position.Z = b.Top + r;
			}
			else if (e.Position2D.Y - r > b.Top + boundary)
			{
				e.SimulationState.Position.Z = b.Bottom - r;
			}

			if (e.Position2D.X - r > b.Right + boundary)
			{
				e.SimulationState.Position.X = b.Left - r;
			}
			else if (e.Position2D.X + r < b.Left - boundary)
			{
				e.SimulationState.Position.X = b.Right + r;
			}

			// The display state is copied from the simulation state so the drawn position jumps
			// with the wrap.
			e.DisplayState = e.SimulationState;

			return prevPos != e.SimulationState.Position;
		}

		/// <summary>
		/// Appends to `list` the owner of every EMAttach debuff on `e`. An owner appears once per
		/// such debuff, and the list is not cleared first.
		/// </summary>
		public static void MartyrConnectBranch(Entity e, List<Entity> list)
		{
			for (int i = 0; i < e.Debuffs.Count; i++)
			{
				Buff b = e.Debuffs[i];
				if (b.ID == BuffManager.EMAttach.ID)
				{
					list.Add(ClientManager.EByID[b.OwnerUID]);
				}
			}
		}

		public static void Draw()
		{
			RostrumGridGPU.Draw();
		}

		public static void Unload()
		{
			TimeParticles.Clear();
			TimeParticles = null;

			FrozenVelocities.Clear();
			FrozenVelocities = null;
			EventManager.OnBuffUnapply -= FrozenVelocityRestore;

			SpecialEmissiveTintLogic = null;

			EMBursts = null;
			BackBarrierLines = null;
			BreakOutPuck = null;
			BreakOutPaddleField = null;
			BreakOutPaddleObstacle = null;
			CurrentBackBarrierHits = 0;
			CurrentPaddleHits = 0;

			BreakOutCombo = 0;
			BreakOutBarrierKills = 0;

			MouseMoveSpeed = MouseMoveSpeedDef;
		}


		/// <summary>
		/// Determines Particle Collisions
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="obstacle"></param>
		/// <param name="impusle"></param>
		/// <param name="damage"></param>
		public static void EMParticleAttach(Entity entity, Obstacle obstacle, float impusle, float damage)
		{
			// Links two oppositely charged world objects. Both must have non-zero charge, and the
			// obstacle must have a target.
			if (entity.Statistics.Charge.Max != 0 && entity.IsWObject && obstacle.Target != null)
			{
				ushort entUID = obstacle.Target.GetUID();
				if (entUID != 0)
				{
					Entity e = ClientManager.EByID[entUID];
					if (e.Statistics.Charge.Max != 0 && e.IsWObject)
					{
						// A negative product means the signs differ, so like charges never attach.
						if (e.Statistics.Charge.Max * entity.Statistics.Charge.Max < 0)
						{
							// The buff is applied in each direction separately, and only when that
							// owner does not already hold one on the other entity, so repeat
							// contacts add no duplicates.
							if (e.GetNumberOfDebuffsByID(EMAttachBuff.ID, entity.UID) == 0)
							{
								EMAttachBuff.Apply(entity.UID, entUID, float.MaxValue, 0, 0);
							}
							if (entity.GetNumberOfDebuffsByID(EMAttachBuff.ID, entUID) == 0)
							{
								EMAttachBuff.Apply(entUID, entity.UID, float.MaxValue, 0, 0);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds an endless field bound to the entity, carrying an `EMFieldEffect` built from the
		/// entity's charge at the moment of the call.
		/// </summary>
		public static void EMFieldAttach(ushort uid)
		{
			Entity e = ClientManager.EByID[uid];
			ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, false, false, uid, 0, float.MaxValue, 1, 1, e, null, null, null,
				Color.White, "", new EMFieldEffect(uid, e.Statistics.Charge.Max, 1, 0)));
		}

		/// <summary>
		/// Handler for `OnBuffUnapply`. When a `RostrumTFreezeFriction` buff ends and a velocity
		/// was saved for that entity, the velocity is written back and the entry is removed.
		/// </summary>
		public static void FrozenVelocityRestore(Buff buff)
		{
			if (buff.ID == BuffManager.RostrumTFreezeFriction.ID)
			{
				Entity e = ClientManager.EByID[buff.EffectedEntityUID];

				if (FrozenVelocities.ContainsKey(buff.EffectedEntityUID))
				{
					e.SimulationState.Velocity.X = FrozenVelocities[buff.EffectedEntityUID].X;
					e.SimulationState.Velocity.Z = FrozenVelocities[buff.EffectedEntityUID].Y;
					FrozenVelocities.Remove(buff.EffectedEntityUID);
				}
			}
		}


		/// <summary>
		/// Queues an EM burst at a dead world object. The strength is radius times 50, so a radius
		/// of 20 gives 1000.
		/// </summary>
		public static bool EMBurstLogic(Entity dead, Entity killer)
		{
			if (dead.IsWObject)
			{
				EMBursts.Add(new Vector3(dead.Position2D.X, dead.Position2D.Y, dead.BoundingSphere.Radius * EMBurstForceMultiplier));
			}
			return false;
		}

		public static void NeutralCollisionKillLogic(Entity entity, Obstacle obstacle, float impulse, float damage)
		{
			// Two neutral particles destroy each other on contact; every other pairing is ignored.
			if (entity.IsWObject && ((WObject)entity).Data.ID == WObjectData.R_NeutralParticle.ID && obstacle.Target != null)
			{
				ushort obstacleEntUID = obstacle.Target.GetUID();
				if (obstacleEntUID != 0)
				{
					Entity ent2 = ClientManager.EByID[obstacleEntUID];
					if (ent2.IsWObject && ((WObject)ent2).Data.ID == WObjectData.R_NeutralParticle.ID)
					{
						ent2.Kill(false);
						entity.Kill(false);
					}
				}
			}
		}

		/// <summary>
		/// When the spawned UID is the local ship, builds the breakout paddle around it. Any world
		/// object that spawns, the ship included, then gets a smoke-band trail.
		/// </summary>
		public static void BreakOutSpawnLogic(ushort uid)
		{
			Entity e;

			if (uid == ClientManager.LocalShip.UID)
			{
				e = ClientManager.EByID[uid];

				// The paddle field starts at `PaddleScale` radius and never expires on its own;
				// collision handlers shrink it and end it.
				BreakOutPaddleField = new Field(FieldType.Null, false, false, uid, 0, float.MaxValue, PaddleScale, 1, e, null, null, null,
				e.Faction.BrightTint, "");

				// The obstacle is registered against the ship faction's enemies, and its center
				// tracks the paddle field.
				BreakOutPaddleObstacle = (O_Billiard)ClientManager.AddObstacle(
					new O_Billiard(BreakOutPaddleField, BreakOutPaddleField.GetRadius(), 4, ObstacleMaterialType.EMParticle),
					e.Faction.EnemyFactions, true, Obstacle.ObstructAll
				);

				ClientManager.ActiveFields.AddLast(BreakOutPaddleField);

				ClientManager.AddAnimatedSprite("sageCircle", AnimationType.Loop, BlendType.Additive, BreakOutPaddleTint, 255, ref TDManager.ScaleAlphaRotationZero, .25f, ref TDManager.ScaleAlphaRotationZero, .25f, float.MaxValue, 1f, 1f, 0, 0, 0, 0, 0, BreakOutPaddleField, 0);
				ClientManager.AddAnimatedSprite("attract", AnimationType.Loop, BlendType.Additive, BreakOutPaddleTint, 255, ref TDManager.ScaleAlphaRotationZero, .25f, ref TDManager.ScaleAlphaRotationZero, .25f, float.MaxValue, 1f, 1f, 0, 0, 0, 0, -.025f, BreakOutPaddleField, 0);
				ClientManager.AddAnimatedSprite("attract", AnimationType.Loop, BlendType.Additive, BreakOutPaddleTint, 255, ref TDManager.ScaleAlphaRotationZero, .25f, ref TDManager.ScaleAlphaRotationZero, .25f, float.MaxValue, 1f, 1f, 0, 0, 0, 0, .016666f, BreakOutPaddleField, 6);
				ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, BreakOutPaddleTint, 255, ref TDManager.ScaleAlphaRotationZero, .25f, ref TDManager.ScaleAlphaRotationZero, .25f, float.MaxValue, 2, 2, 0, 0, 0, 0, .05f, BreakOutPaddleField, 0);
				ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, BreakOutPaddleTint, 255, ref TDManager.ScaleAlphaRotationZero, .25f, ref TDManager.ScaleAlphaRotationZero, .25f, float.MaxValue, 2, 2, 0, 0, 0, 0, -.05f, BreakOutPaddleField, 0);
			}

			// The entity is looked up again here because `e` is set only inside the local-ship
			// branch above.
			e = ClientManager.EByID[uid];
			if (e.IsWObject)
			{
				VStreamBatch.AddEmitter(float.MaxValue, .5f, "smokeBand", BlendType.Additive, e, ((WObject)e).Data.EmissiveTint, ((WObject)e).Data.EmissiveTint, 0, VStreamData.EngineSpeedFade, 1, 1, 2, .5f, 0, 0, -1, 1, -.25f, .25f, .5f, 1, .5f, 0, true, true);
			}
		}

		/// <summary>
		/// Runs three independent checks on each collision: charged entities hit by the paddle, the
		/// ship touching a charged entity, and paddle or ship contact with the puck.
		/// </summary>
		public static void BreakOutPaddleEnemyCollision(Entity entity, Obstacle obstacle, float impulse, float damage)
		{

			if (obstacle.Target == BreakOutPaddleField && entity.Statistics.Charge.Max != 0)
			{
				// Each charged entity that touches the paddle is destroyed, and the paddle wears
				// down.
				entity.Kill(false);

				CurrentPaddleHits++;
				// Worked example with `MaxPaddleHits` = 4: after one hit the ratio is .25 and the
				// luminosity is 1 - .1875 = .8125; after four hits the luminosity is .25.
				float ratio = CurrentPaddleHits / (float)MaxPaddleHits;
				float luminosity = 1 - (ratio * .75f);

				ParticleCreator.Burst(BreakOutPaddleField.GetPosition2D(), Vector2.Zero, BurstDataManager.E_Luminade, TimeParticleTint, BreakOutPaddleField.GetRadius() * 3, 1, 0, luminosity, false);

				InputManager.PrimaryController.SlowRumble.AddDelta(new PD_Spline(0, 1, 0, .75f, .25f, null, null, true));

				// The paddle shrinks linearly from `PaddleScale` toward the ship's own radius and
				// reaches it on the last allowed hit.
				float newScale = MathHelper.Lerp(PaddleScale, ClientManager.LocalShip.BoundingSphere.Radius, ratio);

				BreakOutPaddleField.Circle.Radius = newScale;
				BreakOutPaddleObstacle.Radius = newScale;

				AudioManager.PlaySound(SBType.Explosion, "darkOrbHit");

				// On the final hit the field's remaining duration is set to zero, which ends the
				// paddle.
				if (CurrentPaddleHits == MaxPaddleHits)
				{
					BreakOutPaddleField.DurationLeft = 0;
				}

				EventSystem.Triggers.TReg.Ping(TR_BreakOutPaddleHit, CurrentPaddleHits);
			}

			if (entity.UID == ClientManager.LocalShip.UID)
			{
				// The local ship dies when it touches any charged entity directly.
				ushort hitUID = obstacle.Target.GetUID();
				if (hitUID != 0)
				{
					Entity e = ClientManager.EByID[hitUID];
					if (e.Statistics.Charge.Max != 0)
					{
						ClientManager.LocalShip.Kill(false);
					}
				}
			}

			if ((obstacle.Target == BreakOutPaddleField && entity == BreakOutPuck)
				|| (entity.UID == ClientManager.LocalShip.UID && obstacle.Target == BreakOutPuck))
			{
				// The impulse sign is dropped so that its square root is defined. An impulse of
				// 100 gives a sound power of .7 and a rumble strength of 1.5.
				impulse = Math.Abs(impulse);
				AudioManager.PlaySound(SBType.Rostrum, "breakPuckHit").SetPowerRatio(MathHelper.Clamp((float)Math.Sqrt(impulse) * .07f, 0, 1));
				ClientManager.LocalShip.AddRumblePacket(.2f, (float)Math.Sqrt(impulse) * .15f, 0, 0, 0, 0);
				// Every paddle or ship contact with the puck resets the combo.
				BreakOutCombo = 0;
			}
		}

		/// <summary>
		/// Handles collisions where either side is the breakout puck and passes the other entity to
		/// `DoPuckEnemyHit`.
		/// </summary>
		public static void BreakOutPuckEnemyCollision(Entity entity, Obstacle obstacle, float impulse, float damage)
		{
			if (ETargets.BreakoutPuck.CheckValid(entity, false))
			{
				if (obstacle.Target.GetUID() != 0)
				{
					DoPuckEnemyHit(ClientManager.EByID[obstacle.Target.GetUID()]);
				}
			}
			else if (obstacle.Target is Entity && ETargets.BreakoutPuck.CheckValid((Entity)obstacle.Target, false))
			{
				DoPuckEnemyHit(entity);
			}
		}

		private static void DoPuckEnemyHit(Entity enemy)
		{
			// Only live, charged enemies count, so neutral objects neither die nor extend the
			// combo.
			if (enemy.Live == 1 && enemy.Statistics.Charge.Max != 0)
			{
				enemy.Kill(false);

				PostProcessManager.PlayTeleportFlash(.5f);
				BreakOutCombo++;

				EventSystem.Triggers.TReg.Ping(TR_BreakOutCombo, BreakOutCombo);
			}
		}

		public static void BreakOutBackBarrierCollision(Entity entity, Obstacle obstacle, float impulse, float damage)
		{
			// Matches only vertical capsule obstacles on the negative-X side hit by a world
			// object; that side is treated as the back barrier.
			if (obstacle is O_Capsule && obstacle.Position.X < 0 && obstacle.GetFaceDirection().X == 0 && entity.IsWObject)
			{
				// Charged objects reaching the barrier are destroyed and counted as barrier kills.
				// Neutral objects wear the barrier down instead.
				if (entity.Statistics.Charge.Max != 0)
				{
					entity.Kill(false);
					PostProcessManager.PlayTeleportFlash(.5f);
					BreakOutBarrierKills++;
					EventSystem.Triggers.TReg.Ping(TR_BreakOutBackBarrierKill, BreakOutBarrierKills);
				}
				else
				{
					BreakOutCombo = 0;

					if (BackBarrierLines == null || BackBarrierLines.Count == 0)
					{
						// The barrier lines are those left of the movement rectangle, right of the
						// mission's left boundary, and with zero X direction.
						BackBarrierLines = LineBatch.GetLines(l => l.BasePos.X < MouseMoveRect.Right && l.BasePos.X > MissionManager.CurrentMission.Boundaries.Left && l.Vertex.Direction.X == 0);
					}

					CurrentBackBarrierHits++;
					EventSystem.Triggers.TReg.Ping(TR_BreakOutBackBarrierHit, CurrentBackBarrierHits);


					// The barrier shifts from green toward red as the hits approach
					// `MaxBackBarrierHits`. With a maximum of 5, two hits give a ratio of .4.
					float ratio = CurrentBackBarrierHits / (float)MaxBackBarrierHits;
					for (int i = 0; i < BackBarrierLines.Count; i++)
					{
						BackBarrierLines[i].Vertex.Tint = Color.Lerp(Color.Green, Color.Red, ratio);
					}

					// On the last allowed hit the lines are hidden by zeroing their alpha, the
					// obstacle is removed and the snap effects play.
					if (CurrentBackBarrierHits == MaxBackBarrierHits)
					{
						if (BackBarrierLines.Count > 0)
						{
							ParticleCreator.Burst(BackBarrierLines[0].GetPosition2D(), BackBarrierLines[0].GetFaceDirection() * BackBarrierLines[0].Vertex.Length, BurstDataManager.L_RostrumRectCollision, BackBarrierLines[0].Vertex.Tint, 20, 2f, 1, 1);
							ParticleCreator.Burst(BackBarrierLines[0].GetPosition2D(), BackBarrierLines[0].GetFaceDirection() * BackBarrierLines[0].Vertex.Length, BurstDataManager.L_RostrumKillLaser, BackBarrierLines[0].Vertex.Tint, 15, 1f, 1, 1);
						}

						for (int i = 0; i < BackBarrierLines.Count; i++)
						{
							BackBarrierLines[i].Vertex.Tint.A = 0;
						}

						ClientManager.RemoveObstacle(obstacle);
						AudioManager.PlaySound(SBType.Rostrum, "breakWallSnap");
					}
					else
					{
						if (BackBarrierLines.Count > 0)
						{
							AudioManager.PlaySound(SBType.Rostrum, "breakWallHit");
							ParticleCreator.Burst(BackBarrierLines[0].GetPosition2D(), BackBarrierLines[0].GetFaceDirection() * BackBarrierLines[0].Vertex.Length, BurstDataManager.L_RostrumRectCollision, BackBarrierLines[0].Vertex.Tint, 20, 1f, 1, 1);
						}
					}
				}
			}
		}

		public static void MartyrKillCollision(Entity entity, Obstacle obstacle, float impulse, float damage)
		{
			// Kills a world object that touches a capsule whose line tint equals `Color.Red`
			// exactly.
			if (obstacle is O_Capsule && entity.IsWObject && obstacle.Target is Line && ((Line)obstacle.Target).Vertex.Tint == Color.Red)
			{
				entity.Kill(false);
			}
		}

		/// <summary>
		/// Splits a large dead asteroid into fragments placed evenly around a random start angle. A
		/// dead nova asteroid also fires a nova. It returns false in all cases.
		/// </summary>
		public static bool AsteroidDeathLogic(Entity dead, Entity killer)
		{
			float breakUpRatio = .75f;

			if (dead.IsWObject)
			{
				PostProcessManager.PlayTeleportFlash(dead.BoundingSphere.Radius * .0075f);
			}

			// A dead object splits only when 75% of its radius is at least 1.5 times the neutral
			// particle's scale.
			if (dead.IsWObject && dead.BoundingSphere.Radius * breakUpRatio >= WObjectData.R_NeutralParticle.Scale * 1.5f)
			{
				int count = ClientManager.Rand.Next(2, 4);
				// Worked example: with radius 40 and two fragments, the spawn distance is
				// sqrt(1600 * .5625 / 2) = sqrt(450), about 21.2.
				float spawnDist = (float)Math.Sqrt(dead.BoundingSphere.Radius * dead.BoundingSphere.Radius * breakUpRatio * breakUpRatio / count);

				float angleBase = MathHelper.TwoPi * (float)ClientManager.Rand.NextDouble();
				float angleStep = MathHelper.TwoPi / count;

				Vector2 dir = new Vector2();
				Vector2 position = new Vector2();
				Vector2 velocity = new Vector2();


				float chance;
				const float puckChance = .6f;
				const float treeChance = .95f;

				for (int i = 0; i < count; i++)
				{
					dir.X = (float)Math.Cos(angleBase);
					dir.Y = (float)Math.Sin(angleBase);

					position.X = dead.Position2D.X + dir.X * spawnDist;
					position.Y = dead.Position2D.Y + dir.Y * spawnDist;

					// Each fragment keeps the parent's velocity plus a random outward speed
					// between .5 and 2.
					float speed = MathHelper.Lerp(.5f, 2, (float)ClientManager.Rand.NextDouble());

					velocity.X = dead.Velocity2D.X + dir.X * speed;
					velocity.Y = dead.Velocity2D.Y + dir.Y * speed;

					chance = (float)ClientManager.Rand.NextDouble();

					WObjectData spawnData;

					// Draws below .6 spawn a puck, draws from .6 up to .95 spawn a chaser, and the
					// rest spawn a nova asteroid.
					if (chance < puckChance)
					{
						spawnData = WObjectData.R_BreakOutPuck;
					}
					else if (chance < treeChance)
					{
						spawnData = WObjectData.R_AsteroidChaser;
					}
					else
					{
						spawnData = WObjectData.R_AsteroidNova;
					}

					// Fragment scale, mass and charge all use the same multiplier, the spawn
					// distance over the template scale, so smaller fragments get proportionally
					// less of each.
					float mass = spawnDist / spawnData.Scale;
					// Nova fragments belong to the CIR faction, and every other fragment belongs
					// to FreeLancers.
					WObject entity = ClientManager.CreateAndAddWObject(position, velocity, spawnData, 0, spawnData.DisplayName == WObjectData.R_AsteroidNova.DisplayName ? FactionType.CIR : FactionType.FreeLancers);

					if (spawnData.DisplayName == WObjectData.R_AsteroidNova.DisplayName)
					{
						TempEmitter t = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSurge,
							3, TempEmitterDataManager.SageSurge, DrawUtil.BrightCIRBlue, entity, 55, .75f);
						t.PlayInReverse = 1;
						t.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["glitter"];
						AudioManager.PlaySmartSound3D(SBType.Loop, "sparks", entity);
						// Nova fragments get a 3-unit Doom buff, along with the reversed surge
						// effect and the sparks loop.
						BuffManager.Doom.Apply(entity.UID, entity.UID, 3, 0, 0);
					}

					entity.Statistics.ScaleMultiplier.MaxMultiplier = mass;
					entity.Statistics.Mass.MaxMultiplier = mass;
					entity.Statistics.Charge.MaxMultiplier = mass;

					angleBase += angleStep;
				}
			}

			if (dead.Name == WObjectData.R_AsteroidNova.DisplayName)
			{
				// A dying nova asteroid triggers the Sage Nova ability at its own position.
				dead.ForceAbilityActivation(AbilityManager.Sage_Nova.ID, 1, 0, false);
			}

			return false;
		}

		/// <summary>
		/// Randomizes neutral particles on spawn and gives chasers a trail and a looping sound.
		/// </summary>
		public static void AsteroidSpawnLogic(ushort uid)
		{
			Entity e = ClientManager.EByID[uid];

			if (e.Name == WObjectData.R_NeutralParticle.DisplayName)
			{
				MathUtil.GetCameraGamePlaneIntersect(CameraManager.ActiveCamera);

				// Scale and mass are multiplied by the same random factor from 2 to 4, so density
				// stays the same.
				float scale = MathHelper.Lerp(2, 4, (float)ClientManager.Rand.NextDouble());
				e.Statistics.ScaleMultiplier.Max *= scale;
				e.ScaleMultiplier = e.Statistics.ScaleMultiplier.Max;

				e.Statistics.Mass.Max *= scale;

				float angle = MathHelper.TwoPi * (float)ClientManager.Rand.NextDouble();

				// The launch speed is between 2 and 6 in a uniformly random direction on the
				// plane.
				float speed = MathHelper.Lerp(2, 6, (float)ClientManager.Rand.NextDouble());
				e.SimulationState.Velocity.X = (float)Math.Cos(angle) * speed;
				e.SimulationState.Velocity.Z = (float)Math.Sin(angle) * speed;
			}

			if (e.Name == WObjectData.R_AsteroidChaser.DisplayName)
			{
				VStreamBatch.AddEmitter(float.MaxValue, .5f, "smokeBand", BlendType.Additive, e, ((WObject)e).Data.EmissiveTint, ((WObject)e).Data.EmissiveTint, 0, VStreamData.Engine, 1, 1, 2, .5f, 0, 0, -1, 1, -.25f, .25f, .5f, 1, .5f, 0, true, true);

				AudioManager.PlaySmartSound3D(SBType.Loop, "hyperMessenger", e);
			}
		}

		public static void AsteroidCollisionLogic(Entity entity, Obstacle obstacle, float impulse, float damage)
		{
			// A collision involving a Rostrum puck destroys whichever sides are world objects.
			if (ETargets.RostrumPuck.CheckValid(entity, false) || ETargets.RostrumPuck.CheckValid(obstacle.Target as Entity, false))
			{
				if (entity.IsWObject)
				{
					entity.Kill(false);
				}
				if (obstacle.Target is Entity && ((Entity)obstacle.Target as Entity).IsWObject)
				{
					((Entity)obstacle.Target as Entity).Kill(false);
				}
			}

			if (ETargets.AsteroidChaser.CheckValid(entity, false))
			{
				entity.Kill(false);
			}

			if (ETargets.AsteroidChaser.CheckValid(obstacle.Target as Entity, false))
			{
				((Entity)obstacle.Target as Entity).Kill(false);
			}

			// Host damage is skipped while the host has an Invulnerability buff; the handler then
			// applies that buff for 3 units, so repeated contacts cannot stack damage.
			if (ETargets.Host.CheckValid(entity, false) && entity.GetNumberOfBuffsByID(BuffManager.E_Invulnerability.ID, 0) == 0)
			{
				PostProcessManager.PlayDamageDesaturate(1f, true);
				// Damage is MaxHP / (difficulty count - current difficulty index). With 4
				// settings, index 0 deals a quarter and index 3 deals full MaxHP.
				entity.DealDirectDamage(null, entity.MaxHP * (1f / (OptionsManager.DifficultySettings.Length - OptionsManager.GetCurrentDifficultyIndex())), entity.UID, Vector2.Zero, true);
				BuffManager.E_Invulnerability.Apply(entity.UID, entity.UID, 3, 0, 0);

				ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, new Color(160, 255, 180), 255, ref TDManager.AlphaRotationZero, .2f, ref TDManager.AlphaRotationZero, .5f, 3, 8, 8, 0, 0, 0, 0, .1f, entity, (byte)0);
			}
		}

		/// <summary>
		/// Surge-mode collision rules: the paddle charges what it touches, nodes absorb negative
		/// particles, charge passes between particles, and charged surge particles die on static
		/// geometry.
		/// </summary>
		public static void SurgeCollisionLogic(Entity entity, Obstacle obstacle, float impulse, float damage)
		{
			if (obstacle.Target == BreakOutPaddleField)
			{
				// Touching the paddle strips every surge-particle buff, and a neutral entity also
				// gains surge charge.
				entity.RemoveBuffsByID(BuffManager.RostrumSurgeParticle.ID, 99999, 0);

				if (entity.Statistics.Charge.Max == 0f)
				{
					BuffManager.RostrumSurgeCharge.Apply(entity.UID, entity.UID, float.MaxValue, 0, 0);
				}

				AudioManager.PlaySound(SBType.Rostrum, "breakPuckHit").SetPowerRatio(MathUtil.RandFloat(.55f, .65f, 1));
				ClientManager.LocalShip.AddRumblePacket(.1f, 1, 0, 1, 0, 0);
			}

			Entity node;

			// A node absorbs negatively charged entities and swaps one scale-down buff for a
			// scale-up buff.
			if (ETargets.Node.CheckValid(obstacle.Target as Entity, false) && entity.Statistics.Charge.Max < 0)
			{
				PostProcessManager.PlayTeleportFlash(1f);
				entity.Kill(false);

				node = (Entity)obstacle.Target;
				node.RemoveBuffsByID(BuffManager.RostrumDisperseScaleDown.ID, 1, 0);
				BuffManager.RostrumDisperseScaleUp.Apply(node.UID, node.UID, float.MaxValue, 0, 0);

				AudioManager.PlaySound(SBType.Rostrum, "absorb");
			}

			Entity hitEnt = obstacle.Target as Entity;

			// The two branches mirror each other: charge passes from a charged surge particle to a
			// neutral entity, whichever side of the collision the particle is on.
			if (hitEnt != null && hitEnt.Statistics.Charge.Max == 0 && entity.IsWObject && ((WObject)entity).Data.ID == WObjectData.R_SurgeParticle.ID
				&& entity.Statistics.Charge.Max != 0)
			{
				hitEnt.RemoveBuffsByID(BuffManager.RostrumSurgeParticle.ID, 99999, 0);
				BuffManager.RostrumSurgeCharge.Apply(hitEnt.UID, hitEnt.UID, float.MaxValue, 0, 0);
				BuffManager.F_VeryLight.Apply(hitEnt.UID, hitEnt.UID, 1, 0, 0);
				BuffManager.F_VeryLight.Apply(entity.UID, entity.UID, 1, 0, 0);
				EventSystem.Triggers.TReg.Ping("ParticleCollide", 1);
			}
			else if (entity.Statistics.Charge.Max == 0
				&& hitEnt != null && hitEnt.IsWObject && ((WObject)hitEnt).Data.ID == WObjectData.R_SurgeParticle.ID
				&& hitEnt.Statistics.Charge.Max != 0)
			{
				entity.RemoveBuffsByID(BuffManager.RostrumSurgeParticle.ID, 99999, 0);
				BuffManager.RostrumSurgeCharge.Apply(entity.UID, entity.UID, float.MaxValue, 0, 0);
				BuffManager.F_VeryLight.Apply(entity.UID, entity.UID, 1, 0, 0);
				BuffManager.F_VeryLight.Apply(hitEnt.UID, hitEnt.UID, 1, 0, 0);
				EventSystem.Triggers.TReg.Ping("ParticleCollide", 1);
			}


			// A UID of zero means the obstacle is not an entity. A surge particle hitting such an
			// obstacle other than the paddle is destroyed and reported as passed.
			if (obstacle.Target != BreakOutPaddleField && obstacle.Target.GetUID() == 0 && entity.IsWObject && ((WObject)entity).Data.ID == WObjectData.R_SurgeParticle.ID)
			{
				entity.Kill(false);
				EventSystem.Triggers.TReg.Ping("ParticlePassed", 1);
			}
		}

		/// <summary>
		/// Scales the spring by the pair's combined absolute charge relative to two standard
		/// particles. At 80 + 80 the percent is 1 and the base constants apply unchanged.
		/// </summary>
		public static void EMSpringLogic(Entity owner, Entity effected, SpringGrappleBuff buff)
		{
			float combined = Math.Abs(owner.Statistics.Charge.Max) + Math.Abs(effected.Statistics.Charge.Max);
			float percent = combined / (ParticleCharge + ParticleCharge);

			// Worked example: a percent of .25 gives an offset of about 150 * .66 = 99 and a
			// spring constant of about .025 * .31 = .0077, so weaker pairs sit closer with softer
			// springs.
			buff.SpringOffset = EMAttachSpringOffset * (float)Math.Pow(percent, .3f);
			buff.SpringConstant = EMAttachSpringConstant * (float)Math.Pow(percent, .85f);
			// Friction is divided by percent^.125, so it rises as the combined charge falls.
			buff.Friction = EMAttachSpringFriction * (1f / (float)Math.Pow(percent, .125f));
		}

		/// <summary>
		/// Charges at or below one standard particle give friction 1. For a charge of 880, (800 /
		/// 80) * .01 = .1, its square root is about .316, and friction becomes .684. The result is
		/// clamped to [.001, 1].
		/// </summary>
		public static void EMFrictionLogic(Entity owner, Entity effected, FrictionBuff buff)
		{
			float charge = Math.Abs(owner.Statistics.Charge.Max);

			buff.Friction = MathHelper.Clamp(1 - (float)Math.Pow(Math.Max(0, ((charge - ParticleCharge) / ParticleCharge) * .01f), .5f), .001f, 1);
		}



		/// <summary>
		/// Equips the time death burst on spawned world objects only.
		/// </summary>
		public static void EMTimeBurstLogic(ushort uid)
		{
			Entity e = ClientManager.EByID[uid];
			if (e.IsWObject)
			{
				e.Equip(EquipmentManager.R_TimeDeathBurst, -1);
			}
		}

		/// <summary>
		/// Returns the time-scale delta used by the game time multiplier. Each time particle within
		/// the nova radius of the local ship adds -.015, and the result is eased toward that sum.
		/// Four nearby particles target -.06.
		/// </summary>
		public static float TimeParticleControl()
		{
			EffectiveTimeParticleCount = 0;
			float delta = 0;
			Vector2 dist = new Vector2();
			Vector2 pp = ClientManager.LocalShip.Position2D;
			Projectile p;
			for (LinkedListNode<Projectile> node = TimeParticles.First; node != null; node = node.Next)
			{
				p = node.Value;
				dist.X = pp.X - p.Position.X;
				dist.Y = pp.Y - p.Position.Y;
				if (dist.X * dist.X + dist.Y * dist.Y <= TFreezeNovaRadiusSquared)
				{
					delta += TimeParticleDelta;
					EffectiveTimeParticleCount++;
				}
			}

			MathUtil.Ease(ref CurrentTimeDelta, delta, TimeDeltaEase, ClientManager.TS);
			return CurrentTimeDelta;
		}

		/// <summary>
		/// Kills the time particle nearest to `pos` by squared distance. Particles whose remaining
		/// lifetime is near zero are skipped, and nothing happens if none qualify.
		/// </summary>
		public static void KillNearestTimeParticle(Vector2 pos)
		{
			Projectile p = null, closest = null;
			float closestDist = float.MaxValue;
			float dist;
			Vector2 delta = new Vector2();

			LinkedListNode<Projectile> node = TimeParticles.First;
			while (node != null)
			{
				p = node.Value;
				if (p.LifetimeRemaining <= 1e-07f)
				{
					node = node.Next;
					continue;
				}

				delta.X = pos.X - p.Position.X;
				delta.Y = pos.Y - p.Position.Y;
				dist = delta.X * delta.X + delta.Y * delta.Y;

				if (dist < closestDist)
				{
					closestDist = dist;
					closest = p;
				}

				node = node.Next;
			}

			if (closest != null)
			{
				// `CanBeKilled` is set first so the kill request is not refused.
				closest.CanBeKilled = true;
				closest.Kill(false);
			}
		}

		/// <summary>
		/// Marks each tracked time particle killable and kills it.
		/// </summary>
		public static void KillAllTimeParticles()
		{
			Projectile p = null;
			for (LinkedListNode<Projectile> node = TimeParticles.First; node != null; node = node.Next)
			{
				p = node.Value;
				p.CanBeKilled = true;
				p.Kill(false);
			}
		}

		/// <summary>
		/// Appends to `data`, without clearing it, every time particle with remaining lifetime
		/// whose circle overlaps the given circle. With radii 10 and 15, any center within 25
		/// counts.
		/// </summary>
		public static void GetTimeParticleCollisions(List<Projectile> data, Vector2 pos, float radius)
		{
			Projectile p = null;
			Vector2 delta = new Vector2();
			float totalRadius;

			LinkedListNode<Projectile> node = TimeParticles.First;
			while (node != null)
			{
				p = node.Value;
				if (p.LifetimeRemaining <= 1e-07f)
				{
					node = node.Next;
					continue;
				}

				totalRadius = p.BoundingSphere.Radius + radius;
				delta.X = pos.X - p.Position.X;
				delta.Y = pos.Y - p.Position.Y;

				if (delta.X * delta.X + delta.Y * delta.Y <= totalRadius * totalRadius)
				{
					data.Add(p);
				}

				node = node.Next;
			}
		}
	}
}
