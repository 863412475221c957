using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// Sets the faction spawn timer to whatever's given in the argument.
    /// The trigger should treat the actions like an OR and thus only have one active at a time
    /// </summary>
    public class ASetSpawnTimer : EventAction
    {
        public SpawnTimer SpawnTimer;

        public ASetSpawnTimer(SpawnTimer spawnTimer)
        {
            SpawnTimer = spawnTimer;
        }

        public override void DoActionLocal()
        {
            // A clone is installed so the stored template timer is never mutated or disposed.
            SpawnTimer st = SpawnTimer.Clone();
            st.Initialize();

            // Any previous timer for this faction is disposed before being replaced, so only one
            // runs per faction.
            if (ClientManager.SpawnTimers[st.Faction] != null)
            {
                ClientManager.SpawnTimers[st.Faction].Dispose();
            }
            ClientManager.SpawnTimers[st.Faction] = st;
        }

        public override EventAction Clone()
        {
            return new ASetSpawnTimer(SpawnTimer);
        }

        public override void FinishedOnJoinLogic()
        {
            base.FinishedOnJoinLogic();
            // Re-applied on join, so a late client ends up with the current timer.
            DoActionLocal();
        }

        public override string ToString()
        {
            return "[ASetSpawnTimer] - SpawnTimer: " + SpawnTimer.ToString();
        }
    }
}
