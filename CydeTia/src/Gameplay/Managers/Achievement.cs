/*
 * An achievement whose progress comes from caller-supplied delegates and whose completion is
 * stored as a file time in Pilot.Longs under its legacy name. IsCompleted compares that stored
 * time with a fixed sentinel date. OnComplete writes the current time, unlocks the achievement on
 * Steam when enabled and pays the Plex reward, returning early if already complete so the reward
 * is paid once. Compare orders achievements for a list, and CreateUIControl builds the card shown
 * for one, or returns null while UnlockLogic is false.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using CommunityExpressNS;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI.Controls;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Audio;
using CydeTia.GameStateManagement;

namespace CydeTia.Gameplay.Managers
{
    public class Achievement
    {
        /// <summary>
        /// An achievement counts as complete only if its stored date is more than this many days
        /// after IncompleteDate. A date on the sentinel itself gives 0 days and reads as
        /// incomplete, while a date a few years later exceeds 365.
        /// </summary>
        public const float CompleteDateThreshold = 365f; // Days
        public static DateTime IncompleteDate = new DateTime(1979, 11, 19);

        public bool IsMajor;

        /// <summary>
        /// Key used for Pilot.Longs and Steam; Name starts equal to it but is the one displayed and
        /// used as the last sort key.
        /// </summary>
        public string LegacyName;
        public string Name;
        public OutDelegate<float> Current;
        public OutDelegate<float> Max;
        /// <summary>
        /// Not set here; Compare reads it as the second sort key.
        /// </summary>
        public float SortProgress;
        public string Description;
        public int PlexReward;
        public OutDelegate<bool> UnlockLogic;

        /// <summary>
        /// Depends on the stored value alone, so writing CompletionTime is what marks the
        /// achievement complete.
        /// </summary>
        public bool IsCompleted { get { return CompletionDate.Subtract(IncompleteDate).TotalDays > CompleteDateThreshold; } }
        /// <summary>
        /// Plain float division: a Max of zero yields infinity or NaN rather than an exception,
        /// e.g. 3/0 is infinity and 0/0 is NaN.
        /// </summary>
        public float Progress { get { return Current() / Max(); } }
        public bool HasCompleted { get { return false; } }
        /// <summary>
        /// FromFileTime converts the stored ticks to local time.
        /// </summary>
        public DateTime CompletionDate { get { return DateTime.FromFileTime(this.CompletionTime); } }

        /// <summary>
        /// Backed directly by Pilot.Longs keyed by LegacyName, with no caching here.
        /// </summary>
        public long CompletionTime
        {
            get
            {
                return Pilot.Longs[this.LegacyName];
            }
            set
            {
                Pilot.Longs[this.LegacyName] = value;
            }
        }

        /// <param name="unlockLogic">If this is not supplied, it defaults to the delegate returns the value of Progress > 0</param>
        public Achievement(string name, string description, OutDelegate<float> current, OutDelegate<float> max, int plexReward, bool isMajor = true, OutDelegate<bool> unlockLogic = null)
        {
            this.LegacyName = name;
            this.Name = name;
            this.Description = description;
            this.Current = current;
            this.Max = max;
            this.PlexReward = plexReward;
            this.IsMajor = isMajor;
            if (unlockLogic == null)
            {
                // The default keeps the achievement hidden from CreateUIControl until Progress is
                // above zero; a NaN progress from 0/0 also fails this test.
                unlockLogic = () =>
                {
                    return this.Progress > 0;
                };
            }
            this.UnlockLogic = unlockLogic;
        }

        public void OnComplete()
        {
            // Makes repeated calls do nothing, so the Plex reward and Steam unlock happen once per
            // stored completion.
            if (this.IsCompleted)
                return;
            if (ClientManager.SteamEnabled)
            {
                CommunityExpress.Instance.UserAchievements.UnlockAchievement(this.LegacyName, true);
            }
            // Storing the current time puts CompletionDate far past the threshold, so IsCompleted
            // is true from here on.
            this.CompletionTime = DateTime.Now.ToFileTime();
            Pilot.AdjustPlex(this.PlexReward);
        }

        public string GetRewardString()
        {
            return MathUtil.AddCommasToNumber(this.PlexReward) + " Plex";
        }

        public string GetProgressString()
        {
            // Adding .5 before truncating rounds non-negative values to the nearest whole number,
            // e.g. 2.6 shows as 3 and 2.4 as 2.
            return MathUtil.AddCommasToNumber((int)(this.Current() + .5f)) + " / " + MathUtil.AddCommasToNumber((int)(this.Max() + .5f));
        }

        /// <summary>
        /// Comparison for List.Sort, where a negative result puts a before b. When exactly one is
        /// completed, the completed one gets a positive result and so sorts after the other. When
        /// both are completed, the newer date sorts first. Remaining ties, including when neither
        /// is completed, fall through to higher SortProgress first, then higher PlexReward first,
        /// and finally the name ignoring case.
        /// </summary>
        public static int Compare(Achievement a, Achievement b)
        {
            // Completed always comes first
            if (a.IsCompleted && !b.IsCompleted)
                return 1;
            else if (b.IsCompleted && !a.IsCompleted)
                return -1;
            else if (b.IsCompleted && a.IsCompleted)
            {
                // Sort from newest to oldest
                DateTime aa = a.CompletionDate;
                DateTime bb = b.CompletionDate;
                if (aa > bb)
                    return -1;
                else if (aa < bb)
                    return 1;
            }
            // Progress comes second
            {
                float ap = a.SortProgress;
                float bp = b.SortProgress;
                if (ap > bp)
                    return -1;
                else if (ap < bp)
                    return 1;
            }
            // Plex reward comes third
            {
                int apr = a.PlexReward;
                int bpr = b.PlexReward;
                if (apr > bpr)
                    return -1;
                else if (apr < bpr)
                    return 1;
            }
            // Finally compare the name
            return String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns null when UnlockLogic is false, so callers must skip null cards. Otherwise the
        /// card is an outer themed grid holding one column of four rows weighted 1.5:1:1:1, for the
        /// title, description, progress bar and reward/progress line.
        /// </summary>
        public UIControl CreateUIControl(UIGameScreen creatingScreen)
        {
            Achievement anAchievement = this;
            if (!this.UnlockLogic())
                return null;
            UIGrid gridMain = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 1, creatingScreen);
            {
                UIGrid gridInside = new UIGrid(null,
                    new GridDefinition[]{
                    new GridDefinition(PartitionType.Column, 1f),
                    new GridDefinition(PartitionType.Row, 1.5f),
                    new GridDefinition(PartitionType.Row, 1f),
                    new GridDefinition(PartitionType.Row, 1f),
                    new GridDefinition(PartitionType.Row, 1f)});
                UIGrid gridInside2 = new UIGrid(null,
                        new GridDefinition[]{
                        new GridDefinition(PartitionType.Row, 1f),
                        new GridDefinition(PartitionType.Column, 0.1f),
                        new GridDefinition(PartitionType.Column, 0.8f),
                        new GridDefinition(PartitionType.Column, 0.1f)});
                {
                    // The title sits in the middle 80% column; completed achievements append their
                    // completion date in brackets.
                    gridInside2.AddUIControl(0, 1, new UIShadowedLabel(BlendType.Alpha, UIThemes.StandardLargeFont, anAchievement.Name + (anAchievement.IsCompleted ? " [" + anAchievement.CompletionDate.ToShortDateString() + "]" : ""), false, null));
                    UILabel labelDescription = new UILabel(anAchievement.Description, null);
                    UIGrid gridInsideInside = new UIGrid(null,
                        new GridDefinition[]{
                            new GridDefinition(PartitionType.Column, 0.1f),
                            new GridDefinition(PartitionType.Column, 0.8f),
                            new GridDefinition(PartitionType.Column, 0.1f),
                            new GridDefinition(PartitionType.Row, 0.33f),
                            new GridDefinition(PartitionType.Row, 0.33f),
                            new GridDefinition(PartitionType.Row, 0.33f)});
                    {
                        UIGrid gridInsideInsideInside = new UIGrid(BlendType.Alpha, UIThemes.Standard,1,1,null);
                        // The bar fill is Progress read once here, so the card does not follow
                        // later progress changes.
                        gridInsideInsideInside.SetUIControls(new UIControl[]
                        {
                            new UIBar(
                            Alignment.Left,
                            BlendType.Alpha,
                            UIThemes.Standard,
                            0f,
                            1f, // Width
                            anAchievement.Progress,
                            null
            )
                        });
                        gridInsideInside.AddUIControl(1, 1, gridInsideInsideInside);

                        UICanvas canvasRewardAndProgress = new UICanvas(null);
                        {
                            UIGrid gridLL = new UIGrid(null,
                        new GridDefinition[]{
                        new GridDefinition(PartitionType.Column, .5f),
                        new GridDefinition(PartitionType.Column, .5f),
                        new GridDefinition(PartitionType.Row, 1f)});
                            gridLL.SetUIControls(new UIControl[]{
                                new UILabel("Reward: " + anAchievement.GetRewardString(),null){ Alignment = Alignment.Left},
                                new UILabel(anAchievement.GetProgressString(), null){Alignment = Alignment.Right}});
                            canvasRewardAndProgress.AddUIControl(.1f, 0, .8f, 1f, gridLL);

                        }
                        gridInside.SetUIControls(new UIControl[]{
                            gridInside2,
                            labelDescription,
                            gridInsideInside,
                            canvasRewardAndProgress});
                    }
                }
                gridMain.SetUIControls(new UIControl[]{gridInside});
                // Completed cards get a gold foreground, others the theme highlight.
                if (this.IsCompleted)
                    gridMain.SetForegroundColor(new Color(255, 233, 117));
                else
                    gridMain.SetForegroundColor(UIThemes.Standard.BorderHighlight);

            }
            return gridMain;
        }

        public override string ToString()
        {
            // CompletionDate is printed even for incomplete achievements, showing whatever time is
            // stored.
            return "[" + this.Name + "]: Progress [" + this.GetProgressString() + "], Complete Date: " + this.CompletionDate.ToShortDateString();
        }
    }
}
