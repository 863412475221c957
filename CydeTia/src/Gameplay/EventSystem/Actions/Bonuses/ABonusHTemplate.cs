/*
 * Grants a stored hull template as one bonus by splitting it into child bonuses: one equipment
 * bonus for each distinct equipment ID in the template, then one hull bonus for the template's
 * hull. Initialize must run before CheckAvailable. CheckAvailable asks every child whether it is
 * available and gathers the messages and controls of those that are. It reports available if at
 * least one child is. OnCompletion completes every child, then applies the template to the
 * matching player ship, makes that ship active, saves user templates, and registers a named copy
 * when a user template name was given.
 */
using Microsoft.Win32;
using CydeTia.Gameplay.Entities;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CydeTia.Gameplay.EventSystem.Actions.Bonuses {
    public class ABonusHTemplate : ABonus {
        public HullTemplateData Template;
        /// <summary>
        /// Filled by Initialize and null until then, so CheckAvailable and OnCompletion depend on
        /// Initialize having run.
        /// </summary>
        private ABonus[] Bonuses;
        private string Message;
        private List<UIControl> Controls;
        protected string UserTemplateName;
        public bool HideControls;

        public ABonusHTemplate(ETargets recipients, HullTemplateData template, string description = null, string userTemplateName = null) :
            base(recipients, null, description) {
            Template = template;
            UserTemplateName = userTemplateName;
        }

        public override void Initialize() {
            base.Initialize();

            List<ABonus> bonuses = new List<ABonus>();
            // Tracks IDs already turned into bonuses, so duplicates collapse: a template with IDs
            // {4, 4, 7} yields equipment bonuses for 4 and 7, plus the hull bonus, giving three
            // children.
            List<ushort> added = new List<ushort>();

            for(ushort i = 0; i < Template.EquipmentIDs.Length; ++i) {
                ushort eq = Template.EquipmentIDs[i];
                if(!added.Contains(eq)) {
                    added.Add(eq);
                    bonuses.Add(new ABonusEQ(Recipients, Name, Template.EquipmentIDs[i]));
                }
            }
            // The hull bonus is always appended after every equipment bonus.
            bonuses.Add(new ABonusHull(Recipients, Name, Template.ID));

            Bonuses = bonuses.ToArray();
        }

        public override bool CheckAvailable(Entity e, UIGameScreen screen) {
            bool available = false;

            // Both are rebuilt on each check, so they reflect only the latest call; each available
            // child's message is followed by "|", e.g. "A|B|".
            Message = "";
            Controls = new List<UIControl>();
            for(int i = 0; i < Bonuses.Length; ++i) {
                if(Bonuses[i].CheckAvailable(e, screen)) {
                    Message += Bonuses[i].GetMessage() + "|";
                    List<UIControl> ctrlbtns = Bonuses[i].GetControls(screen);
                    for(int j = 0; j < ctrlbtns.Count; ++j) {
                        Controls.Add(ctrlbtns[j]);
                    }
                    available = true;
                }
            }

            // Sorting by comparison string makes the display order independent of the child order.
            Controls.Sort((a, b) => {
                return string.Compare(a.GetComparisonString(), b.GetComparisonString());
            });

            // Only the controls are dropped; the message and the availability result are still
            // computed.
            if(HideControls) {
                Controls.Clear();
            }
            return available;
        }

        public override void OnCompletion() {
            for(int i = 0; i < Bonuses.Length; ++i) {
                Bonuses[i].OnCompletion();
            }

            // PlayerShips is indexed by the template's hull ID; the template data is applied to
            // that ship before it becomes the active ship.
            Template.ApplyDataToPlayerShip(HullManager.PlayerShips[Template.ID]);
            HullManager.ActiveShip = HullManager.PlayerShips[Template.ID];
            HullManager.SaveUserHullTemplates();
            // The save above runs before this optional named copy is added; AddHullTemplate is
            // also handed the save method.
            if(UserTemplateName != null) {
                HullManager.AddHullTemplate(HullManager.ActiveShip, UserTemplateName, HullManager.HullTemplates, HullManager.SaveUserHullTemplates);
            }

            base.OnCompletion();
        }

        public override string GetUniqueMessage() {
            return Message;
        }

        public override List<UIControl> GetControls(UIGameScreen screen) {
            return Controls;
        }

        /// <summary>
        /// Only constructor arguments, LegacyName and HideControls are carried over; the clone
        /// needs its own Initialize to rebuild Bonuses, and it shares the same Template reference.
        /// </summary>
        public override EventAction Clone() {
            Cloning = true;
            return new ABonusHTemplate(Recipients, Template, Description, UserTemplateName) { LegacyName = LegacyName, HideControls = HideControls };
        }

        public override string ToString() {
            return CommonToString("ABonusHTemplate") + ", Template: " + HullTemplateData.ToString(Template);
        }
    }
}
