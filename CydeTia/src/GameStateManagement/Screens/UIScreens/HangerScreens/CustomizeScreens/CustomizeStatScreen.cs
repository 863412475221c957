/*
 * Shows the active ship's statistics as horizontal bars and can preview how equipping or removing
 * one item would change them. Load builds the layout: each statistic gets a pair of bars stacked
 * in one canvas, a base bar in StatBars and an overlay in ChangeStatBars, and both lists are
 * filled in the same order so that index i refers to the same statistic in each. SetUIBarData
 * fills the base bars from the ship's live Statistics. SetChangeBarData applies the item's
 * modifiers to a scratch copy, then reshapes and tints each overlay to mark only the gained or
 * lost segment. Load must run before SetChangeBarData, since Load creates the bars, the lists and
 * ChangeStats.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeTia.Graphics;
using CydeTia.Gameplay;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Stat;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;

namespace CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens.CustomizeScreens
{
    /// <summary>
    /// A slide-in panel whose width and opacity follow the screen's transition, drawn beside the
    /// parent screen's main control.
    /// </summary>
    public class CustomizeStatScreen : UIGameScreen
    {
        /// <summary>
        /// Base bars in fixed order: hull, hull regen, shield, shield regen, energy, energy
        /// over-max, energy regen, heat, heat over-max, heat regen, then top speed, acceleration,
        /// rotation and mass.
        /// </summary>
        public List<UIBar> StatBars;
        public UIBar Hull;
        public UIBar HullRegen;
        public UIBar Shield;
        public UIBar ShieldRegen;
        public UIBar Energy;
        public UIBar EnergyOverMax;
        public UIBar EnergyRegen;
        public UIBar Heat;
        public UIBar HeatOverMax;
        public UIBar HeatRegen;
        public UIBar TopSpeed;
        public UIBar Acceleration;
        public UIBar Rotation;
        public UIBar Mass;

        /// <summary>
        /// Overlay bars parallel to StatBars by index; SetChangeBarData loops with StatBars.Count
        /// and indexes both lists, so the two lists must keep equal length and matching order.
        /// </summary>
        public List<UIBar> ChangeStatBars;
        public UIBar Hull_C;
        public UIBar HullRegen_C;
        public UIBar Shield_C;
        public UIBar ShieldRegen_C;
        public UIBar Energy_C;
        public UIBar EnergyOverMax_C;
        public UIBar EnergyRegen_C;
        public UIBar Heat_C;
        public UIBar HeatOverMax_C;
        public UIBar HeatRegen_C;
        public UIBar TopSpeed_C;
        public UIBar Acceleration_C;
        public UIBar Rotation_C;
        public UIBar Mass_C;

        /// <summary>
        /// Scratch statistics that each preview overwrites with a copy of the ship's own values
        /// before modifiers are applied, so previews never touch the ship itself.
        /// </summary>
        public Statistics ChangeStats;

        /// <summary>
        /// Registers the screen with its title and placement, updating only when focused and taking
        /// input when focused while letting input pass further down.
        /// </summary>
        public CustomizeStatScreen() :
            base("Customize - Stat", 0.25f, 0.5f, 0.5f, 0.5f,
                 Enums.ScreenUpdatePriority.IfFocused,
                 Enums.ScreenInputPriority.IfFocusedAllowBubbleDown,
                 true) { }

        /// <summary>
        /// Builds the whole control tree, fills the base bars and allocates ChangeStats; the
        /// overlay bars keep their construction state until SetChangeBarData first runs.
        /// </summary>
        public override void Load()
        {
            // Root grid holding two panels, the resource statistics and the performance
            // statistics, set by the SetUIControls call near the end of this method.
            MainControl = new UIGrid(BlendType.Alpha, UIThemes.Standard, 1, 2);
            MainControl.SetBackgroundAlpha(220);
            Ship ship = HullManager.ActiveShip;

            // Every bar here is built with the same arguments; only the Current value assigned
            // later tells them apart.
            Hull = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            HullRegen = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            
            Shield = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            ShieldRegen = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            Energy = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            EnergyOverMax = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            EnergyRegen = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            Heat = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            HeatOverMax = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            HeatRegen = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            // Overlay bars start out identical to the base bars; SetChangeBarData later overwrites
            // their rectangle, fill and first tint.
            Hull_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            HullRegen_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            Shield_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            ShieldRegen_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            Energy_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            EnergyOverMax_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            EnergyRegen_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            Heat_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            HeatOverMax_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            HeatRegen_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            // The order of these Add calls sets the index pairing between the two lists, and the
            // performance bars are appended after these ten further down.
            StatBars = new List<UIBar>();
            ChangeStatBars = new List<UIBar>();
            StatBars.Add(Hull);
            StatBars.Add(HullRegen);
            StatBars.Add(Shield);
            StatBars.Add(ShieldRegen);
            StatBars.Add(Energy);
            StatBars.Add(EnergyOverMax);
            StatBars.Add(EnergyRegen);
            StatBars.Add(Heat);
            StatBars.Add(HeatOverMax);
            StatBars.Add(HeatRegen);
            ChangeStatBars.Add(Hull_C);
            ChangeStatBars.Add(HullRegen_C);
            ChangeStatBars.Add(Shield_C);
            ChangeStatBars.Add(ShieldRegen_C);
            ChangeStatBars.Add(Energy_C);
            ChangeStatBars.Add(EnergyOverMax_C);
            ChangeStatBars.Add(EnergyRegen_C);
            ChangeStatBars.Add(Heat_C);
            ChangeStatBars.Add(HeatOverMax_C);
            ChangeStatBars.Add(HeatRegen_C);


            // Each canvas gets a base bar and its overlay with the same 0, 0, 1, 1 placement, so
            // the two overlap exactly and the overlay's rectangle can be measured against the base
            // bar's.
            UICanvas HullCanvas = new UICanvas();
            UICanvas HullRegenCanvas = new UICanvas();
            UICanvas ShieldCanvas = new UICanvas();
            UICanvas ShieldRegenCanvas = new UICanvas();
            UICanvas EnergyCanvas = new UICanvas();
            UICanvas EnergyOverMaxCanvas = new UICanvas();
            UICanvas EnergyRegenCanvas = new UICanvas();
            UICanvas HeatCanvas = new UICanvas();
            UICanvas HeatOverMaxCanvas = new UICanvas();
            UICanvas HeatRegenCanvas = new UICanvas();
            HullCanvas.AddUIControl(0, 0, 1, 1, Hull);
            HullCanvas.AddUIControl(0, 0, 1, 1, Hull_C);
            HullRegenCanvas.AddUIControl(0, 0, 1, 1, HullRegen);
            HullRegenCanvas.AddUIControl(0, 0, 1, 1, HullRegen_C);
            ShieldCanvas.AddUIControl(0, 0, 1, 1, Shield);
            ShieldCanvas.AddUIControl(0, 0, 1, 1, Shield_C);
            ShieldRegenCanvas.AddUIControl(0, 0, 1, 1, ShieldRegen);
            ShieldRegenCanvas.AddUIControl(0, 0, 1, 1, ShieldRegen_C);
            EnergyCanvas.AddUIControl(0, 0, 1, 1, Energy);
            EnergyCanvas.AddUIControl(0, 0, 1, 1, Energy_C);
            EnergyOverMaxCanvas.AddUIControl(0, 0, 1, 1, EnergyOverMax);
            EnergyOverMaxCanvas.AddUIControl(0, 0, 1, 1, EnergyOverMax_C);
            EnergyRegenCanvas.AddUIControl(0, 0, 1, 1, EnergyRegen);
            EnergyRegenCanvas.AddUIControl(0, 0, 1, 1, EnergyRegen_C);
            HeatCanvas.AddUIControl(0, 0, 1, 1, Heat);
            HeatCanvas.AddUIControl(0, 0, 1, 1, Heat_C);
            HeatOverMaxCanvas.AddUIControl(0, 0, 1, 1, HeatOverMax);
            HeatOverMaxCanvas.AddUIControl(0, 0, 1, 1, HeatOverMax_C);
            HeatRegenCanvas.AddUIControl(0, 0, 1, 1, HeatRegen);
            HeatRegenCanvas.AddUIControl(0, 0, 1, 1, HeatRegen_C);

            // Three rows of 20%, 60% and 20% in one column; each statistic's content goes into row
            // 1, leaving a margin above and below.
            GridDefinition[] HullDefs = new GridDefinition[4]
            {
                new GridDefinition(PartitionType.Row, 0.2f),
                new GridDefinition(PartitionType.Row, 0.6f),
                new GridDefinition(PartitionType.Row, 0.2f),
                new GridDefinition(PartitionType.Column, 1f)
            };
            // Two rows for statistics with a maximum and a regen bar, the first two thirds high
            // and the second one third.
            GridDefinition[] ShieldDefs = new GridDefinition[3]
            {
                new GridDefinition(PartitionType.Row, 0.6666f),
                new GridDefinition(PartitionType.Row, 0.3333f),
                new GridDefinition(PartitionType.Column, 1)
            };
            // Three rows of 40%, 40% and 20% for statistics that also have an over-max bar.
            GridDefinition[] EnergyDefs = new GridDefinition[4]
            {
                new GridDefinition(PartitionType.Row, 0.4f),
                new GridDefinition(PartitionType.Row, 0.4f),
                new GridDefinition(PartitionType.Row, 0.2f),
                new GridDefinition(PartitionType.Column, 1f)
            };

            // Each statistic gets an unbordered margin grid on HullDefs and a bordered, additively
            // blended inner grid that holds its bars.
            UIGrid HullGrid = new UIGrid(null, HullDefs);
            UIGrid HullGridBack = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, null, ShieldDefs);
            UIGrid ShieldGrid = new UIGrid(null, HullDefs);
            UIGrid ShieldGridBack = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, null, ShieldDefs);
            UIGrid EnergyGrid = new UIGrid(null, HullDefs);
            UIGrid EnergyGridBack = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, null, EnergyDefs);
            UIGrid HeatGrid = new UIGrid(null, HullDefs);
            UIGrid HeatGridBack = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, null, EnergyDefs);

            // Canvases are given in the same order as the inner grid's rows, so the maximum bar
            // takes the taller top row.
            HullGridBack.SetUIControls(new UIControl[2] { HullCanvas, HullRegenCanvas });
            ShieldGridBack.SetUIControls(new UIControl[2] { ShieldCanvas, ShieldRegenCanvas });
            EnergyGridBack.SetUIControls(new UIControl[3] { EnergyCanvas, EnergyOverMaxCanvas, EnergyRegenCanvas });
            HeatGridBack.SetUIControls(new UIControl[3] { HeatCanvas, HeatOverMaxCanvas, HeatRegenCanvas });

            // Column 0 of row 1 is the 60% middle row of HullDefs.
            HullGrid.AddUIControl(1, 0, HullGridBack);
            ShieldGrid.AddUIControl(1, 0, ShieldGridBack);
            EnergyGrid.AddUIControl(1, 0, EnergyGridBack);
            HeatGrid.AddUIControl(1, 0, HeatGridBack);

            // Four equal rows, one per statistic, and three columns: 50% for the label, 45% for
            // the bars and 5% left empty.
            GridDefinition[] MainDefinitions = new GridDefinition[7]
            {
                new GridDefinition(PartitionType.Row, 0.25f),
                new GridDefinition(PartitionType.Row, 0.25f),
                new GridDefinition(PartitionType.Row, 0.25f),
                new GridDefinition(PartitionType.Row, 0.25f),
                new GridDefinition(PartitionType.Column, 0.50f),
                new GridDefinition(PartitionType.Column, 0.45f),
                new GridDefinition(PartitionType.Column, 0.05f)
            };
            UIGrid StatGrid = new UIGrid(null, MainDefinitions);

            // The twelve entries are four label, bar grid and empty triples, matching four rows of
            // three columns; null leaves the narrow right cell unused.
            StatGrid.SetUIControls(new UIControl[12]
                {
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Hull", false), HullGrid, null,
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Shield", false), ShieldGrid, null,
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Energy", false), EnergyGrid, null,
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Heat", false), HeatGrid, null
                });

            // The performance panel reuses the same row and column layout as the resource panel.
            UIGrid PerformanceGrid = new UIGrid(null, MainDefinitions);

            UICanvas TopSpeedCanvas = new UICanvas();
            UICanvas AccelerationCanvas = new UICanvas();
            UICanvas RotationCanvas = new UICanvas();
            UICanvas MassCanvas = new UICanvas();
            // Performance bars are built like the others but each shows a single value, so no
            // over-max or regen bars exist for them.
            TopSpeed = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            Acceleration = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            Rotation = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            Mass = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            TopSpeed_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            Acceleration_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            Rotation_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);
            Mass_C = new UIBar(Alignment.Left, BlendType.Alpha, "solid",
                UIThemes.Standard.BorderTint, UIThemes.Standard.BorderTint,
                0.0f, 1.0f, 0.0f);

            // Appended after the ten resource bars, these take indices 10 to 13 in both lists.
            StatBars.Add(TopSpeed);
            StatBars.Add(Acceleration);
            StatBars.Add(Rotation);
            StatBars.Add(Mass);
            ChangeStatBars.Add(TopSpeed_C);
            ChangeStatBars.Add(Acceleration_C);
            ChangeStatBars.Add(Rotation_C);
            ChangeStatBars.Add(Mass_C);

            TopSpeedCanvas.AddUIControl(0, 0, 1, 1, TopSpeed);
            TopSpeedCanvas.AddUIControl(0, 0, 1, 1, TopSpeed_C);
            AccelerationCanvas.AddUIControl(0, 0, 1, 1, Acceleration);
            AccelerationCanvas.AddUIControl(0, 0, 1, 1, Acceleration_C);
            RotationCanvas.AddUIControl(0, 0, 1, 1, Rotation);
            RotationCanvas.AddUIControl(0, 0, 1, 1, Rotation_C);
            MassCanvas.AddUIControl(0, 0, 1, 1, Mass);
            MassCanvas.AddUIControl(0, 0, 1, 1, Mass_C);

            // Single-cell bordered grids, playing the same role as the bordered inner grids of the
            // resource statistics.
            UIGrid TopSpeedGrid = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, 1, 1);
            UIGrid AccelerationGrid = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, 1, 1);
            UIGrid RotationGrid = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, 1, 1);
            UIGrid MassGrid = new UIGrid(BlendType.Additive, UIThemes.StandardLightBorder, 1, 1);

            TopSpeedGrid.AddUIControl(0, 0, TopSpeedCanvas);
            AccelerationGrid.AddUIControl(0, 0, AccelerationCanvas);
            RotationGrid.AddUIControl(0, 0, RotationCanvas);
            MassGrid.AddUIControl(0, 0, MassCanvas);
            
            // Each performance bar gets the same 20/60/20 margin wrapper as the resource
            // statistics.
            UIGrid InfluenceGrid = new UIGrid(null, HullDefs);
            UIGrid Inflgrid = new UIGrid(null, HullDefs);
            UIGrid RotGrid = new UIGrid(null, HullDefs);
            UIGrid MgridGrid = new UIGrid(null, HullDefs);
            InfluenceGrid.AddUIControl(1, 0, TopSpeedGrid);
            Inflgrid.AddUIControl(1, 0, AccelerationGrid);
            RotGrid.AddUIControl(1, 0, RotationGrid);
            MgridGrid.AddUIControl(1, 0, MassGrid);

            PerformanceGrid.SetUIControls(new UIControl[12]
                {
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Top Speed", false), InfluenceGrid, null,
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Acceleration", false), Inflgrid, null,
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Rotation", false), RotGrid, null,
                    new UILabel(BlendType.Additive, UIThemes.Standard, "Mass", false), MgridGrid, null
                });

            ((UIGrid)MainControl).SetUIControls(new UIControl[2]
                { StatGrid, PerformanceGrid });

            // Runs before ChangeStats exists, which is fine because SetUIBarData reads only the
            // ship's own Statistics.
            this.SetUIBarData();

            // Until this line runs, SetChangeBarData would fail at CopyTo because ChangeStats is
            // still null.
            ChangeStats = new Statistics();

            base.Load();
        }
        /// <summary>
        /// Sets each base bar's fill from the active ship's current statistics; it is called from
        /// Load and whenever the screen begins transitioning in.
        /// </summary>
        public void SetUIBarData()
        {
            Ship activeShip = HullManager.ActiveShip;
            Statistics stats = HullManager.ActiveShip.Statistics;

            // The resource bars take their fill from EquipmentManager.GetStatBarLerp, given the
            // stat and which sub-value to read.
            Hull.Current = EquipmentManager.GetStatBarLerp(stats.Hull, SubStatType.Max);
            HullRegen.Current = EquipmentManager.GetStatBarLerp(stats.Hull, SubStatType.Regen);

            Shield.Current = EquipmentManager.GetStatBarLerp(stats.Shield, SubStatType.Max);
            ShieldRegen.Current = EquipmentManager.GetStatBarLerp(stats.Shield, SubStatType.Regen);

            Energy.Current = EquipmentManager.GetStatBarLerp(stats.Energy, SubStatType.Max);
            EnergyOverMax.Current = EquipmentManager.GetStatBarLerp(stats.Energy, SubStatType.OverMax);
            EnergyRegen.Current = EquipmentManager.GetStatBarLerp(stats.Energy, SubStatType.Regen);

            Heat.Current = EquipmentManager.GetStatBarLerp(stats.Heat, SubStatType.Max);
            HeatOverMax.Current = EquipmentManager.GetStatBarLerp(stats.Heat, SubStatType.OverMax);
            // Heat regen reads SubStatType.AbsoluteRegen where the other regen bars read Regen,
            // and SetChangeBarData keeps the same choice so the two bars stay comparable.
            HeatRegen.Current = EquipmentManager.GetStatBarLerp(stats.Heat, SubStatType.AbsoluteRegen);

            // Linear normalization against fixed bounds in Statistics: for example, with bounds
            // 100 and 300, a top speed of 200 gives (200 - 100) / (300 - 100) = 0.5.
            TopSpeed.Current = (activeShip.GetTopSpeed() - Statistics.MinTopSpeed) /
                (Statistics.MaxTopSpeed - Statistics.MinTopSpeed);
            Acceleration.Current = (activeShip.GetMaxAcceleration() - Statistics.MinAcceleration) /
                (Statistics.MaxAcceleration - Statistics.MinAcceleration);
            Rotation.Current = (activeShip.GetMaxAngularVelocity() - Statistics.MinRotationSpeed) /
                (Statistics.MaxRotationSpeed - Statistics.MinRotationSpeed);
            // Mass is inverted so a lighter ship shows a fuller bar; a mass lerp of 0.3 displays
            // as 0.7.
            Mass.Current = 1.0f - EquipmentManager.GetStatBarLerp(stats.Mass, SubStatType.Max);
        }
        /// <summary>
        /// Previews one item's effect: computes the statistics the ship would have with the item
        /// equipped (isEquipping true) or removed (false), then turns each overlay into a marker
        /// for the difference from the base bar.
        /// </summary>
        public void SetChangeBarData(Equipment equipment, bool isEquipping = true)
        {
            Ship ship = HullManager.ActiveShip;
            // Each call restarts from the ship's current values, so earlier previews do not build
            // up in ChangeStats.
            ship.Statistics.CopyTo(ChangeStats);
            // stats and ChangeStats refer to the same object, so reads through stats below see
            // every modifier applied or undone here.
            Statistics stats = ChangeStats;
            
            // When equipping, the new item's modifiers are added first, and then any item of the
            // same rank that it would displace is taken out.
            if (isEquipping)
            {
                for (int i = 0; i < equipment.StatModifiers.Count; i++)
                {
                    StatModifier s = equipment.StatModifiers[i];
                    s.Apply(ChangeStats);
                }
                // For a Primary item, only the active equip node is searched, and the first
                // Primary item found there has its modifiers undone; if none is equipped, nothing
                // is undone.
                if (equipment.Rank == Gameplay.Items.Enums.EquipRank.Primary)
                {
                    for(int i = 0; i < HullManager.ActiveEquipNode.EquippedObjectIDs.Count; i++)
                    {
                        // EquipmentByID maps each ID stored in EquippedObjectIDs to its Equipment
                        // definition.
                        if (EquipmentManager.EquipmentByID[HullManager.ActiveEquipNode.EquippedObjectIDs[i]].Rank == Gameplay.Items.Enums.EquipRank.Primary)
                        {
                            for (int j = 0; j < EquipmentManager.EquipmentByID[HullManager.ActiveEquipNode.EquippedObjectIDs[i]].StatModifiers.Count; j++)
                            {
                                StatModifier s = EquipmentManager.EquipmentByID[HullManager.ActiveEquipNode.EquippedObjectIDs[i]].StatModifiers[j];
                                s.Undo(ChangeStats);
                            }
                            // Stops at the first match, so at most one equipped Primary item is
                            // taken out.
                            break;
                        }
                    }
                }
                else if (equipment.Rank == Gameplay.Items.Enums.EquipRank.Archetype)
                {
                    // For an Archetype item, every equip node on the hull is searched; the flag
                    // lets the outer loop stop as soon as the inner loop finds the first Archetype
                    // item, so at most one is undone.
                    bool didBreak = false;
                    for (int j = 0; j < ship.Hull.EquipNodes.Length; j++)
                    {
                        for (int i = 0; i < ship.Hull.EquipNodes[j].EquippedObjectIDs.Count; i++)
                        {
                            if (EquipmentManager.EquipmentByID[ship.Hull.EquipNodes[j].EquippedObjectIDs[i]].Rank == Gameplay.Items.Enums.EquipRank.Archetype)
                            {
                                for (int z = 0; z < EquipmentManager.EquipmentByID[ship.Hull.EquipNodes[j].EquippedObjectIDs[i]].StatModifiers.Count; z++)
                                {
                                    StatModifier s = EquipmentManager.EquipmentByID[ship.Hull.EquipNodes[j].EquippedObjectIDs[i]].StatModifiers[z];
                                    s.Undo(ChangeStats);
                                }
                                didBreak = true;
                                break;
                            }
                        }
                        if (didBreak)
                            break;
                    }
                }
            }
            else
            {
                // When removing an item, only its own modifiers are undone; no other equipped item
                // is touched.
                for (int i = 0; i < equipment.StatModifiers.Count; i++)
                {
                    StatModifier s = equipment.StatModifiers[i];
                    s.Undo(ChangeStats);
                }
            }

            // Overlay values use the same GetStatBarLerp calls as SetUIBarData, but on
            // ChangeStats, so equal results mean no change for that bar.
            Hull_C.Current = EquipmentManager.GetStatBarLerp(stats.Hull, SubStatType.Max);
            HullRegen_C.Current = EquipmentManager.GetStatBarLerp(stats.Hull, SubStatType.Regen);

            Shield_C.Current = EquipmentManager.GetStatBarLerp(stats.Shield, SubStatType.Max);
            ShieldRegen_C.Current = EquipmentManager.GetStatBarLerp(stats.Shield, SubStatType.Regen);

            Energy_C.Current = EquipmentManager.GetStatBarLerp(stats.Energy, SubStatType.Max);
            EnergyOverMax_C.Current = EquipmentManager.GetStatBarLerp(stats.Energy, SubStatType.OverMax);
            EnergyRegen_C.Current = EquipmentManager.GetStatBarLerp(stats.Energy, SubStatType.Regen);

            Heat_C.Current = EquipmentManager.GetStatBarLerp(stats.Heat, SubStatType.Max);
            HeatOverMax_C.Current = EquipmentManager.GetStatBarLerp(stats.Heat, SubStatType.OverMax);
            HeatRegen_C.Current = EquipmentManager.GetStatBarLerp(stats.Heat, SubStatType.AbsoluteRegen);

            // The preview top speed is built from ChangeStats fields rather than the ship's
            // GetTopSpeed: Speed.Max plus total thrust divided by 0.0485 times Mass.Max, then
            // normalized with the same bounds as the base bar.
            TopSpeed_C.Current = (ChangeStats.Speed.Max + 
                (ChangeStats.EngineThrust.Max +
                    ChangeStats.AfterburnerThrust.Max) / (0.0485f * ChangeStats.Mass.Max) -
                Statistics.MinTopSpeed) / (Statistics.MaxTopSpeed - Statistics.MinTopSpeed);
            // Preview acceleration is total engine and afterburner thrust divided by Mass.Max,
            // normalized with the acceleration bounds.
            Acceleration_C.Current = ((ChangeStats.EngineThrust.Max +
                    ChangeStats.AfterburnerThrust.Max) / ChangeStats.Mass.Max -
                Statistics.MinAcceleration) / (Statistics.MaxAcceleration - Statistics.MinAcceleration);
            // Preview rotation is AngularVelocity.Max times Manueverability.Max, normalized with
            // the rotation bounds.
            Rotation_C.Current = (ChangeStats.AngularVelocity.Max * ChangeStats.Manueverability.Max -
                Statistics.MinRotationSpeed) / (Statistics.MaxRotationSpeed - Statistics.MinRotationSpeed);
            // Inverted like the base mass bar, so a heavier item reads as a loss.
            Mass_C.Current = 1.0f - EquipmentManager.GetStatBarLerp(stats.Mass, SubStatType.Max);
            
            // Converts each overlay from an absolute value into a segment between the old and the
            // new value, measured on the base bar's display rectangle.
            for (int i = 0; i < StatBars.Count; i++)
            {
                // The comparison is exact float equality; on a match the overlay's fill is set to
                // zero and its rectangle is left as the previous preview set it.
                if (ChangeStatBars[i].Current == StatBars[i].Current)
                {
                    ChangeStatBars[i].Current = 0.0f;
                }
                else if (ChangeStatBars[i].Current > StatBars[i].Current)
                {
                    // On a gain, the overlay starts where the base fill ends and spans the rest of
                    // the bar: with base 0.4 and preview 0.7, it begins 40% along and is 60% of
                    // the bar's width.
                    ChangeStatBars[i].DisplayRectangle.Position.X =
                        MathHelper.Lerp(StatBars[i].DisplayRectangle.Left, StatBars[i].DisplayRectangle.Right,
                        StatBars[i].Current);
                    ChangeStatBars[i].DisplayRectangle.Size.X =
                        StatBars[i].DisplayRectangle.Size.X * (1.0f - StatBars[i].Current);
                    // Rescales the preview to that remaining span: (0.7 - 0.4) / (1 - 0.4) = 0.5,
                    // so the overlay fills from 40% to 70% of the full bar.
                    ChangeStatBars[i].Current = (ChangeStatBars[i].Current - StatBars[i].Current) / (1.0f - StatBars[i].Current);
                    // Pushes the edited rectangle back into the bar so its drawn area follows the
                    // new position and size.
                    ChangeStatBars[i].UpdateDisplayRect(ChangeStatBars[i].DisplayRectangle);
                    // Gains are tinted green.
                    ChangeStatBars[i].UIRectData[0].Tint = new Color(20, 255, 80, 255);
                }
                else
                {
                    // On a loss, the overlay starts at the new, lower value and covers only the
                    // part that would be lost: with base 0.7 and preview 0.4, it begins 40% along
                    // and is 30% of the bar's width.
                    ChangeStatBars[i].DisplayRectangle.Position.X =
                        MathHelper.Lerp(StatBars[i].DisplayRectangle.Left, StatBars[i].DisplayRectangle.Right,
                        ChangeStatBars[i].Current);
                    ChangeStatBars[i].DisplayRectangle.Size.X =
                        StatBars[i].DisplayRectangle.Size.X * (StatBars[i].Current - ChangeStatBars[i].Current);
                    // A full fill, because the rectangle itself already has exactly the width of
                    // the lost segment.
                    ChangeStatBars[i].Current = 1.0f;
                    ChangeStatBars[i].UpdateDisplayRect(ChangeStatBars[i].DisplayRectangle);
                    // Losses are tinted red-orange.
                    ChangeStatBars[i].UIRectData[0].Tint = new Color(255, 80, 20, 255);
                }
            }
        }
        /// <summary>
        /// Hides every preview by zeroing each overlay's fill; rectangles and tints stay as the
        /// last preview left them until SetChangeBarData runs again.
        /// </summary>
        public void ClearChangeBars()
        {
            for (int i = 0; i < ChangeStatBars.Count; i++)
            {
                ChangeStatBars[i].Current = 0.0f;
            }
        }
        /// <summary>
        /// Positions the panel against the parent screen's main control, which must exist because
        /// Parent.MainControl is read without a check.
        /// </summary>
        public override void UpdateTransition()
        {
            // Measures this panel's rectangle in the parent main control's coordinate space, so
            // the panel can be anchored to the parent's right and top edges.
            RectangleF displayRect = MainControl.GetDisplayRectOfOtherControlRelativeToThisParent(this.Parent.MainControl);

            // The third argument is TransitionPosition times the measured width, so it grows from
            // zero as the transition advances to the full width at 1.
            MainControl.UpdateDisplayRectRelativeToParent(displayRect.Right, displayRect.Top,
                this.TransitionPosition * displayRect.Size.X, 0.2f);

            // Opacity follows the same transition value, so the panel fades in as it widens.
            MainControl.SetAlphaMultiplier(TransitionPosition);
        }
        /// <summary>
        /// Each time the screen starts to appear, the base bars are refilled so they show the
        /// ship's current equipment rather than the values from the last time it was shown.
        /// </summary>
        public override void OnBeginTransitionIn()
        {
            base.OnBeginTransitionIn();
            SetUIBarData();
        }
    }
}
