/*
 * Builds a Lights Out puzzle mission for the rostrum. It first creates the Mission, marks it as a
 * rostrum mission and gives it a lights-on tint, then appends timed GEvents to the shared Events
 * list. These events spawn the player's probe, equip the light switch, confine mouse movement, lay
 * out a grid of switch nodes and start music. A "win" event fires once the nodes reach the target
 * lit or unlit state, and events keyed to "win" play effects, end the mission and grant bonuses.
 * The Mission is returned while its events live in Events, so callers depend on both.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.GUI;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem.Data;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Abilities;

namespace CydeTia.Gameplay.Missions {
    public static partial class MissionManager {
        #region R - Rostrum Missions



        /// <summary>
        /// mRank scales the grid, the mouse bounds and every bonus, and winOnLight picks the target
        /// state. For example, mRank 3 gives a 1200-point base bonus, an 18-move limit and a
        /// 45-second limit.
        /// </summary>
        private static Mission CreateRostrumLightsOutMission(string name, byte mRank, bool winOnLight = true, float missionEndDelay = 4, bool addShop = false) {
            Mission ret;
            bool winEventCapturesResult = false;
            bool isRostrumMission = false;
            bool useNormalLighting = true;
            {
                var m = new Mission(name, 0, 0, Level.CreateBounds(2, 2), default(FactionType), null, 250, isRostrumMission, false, false, null, winEventCapturesResult, null, HullSelectType.None, null, null, null, false, useNormalLighting);
                m.IsRostrumMission = true;
                m.RostrumData = new Rostrum.RostrumData(32, 2, 1750, 5f / 4f, 0.965f, 0.01f, 500);
                // Low and mid HSV are zeroed, so only the high band carries colour: the lights-on
                // tint converted to HSV, with 0.1 as the fourth component.
                m.RostrumData.LowHSV = Vector4.Zero;
                m.RostrumData.MidHSV = Vector4.Zero;
                var lightsOnTintHSV = DrawUtil.RGBToHSV(Rostrum.RostrumManager.LightsOnTint.ToVector3());
                m.RostrumData.HighHSV = new Vector4(lightsOnTintHSV, 0.1f);
                ret = m;
            }
            Events.Add(new GEvent(null, new EventAction[]
            {
                new ASpawnLocalPlayer(Vector2.Zero, FriendlyFaction, 1, 2, 1, true, HullManager.DevHullTemplates[HullManager.D_PicoProbe.ID]["Empty"], (float)Math.PI / 2)
            }));

            // At 0.5 seconds the spawned host gets the light switch bound to X, is spawned and set
            // to rank 0, and receives buffs lasting float.MaxValue, so they never run out during
            // the mission.
            Events.Add(new GEvent(null, 0, 1, new TTime(0.5f), new EventAction[]
            {
                new AEquipAndBind(ETargets.Host, EquipmentManager.R_LightSwitch, ButtonType.X, 1),
                new ATGen(ETargets.Host, (e)=>{e.Spawn(true);}, false),
                new ATGen(ETargets.Host, (e)=>{e.SetRank(0);}, false),
                new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_Disable, BuffManager.S_MaxSpeed, BuffManager.S_MaxSpeed, BuffManager.RostrumLightsOn, BuffManager.RostrumLightsOn, BuffManager.S_FifthMass) //Do Not Add Hull Specific Mass Bonus
            }));

            // A second event at the same moment adds another RostrumLightsOn and MaxSpeed buff to
            // the host, separate from the stack above.
            Events.Add(new GEvent(null, 0, 1, new TTime(0.5f), new ABuff(ETargets.Host, float.MaxValue, BuffManager.RostrumLightsOn, BuffManager.S_MaxSpeed)));

            // At time 0 the screen fades in and the mouse is bounded to a square (mRank + 1) grid
            // spaces wide, e.g. 5 spaces for mRank 4. Mouse movement updates are registered
            // against the local ship's UID, so the ship must already exist.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new AGen(() =>
            {
                PostProcessManager.FadeFromBlack(3, true);
                Rostrum.RostrumManager.MouseBoundSet(new RectangleF((mRank + 1) * Rostrum.RostrumManager.LightsOutGridSpace, (mRank + 1) * Rostrum.RostrumManager.LightsOutGridSpace), 0, CydeTia.Util.DrawUtil.TargetReticleGreen, new LineData[] { LineDataManager.Dash });
                ClientManager.SpecialCaseUpdates.Add(ClientManager.LocalShip.UID, new InstanceMethod<Entity>(Rostrum.RostrumManager.UpdateMouseMovement));
            }, false)));

            // The camera is pinned at the origin. The grid starts half a space right and at
            // -(mRank/2 - 1/2) spaces vertically, e.g. -1.5 spaces for mRank 4, with mRank passed
            // to the node shape data.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new EventAction[] {
                new ACameraMove(null, float.MaxValue, 1, 1800, 1, "")
                {
                    Position = Vector2.Zero
                },
                new AWObjectShape(WObjectShapeType.Grid, "nodes", null, new Vector2(Rostrum.RostrumManager.LightsOutGridSpace * 0.5f, -(mRank * 0.5f * Rostrum.RostrumManager.LightsOutGridSpace) + (Rostrum.RostrumManager.LightsOutGridSpace * 0.5f)), Vector2.UnitX, Rostrum.RostrumManager.LightsOutGridSpace, Rostrum.RostrumManager.LightsOutGridSpace, mRank, new WObjectShapeData(mRank, WObjectData.R_LightSwitch)),
            }));

            Events.Add(new GEvent(null, 0, 1, new TTime(1), new AMusic("subrostrum")));
            // Checking starts at 3 seconds, once the grid exists. The win trigger inverts a test
            // for a node in the wrong state: a node with no RostrumLightsOn buff when winOnLight
            // is set, or with at least one otherwise.
            if (winOnLight) {
                Events.Add(new GEvent(null, 0, 1, new TTime(3), new AEvent(new GEvent("win", 0, 1, new TInverse(new TTGen(ETargets.Object, (e) => e.GetNumberOfBuffsByID(BuffManager.RostrumLightsOn.ID) == 0, 1, false)), new EventAction[0]))));
            } else Events.Add(new GEvent(null, 0, 1, new TTime(3), new AEvent(new GEvent("win", 0, 1, new TInverse(new TTGen(ETargets.Object, (e) => e.GetNumberOfBuffsByID(BuffManager.RostrumLightsOn.ID) > 0, 1, false)), new EventAction[0]))));

            // On win the X ability is unslotted and each node emits a burst, plays a cue and
            // queues an EM burst at its position at depth -350.
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"), new EventAction[] {
                new ATGen(ETargets.Host, (e)=>{(e as PlayerShip).UnslotPrimaryAbility(ButtonType.X); }, false),
                new AParticleBurst(ETargets.Object, Vector3.Zero, Vector3.Zero, BurstDataManager.E_Luminade, Rostrum.RostrumManager.LightsOnTint, 3.5f, true, 3f) ,
                new ACue(SBType.Rostrum, "timeRepulse"),
                new ATGen(ETargets.Object, (e) => { Rostrum.RostrumManager.EMBursts.Add(new Vector3(e.Position2D, -350)); }, false)
            }));
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"), new AMissionEnd(FriendlyFaction)) { TriggerDelay = missionEndDelay }); //Delay Is Needed To Finish Burst
            // The base bonus is mRank * 400 points, e.g. 1600 for mRank 4.
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"), new ABonusPlex(ETargets.Host, (winOnLight ? "Lights On" : "Lights Off"), (mRank * 400), "Turn " + (winOnLight ? "on" : "off") + " all nodes.")));
            // TSynch pairs a count of R_LightsOn activations with the win event. The move limit is
            // mRank² * 2, e.g. 32 moves for mRank 4.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TAbilityActivation(ETargets.Host, new EAbilities(new ushort[] { AbilityManager.R_LightsOn.ID }), (ushort)(mRank * mRank * 2), null), new EventTrigger[] { new TEventF("win") }), new ABonusPlex(ETargets.Host, "Selective Switching", (mRank * 200), "Complete mission in under " + (mRank * mRank * 2) + " moves.")));
            // Same pairing with elapsed time: mRank² * 5 seconds, e.g. 80 seconds for mRank 4.
            Events.Add(new GEvent(null, 0, 1, new TSynch(1, new TTime(mRank * mRank * 5), new EventTrigger[] { new TEventF("win") }), new ABonusPlex(ETargets.Host, "Swift Switching", (mRank * 200), "Complete mission in under " + (mRank * mRank * 5) + " seconds.")));
            // The optional shop is also keyed to the win event.
            if (addShop)
                AddRandomShop(Events, ETargets.Host, new TEventF("win"), GetScenarioEQ(), GetScenarioHulls());
            return ret;
        }
        #endregion
    }
}
