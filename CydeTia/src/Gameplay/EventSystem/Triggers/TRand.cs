/*
 * A trigger that re-rolls a random chance on each Update, setting Progress to 1 on success and 0
 * otherwise before the base update runs.
 */
using System;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TRand : EventTrigger
    {
        public FloatDelegate Chance;

        public TRand(float chance)
        {
            // A fixed chance is wrapped in a lambda so that both constructors share one delegate
            // path.
            Chance = () => chance;
        }

        public TRand(FloatDelegate chance)
        {
            Chance = chance;
        }

        #region Main Methods

        public override bool Update()
        {
            // NextDouble falls in [0, 1), so a chance of 0.25 succeeds about one Update in four. A
            // chance of 0 never succeeds.
            if (ClientManager.Rand.NextDouble() < Chance() )
                Progress = 1;
            else
                Progress = 0;

            return base.Update();
        }

        #endregion

        public override EventTrigger Clone()
        {
            return new TRand(Chance);
        }

        public override string ToString()
        {
            return "[TRand]";
        }
    }
}
