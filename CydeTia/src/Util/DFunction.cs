/*
 * Runs a callback once, either when a countdown runs out or when a custom condition returns true.
 * The caller calls Update every tick and discards the instance when it returns true.
 */
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay;

namespace CydeTia.Util
{
    public class DFunction
    {
        private float Delay;
        private VoidDelegate Function;
        private bool EGT;
        private BoolDelegate TriggerLogic;

        public DFunction(float delay, VoidDelegate function, bool EGT = false, BoolDelegate triggerLogic = null)
        {
            Delay = delay;
            Function = function;
            this.EGT = EGT;
            TriggerLogic = triggerLogic;
        }
        public bool Update()
        {
            bool trigger = false;
            // Delay is only used when there is no trigger condition, and a condition replaces the
            // countdown completely.
            if (TriggerLogic == null)
            {
                // EGT chooses which ClientManager time value is taken off the delay on each call.
                Delay -= EGT ? ClientManager.ElapsedGameTimeSeconds : ClientManager.GameTimeSeconds;
                trigger = Delay <= 0;
            }
            else
            {
                trigger = TriggerLogic();
            }
            
            

            if (trigger)
            {
                Function();
            }
            // Returning true is the only sign that Function ran, because the instance keeps no
            // record of it.
            return trigger;
        }
        
    }
}
