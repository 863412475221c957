/*
 * Builds two pop-up flows: a Steam Workshop browser that lists templates for one hull, and a plex
 * purchase dialog for a prebuilt hull template. The browser shows a title, a header row and a
 * list, and starts a workshop query only once the pop-up has finished transitioning in. Two
 * callbacks refill the list: one for progress while results arrive and one for the final results.
 * The Search button opens a dropdown that saves a new search type and re-runs the query into the
 * same list. The purchase flow computes the cost, then either chains confirm and congratulation
 * pop-ups that charge plex and save, or shows the shortfall.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using CommunityExpressNS;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI.Controls;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using System.Linq;
using CydeTia.Gameplay;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Items;
using CydeTia.Util;
using EWorkshopEnumerationType = CommunityExpressNS.UserGeneratedContent.EWorkshopEnumerationType;
using UserGeneratedContent = CommunityExpressNS.UserGeneratedContent;

namespace CydeTia.GameStateManagement {
    public static partial class GameScreenManager {
        public static void OpenTemplateSearchScreen(UIGameScreen screen, UIControl creator, Hull h) {
            // Nothing opens when Steam is disabled. The hull's name is used both as the query
            // argument and as the tag filter on results.
            if (!ClientManager.SteamEnabled) { return; }
            // maxTemplates sets both the list's row count and the weight of its grid row. With row
            // weights 2:1:12, the list gets 12/15 of the height, the title 2/15 and the header
            // 1/15.
            int maxTemplates = 12;
            UIGrid contentGrid = new UIGrid((UIGameScreen)null, new GridDefinition[] { new GridDefinition(PartitionType.Column, 1f), new GridDefinition(PartitionType.Row, 2f), new GridDefinition(PartitionType.Row, 1f), new GridDefinition(PartitionType.Row, maxTemplates) });
            UIList filesList = new UIList(UIThemes.Standard, maxTemplates, 0.03f);
            filesList.ScrollBarWidthRatio *= 0.5f;
            // This placeholder stays until the progress or final callback replaces the list
            // contents.
            filesList.Add(new UILabel("Retrieving Templates..."));


            // hDef is shared by the header row and every result row so their columns line up. Of
            // the 5.75 width units, Description gets 3 and Date 0.75.
            GridDefinition[] hDef = new GridDefinition[] { new GridDefinition(PartitionType.Column, 1f), new GridDefinition(PartitionType.Column, 1f), new GridDefinition(PartitionType.Column, 3f), new GridDefinition(PartitionType.Column, .75f), new GridDefinition(PartitionType.Row, 1f) };
            UIGrid titleLine = new UIGrid(BlendType.Alpha, UIThemes.Standard, (UIGameScreen)null, hDef);

            UIControl[] headers = new UIControl[] { new UILabel("Creator", screen), new UILabel("Name", screen), new UILabel("Description", screen), new UILabel("Date", screen) };
            titleLine.SetUIControls(headers);
            foreach (UIControl c in headers) { c.SetForegroundColor(UIThemes.Standard.TextHighlight); }

            contentGrid.SetUIControls(new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "Searching Templates for [" + h.Name + "]"), titleLine, filesList);
            
            UIPopUpScreen pop = GameScreenManager.CreatePopUp(screen, contentGrid, .075f, true, creator, UIManager.SafeArea.ScaleFromCenter(0.975f,0.975f), "Search", "Close");

            // The search type is stored as a float option and cast to the enum. The lookup
            // requires that value to be a key of WorkshopSearchStrings; the same option is read
            // again at the empty-result message and the initial query.
            pop.Buttons["Search"].SetText("Search: " + StorageManager.WorkshopSearchStrings[(EWorkshopEnumerationType)OptionsManager.Numbers["System"]["Workshop Search"]]);

            HookTemplateSorting(filesList, headers[0], headers[1], headers[2], headers[3]);

            // Final-results callback: it keeps only files whose tags include the hull name,
            // compared case-insensitively, and builds one bordered row per match.
            InstanceMethod<List<UserGeneratedContent.PublishedFile>> filesUpdated = l => {
                List<UIControl> controls = new List<UIControl>();
                for (int i = 0; i < l.Count; i++) {
                    int I = i;
                    if (l[i].Tags.Contains(h.Name, StringComparer.OrdinalIgnoreCase)) {
                        UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, pop, hDef);
                        // The title shown is the text after the first '-', trimmed: "Scout - Fast
                        // Build" becomes "Fast Build", and a title without '-' shows whole. Only
                        // the description's first line is shown.
                        border.SetUIControls(
                            new UILabel(HullTemplateData.GetCreator(l[i])), 
                            new UILabel(l[i].Title.Split(new char[] { '-' }, 2).Last().Trim()), 
                            new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, UIManager.RemoveInvalidGlyphs(l[i].Description.Split(new char[] { '\n' })[0])).SetForceHighlight(false), 
                            new UILabel(l[i].CreatedDate.ToShortDateString()));
                        // Inspecting a row opens a detail pop-up over this one. It shows the full
                        // title with the creator and the whole description, with newlines turned
                        // into '|', the same separator used before "Created:".
                        border.OnInspectionLogic = () => {
                            UIGrid grid = new UIGrid(BlendType.Alpha, UIThemes.Standard, (UIGameScreen)null, new GridDefinition[] { new GridDefinition(PartitionType.Column, 1f), new GridDefinition(PartitionType.Row, 1f), new GridDefinition(PartitionType.Row, 10f) });
                            grid.SetUIControls(new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, l[I].Title + " by " + HullTemplateData.GetCreator(l[I])), new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, UIManager.RemoveInvalidGlyphs(l[I].Description.Replace('\n', '|')) + "||Created: " + l[I].CreatedDate.ToShortDateString(), pop));
                            UIPopUpScreen subscribePop = CreatePopUp(pop, grid, .075f, true, border, UIManager.SafeArea.ScaleFromCenter(.75f, .9f), "Subscribe to Template", "Close");
                            // Subscribes to the file kept by this row's captured index, then
                            // closes only the detail pop-up.
                            subscribePop.Buttons["Subscribe to Template"].OnSelectLogic = () => {
                                CommunityExpress.Instance.UserGeneratedContent.SubscribePublishedFile(l[I]);
                                subscribePop.Back(true);
                            };
                        };
                        controls.Add(border);
                    }
                }
                // With no tag matches, the list shows one message naming the hull and the current
                // search type instead of staying empty.
                if (controls.Count == 0) {
                    EWorkshopEnumerationType searchChoice = (EWorkshopEnumerationType)OptionsManager.Numbers["System"]["Workshop Search"];
                    controls.Add(new UILabel("No templates found for [" + h.Name + "] with search type [" + StorageManager.WorkshopSearchStrings[searchChoice] + "]."));
                }
                // Replaces everything in the list, including the placeholder or progress line.
                filesList.SetControls(controls);
            };

            // Progress callback: l holds the results so far and c shapes the trailing dots. For
            // example, 40 results with c = 3 gives "[40] templates found for [X]. Continuing
            // search" followed by the dots. The list is cleared each call, so only one line shows.
            DoubleInstanceMethod<List<UserGeneratedContent.PublishedFile>, int> onPartialData = (l, c) => {
                filesList.ClearList();
                filesList.Add(new UILabel("[" + l.Count + "] templates found for [" + h.Name + "]. Continuing search" + ".".Repeat(c)));
            };

            // The handlers are empty but kept in variables, because removing an event handler with
            // -= needs the same delegate instance that was added.
            UserGeneratedContent.RemoteStorageSubscribePublishedFileResultHandler subscribe = (s, r) => { };
            UserGeneratedContent.PublishedFileDownloadedHandler download = (s, f) => { };

            pop.OnTransitionInCompleteLogic = () => {
                // pop.IsActivePopUp is passed as a method group, not a value, so the query
                // receives a delegate it can call later.
                StorageManager.GetWorkshopFiles((EWorkshopEnumerationType)OptionsManager.Numbers["System"]["Workshop Search"], filesUpdated, pop.IsActivePopUp, onPartialData, h.Name);

                CommunityExpress.Instance.UserGeneratedContent.FileSubscribed += subscribe;
                CommunityExpress.Instance.UserGeneratedContent.PublishedFileDownloaded += download;
            };
            // Exiting the pop-up unhooks both events that were hooked when it finished
            // transitioning in.
            pop.OnExitLogic = () => {
                CommunityExpress.Instance.UserGeneratedContent.FileSubscribed -= subscribe;
                CommunityExpress.Instance.UserGeneratedContent.PublishedFileDownloaded -= download;               
            };

            //search button controls
            pop.Buttons["Search"].OnSelectLogic = () => {
                // One search-type label is built for each entry in WorkshopSearchStrings.
                UIGrid searchButtons = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, StorageManager.WorkshopSearchStrings.Count, 1, (UIGameScreen)null);
                List<UIControl> searchControls = new List<UIControl>();
                foreach (EWorkshopEnumerationType t in StorageManager.WorkshopSearchStrings.Keys) {
                    UILabel sLabel = new UILabel(StorageManager.WorkshopSearchStrings[t], pop);
                    sLabel.OnSelectLogic = () => {
                        // Stores the choice under the same option key read elsewhere, saves the
                        // options, then updates the button text.
                        OptionsManager.Numbers["System"]["Workshop Search"] = (float)t;
                        OptionsManager.Save();
                        pop.Buttons["Search"].SetText("Search: " + StorageManager.WorkshopSearchStrings[t]);
                        // The new query sends its results through the same callbacks, so the
                        // existing list is overwritten.
                        StorageManager.GetWorkshopFiles(t, filesUpdated, pop.IsActivePopUp, onPartialData, h.Name);
                        // Closes the screen that owns the label, leaving the browser open.
                        sLabel.OwningScreen.Back(true);
                    };
                    searchControls.Add(sLabel);
                }
                searchButtons.SetUIControls(searchControls.ToArray());
                // The dropdown is anchored at the Search button's top-left. Its full size is the
                // button size stretched by the grid's row count: a 200×40 button with 4 rows gives
                // 200×160. The last four arguments pair the start with a zero-height size, and a
                // point one full height lower with the full size.
                Vector2 start = pop.Buttons["Search"].DisplayRectangle.TopLeft;
                Vector2 fullSize = pop.Buttons["Search"].DisplayRectangle.Size * new Vector2(1, searchButtons.NumRows);
                CreatePopUp(pop, searchButtons, 0f, true, pop.Buttons["Search"],
                    start, new Vector2(fullSize.X, 0), start + new Vector2(0, fullSize.Y), fullSize);
            };
        }

        public static void DisplayPrebuiltHullBuyPopup(HullTemplateData template) {
            int unused1, unused2;
            // The cost is the return value of GetAllMissingComponents. The list is a throwaway,
            // and the two out values are ignored.
            int cost = template.GetAllMissingComponents(new List<UIControl>(), HangerMainUIScreen.ForcedResearchCost, HangerMainUIScreen.PrebuiltTemplateCost, out unused1, out unused2, null);
            
            // The check uses >=, so a balance exactly equal to the cost is enough.
            if (Pilot.Nums["Current Plex"] >= cost) {
                 UIPopUpScreen confirm = GameScreenManager.CreatePopUp(HangerMainUIScreen.PrebuiltBuyScreen, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, template.GetFullPurchaseWarning() +  "Spend [" + MathUtil.AddCommasToNumber(cost) + "] plex to purchase remaining parts for [" + template.TemplateName + "]?", HangerMainUIScreen.PrebuiltBuyScreen), .25f, true, HangerMainUIScreen.PrebuiltBuyScreen.Buttons["Buy"], UIManager.SafeArea.ScaleFromCenter(.65f, .25f), "Confirm", "Cancel").SetTransitionEdges();
                // Confirming only opens the congratulation pop-up; no plex is charged at this
                // step.
                confirm.Buttons["Confirm"].OnSelectLogic = () => {
                    UIPopUpScreen congrats = GameScreenManager.CreatePopUp(confirm, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, "You now own all parts for [" + template.TemplateName + "]!|[" + template.TemplateName + "] template has been added to [" + HullManager.Hulls[(int)template.ID].Name + "].", HangerMainUIScreen.PrebuiltBuyScreen), .25f, true, confirm.Buttons["Confirm"], UIManager.SafeArea.ScaleFromCenter(.65f, .25f), "Okay").SetTransitionEdges();
                    congrats.HandleInputLogic = () => { };
                    congrats.Buttons["Okay"].OnSelectLogic = () => {
                        // All charging and saving happen only when Okay is pressed. The template
                        // is unlocked, the cost is deducted, then pilot, equipment unlocks, hull
                        // unlocks and user templates are saved in that order.
                        AudioManager.PlaySound(SBType.UI, "purchase");

                        template.DoUnlockLogic(template.TemplateName, true);
                        Pilot.AdjustPlex(-cost);
                        Pilot.Save();
                        EquipmentManager.SaveUnlockData();
                        HullManager.SaveUnlockData();
                        HullManager.SaveUserHullTemplates();

                        congrats.Back(true);
                    };
                    // Removing the congratulation pop-up closes the confirm pop-up and makes its
                    // removal close the prebuilt buy screen. The three screens therefore close in
                    // order: congratulation, confirm, buy screen.
                    congrats.OnRemoveLogic = () => {
                        confirm.Back(true);
                        confirm.OnRemoveLogic = () => HangerMainUIScreen.PrebuiltBuyScreen.Back(true);
                    };
                };
            }
            else {
                // Shows the shortfall: a cost of 12500 with 10000 plex held reports 2500 more
                // needed.
                GameScreenManager.CreatePopUp(HangerMainUIScreen.PrebuiltBuyScreen, new UILabel("You need [" + MathUtil.AddCommasToNumber(cost - Pilot.Nums["Current Plex"]) + "] more plex to purchase [" + template.TemplateName + "].", HangerMainUIScreen.PrebuiltBuyScreen), .25f, true, HangerMainUIScreen.PrebuiltBuyScreen.Buttons["Buy"], UIManager.SafeArea.ScaleFromCenter(.65f, .25f));
            }
        }
    }
}
