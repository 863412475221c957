/*
 * Trigger that completes when a player of the given faction joins. Initialize subscribes to
 * EventManager.OnPlayerJoin, the handler sets Progress to 1 when the joining entity's faction type
 * matches, and Dispose unsubscribes.
 */
using CydeTia.Gameplay.Factions;

namespace CydeTia.Gameplay.EventSystem.Triggers {
    public class TPlayerJoin : EventTrigger {
        public FactionType Faction;
        public TPlayerJoin(FactionType faction) { 
            Faction = faction;
        }

        public override void Initialize() {
            base.Initialize();
            EventManager.OnPlayerJoin += OnPlayerJoin;
        }

        public override void Dispose() {
            base.Dispose();
            EventManager.OnPlayerJoin -= OnPlayerJoin;
        }

        private void OnPlayerJoin(ushort uid) {
            if (ClientManager.EByID[uid].Faction.Type == Faction) Progress = 1;
        }

        public override EventTrigger Clone() {
            return new TPlayerJoin(Faction);
        }

        public override string ToString() {
            return "[TPlayerJoin] - Faction: " + Faction;
        }
    }
}
