/*
 * Keeps a separate respawn countdown for each entity of one faction, keyed by entity UID.
 * Initialize seeds timers from the faction's current entities and subscribes to add, remove,
 * faction-switch and entity-switch events, so the dictionary follows faction membership. Dispose
 * unsubscribes those same handlers. Update counts down only for entities whose Live is zero and
 * that are not pending removal. When a countdown reaches zero, Update sets SpawnUID, fires a spawn
 * pulse and resets that countdown to the maximum. Creation packets carry the maximum time and each
 * UID's remaining time.
 */
namespace CydeTia.Gameplay.EventSystem.Spawns {
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using CydeTia.Gameplay.Entities;
	using CydeTia.Gameplay.Factions;
	using CydeTia.Util;

	public class UniqueSpawnTimer : SpawnTimer {
		/// <summary>
		/// Values are changed through .Value rather than reassigned, so Update can adjust them
		/// while enumerating the keys.
		/// </summary>
		public Dictionary<ushort, RFloat> SpawnTimers;

		public UniqueSpawnTimer(FactionType faction, float maxSpawnTime) : base(faction, maxSpawnTime) { }

		public override void Initialize() {
			SpawnTimers = new Dictionary<ushort, RFloat>();

			EventManager.OnEntityAdded += OnAddEntity;
			EventManager.OnEntityRemoved += OnRemoveEntity;
			EventManager.OnFactionSwitch += OnFactionSwitch;
			EventManager.OnEntitySwitch += OnEntitySwitch;

			for (int i = 0; i < ClientManager.Entities[Faction].Count; i++) {
				SpawnTimers.Add(ClientManager.Entities[Faction][i].UID, new RFloat(_MaxSpawnTime));
			}
		}

		public override void Dispose() {
			EventManager.OnEntityAdded -= OnAddEntity;
			EventManager.OnEntityRemoved -= OnRemoveEntity;
			EventManager.OnFactionSwitch -= OnFactionSwitch;
			EventManager.OnEntitySwitch -= OnEntitySwitch;
		}

		public override void Update() {
			if (EventManager.MissionComplete) {
				return;
			}

			Entity entity;

			foreach (ushort uid in SpawnTimers.Keys) {
				if (ClientManager.EByID.ContainsKey(uid)) {
					entity = ClientManager.EByID[uid];
					// Only dead entities that remain in the game count down; e.g. with a 10s
					// maximum and 0.016s frames, about 625 dead frames pass before a spawn.
					if (entity.Live == 0 && !entity.IsPendingRemoval()) {
						SpawnTimers[uid].Value -= ClientManager.ElapsedGameTimeSeconds;
						if (SpawnTimers[uid].Value <= 0.0f) {
							SpawnUID = uid;
							DoSpawnPulse();
							SpawnTimers[uid].Value = _MaxSpawnTime;
						}
					}
				}
			}
		}

		public void OnAddEntity(ushort uid) {
			Entity e = ClientManager.EByID[uid];
			if (e.Faction.Type == Faction && !SpawnTimers.Keys.Contains(uid)) {
				SpawnTimers.Add(uid, new RFloat(_MaxSpawnTime));
			}
		}

		public void OnRemoveEntity(ushort uid) {
			if (SpawnTimers.Keys.Contains(uid)) {
				SpawnTimers.Remove(uid);
			}
		}

		public void OnFactionSwitch(FactionType oldFaction, FactionType newFaction, ushort uid) {
			if (oldFaction == Faction && SpawnTimers.Keys.Contains(uid)) {
				SpawnTimers.Remove(uid);
			}

			if (newFaction == Faction && !SpawnTimers.Keys.Contains(uid)) {
				SpawnTimers.Add(uid, new RFloat(_MaxSpawnTime));
			}
		}

		public void OnEntitySwitch(ushort oldUID, ushort newUID) {
			if (SpawnTimers.ContainsKey(oldUID)) {
				// Carries the remaining time over to the replacement UID, which must already have
				// a timer.
				SpawnTimers[newUID].Value = SpawnTimers[oldUID].Value;
			}
		}

		public override void WriteCreationPacket(BinaryWriter writer) {
			writer.Write(MaxSpawnTime);
			writer.Write((ushort)SpawnTimers.Count);
			foreach (ushort uid in SpawnTimers.Keys) {
				writer.Write(uid);
				// Remaining time is sent at half precision, so the reader gets a rounded value.
				NetManager.WriteAsHalfSingle(SpawnTimers[uid].Value, writer);
			}
		}

		public override void ReadCreationPacket(BinaryReader reader) {
			_MaxSpawnTime = reader.ReadSingle();

			ushort n = reader.ReadUInt16();
			for (int i = 0; i < n; i++) {
				ushort uid = reader.ReadUInt16();
				float spawnTimeRemaining = reader.ReadHalfSingle();

				// Unknown UIDs get a new timer and known ones are overwritten, so reading the same
				// packet twice does not duplicate entries.
				if (!SpawnTimers.Keys.Contains(uid)) {
					SpawnTimers.Add(uid, new RFloat(spawnTimeRemaining));
				} else {
					SpawnTimers[uid].Value = spawnTimeRemaining;
				}
			}
		}

		public override float GetSpawnTimeForEntity(Entity entity) {
			if (SpawnTimers.ContainsKey(entity.UID)) {
				return SpawnTimers[entity.UID].Value;
			}

			// An entity with no timer reports zero.
			return 0;
		}

		public override void SetTimeTillNextSpawnForEntity(float timeTillNextSpawn, ushort uid) {
			if (SpawnTimers.Keys.Contains(uid)) {
				SpawnTimers[uid].Value = timeTillNextSpawn;
			}
		}

		public override SpawnTimer Clone() {
			return new UniqueSpawnTimer(Faction, _MaxSpawnTime);
		}
	}
}
