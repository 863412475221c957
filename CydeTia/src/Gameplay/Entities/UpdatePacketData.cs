using System;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;
namespace CydeTia.Gameplay.Entities
{
  public struct UpdatePacketData
  {
    /// <summary>
    /// After a change is detected, packets keep being sent for this many further calls so a lost
    /// packet is covered.
    /// </summary>
    private const byte MaxRedundancy = 10;

    /// <summary>
    /// This is checked by clients. If a client has an entity that has
    /// this synchRequested as true, they should immediately send
    /// a packet.
    /// </summary>
    public bool SynchRequested;

    // Checks for when we should send a packet.
    private static float PositionThreshold = (float)Math.Sqrt(0.2);
    private static float RotationThreshold = MathUtil.OneDegree;
    private static float StatRatioThreshold = 0.05f;
    /// <summary>
    /// Should be called very frequently.
    /// </summary>
    public bool ShouldSendPacket(Entity e)
    {
      // A pending synch request forces a send and is consumed here, so it triggers at most one
      // send.
      bool shouldSendPacket = SynchRequested;
      SynchRequested = false;

      /* If the entity is detached (not a child or bone), then check for position, if it's attached, we don't
       * need to do this because the position would be attached to whatever it's attached to. */
      if (!e.IsAttached)
        shouldSendPacket |= (e.Position2D - Position).LengthSquared() > PositionThreshold;
      if (e.ShouldWriteRotation())
        shouldSendPacket |= Math.Abs(e.SimulationState.Rotation - Rotation) > RotationThreshold;

      // Each stat change is measured as a fraction of its absolute max; e.g. max 200, last sent
      // 100, now 111: 11/200 = 0.055 > 0.05, so a packet is sent.
      shouldSendPacket |= Math.Abs((e.Statistics.Shield.Current - Shield) * e.Statistics.Shield.AbsoluteMaxReciprocal) > StatRatioThreshold;
      shouldSendPacket |= Math.Abs((e.Statistics.Hull.Current - Hull) * e.Statistics.Hull.AbsoluteMaxReciprocal) > StatRatioThreshold;
      shouldSendPacket |= Math.Abs((e.Statistics.Heat.Current - Heat) * e.Statistics.Heat.AbsoluteMaxReciprocal) > StatRatioThreshold;
      shouldSendPacket |= Math.Abs((e.Statistics.Energy.Current - Energy) * e.Statistics.Energy.AbsoluteMaxReciprocal) > StatRatioThreshold;

      if (shouldSendPacket)
      {
        // Baselines update only on a send, so slow drift accumulates until it crosses a threshold.
        Position = e.Position2D;
        Rotation = e.SimulationState.Rotation;
        Shield = e.Statistics.Shield.Current;
        Hull = e.Statistics.Hull.Current;
        Heat = e.Statistics.Heat.Current;
        Energy = e.Statistics.Energy.Current;
        Redundancy = MaxRedundancy;
      }
      // Decrease redundancy if it still exists.
      else if (Redundancy > 0)
      {
        Redundancy--;
      }
      // With Redundancy at 10, nine more calls return true after the triggering one, then sends
      // stop until a new change.
      return shouldSendPacket || Redundancy > 0;
    }

    public void SendSynchRequest(Entity e)
    {
      /* Only entities that are not local request a synch, at most once per game time value. */
      if (e.IsLocal != 1 && ClientManager.TotalGameTimeSeconds != TimeOfLastSynchRequest)
      {
        // Set this to prevent repeated requests at the same game time
        TimeOfLastSynchRequest = ClientManager.TotalGameTimeSeconds;
        NetManager.Writer.Write((byte)PacketType.SynchReq);
        NetManager.Writer.Write(e.UID);
      }
    }

    /// <summary>
    /// The last time (match time) this entity sent a synch
    /// request.
    /// </summary>
    private float TimeOfLastSynchRequest;
    private Vector2 Position;
    private float Rotation, Shield, Hull, Heat, Energy;
    private byte Redundancy;
  }
}
