/*
 * Small static callbacks grouped into regions named by scene numbers, each doing one scripted
 * step. They come in a few shapes: no-argument actions that move the camera, scale entity
 * lighting, play audio or effects, or clear camera moves; actions on an Entity that rename, turn,
 * spawn, heal, strip debuffs, or queue it for removal; predicates over entities, abilities or
 * equipment; and functions that build hint text. Several of them share state through
 * ClientManager.LocalShip, CameraManager.ActiveCamera and CurrentMission.ValidAbilityCheck. When
 * more than one callback assigns that check, the last assignment run decides which abilities the
 * player may use.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Gameplay.Abilities;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.FieldAbilities;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Buffs;

using CydeTia.Gameplay.Input;

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region DECLARATIONS

        /// <summary>
        /// Deals a tenth of the entity's own maximum HP as direct damage with a null source, so an
        /// entity with MaxHP 800 takes 80 no matter what its current HP is.
        /// </summary>
        private static void DealWarpDamage(Entity e)
        {
            e.DealDirectDamage(null, (float)(e.MaxHP * .1f), e.UID, Vector2.Zero, true);
        }

        #endregion
        #region MISSION SELECT
        #endregion
        #region TUTORIAL

        /// <summary>
        /// Each hint builder reads the binding from InputManager at call time, so the text shows
        /// the player's current key or button for that slot even after rebinding.
        /// </summary>
        private static string ChroneonHarvestHint()
        {
            return "It's best to begin by harvesting a swarm of chroneons with the antimatter beam. (["
                + InputManager.GetMap("Ability Slot - X") + "] button)";
        }

        private static string ChroneonFreezeHint()
        {
            return "Use the chroneon beam to freeze particles, and use them as barriers. (["
                + InputManager.GetMap("Ability Slot - A") + "] button)";
        }

        private static string ChroneonBurstHint()
        {
            return "A chroneon burst will release all the chroneons you've amassed, but its timely use can be pivotal. (["
                + InputManager.GetMap("Ability Slot - B") + "] button)";
        }

        /// <summary>
        /// Entity filter that accepts every entity it is given.
        /// </summary>
        private static bool AcceptAnyEntity(Entity e)
        {
            return true;
        }

        #endregion
        #region 3000

        #endregion
        #region 602

        #endregion
        #region 604

        #endregion
        #region 302

        #endregion
        #region 608


        #endregion
        #region 609

        #endregion
        #region 610

        
        private static void MoveCameraToShip610()
        {
            // Points the active camera at the local player's ship.
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void SetupSolipso(Entity e)
        {
            e.Name = "Solipso";
            // Turns the entity toward whatever ETargets.Host resolves to.
            e.LookAt(ETargets.Host);
        }

        private static string AbilityCoreString()
        {
            return "Let's try it out!  Press ["
                + InputManager.GetMap("Ability Slot - Sage")
                + "] to activate your corona.";
        }

        private static string AbilityCoreStringB()
        {
            return "Press [" + InputManager.GetMap("Ability Slot - Sage") + "] to activate your corona.";
        }
        
        private static void VanishAndRemove(Entity e)
        {
            // The vanish ability is forced first and removal is queued afterwards, so the entity
            // still exists when the activation is issued.
            e.ForceAbilityActivation(AbilityManager.S_Vanish.ID, 1, 0, false);
            e.PrepareEntityForRemoval(true, false);
        }

        private static void RemoveDebuffs610(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void OpenStorePage()
        {
            ClientManager.OpenWebPage("http://store.steampowered.com/app/258010/");
        }

        private static void DimLighting610()
        {
            // Scales entity lighting by 0.675; the other scene setups use smaller factors between
            // 0.125 and 0.4.
            SatelliteManager.MultiplyEntityLighting(.675f);
        }

        private static void MoveCameraToShip610B()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void SpawnEntity610(Entity e)
        {
            e.Spawn(true, false);
        }

        private static void FaceUp610(Entity e)
        {
            // Faces the entity along (0, -1), the opposite of FaceDown610, which uses
            // Vector2.UnitY, i.e. (0, 1).
            e.LookDir(new Vector2(0, -1));
        }

        private static void RemoveDebuffs610B(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void PlayCrunchSong()
        {
            AudioManager.PlaySong("theCrunch");
        }

        private static void NameKruegler(Entity e)
        {
            e.Name = "King Kruegler";
        }

        private static void FaceDown610(Entity e)
        {
            e.LookDir(Vector2.UnitY);
        }

        /// <summary>
        /// Ability filter that allows every ability except the amp shields; the comparison is by
        /// ID, not by reference.
        /// </summary>
        private static bool ShieldCheck(Ability ability)
        {
            return ability.ID != AbilityManager.Def_AmpShields.ID;
        }

        #endregion
        #region 611
        private static void SetupScene611()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.25f);
        }

        private static void SetupZarix611(Entity e)
        {
            e.LookDir(new Vector2(-1, 0));
            e.Name = "Zarix";
            // FullRecover runs after naming and turning; Zarix612 and Zarix612B apply the same
            // name and recovery without the turn.
            e.FullRecover(false);
        }

        private static void RemoveDebuffs611(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void CopyEnkiduState(Entity e)
        {
            // Takes the first ID that ETargets.Enkidu resolves to and copies that entity's
            // SimulationState onto e. The call needs at least one resolved target, and that ID
            // must be present in ClientManager.EByID.
            e.SimulationState = ClientManager.EByID[ETargets.Enkidu.GetTargets(false)[0]].SimulationState;
        }

        private static void RemoveEntity611(Entity e)
        {
            e.PrepareEntityForRemoval(true, false);
        }

        private static void RemoveDebuffs611B(Entity e)
        {
            e.RemoveAllDebuffs();
        }


        private static string ReloadHint()
        {
            // The slot binding fills the {0} placeholder.
            return string.Format("When you're empty, press [{0}], and you'll consume a good bit of energy to reload.",
                InputManager.GetMap("Ability Slot - Up"));
        }

        private static string CycleCoreHint()
        {
            return string.Format("You can cycle your power core with by pressing [{0}] if you need more energy.",
                InputManager.GetMap("Ability Slot - Down"));
        }
        #endregion
        #region 612


        private static void SetupScene612()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.25f);
        }

        private static void SetupZarix612(Entity e)
        {
            e.Name = "Zarix";
            e.FullRecover(false);
        }

        private static bool HasFewerKills(Entity e)
        {
            // Strictly less, so an entity whose kill count ties the local ship's does not pass.
            return e.KillCount < ClientManager.LocalShip.KillCount;
        }

        private static bool IsCruiserStrike(Ability ability)
        {
            // Matches only the cruiser strike ability, by ID.
            return ability.ID == AbilityManager.F_CruiserStrike.ID;
        }

        private static void SetupScene612B()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.225f);
        }

        private static void SetupZarix612B(Entity e)
        {
            e.Name = "Zarix";
            e.FullRecover(false);
        }

        private static void ActivateCruiserStrike(Entity e)
        {
            // Forces the cruiser strike on this entity; ActivateCruiserStrike and VanishAndRemove
            // pass the same 1, 0, false arguments to ForceAbilityActivation.
            e.ForceAbilityActivation(AbilityManager.F_CruiserStrike.ID, 1, 0, false);
        }

        private static string ManualTargetHint()
        {
            return string.Format("[{0}] to manually select a target.",
                InputManager.GetMap("Target"));
        }

        private static string CallStrikeHint()
        {
            return string.Format("Once you have the target, press [{0}] to call in the strike.",
                InputManager.GetMap("Ability Slot - LB_A"));
        }

        private static string TargetTrashHint()
        {
            // Two placeholders: {0} is the target binding and {1} is the strike binding.
            return string.Format("Target a piece of trash [{0}], then call in a strike [{1}].",
                InputManager.GetMap("Target"),
                InputManager.GetMap("Ability Slot - LB_A"));
        }
        #endregion
        #region 613
        /// <summary>
        /// Sets the entity's own cruiser strike radius to three times the template's radius. The
        /// value comes from AbilityManager.F_CruiserStrike, not from the entity's current radius,
        /// so calling it again gives the same result instead of compounding. The entity must
        /// already hold a CruiserStrike under that ID for the lookup and cast to succeed.
        /// </summary>
        private static void StrikeRadius613(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).Radius =
                AbilityManager.F_CruiserStrike.Radius * 3;
        }

        /// <summary>
        /// Damage per tick becomes a tenth of the template's. With a template value of 50, the
        /// entity's strike deals 5 per tick.
        /// </summary>
        private static void StrikeDamage613(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).DamagePerTick =
                AbilityManager.F_CruiserStrike.DamagePerTick * .1f;
        }

        /// <summary>
        /// Sets the cooldown to a flat 20 instead of deriving it from the template, unlike the
        /// radius and damage setters.
        /// </summary>
        private static void StrikeCooldown613(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).Cooldown =
                20;

        }

        private static void RemoveDebuffs613(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        #endregion
        #region 614
        /// <summary>
        /// Across regions 613, 614, 621, 623, 625 and 629 the radius multiplier falls through 3,
        /// 2.5, 2, 1.5, 1.25 and 1. Over the same regions the damage multiplier rises through 0.1,
        /// 0.15, 0.25, 0.6, 0.9 and 1.
        /// </summary>
        private static void StrikeRadius614(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).Radius =
                AbilityManager.F_CruiserStrike.Radius * 2.5f;
        }

        private static void StrikeDamage614(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).DamagePerTick =
                AbilityManager.F_CruiserStrike.DamagePerTick * .15f;
        }
        #endregion
        #region 621
        private static void StrikeRadius621(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).Radius =
                AbilityManager.F_CruiserStrike.Radius * 2;
        }

        private static void StrikeDamage621(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).DamagePerTick =
                AbilityManager.F_CruiserStrike.DamagePerTick * .25f;
        }
        #endregion
        #region 623
        private static void StrikeRadius623(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).Radius =
                AbilityManager.F_CruiserStrike.Radius * 1.5f;
        }
        private static void StrikeDamage623(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).DamagePerTick =
                AbilityManager.F_CruiserStrike.DamagePerTick * .6f;
        }
        #endregion
        #region 625
        private static void StrikeRadius625(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).Radius =
                AbilityManager.F_CruiserStrike.Radius * 1.25f;
        }
        private static void StrikeDamage625(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).DamagePerTick =
                AbilityManager.F_CruiserStrike.DamagePerTick * .9f;
        }

        #endregion
        #region 629

        /// <summary>
        /// Multiplying by 1 restores the template radius, which undoes any larger radius set by an
        /// earlier region.
        /// </summary>
        private static void StrikeRadius629(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).Radius =
                AbilityManager.F_CruiserStrike.Radius * 1;
        }
        /// <summary>
        /// Copies the template's damage per tick unchanged.
        /// </summary>
        private static void StrikeDamage629(Entity e)
        {
            ((CruiserStrike)e.Abilities[AbilityManager.F_CruiserStrike.ID]).DamagePerTick =
                AbilityManager.F_CruiserStrike.DamagePerTick;
        }
        #endregion
        #region 631
        private static void MoveCameraToShip631()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
        }

        private static void NameZarix631(Entity e)
        {
            e.Name = "Zarix";
        }

        private static string DefendCruiserHint()
        {
            return string.Format("Defend cruiser. Destroy all enemy cruisers. Press [{0}] to call a Cruiser Strike.",
                InputManager.GetMap("Ability Slot - LB_A"));
        }

        /// <summary>
        /// Equipment passes only when its unlock rank is at most 1 and it either has no ability or
        /// has one that is not a deploy ability. The null check comes first, so equipment without
        /// an ability never dereferences it.
        /// </summary>
        private static bool IsBasicNonDeployEquipment(Equipment e)
        {
            return e.GetUnlockRank() <= 1 && (e.Ability == null || !e.Ability.IsDeployAbility);
        }
        #endregion
        #region 632
        private static void SetupScene632()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.4f);
        }

        private static void StopPiloting632(Entity e)
        {
            // Calls SetPiloting with 0 on the entity; StopPiloting632B does the same.
            e.SetPiloting(0);
        }

        private static void StopPiloting632B(Entity e)
        {
            e.SetPiloting(0);
        }

        private static void NameZarix632(Entity e)
        {
            e.Name = "Zarix";
        }

        private static void RemoveEntity632(Entity e)
        {
            e.PrepareEntityForRemoval(true, false);
        }

        private static string LongbowTurretHint()
        {
            return string.Format("Press [{0}] to deploy a Longbow Turret; they've got good range.",
                InputManager.GetMap("Ability Slot - LB_A"));
        }
        private static string PhotocasterTurretHint()
        {
            return string.Format("[{0}] deploys a Repeating Photocaster Turret, which shreds hulls up close.",
                InputManager.GetMap("Ability Slot - LB_X"));
        }
        private static string SnareBuoyHint()
        {
            return string.Format("[{0}] drops a Snare Buoy that slows enemies down.",
                InputManager.GetMap("Ability Slot - LB_B"));
        }
        private static string MaintenanceDroneHint()
        {
            return string.Format("And [{0}] drops a Maintenance Drone that heals friendlies in the area.",
                InputManager.GetMap("Ability Slot - LB_Y"));
        }

        private static void RemoveDebuffs632(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        #endregion
        #region 634
        private static void ClearCameraMoves()
        {
            // Empties CameraManager.CameraMoves.
            CameraManager.CameraMoves.Clear();
        }

        private static bool IsProjectileAbility(Ability abil)
        {
            // Ability filter that passes abilities flagged as projectile abilities.
            return abil.IsProjectileAbility;
        }

        private static bool IsHostileDeployAbility(Ability abil)
        {
            // Both conditions must hold: a deploy ability with a friendly or other non-hostile
            // alignment fails, and so does a hostile ability that is not deployed.
            return abil.IsDeployAbility && abil.Alignment == AbilityAlignment.Hostile;
        }
        #endregion
        #region 636

        private static void SetupScene636()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.2f);
        }

        private static void NameZarix636(Entity e)
        {
            e.Name = "Zarix";
        }
        #endregion
        #region 627

        private static void SetupScene627()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.2f);
        }

        private static void RemoveDebuffs627(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void RemoveDebuffs627B(Entity e)
        {
            e.RemoveAllDebuffs();
        }

        private static void RemoveEntity627(Entity e)
        {
            e.PrepareEntityForRemoval(true, false);
        }
        #endregion
        #region 601

        /// <summary>
        /// The steps run in order: name, spawn, one Update, then forcing the decoy ring at
        /// ETargets.Host. The entity is updated once after spawning and before the ability is
        /// forced on it.
        /// </summary>
        private static void SetupRoyalGuard(Entity e)
        {
            e.Name = "Royal Guard";
            e.Spawn(true, false);
            e.Update();
            e.ForceAbilityActivation(AbilityManager.A_DecoyRing.ID, ETargets.Host, false);
        }

        private static void SetupKingSlagga(Entity e)
        {
            e.Name = "King Slagga";
            e.Spawn(true, false);
            // Unlike the royal guard, this entity is spawned and turned toward the host without
            // any forced ability.
            e.LookAt(ETargets.Host);
        }
        #endregion
        #region 316

        private static void PlayAutex316()
        {
            // Region 315 and region 317 each have a callback that plays the same post-process
            // effect.
            PostProcessManager.PlayMohmishAutex();
        }
        #endregion
        #region 316-1

        private static void SetupScene316()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.2f);
        }
        #endregion
        #region 315

        private static string DecoyHint315()
        {
            return "You'll wanna use our decoy abilities, bound to [" + InputManager.GetMap("Ability Slot - Y")
                + "] and [" + InputManager.GetMap("Ability Slot - Archetype") + "].";
        }

        private static string GeminiLaserHint315()
        {
            return "As for our weapons, let's go shoot a piece of trash with our Gemini Laser, bound to ["
                + InputManager.GetMap("Ability Slot - X") + "], and I'll explain.";
        }

        private static void PlayAutex315()
        {
            PostProcessManager.PlayMohmishAutex();
        }
        #endregion
        #region 315-1
        private static void RemoveDebuffs315(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static string ShootTrashHint()
        {
            return "Shoot a piece of trash with your Gemini Laser. Bound to ["
                + InputManager.GetMap("Ability Slot - X") + "].";
        }
        private static void AllowGeminiLaser315()
        {
            // Replaces the mission's ability filter so that only the Gemini Laser passes. Every
            // ability stays blocked except that one until another callback assigns the check
            // again.
            CurrentMission.ValidAbilityCheck = delegate(Ability ability)
            {
                return ability.ID == AbilityManager.L_Gemini.ID;
            };
        }
        private static bool HasOneBeacon(Entity e)
        {
            // Passes once at least one beacon owner is recorded on the entity; HasBeacon, with
            // Count > 0, tests the same condition.
            return e.BeaconOwnerUIDs.Count >= 1;
        }

        private static string SecondBeaconHint()
        {
            return "Place a second Gemini Beacon on the piece of trash. Use Gemini Laser bound to ["
                + InputManager.GetMap("Ability Slot - X") + "].";
        }
        private static bool HasTwoBeacons(Entity e)
        {
            // Needs two or more recorded beacon owners. This is the second step after HasOneBeacon
            // in the 315 sequence.
            return e.BeaconOwnerUIDs.Count >= 2;
        }

        private static string FireGeminiSalvoHint()
        {
            return "Press [" + InputManager.GetMap("Ability Slot - A") + "] to fire our Gemini Salvo.";
        }
        private static string ConsumeBeaconsHint()
        {
            return "Consume your Gemini Beacons using your Gemini Salvo, bound to [" +
                InputManager.GetMap("Ability Slot - A") + "].";
        }
        private static void AllowGeminiSeekers315()
        {
            // Narrows the filter to Gemini Seekers alone, which disallows the laser allowed
            // earlier.
            CurrentMission.ValidAbilityCheck = delegate(Ability ability)
            {
                return ability.ID == AbilityManager.P_GeminiSeekers.ID;
            };
        }

        private static string PhotocasterHint()
        {
            return "We also have a Photocaster bound to [" +
                InputManager.GetMap("Ability Slot - B") + "], it's handy for close encounters.";
        }
        private static void AllowAllAbilities()
        {
            // Lifts the restriction by accepting every ability.
            CurrentMission.ValidAbilityCheck = delegate(Ability ability)
            {
                return true;
            };
        }

        #endregion
        #region 317
        private static void PlayAutex317()
        {
            PostProcessManager.PlayMohmishAutex();
        }
        private static string DecoyHint317()
        {
            // Reads the ability names from the local ship's Y and right-stick-flick bindings when
            // called. The text therefore reflects whatever is equipped in those slots, not fixed
            // names.
            return "We have " + ClientManager.LocalShip.BoundAbilityName(ButtonType.Y)
                + " bound to [" + InputManager.GetMap("Ability Slot - Y")
                + "], and " + ClientManager.LocalShip.BoundAbilityName(ButtonType.RightStickFlick)
                + " bound to [" + InputManager.GetMap("Ability Slot - Archetype") + "].";
        }
        #endregion
        #region 318
        private static void SetupScene318()
        {
            CameraManager.ActiveCamera.MoveTo(ClientManager.LocalShip);
            SatelliteManager.MultiplyEntityLighting(.125f);
        }

        private static void LoadTrashModels()
        {
            // Trailers are loaded and initialized before the trash pieces.
            HullManager.LoadAndInitTrailers();
            HullManager.LoadAndInitTrashPieces();
        }

        private static void SetupScanner(Entity e)
        {
            // Randomizes the scanner's rotation before forcing its scanner cone ability, so the
            // forced ability starts from that random facing.
            e.RandomRotate();
            e.ForceAbilityActivation(AbilityManager.S_MN_ScannerBuoyCone.ID, 1, 0, false);
            e.Name = "Scanner";
        }

        private static void FaceLeft318(Entity e)
        {
            e.LookDir(new Vector2(-1f, 0));
        }
        #endregion
        #region 318
        private static void AllowGeminiLaser318()
        {
            CurrentMission.ValidAbilityCheck = delegate(Ability ability)
            {
                return ability.ID == AbilityManager.L_Gemini.ID;
            };
        }

        private static bool HasBeacon(Entity e)
        {
            return e.BeaconOwnerUIDs.Count > 0;
        }

        private static void AllowNoAbilities()
        {
            // Rejects every ability, locking the player out until a later callback assigns a
            // permissive check.
            CurrentMission.ValidAbilityCheck = delegate(Ability ability)
            {
                return false;
            };
        }

        private static string LockedOnHint()
        {
            return "Locked-on, press [" + InputManager.GetMap("Ability Slot - A") + "] to fire.";
        }

        private static void AllowGeminiSeekers318()
        {
            // This is the same seekers-only filter as AllowGeminiSeekers315, assigned for scene
            // 318.
            CurrentMission.ValidAbilityCheck = delegate(Ability ability)
            {
                return ability.ID == AbilityManager.P_GeminiSeekers.ID;
            };
        }

        private static string FireSalvoHint318()
        {
            return "Press [" + InputManager.GetMap("Ability Slot - A") + "] to fire salvo.";
        }

        private static void RemoveDebuffs318(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void RemoveDebuffs318B(Entity e)
        {
            e.RemoveAllDebuffs();
        }
        private static void RemoveEntity318(Entity e)
        {
            // Queues the entity for removal with the same arguments as the other removal
            // callbacks.
            e.PrepareEntityForRemoval(true, false);
        }

        
        #endregion
    }
}
