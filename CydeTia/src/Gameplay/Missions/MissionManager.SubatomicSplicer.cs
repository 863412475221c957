/*
 * Sets up a rostrum wave mission. It builds a Mission with rostrum colour data, then adds events
 * to the shared Events list that spawn the player, apply buffs and hook the rostrum handlers into
 * EventManager. A repeating "waves" event spawns groups of objects, and once those are gone an
 * "end" event closes the mission and grants bonuses. Events are linked by the names "waves" and
 * "end", so those strings must match between the event that fires and the TEventF triggers that
 * wait on it.
 */
using System;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using Microsoft.Xna.Framework;
using CydeTia.GUI;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Util;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Factions;

namespace CydeTia.Gameplay.Missions {
	public static partial class MissionManager {
		/// <summary>
		/// numWaves caps how often the "waves" event repeats, and addShop appends a random shop
		/// gated on "end".
		/// </summary>
		private static Mission CreateSubatomicSplicerMission(string name, byte numWaves = 6, bool addShop = false) {
			Mission m = new Mission(name, 0, 0, Level.CreateBounds(2, 2), FactionType.CIR, null, 250f, false, false, false, null, false, null, HullSelectType.None, null, null, null, false, false, Alignment.Center, 1f) {
				IgnoreDifficulty = false,
				IsRostrumMission = true,
				RostrumData = new RostrumData(64, 3f, 500f, 0f, 0.99f, 0.01f, 500) {
					LowHSV = new Vector4(DrawUtil.RGBToHSV(new Vector3(0, 1, 1)), 1),
					MidHSV = Vector4.Zero,
					HighHSV = new Vector4(DrawUtil.RGBToHSV(new Vector3(1, 0, 1)), 1),
				}
			};
			Events.Add(new GEvent(null, new EventAction[1] {
				new ASpawnLocalPlayer(new Vector2(0, 0), FriendlyFaction, 1, 2f, 1, true, HullManager.DevHullTemplates[HullManager.D_PicoProbe.ID]["Asteroid"]),
			}));
			// Runs once at time zero. It fixes the camera on the origin, applies the listed buffs
			// for float.MaxValue and resets the host's rank to 0.
			Events.Add(new GEvent(null, 0, 1, new TTime(0), new EventAction[3] {
				new ACameraMove(null, float.MaxValue, 1f, 1800f, 1f, "", false) { Position = Vector2.Zero },
				new ABuff(ETargets.Host, float.MaxValue, new Buff[] { BuffManager.S_HealthRegenDisable, BuffManager.S_PowerUpEnergy, BuffManager.S_PowerUpHeat, BuffManager.S_GrowthRayScale, BuffManager.S_GrowthRayScale }),
				new ATGen(ETargets.Host, (Entity e) => { e.SetRank(0); }, false)
			}));
			// Subscribes the rostrum spawn, collision and death handlers. It also unsubscribes the
			// difficulty damage adjustment, so direct damage is not scaled by difficulty in this
			// mission.
			Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(() => {
				EventManager.OnSpawn += RostrumManager.EMFieldAttach;
				EventManager.OnEntityCollision += RostrumManager.AsteroidCollisionLogic;
				EventManager.OnDeath += RostrumManager.AsteroidDeathLogic;
				EventManager.OnSpawn += RostrumManager.AsteroidSpawnLogic;
				EventManager.OnDeath += RostrumManager.EMBurstLogic;

				EventManager.ModifyDirectDamage -= EventManager.DifficultyDamageAdjustLogic;

				// Registers the rostrum update for the local ship's UID. The local ship must
				// already exist, which the spawn event queued first is meant to provide.
				ClientManager.SpecialCaseUpdates.Add(ClientManager.LocalShip.UID, RostrumManager.UpdateAsteroidLogic);
			})));
			Events.Add(new GEvent(null, 0, 1, new TTime(3f), new AMusic("subrostrum")));
			// Fires up to numWaves times, each time no Object targets remain, spawning a
			// circle-shaped "wave" group.
			Events.Add(new GEvent("waves", 0, numWaves, new TGen(() => { return ETargets.Object.GetTargets(true).Count == 0; }, false, 2f), new AWObjectShape(WObjectShapeType.Circle, "wave", null, Vector2.Zero, Vector2.Zero, 3000f, 1f, 1, new WObjectShapeData(4, CydeTia.Gameplay.Entities.Ships.WObjectData.R_NeutralParticle)) { NumSpawnDelta = 2f }) { TriggerDelay = 1f });
			// Only after "waves" finishes is the "end" event added. That event then waits for the
			// final wave's objects to be cleared too.
			Events.Add(new GEvent(null, 0, 1, new TEventF("waves"), new AEvent(new GEvent("end", 0, 1, new TGen(() => { return ETargets.Object.GetTargets(true).Count == 0; }, false, 2f), new EventAction[0]))));
			Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 3f });
			Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host), new AMissionFailure("K.I.A")) { TriggerDelay = 3f });
			Events.Add(new GEvent(null, 0, 1, new TEventF("end"), new ABonusPlex(ETargets.Host, "Successful Splicing", 1500, "Complete mission.")));
			// Each bonus pairs its condition trigger with "end" through TSynch, so it can be
			// granted only when the mission ends.
			Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TStat(ETargets.Host, StatType.Shield, 0.9f), new EventTrigger[1] { new TEventF("end") }), new ABonusPlex(ETargets.Host, "Perfect Pilot", 2000, "Complete mission without taking a hit.")));
			Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TTime(150), new EventTrigger[1] { new TEventF("end") }), new ABonusPlex(ETargets.Host, "Swift Splicer", 1500, "Clear all particles in less than 150 seconds.")));
			Events.Add(new GEvent(null, 0, 1, new TSynch(1f, new TAbilityActivation(ETargets.Host, new EAbilities(e => { return e.IsMovementAbility || e.IsSageAbility; })), new EventTrigger[1] { new TEventF("end") }), new ABonusPlex(ETargets.Host, "Old Fashioned", 2000, "Complete mission without using a movement or sage ability.")));

			// The shop is gated on the same "end" trigger as the completion bonuses.
			if (addShop) {
				AddRandomShop(Events, ETargets.Host, new TEventF("end"), GetScenarioEQ(), GetScenarioHulls());
			}

			return m;
		}
	}
}
