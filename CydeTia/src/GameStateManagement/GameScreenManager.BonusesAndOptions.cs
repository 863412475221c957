/*
 * Builds the pop-up screens for mission bonus progress and for one options category.
 * CreateBonusCompleteControl makes a row that shows a mission's name and its completed/total bonus
 * count. Inspecting that row opens a list of the mission's bonuses, and each bonus can open
 * CreateDifficultyHullListPop to list hulls by difficulty. Launching a mission goes through a
 * confirm pop-up that records the mission node before switching screens.
 * CreateOptionsCategoryPopUp turns OptionsManager's number and string tables into sliders and
 * pickers that write back into those same tables, and it ends with a reset entry. All methods
 * share the static Pilot, ActivePopUp and OptionsManager state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Missions;
using CydeTia.GUI;
using CydeTia.Gameplay.Managers;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Util.DataStructures;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Networking;

namespace CydeTia.GameStateManagement
{
    public static partial class GameScreenManager
    {
        #region Mission Selection

        #region UI Collection Method
        /// <summary>
        /// Returns the grid at once. The detailed bonus list is only built inside the inspection
        /// delegate, so it reads Pilot's bonus state at the moment the row is inspected.
        /// </summary>
        private static UIControl CreateBonusCompleteControl(Mission m)
        {
            UIGrid main = new UIGrid(BlendType.Alpha, UIThemes.Standard, ActivePopUp, new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Column, 3), new GridDefinition(PartitionType.Column, 1));
            // A bonus counts as completed when its highest completion is zero or more, so a
            // negative value means not done.
            int total = Pilot.Bonuses[m.LegacyName].Keys.Count, completed = 0;
            foreach (string t in Pilot.Bonuses[m.LegacyName].Keys)
                if (Pilot.GetHighestBonusCompletion(m.LegacyName, t) >= 0)
                    ++completed;
            // The tint moves from gray toward gold by the completed fraction, so 3 of 4 bonuses
            // gives a lerp of 0.75.
            Color c = Color.Lerp(Color.Gray, DrawUtil.Gold, (float)completed / (float)total);
            main.SetUIControls(new UILabel(m.Name), new UILabel(completed + " / " + total));
            main.SetForegroundColor(c);

            main.OnInspectionLogic = new UIEvent(delegate()
            {
                // Keeps only ABonus actions that have a LegacyName which is also a key in the
                // pilot's bonus table for this mission, so every later lookup by b.LegacyName
                // finds an entry.
                List<EventAction> bonuses = m.GetFilteredEventActions(new InstanceBool<EventAction>(delegate(EventAction a)
                    { return a is ABonus && (a as ABonus).LegacyName != null && Pilot.Bonuses[m.LegacyName].ContainsKey((a as ABonus).LegacyName); }));
                List<UIControl> list = new List<UIControl>();
                list.Add(new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "[" + m.Name + "]", false, null));
                for (int i = 0; i < bonuses.Count; i++)
                {
                    ABonus b = bonuses[i] as ABonus;
                    // The highest completion value is used as an index into DifficultySettings to
                    // name the best difficulty; if it is 2, the tag is DifficultySettings[2].
                    // Missions that ignore difficulty show "Completed" instead, and uncompleted
                    // bonuses get no tag.
                    string val = b.Name + (Pilot.GetHighestBonusCompletion(m.LegacyName, b.LegacyName) >= 0 ? " [" + (m.IgnoreDifficulty ? "Completed" : OptionsManager.DifficultySettings[Pilot.GetHighestBonusCompletion(m.LegacyName, b.LegacyName)]) + "]" : "");
                    val += (b.Description != null ? ": " + b.Description : "");
                    UIGrid bonusImpoved = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, ActivePopUp);
                    UILabel bLabel = new UILabel(val);
                    if (Pilot.GetHighestBonusCompletion(m.LegacyName, b.LegacyName) >= 0)
                        bLabel.SetForegroundColor(DrawUtil.Gold);
                    else
                        bLabel.SetForegroundColor(DrawUtil.UIDisableTint);
                    bonusImpoved.AddUIControl(0, 0, bLabel);
                    bonusImpoved.SetBackgroundAlpha(255);
                    bonusImpoved.SetBackgroundColor(Color.Black);
                    list.Add(bonusImpoved);
                    // This can be null when the bonus has no hulls recorded at any difficulty, and
                    // then the row has no inspection pop-up.
                    bonusImpoved.OnInspectionLogic = CreateDifficultyHullListPop(ActivePopUp, bonusImpoved, Pilot.Bonuses[m.LegacyName][b.LegacyName], b.Name);
                }
                // At most 5 rows are visible and the area's height is 0.1 per row, so a header
                // plus two bonuses gives 0.3. The element fraction is 1/(min(bonuses,4)+2), so 2
                // bonuses give 1/4 and 10 bonuses give 1/6.
                UIPopUpScreen pop = CreatePopUp(ActivePopUp, new UIList(UIThemes.Standard, Math.Min(list.Count, 5), 0.03f, list), 1f / (Math.Min(bonuses.Count, 4) + 2), true, main, UIManager.SafeArea.ScaleFromCenter(0.8f, Math.Min(list.Count, 5) * 0.1f), "Launch Mission", "Close");
                pop.Buttons["Launch Mission"].OnSelectLogic = new UIEvent(delegate()
                {
                    // The confirm pop-up opens from the bottom-left of the list with zero height
                    // and grows to one row's height, using the same row fraction as the list.
                    UIPopUpScreen confirm = CreatePopUp(pop, null, 1f, true, pop.Buttons["Launch Mission"], pop.MainControl.DisplayRectangle.BottomLeft, new Vector2(pop.MainControl.DisplayRectangle.Size.X, 0),
                        pop.MainControl.DisplayRectangle.BottomLeft, new Vector2(pop.MainControl.DisplayRectangle.Size.X, pop.MainControl.DisplayRectangle.Size.Y * (1f / (Math.Min(bonuses.Count, 4) + 2))), "Confirm", "Cancel");
                    confirm.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate()
                    {
                        // The node name is stored before the next screen is created.
                        // RecurseToParent then replaces the whole pop-up chain with the mission
                        // screen.
                        Pilot.Strings["Last Mission Node"] = MissionManager.Missions[(int)m.ID].MissionNodeName;
                        GameScreen s = MissionManager.Missions[(int)m.ID].CreateNextScreen(true, false);
                        confirm.RecurseToParent().RemoveAndTransitionTo(s);

                    });
                });
            });
            return main;
        }

        /// <summary>
        /// The dictionary maps a difficulty byte to the hull legacy names recorded at that
        /// difficulty. A Launch Mission button is added only when m is given.
        /// </summary>
        private static UIEvent CreateDifficultyHullListPop(UIGameScreen creatingScreen, UIControl popCreator, Dictionary<byte, List<string>> dictionary, string label, Mission m = null)
        {
            // Returns null instead of an event when every list is empty or the dictionary has no
            // keys, so callers can leave inspection unset.
            bool foundAny = false;
            foreach (byte t in dictionary.Keys)
                if (dictionary[t].Count > 0)
                {
                    foundAny = true;
                    break;
                }
            if (!foundAny)
                return null;
            return new UIEvent(delegate()
            {
                List<UIControl> list = new List<UIControl>();

                list.Add(new UIShadowedLabel(BlendType.Alpha, UIThemes.DialogueLargeFont, "-=[" + label + "]=-", false, null));
                foreach (byte t in dictionary.Keys)
                {
                    // Difficulties with no hulls get no header, so only populated levels appear.
                    if (dictionary[t].Count == 0)
                        continue;
                    List<string> hulls = dictionary[t];
                    // Sorts the caller's list in place, in descending order, because s2 is
                    // compared to s1. The stored list itself is reordered, not a copy.
                    hulls.Sort(delegate(string s1, string s2) { return s2.CompareTo(s1); });
                    list.Add(new UIShadowedLabel(BlendType.Additive, UIThemes.DialogueLargeFont, "[" + OptionsManager.DifficultySettings[t] + "]", false, null));
                    for (int i = 0; i < hulls.Count; i++)
                    {
                        UIGrid bonusImpoved = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, creatingScreen);
                        bonusImpoved.SetBackgroundAlpha(255);
                        bonusImpoved.SetBackgroundColor(Color.Black);
                        // Legacy names that are not in HullLegacyToID are shown as "Special Hull"
                        // instead of failing the lookup.
                        bonusImpoved.AddUIControl(0, 0, new UILabel(HullManager.HullLegacyToID.ContainsKey(hulls[i]) ? HullManager.Hulls[(int)HullManager.HullLegacyToID[hulls[i]]].Name : "Special Hull"));
                        list.Add(bonusImpoved);
                    }
                }
                List<string> buttons = new List<string>();
                if (m != null)
                    buttons.Add("Launch Mission");
                buttons.Add("Close");
                // Six rows are visible, each taking a 1/7 fraction, in a box half the safe area
                // wide and high.
                UIPopUpScreen pop = CreatePopUp(creatingScreen, new UIList(UIThemes.Standard, 6, 0.03f, list), 1f / 7f, true, popCreator, UIManager.SafeArea.ScaleFromCenter(0.5f, 0.5f), buttons.ToArray());
                // The button exists only when m was non-null, which the closure below relies on
                // when it reads m.ID.
                if (pop.Buttons.ContainsKey("Launch Mission"))
                {
                    UILabel launchLabel = pop.Buttons["Launch Mission"];
                    launchLabel.OnSelectLogic = new UIEvent(delegate()
                    {
                        // The confirm pop-up unfolds from the list's bottom edge to one-seventh of
                        // its height, matching one row.
                        UIPopUpScreen confirm = CreatePopUp(pop, null, 1f, true, pop.Buttons["Launch Mission"], pop.MainControl.DisplayRectangle.BottomLeft, new Vector2(pop.MainControl.DisplayRectangle.Size.X, 0),
                            pop.MainControl.DisplayRectangle.BottomLeft, new Vector2(pop.MainControl.DisplayRectangle.Size.X, pop.MainControl.DisplayRectangle.Size.Y * 1f / 7), "Confirm", "Cancel");
                        confirm.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate()
                        {
                            Pilot.Strings["Last Mission Node"] = MissionManager.Missions[(int)m.ID].MissionNodeName;
                            GameScreen s = MissionManager.Missions[(int)m.ID].CreateNextScreen(true, false);
                            confirm.RecurseToParent().RemoveAndTransitionTo(s);
                    });
                    });
                }
            });
        }
        #endregion

        #endregion
        #region Options

        /// <summary>
        /// Rows are built in a fixed order: one slider per number option, then one picker per
        /// string option, then the reset entry. The pop-up fills the frame and slides in from the
        /// right.
        /// </summary>
        private static UIPopUpScreen CreateOptionsCategoryPopUp(UIControl popCreator, UIControl frame, GameScreen creatingScreen, string category)
        {
            UIGameScreen screen = creatingScreen as UIGameScreen;
            List<UIControl> controls = new List<UIControl>();
            Dictionary<string, float> numData = OptionsManager.Numbers[category];
            foreach (string name in numData.Keys)
            {
                // Each delegate captures its own copy of the key, so every slider writes to its
                // own option rather than to one shared loop variable.
                string nameF = name;
                UIGrid slideGrid = new UIGrid(1, 2);
                UIShadowedLabel nameLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, name);
                // Every number option must have an entry in Ranges, or the indexer throws. X and Y
                // are passed as the first two slider arguments and Z is truncated to an int.
                Vector3 data = OptionsManager.Ranges[category][name];
                UISlider slider = new UISlider(BlendType.Alpha, UIThemes.Dialogue, data.X, data.Y, numData[name], (int)data.Z, screen);
                slideGrid.SetUIControls(nameLabel, slider);
                // Dragging only updates the stored value. The change callback runs only when a
                // value is selected, so callbacks do not fire on every intermediate step.
                slider.ValueChanged = delegate(float value)
                {
                    OptionsManager.Numbers[category][nameF] = value;
                };

                slider.ValueSelected = delegate(float value)
                {
                    OptionsManager.Numbers[category][nameF] = value;
                    // NumberChanges must hold a key for every number option, even if its value is
                    // null.
                    if (OptionsManager.NumberChanges[category][nameF] != null)
                        OptionsManager.NumberChanges[category][nameF]((float)value);
                };
                if (OptionsManager.ToolTips[category].ContainsKey(name))
                {
                    UISlider temp = slider;
                    temp.OnInspectionLogic = new UIEvent(delegate()
                    {
                        // The tooltip is placed against the whole screen, shifted left by 45% of
                        // the width and down by 25% of the height, and sized to 90% by 50%.
                        CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, OptionsManager.ToolTips[category][nameF], screen), 0, false,
                            slider, Vector2.Zero, Vector2.Zero, new Vector2(-screen.MainControl.DisplayRectangle.Size.X * 0.45f, screen.MainControl.DisplayRectangle.Size.Y * 0.25f), new Vector2(screen.MainControl.DisplayRectangle.Size.X * 0.9f, screen.MainControl.DisplayRectangle.Size.Y * 0.5f));
                    });
                }
                controls.Add(slideGrid);
            }
            Dictionary<string, string> strData = OptionsManager.Strings[category];
            foreach (string name in strData.Keys)
            {
                string nameF = name;
                UIGrid stringGrid = new UIGrid(1, 2);
                UIShadowedLabel nameLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, nameF);
                UIShadowedLabel valueLabel = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, strData[nameF], false, screen);
                if (OptionsManager.ToolTips[category].ContainsKey(name))
                {
                    UIShadowedLabel temp = valueLabel;
                    temp.OnInspectionLogic = new UIEvent(delegate()
                    {
                        CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Left, UIThemes.Standard, 0.03f, OptionsManager.ToolTips[category][nameF], screen), 0, false,
                            valueLabel, Vector2.Zero, Vector2.Zero, new Vector2(-screen.MainControl.DisplayRectangle.Size.X * 0.45f, screen.MainControl.DisplayRectangle.Size.Y * 0.25f), new Vector2(screen.MainControl.DisplayRectangle.Size.X * 0.9f, screen.MainControl.DisplayRectangle.Size.Y * 0.5f));
                    });
                }
                valueLabel.OnSelectLogic = new UIEvent(delegate()
                {
                    // This runs on every selection, before ValidStrings is read, so the choices
                    // can change between openings.
                    OptionsManager.DoDynamicValidStringLogic(category, nameF);
                    string[] allValues = OptionsManager.ValidStrings[category][nameF];
                    List<UIControl> popControls = new List<UIControl>();
                    for (int i = 0; i < allValues.Length; i++)
                    {
                        // The value is copied per iteration because the lambda would otherwise see
                        // only the shared index.
                        string sValue = allValues[i];
                        UILabel valueElement = new UILabel(BlendType.Alpha, UIThemes.Dialogue, sValue, false, screen);
                        valueElement.OnSelectLogic = new UIEvent(delegate()
                        {
                            OptionsManager.Strings[category][nameF] = sValue;
                            // The stored string is set before the callback runs and the label is
                            // updated, so the callback reads the new value.
                            if (OptionsManager.StringChanges[category][nameF] != null)
                                OptionsManager.StringChanges[category][nameF](sValue);
                            valueLabel.SetText(sValue);
                            // Closes the value list pop-up that is active at this point.
                            ActivePopUp.Back(true);
                        });
                        popControls.Add(valueElement);
                    }
                    UIList valueList = new UIList(UIThemes.Standard, 3, 0.03f, popControls);
                    // The value list drops from the label's top-left to a height of the label's
                    // height times the visible row count.
                    CreatePopUp(screen, valueList, 0, false, valueLabel, valueLabel.DisplayRectangle.TopLeft, new Vector2(valueLabel.DisplayRectangle.Size.X, 0),
                        valueLabel.DisplayRectangle.TopLeft, new Vector2(valueLabel.DisplayRectangle.Size.X, valueLabel.DisplayRectangle.Size.Y * valueList.MaxVisibleElements));
                });
                stringGrid.SetUIControls(nameLabel, valueLabel);
                /** Special case Logic **/
                DoDifficultyOptionSpecialCase(nameF, valueLabel, nameLabel, screen);
                /** End Special Case Logic **/
                controls.Add(stringGrid);
            }
            UIShadowedLabel defaults = new UIShadowedLabel(BlendType.Alpha, UIThemes.Dialogue, "[Reset To Defaults]", false, screen);
            defaults.OnSelectLogic = new UIEvent(delegate()
            {
                UIPopUpScreen defaultConfirmPop = CreatePopUp(screen, null, 1f, true, defaults, defaults.DisplayRectangle.Center, Vector2.Zero, defaults.DisplayRectangle.TopLeft, defaults.DisplayRectangle.Size, "Confirm", "Cancel");
                defaultConfirmPop.Buttons["Confirm"].OnSelectLogic = new UIEvent(delegate()
                {
                    OptionsManager.ResetToDefaults(category);
                    // The confirm pop-up's exit is shortened to a quarter. The category pop-up is
                    // then closed as well, because its rows still show the values from before the
                    // reset.
                    defaultConfirmPop.TransitionOutDuration *= 0.25f;
                    defaultConfirmPop.Back(true);
                    defaults.OwningScreen.Back(true);
                });
            });
            controls.Add(defaults);
            // Twelve rows are visible at 0.08 each. The pop-up grows from the frame's top edge
            // down to the frame's full size.
            UIPopUpScreen pop = CreatePopUp(creatingScreen, new UIList(UIThemes.Standard, 12, 0.03f, controls), 0.08f, false, popCreator, frame.DisplayRectangle.TopLeft, new Vector2(frame.DisplayRectangle.Size.X, 0), frame.DisplayRectangle.TopLeft, frame.DisplayRectangle.Size, "Back");
            return pop.SetTransitionEdges(EdgeType.Right);
        }
        #endregion
    }
}
