/*
 * Keeps the shared static state of a game session, tears that state down between sessions, and
 * drives the side-scrolling control mode. Unload waits for worker threads and fires the
 * entity-removed event for every stored ID before events are cleared. It then empties the stores
 * for entities, projectiles, models, power-ups, fields, paths, obstacles and spawn points, credits
 * the local ship's session stats to the pilot record, and clears the local ship. Scroll_Update
 * runs per frame for one entity, turning stick or mouse input into thrust, braking and engine
 * effects. Scroll_InitControlOverride forces the keyboard aim mode and registers its own restore
 * step to run at unload.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

using CommunityExpressNS;

using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Graphics;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Input;

using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens;

using WeaponDataEntry = System.Collections.Generic.KeyValuePair<CydeTia.Util.DataStructures.InstanceMethod<CydeTia.Gameplay.Entities.Ships.Ship>, CydeTia.Util.DataStructures.InstanceMethod<CydeTia.Gameplay.Entities.Ships.Ship>>;

using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay
{
	public static partial class ClientManager
	{
		public static string Version = "N/A";
		public static ushort CurrentUID = 0;
		private static byte _LocalUIDSection = 0;

		/// <summary>
		/// Height over width of a 16:9 frame, 0.5625.
		/// </summary>
		public static float InverseDesiredAspectRatio = 9.0f / 16.0f;
		public static float TimeSmoothReciprocal = 1.0f;
		public static SmartParam GameTimeMultiplier = new SmartParam(1.0f, 0.5f, 1.0f, 0, 1);
		/// <summary>
		/// Starts at one frame at 60 fps, about 0.0167 s.
		/// </summary>
		public static float AverageFrameTimeInSecondsGTM = 1.0f / 60.0f;

		public static int MaxCollisionsPerFrame = 15;
		public static bool CorrectCollisionForward = false;

		private static int MaxAttachedModels = 100;

		#region EntityStorage
		/// <summary>
		/// Entities keyed by their ushort ID; Unload snapshots these keys before removing anything.
		/// </summary>
		public static Dictionary<ushort, Entity> EByID = new Dictionary<ushort, Entity>();
		public static int LocalClientID = 0;
		//Store List of Entities by ClientID so I can loop through them quickly
		public static Dictionary<int, List<Entity>> ClientIDEntities = new Dictionary<int, List<Entity>>();
		//Temporary list for storing Entities that are nearby for performance's sake
		public static List<Entity> FilteredEntities = new List<Entity>();
		public static Random Rand = new Random();
		public static List<ushort> KeysToRemoveUshort = new List<ushort>(); //Since I don't need to store anything, I have a dump area for what I need to remove
        #endregion

        public static bool DEV_MODE = false;

		public static bool IsHost = true;

		public static int StealthFactionUpdateIndex = 0;

		#region Signals

		public static List<DFunction> DelayedFunctions = new List<DFunction>();

		#endregion

		public static bool SteamEnabled = false;
        /// <summary>
        /// Because of the Conditional attribute, calls to this vanish unless DEBUG is defined. Only
        /// the X and Z parts are checked, the same pair Scroll_Update writes velocity into.
        /// </summary>
        [Conditional("DEBUG")]
        public static void CheckNaN(string message, ref EntityState state)
        {
            if (float.IsNaN(state.Position.X) || float.IsNaN(state.Position.Z) ||
                float.IsNaN(state.Velocity.X) || float.IsNaN(state.Velocity.Z))
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// Clamp returns f unchanged when it is inside [min, max], so any difference means out of
        /// range: f = 1.2 with range 0..1 clamps to 1 and throws. NaN also throws, since Clamp
        /// passes it through and NaN never equals itself.
        /// </summary>
        [Conditional("DEBUG")]
        public static void CheckRangeError(float f, float min, float max, string message = "")
        {
            if (f != MathHelper.Clamp(f, min, max))
            {
                throw new ArgumentOutOfRangeException(message);
            }
        }

        public static string GetUserCrashLogDir()
        {
            // The Create option makes the personal folder if it is missing; the crash-log folder
            // name is appended to it.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "Ring Runner Crash Logs");
        }
        

        /// <summary>
        /// One-shot timer: seconds become rounded milliseconds (1.2345 s gives 1235 ms) and a
        /// period of -1 turns off repeats. The callback runs on a thread-pool thread, not the game
        /// loop.
        /// </summary>
        public static Timer AddDelay(VoidDelegate logic, float seconds)
        {
            return new Timer(obj => logic(), null, (int)((seconds) * 1000.0f + 0.5f), -1);
        }

        public static void OpenWebPage(string url)
        {
            // With the overlay off, shell execution lets the operating system open the URL with
            // its registered handler.
            if (SteamOverlayEnabled)
            {
                CommunityExpress.Instance.Friends.ActivateGameOverlayToWebPage(url);
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
        }

        public static void Unload()
        {
            // Worker threads finish first so none of them touches the collections while they are
            // being cleared.
            WaitForRunningThreads();
            //This converts the current keys into an array. Since I'm removing them from the dictionary as I go, this would cause an error and
            //I need to make sure it's only done once anyhow.
            var keys = EByID.Keys.ToArray();

            int i;

            // Invoking a null delegate throws, so notifications are sent only when something is
            // subscribed.
            if (EventManager.OnEntityRemoved != null)
            {
                for (i = 0; i < keys.Length; i++)
                {
                    EventManager.OnEntityRemoved(keys[i]);
                }
            }
            EventManager.ClearEvents(true);

            for (i = 0; i < keys.Length; i++)
            {
                // Skips keys no longer stored, so RemoveEntity runs only for entities that are
                // still present.
                if (EByID.ContainsKey(keys[i]))
                {
                    RemoveEntity(EByID[keys[i]], true);
                }
            }

            ClientIDEntities.Clear();

            //Do projectiles separately because queues have no remove functions
            foreach (FactionType faction in ActiveProjectiles.Keys)
            {
                ActiveProjectiles[faction].Clear();
            }

            AdditiveProjectiles.Clear();
            AlphaProjectiles.Clear();
            DistortionProjectiles.Clear();

            IANodes.Clear();

            AnimatedSprites.Clear();
            AfterImageGenerators.Clear();

            AIDecoysToBeChecked.Clear();
            AIDecoysChecked.Clear();

            // Walking backwards keeps RemoveAt from shifting unvisited items; every model goes
            // back to InactiveAttachedModels for reuse.
            for (i = AttachedModelsAlpha.Count - 1; i >= 0; i--)
            {
                InactiveAttachedModels.Enqueue(AttachedModelsAlpha[i]);
                AttachedModelsAlpha.RemoveAt(i);
            }

            for (i = AttachedModelsAdditive.Count - 1; i >= 0; i--)
            {
                InactiveAttachedModels.Enqueue(AttachedModelsAdditive[i]);
                AttachedModelsAdditive.RemoveAt(i);
            }

            // Power-ups are marked dead before the list drops them, so any other holder sees them
            // as gone.
            for (i = 0; i < PowerUps.Count; i++)
            {
                PowerUps[i].Live = 0;
            }

            PowerUps.Clear();
            PowerUpsByID.Clear();
            foreach (FactionType faction in PowerUpsByFaction.Keys)
            {
                PowerUpsByFaction[faction].Clear();
            }

            for (LinkedListNode<Field> node = ActiveFields.First; node != null; node = node.Next)
            {
                node.Value.DoDeathLogic();
            }
            ActiveFields.Clear();

            // Walking from the end keeps index i valid even if RemovePath takes the path out of
            // this list.
            for (i = PathMasterList.Count - 1; i >= 0; i--)
            {
                RemovePath(PathMasterList[i]);
            }

            for (i = ObstacleMasterList.Count - 1; i >= 0; i--)
            {
                ObstacleMasterList[i].Dispose();
                ObstacleMasterList.RemoveAt(i);
            }

            // Both are null afterwards and must be rebuilt before obstacles are queried again.
            ObstaclesByPartition.Unload();
            ObstaclesByPartition = null;
            FilteredObstacles = null;

            foreach (FactionType faction in SpawnPoints.Keys)
            {
                for (i = SpawnPoints[faction].Count - 1; i >= 0; i--)
                {
                    SpawnPoints[faction][i].Dispose();
                    SpawnPoints[faction].RemoveAt(i);
                }
            }
            SmartParam.ClearAllSmartParams();
            foreach (ushort key in SpecialCaseUpdates.Keys)
            {
                SpecialCaseUpdates[key] = null;
            }
            SpecialCaseUpdates.Clear();
            EventManager.OnEntityRemoved -= SpecialCaseUpdateRemove;
            InitializeSpawnPoints();
            RemoveDBoundary();
            // Must run before LocalShip is cleared on the next line, since it reads that ship's
            // counters.
            DoPilotDataLogic();
            LocalShip = null;
            DelayedFunctions.Clear();
            BuffManager.FlushRepoolBuffers();
            Signals.Clear();
		}

		public static void DoPilotDataLogic()
		{
			// Gathered plex is scaled by difficulty and rounded half up: 37 × 1.5 = 55.5, plus
			// 0.5, gives 56. Each stat then adds the ship's count, kept within 0..int.MaxValue.
			int plexToAward = (int)(LocalShip.PlexGathered * EventManager.GetDifficultyPlexMultiplier() + 0.5f);
			Pilot.AdjustPlex(plexToAward);
			Pilot.AdjustNumber("Enemies Defeated", LocalShip.KillCount, 0, int.MaxValue);
			Pilot.AdjustNumber("Structures Destroyed", LocalShip.StructuresDestroyed, 0, int.MaxValue);
			Pilot.AdjustNumber("Objects Destroyed", LocalShip.ObjectsDestroyed, 0, int.MaxValue);
			Pilot.AdjustNumber("Times Defeated", LocalShip.DeathCount, 0, int.MaxValue);
			Pilot.AdjustNumber("Players Defeated", LocalShip.PlayersDefeated, 0, int.MaxValue);
			Pilot.AdjustNumber("Times Defeated by Player", LocalShip.DefeatsByPlayers, 0, int.MaxValue);
			Pilot.UpdatePlaytime();
		}

		public static void RemoveDBoundary()
		{
			if (DBoundary != null)
			{
				// Nulling after Dispose makes a second call a no-op.
				DBoundary.Dispose();
				DBoundary = null;
			}

		}

		#region ScrollGame
		//This static method is used to make sure the dummy logic is the same as what players use - single player, however, uses a third time variable, the smooth time multiplier
		public static void Scroll_Update(Entity e)
		{
			if (e.Live == 0)
			{
				//This will now stop when the dummy controlled player ship is destroyed. I still wanted him on the field.
				return;
			}

			Vector2 move = Vector2.Zero;
			#region Control
			// Input is read only while abilities are allowed; otherwise move stays zero and,
			// further down, scroll velocity is not added either, so friction alone acts.
			if (e.CanUseShipAbility == 1)
			{
				if (InputManager.PrimaryController.Index != SPlayerIndex.KeyboardAndMouse)
				{
					move.X = InputManager.PrimaryController.ThumbSticks.Left.X;
					// Y is negated for stick and mouse alike, so both share one sign before move.Y
					// is added to Velocity.Z.
					move.Y = -InputManager.PrimaryController.ThumbSticks.Left.Y;
				}
				else
				{
					float mouseSpeed = OptionsManager.Numbers["Game"]["Mouse Sensitivity"] * Scroll_MouseSpeed;
					move.X = SKeyboard.MouseDelta.X * mouseSpeed;
					move.Y = -SKeyboard.MouseDelta.Y * mouseSpeed;

					// Capping at 2 lets mouse input push up to twice a full stick deflection.
					move = move.SoftClamp(0.2f).Clamp(2.0f);
				}
			}

			#region NormalizeVector2

			// Capped at length 1 for the braking test, while move itself can stay up to 2.
			Vector2 normalized = move.Clamp(1.0f);

			#endregion
			#region MaxAcceleration

			// Lighter ships accelerate harder: a mass reciprocal of 0.5 gives 0.5^0.175 ≈ 0.886
			// before the ×5.
			float maxAcceleration = e.GetMaxAcceleration() * (float)Math.Pow(e.Statistics.Mass.MaxReciprocal, 0.175f) * 5.0f;
            #endregion

            move *= maxAcceleration;
			#endregion
			#region Movement

			MathUtil.Ease(ref Scroll_Orientation, Scroll_DesiredOrientation, 0.05f, TimeSmoothMultiplier);

			e.SimulationState.Rotation = Scroll_Orientation;
			e.SimulationState.SetFaceDirToRotation();
			e.LookDir(e.SimulationState.FaceDirection);

			// Only input against the current motion brakes. The dot is cut to ≤ 0, squared with
			// its sign kept, negated, then squared again, so braking is dot⁴. Input at 120° (dot
			// −0.5) gives 0.0625, while a full reversal gives 1.
			float dot = Math.Min(0, Vector2.Dot(normalized, e.VelocityDirection));
			dot = Math.Sign(dot) * (float)Math.Pow(Math.Abs(dot), 2);
			float braking = MathHelper.Clamp(-dot, 0, 1);
			braking *= braking;
			float friction = (1.0f - (e.Statistics.SpaceBrakeFriction.Max * braking));

			e.SimulationState.Velocity *= MathUtil.FrictionSubjectToTimeSmooth(MathUtil.FrictionBasedOnMass(friction, e.Statistics.Mass.MaxReciprocal), TimeSmoothMultiplier);
			#endregion
			#region CameraBias

			MathUtil.Ease(ref Scroll_Velocity.X, Scroll_DesiredVelocity.X, 0.1f, TimeSmoothMultiplier);
			MathUtil.Ease(ref Scroll_Velocity.Y, Scroll_DesiredVelocity.Y, 0.1f, TimeSmoothMultiplier);

			// Thrust plus eased scroll velocity is added to velocity, then divided back down and
			// capped at 1 to give a unit-range thrust direction for the engine effects.
			Vector2 d = new Vector2(move.X, move.Y);
			if (e.CanUseShipAbility == 1)
			{
				d += Scroll_Velocity;
			}

			e.SimulationState.Velocity.X += d.X * TimeSmoothMultiplier;
			e.SimulationState.Velocity.Z += d.Y * TimeSmoothMultiplier;

			d /= maxAcceleration;
			d = d.Clamp(1.0f);

			// A is the square root of the forward share of thrust and B is its sideways share,
			// taken against facing rotated 90°. A above 0.9 switches the second argument on.
			float strafingOrBackpedalingHolderA = (float)Math.Sqrt(Math.Abs(Vector2.Dot(e.SimulationState.FaceDirection, d)));
			float strafingOrBackpedalingHolderB = Vector2.Dot(MathUtil.RotateVector2(e.SimulationState.FaceDirection, MathHelper.PiOver2), d);
			(e as Ship).ForceEngineEmitters(strafingOrBackpedalingHolderA, strafingOrBackpedalingHolderA > 0.9f ? 1 : 0, 0.0f, strafingOrBackpedalingHolderB);

            #endregion
            (e as PlayerShip).UpdateAimGuides();
			#region ArchetypeShowReference

			if (InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
			{
				if (MissionManager.CurrentMission != null)
				{
					// While the key reports Released the timer holds at 0.25 s, and in any other
					// state it counts down. Below zero, the mission's check drops the local ship's
					// archetype abilities.
					if (SKeyboard.GetKey("Archetype Modifier").WrapperState == ButtonWrapperState.Released)
					{
						Scroll_ArchetypeTime = 0.25f;
					}
					else
					{
						Scroll_ArchetypeTime -= GameTimeSeconds;
					}

					if (Scroll_ArchetypeTime < 0)
					{
						MissionManager.CurrentMission.ValidAbilityCheck = NonArchetype;
					}
					else
					{
						MissionManager.CurrentMission.ValidAbilityCheck = AllAbilities;
					}
				}
			}
			#endregion
		}

		public static void Scroll_SetCamera(float distanceLerp = 0.75f, float leadRatio = 0.333f)
		{
			// Maps 0..1 onto a distance of 100..1800; the default 0.75 gives 1375.
			Scroll_CamDistance = MathHelper.Lerp(100.0f, 1800.0f, distanceLerp);
			Scroll_CamLead = leadRatio;
		}
		public static void Scroll_SetToDesired()
		{
			// Jumps straight to the targets and skips the easing in Scroll_Update.
			Scroll_Velocity = Scroll_DesiredVelocity;
			Scroll_Orientation = Scroll_DesiredOrientation;
		}

		public static void Scroll_InitControlOverride()
		{
			Scroll_SavedRotationMode = OptionsManager.Strings["Game"]["Aim Mode"];

			if (InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
			{
				OptionsManager.Strings["Game"]["Aim Mode"] = "Steer/Keyboard";
				// The change callback is fired by hand so its listeners apply the forced mode.
				OptionsManager.StringChanges["Game"]["Aim Mode"]("Steer/Keyboard");
			}

			OptionsManager.StringChanges["Game"]["Aim Mode"] += Scroll_ControlOverride;
			EventManager.OnUnloadLogic.Add(Scroll_DisposeControlOverride);
		}

		private static void Scroll_DisposeControlOverride()
		{
			// Unsubscribing first stops Scroll_ControlOverride from forcing the mode back while
			// the saved one is restored.
			OptionsManager.StringChanges["Game"]["Aim Mode"] -= Scroll_ControlOverride;

			OptionsManager.Strings["Game"]["Aim Mode"] = Scroll_SavedRotationMode;
			OptionsManager.StringChanges["Game"]["Aim Mode"](Scroll_SavedRotationMode);
		}

		private static void Scroll_ControlOverride(string mode)
		{
			if (InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
			{
				// The re-fired callback calls this handler again with "Steer/Keyboard", which does
				// nothing, so the recursion ends there.
				if (mode != "Steer/Keyboard")
				{
					OptionsManager.Strings["Game"]["Aim Mode"] = "Steer/Keyboard";
					OptionsManager.StringChanges["Game"]["Aim Mode"]("Steer/Keyboard");
				}
			}
		}
		#endregion

		private static bool DebugProjectiles = false;
		private static IANode _NullChecker = new IANode();

        #region Ability Delegates

        /// <summary>
        /// Rejects only archetype abilities owned by the local ship; all others pass.
        /// </summary>
        private static AbilityBoolDelegate NonArchetype = (a) => (a.OwnerUID != LocalShip.UID || a.Type != AbilityType.Archetype);
        private static AbilityBoolDelegate AllAbilities = (a) => true;

        #endregion
    }
}
