/*
 * Builds the menu pop-ups and control lists used across the game: equipment inspection with an
 * optional purchase confirmation, difficulty and restart choices, the credits lines that end with
 * the pilot's lifetime totals, and a sortable per-player statistics table. It also holds the rule
 * for which controls may take cursor input, and the route back to the title screen. These methods
 * share static state: ActivePopUp, ActiveGameplayScreen, ActiveLoadScreen, the Screens stack and
 * the Pilot.Nums counters. In the statistics table, every header click re-sorts the same player
 * list in place and rebuilds all rows, header included, through RefreshPlayerStatList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Managers;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.Util;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Missions;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay;
using CydeTia.Networking.Helpers;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using Particles = CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.GameStateManagement
{
    public static partial class GameScreenManager
    {
        public static UIPopUpScreen CreateEquipmentInspect(ushort id, UIGameScreen screen, UIControl creator, bool purchase = true, bool autoTransToAbility = false)
        {
            // These labels go to CreatePopUp in this order, and the same strings are then used as
            // keys into eqInspect.Buttons, so a renamed label must match every lookup below.
            List<string> purchaseOps = new List<string>();

            // Purchase is offered only when the caller asks for it and the item is not yet owned;
            // Close is always added, so an owned item shows a single Close button.
            if (purchase)
            {
                if (!EquipmentManager.EquipmentByID[id].Owned)
                    purchaseOps.Add("Purchase");
            }

            purchaseOps.Add("Close");

            // The body is a UIEquipmentInfo for the item's slot, placed in the safe area scaled
            // from its center to half width and full height.
            UIPopUpScreen eqInspect = CreatePopUp(screen, new UIEquipmentInfo(id, (byte)EquipmentManager.EquipmentByID[id].EquipSlot, UIThemes.Standard, screen), .075f, true, creator, UIManager.SafeArea.ScaleFromCenter(.5f, 1), purchaseOps.ToArray());

            // This guard covers the case where Purchase was left out above, which would make the
            // indexer lookups below fail.
            if (eqInspect.Buttons.ContainsKey("Purchase"))
            {
                // Affordability is decided once, when the pop-up is built, from current plus
                // pending plex. For example, 800 current and 300 pending against a FullCost of
                // 1,000 gives 1,100, so the button is enabled. A balance change while the pop-up
                // is open does not re-run this check.
                if (Pilot.Nums["Current Plex"] + Pilot.GetPendingPlex() >= EquipmentManager.EquipmentByID[id].FullCost)
                    eqInspect.Buttons["Purchase"].OnSelectLogic = new UIEvent(() =>
                    {
                        // The item is read again when Purchase is selected, so the confirm text
                        // and the charge use its FullCost at that moment.
                        var e = EquipmentManager.EquipmentByID[id];
                        // The prompt puts the campaign warning text first, then the name and the
                        // comma-formatted cost. The Confirm and Cancel labels double as the keys
                        // used just below.
                        UIPopUpScreen confirm = CreatePopUp(eqInspect, new UIScrollText(Particles.BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f,
                            EquipmentManager.GetAcquiredInCampaignWarning(id) + "Purchase [" + e.Name + "] for [" + MathUtil.AddCommasToNumber(e.FullCost) + "] plex?", eqInspect),
                            0.25f, true, eqInspect.Buttons["Purchase"], UIManager.SafeArea.ScaleFromCenter(0.65f, 0.25f), "Confirm", "Cancel");
                        confirm.Buttons["Confirm"].OnSelectLogic = () =>
                        {
                            // Charged before unlocking, since FullCost includes research only
                            // while the item is locked. Closing the confirm pop-up then closes the
                            // inspection, whose remove logic sees the item owned.
                            Pilot.AdjustPlex(-e.FullCost);
                            e.Unlocked = true;
                            e.Owned = true;
                            // The profile is saved only after both flags are set, so the stored
                            // data records the item as unlocked and owned together.
                            StorageManager.SaveProfileData();
                            confirm.OnRemoveLogic = () => eqInspect.Back(true);
                            confirm.Back(true);
                        };
                    });
                else
                {
                    // An unaffordable item keeps its Purchase button but shows it with the
                    // disabled tint, and selecting it does nothing.
                    eqInspect.Buttons["Purchase"].SetForegroundColor(DrawUtil.UIDisableTint);
                    eqInspect.Buttons["Purchase"].OnSelectLogic = new UIEvent(() => { return; });
                }
            }

            // Both conditions must hold: the caller asks for it and the equipment reports
            // ShouldAutoTransitionToAbilityInfo. Otherwise no transition-in hook is set and the
            // pop-up opens on the plain equipment info.
            if (autoTransToAbility)
            {
                // This runs once the pop-up has fully transitioned in, and opens the ability info
                // of the equipment info panel.
                if (EquipmentManager.EquipmentByID[id].ShouldAutoTransitionToAbilityInfo())
                    eqInspect.OnTransitionInCompleteLogic = new VoidDelegate(() =>
                    {
                        (eqInspect.Body as UIEquipmentInfo).AbilityName.OnInspection();
                    });
            }

            return eqInspect;
        }

        /// <summary>
        /// Determines if a control can receive the cursor based on Z-Order and Screen Active Phase
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static bool CanRecieveCursorInput(UIControl control)
        {
            //If sitting on top of an active popup, the cursor is a no-no
            if (ActivePopUp != null && ActivePopUp.TransitionState != Enums.ScreenTransitionState.Active)
                return false;

            //Always receive if forced (for selected cursor things like moving screens)
            if (control.ForceCursorBoundRect())
            {
                //If Popup exists, then only receive onto popup controls, disable all others during this time
                if (ActivePopUp == null || ActivePopUp.MainControl.LayerIndex == control.LayerIndex)
                    return true;
            }

            // Unforced controls, and forced ones under a pop-up on another layer, reach this
            // check. They need an owning screen that is not exiting, and while a pop-up is open
            // only the pop-up's own controls pass. The first check already shuts out every control
            // while the pop-up is still moving in or out.
            if (control.OwningScreen != null && control.OwningScreen.TransitionState != Enums.ScreenTransitionState.Exiting)
            {
                //Cursor is always received if there is no Popup onscreen
                if (ActivePopUp == null || control.OwningScreen == ActivePopUp)
                    return true;
            }

            // Controls with no owning screen, on an exiting screen, or outside the open pop-up end
            // up here.
            return false;
        }

        public static void ReturnToTitleScreen(string error)
        {
            // The load screen takes precedence, and only that route unloads networking. When
            // neither screen is active, nothing happens and the error text is dropped.
            if (ActiveLoadScreen != null)
            {
                NetManager.Unload();
                ActiveLoadScreen.RemoveAndTransitionTo(new TitleMainScreen(null, error));
            }
            else if (ActiveGameplayScreen != null)
            {
                ActiveGameplayScreen.RemoveAndTransitionTo(new TitleMainScreen(null, error));
            }
        }

        public static List<UIControl> CreateDifficultyControls(UIGameScreen screen)
        {
            // One single-cell grid is built per entry in DifficultySettings, in the same order, so
            // index i of the result matches setting i.
            List<UIControl> controls = new List<UIControl>(OptionsManager.DifficultySettings.Length);
            for (int i = 0; i < OptionsManager.DifficultySettings.Length; i++)
            {
                // The loop variable is copied because a for-loop's i is shared across iterations.
                // Without the copy, every handler would see i's final value,
                // DifficultySettings.Length, and index out of range.
                int ind = i;
                UIGrid opt = new UIGrid(Particles.BlendType.Alpha, UIThemes.Standard, 1, 1, screen);
                opt.SetUIControls(new UIControl[] { new UILabel(OptionsManager.DifficultySettings[i], null) });
                opt.OnSelectLogic = new UIEvent(() =>
                {
                    // The session properties are updated only when they exist. The event system
                    // and the saved options below are updated in every case.
                    if (SSData.I.Properties != null)
                        SSData.I.Properties.SetDiffculty(ind);

                    EventManager.SetDifficulty(OptionsManager.DifficultySettings[ind]);
                    OptionsManager.Save();
                    // Closing the option's owning screen comes last, after the setting has been
                    // applied and saved.
                    opt.OwningScreen.Back(true);
                });
                // The current difficulty's entry is disabled so it can't be chosen again.
                if (OptionsManager.CurrentDifficulty == OptionsManager.DifficultySettings[i])
                    opt.Disable();

                controls.Add(opt);
            }
            return controls;
        }

        /// <summary>
        /// The incoming Y scales are the height of one button; they are multiplied by the button
        /// count so the pop-up fits its column of buttons.
        /// </summary>
        public static void CreateRestartControls(UIGameScreen screen, UIControl creator, Vector2 iPos, Vector2 iScale, Vector2 fPos, Vector2 fScale)
        {
            List<string> strs = new List<string>();
            strs.Add("From Start");
            if (ActiveGameplayScreen.Mission.RequiresHangar())
                strs.Add("From Hangar");
            strs.Add("Cancel");

            // For example, an iScale.Y of 0.05 with From Start, From Hangar and Cancel becomes
            // 0.15. Vector2 is a struct, so the caller's values are not changed.
            iScale.Y = iScale.Y * strs.Count;
            fScale.Y = fScale.Y * strs.Count;

            // The body is null, so the pop-up is just the button column. Only From Start and From
            // Hangar get handlers assigned here.
            UIPopUpScreen pop = CreatePopUp(screen, null, 1, false, creator, iPos, iScale, fPos, fScale, strs.ToArray());
            pop.Buttons["From Start"].OnSelectLogic = new UIEvent(() => { ActiveGameplayScreen.SmartRestart(); });
            // RequiresHangar is checked again so a handler is attached only when the From Hangar
            // button was created above. The hangar screen is built for the current mission.
            if (ActiveGameplayScreen.Mission.RequiresHangar())
                pop.Buttons["From Hangar"].OnSelectLogic = new UIEvent(() => { ActiveGameplayScreen.RemoveAndTransitionTo(new HangarMainScreen(ActiveGameplayScreen.Mission)); });
        }

        private static void DoDifficultyOptionSpecialCase(string key, UIControl control, UIControl label,UIGameScreen screen)
        {
            // Only the Difficulty option during a networked mission is changed. For any other key
            // or mission, the control is left as it was.
            if (MissionManager.CurrentMission != null && MissionManager.CurrentMission.IsNetworked && key == "Difficulty")
            {
                control.SetForegroundColor(DrawUtil.UIDisableTint);
                label.SetForegroundColor(DrawUtil.UIDisableTint);
                control.OnSelectLogic = new UIEvent(() =>
                {
                    // The message pop-up starts at zero position and size and grows to a rectangle
                    // 90% as wide and 50% as tall as the screen's main control. Its left edge is
                    // offset by -45% of the width and its top by 25% of the height.
                    CreatePopUp(screen, new UIScrollText(Particles.BlendType.Alpha, Alignment.Left, UIThemes.Standard, .03f, "If you wish to change Difficulty during a multiplayer match, you must call a vote.", screen), 0, false, control, Vector2.Zero, Vector2.Zero, new Vector2(-screen.MainControl.DisplayRectangle.Size.X * .45f, screen.MainControl.DisplayRectangle.Size.Y * .25f), new Vector2(screen.MainControl.DisplayRectangle.Size.X * .9f, screen.MainControl.DisplayRectangle.Size.Y * .5f));
                });
                // Inspecting the greyed control opens the same explanation as selecting it.
                control.OnInspectionLogic = control.OnSelectLogic;
            }
        }

        public static List<UIControl> GetCreditControls(UIGameScreen screen)
        {
            // A leading '*' marks a heading line and empty strings are spacers. The closing totals
            // read Pilot.Nums when this runs, so they are a snapshot. Time Played is seconds shown
            // as d:hh:mm:ss; for example, 93,784 seconds gives 1:02:03:04.
            string[] strs = new string[] {
			"*Nova.Forge.Studio",
            "Sam and J. R. Dradetia",
            "",
            "*Sam Dradetia",
            "Programmer",
            "Game Designer",
            "Level Designer",
            "Procedural Backgrounds",
            "Effects Artist",
            "UI Designer",
            "Lead Tester",
            "Content Importer",
            "Technical Support",
            "Punny Man",
            "",
            "*J. R. Dradetia",
            "Art Director",
            "Game Designer",
            "3D Artist",
            "Writer",
            "Composer",
            "Sound Designer",
            "Web Master",
            "Public Relations",
            "Mr. Sam Dradetia's Chauffeur",
            "",
            "*Morgan Dradetia",
            "2D Artist",
            "Box Art Designer",
            "Master Chef",
            "",
            "*Henry L. Marsh",
            "Hangar Environment Artist",
            "",
            "*Irene Castell-Moore",
            "Producer",
            "",
            "*Social Media Manager",
            "Dana Pryor (Bright Signal Media)",
            "",
            "*Game Testers",
			"Tobias \"NightOwl\" Brandt",
			"Marcus \"Vortexa\" Lindqvist",
			"Oskar Halvorsen",
			"Reinhold \"Rex\" Darby Salcedo-Winter, aka curiousThinker",
			"Ezra B. Stone",
			"Ravi \"Rav\" Subramanyan",
			"Piotr Wisniak",
			"",
            "*Kickstarter Backers",
            "Leon Petrakis Castell: \"The only battle lost is the one never fought.\"",
            "Sofia Petrakis Castell: \"He who can answer 'why' can overcome any 'how.'\"",
            "Nikos Petrakis Castell: \"Peace isn't about running from noise, problems, and hard work; it's about remaining calm in the middle of it all.\"",
            "Stefan Petrakis",
            "Victor T. Dradetia",
            "Grant Whitfield",
            "Irene Castell-Moore: \"What an incredible journey and what an amazing job! I couldn't be prouder.\"",
            "Howard Moore: \"I'm very proud of you.\"",
            "Kevin Ashby: \"HELLO LITTLE SHIP\"",
            "Derek Fontaine: \"Making up for all those games I pirated when I was younger.\"",
            "Ellen Carver: \"Go team Nova.Forge!\"",
            "Ravi Subramanyan",
            "Ruth Carver",
            "Frank Holloway",
            "Mateo R. Salinas",
            "Jonas Keller",
            "Tessa Ramirez",
            "Reed Calloway",
            "Omar Haddad",
            "Nadia Castell de Haddad: \"When the path is long, just keep moving. Dreams are necessary for life.\"",
            "Carmen Castell de Robles: \"Congratulations to the brothers for fighting for their dream.\"",
            "Layla Haddad de Ortega",
            "Rania Haddad de Fuentes",
            "Isabel Medina Lara: \"Only by focusing on your goals and persevering can you make your dreams a reality.\"",
            "Lucia Salinas",
            "StarDrifter",
            "George P. Lyman",
            "Walter Kinsey",
            "orbitfan",
            "Tobias Brandt: \"DEEP INSPIRATIONAL MESSAGE\"",
            "",
            "*Special Thanks",
            "Neil Hartman",
            "Claude Renard",
            "Gerald \"Buzz\" Ward",
            "Dustin Ferraro",
            "Kai Lin",
            "Jeremy Baxter",
            "Rosalind Cortez",
            "Martin Quill",
            "Simon Rowe of Pixel Harbor Games",
            "VoltBreaker",
            "Troy \"InkMothVG\" Bennett",
            "Peter Novak",
            "Fiona Gallagher",
            "Luke Moore",
            "Owen Moore",
            "Adam Fisher of spacegames.example",
            "Colin Archer of indienews.example",
            "Ivan Drake of indiemag.example",
            "",
            "*Third Party Libraries",
            "Photon Cloud [Matchmaking and Communications]",
            "Community Express SDK [Steam Integration]",
			"",
            "---",
            "",
            "Find out what becomes of the Sage with No Name:",
            "Read the book -- Ring Runner: Derelict Dreams",
            "*ringrunner.example",
            "",
			"Thanks again to all the family, friends, and teachers who made all this possible.",
            "",
            "And finally, thank you to all our fans!",
            "",
            "---",
			"",
			"Total Enemies Defeated: " + MathUtil.AddCommasToNumber(Pilot.Nums["Enemies Defeated"]),
			"Total Structures Destroyed: " + MathUtil.AddCommasToNumber(Pilot.Nums["Structures Destroyed"]),
			"Total Objects Destroyed: " + MathUtil.AddCommasToNumber(Pilot.Nums["Objects Destroyed"]),
			"Total Times Defeated: " + MathUtil.AddCommasToNumber(Pilot.Nums["Times Defeated"]),
			"Total Plex Collected: " + MathUtil.AddCommasToNumber(Pilot.Nums["Plex Collected"]),
			"Time Played: " + TimeSpan.FromSeconds(Pilot.Nums["Time Played"]).ToString(@"d\:hh\:mm\:ss")};

            List<UIControl> controls = new List<UIControl>();
            for (int i = 0; i < strs.Length; i++)
            {
                string str = strs[i];
                bool special = false;
                // The length test comes first so empty spacer lines don't reach Substring. A line
                // such as "*Game Testers" loses its '*', becomes "Game Testers" and is drawn as a
                // heading.
                if (str.Length > 0 && str.Substring(0, 1) == "*")
                {
                    special = true;
                    str = str.Substring(1, str.Length - 1);
                }
                // Headings use the large dialogue font, and every line uses additive blending.
                // Empty spacer labels get no owning screen; lines with text get the given screen.
                controls.Add(new UIShadowedLabel(Particles.BlendType.Additive, special ? UIThemes.DialogueLargeFont : UIThemes.Dialogue, str, false, str != "" ? screen : null));
                // Last() is the label just added, so only heading lines get the fortify tint.
                if (special)
                    controls.Last().SetForegroundColor(DrawUtil.FortifyTint);
            }
            return controls;
        }

        public static UIAnimList GetCreditAnimList()
        {
            // The animated list starts with an empty control list and uses the dialogue theme with
            // a scramble animation.
            return new UIAnimList(new UIAnimScramble(new Vector2(-2, -2), new Vector2(2, 2), new Vector2(12, 12), new Vector2(12, 12), 0, 0, 2, .5f, 1, 9, 3, 3, .25f, false,0), 2.5f, .3333f, 0, UIThemes.Dialogue, 14, .03f, new List<UIControl>(), null, null);
        }

        public static UIPopUpScreen CreatePlayerStatScreen(UIGameScreen screen, UIControl creator)
        {
            // The player list is captured once, when the pop-up opens. Every later re-sort reuses
            // it, so ships that join or are removed afterwards do not appear in or leave the
            // table.
            List<Entity> players = ClientManager.GetEntities(new InstanceBool<Entity>(e => { return e is PlayerShip && !e.IsPendingRemoval(); }));
            UIList list = new UIList(UIThemes.Standard, 9, .03f);
            // One row split into eight columns with relative widths 3,3,1,1,1,1,2,2. These line up
            // with the eight header labels and the eight values in each player row: name and hull
            // widest, damage and healing mid-width.
            GridDefinition[] gridDef = new GridDefinition[] { new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Column, 3), new GridDefinition(PartitionType.Column, 3), new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Column, 2), new GridDefinition(PartitionType.Column, 2) };
            UIPopUpScreen pop = CreatePopUp(screen, list, .1f, false, creator, UIManager.SafeArea.ScaleFromCenter(.975f, .9f)).SetTransitionEdges();
            // The first fill sorts by kills, highest first.
            RefreshPlayerStatList(screen, list, pop, players, new Comparison<Entity>((a, b) => { return b.KillCount - a.KillCount; }), gridDef);
            pop.OverrideOwningScreenOfBody();
            pop.SmartDetectAutoCursorFocus();
            return pop;
        }

        /// <summary>
        /// A new header is built on every refresh, and each label's handler re-sorts the shared
        /// players list. Name and hull sort A to Z; the numeric columns sort highest first by
        /// subtracting a from b.
        /// </summary>
        private static UIControl CreatePlayerStatHeader(UIPopUpScreen pop, UIList list, List<Entity> players, GridDefinition[] gridDef)
        {
            UILabel name = new UILabel("Name",pop);
            UILabel hull = new UILabel("Hull", pop);
            UILabel kills = new UILabel("Kills", pop);
            UILabel deaths = new UILabel("Deaths", pop);
            UILabel structures = new UILabel("Structures", pop);
            UILabel objects = new UILabel("Objects", pop);
            UILabel damage = new UILabel("Damage Dealt", pop);
            UILabel healing = new UILabel("Healing Done", pop);

            UIGrid grid = new UIGrid(Particles.BlendType.Alpha, UIThemes.Standard, null, gridDef);
            grid.SetUIControls(name, hull, kills, deaths, structures, objects, damage, healing);
            name.OnSelectLogic = new UIEvent(() =>
            {
                // These re-sorts pass the pop-up as the owning screen, while the list's first fill used
                // the creating screen. After OverrideOwningScreenOfBody, rows belong to the pop-up
                // either way.
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return a.Name.CompareTo(b.Name); }), gridDef);
            });
            hull.OnSelectLogic = new UIEvent(() =>
            {
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return a.GetHull().Name.CompareTo(b.GetHull().Name); }), gridDef);
            });
            kills.OnSelectLogic = new UIEvent(() =>
            {
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return b.KillCount - a.KillCount; }), gridDef);
            });
            deaths.OnSelectLogic = new UIEvent(() =>
            {
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return b.DeathCount - a.DeathCount; }), gridDef);
            });
            structures.OnSelectLogic = new UIEvent(() =>
            {
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return b.StructuresDestroyed - a.StructuresDestroyed; }), gridDef);
            });
            objects.OnSelectLogic = new UIEvent(() =>
            {
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return b.ObjectsDestroyed - a.ObjectsDestroyed; }), gridDef);
            });
            damage.OnSelectLogic = new UIEvent(() =>
            {
                // Damage is rounded before subtracting and cast to int, so values that round to
                // the same whole number tie. For example, 99.6 and 100.4 both round to 100 and
                // compare equal.
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return (int)(Math.Round(b.DamageDealt) - Math.Round(a.DamageDealt)); }), gridDef);
            });
            healing.OnSelectLogic = new UIEvent(() =>
            {
                RefreshPlayerStatList(pop, list, pop, players, new Comparison<Entity>((a, b) => { return (int)(Math.Round(b.HealingDealt) - Math.Round(a.HealingDealt)); }), gridDef);
            });

            // The color and full opacity are applied to the whole header grid after its labels are
            // placed, so the header stands apart from the faction-tinted rows.
            grid.SetForegroundColor(UIThemes.Standard.TextHighlight);
            grid.SetBackgroundAlpha(255);
            return grid;
        }

        private static void RefreshPlayerStatList(UIGameScreen screen, UIList list, UIPopUpScreen pop, List<Entity> players, Comparison<Entity> sort, GridDefinition[] gridDef)
        {
            // Capacity is one more than the player count, to hold the header row.
            List<UIControl> controls = new List<UIControl>(players.Count+1);
            controls.Add(CreatePlayerStatHeader(pop, list, players, gridDef));
            // The sort happens in place on the shared list, so the chosen order stays in players
            // until the next header click. List.Sort is not stable, so tied rows may swap places
            // between refreshes.
            players.Sort(sort);
            for (int i = 0; i < players.Count; i++)
            {
                Entity player = players[i];
                // Each row takes its faction's tint for its text and the bright tint for
                // cursor-over highlighting.
                Color tint = player.Faction.Tint;
                Color bTint = player.Faction.BrightTint;
                UIGrid stat = new UIGrid(Particles.BlendType.Alpha, UIThemes.Standard, screen, gridDef);
                stat.SetForegroundColor(tint);
                stat.TintCursorOver = stat.CenterBorderTintCursorOver = bTint;
                stat.SetBackgroundAlpha(255);
                // The value order here must match the header's label order and the gridDef
                // columns, or values land under the wrong heading.
                string[] strs = new string[] { player.Name, player.GetHull().Name, MathUtil.AddCommasToNumber(player.KillCount), MathUtil.AddCommasToNumber(player.DeathCount), MathUtil.AddCommasToNumber(player.StructuresDestroyed), MathUtil.AddCommasToNumber(player.ObjectsDestroyed), MathUtil.AddCommasToNumber(player.DamageDealt), MathUtil.AddCommasToNumber(player.HealingDealt) };
                for (int c = 0; c < strs.Length; c++)
                    stat.AddUIControl(0, c, new UILabel(Alignment.Center, Particles.BlendType.Alpha, UIThemes.Standard.Font, tint, bTint, strs[c], false));
                controls.Add(stat);
            }
            // The list's controls are replaced as a whole, header and all rows together.
            list.SetControls(controls);
        }

        public static UIGameScreen GetMostRecentUIScreen()
        {
            // Screens is scanned from the end, so the result is the last UIGameScreen in the
            // stack, or null when none is present.
            for (int i = Screens.Count - 1; i >= 0; i--)
            {
                if (Screens[i] is UIGameScreen)
                    return Screens[i] as UIGameScreen;
            }
            return null;
        }
    }
}
