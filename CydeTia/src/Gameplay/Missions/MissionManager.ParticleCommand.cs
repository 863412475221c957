/*
 * Builds a defensive mission in which a Pico-Probe piloting a command structure protects rostrum
 * shield nodes. The Mission object carries the fixed settings and rostrum lighting data. Its
 * scripted behaviour is appended to the shared Events collection as separate GEvent entries rather
 * than passed to the constructor. Setup events spawn the player, lock the camera, create the
 * rostrum level and equip and attach the controlled entity. Later events react to a timer, shield
 * losses or probe death to end the mission, fail it, or grant bonuses.
 */
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Graphics;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem.Actions.Spawn;
using CydeTia.Gameplay.EventSystem.Actions.Spawn.SuperEntity;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.Cameras;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Networking;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Appends all events to the shared Events collection and returns only the Mission, so the
        /// two must be used together by the caller. The start and end triggers are cloned wherever
        /// used so that no two events share a trigger instance.
        /// </summary>
        static Mission CreateParticleCommandMission(string name, EventTrigger start, EventTrigger end, bool addShop = false)
        {
            Mission m;
            // These locals exist only to name the positional Mission constructor arguments.
            // Several are adjacent bools, so reordering either the locals or the constructor
            // parameters would silently swap settings.
            int HUDModifier = 0;
            bool shouldAutoAssist = false;
            bool cameraMovement = false;
            bool opposingStats = false;
            Camera cameraOverride = null;
            bool additiveLighting = false;
            bool addOutOfArena = false;
            bool additive = true;
            InstanceBool<Equipment> equipmentNoAdd = null;
            var hullNoAdd = HullSelectType.None;
            InstanceBool<Hull> hullSelectNoAdd = null;
            var deathChatter = (AChat)null;
            var introChatter = (AChat)null;
            GUI.Alignment textAlignment = GUI.Alignment.Center;
            var dropTabel = 1f;

            // The rostrum colour ranges are built from RostrumManager colours converted to HSV,
            // with 0.1 in the fourth component for the low and high ends and zero for the middle.
            m = new Mission(name, HUDModifier, 0,
                Level.CreateBounds(2, 2), default(FactionType), null,
                250, additiveLighting, opposingStats, shouldAutoAssist, cameraOverride, cameraMovement,
                equipmentNoAdd, hullNoAdd, hullSelectNoAdd, deathChatter, introChatter, addOutOfArena, additive,
                textAlignment, dropTabel)
                {
                    IsRostrumMission = true,
                    RostrumData = new RostrumData(128, 2, 550, 0, 0.985f,
                    .01f, 500)
                    {
                        LowHSV = new Vector4(DrawUtil.RGBToHSV(RostrumManager.NegativeColor.ToVector3()), 0.1f),
                        MidHSV = Vector4.Zero,
                        HighHSV = new Vector4(DrawUtil.RGBToHSV(RostrumManager.AntiMatterTint.ToVector3()), 0.1f)
                    }
                };

            // Spawns the local player from the "Command" template of the Pico-Probe dev hull, at
            // the origin and on the friendly faction.
            Events.Add(new GEvent(null, new EventAction[1]
                {
                    new ASpawnLocalPlayer(Vector2.Zero, FriendlyFaction, 1, 2, 1, true,
                        HullManager.DevHullTemplates[HullManager.D_PicoProbe.ID]["Command"])
                }));

            // The host is buffed for float.MaxValue, so adrift, full stop, maximum mass and double
            // size last for the whole mission. The host is then turned to face negative Y.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                    new ABuff(ETargets.Host, float.MaxValue, BuffManager.State_Adrift, BuffManager.F_FullStop,
                        BuffManager.S_MaxMass, BuffManager.S_ScaleToDoubleSize),
                    new ATGen(ETargets.Host, (InstanceMethod<Entity>)(e => e.LookDir(-Vector2.UnitY)))
                }));

            // Queues a camera move anchored on a node at the origin, with float.MaxValue duration
            // so the view stays fixed for the mission.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new AGen(()=> CameraManager.CameraMoves.Add(new CameraMoveData(
                                  ClientManager.AddIANode(Vector2.Zero,Vector2.Zero,Vector2.Zero,1,float.MaxValue),
                                  float.MaxValue, 1/2f, 1/2f,1800, true)))));

            // The emissive tint follows the number of living shield targets divided by 6. For
            // example, 3 shields give 0.5, halfway between NegativeColor and PositiveColor, and 6
            // give PositiveColor.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                    new AGen(()=> RostrumManager.DesiredDarkEnergyForce = new Vector2(0,0.75f/2f)),
                    new AGen(()=> RostrumManager.SpecialEmissiveTintLogic = () => 
                        RostrumManager.EmissiveTint = 
                        Color.Lerp(RostrumManager.NegativeColor, RostrumManager.PositiveColor, ETargets.RostrumShield.GetTargets(true).Count/6f))
                }));

            // Creates the rostrum level at (0, 650) under the "rostrumLevel" name. Both particle
            // abilities are bound to the X button on the super entity.
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                    new ACreateRostrumLevel(new Vector2(0, 650), HullManager.LoadRostrumCommandLevel, 
                        ()=> HullManager.Rost_CommandLevel, 
                        0, 1/2000f, FactionType.FreeLancers, 1, "rostrumLevel"),
                    new AEquipAndBind(ETargets.SuperEntity, EquipmentManager.R_ParticleLaunchLine, ButtonType.X, 1), 
                    new AEquipAndBind(ETargets.SuperEntity, EquipmentManager.R_ParticleSplit, ButtonType.X, 1)
                }));

            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new ATGen(ETargets.SuperEntity, (InstanceMethod<Entity>)(e =>
                    {
                        // Sets the super entity's Piloting value to 1.
                        e.Piloting = 1;
                    }))));

            // The timer value works out as 5*60/25 = 12.
            Events.Add(new GEvent(null, 0, 18, new TTime(5*60f/25f),
                new ABuff(ETargets.SuperEntity, float.MaxValue, BuffManager.S_Quicken5)));

            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new EventAction[]
                {
                    new AAttachEntity(ETargets.Host, ETargets.SuperEntity, "player"), 
                    new ATGen(ETargets.NonSuperEntity, (InstanceMethod<Entity>)(e =>
                    {
                        // Every non-super entity is cleared of its owner UID and moved to the CIR
                        // faction. Later buffs and the damage bonus target ETargets.CIR.
                        e.UIDofOwner = 0;
                        e.Faction = FactionManager.CIR;
                    }))
                }));

            Events.Add(new GEvent(null, 0, 1, start.Clone(),
                new AMusic("subrostrum")));

            // The "lose" name is referenced by string in the win trigger and the win bonus.
            // Renaming it breaks those events without any compile error.
            Events.Add(new GEvent("lose", 1, 1, new ANull(), new EventTrigger[]
                {
                    new TKill(ETargets.RostrumShield, 0), 
                    new TLivesDepleted(ETargets.Host, 1)
                }));

            // Pairs the "lose" event flag with a timer of 2*60 + 34 = 154. On firing, CIR becomes
            // invulnerable and the super entity is cinematically locked.
            Events.Add(new GEvent("win", 0, 1, new TSynch(1, new TEventF("lose"), new TTime(2*60 + 34)),
                new EventAction[]
                {
                    new ABuff(ETargets.CIR, float.MaxValue, BuffManager.E_Invulnerability),
                    new ABuff(ETargets.SuperEntity, float.MaxValue, BuffManager.State_CinLock)
                }));

            // The mission ends one step after the end trigger, using its own clone of end.
            Events.Add(new GEvent(null, 0, 1, end.Clone(), 
                new AMissionEnd(FriendlyFaction, null, null, true)){TriggerDelay = 1});

            // Failure waits a TriggerDelay of 3, compared with 1 for the normal end.
            Events.Add(new GEvent(null, 0, 1, new TKill(ETargets.RostrumShield, 0), 
                new AMissionFailure("All Shields Destroyed")){TriggerDelay = 3});

            Events.Add(new GEvent(null, 0, 1, new TLivesDepleted(ETargets.Host, 1), 
                new AMissionFailure("Pico-Probe Destroyed")){TriggerDelay = 3});

            // Each bonus is a separate event keyed to "win", so every bonus whose condition holds
            // is awarded independently.
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"),
                new ABonusPlex(ETargets.Host, "Particle Commander", 2500, "Complete mission.")));

            Events.Add(new GEvent(null, 0, 1, new TSynch(1, 
                new TKill(ETargets.RostrumShield, 1), new TEventF("win")),
                new ABonusPlex(ETargets.Host, "Shields Up!", 5000, "Complete mission with all shield nodes intact.")));

            Events.Add(new GEvent(null, 0, 1, new TSynch(1, 
                new TDamage(null, ETargets.CIR, null, 1, true), new TEventF("win")),
                new ABonusPlex(ETargets.Host, "Flawless Defense", 7500, "Complete mission without allowing a single hit.")));

            // The shop gets a further clone of end, so it never shares the instance used by the
            // mission-end event.
            if(addShop)
                AddRandomShop(Events, ETargets.Host, end.Clone(), GetScenarioEQ(), GetScenarioHulls());

            // Only the Mission is returned; the events stay in Events.
            return m;
        }
    }
}
