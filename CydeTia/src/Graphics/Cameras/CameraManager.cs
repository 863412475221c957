/*
 * Owns the game's cameras and the queue of camera moves that steer the active one. Initialize must
 * run first: it creates three cameras, makes DefaultCamera active and allocates CameraMoves and
 * the free-roam node. Each Update walks CameraMoves from newest to oldest, drops finished moves
 * and passes the newest unfinished one to the active camera. After the local ship has been dead
 * past a grace period, DoDeathCameraUpdateLogic reads mouse and keyboard or gamepad input to
 * free-roam a position node or to spectate manned ships. Both paths go through one CameraMoveData
 * held in DeathCameraMoveData. OnDeath and OnSpawn start and clear this, and Unload resets state
 * and unhooks the event handlers.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.Gameplay.Managers;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.GUI.Controls;
using CydeTia.GUI;
using CydeTia.Util.DataStructures;

namespace CydeTia.Graphics.Cameras
{
    public static class CameraManager
    {

#region -------------------------------- Manager Settings --------------------------------

        public const float TSmoothThreshold = 0.00002f;

        // Death Camera
        public const float MaxDistance     = 1800f;
        public const float MinDistance     = 100f;
        public const float MidDistance     = 950f;  // Default for now to not inhibit freeroam.
        /// <summary>
        /// Starting distance for new spectate and free-roam moves. It is MidDistance after
        /// Initialize and Unload, copied from the camera on local death, and kept between 525 and
        /// MaxDistance by zoom input.
        /// </summary>
        private static float DeathCameraDistance;
        
        private static float FreeRoamSpeed        = 25f; // Anecdotally, 25f feels good.
        private static bool  IsFreeRoaming        = false;

        private static float DeathCameraZoomSpeed = 25f; // Chosen for now to match free roam speed.

        /// <summary>
        /// Seconds after the local ship's TimeOfDeath before death camera input is read.
        /// </summary>
        private static float DeathCameraActivationGracePeriod = 1f;
        private static float SpectateEaseSpeed                = 1f;
        /// <summary>
        /// Mouse movement shorter than this times ClientManager.TS does not break out of
        /// spectating; once free roaming, any movement counts.
        /// </summary>
        private static float BreakSpectateThreshold           = 3.5f;

        #endregion

#region -------------------------------- Primary Fields --------------------------------

        // +----+ Main Camera Fields (Includes All Camera Types for Purpose of Retrieving)
        public static Camera ActiveCamera;
        
        /// <summary> Returns Null if no CameraMove is Actively Controlling ActiveCamera</summary>
        public static CameraMoveData ActiveCameraMove;
        
        /// <summary> Only the Last CameraMoveData of an Array of Instantaneous CameraMoveDatas Will Take Control, Effectively Eliminating The Others</summary>
        public static List<CameraMoveData> CameraMoves;

        // +----+ Static Camera Functions
        public static Matrix DefaultViewProjection; // Isn't Supposed to be Used for Gameplay or Actively Changed.
        public static Camera DefaultCamera;
        public static Camera RaceCamera;
        public static Camera ScrollCamera;
        
        #endregion

#region -------------------------------- Death / Spectate Fields --------------------------------

        private static PositionNode FreeRoamPosition;

        private static CameraMoveData _DeathCameraMoveData;

        /// <summary>
        /// Setting this also updates the HUD. A move whose target UID is nonzero adds a "Following
        /// [name]" label in that entity's faction tint; null or UID 0 clears the label holder.
        /// ClearDeathCameraMove sets null before any new move is assigned, so the old label is
        /// cleared first. The backing field is set even when no HUD exists.
        /// </summary>
        private static CameraMoveData DeathCameraMoveData
        {
            get { return _DeathCameraMoveData; }
            set
            {
                if (HudMainScreen.Instance != null && HudMainScreen.Instance.FollowingLabelHolder != null)
                {
                    // A non-null value must have a non-null Target, because GetUID is called on it
                    // directly.
                    if (value != null && value.Target.GetUID() != 0)
                    {
                        Entity e = ClientManager.EByID[value.Target.GetUID()];

                    HudMainScreen.Instance.FollowingLabelHolder.AddUIControl(0, 0, 
                        new UIShadowedLabel(Alignment.Center, Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Alpha,
                            UIThemes.Standard.Font, e.Faction.Tint, e.Faction.Tint, "Following [" + e.Name + "]", false, null));
                    }
                    else
                    {
                        HudMainScreen.Instance.FollowingLabelHolder.RemoveAllChildren();
                    }
                }
                
                _DeathCameraMoveData = value;
            }
        }
        #endregion

#region -------------------------------- Functions --------------------------------

        /// <summary>
        /// Must run before Update or any death camera code, since CameraMoves and FreeRoamPosition
        /// start out null. DefaultViewProjection looks straight down from (0, 1000, 0) with a 45°
        /// field of view and a 16:9 aspect ratio.
        /// </summary>
        public static void Initialize()
        {
            // Initialize Camera Procedures
            DefaultCamera = new TopDownSmartCamera();
            RaceCamera    = new TopDownRaceCamera();
            ScrollCamera  = new TopDownScrollCamera();

            ActiveCamera = DefaultCamera;

            // Initialize Data Containers
            CameraMoves = new List<CameraMoveData>();

            // Initialize Functions
            DefaultViewProjection = Matrix.Multiply(Matrix.CreateLookAt(new Vector3(0, 1000, 0), Vector3.Down, Vector3.Forward),
                Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 16f / 9f, 0.1f, 100000));

            FreeRoamPosition = new PositionNode(Vector3.Zero);

            DeathCameraDistance = MidDistance;
        }

        /// <summary>
        /// Iterates backward so RemoveAt does not skip entries, and so the newest unfinished move
        /// takes control while older ones get Update(false). For example, with [A, B, C] and C
        /// finished, C is removed and raises OnCameraFinish if named, B becomes active and A keeps
        /// running passively.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // Clear Camera 3.0 Data
            ActiveCameraMove = null;

            // Update Camera Moves and Run Logic
            bool needMove = true;
            for (int i = CameraMoves.Count - 1; i >= 0; --i)
            {
                if (CameraMoves[i].Update(needMove))
                {
                    if (CameraMoves[i].Name != null && EventManager.OnCameraFinish != null)
                        EventManager.OnCameraFinish(CameraMoves[i].Name);

                    CameraMoves.RemoveAt(i);
                }
                else if (needMove)
                {
                    ActiveCameraMove = CameraMoves[i];
                    needMove = false;
                }
            }

            // ActiveCameraMove may be null here when no move is left.
            ActiveCamera.Update(gameTime, ActiveCameraMove);
        }

#region +===== Methods Related to Moving Camera in Death / Spectate =====+

        /// <summary>
        /// Call once per frame while playing. When input is inactive, clearing IsFreeRoaming makes
        /// the next free roam reseed its position.
        /// </summary>
        public static void DoDeathCameraUpdateLogic()
        {
            if (DeathCameraInputActive())
            {
                if (InputManager.PrimaryController.Index == SPlayerIndex.KeyboardAndMouse)
                    DeathCameraKeyboardLogic();
                else DeathCameraGampadLogic();
            }
            else IsFreeRoaming = false;
        }

        private static void DeathCameraGampadLogic()
        {
            // Any stick deflection moves the free-roam node by direction × 25 per call, with no
            // time scaling, and keeps it inside the mission boundaries.
            if (InputManager.PrimaryController.ThumbSticks.Left.LengthSquared() > 0)
            {
                Vector2 direction = InputManager.PrimaryController.ThumbSticks.Left;
                direction.Y *= -1f;

                // Only the first call of a roam clears spectating and seeds the node; later calls
                // do nothing.
                BeginFreeRoam();

                Vector2 position = FreeRoamPosition.GetPosition2D();
                position.X += (direction.X * FreeRoamSpeed);
                position.Y += (direction.Y * FreeRoamSpeed);
                
                position = Gameplay.Missions.MissionManager.CurrentMission.Boundaries.Clamp(position);

                FreeRoamPosition.SetPosition(new Vector3(position.X, 0, position.Y));
            }
            else
            {
                IsFreeRoaming = false;

                // A right-stick flick spectates the manned entity nearest the flick direction from
                // the current target, or from the camera if it has none. The faction comes from
                // OFactions for the local ship's faction, and the current target is excluded so
                // the flick moves on.
                if (InputManager.PrimaryController.Buttons.RightStickFlick.State == ButtonWrapperState.JustPressed)
                {
                    Vector2 position = ActiveCamera.GetPosition2D();
                    if (ActiveCamera.Target != null)
                        position = ActiveCamera.Target.GetPosition2D();

                    Vector2 direction = InputManager.PrimaryController.Buttons.RightStickFlick.Direction;
                    direction.Y *= -1f;
                    
                    ushort exclusiveUID = 0;
                    if (DeathCameraMoveData != null && DeathCameraMoveData.Target != null)
                        exclusiveUID = DeathCameraMoveData.Target.GetUID();

                    Entity target = ClientManager.GetMannedEntityOfFactionNearestToDirectionFromPosition(position, direction, exclusiveUID, FactionManager.OFactions[ClientManager.LocalShip.Faction.Type]);
                    if (target != null)
                    {
                        ClearDeathCameraMove();

                        // float.MaxValue duration keeps the move alive until ClearDeathCameraMove
                        // zeros DurationLeft.
                        CameraMoveData cmd = new CameraMoveData(target, float.MaxValue, SpectateEaseSpeed, ActiveCamera.Stiffness, DeathCameraDistance, true);
                        DeathCameraMoveData = cmd;
                        CameraMoves.Add(cmd);
                    }
                }
            }

            if (DeathCameraMoveData != null)
            {
                // The left trigger pulls the camera out and the right trigger pushes it in, 25 per
                // full press per call. The result is clamped to 525–1800 and saved for the next
                // move.
                DeathCameraMoveData.DesiredDistance += InputManager.PrimaryController.Triggers.Left * DeathCameraZoomSpeed;
                DeathCameraMoveData.DesiredDistance -= InputManager.PrimaryController.Triggers.Right * DeathCameraZoomSpeed;
                DeathCameraMoveData.DesiredDistance  = MathHelper.Clamp(DeathCameraMoveData.DesiredDistance, 525f, MaxDistance);
                DeathCameraDistance = DeathCameraMoveData.DesiredDistance;
            }
        }

        /// <summary>
        /// Calls to this method are compiled only when the WINDOWS symbol is defined; otherwise
        /// keyboard input does nothing.
        /// </summary>
        [System.Diagnostics.Conditional("WINDOWS")]
        private static void DeathCameraKeyboardLogic()
        {
            // Mouse delta is scaled by the sensitivity option times 27.5 (22 × 1.25).
            Vector2 adjustedMouseDelta = SKeyboard.MouseDelta *
                OptionsManager.Numbers["Game"]["UI Mouse Sensitivity"] * 22f * 1.25f;

            // While free roaming the threshold is 0, so this branch runs on every call, even with
            // zero mouse movement.
            if (adjustedMouseDelta.Length() >= (IsFreeRoaming == true ? 0f : BreakSpectateThreshold * ClientManager.TS))
            {
                Vector2 direction = adjustedMouseDelta;
                direction.Y *= -1;

                BeginFreeRoam();

                Vector2 position = FreeRoamPosition.GetPosition2D();
                position.X += (direction.X * FreeRoamSpeed);
                position.Y += (direction.Y * FreeRoamSpeed);
                
                position = Gameplay.Missions.MissionManager.CurrentMission.Boundaries.Clamp(position);

                FreeRoamPosition.SetPosition(new Vector3(position.X, 0, position.Y));
            }
            // Releasing the left mouse button ends free roam and picks a spectate target. With a
            // current target it cycles to the next manned entity of the local faction. With none,
            // it takes the nearest live manned entity of the local faction, or of any faction when
            // the local ship is a spectator.
            if (SKeyboard.KeyStates[SKeys.LMB].WrapperState == ButtonWrapperState.JustReleased)
            {
                IsFreeRoaming = false;

                #region ++ Spectator Targeting ++
                Vector2 position = ActiveCamera.GetPosition2D();
                if (ActiveCamera.Target != null)
                    position = ActiveCamera.Target.GetPosition2D();
                
                ushort predeceaseUID = 0;
                if (DeathCameraMoveData != null)
                    if (DeathCameraMoveData.Target != null)
                        predeceaseUID = DeathCameraMoveData.Target.GetUID();

                Entity target = predeceaseUID != 0
                    ? ClientManager.GetNextMannedEntityOfFaction(predeceaseUID, ClientManager.LocalShip.Faction.Type)
                    : ClientManager.GetNearestEntity(position, new InstanceBool<Entity>(e =>
                      e.Live == 1 && e.IsManned() && (ClientManager.LocalShip.Faction.Type == FactionType.Spectator || ClientManager.LocalShip.Faction.Type == e.Faction.Type)));
                if (target != null)
                {
                    ClearDeathCameraMove();

                    CameraMoveData cmd = new CameraMoveData(target, float.MaxValue, SpectateEaseSpeed, ActiveCamera.Stiffness, DeathCameraDistance, true);
                    DeathCameraMoveData = cmd;
                    CameraMoves.Add(cmd);
                }
                #endregion ----------
            }
            if (DeathCameraMoveData != null)
            {
                // The wheel delta is multiplied by 140 (÷ 0.0125 × 1.75); a delta of 1 brings the
                // camera 140 units closer before clamping.
                DeathCameraMoveData.DesiredDistance -= SKeyboard.MouseWheelDelta / 0.0125f * 1.75f;
                DeathCameraMoveData.DesiredDistance = MathHelper.Clamp(DeathCameraMoveData.DesiredDistance, 525f, MaxDistance);
                DeathCameraDistance = DeathCameraMoveData.DesiredDistance;
            }
        }

        /// <summary>
        /// Does nothing without a death move. Otherwise it ends the move and removes it, clears the
        /// HUD label through the setter and stops the camera.
        /// </summary>
        private static void ClearDeathCameraMove()
        {
            if (DeathCameraMoveData != null)
            {
                DeathCameraMoveData.DurationLeft = 0f;
                CameraMoves.Remove(DeathCameraMoveData);
                DeathCameraMoveData = null;

                ActiveCamera.Stop();
            }
        }

        /// <summary>
        /// Seeds the node at the spectated target, or at the camera, so the view does not jump. It
        /// passes Stiffness as the ease speed as well.
        /// </summary>
        private static void BeginFreeRoam()
        {
            if (!IsFreeRoaming)
            {
                ClearDeathCameraMove();

                Vector2 position = ActiveCamera.GetPosition2D();
                if (ActiveCamera.Target != null)
                    position = ActiveCamera.Target.GetPosition2D();

                FreeRoamPosition.SetPosition(new Vector3(position.X, 0, position.Y));
                
                CameraMoveData cmd = new CameraMoveData(FreeRoamPosition, float.MaxValue,
                    ActiveCamera.Stiffness, ActiveCamera.Stiffness, DeathCameraDistance, true);
                DeathCameraMoveData = cmd;
                CameraMoves.Add(cmd);

                IsFreeRoaming = true;
            }
        }

        /// <summary>
        /// Every condition must hold. For example, a ship that died at 10.0 s gives false at 10.5 s
        /// and true at 11.2 s with the 1 s grace period.
        /// </summary>
        private static bool DeathCameraInputActive()
        {
            return Gameplay.Missions.MissionManager.CurrentMission.DeathCameraEnabled && ActiveCamera != null && ClientManager.LocalShip != null &&
                ClientManager.LocalShip.Live == 0 && InputManager.PrimaryControllerHasFocus && ClientManager.TotalElapsedGameTimeSeconds - ClientManager.LocalShip.TimeOfDeath > DeathCameraActivationGracePeriod;
        }

        #endregion

        /// <summary>
        /// Only the local ship respawning clears the death camera; LocalShip must be set when this
        /// fires.
        /// </summary>
        public static void OnSpawn(ushort uid)
        {
            if (uid == ClientManager.LocalShip.UID)
            {
                ClearDeathCameraMove();
            }
        }

        // Must return 'false' to trigger, meaning the 'death' either was invalid or did not stick.
        public static bool OnDeath(Entity dead, Entity killer)
        {
            // Both checks run only while the local ship is dead. If the local ship died, the first
            // BeginFreeRoam sets IsFreeRoaming, so the second check does nothing.
            if (ClientManager.LocalShip != null && ClientManager.LocalShip.Live == 0)
            {
                if (dead.UID == ClientManager.LocalShip.UID)    // If local ship dies, ensure death camera occurs.
                {
                    // Keeps the player's current zoom for the death camera.
                    DeathCameraDistance = ActiveCamera.DesiredDistance;

                    BeginFreeRoam();
                }
                if (DeathCameraMoveData != null && DeathCameraMoveData.Target != null &&
                    DeathCameraMoveData.Target.GetUID() == dead.UID)
                {
                    // The spectated entity died, so the camera switches to free roam from its last
                    // position.
                    BeginFreeRoam();
                }
            }

            return false;
        }

        /// <summary>
        /// Resets the active camera, drops targets from every move so no entity stays referenced,
        /// clears the queue and unhooks the event handlers.
        /// </summary>
        public static void Unload()
        {
            ActiveCamera.MoveToDefault();
            ActiveCamera.Target = null;

            for (int i = 0; i < CameraMoves.Count; ++i)
            {
                CameraMoves[i].Target = null;
            }
            CameraMoves.Clear();

            // Clear Camera Stuff
            DeathCameraDistance = MidDistance;
            
            // Clear Events
            CydeTia.Gameplay.EventSystem.EventManager.OnSpawn -= OnSpawn;
            CydeTia.Gameplay.EventSystem.EventManager.OnDeath -= OnDeath;
        }

#endregion

    }
}
