// Stands in for the Photon client's EventData, OperationResponse and StatusCode and the
// LoadBalancing EventCode and OperationCode. The stand-in client receives nothing, so none of
// these ever arrives; the code numbers are the stand-in's own.

using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// An event sent by the server or another player
    /// </summary>
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte key]
        {
            get { return Parameters[key]; }
        }
    }

    /// <summary>
    /// The server's answer to an operation; a ReturnCode other than 0 is an error
    /// </summary>
    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
    }

    public enum StatusCode
    {
        TimeoutDisconnect,
        DisconnectByServer,
        DisconnectByServerUserLimit,
        DisconnectByServerLogic
    }
}

namespace ExitGames.Client.Photon.LoadBalancing
{
    public static class EventCode
    {
        public const byte GameList = 1;
        public const byte GameListUpdate = 2;
        public const byte Join = 3;
        public const byte Leave = 4;
    }

    public static class OperationCode
    {
        public const byte Authenticate = 1;
        public const byte JoinGame = 2;
        public const byte JoinRandomGame = 3;
        public const byte CreateGame = 4;
    }
}
