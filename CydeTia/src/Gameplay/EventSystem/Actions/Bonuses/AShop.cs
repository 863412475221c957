/*
 * Gives the local ship a random research reward of equipment and hull unlocks. CheckAvailable
 * works out how many items to grant from elapsed game time, filters the equipment and hull
 * catalogues, and draws picks into UnlockedEQ and UnlockedHulls. GetControls turns those picks
 * into inspectable labels, and OnCompletion marks them unlocked. Both lists are replaced on every
 * successful CheckAvailable call. GetControls and OnCompletion therefore act on the latest roll
 * and need one to have happened.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Entities;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI.Controls;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Items;
using CydeTia.Util;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Factions;
using CydeTia.GameStateManagement;

namespace CydeTia.Gameplay.EventSystem.Actions.Bonuses {
    public class AShop : ABonus {
        /// <summary>
        /// The range bounds are raised to the same power as elapsed time, so they stay on one
        /// scale: EQ divisors span about 3.62 to 6.31, and hull divisors about 15.2 to 26.5.
        /// </summary>
        private const float TimePower = 0.8f;
        private static float MinutesPerEQMin = (float)Math.Pow(5, TimePower);
        private static float MinutesPerEQMax = (float)Math.Pow(10, TimePower);
        private static float MinutesPerHullMin = (float)Math.Pow(30, TimePower);
        private static float MinutesPerHullMax = (float)Math.Pow(60, TimePower);

        public InstanceBool<Equipment> ValidEQ;
        public InstanceBool<Hull> ValidHull;
        public bool ForceNewItem;
        public float AmountMultiplier;

        public List<Equipment> UnlockedEQ;
        public List<Hull> UnlockedHulls;

        public AShop(ETargets recipients, InstanceBool<Equipment> validEQ = null, InstanceBool<Hull> validHull = null, string name = null, bool forceNewItem = true,
            string description = null, float amountMultiplier = 1) :
            base(recipients, name, description) {
            ValidEQ = validEQ;
            ValidHull = validHull;
            ForceNewItem = forceNewItem;
            AmountMultiplier = amountMultiplier;

            // A named shop always forces new items, whatever forceNewItem says, and later also
            // skips the random-shop flag.
            if(Name != null) {
                ForceNewItem = true;
            }

            // A missing filter becomes an accept-all predicate, so ValidEQ and ValidHull are never
            // null after construction.
            if(ValidEQ == null) {
                ValidEQ = (e) => { return true; };
            }
            if(ValidHull == null) {
                ValidHull = (h) => { return true; };
            }
        }

        public override bool CheckAvailable(Entity e, UIGameScreen screen) {
            // Rolls only happen for the local ship; every other entity gets false without touching
            // the lists.
            if(base.CheckAvailable(e, screen) && e == ClientManager.LocalShip) {
                UnlockedEQ = new List<Equipment>();
                UnlockedHulls = new List<Hull>();

                // Elapsed minutes are capped at 60. For example, at 20 minutes with a multiplier
                // of 1, time is 20^0.8 ≈ 10.99. Dividing by 3.62 to 6.31 gives about 1.74 to 3.03
                // equipment. The hull divisor gives about 0.41 to 0.72. At the cap, time is about
                // 26.45, which gives 4 to 7 equipment and about 1.0 to 1.74 hulls.
                float time = (float)Math.Pow(Math.Min(1.0f * 60, ClientManager.TotalElapsedGameTimeSeconds / 60), TimePower) * AmountMultiplier;
                float minutesPerEQ = time / MathHelper.Lerp(MinutesPerEQMin, MinutesPerEQMax, ClientManager.Rand.NextFloat());
                float minutesPerHull = time / MathHelper.Lerp(MinutesPerHullMin, MinutesPerHullMax, ClientManager.Rand.NextFloat());
                // A count below 1 becomes a chance roll, so 0.41 means a 41% chance of one item.
                // Counts of 1 or more are simply truncated by the int casts below.
                if(minutesPerEQ < 1) {
                    minutesPerEQ = ClientManager.Rand.NextFloat() < minutesPerEQ ? 1 : 0;
                }
                if(minutesPerHull < 1) {
                    minutesPerHull = ClientManager.Rand.NextFloat() < minutesPerHull ? 1 : 0;
                }
                int numEq = (int)minutesPerEQ;
                int numHulls = (int)minutesPerHull;

                // A named shop ignores each item's CanBeUnlockedByRandomShop flag.
                bool requirementsUnnecessary = Name != null;

                if(numEq > 0) {
                    List<Equipment> available = new List<Equipment>();
                    for(int i = 0; i < EquipmentManager.EquipmentByID.Count; ++i) {
                        Equipment eq = EquipmentManager.EquipmentByID[i];
                        if(eq.EquipSlot != EquipType.MasterNode && eq.EquipSlot != EquipType.RostrumNode) { // Filter master and rostrum node r requirements.
                            if(eq.CanBeUnlockedByRandomShop || requirementsUnnecessary) { // Filter non random shoppable equips AND r requirements.
                                // With ForceNewItem, only items that are neither unlocked nor
                                // owned qualify. Without it, already-unlocked items can be picked
                                // and are later shown as "Redundant".
                                if(!ForceNewItem || (!eq.Unlocked && !eq.Owned)) { // Filter Requirements...
                                    if(ValidEQ(eq)) {
                                        available.Add(eq);
                                    }
                                }
                            }

                        }
                    }
                    // The loop stops early when the pool empties, so fewer than numEq items can be
                    // granted. The post-decrement runs the loop exactly numEq times at most.
                    while(available.Count > 0 && numEq-- > 0) {
                        GetUnlockedEQ(available);
                    }
                }
                if(numHulls > 0) {
                    List<Hull> available = new List<Hull>();
                    for(int i = 0; i < HullManager.Hulls.Count; ++i) {
                        Hull h = HullManager.Hulls[i];
                        // Hulls qualify only if their archetype is at most Duo and their ID is
                        // below PlayerShipCount.
                        if(h.Archetype <= Archetype.Duo && h.ID < HullManager.PlayerShipCount) { // Filter non player hulls
                            if(h.CanBeUnlockedByRandomShop || requirementsUnnecessary) { // Filter non random shoppable hulls AND r requirements.
                                if(!ForceNewItem || (!h.Unlocked && !h.Owned)) { // Filter Requirements...
                                    if(ValidHull(h)) {
                                        available.Add(h);
                                    }
                                }
                            }

                        }
                    }
                    // Picks are uniform and without replacement, because each chosen hull is
                    // removed from the pool.
                    while(available.Count > 0 && numHulls-- > 0) {
                        int idx = ClientManager.Rand.Next(available.Count);
                        UnlockedHulls.Add(available[idx]);
                        available.RemoveAt(idx);
                    }
                }

                // A roll that asked for items can still yield nothing when every pool was empty,
                // and that counts as unavailable.
                if(UnlockedEQ.Count + UnlockedHulls.Count == 0) {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves one item from available into UnlockedEQ. The caller's loop guarantees available is
        /// non-empty here.
        /// </summary>
        private void GetUnlockedEQ(List<Equipment> available) {
            // Unlock eq type based equipped on ship in inventory ship, else totally random.
            int idx = 0;

            if(HullManager.ActiveShip != null && HullManager.ActiveShip.IsPlayableArchetype()) { // ActiveShip NEVER null, but assets for ActiveShip are unloaded when a module is active, so back up with default.
                List<EquipType> possibleEquipSlotOptions = new List<EquipType>();
                Hull activeHull = HullManager.ActiveShip.Hull;
                for(int i = 0; i < available.Count; ++i) {
                    // Collects the distinct slot types present in the pool, then drops the slot
                    // types the active hull does not have.
                    possibleEquipSlotOptions.AddUnique(available[i].EquipSlot);
                }
                for(int i = possibleEquipSlotOptions.Count - 1; i >= 0; --i) {
                    if(!activeHull.HasEquipSlot(possibleEquipSlotOptions[i])) {
                        possibleEquipSlotOptions.RemoveAt(i);
                    }
                }


                // Now that we know what slots are valid, weight them by number of slots...
                List<EquipType> weightedPossibleEquipSlotOptions = new List<EquipType>();
                for(int i = 0; i < possibleEquipSlotOptions.Count; ++i) {
                    // Each slot type is repeated once per unit of hull capacity. A hull with
                    // capacity 3 for slot type A and 1 for slot type B gives [A, A, A, B], so A is
                    // chosen 3 times in 4.
                    weightedPossibleEquipSlotOptions.AddRange(Enumerable.Repeat(possibleEquipSlotOptions[i], activeHull.GetEquipSlotCapacity(possibleEquipSlotOptions[i])));
                }


                // If no slot type survives, or all capacities are zero, the pick falls back to a
                // uniform one. Otherwise eqChoices cannot be empty, because the chosen slot came
                // from an item in available.
                if(weightedPossibleEquipSlotOptions.Count > 0) {
                    List<Equipment> eqChoices = new List<Equipment>();
                    EquipType chosenSlot = weightedPossibleEquipSlotOptions[ClientManager.Rand.Next(weightedPossibleEquipSlotOptions.Count)];
                    for(int i = 0; i < available.Count; ++i) {
                        if(available[i].EquipSlot == chosenSlot) {
                            eqChoices.Add(available[i]);
                        }
                    }
                    // Maps the chosen item back to its position in available, so it can be removed
                    // there.
                    idx = available.IndexOf(eqChoices[ClientManager.Rand.Next(eqChoices.Count)]);
                }
                else {
                    idx = ClientManager.Rand.Next(available.Count);
                }
            }
            else {
                idx = ClientManager.Rand.Next(available.Count);
            }

            UnlockedEQ.Add(available[idx]);
            available.RemoveAt(idx);
        }

        public override string GetUniqueMessage() {
            // The shop shows its result only through GetControls, so its message is empty.
            return "";
        }

        /// <summary>
        /// Builds one label per picked item, tinted with the failure colour and prefixed
        /// "Redundant" when the item is already unlocked. Selecting a label opens an inspect popup.
        /// When the popup closes and the item is now owned, the label is removed from its parent
        /// UIList and the MissionEndScreen plex total is refreshed.
        /// </summary>
        public override List<UIControl> GetControls(UIGameScreen screen) {
            List<UIControl> inspectButtons = new List<UIControl>();

            for(int i = 0; i < UnlockedEQ.Count; ++i) {
                Equipment eq = UnlockedEQ[i];
                // eq and id are declared inside the loop, so each label's lambdas capture their
                // own item.
                ushort id = eq.ID;

                Color color;
                string dupe;

                if(eq.Unlocked) {
                    color = MissionEndScreen.FailureTint;
                    dupe = "Redundant ";
                }
                else {
                    color = MissionEndScreen.SuccessTint;
                    dupe = "";
                }

                UIShadowedLabel lbl = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color, dupe + "[" + EquipTypeManager.EquipNodeLabels[(byte)eq.EquipSlot] + "] - " + eq.GetPrettyName() + " - [Cost: " + eq.Cost.AddCommasToNumber() + " Plex]", false, null);
                lbl.OnSelectLogic = () => {
                    UIPopUpScreen ups = GameScreenManager.CreateEquipmentInspect(id, screen, lbl, true, false);
                    ups.OnRemoveLogic += () => {
                        if(eq.Owned) {
                            ((lbl.Parent as UIList)).Remove(lbl);
                            (lbl.OwningScreen as MissionEndScreen).UpdateTotalPlex();
                            UIManager.ResetCursorOvers();
                        }
                    };

                };
                // Inspecting a label does the same as selecting it.
                lbl.OnInspectionLogic = lbl.OnSelectLogic;

                inspectButtons.Add(lbl);
            }

            for(int i = 0; i < UnlockedHulls.Count; ++i) {
                Hull hull = UnlockedHulls[i];
                ushort id = hull.ID;

                Color color;
                string dupe;

                if(hull.Unlocked) {
                    color = MissionEndScreen.FailureTint;
                    dupe = "Redundant ";
                }
                else {
                    color = MissionEndScreen.SuccessTint;
                    dupe = "";
                }


                UIShadowedLabel lbl = new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, color, color, dupe + "[" + hull.Archetype + "] - " + hull.Name + " - [Cost: " + hull.Cost.AddCommasToNumber() + " Plex]", false, null);
                lbl.OnSelectLogic = () => {
                    UIPopUpScreen ups = GameScreenManager.CreateHullInspect(id, lbl.OwningScreen, lbl);
                    ups.OnRemoveLogic += () => {
                        // Hull ownership is read through HullManager.Hulls by the captured ID.
                        if(HullManager.Hulls[id].Owned) {
                            ((lbl.Parent as UIList)).Remove(lbl);
                            (lbl.OwningScreen as MissionEndScreen).UpdateTotalPlex();
                            UIManager.ResetCursorOvers();
                        }
                    };
                };
                lbl.OnInspectionLogic = lbl.OnSelectLogic;
                inspectButtons.Add(lbl);
            }

            // Only the item labels are sorted; the header label is prepended afterwards, so it
            // stays first.
            inspectButtons.Sort((a, b) => {
                return string.Compare(a.GetComparisonString(), b.GetComparisonString());
                });
            return (new List<UIControl>() { new UIShadowedLabel(Alignment.Center, BlendType.Alpha, UIThemes.Standard.Font, MissionEndScreen.SuccessTint, MissionEndScreen.SuccessTint, "New research data obtained!", false, null) }).Concat(inspectButtons).ToList();
        }

        /// <summary>
        /// Marks exactly the items from the latest CheckAvailable roll as unlocked.
        /// </summary>
        public override void OnCompletion() {
            for(int i = 0; i < UnlockedEQ.Count; ++i) {
                UnlockedEQ[i].Unlocked = true;
            }
            for(int i = 0; i < UnlockedHulls.Count; ++i) {
                UnlockedHulls[i].Unlocked = true;
            }
            base.OnCompletion();
        }

        /// <summary>
        /// The clone shares the filter delegates; the unlocked lists are not copied and are rebuilt
        /// by its next CheckAvailable.
        /// </summary>
        public override EventAction Clone() {
            Cloning = true;
            return new AShop(Recipients, ValidEQ, ValidHull, Name, ForceNewItem, Description, AmountMultiplier) { LegacyName = LegacyName };
        }

        public override string ToString() {
            return CommonToString("AShop") + ", ForceNewItem: " + ForceNewItem;
        }
    }
}
