using System;
using System.Collections.Generic;
using System.Linq;
using CommunityExpressNS;
using CommunityExpressNS.UserGeneratedContent;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Managers;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.EventSystem;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System.IO;

namespace CydeTia.GameStateManagement
{
    /// <summary>
    /// Holds Logic Calls for popup screens
    /// </summary>
    public static partial class GameScreenManager
    {
        #region List - Full  of Logic for the Workshop Screen
        // These pop-ups are displayed on the GUI for selecting designs from the steam Workshop. 
        #region File Logic Functions
        /// <summary>
        /// Shows a view all downloaded screen that shows what other people have uploaded.
        /// </summary>
        public static UIEvent CreateTemplateView(UIGameScreen screen, UIControl creator, Hull h)
        {
            return new UIEvent(() =>
            {
                // archived if not steam enabled
                if (!ClientManager.SteamEnabled)
                    return;
                // The same count sets the rows of the list and its row share in the grid.
                int listSize = 12;
                // get download screen
                UIGrid gridFull = new UIGrid(null,
                    new GridDefinition(PartitionType.Column, 1),
                    new GridDefinition(PartitionType.Row, 2),
                    new GridDefinition(PartitionType.Row, 1),
                    new GridDefinition(PartitionType.Row, listSize));



                // create a loading UI until we get data
                UIList loading = new UIList(UIThemes.Standard, listSize, 0.03f);
                // The scroll bar is narrowed to half its usual width.
                loading.ScrollBarWidthRatio *= 0.5f;
                loading.Add(new UILabel("Retrieving Templates...", null));


                // create popup ui
                GridDefinition[] hDef = new GridDefinition[]{
                    new GridDefinition(PartitionType.Column, 1),
                    new GridDefinition(PartitionType.Column, 1),
                    new GridDefinition(PartitionType.Column, 3),
                    new GridDefinition(PartitionType.Column, 0.75f),
                    new GridDefinition(PartitionType.Row, 1)
                };
                // hDef is shared by the header and every row so the columns line up: creator,
                // name, description 3 times as wide, date at 0.75.
                UIGrid headerG = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, hDef);
                // the header
                UILabel user = new UILabel("Creator", screen);
                UILabel name = new UILabel("Name", screen);
                UILabel description = new UILabel("Description", screen);
                UILabel date = new UILabel("Date", screen);

                headerG.SetUIControls(user, name, description, date);
                user.SetForegroundColor(UIThemes.Standard.TextHighlight);
                name.SetForegroundColor(UIThemes.Standard.TextHighlight);
                description.SetForegroundColor(UIThemes.Standard.TextHighlight);
                date.SetForegroundColor(UIThemes.Standard.TextHighlight);
                // The grid order is title, header, list, matching the row definitions 2, 1 and
                // listSize.
                gridFull.SetUIControls(new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "Subscribed Templates for [" + h.Name + "]", false, null), headerG, loading);

                // create the popup
                UIPopUpScreen pop = CreatePopUp(screen, gridFull, 0.075f, true, creator, UIManager.SafeArea.ScaleFromCenter(0.975f, 0.975f), "Close");
                // hook on the sorting
                HookTemplateSorting(loading,user,name,description,date);


                // update files so we can see the files we have published
                InstanceMethod<List<PublishedFile>> filesUpdated = (lists) =>
                {
                    // get a new list
                    List<UIControl> files = new List<UIControl>();
                    for (int i = 0; i < lists.Count; i++)
                    {
                        // Copied into a local so each closure below captures its own index rather
                        // than the shared loop variable.
                        int ind = i;
                        // Only subscribed files tagged with this hull's name are listed, compared
                        // without regard to case.
                        if (lists[i].Tags.Contains(h.Name, StringComparer.OrdinalIgnoreCase))
                        {
                            // the border on the outside of this grid
                            UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, pop, hDef);


                            // ok we have all our files, create a popup view
                            // create the body of the view
                            border.SetUIControls(
                                new UILabel(HullTemplateData.GetCreator(lists[i]), null),
                                new UILabel(lists[i].Title.Split(new char[] { '-' }, 2).Last().Trim(), null),
                                new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, UIManager.RemoveInvalidGlyphs(lists[i].Description.Split('\n')[0]), null).SetForceHighlight(false),
                                new UILabel(lists[i].CreatedDate.ToShortDateString(), null));


                            border.OnInspectionLogic = new UIEvent(() =>
                            {
                                UIGrid announcementFull = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Row, 10));
                                announcementFull.SetUIControls(
                                    new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, lists[ind].Title + " by " + HullTemplateData.GetCreator(lists[ind]), false, null),
                                    new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, UIManager.RemoveInvalidGlyphs(lists[ind].Description.Replace('\n', '|')) + "||Created: " + lists[ind].CreatedDate.ToShortDateString(), pop));

                                // create the popup for with the download and cancel callback
                                UIPopUpScreen subscribePop = CreatePopUp(pop, announcementFull, 0.075f, true, border, UIManager.SafeArea.ScaleFromCenter(0.75f, 0.9f), "Buy Parts", "Unsubscribe", "Close");
                
                                subscribePop.Buttons["Buy Parts"].OnSelectLogic = new UIEvent(() =>
                                {
                                    // create on load logic
                                    VoidDelegate fail = () =>
                                    {
                                    };
                                    // create what we need to do when we load successfully the file
                                    InstanceMethod<BinaryReader> OnSuccessfullyLoaded = (reader) =>
                                    {
                                        // lets try saving
                                        try
                                        {
                                            // A load that fails or throws goes to fail, which does
                                            // nothing, so the buy screen just does not appear.
                                            HullTemplateData hull = HullTemplateData.Load(reader);

                                            CreateTemplateBuyScreen(hull, subscribePop, subscribePop.Buttons["Buy Parts"], subscribePop.Body.GetChildren().Last().DisplayRectangle, 0.09f);

                                        }
                                        catch (Exception)
                                        {
                                            fail();
                                        }
                                    };
                                    // The download is only acted on while subscribePop is the
                                    // active popup, checked through IsActivePopUp.
                                    StorageManager.Download(lists[ind], OnSuccessfullyLoaded, subscribePop.IsActivePopUp, fail);
                                });

                                subscribePop.Buttons["Unsubscribe"].OnSelectLogic = new UIEvent(() =>
                                {
                                    // close the message screen
                                    CommunityExpress.Instance.UserGeneratedContent.UnubscribePublishedFile(lists[ind]);
                                    // Back starts the exit transition; the row is removed when the
                                    // popup is removed, not straight away, so the list is not
                                    // changed while that popup is still showing.
                                    subscribePop.Back();

                                    // on exit remove the system filefrom the list
                                    subscribePop.OnRemoveLogic += () => { loading.Remove(border); };
                                });
                            });
                            // add to the list
                            files.Add(border);

                        }
                    }
                    // An empty result gets a hint row so the list never shows the loading text
                    // forever.
                    if (files.Count == 0)
                    {
                        files.Add(new UILabel("No subscribed templates found for [" + h.Name + "]. Use Search in order to subscribe to templates.", null));
                    }
                    loading.SetControls(files);
                    UIManager.ResetCursorOvers();
                };


                // on partial data
                DoubleInstanceMethod<List<PublishedFile>, int> onPartialData = (files, count) =>
                {
                    loading.ClearList();
                    // The trailing dots grow with count to show the search is still going.
                    loading.Add(new UILabel("[" + files.Count + "] subscribed templates found for [" + h.Name + "]. Continuing search" + ".".Repeat(count), null));

                };

                CommunityExpressNS.UserGeneratedContent.RemoteStorageUnsubscribePublishedFileResultHandler unsubbed = (sender, result) =>
                {

                };
                // start a search
                pop.OnTransitionInCompleteLogic = () =>
                {
                    // The search starts only once the popup has finished transitioning in, and it
                    // stops answering when the popup is no longer active.
                    StorageManager.GetSubscribedFiles(filesUpdated, pop.IsActivePopUp, onPartialData, h.Name);
                    // Subscribed here and unsubscribed in OnExitLogic so the handler does not
                    // outlive the popup.
                    CommunityExpress.Instance.UserGeneratedContent.FileUnsubscribed += unsubbed;
                };
                // update our game screen
                pop.OnExitLogic = () =>
                {
                    CommunityExpress.Instance.UserGeneratedContent.FileUnsubscribed -= unsubbed;
                    // Only a ShopScreen has a counter to refresh.
                    if (screen is ShopScreen)
                        (screen as ShopScreen).UpdatePlexCounter();
                };
            });
        }

        private static void HookTemplateSorting(UIList list, UIControl user, UIControl name, UIControl description, UIControl date)
        {
            user.OnSelectLogic = new UIEvent(() =>
            {
                // Columns 0 to 3 match the order of the header labels and the row cells; the
                // second argument sets the direction, 1 for the text columns.
                list.SortByString(0, 1);
            });

            name.OnSelectLogic = new UIEvent(() => 
            {
                list.SortByString(1, 1);
            });

            description.OnSelectLogic = new UIEvent(() =>
            {
                list.SortByString(2, 1);
            });

            date.OnSelectLogic = new UIEvent(() =>
            {
                // Dates are sorted through OrderDateForSorting with direction -1, since the short
                // date text does not sort by plain string order.
                list.SortByString(3, -1, (s) => ExtensionsUtil.OrderDateForSorting(s));
            });
        }


        // This method allows us to see what we have published and unpublish it.
        // it uses the storage manager callbacks to setup the various screen callbacks
        public static UIEvent CreateUnpublishScreen(UIPopUpScreen screen, UIControl creator)
        {
            return new UIEvent(() =>
            {
                int listSize = 10;
                // create a loading UI until we get data
                UIList list = new UIList(UIThemes.Standard, listSize, 0.03f);
                list.Add(new UILabel("Retrieving published templates...", null));

                // create popup
                UIGrid grid = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Row, 2), new GridDefinition(PartitionType.Row, listSize));
                grid.SetUIControls(new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "Published Templates", false, null), list);

                // 1f / listSize sizes the content to one row of the ten-row list.
                UIPopUpScreen mainPop = CreatePopUp(screen, grid, 1f / listSize, true, creator, UIManager.SafeArea.ScaleFromCenter(0.75f, 0.8f));
                // update files so we can see the files we have published
                InstanceMethod<List<PublishedFile>> filesUpdated = (lists) =>
                {
                    // ensure not exiting
                    if (mainPop.TransitionState == ScreenTransitionState.Exiting || ActivePopUp != mainPop)
                        return;
                    // get a new list
                    List<UIControl> files = new List<UIControl>();
                    for (int i = 0; i < lists.Count; i++)
                    {
                        // Per-iteration copy so the select and delete closures refer to this row's
                        // file.
                        int ind = i;
                        // the border on the outside of this grid
                        UIGrid border = new UIGrid(BlendType.Alpha, UIThemes.StandardThinBorder, 1, 1, mainPop);
                        
                        // Each row is one label holding the title and created date.
                        border.SetUIControls(new UILabel(lists[i].Title + " - [Created: " + lists[i].CreatedDate.ToShortDateString() + "]", null));

                        border.OnSelectLogic = new UIEvent(() =>
                        {
                            // create a popup so we make sure that we don't delete this file.
                            UIPopUpScreen pop = CreatePopUp(screen, new UILabel("Are you sure you want to unpublish [" + lists[ind].Title + "]?", screen), 0.333f, true, border, UIManager.SafeArea.ScaleFromCenter(0.75f, 0.2f), "Delete", "Cancel");

                            pop.Buttons["Delete"].OnSelectLogic = new UIEvent(() =>
                                {
                                    CommunityExpress.Instance.UserGeneratedContent.DeletePublishedFile(lists[ind]);
                                    // The row is removed right away, without waiting for a result
                                    // from the delete request.
                                    list.Remove(border);
                                    pop.Back();
                                    // The cursor-over state is reset once the confirmation popup
                                    // is gone.
                                    pop.OnRemoveLogic += UIManager.ResetCursorOvers;
                                });
                            
                        });
                        // add to the list
                        files.Add(border);
                    }
                    if (files.Count == 0)
                    {
                        files.Add(new UILabel("No published templates found.", null));
                    }
                    list.SetControls(files);
                    // Sorted by column 1 once the list is filled.
                    list.SortByString(1);
                };


                // on partial data
                DoubleInstanceMethod<List<PublishedFile>, int> onPartialData = (files, count) =>
                {
                    list.ClearList();
                    list.Add(new UILabel("[" + files.Count + "] published templates found, continuing search" + ".".Repeat(count), null));

                };

                // start a search
                StorageManager.GetUserPublished(filesUpdated, () => { return mainPop == ActivePopUp; }, onPartialData, true);
            });
        }
        #endregion
        #endregion
        #region List - Full of Logic for creating Popup Screens from UIControls
        /// <summary>
        /// Creates a full death log screen.
        /// </summary>
        public static UIPopUpScreen CreateDeathLogScreen(UIGameScreen screen, UIControl creator)
        {
            // archive if nothing to do
            if (EventManager.DeathLog.Count == 0 || ClientManager.LocalShip == null) return null;

            PlayerShip player = ClientManager.LocalShip;
            // create output stack
            Stack<UIControl> output = new Stack<UIControl>(EventManager.DeathLog.Count);

            // get clones of the events
            var eventLog = EventManager.DeathLog.CloneToQueue();
            // Clones are taken so the loop can drain them without emptying the logs kept by
            // EventManager.
            var abilityLog = EventManager.DeathLogAbilities.CloneToQueue();
            // Each time entry packs a start in X and an end in Y, both on the same clock as
            // TimeOfDeath.
            var positionLos = EventManager.DeathLogTimes.CloneToQueue();


            // Declared before the loop so the inspection closures capture the variable; it is
            // assigned after the loop and only read when a label is inspected, by which time it
            // holds the death log popup.
            UIPopUpScreen popup = null;

            // get time after which we can't distinguish the time deltas.
            float epsilon = 0.01f;
            // add them all to the output
            while (eventLog.Count > 0)
            {
                string item = eventLog.Dequeue();
                // The three logs are dequeued in step and must stay the same length; a shorter
                // ability or time log would throw once it runs out.
                Ability ability = abilityLog.Dequeue();
                Vector2 timeTuple = positionLos.Dequeue();

                // add the time at which we did this delta (measured in seconds from death)
                item += " (";
                // Entries whose start and end times differ by less than epsilon print one value,
                // seconds before death of the start time; wider entries print a range from end to
                // start, e.g. death at 10.0, X = 7.5, Y = 8.0 gives "2-2.5".
                item += (timeTuple.Y - timeTuple.X < epsilon ? (MathUtil.RoundToNearestMultipleOf(player.TimeOfDeath - timeTuple.X, epsilon).ToString("0.##")) : (MathUtil.RoundToNearestMultipleOf(player.TimeOfDeath - timeTuple.Y, epsilon)).ToString("0.##") + "-" + MathUtil.RoundToNearestMultipleOf(player.TimeOfDeath - timeTuple.X, epsilon).ToString("0.##"));
                item += " secs)";
                // create a label from th eitem
                UIShadowedLabel label = new UIShadowedLabel(Alignment.Left, BlendType.Alpha, UIThemes.Standard.Font, UIThemes.Standard.TextTint, UIThemes.Standard.TextHighlight, item, false, screen);
                // if the ability isn't null check if we can create a popup
                if (ability != null && AbilityManager.Abilities[(int)ability.ID].Description != null)
                {
                    label.OnInspectionLogic = new UIEvent(() =>
                        {
                            CreatePopUp(popup, new UIAbilityInfo(ability.ID, UIThemes.Standard, screen), 0.075f, true, label, UIManager.SafeArea.ScaleFromCenter(0.5f, 1f));
                    });
                }
                label.SetMargins(0.05f, 0);
                // add them
                output.Push(label);
            }
            // last pushed ( first popped) is the killing blow
            (output.First() as UIShadowedLabel).SetText((output.First() as UIShadowedLabel).Text + " (Killing Blow)");

            // now create a grid full up of these
            UIGrid full = new UIGrid(BlendType.Alpha, UIThemes.Standard, null, new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Row, 10), new GridDefinition(PartitionType.Column, 1));
            // The log list shows 20 rows under a title row weighted 1 to 10.
            full.SetUIControls(new UILabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "Death Log", false, null), new UIList(UIThemes.Standard, 20, 0.03f, output.ToList()));

            // now create our popup
            popup = CreatePopUp(screen, full, 0.075f, true, creator, UIManager.SafeArea.ScaleFromCenter(0.9f, 0.95f));

            return popup;
        }
        #endregion


    }
}
