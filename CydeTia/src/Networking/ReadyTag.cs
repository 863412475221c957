/*
 * Holds a network ability activation that arrived before its entity or ability existed locally. It
 * copies the activation's bytes out of the shared packet reader so they can be replayed later.
 * Update swaps that copy in as NetManager.Reader, triggers the activation with a latency that
 * includes the waiting time, and then restores the shared reader.
 */
using System;
using System.Linq;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;

namespace CydeTia.Networking
{
    public class ReadyTag
    {
        public bool ClientCreationRecieved;
        public ReadyTag() { }
    }

    public class PendingAbilityActivation
    {
        public ushort EntityUID;
        public ushort AbilityID;
        public PacketReader Reader;

        public float CreationTime;
        public float Latency;

        public PendingAbilityActivation(ushort entityUID, ushort abilityID, float latency, ushort packetSize)
        {
            EntityUID = entityUID;
            AbilityID = abilityID;
            CreationTime = ClientManager.TotalGameTimeSeconds;
            Latency = latency;
            Reader = new PacketReader(packetSize);

            // Consumes packetSize bytes from the shared reader, which moves the shared stream past
            // this activation's data; Position is reset afterwards so replay starts at the first
            // byte.
            for (int i = 0; i < packetSize; i++)
            {
                Reader.BaseStream.WriteByte((byte)NetManager.Reader.BaseStream.ReadByte());
            }

            Reader.Position = 0;
        }

        public bool Update()
        {
            if (ClientManager.EByID.ContainsKey(EntityUID) && ClientManager.EByID[EntityUID].Abilities.ContainsKey(AbilityID))
            {
                Entity e = ClientManager.EByID[EntityUID];

                PacketReader tempReader = NetManager.Reader;

                NetManager.Reader = Reader;

                // The latency passed on is the original latency plus the time spent waiting.
                e.ActivateNetworkedAbility(AbilityID, ClientManager.TotalGameTimeSeconds - CreationTime + Latency);

                // The byte minus 1 is computed as an int, so Math.Max keeps an empty payload at 0.
                e.Abilities[AbilityID].CurrentPayload = (byte)Math.Max(e.Abilities[AbilityID].CurrentPayload - 1, 0);


                NetManager.Reader = tempReader;

                return true;
            }
            else if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10)
                return true;
            else
                return false;
        }
    }
}
