/*
 * Holds the setup of a networked game: scenario, multiplayer mode, players per side, playable
 * factions, visibility, and state update rates for client and non-client entities. MaxPlayers is
 * recomputed on every read, so it follows later changes to PlayersPerSide or PlayableFactions.
 */
using CydeTia.Gameplay.Factions;
using CydeTia.Networking.Enums;

namespace CydeTia.Networking.Helpers
{
    public class NetGameData
    {
        private static readonly byte[] Def_MaxPlayersPerSide = new byte[] { 4 };
        /// <summary>
        /// These are the fallback factions used when the constructor receives none.
        /// </summary>
        private static readonly FactionType[] Def_PlayableFactions = new FactionType[] { FactionType.CIR, FactionType.Runners };
        private static readonly MultiplayerType[] Def_MPlayTypes = new MultiplayerType[] { MultiplayerType.Coop, MultiplayerType.Versus };

        public FactionType[] PlayableFactions;
        public ScenarioType Scenario;
        public byte PlayersPerSide;
        public MultiplayerType PlayType;
        public bool IsVisible;
        public float ClientUpdatesPerSecond; //State updates per second [heavy demand on server>client bandwidth (3-6 is typical)]
        public float NonClientUpdatesPerSecond; //State updates per second [much less command>server and server>client bandwidth required for non-players (15-30)]

        public byte MaxPlayers
        {
            get
            {
                // For example, 3 players per side and 2 factions give 6. The cast to byte keeps
                // only the low 8 bits, so 128 per side with 2 factions gives 0.
                return (byte)(this.PlayersPerSide * this.PlayableFactions.Length);
            }
        }

        public NetGameData(ScenarioType scenario, MultiplayerType playType, byte playersPerSide = 3, params FactionType[] playableFactions)
        {
            this.Scenario = scenario;
            this.PlayType = playType;

            this.PlayersPerSide = playersPerSide;

            // Calling with no factions gives an empty params array, which triggers the fallback.
            if (playableFactions.Length == 0)
            {
                // The shared static array is assigned directly, so each instance built this way
                // refers to the same array.
                playableFactions = NetGameData.Def_PlayableFactions;
            }
            this.PlayableFactions = playableFactions;

            this.IsVisible = true;
            // These defaults sit at the top of the typical ranges given in the field comments.
            this.ClientUpdatesPerSecond = 6;
            this.NonClientUpdatesPerSecond = 30;
        }
    }
}
