/*
 * An event trigger that completes when a player of the given faction leaves. It subscribes to
 * EventManager.OnPlayerLeft in Initialize and unsubscribes in Dispose, so the two calls must be
 * paired.
 */
using System;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TPlayerLeft : EventTrigger
    {
        public FactionType Faction;

        public TPlayerLeft(FactionType faction)
        {
            Faction = faction;
        }

        #region Main Methods

        public override void Initialize()
        {
            base.Initialize();

            EventManager.OnPlayerLeft += OnPlayerLeft;
        }

        public override void Dispose()
        {
            base.Dispose();

            EventManager.OnPlayerLeft -= OnPlayerLeft;
        }

        private void OnPlayerLeft(
            ushort uid)
        {
            // The leaving UID must still be present in ClientManager.EByID here. Progress is only
            // ever set to 1, never cleared.
            if (ClientManager.EByID[uid].Faction.Type == Faction)
                Progress = 1;
        }

        #endregion

        public override EventTrigger Clone()
        {
            return new TPlayerLeft(Faction);
        }

        public override string ToString()
        {
            return "[TPlayerLeft] - Faction: " + Faction;
        }
    }
}
