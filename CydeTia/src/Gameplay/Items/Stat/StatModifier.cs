/*
 * Describes one change to a ship stat (which stat, which sub-stat, how much) and applies or
 * reverts it on a Statistic. It also holds static lookup tables that turn stat and sub-stat pairs
 * into display labels and tooltips. Apply and Undo find their target through Statistics.Stats
 * indexed by the StatType value, then switch on SubType; Undo mirrors Apply with subtraction.
 * GetLabel and GetToolTip read the same dictionaries, and both omit the sub-stat part for the Max
 * sub-stat of stats not flagged in StatShowCapicity. The dictionaries are public, static and
 * mutable, shared by every caller.
 */
namespace CydeTia.Gameplay.Items.Stat
{
    using System.Collections.Generic;

    /// <summary>
    /// A value type, so each copy carries its own Amount; reverting a change means calling Undo
    /// with the same stat, sub-stat and Amount that were given to Apply.
    /// </summary>
    public struct StatModifier
    {
        #region Public Fields

        /// <summary>
        /// Added on Apply and subtracted on Undo; for the multiplier sub-stats it is an additive
        /// change to the multiplier, not a factor applied to it.
        /// </summary>
        public float Amount;
        /// <summary>
        /// Its integer value is used directly as an index into Statistics.Stats, so the enum order
        /// must match that array's layout.
        /// </summary>
        public StatType ModifiedStat;
        /// <summary>
        /// Chooses which field of the Statistic Apply and Undo touch; a value with no case in their
        /// switches makes both do nothing.
        /// </summary>
        public SubStatType SubType;

        #endregion Public Fields

        #region Public Constructors

        /// <summary>
        /// Constructs a StatModifier. The SubStatType is treaded as SubStatType.Max.
        /// </summary>
        /// <param name="modifiedStat">The stat that this modifier modifies.</param>
        /// <param name="amount">The amount this stat modifier modifies to.</param>
        public StatModifier(StatType modifiedStat, float amount)
        {
            this.ModifiedStat = modifiedStat;
            this.SubType = SubStatType.Max;
            this.Amount = amount;
        }

        /// <summary>
        /// Constructs a StatModifier.
        /// </summary>
        /// <param name="modifiedStat">The stat that this modifier modifies.</param>
        /// <param name="subType">The sub-stat that this modifier modifies.</param>
        /// <param name="amount">The amount this stat modifier modifies to.</param>
        public StatModifier(StatType modifiedStat, SubStatType subType, float amount)
        {
            this.ModifiedStat = modifiedStat;
            this.SubType = subType;
            this.Amount = amount;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Starts from the stat label and appends a space and the sub-stat label, unless the
        /// sub-stat is Max on a stat whose StatShowCapicity entry is false. Example: (Hull, Max)
        /// gives "Hull Capacity" because Hull is flagged, (Speed, Max) gives just "Cruise Speed",
        /// and (Speed, Regen) gives "Cruise Speed Regen". A stat or sub-stat missing from the
        /// tables makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static string GetLabel(StatType stat, SubStatType subStat)
        {
            string ret = StatLabels[stat];

            if (subStat == SubStatType.Max && !StatShowCapicity[stat])
                return ret;

            ret += " " + SubStatLabels[subStat];

            return ret;
        }

        /// <summary>
        /// Builds "|"-separated text: the bracketed stat label, its tooltip and "||", then, under
        /// the same Max rule as GetLabel, the bracketed sub-stat label and its tooltip. Example:
        /// (Speed, Max) stops after "[Cruise Speed]|Determines top speed...||", so in that case the
        /// result ends with the double separator.
        /// </summary>
        public static string GetToolTip(StatType stat, SubStatType subStat)
        {
            string ret = "[" + StatLabels[stat] + "]|";
            ret += StatTooltips[stat] + "||";

            if (subStat == SubStatType.Max && !StatShowCapicity[stat])
                return ret;

            ret += "[" + SubStatLabels[subStat] + "]|";

            ret += SubStatTooltips[subStat];
            return ret;
        }

        /// <summary>
        /// Resolves the Statistic by casting ModifiedStat to an index into Stats, then hands it to
        /// the Statistic overload.
        /// </summary>
        public void Apply(Statistics stats)
        {
            this.Apply(stats.Stats[(int)this.ModifiedStat]);
        }

        /// <summary>
        /// Max, MaxMultiplier, OverMax and Min are recomputed from the underscore-prefixed base
        /// value plus Amount, so their result depends on that base rather than on the current
        /// value. The regen sub-stats are instead incremented from their current values. Example:
        /// with _BaseMax 100 and Amount 25, Max becomes 125.
        /// </summary>
        public void Apply(Statistic stat)
        {
            switch (this.SubType)
            {
                case SubStatType.Max:
                    stat.Max = stat._BaseMax + this.Amount;
                    break;

                case SubStatType.MaxMultiplier:
                    stat.MaxMultiplier = stat._MaxMultiplier + this.Amount;
                    break;

                case SubStatType.OverMax:
                    stat.OverMax = stat._OverMax + this.Amount;
                    break;

                case SubStatType.Min:
                    stat.Min = stat._BaseMin + this.Amount;
                    break;

                case SubStatType.Regen:
                    stat.Regen = stat.Regen + this.Amount;
                    break;

                case SubStatType.RegenMultiplier:
                    stat.RegenMultiplier += this.Amount;
                    break;

                case SubStatType.AbsoluteRegen:
                    stat.AbsoluteRegen += this.Amount;
                    break;

                case SubStatType.AbsoluteRegenMultiplier:
                    stat.AbsoluteRegenMultiplier += this.Amount;
                    break;
            }
        }

        /// <summary>
        /// Mirrors Apply by subtracting Amount: base-derived sub-stats are set from their base
        /// minus Amount, and regen sub-stats are decremented from their current value. Unlike Apply
        /// it has only the Statistics overload and looks the Statistic up itself by the same index.
        /// </summary>
        public void Undo(Statistics stats)
        {
            Statistic s = stats.Stats[(int)this.ModifiedStat];

            switch (this.SubType)
            {
                case SubStatType.Max:
                    s.Max = s._BaseMax - this.Amount;
                    break;

                case SubStatType.MaxMultiplier:
                    s.MaxMultiplier = s._MaxMultiplier - this.Amount;
                    break;

                case SubStatType.OverMax:
                    s.OverMax = s._OverMax - this.Amount;
                    break;

                case SubStatType.Min:
                    s.Min = s._BaseMin - this.Amount;
                    break;

                case SubStatType.Regen:
                    s.Regen = s.Regen - this.Amount;
                    break;

                case SubStatType.RegenMultiplier:
                    s.RegenMultiplier -= this.Amount;
                    break;

                case SubStatType.AbsoluteRegen:
                    s.AbsoluteRegen -= this.Amount;
                    break;

                case SubStatType.AbsoluteRegenMultiplier:
                    s.AbsoluteRegenMultiplier -= this.Amount;
                    break;
            }
        }

        /// <summary>
        /// Example: a Hull modifier on Max of 50 formats as "Hull : Max : 50"; Amount goes through
        /// float formatting in the current culture.
        /// </summary>
        public override string ToString()
        {
            return this.ModifiedStat.ToString() + " : " + this.SubType.ToString() + " : " + this.Amount;
        }

        #endregion Public Methods

        #region Public Fields

        /// <summary>
        /// Display name per stat. GetLabel and GetToolTip index it directly, so every StatType they
        /// are called with needs an entry here.
        /// </summary>
        public static Dictionary<StatType, string> StatLabels = new Dictionary<StatType, string>()
        {
            {StatType.AfterburnerEnergy, "Afterburner Drain"},
            {StatType.AfterburnerHeat, "Afterburner Heat"},
            {StatType.AfterburnerThrust, "Afterburner Thrust"},
            {StatType.CooldownMultiplier, "Quickness"},
            {StatType.DamageDealtMultiplier, "Damage Amplification"},
            {StatType.DamageRecievedMultiplier, "Damage Mitigation"},
            {StatType.Energy, "Energy"},
            {StatType.EngineEnergy, "Engine Drain"},
            {StatType.EngineHeat, "Engine Heat"},
            {StatType.EngineThrust, "Engine Thrust"},
            {StatType.Heat, "Heat"},
            {StatType.Hull, "Hull"},
            {StatType.Manueverability, "Manueverability"},
            {StatType.Mass, "Mass"},
            {StatType.OverheatDuration, "Overheat Duration"},
            {StatType.OverloadDuration, "Overload Duration"},
            {StatType.OverloadHullDamage, "Overload Damage"},
            {StatType.ReloadTime, "Reload Time"},
            {StatType.RotationSpeed, "Rotational Thrust"},
            {StatType.Shield, "Shield"},
            {StatType.ShieldAbsorb, "Shield Mitigation"},
            {StatType.SpaceBrakeFriction, "Inertial Dampening"},
            {StatType.SpaceBrakeHeat, "Dampener Heat"},
            {StatType.Speed, "Cruise Speed"},
            {StatType.Stealth, "Stealth"},
            {StatType.StealthDetection, "Stealth Scanning"}
        };

        /// <summary>
        /// Long description per stat, which GetToolTip places after the bracketed label.
        /// </summary>
        public static Dictionary<StatType, string> StatTooltips = new Dictionary<StatType, string>()
        {
            {StatType.AfterburnerEnergy, "Determines how much energy is consumed while afterburners are active."},
            {StatType.AfterburnerHeat, "Determines how much heat is generated while afterburners are active."},
            {StatType.AfterburnerThrust, "Amount of thrust generated by afterburners, resulting acceleration is subject to ship's mass."},
            {StatType.CooldownMultiplier, "Effects amount of time abilities are on cooldown."},
            {StatType.DamageDealtMultiplier, "Increases all damage dealt."},
            {StatType.DamageRecievedMultiplier, "Reduces all damage recieved."},
            {StatType.Energy, "Energy is required to run engines and afterburners, as well as in the activation of many abilities. When energy levels reach their critical limit, a ship becomes overloaded, damaging hulls and disabling systems for a short period."},
            {StatType.EngineEnergy, "Determines how much energy is consumed while engines are active."},
            {StatType.EngineHeat, "Determines how much heat is generated while engines are active."},
            {StatType.EngineThrust, "Amount of thrust generated by engines, resulting acceleration is subject to ship's mass."},
            {StatType.Heat, "Heat is generated by running engines and afterburners, as well as in the activation of many abilities. When heat levels reach their critical limit, a ship must activate their emergency cooling system, forcing them to a complete stop and disabling systems for a short period."},
            {StatType.Hull, "The amount of damage your hull can take before being destroyed."},
            {StatType.Manueverability, "Multiplies angular thrust."},
            {StatType.Mass, "Lessens the resulting acceleration of forces applied to a ship. This includes engine and afterburner thrust, as well as any external forces."},
            {StatType.OverheatDuration, "Determines how quickly a ship comes out of an overheated state."},
            {StatType.OverloadDuration, "Determines how quickly a ship comes out of an overloaded state."},
            {StatType.OverloadHullDamage, "Percent of hulls lost when overloaded."},
            {StatType.ReloadTime, "Time it takes the Reload ability to complete."},
            {StatType.RotationSpeed, "Amount of rotational thrust generated by engines, resulting rotational acceleration is subject to ship's manueverability."},
            {StatType.Shield, "The first line of defense a ship has against damage."},
            {StatType.ShieldAbsorb, "Percentage of damage that is absorbed by shields."},
            {StatType.SpaceBrakeFriction, "Determines how quickly a ship comes to a stop when interial dampener is activated, subject to ship's mass."},
            {StatType.SpaceBrakeHeat, "Determines how much heat is generated while intertial dampeners are active."},
            {StatType.Speed, "Determines top speed of a ship with no forces acting upon it."},
            {StatType.Stealth, "Effects visibility of a ship, high enough stealth levels make a ship untargetable. Stealth levels are relative per observer and are effected by the following factors: current heat levels, proximity and orientation to observer, and activation of abilities."},
            {StatType.StealthDetection, "Determines how quickly a ship can spot a stealthed ship."}
        };

        /// <summary>
        /// True only for Energy, Heat, Hull and Shield. For these, the Max sub-stat is shown as
        /// "Capacity" in labels and tooltips; for every other stat, a Max modifier appears under
        /// the bare stat name.
        /// </summary>
        public static Dictionary<StatType, bool> StatShowCapicity = new Dictionary<StatType, bool>()
        {
            {StatType.AfterburnerEnergy, false},
            {StatType.AfterburnerHeat, false},
            {StatType.AfterburnerThrust, false},
            {StatType.CooldownMultiplier, false},
            {StatType.DamageDealtMultiplier, false},
            {StatType.DamageRecievedMultiplier, false},
            {StatType.Energy, true},
            {StatType.EngineEnergy, false},
            {StatType.EngineHeat, false},
            {StatType.EngineThrust, false},
            {StatType.Heat, true},
            {StatType.Hull, true},
            {StatType.Manueverability, false},
            {StatType.Mass, false},
            {StatType.OverheatDuration, false},
            {StatType.OverloadDuration, false},
            {StatType.OverloadHullDamage, false},
            {StatType.ReloadTime, false},
            {StatType.RotationSpeed, false},
            {StatType.Shield, true},
            {StatType.ShieldAbsorb, false},
            {StatType.SpaceBrakeFriction, false},
            {StatType.SpaceBrakeHeat, false},
            {StatType.Speed, false},
            {StatType.Stealth, false},
            {StatType.StealthDetection, false}
        };

        /// <summary>
        /// Suffix that GetLabel appends after a space; it covers all eight sub-stats that Apply and
        /// Undo handle.
        /// </summary>
        public static Dictionary<SubStatType, string> SubStatLabels = new Dictionary<SubStatType, string>()
        {
            {SubStatType.AbsoluteRegen, "Delta"},
            {SubStatType.Max, "Capacity"},
            {SubStatType.OverMax, "Overcapacity"},
            {SubStatType.Regen, "Regen"},
            {SubStatType.Min, "Minimum"},
            {SubStatType.MaxMultiplier, "Capacity Multiplier"},
            {SubStatType.RegenMultiplier, "Regen Multiplier"},
            {SubStatType.AbsoluteRegenMultiplier, "Delta Multiplier"}
        };

        /// <summary>
        /// Second section of GetToolTip, skipped under the same Max rule as the label.
        /// </summary>
        public static Dictionary<SubStatType, string> SubStatTooltips = new Dictionary<SubStatType, string>()
        {
            {SubStatType.AbsoluteRegen, "The rate of change of a stat."},
            {SubStatType.Max, "The normal limit of a stat."},
            {SubStatType.OverMax, "The amount a stat can go beyond its normal limit safely."},
            {SubStatType.Regen, "Regeneration"},
            {SubStatType.Min, "The lower limit of a stat."},
            {SubStatType.MaxMultiplier, "Multiplies the normal limit of a stat."},
            {SubStatType.RegenMultiplier, "Multiplies the regeneration of a stat."},
            {SubStatType.AbsoluteRegenMultiplier, "Multiplies the rate of change of a stat."}
        };

        #endregion Public Fields
    }
}
