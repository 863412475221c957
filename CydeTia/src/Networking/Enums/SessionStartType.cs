namespace CydeTia.Networking.Enums
{
    /// <summary>   Start method of a new session.  </summary>
    public enum SessionStartType : byte
    {
        ///<summary>   Join a specific name.  </summary>
        Join, 
        ///<summary>   Join any open session.  </summary>
        JoinRandom, 
        ///<summary> Create a session with a specific name.  </summary>
        Create, 
        ///<summary> Rejoin a session.  </summary>
        Rejoin
    }
}
