#region using


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using CydeTia.Graphics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.GUI;

#endregion

namespace CydeTia.Networking
{
  #region PendingUpdate

  //A PendingUpdate is used to store an update until we can use it.  Typically, to do delta-compression, we need a prior
  //update before we can work on a new update, so we read the stream immediately and save it temporarily.  Then when the time is right we
  //actually decompress the update.
  public class PendingUpdate
  {
    #region Variables

    public ushort OwnerUID;
    public ushort ID;
    public PacketReader Reader;
    public float CreationTime;
    public float Latency;

    #endregion

    #region Constructors

    ///<summary>
    ///Standard Constructor.
    ///</summary>
    ///<param name="ownerUID">The UID (user identification number) of the owner of this Entity.</param>
    ///<param name="id">The ID (identification number) of this PendingUpdate.</param>
    ///<param name="readLength">The Length of the Read buffer that will be used.</param>
    ///<param name="latency">The latency of this PendingUpdate (amount of time it took to get to me from the client that sent it).</param>
    public PendingUpdate(ushort ownerUID, ushort id, ushort readLength, float latency)
    {
      OwnerUID = ownerUID;
      ID = id;

      // Copies exactly readLength bytes out of the shared NetManager.Reader now, so that stream
      // can move on to the next message while this update waits for its predecessor.
      Reader = new PacketReader(readLength);
      for(int i = 0; i < readLength; ++i)
      {
        Reader.BaseStream.WriteByte((byte)NetManager.Reader.BaseStream.ReadByte());
      }
      // Rewinds so later delta decoding reads the copied bytes from the start.
      Reader.Position = 0;

      // Stamped with game time on arrival.
      CreationTime = ClientManager.TotalGameTimeSeconds;
      Latency = latency;
    }

    #endregion
  }
  #endregion
  #region PendingEntityRemoval
  public struct PendingEntityRemoval
  {
    public ushort UID;
    public float  CreationTime;

    public PendingEntityRemoval(ushort uid)
    {
      UID = uid;
      CreationTime = ClientManager.TotalGameTimeSeconds;
    }

    /// <summary>
    /// Returns true when this removal can be dropped from the queue: either the entity was removed,
    /// or ten seconds passed without it appearing. False means retry next call.
    /// </summary>
    public bool Update()
    {
      if(ClientManager.EByID.ContainsKey(UID))
      {
        ClientManager.RemoveEntity(UID, true);
        return(true);
      }
      else if(ClientManager.TotalGameTimeSeconds - CreationTime >= 10)
      {//we've waited a long time and the entity is apparently already gone, so we can just forget this.
        return(true);
      }
      return(false);
    }
  }
  #endregion
}
