namespace CydeTia.Networking.Enums
{
    /// <summary>  Types of network sessions.  </summary>
    public enum SessionType : byte
    {
        ///<summary>   LAN Games.  </summary>
        LAN = 1,
        ///<summary> Internet games.  </summary>
        Online
    }
}
