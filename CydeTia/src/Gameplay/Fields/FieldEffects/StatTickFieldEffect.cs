namespace CydeTia.Gameplay.Fields.FieldEffects
{
    using System;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Items;
    using CydeTia.Util;

    /// <summary>
    /// Used by ammunition to either heal or damage stats.
    /// </summary>
    public class StatTickFieldEffect : FieldEffect
    {
        /// <summary>
        /// The stat effected by this field effect.
        /// </summary>
        public StatType EffectedStat;
        /// <summary>
        /// The amount to increment the stat by.
        /// </summary>
        public float TickAmount;
        /// <summary>
        /// If false, ticking overloading entities with health will deactivate overload.
        /// </summary>
        public bool PreventsCriticalStates;
        /// <summary>
        /// The entity UID of the ower of the field effect.
        /// </summary>
        public ushort OwnerUID;

        /// <summary>
        /// The base is given 0 for the third and fifth arguments.
        /// </summary>
        public StatTickFieldEffect(StatType effectedType, float tickAmount, float tickInterval, int effectsEnemyEntities, int effectsFriendlyEntities, ushort ownerUID=0, bool preventsCriticalStates=true)
            : base(tickInterval, effectsEnemyEntities, 0, effectsFriendlyEntities, 0)
        {
            EffectedStat = effectedType;
            TickAmount = tickAmount;
            OwnerUID = ownerUID;
            PreventsCriticalStates = preventsCriticalStates;
            // Intervals are floored at one 60th of a second, so one tick per frame at 60 fps at
            // the most.
            TickInterval = Math.Max(TickInterval, 1 / 60f);
        }

        public override void DoEntityEffect(Entity entity, ref Circle circle)
        {
            if (circle.Intersected == 1)
                entity.EffectStatistic(EffectedStat, TickAmount, OwnerUID == 0 ? entity.UID : OwnerUID, PreventsCriticalStates);
        }
    }
}
