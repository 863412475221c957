/*
 * Builds the whole built-in hull catalog when the game starts. Each hull asset is loaded through
 * the game's content manager into a static field of the partial HullManager class. The code then
 * sets that hull's archetype, rank, display name, integrity, scale, mass and maneuverability, and
 * for some hulls particle and rotation overrides. After every hull is set, a fixed chain of setup
 * calls runs: per-archetype tables, archetype lists, veterancy nodes, power-up weights, the
 * built-in hull count, legacy ID maps, dev templates, names, coffin and tombstone model names,
 * descriptions, prebuilt data and the unlock backup. All of this writes shared static state, so
 * hull fields and tables read before Initialize returns are still unset.
 */
using System.Linq;
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Util;
using System.Security.Cryptography;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public static partial class HullManager
    {
        /// <summary>
        /// Loads every built-in hull and applies its gameplay stats, then builds the derived
        /// tables. The order matters: the Load calls must all finish before the archetype
        /// dictionaries, lists and counts are built from Hulls, and those must exist before
        /// descriptions, prebuilt data and the unlock backup.
        /// </summary>
        public static void Initialize(Microsoft.Xna.Framework.Game game)
        {
            #region Load Models

            #region Roster Ships

            #region Superiority

            // Each hull follows the same pattern: load the model, set its Archetype, then its
            // stats. The field name's letter and digit, such as F5, do not set Rank; Rank is
            // always assigned on its own line. Name is the display string and often differs from
            // the field name, so Mercury's field holds Name "Mercury", but F5_Onyx holds "Mech".
            F5_Mercury              = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\mercury");
            // Archetype is the value that the setup calls at the end of Initialize use to group
            // hulls, so every hull in this method sets it. A hull that skipped this line would
            // keep whatever Archetype the asset or the Hull type gave it, and it would be sorted
            // under that archetype.
            F5_Mercury.Archetype    = Archetype.Fighter;
                // Ships here use Rank 1 to 5 and turrets use 0. For fighters, Casters and Spook
                // hulls the chosen values follow Integrity, though nothing derives one from the
                // other: rank 1 has 80, rank 2 has 90, rank 3 has 100, rank 4 has 110, and rank 5
                // runs from 120 to 160, as Mercury's 120 shows.
                F5_Mercury.Rank             = 5;
                // Every hull in this method assigns Name, including turrets, drones and WObject. A
                // hull added here needs this line too, or it shows whatever Name the loaded asset
                // carries.
                F5_Mercury.Name             = "Mercury";
                // Integrity is an absolute number set per hull and is not scaled from any shared
                // value. The range in this method runs from WObject's 0 up to the Bull drone's
                // 500.
                F5_Mercury.Integrity        = 120;
                // DefaultScale is the render size and Mass is set on its own line, so the two can
                // differ, as they do for Elise (22 against 20).
                F5_Mercury.DefaultScale     = 20;
                F5_Mercury.Mass             = 20;
                // Fighters use 0.9 or 1, the top of the Maneuverability values in this method.
                // Other archetypes go lower, down to 0.45 for the Helion Duo hull and 0.35 for the
                // Bull drone.
                F5_Mercury.Maneuverability  = 1;
                // Only a few hulls set the particle scale mods. Every other hull keeps whatever
                // default the Hull type carries.
                F5_Mercury.AfterburnerParticleScaleMod = 1.5f;
                // The afterburner and engine scale mods are two separate values. Mercury is the
                // only fighter that sets either one, giving 1.5 and 1.2.
                F5_Mercury.EngineParticleScaleMod      = 1.2f;
            // Content.Load takes an asset path relative to the content root, with no file
            // extension, and throws if that asset was not built. A failure on any hull stops
            // Initialize at that point, so none of the tables at the end get built. The content
            // manager also caches by path, so two fields loaded from one path would share one Hull
            // and every stat set on it.
            F_Batwing               = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\batwing");
            F_Batwing.Archetype     = Archetype.Fighter;
                F_Batwing.Rank          = 5;
                F_Batwing.Name          = "Batwing";
                F_Batwing.Integrity     = 140;
                // At 28, Batwing has the largest DefaultScale and Mass of any fighter. The other
                // fighters run from 20 to 26.
                F_Batwing.DefaultScale  = 28;
                F_Batwing.Mass          = 28;
                F_Batwing.Maneuverability = 0.9f;
            F2_Elise                = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\elise");
            F2_Elise.Archetype      = Archetype.Fighter;
                // Elise is the only rank 2 fighter. The ladder of Integrity values in the Rank
                // comment above puts it at 90.
                F2_Elise.Rank           = 2;
                F2_Elise.Name           = "Elise";
                F2_Elise.Integrity      = 90;
                F2_Elise.DefaultScale   = 22;
                F2_Elise.Mass           = 20;
                F2_Elise.Maneuverability = 1;
            F_Isosceles             = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\isosceles");
            F_Isosceles.Archetype   = Archetype.Fighter;
                F_Isosceles.Rank        = 5;
                F_Isosceles.Name        = "Isosceles";
                F_Isosceles.Integrity   = 120;
                F_Isosceles.DefaultScale = 24;
                F_Isosceles.Mass         = 24;
                F_Isosceles.Maneuverability = 1;
            F_Lupine                = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\lupine");
            F_Lupine.Archetype      = Archetype.Fighter;
                F_Lupine.Rank           = 5;
                F_Lupine.Name           = "Lupine";
                F_Lupine.Integrity      = 160;
                F_Lupine.DefaultScale   = 25;
                F_Lupine.Mass           = 25;
                F_Lupine.Maneuverability = 1;
            // The asset name mech has no link to the field name F5_Onyx. Renaming the field does
            // not change which model loads; only this path decides that, and it must match the
            // built content.
            F5_Onyx                 = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\mech");
            F5_Onyx.Archetype       = Archetype.Fighter;
                F5_Onyx.Rank            = 5;
                F5_Onyx.Name            = "Mech";
                F5_Onyx.Integrity       = 160;
                F5_Onyx.DefaultScale    = 26;
                F5_Onyx.Mass            = 26;
                F5_Onyx.Maneuverability  = 0.9f;
            F4_Maverick             = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\propeller");
            F4_Maverick.Archetype   = Archetype.Fighter;
                F4_Maverick.Rank        = 4;
                F4_Maverick.Name        = "Propeller";
                F4_Maverick.Integrity   = 110;
                F4_Maverick.DefaultScale = 22;
                // All four fighters below rank 5 use the same size pair, DefaultScale 22 and Mass
                // 20: Trick Tail, Elise, Slide Wing and Propeller. The rank 5 fighters use scale
                // and mass from 20 to 28.
                F4_Maverick.Mass          = 20;
                F4_Maverick.Maneuverability = 1;
                // Maverick alone among fighters caps MaxXRotation, here at 0.66. The other
                // fighters keep the default.
                F4_Maverick.MaxXRotation  = 0.66f;
            F_Rocket               = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\rocket");
            F_Rocket.Archetype     = Archetype.Fighter;
                F_Rocket.Rank      = 5;
                F_Rocket.Name      = "Rocket";
                F_Rocket.Integrity = 120;
                F_Rocket.DefaultScale = 22;
                F_Rocket.Mass         = 22;
                // Rocket, Batwing and Mech are the only fighters below full maneuverability, each
                // at 0.9.
                F_Rocket.Maneuverability = 0.9f;
            F3_Ericthonius          = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\slideWing");
            F3_Ericthonius.Archetype = Archetype.Fighter;
                F3_Ericthonius.Rank      = 3;
                F3_Ericthonius.Name      = "Slide Wing";
                F3_Ericthonius.Integrity = 100;
                F3_Ericthonius.DefaultScale = 22;
                F3_Ericthonius.Mass          = 20;
                F3_Ericthonius.Maneuverability = 1;
            F1_Perigee              = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\trickTail");
            F1_Perigee.Archetype    = Archetype.Fighter;
                F1_Perigee.Rank         = 1;
                F1_Perigee.Name         = "Trick Tail";
                F1_Perigee.Integrity    = 80;
                F1_Perigee.DefaultScale = 22;
                F1_Perigee.Mass          = 20;
                F1_Perigee.Maneuverability = 1;
            F_TriHull               = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\triHull");
            F_TriHull.Archetype     = Archetype.Fighter;
                F_TriHull.Rank          = 5;
                F_TriHull.Name          = "Tri-Hull";
                F_TriHull.Integrity     = 140;
                F_TriHull.DefaultScale  = 24;
                F_TriHull.Mass          = 24;
                F_TriHull.Maneuverability = 1;
            #endregion


            #region Caster

            // Most Casters use DefaultScale 30 and Mass 30. The two heaviest, Legacy and Super
            // Caster, use 36 and 40, and Zephyr is the smallest at 26 and 24.
            C3_Bodkin              = game.Content.Load<Hull>("Models\\Hulls\\Caster\\arrowCaster");
            C3_Bodkin.Archetype    = Archetype.Caster;
                C3_Bodkin.Rank     = 3;
                C3_Bodkin.Name     = "Arrow";
                C3_Bodkin.Integrity = 100;
                C3_Bodkin.DefaultScale = 30;
                C3_Bodkin.Mass         = 30;
                // Casters mostly use Maneuverability 0.8. Lancer and Zephyr use 0.9, and the
                // heavier Legacy and Super Caster drop to 0.75.
                C3_Bodkin.Maneuverability = 0.8f;
            C_Lancer              = game.Content.Load<Hull>("Models\\Hulls\\Caster\\lancer");
            C_Lancer.Archetype    = Archetype.Caster;
                C_Lancer.Rank     = 5;
                C_Lancer.Name     = "Lancer";
                C_Lancer.Integrity = 160;
                C_Lancer.DefaultScale = 30;
                C_Lancer.Mass         = 30;
                C_Lancer.Maneuverability = 0.9f;
            C_Legacy              = game.Content.Load<Hull>("Models\\Hulls\\Caster\\legacy");
            C_Legacy.Archetype    = Archetype.Caster;
                C_Legacy.Rank     = 5;
                C_Legacy.Name     = "Legacy";
                C_Legacy.Integrity = 160;
                C_Legacy.DefaultScale = 36;
                C_Legacy.Mass         = 40;
                // 3f/4 is float division, giving 0.75. Writing 3/4 would use integer division and
                // give 0.
                C_Legacy.Maneuverability = 3f/4;
            C_Manta               = game.Content.Load<Hull>("Models\\Hulls\\Caster\\manta");
            C_Manta.Archetype     = Archetype.Caster;
                C_Manta.Rank      = 5;
                C_Manta.Name      = "Manta";
                C_Manta.Integrity = 120;
                C_Manta.DefaultScale = 30;
                C_Manta.Mass         = 30;
                C_Manta.Maneuverability = 0.8f;
            C_Squid               = game.Content.Load<Hull>("Models\\Hulls\\Caster\\squid");
            C_Squid.Archetype     = Archetype.Caster;
                C_Squid.Rank      = 5;
                C_Squid.Name      = "Squid";
                C_Squid.Integrity = 120;
                C_Squid.DefaultScale = 30;
                C_Squid.Mass         = 30;
                // 4f/5 evaluates to 0.8, the same value written directly on the other casters.
                C_Squid.Maneuverability = 4f/5;
            C5_Maven              = game.Content.Load<Hull>("Models\\Hulls\\Caster\\superCaster");
            C5_Maven.Archetype    = Archetype.Caster;
                C5_Maven.Rank     = 5;
                C5_Maven.Name     = "Super Caster";
                C5_Maven.Integrity = 160;
                C5_Maven.DefaultScale = 36;
                C5_Maven.Mass         = 40;
                // Super Caster ends up with the same Integrity (160), DefaultScale (36), Mass (40)
                // and Maneuverability (0.75) as Legacy. Here the two differ only in model, Rank
                // line and Name.
                C5_Maven.Maneuverability = 3f/4;
            C2_Ternion            = game.Content.Load<Hull>("Models\\Hulls\\Caster\\tricaster");
            C2_Ternion.Archetype  = Archetype.Caster;
                C2_Ternion.Rank   = 2;
                C2_Ternion.Name   = "Tri";
                C2_Ternion.Integrity = 90;
                C2_Ternion.DefaultScale = 30;
                C2_Ternion.Mass         = 30;
                C2_Ternion.Maneuverability = 0.8f;
            C_Varius              = game.Content.Load<Hull>("Models\\Hulls\\Caster\\varius");
            C_Varius.Archetype    = Archetype.Caster;
                // Varius gets Rank 4 even though its field name has no digit. A_Bandolier and
                // G_Cube are the same, so hull ranks can't be read from field names.
                C_Varius.Rank     = 4;
                C_Varius.Name     = "Varius";
                C_Varius.Integrity = 110;
                C_Varius.DefaultScale = 30;
                C_Varius.Mass         = 30;
                C_Varius.Maneuverability = 0.8f;
            C1_Saruhaim           = game.Content.Load<Hull>("Models\\Hulls\\Caster\\yCaster");
            C1_Saruhaim.Archetype = Archetype.Caster;
                C1_Saruhaim.Rank  = 1;
                C1_Saruhaim.Name  = "Y Caster";
                C1_Saruhaim.Integrity = 80;
                C1_Saruhaim.DefaultScale = 30;
                C1_Saruhaim.Mass         = 30;
                C1_Saruhaim.Maneuverability = 0.8f;
            C5_Zephyr              = game.Content.Load<Hull>("Models\\Hulls\\Caster\\zephyr");
            C5_Zephyr.Archetype    = Archetype.Caster;
                C5_Zephyr.Rank     = 5;
                C5_Zephyr.Name     = "Zephyr";
                C5_Zephyr.Integrity = 120;
                // Zephyr is the one Caster whose Mass (24) is below its DefaultScale (26). The
                // other Casters have Mass equal to or above their scale.
                C5_Zephyr.DefaultScale = 26;
                C5_Zephyr.Mass         = 24;
                C5_Zephyr.Maneuverability = 0.9f;
            #endregion
            #region Arsenal
            // Arsenal hulls carry Mass 40 to 54 and Maneuverability from 0.525 to 0.775. That
            // makes them heavier and slower than the fighters, Casters, Spook hulls and Grapplers
            // above and below.
            A_Bandolier            = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\bandolier");
            A_Bandolier.Archetype  = Archetype.Arsenal;
                A_Bandolier.Rank   = 4;
                A_Bandolier.Name   = "Bandolier";
                A_Bandolier.Integrity = 175;
                A_Bandolier.DefaultScale = 40;
                A_Bandolier.Mass         = 50;
                A_Bandolier.Maneuverability = 0.525f;
            A2_Enkidu              = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\bicar");
            A2_Enkidu.Archetype    = Archetype.Arsenal;
                // In Arsenal, Integrity does not follow the fighter ladder. Pipework at rank 1 and
                // Bi-Car at rank 2 both have 100, Kaeron at rank 3 has 150, and Bandolier at rank
                // 4 has 175.
                A2_Enkidu.Rank     = 2;
                A2_Enkidu.Name     = "Bi-Car";
                A2_Enkidu.Integrity = 100;
                A2_Enkidu.DefaultScale = 40;
                A2_Enkidu.Mass         = 50;
                A2_Enkidu.Maneuverability = 0.525f;
            A_Bulldog              = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\bulldog");
            A_Bulldog.Archetype    = Archetype.Arsenal;
                A_Bulldog.Rank     = 5;
                A_Bulldog.Name     = "Bulldog";
                A_Bulldog.Integrity = 200;
                A_Bulldog.DefaultScale = 44;
                A_Bulldog.Mass         = 50;
                A_Bulldog.Maneuverability = 0.525f;
            A_DarkStorm            = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\darkStorm");
            A_DarkStorm.Archetype  = Archetype.Arsenal;
                A_DarkStorm.Rank   = 5;
                A_DarkStorm.Name   = "Dark Storm";
                A_DarkStorm.Integrity = 160;
                A_DarkStorm.DefaultScale = 38;
                A_DarkStorm.Mass         = 42;
                A_DarkStorm.Maneuverability = 0.625f;
            A_DSD                  = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\dsd");
            A_DSD.Archetype        = Archetype.Arsenal;
                A_DSD.Rank         = 5;
                A_DSD.Name         = "DSD";
                A_DSD.Integrity    = 160;
                A_DSD.DefaultScale = 30;
                A_DSD.Mass         = 40;
                // At 0.775, DSD has the highest Arsenal Maneuverability. It also has the smallest
                // Arsenal DefaultScale, 30, against a Mass of 40.
                A_DSD.Maneuverability = 0.775f;
            A_Flash                = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\flashArsenal");
            A_Flash.Archetype      = Archetype.Arsenal;
                A_Flash.Rank       = 5;
                A_Flash.Name       = "Flash";
                A_Flash.Integrity  = 200;
                A_Flash.DefaultScale = 36;
                A_Flash.Mass         = 42;
                A_Flash.Maneuverability = 0.725f;
            A3_Charon              = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\kaeron");
            A3_Charon.Archetype    = Archetype.Arsenal;
                A3_Charon.Rank     = 3;
                A3_Charon.Name     = "Kaeron";
                A3_Charon.Integrity = 150;
                A3_Charon.DefaultScale = 40;
                A3_Charon.Mass         = 50;
                A3_Charon.Maneuverability = 0.525f;
            A1_Churchill           = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\pipework");
            A1_Churchill.Archetype = Archetype.Arsenal;
                A1_Churchill.Rank  = 1;
                A1_Churchill.Name  = "Pipework";
                A1_Churchill.Integrity = 100;
                A1_Churchill.DefaultScale = 40;
                A1_Churchill.Mass         = 42;
                A1_Churchill.Maneuverability = 0.55f;
            A5_Hadrian              = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\squareCannon");
            A5_Hadrian.Archetype    = Archetype.Arsenal;
                A5_Hadrian.Rank     = 5;
                A5_Hadrian.Name     = "Square Cannon";
                // Square Cannon is rank 5 but has Integrity 125, which is below Kaeron's 150 at
                // rank 3. This shows again that Rank does not set Integrity.
                A5_Hadrian.Integrity = 125;
                A5_Hadrian.DefaultScale = 40;
                A5_Hadrian.Mass         = 50;
                A5_Hadrian.Maneuverability = 0.525f;
            A_Strata               = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\strata");
            A_Strata.Archetype     = Archetype.Arsenal;
                A_Strata.Rank      = 5;
                A_Strata.Name      = "Strata";
                A_Strata.Integrity = 200;
                A_Strata.DefaultScale = 46;
                // Strata's 54 is the largest Mass among non-Duo ships in this method, and its
                // scale of 46 is the largest Arsenal scale.
                A_Strata.Mass         = 54;
                A_Strata.Maneuverability = 0.525f;
            #endregion

            #region Spook
            // The Spook region's hulls are assigned Archetype.Rogue, not a Spook archetype. The
            // folder name and the archetype name differ.
            R5_Aozora                  = game.Content.Load<Hull>("Models\\Hulls\\Spook\\clawSail");
            R5_Aozora.Archetype        = Archetype.Rogue;
                R5_Aozora.Rank         = 5;
                R5_Aozora.Name         = "Claw Sail";
                R5_Aozora.Integrity    = 120;
                R5_Aozora.DefaultScale = 34;
                R5_Aozora.Mass         = 32;
                // 7f/8 is float division, giving 0.875. Writing 7/8 would give integer 0.
                R5_Aozora.Maneuverability = 7f/8;
            R1_Istreya                 = game.Content.Load<Hull>("Models\\Hulls\\Spook\\eggSpook");
            R1_Istreya.Archetype       = Archetype.Rogue;
                R1_Istreya.Rank        = 1;
                R1_Istreya.Name        = "Egg";
                R1_Istreya.Integrity   = 80;
                R1_Istreya.DefaultScale = 24;
                // Most Spook hulls pair DefaultScale 24 with Mass 30, so they are heavier than
                // their drawn size would suggest. Claw Sail and Saucer reverse this with 34 and
                // 32.
                R1_Istreya.Mass        = 30;
                R1_Istreya.Maneuverability = 0.8f;
            R_Ghostwing                = game.Content.Load<Hull>("Models\\Hulls\\Spook\\ghostWing");
            R_Ghostwing.Archetype      = Archetype.Rogue;
                R_Ghostwing.Rank       = 5;
                R_Ghostwing.Name       = "Ghost";
                R_Ghostwing.Integrity  = 120;
                R_Ghostwing.DefaultScale = 24;
                R_Ghostwing.Mass         = 30;
                R_Ghostwing.Maneuverability = 0.8f;
            R4_Krang                   = game.Content.Load<Hull>("Models\\Hulls\\Spook\\krang");
            R4_Krang.Archetype         = Archetype.Rogue;
                R4_Krang.Rank          = 4;
                R4_Krang.Name          = "Krang";
                R4_Krang.Integrity     = 110;
                R4_Krang.DefaultScale  = 24;
                R4_Krang.Mass          = 30;
                R4_Krang.Maneuverability = 0.8f;
            R3_Scarab                  = game.Content.Load<Hull>("Models\\Hulls\\Spook\\scarab");
            R3_Scarab.Archetype        = Archetype.Rogue;
                R3_Scarab.Rank         = 3;
                R3_Scarab.Name         = "Scarab";
                R3_Scarab.Integrity    = 100;
                R3_Scarab.DefaultScale = 24;
                R3_Scarab.Mass         = 30;
                R3_Scarab.Maneuverability = 0.8f;
            R_Star                     = game.Content.Load<Hull>("Models\\Hulls\\Spook\\star");
            R_Star.Archetype           = Archetype.Rogue;
                R_Star.Rank            = 5;
                R_Star.Name            = "Star";
                R_Star.Integrity       = 160;
                R_Star.DefaultScale    = 27;
                R_Star.Mass            = 30;
                // Star's 0.85 sits between the usual Spook value of 0.8 and Claw Sail's 0.875.
                R_Star.Maneuverability = 0.85f;
            R2_Vex                     = game.Content.Load<Hull>("Models\\Hulls\\Spook\\stinger");
            R2_Vex.Archetype           = Archetype.Rogue;
                R2_Vex.Rank            = 2;
                R2_Vex.Name            = "Stinger";
                R2_Vex.Integrity       = 90;
                R2_Vex.DefaultScale    = 24;
                R2_Vex.Mass            = 30;
                R2_Vex.Maneuverability = 0.8f;
            R_WingedSaucer             = game.Content.Load<Hull>("Models\\Hulls\\Spook\\wingedSaucer");
            R_WingedSaucer.Archetype   = Archetype.Rogue;
                R_WingedSaucer.Rank    = 5;
                R_WingedSaucer.Name    = "Saucer";
                R_WingedSaucer.Integrity = 160;
                R_WingedSaucer.DefaultScale = 34;
                R_WingedSaucer.Mass         = 32;
                // At 0.75, Saucer is the least maneuverable Spook hull.
                R_WingedSaucer.Maneuverability = 0.75f;
            R_Shai                          = game.Content.Load<Hull>("Models\\Hulls\\Spook\\shai");
            R_Shai.Archetype                = Archetype.Rogue;
                R_Shai.Rank                 = 5;
                R_Shai.Name                 = "Shai";
                R_Shai.Integrity            = 120;
                R_Shai.DefaultScale         = 22;
                R_Shai.Mass                 = 24;
                // Shai is the smallest Spook hull, with scale 22 and mass 24, and also one of the
                // most agile at 0.9.
                R_Shai.Maneuverability      = 0.9f;
            // Aqualine loads from the Superiority folder but is set as Rogue. Its Archetype comes
            // from this line, not from where the model lives.
            R5_Aqualine                = game.Content.Load<Hull>("Models\\Hulls\\Superiority\\eagle");
            R5_Aqualine.Archetype      = Archetype.Rogue;
                R5_Aqualine.Rank       = 5;
                R5_Aqualine.Name       = "Eagle";
                R5_Aqualine.Integrity  = 150;
                R5_Aqualine.DefaultScale = 24;
                R5_Aqualine.Mass = 26;
                // Eagle is the only hull under Archetype.Rogue set to full Maneuverability 1.
                R5_Aqualine.Maneuverability = 1f;
            #endregion

            #region Grappler
            // Grapplers step Integrity by 25 per rank: Quad at 1 has 100, 3c at 2 has 125, Viper
            // at 3 has 150 and Cube at 4 has 175. Rank 5 Grapplers range from 160 to 200. Every
            // Grappler keeps DefaultScale equal to Mass.
            G1_Quad                    = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\quad");
            G1_Quad.Archetype          = Archetype.Grappler;
                G1_Quad.Rank           = 1;
                G1_Quad.Name           = "Quad";
                G1_Quad.Integrity      = 100;
                G1_Quad.DefaultScale   = 30;
                G1_Quad.Mass           = 30;
                G1_Quad.Maneuverability = 0.9f;
            G_Scorpion                 = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\scorpion");
            G_Scorpion.Archetype         = Archetype.Grappler;
                G_Scorpion.Rank          = 5;
                G_Scorpion.Name          = "Scorpion";
                G_Scorpion.Integrity     = 160;
                G_Scorpion.DefaultScale  = 30;
                G_Scorpion.Mass          = 30;
                G_Scorpion.Maneuverability = 0.9f;
            G_Snarl                    = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\snarl");
            G_Snarl.Archetype          = Archetype.Grappler;
                G_Snarl.Rank           = 5;
                G_Snarl.Name           = "Snarl";
                G_Snarl.Integrity      = 200;
                G_Snarl.DefaultScale   = 34;
                G_Snarl.Mass           = 34;
                // Snarl is the largest Grappler at 34, and the only one down at 0.8
                // Maneuverability.
                G_Snarl.Maneuverability = 0.8f;
            G2_Link                    = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\threeC");
            G2_Link.Archetype          = Archetype.Grappler;
                G2_Link.Rank           = 2;
                G2_Link.Name           = "3c";
                G2_Link.Integrity      = 125;
                G2_Link.DefaultScale   = 30;
                G2_Link.Mass           = 30;
                G2_Link.Maneuverability = 0.9f;
            G_Cube                     = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\cube");
            G_Cube.Archetype           = Archetype.Grappler;
                G_Cube.Rank            = 4;
                G_Cube.Name            = "Cube";
                G_Cube.Integrity       = 175;
                G_Cube.DefaultScale    = 30;
                G_Cube.Mass            = 30;
                G_Cube.Maneuverability = 0.9f;
            G_Spider                   = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\spider");
            G_Spider.Archetype         = Archetype.Grappler;
                G_Spider.Rank          = 5;
                G_Spider.Name          = "Spider";
                G_Spider.Integrity     = 200;
                G_Spider.DefaultScale  = 30;
                G_Spider.Mass          = 30;
                // Spider and Luciern use 0.85, slightly below the 0.9 most Grapplers share.
                G_Spider.Maneuverability = 0.85f;
            G3_Spade                   = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\viper");
            G3_Spade.Archetype         = Archetype.Grappler;
                G3_Spade.Rank          = 3;
                G3_Spade.Name          = "Viper";
                G3_Spade.Integrity     = 150;
                G3_Spade.DefaultScale  = 30;
                G3_Spade.Mass          = 30;
                G3_Spade.Maneuverability = 0.9f;
            G5_Luciern                    = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\luciern");
            G5_Luciern.Archetype          = Archetype.Grappler;
                G5_Luciern.Rank           = 5;
                G5_Luciern.Name           = "Luciern";
                G5_Luciern.Integrity      = 160;
                G5_Luciern.DefaultScale   = 30;
                G5_Luciern.Mass           = 30;
                G5_Luciern.Maneuverability = 0.85f;
            G5_Wyveros                    = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\wyveros");
            G5_Wyveros.Archetype          = Archetype.Grappler;
                G5_Wyveros.Rank           = 5;
                G5_Wyveros.Name           = "Wyveros";
                G5_Wyveros.Integrity      = 160;
                G5_Wyveros.DefaultScale   = 26;
                G5_Wyveros.Mass           = 26;
                // Wyveros is the smallest Grappler at 26, and the only one at full Maneuverability
                // 1.
                G5_Wyveros.Maneuverability = 1f;
            G5_Ginclear                  = game.Content.Load<Hull>("Models\\Hulls\\Grappler\\axe");
            G5_Ginclear.Archetype          = Archetype.Grappler;
                G5_Ginclear.Rank           = 5;
                G5_Ginclear.Name           = "Axe";
                G5_Ginclear.Integrity      = 200;
                G5_Ginclear.DefaultScale   = 30;
                G5_Ginclear.Mass           = 30;
                G5_Ginclear.Maneuverability = 0.9f;
            #endregion

            #region Duo

            // Odysseus loads its model from the Arsenal folder but is given Archetype.Duo.
            Duo_Odysseus             = game.Content.Load<Hull>("Models\\Hulls\\Arsenal\\carion");
            Duo_Odysseus.Archetype   = Archetype.Duo;
                // Carrion is the only Duo hull below Rank 5. It is also the only Duo hull that
                // sets no particle or MaxXRotation overrides, so it keeps the Hull type's defaults
                // for those.
                Duo_Odysseus.Rank    = 3;
                Duo_Odysseus.Name    = "Carrion";
                Duo_Odysseus.Integrity = 175;
                Duo_Odysseus.DefaultScale = 50;
                // 57 is the largest Mass in this method, shared only with Helion.
                Duo_Odysseus.Mass         = 57;
                Duo_Odysseus.Maneuverability = 0.475f;
            Duo_Helion             = game.Content.Load<Hull>("Models\\Hulls\\Duo\\helion");
            Duo_Helion.Archetype   = Archetype.Duo;
                Duo_Helion.Rank    = 5;
                Duo_Helion.Name    = "Helion";
                Duo_Helion.Integrity = 200;
                Duo_Helion.DefaultScale = 54;
                Duo_Helion.Mass         = 57;
                Duo_Helion.Maneuverability = 0.45f;
                // For the afterburner particle scale, this Duo hull takes the shared
                // MassMultiplier value, where other hulls use a literal number.
                Duo_Helion.AfterburnerParticleScaleMod = MassMultiplier;
                Duo_Helion.EngineParticleScaleMod      = 1.15f;
                // Only Duo hulls set the particle velocity mods. All five that do use 80 for the
                // afterburner and 70 for the engine.
                Duo_Helion.AfterburnerParticleVelocityMod = 80;
                Duo_Helion.EngineParticleVelocityMod      = 70;
                // Every Duo hull that caps MaxXRotation uses 0.2. That is well below Propeller's
                // 0.66 and above Vortop's 0.
                Duo_Helion.MaxXRotation  = 0.2f;
            Duo_Hydralance             = game.Content.Load<Hull>("Models\\Hulls\\Duo\\hydralance");
            Duo_Hydralance.Archetype   = Archetype.Duo;
                Duo_Hydralance.Rank    = 5;
                Duo_Hydralance.Name    = "Hydralance";
                Duo_Hydralance.Integrity = 200;
                Duo_Hydralance.DefaultScale = 50;
                // Mass takes a float here, 47.5, so Mass is not limited to whole numbers.
                Duo_Hydralance.Mass         = 47.5f;
                Duo_Hydralance.Maneuverability = 0.675f;
                // Hydralance, Helion and Wolf Angel each take MassMultiplier as it stands when
                // their line runs. Mont Azul and Umbrageist use a fixed 1.5 instead.
                Duo_Hydralance.AfterburnerParticleScaleMod = MassMultiplier;
                Duo_Hydralance.EngineParticleScaleMod      = 1.15f;
                Duo_Hydralance.AfterburnerParticleVelocityMod = 80;
                Duo_Hydralance.EngineParticleVelocityMod      = 70;
                Duo_Hydralance.MaxXRotation  = 0.2f;
            Duo_MontAzul                     = game.Content.Load<Hull>("Models\\Hulls\\Duo\\montAzul");
            Duo_MontAzul.Archetype           = Archetype.Duo;
                Duo_MontAzul.Rank            = 5;
                Duo_MontAzul.Name            = "Mont Azul";
                Duo_MontAzul.Integrity       = 150;
                Duo_MontAzul.DefaultScale    = 48;
                // The Mass of 45.6 sits below DefaultScale 48, as Hydralance's 47.5 sits below its
                // 50.
                Duo_MontAzul.Mass            = 45.6f;
                // 3f/5 evaluates to 0.6.
                Duo_MontAzul.Maneuverability = 3f/5;
                Duo_MontAzul.AfterburnerParticleScaleMod = 1.5f;
                Duo_MontAzul.EngineParticleScaleMod      = 1.3f;
                Duo_MontAzul.AfterburnerParticleVelocityMod = 80;
                Duo_MontAzul.EngineParticleVelocityMod      = 70;
                Duo_MontAzul.MaxXRotation    = 0.2f;
            Duo_WolfAngel               = game.Content.Load<Hull>("Models\\Hulls\\Duo\\wolfAngel");
            Duo_WolfAngel.Archetype     = Archetype.Duo;
                Duo_WolfAngel.Rank      = 5;
                Duo_WolfAngel.Name      = "Wolf Angel";
                Duo_WolfAngel.Integrity = 150;
                Duo_WolfAngel.DefaultScale = 48;
                // Wolf Angel is the lightest Duo hull at 38 and the most agile at 0.75. Its
                // DefaultScale of 48 matches Mont Azul and Umbrageist.
                Duo_WolfAngel.Mass         = 38;
                Duo_WolfAngel.Maneuverability = 0.75f;
                Duo_WolfAngel.AfterburnerParticleScaleMod = MassMultiplier;
                Duo_WolfAngel.EngineParticleScaleMod      = 1.15f;
                Duo_WolfAngel.AfterburnerParticleVelocityMod = 80;
                Duo_WolfAngel.EngineParticleVelocityMod      = 70;
                Duo_WolfAngel.MaxXRotation  = 0.2f;
            // Umbrageist repeats every value Mont Azul sets: Integrity 150, scale 48, mass 45.6,
            // maneuverability 0.6 and the same particle and rotation numbers. Here the two differ
            // only in model and Name.
            Duo_Umbrageist                 = game.Content.Load<Hull>("Models\\Hulls\\Duo\\umbrageist");
            Duo_Umbrageist.Archetype       = Archetype.Duo;
                Duo_Umbrageist.Rank        = 5;
                Duo_Umbrageist.Name        = "Umbrageist";
                Duo_Umbrageist.Integrity   = 150;
                Duo_Umbrageist.DefaultScale = 48;
                Duo_Umbrageist.Mass         = 45.6f;
                Duo_Umbrageist.Maneuverability = 3f/5;
                Duo_Umbrageist.AfterburnerParticleScaleMod = 1.5f;
                Duo_Umbrageist.EngineParticleScaleMod      = 1.3f;
                Duo_Umbrageist.AfterburnerParticleVelocityMod = 80;
                Duo_Umbrageist.EngineParticleVelocityMod      = 70;
                Duo_Umbrageist.MaxXRotation    = 0.2f;

            #endregion

            #region Turrets

            // All turrets share DefaultScale 18, Mass 18 and Maneuverability 1. Only Integrity
            // sets them apart, from 50 for Turret and Caracol up to 75 for Deluxe.
            T_Turret                 = game.Content.Load<Hull>("Models\\Hulls\\Turrets\\turret1");
            T_Turret.Archetype       = Archetype.Turret;
                // Turrets use Rank 0, below the 1 to 5 range given to ships.
                T_Turret.Rank        = 0;
                T_Turret.Name        = "Turret";
                T_Turret.Integrity   = 50;
                T_Turret.DefaultScale = 18;
                T_Turret.Mass         = 18;
                T_Turret.Maneuverability = 1f;
            T_Caracol                 = game.Content.Load<Hull>("Models\\Hulls\\Turrets\\caracol");
            T_Caracol.Archetype       = Archetype.Turret;
                T_Caracol.Rank        = 0;
                T_Caracol.Name        = "Caracol";
                T_Caracol.Integrity   = 50;
                T_Caracol.DefaultScale = 18;
                T_Caracol.Mass         = 18;
                T_Caracol.Maneuverability = 1f;
            T_Deluxe                  = game.Content.Load<Hull>("Models\\Hulls\\Turrets\\deluxe");
            T_Deluxe.Archetype        = Archetype.Turret;
                T_Deluxe.Rank         = 0;
                T_Deluxe.Name         = "Deluxe";
                // At 75, Deluxe has the highest turret Integrity. Dual and Vortop have 60.
                T_Deluxe.Integrity    = 75;
                T_Deluxe.DefaultScale = 18;
                T_Deluxe.Mass         = 18;
                T_Deluxe.Maneuverability = 1f;
            T_Dual                   = game.Content.Load<Hull>("Models\\Hulls\\Turrets\\dual");
            T_Dual.Archetype         = Archetype.Turret;
                T_Dual.Rank          = 0;
                T_Dual.Name          = "Dual";
                T_Dual.Integrity     = 60;
                T_Dual.DefaultScale  = 18;
                T_Dual.Mass          = 18;
                T_Dual.Maneuverability = 1f;
            T_Vortop                 = game.Content.Load<Hull>("Models\\Hulls\\Turrets\\vortop");
            T_Vortop.Archetype       = Archetype.Turret;
                T_Vortop.Rank        = 0;
                T_Vortop.Name        = "Vortop";
                T_Vortop.Integrity   = 60;
                T_Vortop.DefaultScale = 18;
                T_Vortop.Mass         = 18;
                T_Vortop.Maneuverability = 1f;
                // Vortop sets MaxXRotation to 0, so it gets no X rotation at all. The other
                // turrets keep the default.
                T_Vortop.MaxXRotation = 0;
            #endregion

            #region Drones

            // Drones use Rank 1 except Hapty, which is set to 5. Salt Shaker and Pico Probe are
            // the only drones that leave the Model's specular settings untouched.
            D_SaltShaker                = game.Content.Load<Hull>("Models\\Hulls\\Drones\\saltShaker");
            D_SaltShaker.Archetype      = Archetype.Drone;
                D_SaltShaker.Rank       = 1;
                D_SaltShaker.Name       = "Salt Shaker";
                D_SaltShaker.Integrity  = 60;
                D_SaltShaker.DefaultScale = 18;
                D_SaltShaker.Mass         = 18;
                D_SaltShaker.Maneuverability = 1f;
            D_PicoProbe                = game.Content.Load<Hull>("Models\\Hulls\\Drones\\picoProbe");
            D_PicoProbe.Archetype      = Archetype.Drone;
                D_PicoProbe.Rank       = 1;
                D_PicoProbe.Name       = "Pico Probe";
                D_PicoProbe.Integrity  = 60;
                D_PicoProbe.DefaultScale = 18;
                D_PicoProbe.Mass         = 18;
                D_PicoProbe.Maneuverability = 1f;
            D_EscapePod                = game.Content.Load<Hull>("Models\\Hulls\\Drones\\escapePod");
                // The specular settings go on the loaded Model right after Load and before the
                // stats. They change the shared model instance that Load returned.
                D_EscapePod.Model.SpecularColor = new Vector3(0.15f, 0.1f, 0.075f);
                D_EscapePod.Model.SpecularPower = 12;
            D_EscapePod.Archetype      = Archetype.Drone;
                D_EscapePod.Rank       = 1;
                D_EscapePod.Name       = "Escape Pod";
                D_EscapePod.Integrity  = 100;
                D_EscapePod.DefaultScale = 18;
                D_EscapePod.Mass         = 24;
                D_EscapePod.Maneuverability = 1f;
            D_Messenger                = game.Content.Load<Hull>("Models\\Hulls\\Drones\\hyperMessenger");
                // Escape Pod, Hyper Messenger, B.E.V-0, Hapty and Drone all repeat the same
                // SpecularColor and SpecularPower 12. Changing the drone look therefore means
                // editing each copy.
                D_Messenger.Model.SpecularColor = new Vector3(0.15f, 0.1f, 0.075f);
                D_Messenger.Model.SpecularPower = 12;
            D_Messenger.Archetype      = Archetype.Drone;
                D_Messenger.Rank       = 1;
                D_Messenger.Name       = "Hyper Messenger";
                D_Messenger.Integrity  = 100;
                D_Messenger.DefaultScale = 30;
                D_Messenger.Mass         = 20;
                D_Messenger.Maneuverability = 1f;
            D_Bull                     = game.Content.Load<Hull>("Models\\Hulls\\Drones\\bull");
                D_Bull.Model.SpecularColor = new Vector3(0.15f, 0.1f, 0.075f);
                D_Bull.Model.SpecularPower = 12;
            D_Bull.Archetype           = Archetype.Drone;
                D_Bull.Rank            = 1;
                D_Bull.Name            = "B.E.V-0";
                // At 500, this is the highest Integrity in this method, more than twice the 200
                // that the sturdiest ships get.
                D_Bull.Integrity       = 500;
                // The Bull's DefaultScale of 160 is far larger than its Mass of 50, so scale and
                // mass are kept independent here as well.
                D_Bull.DefaultScale    = 160;
                D_Bull.Mass            = 50;
                // The Bull's 0.35 is the lowest Maneuverability of any hull here, below Helion's
                // 0.45.
                D_Bull.Maneuverability = 0.35f;
            D_Hapty                    = game.Content.Load<Hull>("Models\\Hulls\\Drones\\hapty");
                D_Hapty.Model.SpecularColor = new Vector3(0.15f, 0.1f, 0.075f);
                D_Hapty.Model.SpecularPower = 12;
            D_Hapty.Archetype          = Archetype.Drone;
                // Hapty alone among drones gets Rank 5, and it pairs that with Integrity 200.
                D_Hapty.Rank           = 5;
                D_Hapty.Name           = "Hapty";
                D_Hapty.Integrity      = 200;
                D_Hapty.DefaultScale   = 18;
                D_Hapty.Mass           = 24;
                D_Hapty.Maneuverability = 1f;
            D_Dronebee                 = game.Content.Load<Hull>("Models\\Hulls\\Drones\\dronebee");
                D_Dronebee.Model.SpecularColor = new Vector3(0.15f, 0.1f, 0.075f);
                D_Dronebee.Model.SpecularPower = 12;
            D_Dronebee.Archetype       = Archetype.Drone;
                D_Dronebee.Rank        = 1;
                D_Dronebee.Name        = "Drone";
                D_Dronebee.Integrity   = 120;
                D_Dronebee.DefaultScale = 24;
                D_Dronebee.Mass         = 24;
                // The Drone is the only drone under full Maneuverability apart from the Bull, at
                // 0.9.
                D_Dronebee.Maneuverability = 0.9f;
            #endregion
            #endregion



            // WObject has Integrity 0 and Mass 0, unlike any other hull, and DefaultScale 1. It is
            // added to Hulls like the rest, so it is counted in MaxDefaultHullCount.
            WObject               = game.Content.Load<Hull>("Models\\Hulls\\WObject\\wObject");
            // WObject gets its own Archetype.WObject, so the archetype-keyed steps below file it
            // apart from every ship, turret and drone.
            WObject.Archetype     = Archetype.WObject;
                WObject.Rank      = 1;
                WObject.Name      = "WObject";
                WObject.Integrity = 0;
                WObject.DefaultScale = 1;
                WObject.Mass         = 0;
                // With Maneuverability 1 and Mass 0, WObject takes nothing from the mass-based
                // values the other hulls carry.
                WObject.Maneuverability = 1f;
            #endregion

            #region Hull Mods

            // The engine and afterburner dictionaries are keyed by archetype, so they are built
            // only after every hull above has its Archetype set. The per-hull particle mods
            // assigned earlier are properties on single hulls and sit beside these per-archetype
            // tables.
            InitializeEngineAndAfterburnerByArchetypeDictionaries();

            #endregion
            // The archetype lists group hulls by the Archetype value set on each one during
            // loading. A hull whose Archetype is changed after this call will not move to the
            // other list.
            InitializeArchetypeLists();
            // Veterancy nodes are added automatically here, once the archetype lists exist.
            DoAutomaticVeterancyNodeAddition();
            // Power-up weights are per archetype, so they also depend on the archetype lists built
            // just before.
            InitializePowerUpWeightsByArchetype();
            // MaxDefaultHullCount is taken from Hulls.Count here, after every built-in hull has
            // loaded and before LoadDevHullTemplates runs. Moving this line below that call would
            // let the count include whatever the dev templates add.
            MaxDefaultHullCount = Hulls.Count;
            // Legacy-to-ID mappings are built after the count is fixed and all built-in hulls
            // exist, so every legacy entry can map onto a loaded hull.
            InitLegacyToIDDictionaries();


            // Dev templates load only after MaxDefaultHullCount has been captured, so they stay
            // outside the built-in count.
            LoadDevHullTemplates();

            // This passes ClientManager.Game.Content and not the game parameter's Content, unlike
            // the other loads in this method.
            LoadHullNames(ClientManager.Game.Content);
            // The coffin names are every asset in Models\SimpleModels whose name, split at '_',
            // starts with "coffin". For example "coffin_02" matches, while "coffinLid" does not,
            // because its first segment is the whole name. The match is case-sensitive.
            CoffinNames = CollectionUtil.GetFilteredAssetNamesInFolder(game.Content, "Models\\SimpleModels\\", s => s.Split('_')[0] == "coffin", "*").ToArray();
            // Tombstone names use the same rule with the prefix "tomb". "tomb_a" matches and
            // "tombstone_a" does not.
            TombStoneNames = CollectionUtil.GetFilteredAssetNamesInFolder(game.Content, "Models\\SimpleModels\\", s => s.Split('_')[0] == "tomb", "*").ToArray();

            // Descriptions come after names and lists, so every hull they describe has already
            // loaded.
            InitializeHullDescriptions();
            // Prebuilt data is set up after names, descriptions and dev templates are in place,
            // and before the unlock backup that the next call takes.
            InitializePrebuiltData();
            // The unlock backup is taken last, after all hulls, dev templates and prebuilt data
            // exist, so it covers the full set.
            CreateUnlockBackup();
        }
    }
}
