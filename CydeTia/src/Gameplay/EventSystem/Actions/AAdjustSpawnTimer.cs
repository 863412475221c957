/*
 * Shifts the maximum spawn time of each listed faction's spawn timer by one fixed amount when the
 * action runs locally; Clone hands the same faction array to the copy.
 */
using CydeTia.Gameplay.Factions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class AAdjustSpawnTimer : EventAction
    {
        //  Public Members - - - - - - - - - - - -
        public float AdjustAmount;
        public FactionType[] Factions;

        //  Constructors - - - - - - - - - - - - - 
        public AAdjustSpawnTimer(float adjustAmount, params FactionType[] factions)
        {
            AdjustAmount = adjustAmount;
            Factions = factions;
        }

        public override void DoActionLocal()
        {
            for (int i = 0; i < Factions.Length; i++)
            {
                // Each faction is looked up in ClientManager.SpawnTimers by key; an empty Factions
                // array changes nothing.
                ClientManager.SpawnTimers[Factions[i]].AdjustMaxSpawnTime(AdjustAmount);
            }
        }

        public override EventAction Clone()
        {
            return new AAdjustSpawnTimer(AdjustAmount, Factions);
        }

        public override string ToString()
        {
            return "[AAdjustSpawnTimer] - AdjustAmount: " + AdjustAmount + ", Factions: " + Factions;
        }
    }
}
