/*
 * Lets the local player order nearby friendly AI ships to attack, attack the player's target,
 * defend or follow. The menu opens on a gamepad stick click; on keyboard and mouse, bound keys
 * issue orders directly. Each order goes through a static command method. It refills the shared
 * static CommandableEntities list around the commander, changes buffs on the AI ships in it, shows
 * a HUD message to friendly players, and records the order in ComType. WriteCommandPacket then
 * sends ComType, so ComType must be set before that call. ReadCommandPacket replays orders
 * received from the network through the same static methods.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.EventSystem;
using System.Collections.Generic;
using CydeTia.GameStateManagement.Enums;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Networking;
using System.Diagnostics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Input;
using CydeTia.Util;
using CydeTia.Gameplay.WaypointSystem;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HudScreens
{
    public class AICommandScreen : UIGameScreen
    {
        /// <summary>
        /// Compared against the squared stick length, so this value corresponds to a deflection of
        /// about 0.8.
        /// </summary>
        private const float LengthThreshold = 0.64000005f;
        /// <summary>
        /// Minimum gap in seconds between two orders, measured against
        /// ClientManager.TotalGameTimeSeconds.
        /// </summary>
        private const float TimeBetweenCommands = 1;

        /// <summary>
        /// Duration passed to Apply for the attack, defend and attack-my-target buffs.
        /// </summary>
        public const float CommandLifetime = 15;
        /// <summary>
        /// Kept squared so it can be compared with LengthSquared without a square root; it stands
        /// for a radius of 2500 around the commander.
        /// </summary>
        private const float AttackMyTargetRadius = 2500 * 2500;

        /// <summary>
        /// Priority handed to the DynamicPath that FollowCommand registers.
        /// </summary>
        public const float FollowPathPriority = 15;
        /// <summary>
        /// Duration of the follow buff and of its waypoint marker.
        /// </summary>
        public const float FollowPathLifetime = 10;

        /// <summary>
        /// Width of the menu as a fraction of its parent; ScaleY is its height and is set alongside
        /// it in Load.
        /// </summary>
        public float ScaleX;
        public float ScaleY;
        /// <summary>
        /// Static so the static command methods can reuse it, including those run from network
        /// packets; GetCommandableEntities refills it before every use.
        /// </summary>
        private static List<Entity> CommandableEntities;
        /// <summary>
        /// Set once an order is picked with the stick and cleared when the menu opens, so each
        /// opening allows one stick order.
        /// </summary>
        private bool CommandIssued;
        /// <summary>
        /// Game time of the last order, used with TimeBetweenCommands for both input paths.
        /// </summary>
        private float TimeOfLastCommand;

        /// <summary>
        /// Red error labels built in Load and shown through UIManager.ErrorMessages.
        /// </summary>
        private UIShadowedLabel NoOneWouldListen;
        private UIShadowedLabel NoTarget;

        public AICommandScreen(string name, float transitionInDuration, float transitionOutDuration, float toForegroundDuration, float toBackgroundDuration, ScreenUpdatePriority updatePriority, ScreenInputPriority inputPriority)
            : base(name, transitionInDuration, transitionOutDuration, toForegroundDuration, toBackgroundDuration, updatePriority, inputPriority, true)
        {
            // Orders come from the stick or keys, so no cursor is shown while this screen is up.
            this.NeedsCursor = false;
            this.CommandIssued = false;
            // Each new instance replaces the shared static list.
            AICommandScreen.CommandableEntities = new List<Entity>();
        }

        public override void Load()
        {
            // The labels form a compass around the centred stick icon: Attack Target at the top,
            // Defend on the left, Attack on the right and Follow Me at the bottom. This matches
            // the angle ranges in HandleGamepadInput.
            this.MainControl = new UICanvas(null);
            ((UICanvas)this.MainControl).AddUIControl(0, 0, 1, 0.25f, new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "-=Issue Command=-", false, null));
            ((UICanvas)this.MainControl).AddUIControl(0.25f, 0.25f, 0.5f, 0.25f, new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "Attack Target", false, null));
            ((UICanvas)this.MainControl).AddUIControl(0, 0.5f, 0.35f, 0.25f, new UIShadowedLabel(Alignment.Right, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextTint, UIThemes.Standard.TextTint, "Defend", false, null));
            ((UICanvas)this.MainControl).AddUIControl(0.65f, 0.5f, 0.35f, 0.25f, new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextTint, UIThemes.Standard.TextTint, "Attack", false, null));
            ((UICanvas)this.MainControl).AddUIControl(0.25f, 0.75f, 0.5f, 0.25f, new UIShadowedLabel(BlendType.Alpha, UIThemes.Standard, "Follow Me", false, null));
            ((UICanvas)this.MainControl).AddUIControl(0.35f, 0.5f, 0.3f, 0.25f, new UIGraphic(Alignment.Center, BlendType.Alpha, "leftStickIcon", UIThemes.Standard.TextTint, UIThemes.Standard.TextTint, null, false));
            
            this.ScaleX = 0.3333f;
            // Corrects for a 16:9 screen: 0.3333 * 16/9 * 0.5 ≈ 0.296, so the menu is about a
            // third of the screen wide and about 0.3 high.
            this.ScaleY = this.ScaleX * (16f / 9f) * 0.5f;

            this.NoOneWouldListen = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, Color.Red, Color.Red, "Cannot Issue Command: No One Would Listen.", false, null);
            this.NoTarget = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, Color.Red, Color.Red, "Cannot Issue Command: No Target.", false, null);

            base.Load();
        }

        public override void Unload()
        {
            base.Unload();
            // Dropped only after base.Unload has run; the constructor creates the list again for
            // the next instance.
            AICommandScreen.CommandableEntities = null;
        }

        public override void HandleInput()
        {
            // Every order is issued with the local ship's UID, so nothing can be done without one.
            if (ClientManager.LocalShip == null)
            {
                return;
            }

            if (InputManager.PrimaryController.Index != SPlayerIndex.KeyboardAndMouse)
            {
                this.HandleGamepadInput();
            }
            else
            {
                this.HandleKeyboardInput();
            }
        }

        private void HandleGamepadInput()
        {
            // A stick click counts only while the stick is near centre, so pushing the stick to
            // choose an order does not also toggle the menu.
            if (InputManager.UIController.Buttons.LeftStick.State == ButtonWrapperState.JustPressed &&
                InputManager.UIController.ThumbSticks.Left.LengthSquared() < LengthThreshold)
            {
                if (this.IsVisible)
                {
                    this.MoveScreenToBottom();
                }
                else if (this.Parent.Visibility == ScreenVisibilityState.Foreground)
                {
                    ClientManager.GetCommandableEntities(AICommandScreen.CommandableEntities, ClientManager.LocalShip);
                    if (AICommandScreen.CommandableEntities.Count > 0 && MissionManager.CurrentMission.AICommandsEnabled)
                    {
                        this.MoveScreenToTop();
                        // Allows one new stick order for this opening.
                        this.CommandIssued = false;
                    }
                    else if (UIManager.ErrorMessages != null &&
                             UIManager.ErrorMessages.CanAddMessage())
                    {
                        // Shown only when the error queue has room; otherwise the click is ignored
                        // silently.
                        UIManager.ErrorMessages.AddMessage(this.NoOneWouldListen, null, 0, null, null, SBType.KillStreaks);
                    }
                }
            }

            // An order fires when the cooldown has passed, no order has been made since opening,
            // the menu is visible and the stick is pushed beyond the threshold.
            if (ClientManager.TotalGameTimeSeconds - this.TimeOfLastCommand >= TimeBetweenCommands && !this.CommandIssued && this.IsVisible && 
                InputManager.UIController.ThumbSticks.Left.LengthSquared() > LengthThreshold)
            {
                // Atan2(Y, X) gives radians in -π..π, with 0 pointing right and π/2 up. For
                // example, the stick at (0, 1) gives π/2, which falls in the Attack Target range.
                float angle = (float)Math.Atan2(InputManager.UIController.ThumbSticks.Left.Y, InputManager.UIController.ThumbSticks.Left.X);
                if (angle >= -MathHelper.PiOver4 &&
                    angle <= MathHelper.PiOver4)
                {
                    AttackCommand(ClientManager.LocalShip.UID);
                }
                if (angle >= MathHelper.PiOver4 &&
                    angle <= 3 * MathHelper.PiOver4)
                {
                    // A TargetUID of 0 means the local ship has nothing targeted.
                    if (ClientManager.LocalShip.TargetUID != 0)
                    {
                        AttackTargetCommand(ClientManager.LocalShip.UID, 
                                            ClientManager.LocalShip.TargetUID);
                    }
                    else if (UIManager.ErrorMessages != null && 
                                UIManager.ErrorMessages.CanAddMessage())
                    {
                        UIManager.ErrorMessages.AddMessage(this.NoTarget, null, 0, null, null, SBType.KillStreaks);
                    }
                }
                if (angle >= 3 * MathHelper.PiOver4 ||
                    angle <= -3 * MathHelper.PiOver4)
                {
                    DefendCommand(ClientManager.LocalShip.UID);
                }
                if (angle >= -3 * MathHelper.PiOver4 &&
                    angle <= -1 * MathHelper.PiOver4)
                {
                    FollowCommand(ClientManager.LocalShip.UID);
                }
                // These run even when the only result was the no-target error, so the cooldown
                // restarts and the menu closes anyway.
                this.CommandIssued = true;
                this.TimeOfLastCommand = ClientManager.TotalGameTimeSeconds;
                this.MoveScreenToBottom();
            }
        }

        /// <summary>
        /// Calls to this method are compiled only when WINDOWS is defined. It is reached only when
        /// the primary controller is keyboard and mouse.
        /// </summary>
        [Conditional("WINDOWS")]
        private void HandleKeyboardInput()
        {
            // The else-if chain handles at most one released key per frame, checked in the order
            // Attack, Attack Target, Defend, Follow.
            if (ClientManager.TotalGameTimeSeconds - this.TimeOfLastCommand >= TimeBetweenCommands)
            {
                if (SKeyboard.GetKey("Command - Attack").WrapperState ==
                ButtonWrapperState.JustReleased)
                {
                    // CanGiveCommand also refreshes the commandable list. Returning here leaves
                    // TimeOfLastCommand unchanged, so another key can be tried at once.
                    if (!this.CanGiveCommand())
                    {
                        return;
                    }
                    AttackCommand(ClientManager.LocalShip.UID);
                    this.TimeOfLastCommand = ClientManager.TotalGameTimeSeconds;
                    this.MoveScreenToBottom();
                }
                else if (SKeyboard.GetKey("Command - Attack Target").WrapperState ==
                        ButtonWrapperState.JustReleased)
                {
                    if (!this.CanGiveCommand())
                    {
                        return;
                    }
                    // As on the gamepad path, a missing target still restarts the cooldown below.
                    if (ClientManager.LocalShip.TargetUID != 0)
                    {
                        AttackTargetCommand(ClientManager.LocalShip.UID,
                                            ClientManager.LocalShip.TargetUID);
                    }
                    else if (UIManager.ErrorMessages != null &&
                                UIManager.ErrorMessages.CanAddMessage())
                    {
                        UIManager.ErrorMessages.AddMessage(this.NoTarget, null, 0, null, null, SBType.KillStreaks);
                    }
                    this.TimeOfLastCommand = ClientManager.TotalGameTimeSeconds;
                    this.MoveScreenToBottom();
                }
                else if (SKeyboard.GetKey("Command - Defend").WrapperState ==
                        ButtonWrapperState.JustReleased)
                {
                    if (!this.CanGiveCommand())
                    {
                        return;
                    }
                    DefendCommand(ClientManager.LocalShip.UID);
                    this.TimeOfLastCommand = ClientManager.TotalGameTimeSeconds;
                    this.MoveScreenToBottom();
                }
                else if (SKeyboard.GetKey("Command - Follow").WrapperState ==
                        ButtonWrapperState.JustReleased)
                {
                    if (!this.CanGiveCommand())
                    {
                        return;
                    }
                    FollowCommand(ClientManager.LocalShip.UID);
                    this.TimeOfLastCommand = ClientManager.TotalGameTimeSeconds;
                    this.MoveScreenToBottom();
                }
            }
        }

        /// <summary>
        /// Refills the shared list around the local ship and returns true only if it is non-empty
        /// and the current mission enables AI orders. Otherwise it queues the NoOneWouldListen
        /// error when there is room.
        /// </summary>
        private bool CanGiveCommand()
        {
            ClientManager.GetCommandableEntities(AICommandScreen.CommandableEntities, ClientManager.LocalShip);
            if (AICommandScreen.CommandableEntities.Count > 0 && MissionManager.CurrentMission.AICommandsEnabled)
            {
                return true;
            }
            else if (UIManager.ErrorMessages != null &&
                        UIManager.ErrorMessages.CanAddMessage())
            {
                UIManager.ErrorMessages.AddMessage(this.NoOneWouldListen, null, 0, null, null, SBType.KillStreaks);
            }
            return false;
        }

        public override void UpdateTransition()
        {
            // The menu is centred horizontally and grows upward from the bottom edge. At
            // TransitionPosition 0.5 its top sits at 1 - 0.296 * 0.5 ≈ 0.852 and its height is
            // about 0.148.
            this.MainControl.SetAlphaMultiplier(this.TransitionPosition);
            this.MainControl.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 1f - ScaleY * this.TransitionPosition,
                                                               ScaleX, ScaleY * this.TransitionPosition);
        }

        public override void UpdateLayerTransition()
        {
            // Same bottom-anchored slide and fade, driven by the layer change instead of the
            // screen transition.
            this.MainControl.SetAlphaMultiplier(this.LayerChangePosition);
            this.MainControl.UpdateDisplayRectRelativeToParent(0.5f - ScaleX * 0.5f, 1f - ScaleY * this.LayerChangePosition,
                                                               ScaleX, ScaleY * this.LayerChangePosition);
        }

        /// <summary>
        /// Tint for the HUD messages that announce an order.
        /// </summary>
        private static Color CommandTint = new Color(255, 100, 255, 255);
        /// <summary>
        /// Runs for local and replayed orders alike. The list is built around the given commander,
        /// not the local ship, so a remote commander's own wingmen are affected.
        /// </summary>
        public static void AttackCommand(ushort commanderUID)
        {
            Entity commander = ClientManager.EByID[commanderUID];
            ClientManager.GetCommandableEntities(AICommandScreen.CommandableEntities, commander);
            if (ClientManager.LocalShip != null &&
                commander.Faction.FriendlyFactions.ContainsGL(ClientManager.LocalShip.Faction.Type,
                                                              FactionTypeEqualityComparer.Default))
            {
                // Only players whose faction the commander's faction counts as friendly see the
                // message.
                HudMainScreen.AddMessage("Attack!", AICommandScreen.CommandTint, commander, "select");
            }
            for (int i = 0; i < AICommandScreen.CommandableEntities.Count; i++)
            {
                AIShip e = AICommandScreen.CommandableEntities[i] as AIShip;
                if (e != null)
                {
                    BuffManager.S_AttackCommand.Apply(e.UID, e.UID, CommandLifetime, 0, 0);
                    // Attack and defend orders exclude each other, so the opposite buff is
                    // removed.
                    e.RemoveBuffsByID(BuffManager.S_DefendCommand.ID, 99999, 0);
                    // Backdating by one PeriodicTargetInterval makes the ship's next periodic
                    // target search due at once, so it reacts to the order without delay.
                    e.TimeOfLastTargetAcquire = ClientManager.TotalElapsedGameTimeSeconds - e.PeriodicTargetInterval;
                }
            }
            // Must be set before WriteCommandPacket, which writes this field.
            AICommandScreen.ComType = CommandType.Attack;
            WriteCommandPacket(commander, 0);
        }

        /// <summary>
        /// Builds "Attack The &lt;name&gt;!" for AI targets and "Attack &lt;name&gt;!" for
        /// player-controlled ones.
        /// </summary>
        public static void AttackTargetCommand(ushort commanderUID, ushort targetUID)
        {
            Entity commander = ClientManager.EByID[commanderUID];
            Entity target = ClientManager.EByID[targetUID];
            ClientManager.GetCommandableEntities(AICommandScreen.CommandableEntities, commander);
            string message = "Attack ";
            if (!target.IsPlayerControlled)
            {
                message = message + "The " + target.GetInMessageName() + "!";
            }
            else
            {
                message = message + target.GetInMessageName() + "!";
            }
            if (ClientManager.LocalShip != null &&
                commander.Faction.FriendlyFactions.ContainsGL(ClientManager.LocalShip.Faction.Type,
                                                              FactionTypeEqualityComparer.Default))
            {
                HudMainScreen.AddMessage(message, AICommandScreen.CommandTint, commander, "select");
            }

            for (int i = 0; i < AICommandScreen.CommandableEntities.Count; i++)
            {
                AIShip e = AICommandScreen.CommandableEntities[i] as AIShip;
                if (e != null)
                {
                    // Every commandable ship retargets soon, but only those within the radius get
                    // a new attack or defend buff.
                    e.TimeOfLastTargetAcquire = ClientManager.TotalElapsedGameTimeSeconds - e.PeriodicTargetInterval;
                    if ((e.Position2D - commander.Position2D).LengthSquared() < AttackMyTargetRadius)
                    {
                        // If the target is attached, nearby ships get the attack buff; otherwise
                        // they get the defend buff instead.
                        if (target.IsAttached)
                        {
                            e.RemoveBuffsByID(BuffManager.S_DefendCommand.ID, 99999, 0);
                            BuffManager.S_AttackCommand.Apply(e.UID, e.UID, CommandLifetime, 0, 0);
                        }
                        else
                        {
                            e.RemoveBuffsByID(BuffManager.S_AttackCommand.ID, 99999, 0);
                            BuffManager.S_DefendCommand.Apply(e.UID, e.UID, CommandLifetime, 0, 0);
                        }
                    }
                }
            }

            // Leadership is raised fourfold only for the RequestAssistance call and restored right
            // after. TargetUID is set first so the request refers to the new target.
            float lead = commander.Leadership;
            commander.Leadership *= 4;
            commander.TargetUID = targetUID;
            PlayerShip playerCommander = commander as PlayerShip;
            if (playerCommander != null)
            {
                playerCommander.RequestAssistance(true);
            }
            commander.Leadership = lead;

            // Applied from commander to target with a duration of 4.
            BuffManager.V_AssistCommand.Apply(commanderUID, targetUID, 4, 0, 0);
            
            // The buff on the target also drives a red waypoint for the commander's faction, which
            // lasts as long as the buff.
            Buff buff = BuffManager.S_AttackMyTargetCommand.Apply(targetUID, targetUID, CommandLifetime, 0, 0);
            EventManager.AddPWaypoint(commander.Faction.Type, new PWaypoint(buff, target.BoundingSphere.Radius, buff.Duration, Color.Red));
            // For a commander not controlled on this client, the target set above is cleared again
            // once the buffs and waypoint exist.
            if (commander.IsLocal == 0)
            {
                commander.TargetUID = 0;
            }
            AICommandScreen.ComType = CommandType.AttackTarget;
            WriteCommandPacket(commander, targetUID);
        }

        /// <summary>
        /// Mirror of AttackCommand: every commandable AI ship gets the defend buff and loses the
        /// attack buff.
        /// </summary>
        public static void DefendCommand(ushort commanderUID)
        {
            Entity commander = ClientManager.EByID[commanderUID];
            ClientManager.GetCommandableEntities(AICommandScreen.CommandableEntities, commander);
            if (ClientManager.LocalShip != null &&
                commander.Faction.FriendlyFactions.ContainsGL(ClientManager.LocalShip.Faction.Type,
                                                              FactionTypeEqualityComparer.Default))
            {
                HudMainScreen.AddMessage("Defend!", AICommandScreen.CommandTint, commander, "select");
            }

            for (int i = 0; i < AICommandScreen.CommandableEntities.Count; i++)
            {
                AIShip e = AICommandScreen.CommandableEntities[i] as AIShip;
                if (e != null)
                {
                    BuffManager.S_DefendCommand.Apply(e.UID, e.UID, CommandLifetime, 0, 0);
                    e.RemoveBuffsByID(BuffManager.S_AttackCommand.ID, 99999, 0);
                    e.TimeOfLastTargetAcquire = ClientManager.TotalElapsedGameTimeSeconds - e.PeriodicTargetInterval;
                }
            }
            AICommandScreen.ComType = CommandType.Defend;
            WriteCommandPacket(commander, 0);
        }

        public static void FollowCommand(ushort commanderUID)
        {
            Entity commander = ClientManager.EByID[commanderUID];
            ClientManager.GetCommandableEntities(AICommandScreen.CommandableEntities, commander);
            if (ClientManager.LocalShip != null &&
                commander.Faction.FriendlyFactions.ContainsGL(ClientManager.LocalShip.Faction.Type,
                                                              FactionTypeEqualityComparer.Default))
            {
                HudMainScreen.AddMessage("Follow me.", AICommandScreen.CommandTint, commander, "select");
            }
            // Follow does not touch the attack or defend buffs; it only makes the ships retarget
            // promptly.
            for (int i = 0; i < AICommandScreen.CommandableEntities.Count; i++)
            {
                AIShip e = AICommandScreen.CommandableEntities[i] as AIShip;
                if (e != null)
                {
                    e.TimeOfLastTargetAcquire = ClientManager.TotalElapsedGameTimeSeconds - e.PeriodicTargetInterval;
                }
            }

            // The follow buff sits on the commander. The path and the green waypoint below both
            // take it as their first argument, and the waypoint uses FollowPathLifetime as its
            // duration.
            Buff followBuff = BuffManager.V_FollowMe.Apply(commander.UID, commander.UID, FollowPathLifetime, 0, 0);
            
            // Registered for the factions friendly to the commander's faction, using
            // FollowPathPriority.
            ClientManager.AddPath(new DynamicPath(followBuff, FactionManager.FactionFriends[commander.Faction.Type], AICommandScreen.FollowPathPriority, 0.5f, true,
                                                    new Waypoint[][] { new Waypoint[] { new Waypoint(Vector2.Zero) } }), null, true);

            EventManager.AddPWaypoint(commander.Faction.Type, new PWaypoint(followBuff, commander.BoundingSphere.Radius, AICommandScreen.FollowPathLifetime,
                                                                            DrawUtil.TargetReticleGreen));
            
            AICommandScreen.ComType = CommandType.FollowMe;
            WriteCommandPacket(commander, 0);
        }

        /// <summary>
        /// Packet layout: byte 23, command type byte, commander UID, then target UID (0 when there
        /// is none). Only orders from a local commander are sent, so replaying a received packet
        /// does not send it again.
        /// </summary>
        private static void WriteCommandPacket(Entity commander, ushort targetUID)
        {
            if (commander.IsLocal == 1 && NetManager.ShouldWritePackets == 1)
            {
                NetManager.Writer.Write((byte)23);
                NetManager.Writer.Write((byte)AICommandScreen.ComType);
                NetManager.Writer.Write(commander.UID);
                NetManager.Writer.Write(targetUID);
            }
        }

        /// <summary>
        /// Shared by the writer and the reader; each command method sets it just before writing.
        /// </summary>
        private static CommandType ComType;
        public static void ReadCommandPacket()
        {
            // Reads the fields in the order WriteCommandPacket writes them, starting after the
            // leading byte 23.
            AICommandScreen.ComType = (CommandType)NetManager.Reader.ReadByte();
            ushort entityUID = NetManager.Reader.ReadUInt16();
            ushort targetUID = NetManager.Reader.ReadUInt16();

            // All fields are already read, so dropping a packet for an unknown commander leaves
            // the stream aligned.
            if (!ClientManager.EByID.Keys.Contains(entityUID))
            {
                return;
            }

            switch (AICommandScreen.ComType)
            {
                case CommandType.Attack:
                    AICommandScreen.AttackCommand(entityUID);
                    break;
                case CommandType.AttackTarget:
                    // The target must be known on this client and have Live equal to 1, or the
                    // order is skipped.
                    if (ClientManager.EByID.Keys.Contains(targetUID) &&
                        ClientManager.EByID[targetUID].Live == 1)
                    {
                        AICommandScreen.AttackTargetCommand(entityUID, targetUID);
                    }
                    break;
                case CommandType.Defend:
                    AICommandScreen.DefendCommand(entityUID);
                    break;
                case CommandType.FollowMe:
                    AICommandScreen.FollowCommand(entityUID);
                    break;
                // Unknown command types are ignored.
                default:
                    break;
            }
        }
    }
}
