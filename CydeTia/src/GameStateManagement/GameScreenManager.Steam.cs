/*
 * Builds ready-made pop-up dialogs for the game's menus: a purchase prompt for locked features, a
 * browser launcher that prefers the Steam overlay, a list of friends in a match that can be
 * joined, and an inline confirm placed over a control. Most helpers return a UIEvent or assign
 * OnSelectLogic, so each dialog is only built when its control is selected. The friend list shares
 * static state (FriendJoinList, FriendJoinPop, LastSelectedFriend, LastSelectedFriendIndex)
 * between its creation, the rich presence handler and the exit logic. The handler is subscribed on
 * creation and unsubscribed on exit, where that state is reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.Cameras;
using CydeTia.Util;
using System.ComponentModel.Design;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Missions;
using CydeTia.Networking.Helpers;
using CydeTia.Networking.Enums;
using CydeTia.Gameplay.Entities;
using CommunityExpressNS;

namespace CydeTia.GameStateManagement {
	public static partial class GameScreenManager {
		#region Prebuilt Pop Ups

		/// <summary>
		/// Tints the creator as disabled right away, but the message and the pop-up are built only
		/// when the returned event is invoked.
		/// </summary>
		public static UIEvent CreatePurchasePop(UIGameScreen screen, UIControl creator) {
			creator.SetForegroundColor(DrawUtil.UIDisableTint);
			return new UIEvent(() => {
				string message = "This feature is unavailable. Please purchase the full game in order to unlock.||";
				message += "Purchasing the game will grant you access to the following:|";
				message += "- 20+ hour story driven campaign.|";
				message += "- Ship customization.|";
				message += "- Ability to complete 175 Steam Achievements.|";
				message += "- Steam Cloud Saves and Leaderboards.|";
				message += "- Two player local co-op.|";
				message += "- Access to all 30 prebuilt ships.|";
				message += "- Ability to publish and download custom hull templates to and from the Steam Workshop.|";
				message += "- Auxiliary Bays to allow switching between hulls during a match.|";
				message += "- Single player scenarios and the Rostrum Arcade.|";
				message += "- Advanced multiplayer join/create options.|";
				message += "* All progress made in this version will automatically transfer to the full version.|";
				message += "* There are no microtransactions in the game, once you buy the full version you will have access to all content and future free content updates.|";
				message += "* Support a family operated indie studio.";

				UIPopUpScreen purchase = CreatePopUp(
					screen,
					new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, message, null),
					0.1f,
					true,
					creator,
					UIManager.SafeArea.ScaleFromCenter(0.8f, 0.666f),
					"Go To Store Page", "Close"
				);

				// Buttons are looked up by their label, so this key must match the text passed to
				// CreatePopUp exactly.
				purchase.Buttons["Go To Store Page"].OnSelectLogic = new UIEvent(() => {
					ClientManager.OpenWebPage("http://store.steampowered.com/app/258010/");
				});
			});
		}

		public static UIEvent LaunchBrowser(string url, UIGameScreen screen, UIControl creator) {
			return new UIEvent(() => {
				// With the overlay enabled, the page opens in game with no prompt; otherwise the
				// user must confirm before an external browser is started.
				if (ClientManager.SteamOverlayEnabled) {
					CommunityExpress.Instance.Friends.ActivateGameOverlayToWebPage(url);
				}
				else {
					UIPopUpScreen confirm = CreatePopUp(
						screen,
						new UILabel("This action will launch your default internet browser.", null),
						0.25f,
						true,
						creator,
						UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f),
						"Okay", "Cancel"
					);

					confirm.Buttons["Okay"].OnSelectLogic = new UIEvent(() => {
						try {
							// UseShellExecute makes the operating system open the URL with its
							// default handler instead of trying to run it as an executable.
							Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
						}
						catch (Exception) {
							// The error pop-up is stacked on the confirmation, and
							// confirm.Back(true) below runs whether or not the launch succeeded.
							GameScreenManager.CreatePopUp(confirm, new UILabel("Failed to launch default browser.", null), 0.25f, true, confirm.Buttons["Okay"], UIManager.SafeArea.ScaleFromCenter(0.5f, 0.25f));
						}

						confirm.Back(true);
					});
				}
			});
		}

		public static void CreateFriendsInGameList(UIGameScreen screen, UIControl creator) {
			// Must be assigned before the presence handler is subscribed, because the handler
			// writes into this list.
			FriendJoinList = new UIList(UIThemes.Standard, 8);

			// One column with two rows: the title and header block first, then the list, matching
			// the two controls passed to SetUIControls below.
			UIGrid main = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition[] {
				new GridDefinition(PartitionType.Column, 1),
				new GridDefinition(PartitionType.Row, 2),
				new GridDefinition(PartitionType.Row, 8)
			});
			// Uses the same FriendJoinGridDef as each friend row, so the six header captions line
			// up with the six labels in every row.
			UIGrid header = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, null, FriendJoinGridDef);
			header.SetUIControls(UIThemes.Dialogue, "[Friend]", "[Region]", "[Mission]", "[Difficulty]", "[Players]", "[Time]");

			main.SetUIControls(
				new UIGrid(2, 1).SetUIControls(
					new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "Friends Currently in a Match: Version [" + ClientManager.Version + "]", false),
					header
				),
				FriendJoinList
			);

			FriendJoinPop = CreatePopUp(screen, main, 0.1f, true, creator, UIManager.SafeArea.ScaleFromCenter(0.95f, 0.9f), new string[] {
				"Refresh", "Auto Refresh", "Close"
			});

			FriendJoinPop.Buttons["Refresh"].OnSelectLogic = new UIEvent(() => {
				// Manual refresh is ignored if the last request was under 0.5 s ago. The auto
				// refresh below waits 2.0 s and fires only while this pop-up's layer is the active
				// one.
				if (NetManager.TimeSincePresenceRequest > 0.5f) {
					NetManager.RequestRichPresences();
				}
			});

			FriendJoinPop.Buttons["Auto Refresh"].OnSelectLogic = new UIEvent(() => {
				// The option is stored as a string; any value other than "On" toggles to "On".
				if (OptionsManager.Strings["System"]["Auto Refresh Friends"] == "On") {
					OptionsManager.Strings["System"]["Auto Refresh Friends"] = "Off";
				}
				else {
					OptionsManager.Strings["System"]["Auto Refresh Friends"] = "On";
				}

				UpdateFriendAutoRefreshLabel();
			});

			FriendJoinPop.UpdateLogic += new UIEvent(() => {
				if (UIManager.ActiveLayerIndex == FriendJoinPop.MainControl.LayerIndex && NetManager.TimeSincePresenceRequest > 2.0f && OptionsManager.Strings["System"]["Auto Refresh Friends"] == "On") {
					NetManager.RequestRichPresences();
				}
			});

			// Unsubscribing here is needed because the handler dereferences FriendJoinList, which
			// is nulled next. The reset also makes the next call start with no remembered
			// selection.
			FriendJoinPop.OnExitLogic = () => {
				CommunityExpress.Instance.Friends.FriendRichPresenceUpdate -= Friends_FriendRichPresenceUpdate;
				FriendJoinList = null;
				FriendJoinPop = null;
				LastSelectedFriend = null;
				LastSelectedFriendIndex = 0;
			};

			// Subscribed before the initial request below, so the first responses reach the list.
			CommunityExpress.Instance.Friends.FriendRichPresenceUpdate += Friends_FriendRichPresenceUpdate;

			NetManager.RequestRichPresences();
			UpdateFriendAutoRefreshLabel();
		}

		/// <summary>
		/// Rebuilds every row on each update, whichever friend changed, then sorts. The scroll is
		/// restored first to the saved index and then to the saved name, since sorting can move
		/// that friend to another index.
		/// </summary>
		private static void Friends_FriendRichPresenceUpdate(CommunityExpressNS.Friends sender, SteamID ID, uint appID, bool result) {
			FriendJoinList.SetControls(CreateFriendJoinControls());
			FriendJoinList.SortByString();

			if (LastSelectedFriend != null) {
				FriendJoinList.ScrollToIndex(LastSelectedFriendIndex);
				FriendJoinList.ScrollToLabel(LastSelectedFriend);
			}
		}

		#region Friend Join Functionality

		/// <summary>
		/// Lists only friends whose rich presence exists and reports the same Version as this
		/// client. The dictionary is expected to hold the Mission, Region, Difficulty, Players,
		/// Time and Server keys.
		/// </summary>
		private static List<UIControl> CreateFriendJoinControls() {
			List<UIControl> controls = new List<UIControl>();

			foreach (Friend friend in CommunityExpress.Instance.Friends) {
				Dictionary<string, string> data = NetManager.GetRichPresence(friend);

				if (data != null && data["Version"] == ClientManager.Version) {
					string missionName = MissionManager.LegacyToName(data["Mission"]);
					string friendName = friend.PersonaName;
					// Region is shown by finding the key in NetManager.Regions that goes with the
					// stored region value.
					string regionName = CollectionUtil.GetKey(NetManager.Regions, data["Region"]);

					UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, FriendJoinPop, FriendJoinGridDef);
					// Time is parsed as a round-trip "O" stamp adjusted to UTC, and the elapsed
					// time since then is displayed. A stamp from 90 seconds ago shows that span
					// through ToFormatString.
					border.SetUIControls(
						new UILabel(UIManager.RemoveInvalidGlyphs(friend.PersonaName)),
						new UILabel(regionName),
						new UILabel(missionName),
						new UILabel(data["Difficulty"]),
						new UILabel(data["Players"]),
						new UILabel(DateTime.UtcNow.Subtract(DateTime.ParseExact(data["Time"], "O", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal)).ToFormatString()));

					// The closure captures this friend's data and names, so each row joins its own
					// server.
					border.OnSelectLogic = new UIEvent(() => {
						UIPopUpScreen server = GameScreenManager.FriendJoinPop;

						UIPopUpScreen confirm = CreatePopUp(
							server,
							new UILabel("Join [" + friendName + "] in [" + regionName + "] playing [" + missionName + "] on [" + data["Difficulty"] + "]?"),
							0.4f,
							true,
							border,
							UIManager.SafeArea.ScaleFromCenter(0.75f, 0.2f),
							"Join", "Cancel"
						);

						confirm.Buttons["Join"].OnSelectLogic = new UIEvent(() => {
							// Stores the friend's server and region as the join target, then
							// replaces everything from the pop-up's root parent with the lobby's
							// next screen.
							SSData.I.SetJoinData(data["Server"], data["Region"], SessionType.LAN);
							MissionManager.Lobby.Name = "Joining [" + friendName + "] in [" + missionName + "]";

							GameScreenManager.FriendJoinPop.RecurseToParent().RemoveAndTransitionTo(MissionManager.Lobby.CreateNextScreen(true));
						});
					});

					// Remembers the hovered row's name and its index in the parent list. The
					// cursor-out handler clears the name, so scroll restore only happens if a row
					// is hovered when the list rebuilds.
					border.OnCursorOverDelegate = () => {
						LastSelectedFriend = friendName;
						LastSelectedFriendIndex = (border.Parent as UIList).Controls.IndexOf(border);
					};

					border.OnCursorOutDelegate = () => {
						LastSelectedFriend = null;
					};

					controls.Add(border);
				}
			}

			return controls;
		}

		private static void UpdateFriendAutoRefreshLabel() {
			FriendJoinPop.Buttons["Auto Refresh"].SetText("Auto Refresh is " + OptionsManager.Strings["System"]["Auto Refresh Friends"]);
		}

		#endregion

		#endregion

		#region Misc

		public static void EffectScreens<T>(InstanceMethod<T> effect) where T : class {
			// Iterating from the end means a screen removed by the effect does not shift the
			// indices still to be visited.
			for (int i = Screens.Count - 1; i >= 0; i--) {
				if (Screens[i] is T) {
					effect(Screens[i] as T);
				}
			}
		}

		/// <summary>
		/// Replaces the creator's select logic with a Confirm/Cancel pop-up laid over the creator's
		/// own rectangle. Buttons span the control's width when buttonsAsColumns is true, or its
		/// height otherwise.
		/// </summary>
		public static void CreateEmbededConfirm(UIGameScreen screen, UIControl creator, UIEvent logic, OutDelegate<string> inspect = null, bool buttonsAsColumns = true) {
			creator.OnSelectLogic = new UIEvent(() => {
				Vector2 parentPos = creator.DisplayRectangle.TopLeft;
				Vector2 controlSize = creator.DisplayRectangle.Size;
				Vector2 bcells = buttonsAsColumns ? new Vector2(controlSize.X, 0) : new Vector2(0, controlSize.Y);
				UIPopUpScreen confirm = CreatePopUp(screen, null,
					1, buttonsAsColumns, creator,
					parentPos, bcells, parentPos, controlSize, 
				"Confirm", "Cancel");
				
				confirm.Buttons["Confirm"].OnSelectLogic = logic;
			});

			if(inspect != null) {
				creator.OnInspectionLogic = new UIEvent(() => {
					Vector2 parentPos = creator.DisplayRectangle.Center;
					Vector2 pos = creator.DisplayRectangle.TopLeft;
					Vector2 size = creator.DisplayRectangle.Size;

					UIPopUpScreen confirm = CreatePopUp(screen, null, 1, buttonsAsColumns, creator, parentPos, Vector2.Zero, pos, size, inspect());

					// inspect() is called twice, once for the button text and once for the lookup,
					// so it must return the same string each time.
					confirm.Buttons[inspect()].OnSelectLogic = logic;
				});
			}
		}

		/// <summary>
		/// Defers opening the template search until the returned event is invoked.
		/// </summary>
		public static UIEvent CreateTemplateSearch(UIGameScreen screen, UIControl creator, Hull h) {
			return new UIEvent(() => {
				OpenTemplateSearchScreen(screen, creator, h);
			});
		}
		#endregion
	}
}
