/*
 * Counts down to periodic spawn pulses for one faction. Update subtracts the elapsed game time
 * unless the mission is complete. When the remaining time reaches zero it fires one pulse and adds
 * the period back. A pulse happens only on the host and only when a handler is attached: it
 * invokes the handler, then writes a network record made of a type byte, the faction and SpawnUID.
 * WriteCreationPacket and ReadCreationPacket must stay in the same field order.
 */
using System.IO;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Util;
namespace CydeTia.Gameplay.EventSystem
{
	public class SpawnTimer
	{
		public FactionType Faction;

		protected float _MaxSpawnTime;

		public float TimeTillNextSpawn;

		public ushort SpawnUID;

		public float MaxSpawnTime => _MaxSpawnTime;

		public SpawnTimer(FactionType faction, float maxSpawnTime)
		{
			Faction = faction;
			_MaxSpawnTime = maxSpawnTime;
			TimeTillNextSpawn = maxSpawnTime;
			SpawnUID = 0;
		}

		public SpawnTimer(FactionType faction, float maxSpawnTime, float timeTillNextSpawn)
		{
			Faction = faction;
			_MaxSpawnTime = maxSpawnTime;
			TimeTillNextSpawn = timeTillNextSpawn;
			SpawnUID = 0;
		}

		public virtual void Initialize()
		{
		}

		public virtual void Dispose()
		{
		}

		public virtual void Update()
		{
			if (!EventManager.MissionComplete)
			{
				TimeTillNextSpawn -= ClientManager.ElapsedGameTimeSeconds;
			}
			// This check runs even when the mission is complete, so a timer already at or below
			// zero still fires once more and then stays positive.
			if (TimeTillNextSpawn <= 0f)
			{
				DoSpawnPulse();
				// Adding the period back keeps any overshoot: with a period of 5, a remaining time
				// of -0.1 becomes 4.9. With a period of 0 the time never rises above zero, so a
				// pulse fires on every Update.
				TimeTillNextSpawn += _MaxSpawnTime;
			}
		}

		protected void DoSpawnPulse()
		{
			if (ClientManager.IsHost && EventManager.OnSpawnPulse != null)
			{
				EventManager.OnSpawnPulse(Faction, SpawnUID);
				WriteSpawnPulse();
			}
		}

		public void WriteSpawnPulse()
		{
			if (NetManager.ShouldWritePackets == 1)
			{
				NetManager.Writer.Write((byte)22);
				NetManager.Writer.Write((byte)Faction);
				NetManager.Writer.Write(SpawnUID);
			}
		}

		public virtual void WriteCreationPacket(BinaryWriter writer)
		{
			writer.Write(MaxSpawnTime);
			// The remaining time is sent at half precision, so the reader gets a rounded value.
			NetManager.WriteAsHalfSingle(TimeTillNextSpawn, writer);
		}

		public virtual void ReadCreationPacket(BinaryReader reader)
		{
			_MaxSpawnTime = reader.ReadSingle();
			TimeTillNextSpawn = reader.ReadHalfSingle();
		}

		public void SetMaxSpawnTime(float maxSpawnTime)
		{
			_MaxSpawnTime = maxSpawnTime;
		}

		public void AdjustMaxSpawnTime(float maxDelta)
		{
			_MaxSpawnTime += maxDelta;
			// The period is clamped at zero. For example, 3 adjusted by -5 becomes 0.
			_MaxSpawnTime = System.Math.Max(0f, _MaxSpawnTime);
		}

		public virtual float GetSpawnTimeForEntity(Entity entity)
		{
			// The base timer ignores the entity and returns the single shared countdown.
			return TimeTillNextSpawn;
		}

		public virtual void SetTimeTillNextSpawnForEntity(float timeTillNextSpawn, ushort uid)
		{
			TimeTillNextSpawn = timeTillNextSpawn;
		}

		public override string ToString()
		{
			return "Faction: " + Faction + ", MaxSpawnTime: " + MaxSpawnTime + "TimeTillNextSpawn: " + TimeTillNextSpawn;
		}

		public virtual SpawnTimer Clone()
		{
			// The copy gets SpawnUID 0 from the constructor rather than this timer's SpawnUID.
			return new SpawnTimer(Faction, _MaxSpawnTime, TimeTillNextSpawn);
		}
	}
}
