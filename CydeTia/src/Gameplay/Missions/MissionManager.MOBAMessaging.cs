/*
 * Builds the in-match announcements for one faction by appending GEvent objects to the shared
 * MissionManager Events list. A single bool picks the Runner or CIR version of every target, label
 * and path prefix, so one body serves both sides. Most events pair a kill or spawn trigger with
 * AGen actions that call UIManager.AddAlertMessage with a label, a prefix-built path and
 * SBType.KillStreaks. Attack and eradication alerts instead use TTime(0) events whose action
 * subscribes handlers to the EventManager damage and death callbacks. Each call appends a further
 * set of events.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.GUI;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        //Shortcut functions for implementing similar missions in each faction quickly
        private static void AddMessagingLogic(FactionType faction)
        {
            //Various useful switches to make implementation easier
            bool IsRunner = faction == FactionType.Runners;
            // The Runners value gets the "Runner" label and the "red" prefix; every other
            // FactionType value falls to "CIR" and "blue".
            String factionString = IsRunner ? "Runner" : "CIR";
            String fPrefix = IsRunner ? "red" : "blue";
            // friendlyTower and enemyTower swap with the faction, so for Runners a RunnerTower
            // kill feeds the progress alert and a CIRTower kill feeds the unlock sequence; every
            // target below follows the same either-or pattern.
            ETargets friendlyTower = IsRunner ? ETargets.RunnerTower : ETargets.CIRTower;
            ETargets enemyTower = IsRunner ? ETargets.CIRTower : ETargets.RunnerTower;
            ETargets outpost = IsRunner ? ETargets.RunnerOutpost : ETargets.CIROutpost;
            ETargets outpostStructures = IsRunner ? ETargets.RunnerOutpostStructures : ETargets.CIROutpostStructures;
            ETargets enemyBase = IsRunner ? ETargets.CIRLargeBase : ETargets.RunnerLargeBase;
            ETargets baseStructures = IsRunner ? ETargets.RunnerLargeBaseStructures : ETargets.CIRLargeBaseStructures;
            ETargets baseHub = IsRunner ? ETargets.RunnerLargeBaseHub : ETargets.CIRLargeBaseHub;
            ETargets shieldGenerator = IsRunner ? ETargets.RunnerShieldGenerator : ETargets.CIRShieldGenerator;
            ETargets factionRespawn = IsRunner ? ETargets.Runners : ETargets.CIR;
            ETargets eradicated = IsRunner ? ETargets.RunnersManned : ETargets.CIRManned;
            ETargets scow = IsRunner ? ETargets.RunnerScow : ETargets.CIRScow;
            ETargets scowStructures = IsRunner ? ETargets.RunnerScowStructures : ETargets.CIRScowStructures;
            ETargets cruiser = IsRunner ? ETargets.RunnerCruiser : ETargets.CIRCruiser;
            ETargets cruiserStructures = IsRunner ? ETargets.RunnerCruiserStructures : ETargets.CIRCruiserStructures;
            ETargets dest = IsRunner ? ETargets.RunnerGunboat : ETargets.CIRGunboat;
            // Shared TriggerDelay of 0.1 given to the tower sequence, standby and deployment
            // events.
            float triggerDelay = 0.1f;

            //Enemy Tower 1 Killed
            {
                Events.Add(new GEvent(null, 0,0, new TKill(friendlyTower, 1), new AGen(() => {
                    string path = fPrefix + "TowerDestroyed";
                    // The count is read when the alert fires, from living friendly towers. With 6
                    // still living the text ends "[3 / 9]" and the float argument is 3 / 9f, about
                    // 0.33. The 9f keeps that division in floating point, where integer division
                    // would give 0.
                    UIManager.AddAlertMessage(factionString + " Tower Destroyed. [" +(9 - friendlyTower.GetNumberLiving()) + " / 9]" , null, (9 - friendlyTower.GetNumberLiving()) / 9f, null, path, SBType.KillStreaks); } 
                    )));
            }

            //A tower killed
            {
                // One event steps through an ordered list of unlock alerts. NumActionsPerTrigger =
                // 1, set below, limits each trigger to one action, so list order fixes which alert
                // comes with which firing. ANull entries hold positions that show nothing, so
                // adding, removing or reordering entries shifts every later alert.
                Events.Add(new GEvent(null, 0, 1,new TKill(enemyTower, 1), new AGen(() => {
                    string path = fPrefix + "Crate";
                    UIManager.AddAlertMessage(factionString + " Crate Factories Active.", null, 0, null, path, SBType.KillStreaks); }),
                    new AGen(() => {
                        string path = fPrefix + "WarScow";
                        UIManager.AddAlertMessage(factionString + " War Scow Incoming.", null, 0, null, path, SBType.KillStreaks); }),
                    new AGen(() => { 
                        string path = fPrefix + "DroneUpgrade";
                        UIManager.AddAlertMessage(factionString + " Drones Upgraded to MK II.", null, 0, null, path, SBType.KillStreaks); }),
                    new AGen(() => { 
                        string path = fPrefix + "Deployment";
                        // Uses faction.ToString(), the enum name, rather than factionString, so
                        // Runners get "Runners Have Unlocked Advanced Deployment."
                        UIManager.AddAlertMessage(faction.ToString() + " Have Unlocked Advanced Deployment.", null, 0, null, path, SBType.KillStreaks); }),
                    new ANull(),
                    new AGen(() => { 
                        string path = fPrefix + "DroneUpgrade";
                        UIManager.AddAlertMessage(factionString + " Drones Upgraded to MK III.", null, 0, null, path, SBType.KillStreaks); }),
                    new AGen(() => {
                        string path = fPrefix + "Sage";
                        // Both branches share the same prefix-built path. Only the text differs,
                        // and neither names the faction.
                        if(IsRunner)
                            UIManager.AddAlertMessage(" Sage Incoming.", null, 0, null, path, SBType.KillStreaks);
                        else
                            UIManager.AddAlertMessage(" Extinguisher Incoming.", null, 0, null, path, SBType.KillStreaks); }),
                    new ANull(),
                    new AGen(() => {
                        string path = fPrefix + "DroneUpgrade";
                        UIManager.AddAlertMessage(factionString + " Drones Upgraded to MK IV.", null, 0, null, path, SBType.KillStreaks); }
                    )){ NumActionsPerTrigger = 1, TriggerDelay = triggerDelay });
            }

            //Scow Killed
            {
                // Kill alerts like this one name this faction's own unit, e.g. "Runner War Scow
                // Destroyed." when a RunnerScow dies.
                Events.Add(new GEvent(null, 0, 1, new TKill(scow, 1), new AGen(()=>
                {
                    string path = fPrefix + "ScowKill";
                    UIManager.AddAlertMessage(factionString + " War Scow Destroyed.", null, 0, null, path, SBType.KillStreaks);
                })));
            }

            //5 Towers Killed
            {
                // On the fifth enemy tower kill, AEvent supplies a nested GEvent whose alert also
                // needs a TTGen condition over the scow structures, e => e.Live == 1. Here the
                // delay sits on the outer event.
                Events.Add(new GEvent(null, 0, 1, new TKill(enemyTower, 5), new AEvent(
                    new GEvent(null, 0, 1, 
                        new AGen(() => {
                            string path = fPrefix + "CruiserStandBy";
                            UIManager.AddAlertMessage(factionString + " Cruiser on Standby.", null, 0, null, path, SBType.KillStreaks); }),
                        new TTGen(scowStructures, e => e.Live == 1, 1)
                    ))) { TriggerDelay = triggerDelay });
            }

            //Cruiser Deployment
            {
                // A spawn trigger announces this faction's cruiser. The destroyer alert below
                // repeats the pattern with the gunboat target held in dest.
                Events.Add(new GEvent(null, 0, 1, new TSpawn(cruiser, 1), new AGen(() =>
                {
                    string path = fPrefix + "CruiserIncoming";
                    UIManager.AddAlertMessage(factionString + " Cruiser Incoming.", null, 0, null, path, SBType.KillStreaks);
                })) {TriggerDelay = triggerDelay });
            }

            //8 Towers Killed
            {
                // Same nesting as the five-tower case, but the inner event checks both cruiser and
                // scow structures and carries TriggerDelay itself.
                Events.Add(new GEvent(null, 0, 1, new TKill(enemyTower, 8), new AEvent(
                    new GEvent(null, 1, 1,
                        new AGen(() => {
                            string path = fPrefix + "DestroyerStandBy";
                            UIManager.AddAlertMessage(factionString + " Destroyer on Standby.", null, 0, null, path, SBType.KillStreaks); }),
                        new TTGen(cruiserStructures, e => e.Live == 1, 1),
                        new TTGen(scowStructures, e => e.Live == 1, 1)
                    ) { TriggerDelay = triggerDelay })));
            }

            //Destroyer deployment
            {
                Events.Add(new GEvent(null, 0, 1, new TSpawn(dest, 1), new AGen(() =>
                {
                    string path = fPrefix + "DestroyerIncoming";
                    UIManager.AddAlertMessage(factionString + " Destroyer Incoming.", null, 0, null, path, SBType.KillStreaks);
                })) { TriggerDelay = triggerDelay });
            }

            //Cruiser Killed
            {
                Events.Add(new GEvent(null, 0, 1, new TKill(cruiser, 1), new AGen(() =>
                {
                    string path = fPrefix + "CruiserKill";
                    UIManager.AddAlertMessage(factionString + " Cruiser Destroyed.", null, 0, null, path, SBType.KillStreaks); })));
            }

            //Destroyer Killed
            {
                Events.Add(new GEvent(null, 0, 1, new TKill(dest, 1), new AGen(() =>
                {
                    string path = fPrefix + "DestroyerKill";
                    UIManager.AddAlertMessage(factionString + " Destroyer Defeated.", null, 0, null, path, SBType.KillStreaks); })));
            }

            //Outpost Attacked
            {
                // 20 serves both as the Signal argument for the two attack alerts and as the third
                // PWaypoint argument.
                float timeThreshold = 20;
                // Keys such as "RunnerO" and "CIRB" keep Signal state for outpost and base alerts
                // of each faction apart.
                String outpostKey = factionString + "O"; //O for outpost
                String baseKey = factionString + "B"; //B for base

                // The TTime(0) event only runs the subscription; the damage handler, not this
                // event, produces the outpost alerts.
                Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(() =>
                {
                    EventManager.OnDealDirectDamage += delegate(Abilities.Ability ability, float damage, ushort dealerUID, ushort recieverUID, Microsoft.Xna.Framework.Vector2 hitDirection)
                    {
                        Entity e = ClientManager.EByID[recieverUID];
                        // Alerts only when the damaged entity is one of this faction's outpost
                        // structures and Signal returns true for the outpost key. Because of the
                        // && order, Signal is called only for outpost hits.
                        if(outpostStructures.CheckValid(e) && ClientManager.Signal(outpostKey, timeThreshold))
                        {
                            String path = fPrefix + "OutpostAttacked";
                            UIManager.AddAlertMessage(factionString + " Outpost is Under Attack.", null, 0, null, path, SBType.KillStreaks);
                            // The waypoint is placed on e.RecurseToOwner() rather than on the hit
                            // entity, and only this faction receives it.
                            EventManager.AddPWaypoint(faction, new WaypointSystem.PWaypoint(e.RecurseToOwner(), 50, timeThreshold, DrawUtil.FortifyTint));
                        }
                    };
                }, true)));

                //Outpost Destroyed
                {
                    // Like the first tower alert and the shield and boss events, this one passes 0
                    // as the third GEvent argument, while most others pass 1.
                    Events.Add(new GEvent(null, 0, 0, new TKill(outpost, 1), new AGen(() =>
                    {
                        String path = fPrefix + "OutpostDestroyed";
                        UIManager.AddAlertMessage(factionString + " Outpost Destroyed.", null, 0, null, path, SBType.KillStreaks); })));
                }

                //Base Attacked
                {
                    Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(() =>
                    {
                        EventManager.OnDealDirectDamage += delegate(Abilities.Ability ability, float damage, ushort dealerUID, ushort recieverUID, Microsoft.Xna.Framework.Vector2 hitDirection)
                        {
                            Entity e = ClientManager.EByID[recieverUID];
                            // Mirrors the outpost handler, using the base structures target and
                            // the base key.
                            if(baseStructures.CheckValid(e) && ClientManager.Signal(baseKey, timeThreshold))
                            {
                                String path = fPrefix + "BaseAttacked";
                                UIManager.AddAlertMessage(factionString + " Base is Under Attack.", null, 0, null, path, SBType.KillStreaks);
                                EventManager.AddPWaypoint(faction, new WaypointSystem.PWaypoint(e.RecurseToOwner(), 50, timeThreshold, DrawUtil.FortifyTint));
                            }
                        };
                    }, true)));
                }

                //Shield Generator Destroyed
                {
                    // TSynch over the hub and shield generator kills. The core-exposed event below
                    // uses the same pair but with a shield generator count of 0.
                    Events.Add(new GEvent(null, 0, 0, new TSynch(1, new TKill(baseHub, 1), new TKill(shieldGenerator, 1)), new AGen(() =>
                    {
                        String path = fPrefix + "ShieldDestroyed";
                        UIManager.AddAlertMessage(factionString + " Shield Generator Destroyed.", null, 0, null, path, SBType.KillStreaks); })));
                }

                //Base Destroyed, You Win
                {
                    // enemyBase is the opposing large base, so this alert follows this faction's
                    // own win, unlike the nearby alerts that watch friendly targets.
                    Events.Add(new GEvent(null, 0, 1, new TKill(enemyBase, 1), new AGen(() =>
                    {
                        String path = fPrefix + "Victory";
                        UIManager.AddAlertMessage(faction.ToString() + " Have Won the Match!", null, 0, null, path, SBType.KillStreaks); })));
                }

                // Last hit base structure
                {
                    // Differs from the shield alert only in the TKill count of 0 for the shield
                    // generator.
                    Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TKill(baseHub, 1), new TKill(shieldGenerator, 0)), new AGen(() =>
                    {
                        String path = fPrefix + "CoreExposed";
                        UIManager.AddAlertMessage(factionString + " Core is Exposed.", null, 0, null, path, SBType.KillStreaks); })));
                }

                //Boss Killed
                {
                    // TKill takes factionRespawn, the Runners or CIR target, as a third argument
                    // alongside the shared MobaBoss target.
                    Events.Add(new GEvent(null, 0, 0, new TKill(ETargets.MobaBoss, 1, factionRespawn), new AGen(() =>
                    {
                        String path = fPrefix + "BossKill";
                        UIManager.AddAlertMessage(faction.ToString() + " Have Destroyed a Boss.", null, 0, null, path, SBType.KillStreaks); })));
                    // A second subscription event; the death handler it installs runs for every
                    // death, not only boss kills.
                    Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(() =>
                    {
                        EventManager.OnDeath += delegate(Entity dead, Entity killer)
                        {
                            // Alerts when the dead entity matches eradicated (RunnersManned or
                            // CIRManned) and none of that target is still living. CheckValid runs
                            // first, so the living count is read only for matching deaths.
                            if(eradicated.CheckValid(dead) && eradicated.GetNumberLiving() == 0)
                            {
                                String path = fPrefix + "Eradicated";
                                UIManager.AddAlertMessage(faction.ToString() + " Have been Eradicated.", null, 0, null, path, SBType.KillStreaks);
                            }
                            // The handler returns false on every call.
                            return false;
                        };
                    }, true)));
                }
            }
        }
    }
}
