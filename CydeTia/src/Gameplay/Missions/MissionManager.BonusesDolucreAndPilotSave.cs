/*
 * Builds mission event lists and reconciles the pilot's saved progress with the loaded missions.
 * The bonus and shop helpers each append a GEvent that pairs a trigger with a reward or shop
 * action. CreateDolucre appends level, asteroid, city, scanner, lighting and patrol events, each
 * gated by its own clone of one trigger. DoPilotSaveLogic runs three passes over Missions, keyed
 * by each mission's LegacyName. The passes add missing entries to Pilot's Bonuses,
 * MissionDifficulties and Choices dictionaries and drop bonus, mission or choice entries the
 * current missions no longer define.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CydeTia.Gameplay.Missions
  {
  public static partial class MissionManager
    {
    /// <summary>
    /// Appends one event that grants plexAmount through ABonusPlex to recipients. It is gated by a
    /// TSynch that joins the caller's endTrigger with a TStat check on Hull at 0.99 (flag true);
    /// the bonus text ties this to finishing without hull damage.
    /// </summary>
    private static void AddNoRepairCostBonus(List<GEvent> events, ETargets recipients, EventTrigger endTrigger, int plexAmount)
      {
      events.Add(new GEvent(null, 0, 1,
         new TSynch(1f, // Because we use state at time of triggering
                      new TStat(recipients, StatType.Hull, 0.99f, true), endTrigger),
                      new ABonusPlex(recipients, "No Repair Costs", plexAmount,
                                      "Complete mission without taking hull damage.")));
      }
    /// <summary>
    /// Same shape as the no-repair bonus, but the TSynch condition is an ability-activation trigger
    /// limited to abilities whose IsSageAbility is true.
    /// </summary>
    private static void AddSilentSageBonus(List<GEvent> events, ETargets recipients, EventTrigger endTrigger, int plexAmount)
      {
      events.Add(new GEvent(null, 0, 1,
         new TSynch(1f, // Because we use state at time of triggering
                      new TAbilityActivation(recipients, new EAbilities(x => x.IsSageAbility)), endTrigger),
                      new ABonusPlex(recipients, "Silent Sage", plexAmount, "Complete mission without using a Sage Ability.")));
      }
    /// <summary>
    /// The description is built from killAmount, so a killAmount of 20 gives "Defeat 20 enemies.";
    /// name is used as the bonus title.
    /// </summary>
    private static void AddKillBonus(List<GEvent> events, ETargets recipients, string name, ushort killAmount, int plexAmount)
      {
      events.Add(new GEvent(null, 0, 1, new TKill(killAmount, recipients, null), new ABonusPlex(recipients, name, plexAmount, "Defeat " + killAmount + " enemies.")));

      }


    #region Missions
    /// <summary>
    /// Every appended event gets its own trigger.Clone() rather than sharing the caller's trigger
    /// instance. rows bounds both the asteroid level generation and the traffic towers, while
    /// columns is only used for the towers' right edge.
    /// </summary>
    private static void CreateDolucre(List<GEvent> Events, EventTrigger trigger, ushort columns, ushort rows, float trafficAmount = 1.75f, float nyrceffPathWeight = 2f)
      {
      //add asteroid gen
        Events.Add(new GEvent(null, 0, 1, trigger.Clone(), new AGenLevel("asteroidLevel", 0, 0, 0, 5, rows, () =>
        {
            // Runs as the AGenLevel callback, loading the asteroid hull pieces before pieces are
            // picked through GetUninhabitedAsteroidPiece.
            HullManager.LoadAndInitAsteroidPieces(true);
        }, Level.GetUninhabitedAsteroidPiece,
        Level.GenericAsteroidAttachLogic, null, null, false, FactionType.FreeLancers)));

      //asteroid
        Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
        new AWObject("asteroid", ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.SmallAsteroid, 1250f, 1, 3),
        new AWObject("asteroid", ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.MediumAsteroid, 1250f, 0, 2),
        new AWObject("asteroid", ETargets.AsteroidLevelPiece, Vector2.Zero, WObjectData.BigAsteroid, 1250f, 0, 1),
        new ATGen(ETargets.Asteroid, (e) => { e.Name = "Shattered Earth"; })));

      // Places twelve cities, six on grid row 2 and six on row 0, at columns 5, 7, 9, 11, 13 and
      // 15, with trafficAmount used for both traffic arguments. The row 0 city at column 5 passes
      // no wall name. Traffic towers span columns 5 to columns - 5, so columns = 20 covers columns
      // 5 through 15.
      Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
           CreateCityAction(5, 2, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_candyCorn", "wall_candy", null, false),
           CreateCityAction(7, 2, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_glycogen", "wall_glycogen", null, false),
           CreateCityAction(9, 2, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_sixR", "wall_sixR", null, false),
           CreateCityAction(11, 2, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_pupuseria", "wall_pupuseria", null, false),
           CreateCityAction(13, 2, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_taco", "wall_taco", null, false),
           CreateCityAction(15, 2, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_nostra", "wall_nostr", null, false),
           CreateCityAction(5, 0, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_sugarStar", null, null, false),
           CreateCityAction(7, 0, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_waxedLips", "wall_waxedLips", null, false),
           CreateCityAction(9, 0, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_skwell", "wall_sb", null, false),
           CreateCityAction(11, 0, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_saltines", "wall_saltines", null, false),
           CreateCityAction(13, 0, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_layZa", "wall_layZa", null, false),
           CreateCityAction(15, 0, 2, 2, trafficAmount, trafficAmount, 1f, 1f, 0f, .1f, .25f, "city",
                        "shin_aegis", "wall_turretsSyndrome", null, false),
           new AGen(() =>
           { Level.CreateTrafficTowers(FactionType.FreeLancers, 5, (ushort)(columns - 5), 0, rows, 2, trafficAmount); })
             ));


      // Scanner buoys on the traffic towers, slowly spinning in place
      Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
           new ASpawnTemplateEntity("scanner", ETargets.TrafficTower, Vector2.Zero, FactionType.CIR, true,
                                      1, 0f, 1f, 0f, 0.5f, 0.5f, 1f, 1, 0f, 0f, EntityManager.AI_Dummy,
                                      HullManager.DH(HullManager.T_Vortop, "Scanner"))));

      // Targets the scanners spawned on the traffic towers in the previous event. Each one is
      // given a random rotation, a forced scanner cone activation and the name "Scanner". The
      // anchor, mass, adrift and slow-rotate buffs are applied with float.MaxValue.
      Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                  new ATGen(ETargets.Scanner, (e) => { e.RandomRotate(); e.ForceAbilityActivation(AbilityManager.S_MN_ScannerBuoyCone.ID); e.Name = "Scanner"; }),
                  new ABuff(ETargets.Scanner, float.MaxValue, BuffManager.F_AnchorDeploy, BuffManager.S_AnchorMass, BuffManager.State_Adrift, BuffManager.Gen_ScannerBuoyRotateSlow)));


      // Scales entity lighting by 0.225 and removes the planets, darkening the scene for this
      // mission.
      Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
           new AGen(() =>
           { SatelliteManager.MultiplyEntityLighting(0.225f); SatelliteManager.RemovePlanets(); })));

      // Reused on every loop pass; only its X value matters below.
      Vector2 pos;
      // Creates five vertical lanes, at columns 7, 9, 11, 13 and 15. Each lane gets two Nyrceff,
      // one at y = -5000 and one at y = 5000, plus a CIR path of 8 points between them weighted by
      // nyrceffPathWeight.
      for (ushort column = 7; column <= 15; column += 2)
        {
        // Takes the grid point on row 2 for its X position; the Y of each spawn and path end is
        // fixed at ±5000 instead.
        pos = Level.GetGridPoint(Boundaries, column, 2);
        Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
              new ASpawnTemplateEntity("nyrceff", null, new Vector2(pos.X, -5000f), FactionType.CIR, true, 1,
                                         0.25f, 1f, .65f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null, HullManager.DH(HullManager.F5_Onyx, "Nyrceff")),

              new ASpawnTemplateEntity("nyrceff", null, new Vector2(pos.X, 5000f), FactionType.CIR, true, 1,
                                         0.25f, 1f, .65f, 0.5f, 0.5f, 1f, 1, 0f, 0f, null, HullManager.DH(HullManager.F5_Onyx, "Nyrceff")),


              new APath(FactionManager.OFactions[FactionType.CIR], nyrceffPathWeight, 1f, 300f, true,
                         MathUtil.CreatePointsOnLine(new Vector2(pos.X, -5000f), new Vector2(pos.X, 5000f), 8))));
        }

      // Rename Nyrceff
      Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                 new ATGen(ETargets.Nyrceff, (e) => { e.Name = "Nyrceff"; }),
                 new ABuff(ETargets.Nyrceff, float.MaxValue, BuffManager.Gen_DisableAbilities)));
      }

    /// <summary>
    /// The outer event fires on endTrigger, and its AEvent action queues an inner event with
    /// TTime(0f) that opens a shop for recipients. validEq and validHull are passed straight to
    /// AShop and default to null; the shop also receives 4 as its last argument.
    /// </summary>
    private static void AddRandomShop(List<GEvent> events, ETargets recipients, EventTrigger endTrigger,
                                      InstanceBool<Equipment> validEq = null, InstanceBool<Hull> validHull = null)
      {
      events.Add(new GEvent(null, 0, 1, endTrigger, new AEvent(new GEvent(null, 0, 1,
                                                                          new TTime(0f),
                                                                          new AShop(recipients, validEq,
                                                                                    validHull, null, true, null,
                                                                                    4)))));
      }

    #endregion
    #region Missions Save Logic
    /// <summary>
    /// The three passes touch separate Pilot dictionaries. With Missions empty, the difficulty pass
    /// clears every MissionDifficulties entry, while the bonus and choice passes change nothing.
    /// </summary>
    public static void DoPilotSaveLogic()
      {
      DoBonusSaveLogic();
      DoMissionDifficultySaveLogic();
      DoChoiceSaveLogic();
      }

    /// <summary>
    /// Pilot.Bonuses maps mission name, then bonus name, then difficulty index, to a list of
    /// strings. Mission keys that are not in Missions are left alone here; only bonus names inside
    /// current missions are pruned.
    /// </summary>
    private static void DoBonusSaveLogic()
      {
      for (int m = 0; m < Missions.Count; m++)
        {
        List<EventAction> actions = Missions[m].GetFilteredEventActions(a => a is ABonus);
        // The mission entry is created up front so the loop can index into it, and it is removed
        // again below if the mission has no named bonuses.
        if (!Pilot.Bonuses.ContainsKey(Missions[m].LegacyName))
          Pilot.Bonuses.Add(Missions[m].LegacyName, new Dictionary<string, Dictionary<byte, List<string>>>());
        List<string> bonusNames = new List<string>();

        for (int a = 0; a < actions.Count; a++)
          {
          string bonusName = (actions[a] as ABonus).LegacyName;
          // Bonuses with a null or empty LegacyName are never saved or kept. Duplicate names are
          // added to bonusNames twice, but the ContainsKey check stops a second dictionary Add.
          if (bonusName != null && bonusName != "")
            {
            bonusNames.Add(bonusName);
            if (!Pilot.Bonuses[Missions[m].LegacyName].ContainsKey(bonusName))
              Pilot.Bonuses[Missions[m].LegacyName].Add((actions[a] as ABonus).LegacyName, new Dictionary<byte, List<string>>());
            // Adds a key for each difficulty index, so three difficulty settings give keys 0, 1
            // and 2. Lists that already exist keep their saved contents.
            for (byte difficulty = 0; difficulty < OptionsManager.DifficultySettings.Length; difficulty++)
              {
              if (!Pilot.Bonuses[Missions[m].LegacyName][(actions[a] as ABonus).LegacyName].ContainsKey(difficulty))
                Pilot.Bonuses[Missions[m].LegacyName][(actions[a] as ABonus).LegacyName].Add(difficulty, new List<string>());
              }
            }
          }
        if (bonusNames.Count == 0)
          Pilot.Bonuses.Remove(Missions[m].LegacyName);
        else // Remove unused
          {
          // Keys are collected first and removed afterwards, because removing from a Dictionary
          // while enumerating its Keys throws InvalidOperationException.
          List<string> removeList = new List<string>();
          foreach (string name in Pilot.Bonuses[Missions[m].LegacyName].Keys)
            if (!bonusNames.Contains(name))
              removeList.Add(name);
          for (int i = 0; i < removeList.Count; i++)
            Pilot.Bonuses[Missions[m].LegacyName].Remove(removeList[i]);
          }
        }
      }
    /// <summary>
    /// Missions marked IgnoreDifficulty lose their entry but are still listed in missionNames, so
    /// the pruning step below does not touch them twice.
    /// </summary>
    private static void DoMissionDifficultySaveLogic()
      {
      List<string> missionNames = new List<string>();
      for (int m = 0; m < Missions.Count; m++)
        {
        string name = Missions[m].LegacyName;
        missionNames.Add(name);
        if (Missions[m].IgnoreDifficulty)
          Pilot.MissionDifficulties.Remove(name);
        else
          {
          if (!Pilot.MissionDifficulties.ContainsKey(name))
            Pilot.MissionDifficulties.Add(name, new Dictionary<byte, List<string>>());
          for (byte difficulty = 0; difficulty < OptionsManager.DifficultySettings.Length; difficulty++)
            {
            if (!Pilot.MissionDifficulties[name].ContainsKey(difficulty))
              Pilot.MissionDifficulties[name].Add(difficulty, new List<string>());
            }
          }
        }
      // Remove unused
      List<string> removeList = new List<string>();
      // Removes saved difficulty data for any mission name that is no longer in Missions.
      foreach (string name in Pilot.MissionDifficulties.Keys)
        if (!missionNames.Contains(name))
          removeList.Add(name);
      for (int i = 0; i < removeList.Count; i++)
        Pilot.MissionDifficulties.Remove(removeList[i]);
      }
    /// <summary>
    /// Pilot.Choices maps mission name to a dictionary of chat option name and selected option.
    /// Options without a name are skipped.
    /// </summary>
    private static void DoChoiceSaveLogic()
      {
      for (int m = 0; m < Missions.Count; m++)
        {
        string name = Missions[m].LegacyName;
        List<EventAction> actions = Missions[m].GetFilteredEventActions(a => a is AChatOption);
        if (!Pilot.Choices.ContainsKey(name))
          Pilot.Choices.Add(name, new Dictionary<string, string>());
        List<string> names = new List<string>();

        for (int i = 0; i < actions.Count; i++)
          {
          AChatOption ac = actions[i] as AChatOption;
          if (ac.Name != null)
            {
            names.Add(ac.Name);
            // A newly seen choice starts at Options[0]; a choice already saved keeps its stored
            // value.
            if (!Pilot.Choices[name].ContainsKey(ac.Name))
              Pilot.Choices[name].Add(ac.Name, ac.Options[0]);
            }
          }
        if (names.Count == 0)
          Pilot.Choices.Remove(name);
        else // Remove unused
          {
          // Uses the same collect-then-remove approach as the bonus pass, dropping saved choices
          // whose option name no longer appears in the mission.
          List<string> removeList = new List<string>();
          foreach (string aname in Pilot.Choices[name].Keys)
            if (!names.Contains(aname))
              removeList.Add(aname);
          for (int i = 0; i < removeList.Count; i++)
            Pilot.Choices[name].Remove(removeList[i]);
          }
        }
      }

    #endregion
    }
  }
