/*
 * Holds a ship's stats as one Statistic per StatType, with named fields pointing at the same array
 * entries, so writes through a field or through the indexer change the same object. The
 * constructor fills the array, binds the fields and then sets default bounds, and that order is
 * required. GetTopSpeed, GetMaxAcceleration and GetMaxAngularVelocity derive movement figures from
 * Max values. The static Min/Max fields give the range used to colour those figures. Text and
 * GetDisplayString turn raw values into unit-labelled strings, and CreateDetailControls uses them
 * to build the rows of a stat panel with tooltips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.GUI;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.GameStateManagement;
using CydeTia.Util;
namespace CydeTia.Gameplay.Items.Stat
{
    public class Statistics
    {
        /// <summary>
        /// Shared across all instances; CreateDetailControls normalises the three derived figures
        /// against these ranges to pick a colour.
        /// </summary>
        public static float MaxTopSpeed = 0;
        public static float MaxAcceleration = 0;
        public static float MaxRotationSpeed = 0;
        public static float MinTopSpeed;
        public static float MinAcceleration;
        public static float MinRotationSpeed;

        #region fields

        /// <summary>
        /// Indexed by (int)StatType, with length Hostility + 1, so every enum value used here must
        /// sit at or below Hostility.
        /// </summary>
        public Statistic[] Stats;

        #region Core
        public Statistic Hull;
        public Statistic Shield;
        public Statistic ShieldAbsorb;
        public Statistic DamageRecievedMultiplier;
        public Statistic DamageDealtMultiplier;
        public Statistic Energy;
        public Statistic Heat;

        public Statistic Speed;
        public Statistic AngularVelocity;
        public Statistic CollisionRadiusMultiplier;
        public Statistic Mass;
        public Statistic Manueverability;
        #endregion
        #region Engine
        public Statistic EngineThrust;
        public Statistic EngineHeat;
        public Statistic EngineEnergy;
        #endregion
        #region Afterburner
        public Statistic AfterburnerThrust;
        public Statistic AfterburnerHeat;
        public Statistic AfterburnerEnergy;
        #endregion
        #region Spacebrake
        public Statistic SpaceBrakeFriction;
        public Statistic SpaceBrakeHeat;
        #endregion
        #region Defense
        public Statistic Stealth;
        public Statistic ScaleMultiplier;
        public Statistic CooldownMultiplier;
        public Statistic ReloadTime;
        public Statistic OverloadDuration;
        public Statistic OverloadHullDamage;
        public Statistic OverheatDuration;
        public Statistic StealthDetection;
        public Statistic Charge;
        public Statistic Priority;
        public Statistic Hostility;
        #endregion

        #endregion

        /// <summary>
        /// SetFieldReferences needs the filled array, and the bound assignments below need the
        /// bound fields; reordering these steps leaves the fields null.
        /// </summary>
        public Statistics()
        {
            InitStatArray();
            SetFieldReferences();

            #region StatBounds
            Hull.Regen = .05f;
            Hull.Max = 1;
            Shield.Max = 1;

            Heat.OverMax = 50;
            Heat.Max = 75;
            Energy.Max = 75;
            Energy.OverMax = 50;

            Speed.Max = 3;
            // Text clamps previewed Max values to MinClamp/MaxClamp, so an epsilon floor keeps the
            // preview above zero.
            Speed.MinClamp = MathUtil.Epsilon;

            AngularVelocity.Max = .045f;
            AngularVelocity.MinClamp = MathUtil.Epsilon;

            // With thrust maxima at epsilon, a ship without engines gets a GetTopSpeed close to
            // Speed.Max and an acceleration near zero.
            EngineThrust.Max = MathUtil.Epsilon;
            EngineThrust.MinClamp = MathUtil.Epsilon;
            AfterburnerThrust.Max = MathUtil.Epsilon;
            AfterburnerThrust.MinClamp = MathUtil.Epsilon;
            ShieldAbsorb.Max = 1;
            DamageRecievedMultiplier.Max = 1;
            DamageRecievedMultiplier.MinClamp = 0;

            DamageDealtMultiplier.Max = 1;
            DamageDealtMultiplier.MinClamp = 0;

            CollisionRadiusMultiplier.Max = 1;

            Stealth.Max = 1;
            ScaleMultiplier.Max = 1;
            ScaleMultiplier.MinClamp = MathUtil.Epsilon;

            CooldownMultiplier.MinClamp = .1f;
            CooldownMultiplier.Max = 1;

            // ReloadTime's lower clamp (.75) is set separately from its Min (.5).
            ReloadTime.Max = 1.5f;
            ReloadTime.Min = .5f;
            ReloadTime.MinClamp = .75f;

            OverloadDuration.Max = 4.0f;
            OverloadHullDamage.Max = .35f;
            OverheatDuration.Max = 3.0f;
            StealthDetection.Max = 1;

            SpaceBrakeFriction.MinClamp = MathUtil.Epsilon;
            // Friction is kept strictly between 0 and 1 by one epsilon on each side.
            SpaceBrakeFriction.MaxClamp = 1- MathUtil.Epsilon;

            Mass.MinClamp = 1;

            Priority.MinClamp = MathUtil.Epsilon;
            Priority.Max = 1f;

            Hostility.MinClamp = MathUtil.Epsilon;
            Hostility.MaxClamp = 1- MathUtil.Epsilon;
            #endregion
        }

        public void Update()
        {
            // Only stats whose enum index is at most Heat's are ticked here; later entries are not
            // updated by this method.
            for (int i = 0; i <= (int)StatType.Heat; i ++)
                Stats[i].Update();
        }

        /// <summary>
        /// returns the maximum speed this ship with this equipment. Calculates it indirectly, using
        /// the EaseTS system, so the actual maximum speed is not an exact value, and this calculates the 
        /// theoretical maximum (for statistics usage)
        /// </summary>
        /// <returns></returns>
        public float GetTopSpeed()
        {
            // Acceleration from GetMaxAcceleration divided by VelocityEaseTS1 is added to
            // Speed.Max, e.g. Speed.Max 3, thrust sum 2 and MaxReciprocal 0.5 give 3 + 1 /
            // VelocityEaseTS1.
            return Speed.Max + (EngineThrust.Max + AfterburnerThrust.Max) * Mass.MaxReciprocal / ClientManager.VelocityEaseTS1;
        }

        public float GetMaxAcceleration()
        {
            // Thrust times the reciprocal of mass (a = F / m), e.g. thrusts 2 + 1 with
            // MaxReciprocal 0.25 give 0.75.
            return (EngineThrust.Max + AfterburnerThrust.Max) * Mass.MaxReciprocal;
        }

        public float GetMaxAngularVelocity()
        {
            // Base angular speed scaled by maneuverability, e.g. .045 * 1 = .045.
            return AngularVelocity.Max * Manueverability.Max;
        }

        private void InitStatArray()
        {
            // One slot per enum value from 0 through Hostility.
            int size = (int)StatType.Hostility + 1;

            Stats = new Statistic[size];
            for (int i = 0; i < Stats.Length; i++)
                Stats[i] = new Statistic((StatType)i);
        }

        private void SetFieldReferences()
        {
            Hull = Stats[(int)StatType.Hull];
            Shield = Stats[(int)StatType.Shield];
            ShieldAbsorb = Stats[(int)StatType.ShieldAbsorb];
            DamageRecievedMultiplier = Stats[(int)StatType.DamageRecievedMultiplier];
            DamageDealtMultiplier = Stats[(int)StatType.DamageDealtMultiplier];

            Energy = Stats[(int)StatType.Energy];
            Heat = Stats[(int)StatType.Heat];

            Speed = Stats[(int)StatType.Speed];
            // The AngularVelocity field is bound to the RotationSpeed entry; the names differ but
            // the object is shared.
            AngularVelocity = Stats[(int)StatType.RotationSpeed];
            CollisionRadiusMultiplier = Stats[(int)StatType.CollisionRadiusMultiplier];
            Mass = Stats[(int)StatType.Mass];
            Manueverability = Stats[(int)StatType.Manueverability];

            EngineThrust = Stats[(int)StatType.EngineThrust];
            EngineHeat = Stats[(int)StatType.EngineHeat];
            EngineEnergy = Stats[(int)StatType.EngineEnergy];

            AfterburnerThrust = Stats[(int)StatType.AfterburnerThrust];
            AfterburnerHeat = Stats[(int)StatType.AfterburnerHeat];
            AfterburnerEnergy = Stats[(int)StatType.AfterburnerEnergy];

            SpaceBrakeFriction = Stats[(int)StatType.SpaceBrakeFriction];
            SpaceBrakeHeat = Stats[(int)StatType.SpaceBrakeHeat];

            Stealth = Stats[(int)StatType.Stealth];
            ScaleMultiplier = Stats[(int)StatType.ScaleMultiplier];
            CooldownMultiplier = Stats[(int)StatType.CooldownMultiplier];
            ReloadTime = Stats[(int)StatType.ReloadTime];
            OverloadDuration = Stats[(int)StatType.OverloadDuration];
            OverloadHullDamage = Stats[(int)StatType.OverloadHullDamage];
            OverheatDuration = Stats[(int)StatType.OverheatDuration];
            StealthDetection = Stats[(int)StatType.StealthDetection];
            Charge = Stats[(int)StatType.Charge];
            Priority = Stats[(int)StatType.Priority];
            Hostility = Stats[(int)StatType.Hostility];
        }

        /// <summary>
        /// Copies values, not references, sub-stat by sub-stat through the indexer, so the target's
        /// named fields stay bound to its own objects; sub-stat indices 0 to 7 are copied, and the
        /// loop runs over the target's stat count.
        /// </summary>
        public void CopyTo(Statistics statisticsToCopyTo)
        {
            int subStatDiff = 8;

            for (int i = 0; i < statisticsToCopyTo.Stats.Length; i++)
                for (int j = 0; j < subStatDiff; j++)
                {
                    SubStatType subStat = (SubStatType)j;
                    statisticsToCopyTo.Stats[i][subStat] = Stats[i][subStat];
                }
        }

        #region Build List (Detail Controls)

        /// <summary>
        /// Builds "[+delta unit]", or with current "[+delta] -- (old -&gt; new unit)". For example,
        /// Speed/Max with amount .02 and current .05 scales both by 60, giving "[+1.2] -- (3 -&gt;
        /// 4.2 m/s)".
        /// </summary>
        public static string Text(StatType stat, SubStatType subStat, float amount, float? current = null, Statistics stats = null, bool showPlus = true)
        {
            string str = "[" + (amount > 0 && showPlus ? "+" : "") + GetDisplayString(stat, subStat, amount);

            if (current != null)
            {
                str += "] -- (" + GetDisplayString(stat, subStat, current.Value) + " -> ";

                amount += (current == null ? 0 : current.Value);

                // Only Max previews are clamped, and only when a Statistics instance is given for
                // the bounds.
                if (subStat == SubStatType.Max && stats != null)
                    amount = MathHelper.Clamp(amount, stats[stat].MinClamp, stats[stat].MaxClamp);

                str += GetDisplayString(stat, subStat, amount);
            }
  
            // Max and OverMax get a per-stat unit; every other sub-stat is a rate and gets " p/s",
            // matching its ×60 scaling in GetDisplayString.
            if (subStat == SubStatType.Max || subStat == SubStatType.OverMax)
            {
                switch (stat)
                {
                    case StatType.EngineHeat: case StatType.EngineEnergy:
                    case StatType.AfterburnerHeat: case StatType.AfterburnerEnergy:
                    case StatType.SpaceBrakeHeat:
                        str += " p/s"; break;
                    case StatType.ShieldAbsorb: case StatType.DamageRecievedMultiplier:
                    case StatType.DamageDealtMultiplier:
                    case StatType.CollisionRadiusMultiplier: case StatType.Manueverability:
                    case StatType.ScaleMultiplier:
                    case StatType.CooldownMultiplier:
                    case StatType.OverloadHullDamage:
                    case StatType.StealthDetection:
                        str += "%"; break;
                    case StatType.Hull: case StatType.Shield:
                    case StatType.Energy: case StatType.Heat:
                        str += "" as string; break;
                    case StatType.Mass:
                        str += " Mg"; break;
                    case StatType.RotationSpeed:
                        str += " kN"; break;
                    case StatType.EngineThrust: case StatType.AfterburnerThrust:
                    case StatType.SpaceBrakeFriction:
                        str += " kN"; break;
                    case StatType.ReloadTime: case StatType.OverloadDuration:
                    case StatType.OverheatDuration:
                        str += " sec"; break;
                    case StatType.Speed:
                        str += " m/s"; break;
                    default:
                        break;
                }
            }
            else
                str += " p/s";

            // Closes with "]" for the short form or ")" for the old-to-new form, matching what was
            // opened.
            str += ((current == null) ? "]" : ")");

            return str;
        }

        /// <summary>
        /// Scales a raw value for display. Fraction stats are multiplied by 100 for "%". Per-tick
        /// rates are multiplied by 60 to match the per-second units Text appends. Hull, Shield,
        /// Energy and Heat are rounded by adding .5 and truncating, so 74.6 becomes 75. For
        /// example, OverloadHullDamage .35 shows as 35.
        /// </summary>
        private static string GetDisplayString(StatType stat, SubStatType subStat, float amount)
        {
            if (subStat == SubStatType.Max || subStat == SubStatType.OverMax)
                switch (stat)
                {
                    case StatType.ShieldAbsorb: case StatType.DamageRecievedMultiplier:
                    case StatType.DamageDealtMultiplier:
                    case StatType.CollisionRadiusMultiplier: case StatType.Manueverability:
                    case StatType.ScaleMultiplier:
                    case StatType.CooldownMultiplier:
                    case StatType.OverloadHullDamage:
                    case StatType.StealthDetection:
                        amount *= 100; break;
                    case StatType.Speed:
                    case StatType.EngineHeat: case StatType.EngineEnergy:
                    case StatType.AfterburnerHeat: case StatType.AfterburnerEnergy:
                    case StatType.SpaceBrakeHeat:
                        amount *= 60; break;
                    case StatType.Hull: case StatType.Shield:
                    case StatType.Energy: case StatType.Heat:
                        amount = (int)(amount + .5f); break;
                    default:
                        break;
                }
            else
                amount *= 60;

            // The zero check is needed because the "#.##" custom format renders 0 as an empty
            // string.
            amount = amount.RoundToNearestMultipleOf(.01f);

            if (amount == 0)
                return "0";

            // "#.##" drops trailing zeros and the leading zero, so .5 shows as ".5" and 3 as "3".
            return string.Format("{0:#.##}", amount);
        }

        /// <summary>
        /// Builds the stat panel. Each listed stat becomes a label/value grid, coloured by its
        /// EquipmentManager lerp and given a tooltip on inspection. NumElements entries become
        /// empty spacer rows. Three derived movement rows follow a heading.
        /// </summary>
        public List<UIControl> CreateDetailControls(UIGameScreen screen)
        {
            List<UIControl> uiControls = new List<UIControl>();

            #region core stats
            List<StatModifier> stats = new List<StatModifier>();

            #region Core
            AddStatModifierToList(stats, StatType.Hull, SubStatType.Max);
            AddStatModifierToList(stats, StatType.Hull, SubStatType.Regen);
            // NumElements acts as a separator marker, not a real stat.
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.Shield, SubStatType.Max);
            AddStatModifierToList(stats, StatType.Shield, SubStatType.Regen);
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.Energy, SubStatType.Max);
            AddStatModifierToList(stats, StatType.Energy, SubStatType.OverMax);
            AddStatModifierToList(stats, StatType.Energy, SubStatType.Regen);
            AddStatModifierToList(stats, StatType.ReloadTime, SubStatType.Max);
            AddStatModifierToList(stats, StatType.OverloadDuration, SubStatType.Max);
            AddStatModifierToList(stats, StatType.OverloadHullDamage, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.Heat, SubStatType.Max);
            AddStatModifierToList(stats, StatType.Heat, SubStatType.OverMax);
            AddStatModifierToList(stats, StatType.Heat, SubStatType.AbsoluteRegen);
            AddStatModifierToList(stats, StatType.OverheatDuration, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            #endregion
            #region movement
            AddStatModifierToList(stats, StatType.Speed, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.RotationSpeed, SubStatType.Max);
            AddStatModifierToList(stats, StatType.Manueverability, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.EngineThrust, SubStatType.Max);
            AddStatModifierToList(stats, StatType.EngineHeat, SubStatType.Max);
            AddStatModifierToList(stats, StatType.EngineEnergy, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.AfterburnerThrust, SubStatType.Max);
            AddStatModifierToList(stats, StatType.AfterburnerHeat, SubStatType.Max);
            AddStatModifierToList(stats, StatType.AfterburnerEnergy, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.SpaceBrakeFriction, SubStatType.Max);
            AddStatModifierToList(stats, StatType.SpaceBrakeHeat, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            AddStatModifierToList(stats, StatType.Mass, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            #endregion
            #region stealth
            AddStatModifierToList(stats, StatType.StealthDetection, SubStatType.Max);
            AddStatModifierToList(stats, StatType.NumElements);
            #endregion


            // Low values are tinted orange and high values cyan.
            Color minColor = Color.Orange;
            Color maxColor = new Color(0, 255, 255, 255);

            // At 1, Math.Pow leaves the lerp unchanged; other values would curve the colour ramp.
            float exponent = 1;
            // Three columns of 50%, 10% and 40% hold the label, an empty spacer label and the
            // value.
            GridDefinition[] gridDefinition = new GridDefinition[]
                {
                    new GridDefinition(PartitionType.Column, .5f),
                    new GridDefinition(PartitionType.Column, .1f),
                    new GridDefinition(PartitionType.Column, .4f),
                    new GridDefinition(PartitionType.Row,       1f),
                };

            for (int i = 0; i < stats.Count; i++)
                if (stats[i].ModifiedStat == StatType.NumElements)
                    uiControls.Add(new UIGrid(1, 1, null));
                else
                {
                    UIGrid grid = new UIGrid(screen, gridDefinition);
                    // No current value and no plus sign, so the result is the short "[value unit]"
                    // form.
                    UILabel valueLabel = new UILabel(Text(stats[i].ModifiedStat, stats[i].SubType, stats[i].Amount, null, null, false), null)
                    {
                        Blend = BlendType.Additive,
                        Alignment = Alignment.Left
                    };
                    // The lerp is clamped to [0, 1] before shaping, so values outside the stat-bar
                    // range still get the end colours.
                    valueLabel.SetForegroundColor(Color.Lerp(minColor, maxColor, (float)Math.Pow(MathHelper.Clamp(EquipmentManager.GetStatBarLerp(this[stats[i].ModifiedStat], stats[i].SubType), 0, 1), exponent)));
                    grid.SetUIControls(new UIControl[] { new UILabel(StatModifier.GetLabel(stats[i].ModifiedStat, stats[i].SubType), null) { Alignment = Alignment.Right }, new UILabel("", null), valueLabel });
                    // Copied into locals so each tooltip lambda captures this row's stat; the
                    // for-loop variable i is shared across iterations and would hold its final
                    // value by the time the lambda runs.
                    StatType stat = stats[i].ModifiedStat;
                    SubStatType subStat = stats[i].SubType;
                    grid.OnInspectionLogic = () => CreateToolTip(screen, grid, stat, subStat);

                    uiControls.Add(grid);
                }

            //derived stats
            uiControls.Add(new UILabel(BlendType.Additive, UIThemes.Dialogue, "-=[Derived Statistics]=-", false, null));

            // Unlike the per-stat rows, these ratios are not clamped before the colour lerp.
            float topSpeedLerp = (GetTopSpeed() - MinTopSpeed ) / (MaxTopSpeed - MinTopSpeed);
            float accelLerp = (GetMaxAcceleration() - MinAcceleration) / (MaxAcceleration - MinAcceleration);
            float rotLerp = (GetMaxAngularVelocity() - MinRotationSpeed) / (MaxRotationSpeed - MinRotationSpeed);

            UIGrid grid1 = new UIGrid(screen, gridDefinition);
            grid1.SetUIControls(new UIControl[] { new UILabel("Top Speed", null) { Alignment = Alignment.Right }, new UILabel("", null), new UILabel(Text(StatType.Speed, SubStatType.Max, GetTopSpeed(), null, null, false), null) { Alignment = Alignment.Left } });
            grid1.Controls[0, 2].SetForegroundColor(Color.Lerp(minColor, maxColor, (float)Math.Pow(topSpeedLerp, exponent)));
            uiControls.Add(grid1);

            UIGrid grid2 = new UIGrid(screen, gridDefinition);
            // Per-tick acceleration times 60, rounded to hundredths.
            grid2.SetUIControls(new UIControl[] { new UILabel("Max Acceleration", null) { Alignment = Alignment.Right }, new UILabel("", null), new UILabel("[" + (GetMaxAcceleration() * 60).RoundToNearestMultipleOf(.01f) + " (m/s)/s]", null) { Alignment = Alignment.Left } });
            grid2.Controls[0, 2].SetForegroundColor(Color.Lerp(minColor, maxColor, (float)Math.Pow(accelLerp, exponent)));
            uiControls.Add(grid2);

            UIGrid grid3 = new UIGrid(screen, gridDefinition);
            // Radians per tick times 60, converted to degrees and rounded, e.g. .045 gives 2.7
            // rad/s, or about 155 deg/s.
            grid3.SetUIControls(new UIControl[] { new UILabel("Angular Velocity", null) { Alignment = Alignment.Right }, new UILabel("", null), new UILabel("["+ MathHelper.ToDegrees(GetMaxAngularVelocity() * 60).RoundToNearestMultipleOf(1) + " deg/s]", null) { Alignment = Alignment.Left } });
            grid3.Controls[0, 2].SetForegroundColor(Color.Lerp(minColor, maxColor, (float)Math.Pow(rotLerp, exponent)));
            uiControls.Add(grid3);

            #endregion
            return uiControls;
        }

        public static UIPopUpScreen CreateToolTip(UIGameScreen screen, UIControl creator, StatType type, SubStatType subType)
        {
            // The popup fills a centred region scaled from the safe area, and its body takes
            // default focus once the transition completes.
            UIPopUpScreen popUp = GameScreenManager.CreatePopUp(screen, new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, .03f, StatModifier.GetToolTip(type, subType), screen), 0, false, creator, UIManager.SafeArea.ScaleFromCenter(.5f, .444f));
            popUp.TransitionCompleteDefaultFocus = popUp.Body;
            return popUp;
        }

        /// <summary>
        /// Separator entries get an amount of 0, because NumElements has no Statistic to read.
        /// </summary>
        private void AddStatModifierToList(List<StatModifier> stats, StatType type, SubStatType subType = SubStatType.Max)
        {
            if (type != StatType.NumElements)
                stats.Add(new StatModifier(type, subType, this[type][subType]));
            else
                stats.Add(new StatModifier(type, 0));
        }
        #endregion

        /// <summary>
        /// Returns the same object the matching named field points at.
        /// </summary>
        public Statistic this[StatType type]
        {
            get
            {
                return Stats[(int)type];
            }
        }
    }
}
