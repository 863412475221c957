namespace CydeTia.Networking.Enums
{
    /// <summary>  Types of game situation setups.</summary>
    public enum ScenarioType : byte
    {
        ///<summary> Frontline battle.</summary>
        BaseBattle,
        ///<summary> Survival </summary>
        Survival,
        ///<summary> Free for all battle with no other objective. First to kill a cumulative amount of certain enemies.</summary>
        Deathmatch,
        ///<summary> Lobby Chat</summary>
        Lobby
    }
}
