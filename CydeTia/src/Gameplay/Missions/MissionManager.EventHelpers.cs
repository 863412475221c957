/*
 * Assembles mission events for the mission manager. Most helpers pair trigger.Clone() with one or
 * more actions in a new GEvent and append it to a list, while EntityRemoveLogic and DoHelperInvuln
 * return their event or action for the caller to place. The helpers lay out turret grids, coffin
 * and tomb graveyards and asteroid fields, buff and arm named ships, hold ships in place, and
 * drive the host's scrolling and rainbow power-up. CreateTurretField works through the class's
 * static row and offset fields, and AddScannerDifficultyLogic adds to the class's static Events
 * list rather than to a list it is given.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Managers;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Util.DataStructures;


using AB = CydeTia.Gameplay.Abilities.AbilityManager;
using BUFF = CydeTia.Gameplay.Buffs.BuffManager;
using ENTITY = CydeTia.Gameplay.Entities.EntityManager;
using DATA = CydeTia.Gameplay.Entities.Ships.WObjectData;
using CydeTia.Gameplay.Abilities.ConeAbilities;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        /// <summary>
        /// Adds one turret-spawn event per point of a staggered grid. Columns run from turretOffset
        /// to width minus turretOffset in steps of 1.25 times turretOffset, and rows run from 0 to
        /// the height in steps of turretOffset. For example, width 1000, height 400 and offset 200
        /// give columns at 200, 450 and 700, since 950 passes 800. Each column gets rows at 0, 200
        /// and 400, which makes nine turrets, and rows 0 and 2 shift right by 100.
        /// </summary>
        private static void CreateTurretField(List<GEvent> Events, EventTrigger trigger, string name, FactionType faction, RectangleF boundaries, float turretOffset, float piloting, float priority, params HullTemplateData[] templates)
        {
            // row and offset are shared static fields, so both are reset before the layout starts.
            row = 0;
            offset = 0;

            Vector2 spawnLocation;

            for (float i = turretOffset; i <= boundaries.Size.X - turretOffset; i += turretOffset * 1.25f)
            {
                // Restarting the row count for each column gives every column the same stagger
                // pattern.
                row = 0;
                for (float j = 0; j <= boundaries.Size.Y; j += turretOffset)
                {
                    offset = 0;
                    if (row % 2 == 0)
                    {
                        offset = turretOffset * 0.5f;
                    }

                    // j is subtracted, so rows step from TopLeft toward negative Y.
                    spawnLocation = boundaries.TopLeft + new Vector2(i + offset, -j);

                    Events.Add(new GEvent(null, 0, 1,
                        trigger.Clone(),
                        new ASpawnTemplateEntity(name, null, spawnLocation, faction, true, 1, priority, 1, piloting, 0.5f, .5f, 1f, 1, 0, 0, ENTITY.AI_Turret, templates)));

                    row++;
                }
            }
        }

        /// <summary>
        /// Puts everything into one event: a coffin grid, a tomb grid set back from it by the
        /// coffin scale along direction, facing coffins toward minus direction and tombs toward
        /// direction, and an endless buff on coffins owned by the tombs.
        /// </summary>
        private static void CreateGraveyard(List<GEvent> Events, EventTrigger trigger, Vector2 direction, RectangleF boundaries, int desiredAmount, float perpMultiplier = 1)
        {
            Vector2 unitDir = direction;

            // rows times perp is roughly desiredAmount, split in the rectangle's aspect ratio. For
            // example, 100 coffins in 400x100 gives rows = sqrt(100*0.25) = 5 and perp =
            // sqrt(100*4) = 20. The byte cast truncates, so the real count can fall below
            // desiredAmount.
            byte rows = (byte)Math.Sqrt(desiredAmount * (boundaries.Size.Y / boundaries.Size.X));
            byte perp = (byte)Math.Sqrt(desiredAmount * (boundaries.Size.X / boundaries.Size.Y));

            float spaceX = boundaries.Size.X / perp;
            float spaceY = (boundaries.Size.Y / rows) * perpMultiplier;

            // With perpMultiplier 1 the middle term drops out. In the 400x100 case with 5 rows,
            // spaceY is 20, so the grid starts at Bottom + 10 and half a column right of the
            // horizontal centre.
            Vector2 position = new Vector2(boundaries.Position.X + (boundaries.Size.X * 0.5f) + (spaceX * 0.5f), boundaries.Bottom + (boundaries.Size.Y * 0.5f) * (1 - perpMultiplier) + spaceY * 0.5f); //this places the coffins perpendicular to the entities

            Events.Add(new GEvent(null, 0, 1,
                        trigger.Clone(),
                        new AWObjectShape(WObjectShapeType.Grid, "coffin", null, position, Vector2.UnitX, spaceX, spaceY, rows, new WObjectShapeData(perp, DATA.Coffin)),
                        new AWObjectShape(WObjectShapeType.Grid, "tomb", null, position - (unitDir * DATA.Coffin.Scale), Vector2.UnitX, spaceX, spaceY, rows, new WObjectShapeData(perp, DATA.Tomb)),
                        new ATGen(ETargets.Coffin, e => { e.LookDir(-unitDir); }),
                        new ATGen(ETargets.Tomb, e => { e.LookDir(unitDir); }),
                        new ABuff(ETargets.Coffin, float.MaxValue, BUFF.G_Coffin) { Owner = ETargets.Tomb, Direction = new HalfVector2(Vector2.UnitX * (DATA.Coffin.Scale + DATA.Tomb.Scale)) }));
        }

        /// <summary>
        /// Returns the event instead of adding it. The trigger fires when targets enter the
        /// rectangle along direction, and after triggerDelay it plays the departure burst and sound
        /// on them and then prepares them for removal.
        /// </summary>
        private static GEvent EntityRemoveLogic(ETargets targets, Vector2 position, Vector2 direction, float length, float width = 125, byte numIntersections = 1, float triggerDelay = 1)
        {
            return new GEvent(null, 0, 1,
                        new TBRect(position, direction, length, width, targets, numIntersections, false, true),
                        new AParticleBurst(targets, Vector3.Zero, new Vector3(0, 1650, 0), BurstDataManager.L_ShipSpawn, DrawUtil.TargetReticleGreen, 1.0f, true, 1.0f, 0, 1.0f, 0f, 1.0f, (byte)1, SBType.Ability, "blinkDepart", false),
                        new ATGen(targets, e => { e.PrepareEntityForRemoval(true, false); })) { TriggerDelay = triggerDelay };
        }

        /// <summary>
        /// Makes Mavenbolt near-unkillable with the HP, damage-reduction and regen buffs, names it,
        /// and binds the five Sage abilities listed.
        /// </summary>
        private static void DoMavenboltLogic(List<GEvent> Events, EventTrigger trigger)
        {
            Events.Add(new GEvent(null, 0, 1,
                trigger.Clone(),
                new ABuff(ETargets.Mavenbolt, float.MaxValue, BUFF.S_HPBoost500, BUFF.S_DamageRecievedReduction75, BUFF.S_HPRegenMultiplier_9999, BUFF.E_SageHaste),
                new ATGen(ETargets.Mavenbolt, e => { e.Name = "Mavenbolt"; }),
                new ABindAbility(ETargets.Mavenbolt, AB.Sage_Break),
                new ABindAbility(ETargets.Mavenbolt, AB.Sage_Nova),
                new ABindAbility(ETargets.Mavenbolt, AB.Sage_SageSurge),
                new ABindAbility(ETargets.Mavenbolt, AB.Sage_SageCircle),
                new ABindAbility(ETargets.Mavenbolt, AB.Sage_Wave)));
        }

        /// <summary>
        /// Uses the same durability buffs as Mavenbolt plus the energy and heat power-ups, and
        /// binds only Sage_Nova.
        /// </summary>
        private static void DoSolipsoLogic(List<GEvent> Events, EventTrigger trigger)
        {
            Events.Add(new GEvent(null, 0, 1,
                trigger.Clone(),
                new ABuff(ETargets.Solipso, float.MaxValue, BUFF.S_HPBoost500, BUFF.S_DamageRecievedReduction75, BUFF.S_HPRegenMultiplier_9999, BUFF.S_PowerUpEnergy, BUFF.S_PowerUpHeat),
                new ATGen(ETargets.Solipso, e => { e.Name = "Solipso"; }),
                new ABindAbility(ETargets.Solipso, AB.Sage_Nova)));
        }

        /// <summary>
        /// Returns a bare action so the caller can put it in its own event; its buff set matches
        /// DoSolipsoLogic's.
        /// </summary>
        private static EventAction DoHelperInvuln(ETargets targets)
        {
            return new ABuff(targets, float.MaxValue, BUFF.S_HPBoost500, BUFF.S_HPRegenMultiplier_9999, BUFF.S_DamageRecievedReduction75, BUFF.S_PowerUpEnergy, BUFF.S_PowerUpHeat);
        }

        /// <summary>
        /// Each AWObject places between its min and max count of one asteroid size within
        /// spawnRadius of the targets, so the defaults give 1-3 small, 0-2 medium and 0-1 big.
        /// </summary>
        private static void AddAsteroids(List<GEvent> Events, EventTrigger trigger, ETargets targets, byte minSmall = 1, byte maxSmall = 3, byte minMed = 0, byte maxMed = 2, byte minBig = 0, byte maxBig = 1, float spawnRadius = 1250)
        {
            Events.Add(new GEvent(null, 0, 1,
                       trigger.Clone(),
                new AWObject(null, targets, Vector2.Zero, DATA.SmallAsteroid, spawnRadius, minSmall, maxSmall),
                new AWObject(null, targets, Vector2.Zero, DATA.MediumAsteroid, spawnRadius, minMed, maxMed),
                new AWObject(null, targets, Vector2.Zero, DATA.BigAsteroid, spawnRadius, minBig, maxBig)));
        }

        /// <summary>
        /// Builds one ABuff per target, all fired by a single event for the given duration; an
        /// empty targets array yields an event with no actions.
        /// </summary>
        private static void AddStopLogic(List<GEvent> Events, EventTrigger trigger, float duration, params ETargets[] targets)
        {
            EventAction[] actions = new EventAction[targets.Length];
            for (int i = 0; i < actions.Length; i++)
            {
                actions[i] = new ABuff(targets[i], duration, BUFF.F_MediumIgnoreMass, BUFF.State_CinLock);
            }
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(), actions));
        }

        /// <summary>
        /// Binds the four aux deploy abilities to target together, after triggerDelay.
        /// </summary>
        private static void DoCarrierAuxBayDeploy(List<GEvent> Events, EventTrigger trigger, ETargets target, float triggerDelay = 0)
        {
            Events.Add(new GEvent(null, 0, 1,
                        trigger.Clone(),
                        new ABindAbility(target, AB.MN_DeployAux1),
                        new ABindAbility(target, AB.MN_DeployAux2),
                        new ABindAbility(target, AB.MN_DeployAux3),
                        new ABindAbility(target, AB.MN_DeployAux4)) { TriggerDelay = triggerDelay });
        }

        /// <summary>
        /// Sets the host adrift with rotation disabled, then sets the scroll velocity and
        /// orientation and snaps the scroller to them. Then it registers Scroll_Update under the
        /// host's UID and starts the scroll control override.
        /// </summary>
        private static void DoScrollerLogic(List<GEvent> Events, EventTrigger trigger, Vector2 velocity, Vector2 direction, float speed = 40.0f)
        {
            Events.Add(new GEvent(null, 0, 1,
                            trigger.Clone(),
                new ABuff(ETargets.Host, float.MaxValue, BUFF.State_Adrift, BUFF.Gen_DisableRotate),
                new AGen(() =>
                    {
                        // The given velocity is divided by 60 before it is stored, so (0, -2400)
                        // becomes (0, -40).
                        ClientManager.Scroll_DesiredVelocity = velocity / 60.0f;
                        ClientManager.Scroll_DesiredOrientation = MathUtil.GetRotationFromDirection(direction);
                        ClientManager.Scroll_SetToDesired();
                    }),
                new ATGen(ETargets.Host, e => { ClientManager.SpecialCaseUpdates.Add(e.UID, ClientManager.Scroll_Update); }),
                new AGen(ClientManager.Scroll_InitControlOverride, false)));
        }

        /// <summary>
        /// Gives the host Time Swell on the right stick plus permanent power-up buffs, then
        /// cleanses and fully restores targets and binds an X ability by hull archetype. The nested
        /// branches pick Volley for Arsenal, Blossom for Caster, Charge for Grappler and Strike for
        /// Rogue, and Gun for Fighter and for any archetype not tested.
        /// </summary>
        private static void GoRainbowLogic(List<GEvent> Events, EventTrigger trigger, ETargets targets)
        {
            Events.Add(new GEvent(null, 0, 1, trigger.Clone(),
                new ABindAbility(ETargets.Host, AB.Sage_TimeSwell, ButtonType.RightStickButton),
                new ABuff(ETargets.Host, float.MaxValue, BUFF.S_HullRegenRainbow, BUFF.S_OverloadProtect),
                                new ABuff(ETargets.Host, float.MaxValue, BUFF.E_Unstoppable,
                            BUFF.E_SageHaste,
                            BUFF.S_Quicken25,
                            BUFF.S_HPBoost500,
                            BUFF.S_ShieldRegenMultiplier_100,
                            BUFF.S_PowerUpEnergy,
                            BUFF.S_PowerUpHeat),
                new ATGen(targets, e =>
                    {
                        // Debuffs and the Valkaros puppet buff are removed before FullRecover, so
                        // the recovery is not applied to a still-debuffed ship.
                        e.RemoveAllDebuffs();
                        e.RemoveBuffsByID(BUFF.V_ValkarosPuppet.ID);
                        e.FullRecover(false);

                        ClientManager.PlayGoRainbowMedia(e, float.MaxValue);
                    }),
                new ATBranch(targets, e => e.GetHull().Archetype == Archetype.Arsenal,
                    new ABindAbility(targets, AB.Rainbow_Volley, ButtonType.X),
                    new ATBranch(targets, e => e.GetHull().Archetype == Archetype.Caster,
                        new ABindAbility(targets, AB.Rainbow_Blossom, ButtonType.X),
                        new ATBranch(targets, e => e.GetHull().Archetype == Archetype.Fighter,
                            new ABindAbility(targets, AB.Rainbow_Gun, ButtonType.X),
                            new ATBranch(targets, e => e.GetHull().Archetype == Archetype.Grappler,
                                new ABindAbility(targets, AB.Rainbow_Charge, ButtonType.X),
                                new ATBranch(targets, e => e.GetHull().Archetype == Archetype.Rogue,
                                    new ABindAbility(targets, AB.Rainbow_Strike, ButtonType.X),
                                    new ABindAbility(targets, AB.Rainbow_Gun, ButtonType.X), 1, false), 1, false), 1, false), 1, false), 1, false)));
        }

        /// <summary>
        /// Gives the input prompt that matches the local ship's rainbow binding: Grappler hulls
        /// read "Archetype" and all others read "X".
        /// </summary>
        private static string GetRainbowCommand()
        {
            if (ClientManager.LocalShip.Hull.Archetype == Archetype.Grappler)
            {
                return "Ability Slot - Archetype";
            }
            return "Ability Slot - X";
        }

        /// <summary>
        /// Writes to the class's static Events list rather than to a passed list.
        /// </summary>
        private static void AddScannerDifficultyLogic(ETargets target, EventTrigger trigger)
        {
            Events.Add(new GEvent(null, 0, 1,
                                        trigger.Clone(),
                new ATGen(target, e =>
                    {
                        ConeAbility scanner = e.Abilities[AB.S_MN_ScannerBuoyCone.ID] as ConeAbility;
                        // The cone length is scaled in place by Lerp(0.6, 1.2, index / count).
                        // With four settings, index 2 gives t = 0.5 and a factor of 0.9. The
                        // highest index gives t = 0.75, so the factor tops out at 1.05, and each
                        // run of this action compounds the change.
                        scanner.Cone.Length *= MathHelper.Lerp(0.6f, 1.2f, (float)OptionsManager.GetCurrentDifficultyIndex() / (float)OptionsManager.DifficultySettings.Length);
                    })));
        }

        /// <summary>
        /// At time zero it hooks ScaleNpcBaseDamage into the direct-damage modifier.
        /// </summary>
        private static void AddRaceCollisionMitigation(List<GEvent> Events)
        {
            Events.Add(new GEvent(null, 0, 1, new TTime(0),
                new AGen(() =>
                    {
                        EventManager.ModifyDirectDamage += ScaleNpcBaseDamage;
                    }, true)));
        }
    }
}
