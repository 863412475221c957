/*
 * Shows one ability from AbilityManager.Abilities as a panel with three parts: a header with the
 * name between two icons tinted by the ability's alignment, two lists of costs and other stats,
 * and a scrolling description. The constructor builds the nested grids once and then calls
 * SetAbility. SetAbility can be called again later to refill the same controls for another
 * ability. Layout, manager registration, hiding, child lookup, cursor collision and alpha are all
 * passed on to MainGrid, which holds every child control. Charging abilities list per-second
 * charging costs first, then the activation costs of their modified ability.
 */
using System.Collections.Generic;
using CydeTia.GameStateManagement.Screens.UIScreens;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.TwoDimensional.GUI.Vertices;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;

namespace CydeTia.GUI.Controls
{
    public class UIAbilityInfo : UIControl
    {
        #region Constructors

        /// <summary>
        /// OwningScreen is set only while the constructor runs, because UIScrollText takes it. It
        /// is cleared again once SetAbility has filled the panel.
        /// </summary>
        public UIAbilityInfo(ushort abilityID, UITheme theme, UIGameScreen owningScreen)
            : base()
        {
            OwningScreen = owningScreen;

            // The single column is split into three rows of 10%, 20% and 70% height, holding the
            // header, the two stat lists and the description.
            MainGrid = new UIGrid(BlendType.Alpha, theme, null, new GridDefinition(PartitionType.Column, 1), new GridDefinition(PartitionType.Row, 0.1f), new GridDefinition(PartitionType.Row, 0.2f), new GridDefinition(PartitionType.Row, 0.7f));
            MainGrid.SetBackgroundColor(Microsoft.Xna.Framework.Color.Black);
            MainGrid.SetBackgroundAlpha(255);
            Name = new UILabel(BlendType.Additive, UIThemes.StandardLargeFont, "", false, null);
            IconLeft = new UIGraphic(Alignment.Center, BlendType.Additive, "blank", theme.BorderTint, theme.BorderHighlight, null, false);
            IconRight = new UIGraphic(Alignment.Center, BlendType.Additive, "blank", theme.BorderTint, theme.BorderHighlight, null, false);
            // The header row splits its width 10/80/10, so the name sits between the two icons.
            UIGrid mainInformationGrid = new UIGrid(null, new GridDefinition(PartitionType.Row, 1), new GridDefinition(PartitionType.Column, 0.1f), new GridDefinition(PartitionType.Column, 0.8f), new GridDefinition(PartitionType.Column, 0.1f));
            mainInformationGrid.AddUIControl(0, 0, IconLeft);
            mainInformationGrid.AddUIControl(0, 1, Name);
            mainInformationGrid.AddUIControl(0, 2, IconRight);

            // Holds Costs and RightList in its two cells, which fill MainGrid's middle row.
            UIGrid controlGrid = new UIGrid(1, 2, null);
            Costs = new UIList(theme, 3, .03f)
            {
                ScrollBarWidthRatio = 0.025f
            };
            RightList = new UIList(theme, 3, .03f)
            {
                ScrollBarWidthRatio = 0.025f
            };

            // SetAbility reuses these two labels on every call, while it creates the other stat
            // labels anew each time.
            Cooldown = new UILabel(BlendType.Additive, theme, "", false, null);
            Payload = new UILabel(BlendType.Additive, theme, "", false, null);

            controlGrid.SetUIControls(Costs, RightList);

            // This needs OwningScreen, so the assignment at the top of the constructor must come
            // before this line.
            Description = new UIScrollText(BlendType.Additive, Alignment.Center, theme, .03f, "", OwningScreen);

            MainGrid.SetUIControls(mainInformationGrid, controlGrid, Description);

            // The panel has no rectangles of its own to draw; everything visible belongs to
            // MainGrid's children.
            UIRectData = new VertexUIRect[0];

            SetAbility(abilityID, theme);
            OwningScreen = null;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Replaces the contents of Costs, RightList and Description, then lays everything out
        /// again. abilityID must be a valid key or index into AbilityManager.Abilities.
        /// </summary>
        public void SetAbility(ushort abilityID, UITheme theme)
        {
            Ability ability = AbilityManager.Abilities[abilityID];

            Name.SetText(ability.Name);
            IconLeft.SetGraphic(ability.GetIcon());
            // Writes to rectangle 0, so this relies on SetGraphic leaving at least one rect in
            // UIRectData.
            IconLeft.UIRectData[0].Tint = AbilityManager.AbilityAlignmentColors[ability.Alignment];
            IconRight.SetGraphic(ability.GetIcon());
            IconRight.UIRectData[0].Tint = AbilityManager.AbilityAlignmentColors[ability.Alignment];

            List<UIControl> list = new List<UIControl>();

            //Use Cost
            float multiplier = 1;
            string perSecond = "";
            // Charging costs are multiplied by 60 and get a " p/s" suffix. For example, a charging
            // EnergyCost of 0.5 becomes "Energy Consumption: 30 p/s".
            if (ability.IsChargingAbility)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "<Charging Costs>", false, null));
                multiplier = 60f;
                perSecond = " p/s";
            }

            // A zero cost adds no row. A negative cost is shown as generation with the sign
            // flipped, so a non-charging EnergyCost of -2 reads "Energy Generation: 2".
            if (ability.EnergyCost > 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Energy Consumption: " + ability.EnergyCost * multiplier + perSecond, false, null));
            }
            else if (ability.EnergyCost < 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Energy Generation: " + -(ability.EnergyCost * multiplier) + perSecond, false, null));
            }

            if (ability.HeatCost > 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Heat Consumption: " + ability.HeatCost * multiplier + perSecond, false, null));
            }
            else if (ability.HeatCost < 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Heat Generation: " + -(ability.HeatCost * multiplier) + perSecond, false, null));
            }

            if (ability.ShieldCost > 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Shield Consumption: " + ability.ShieldCost * multiplier + perSecond, false, null));
            }
            else if (ability.ShieldCost < 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Shield Generation: " + -(ability.ShieldCost * multiplier) + perSecond, false, null));
            }

            if (ability.HullCost > 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Hull Consumption: " + ability.HullCost * multiplier + perSecond, false, null));
            }
            else if (ability.HullCost < 0)
            {
                list.Add(new UILabel(BlendType.Additive, theme, "Hull Generation: " + -(ability.HullCost * multiplier) + perSecond, false, null));
            }

            if (ability.IsChargingAbility)
            {
                // A count of 1 means only the "<Charging Costs>" header was added and no charging
                // cost was nonzero. The header is then dropped and the activation costs follow
                // without a header of their own.
                if (list.Count == 1)
                {
                    list.Clear();
                }
                else
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "<Activation Costs>", false, null));
                }

                // The cast relies on IsChargingAbility being true only for ChargingAbility
                // instances.
                ChargingAbility chargingAbilityComp = ability as ChargingAbility;

                // Activation costs come from ModifiedAbility and are shown as they are, with no
                // multiplier and no " p/s".
                if (chargingAbilityComp.ModifiedAbility.EnergyCost > 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Energy Consumption: " + chargingAbilityComp.ModifiedAbility.EnergyCost, false, null));
                }
                else if (chargingAbilityComp.ModifiedAbility.EnergyCost < 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Energy Generation: " + -(chargingAbilityComp.ModifiedAbility.EnergyCost), false, null));
                }

                if (chargingAbilityComp.ModifiedAbility.HeatCost > 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Heat Consumption: " + chargingAbilityComp.ModifiedAbility.HeatCost, false, null));
                }
                else if (chargingAbilityComp.ModifiedAbility.HeatCost < 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Heat Generation: " + -(chargingAbilityComp.ModifiedAbility.HeatCost), false, null));
                }

                if (chargingAbilityComp.ModifiedAbility.ShieldCost > 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Shield Consumption: " + chargingAbilityComp.ModifiedAbility.ShieldCost, false, null));
                }
                else if (chargingAbilityComp.ModifiedAbility.ShieldCost < 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Shield Generation: " + -(chargingAbilityComp.ModifiedAbility.ShieldCost), false, null));
                }

                if (chargingAbilityComp.ModifiedAbility.HullCost > 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Hull Consumption: " + chargingAbilityComp.ModifiedAbility.HullCost, false, null));
                }
                else if (chargingAbilityComp.ModifiedAbility.HullCost < 0)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Hull Generation: " + -(chargingAbilityComp.ModifiedAbility.HullCost), false, null));
                }
            }

            Costs.SetList(list);
            // A new list is needed because the old one now belongs to Costs.
            list = new List<UIControl>();
            //Misc

            Cooldown.SetText("Cooldown: " + ability.Cooldown + " seconds");
            list.Add(Cooldown);

            // The payload row appears only when BasePayload is nonzero.
            if (ability.BasePayload != 0)
            {
                Payload.SetText("Base Payload: " + ability.BasePayload.ToString());
                list.Add(Payload);
            }

            if (ability.IsChargingAbility)
            {
                ChargingAbility chargingAbilityComp = ability as ChargingAbility;
                list.Add(new UILabel(BlendType.Additive, theme, "Charge Time: " + chargingAbilityComp.MaxChargeTime, false, null));
                // These flags are compared with 1, so any other value leaves the row out.
                if (chargingAbilityComp.CanActivateOnPartialCharge == 1)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Variable Charge", false, null));
                }
                if (chargingAbilityComp.ForcesMaxCharge == 1)
                {
                    list.Add(new UILabel(BlendType.Additive, theme, "Forces Max Charge", false, null));
                }
            }
            RightList.SetList(list);
            // The text is built as description, then "|" and the flag list, then "||" and the
            // flavor text in quotes. If Description is null, the text starts with "|".
            string descriptionText = "";
            if (ability.Description != null)
                descriptionText += ability.Description();
            descriptionText += "|" + ability.GetAbilityFlagList();
            if (ability.FlavorText != null)
            {
                descriptionText += "||\"" + ability.FlavorText + "\"";
            }

            Description.SetText(descriptionText, theme);

            // Called after the new lists are set, so they apply to the new contents.
            Costs.SetShouldForceCursor();
            RightList.SetShouldForceCursor();
            // Runs layout again with the current rectangle so the new labels get positions.
            UpdateDisplayRect(DisplayRectangle);
        }

        public override void UpdateDisplayRect(RectangleF rect)
        {
            // The grid is laid out before the base class stores the rectangle.
            MainGrid.UpdateDisplayRect(rect);
            base.UpdateDisplayRect(rect);
        }

        public override void AddControlToManager()
        {
            MainGrid.AddControlToManager();
            base.AddControlToManager();
        }

        public override void RemoveControlFromManager()
        {
            MainGrid.RemoveControlFromManager();
            base.RemoveControlFromManager();
        }

        public override void Hide()
        {
            MainGrid.Hide();
            base.Hide();
        }

        /// <summary>
        /// Returns the grid's children, not MainGrid itself.
        /// </summary>
        public override IEnumerable<UIControl> GetChildren()
        {
            return MainGrid.GetChildren();
        }

        /// <summary>
        /// The collision result comes entirely from MainGrid; this panel adds no hit area of its
        /// own.
        /// </summary>
        public override int CheckCursorCollision(ref Vector2 cursorPosition)
        {
            return MainGrid.CheckCursorCollision(ref cursorPosition);
        }

        public override void SetAlphaMultiplier(float multiplier)
        {
            // The base class is not called here, so only MainGrid and its children get the new
            // alpha.
            MainGrid.SetAlphaMultiplier(multiplier);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Holds every other control shown below, and is the target of all the forwarding
        /// overrides.
        /// </summary>
        public UIGrid MainGrid;

        public UILabel Name;
        public UIGraphic IconLeft;
        public UIGraphic IconRight;
        public UIList Costs;
        public UIList RightList;
        public UILabel Cooldown;
        public UILabel Payload;
        public UIScrollText Description;

        #endregion
    }
}
