/*
 * An event action that, for each resolved target, either sets hostility to a random value between
 * the minimum and maximum or adds such a value to the current one. Each target gets its own random
 * draw from the mission's random source.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
	public class AHostilityAdjust : TargetableAction
	{
        public float HostilityAdjustMin;
        public float HostilityAdjustMax;
	    public bool SetHostility;

        public AHostilityAdjust(ETargets targets, float hostilityAdjustMin, float hostilityAdjustMax, bool setHostility = true)
		{
            Targets = targets;
		    HostilityAdjustMin = hostilityAdjustMin;
            HostilityAdjustMax = hostilityAdjustMax;
		    SetHostility = setHostility;
		}
		
		public override void DoActionLocal()
		{
            // Refreshes TargetUIDs before the loop.
            Targets.GetTargets();
		    for (int i = 0; i < Targets.TargetUIDs.Count;i++)
            {
                if (SetHostility)
                {
                    // Example: minimum 0.2, maximum 0.6 and a draw of 0.5 set hostility to 0.4.
                    ClientManager.EByID[Targets.TargetUIDs[i]].Hostility = MathHelper.Lerp(HostilityAdjustMin, HostilityAdjustMax,
                        (float)MissionManager.Rand.NextDouble());
                }
                else
                {
                    // In additive mode a negative range lowers hostility instead.
                    ClientManager.EByID[Targets.TargetUIDs[i]].Hostility += MathHelper.Lerp(HostilityAdjustMin, HostilityAdjustMax,
                        (float)MissionManager.Rand.NextDouble());
                }
            }
		}
		
		public override EventAction Clone()
		{
            // The clone shares the same ETargets instance.
            return new AHostilityAdjust(Targets, HostilityAdjustMin, HostilityAdjustMax, SetHostility);
		}

	    public override string ToString()
	    {
	        return "[AHostilityAdjust] - HostilityAdjustMin: " + HostilityAdjustMin + ", HostilityAdjustMax: " + HostilityAdjustMax + ", SetHostility: " +
	               SetHostility + ", Targets: " + ETargets.ToString(Targets);
	    }
	}
}
