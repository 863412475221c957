/*
 * Loads mission-specific hulls and textures (trailers, Rostrum, Management, Big Top, MOBA) from
 * the active gameplay screen's content manager. Each hull goes into a static field or list of
 * HullManager, with its specular, archetype, rank, integrity, mass, scale and texture maps set.
 * Several loaders return early while their key hull is still in Hulls, and they call each other:
 * LoadMOBA pulls in the base, outpost, tower, Management and coffin loaders. The shared-values
 * section builds legacy-name-to-ID maps and per-archetype ID lists from the already-filled Hulls,
 * equipment and ability collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.GameStateManagement;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public static partial class HullManager
    {
        #region Load/Init Trailers
        /// <summary>
        /// Loads every trailer piece into its category list and TrailersByName. The guard skips all
        /// work while the first Centers hull is still in Hulls, so a repeat call in the same
        /// session changes nothing.
        /// </summary>
        static public void LoadAndInitTrailers( )
        {
            // Needs an active gameplay screen, because every asset comes from its content manager.
            var content = GameScreenManager.ActiveGameplayScreen.Content;

            //we already init'd this
            if (Centers != null && Hulls.Contains(Centers[0]))
                return;
            
            // Both textures must be loaded before the pieces, since LoadTrailerPiece applies them
            // to every piece it loads.
            TrailerColor = content.Load<Texture2D>("Models\\Hulls\\Trailers\\trailers_c");
            TrailerEmissive = content.Load<Texture2D>("Models\\Hulls\\Trailers\\trailers_e");

            // Recreated on each full load because LoadTrailerPiece uses Add, which would throw on
            // a filename left over from an earlier load.
            TrailersByName = new Dictionary<string, Hull>();

            // New lists are created so a reload replaces the old entries instead of appending a
            // second copy of every piece.
            Centers = new List<Hull>();
            Outskirts = new List<Hull>();
            TrailerStores = new List<Hull>();
            TrailerFactories = new List<Hull>();
            SingleTrailers = new List<Hull>();
            TetherPoles = new List<Hull>();

            //Not included in random crap added to maps:
            LoadTrailerPiece(content, Centers, "saturnWheel", TrashScale * 2, 1);

            //Included in random crap added to maps:
            LoadTrailerPiece(content, Outskirts, "hub1", TrashScale, 3);
            // The weights leave Outskirts with 9 entries: hub1 three times, hub2 three times,
            // cluster1 twice and cluster2 once.
            LoadTrailerPiece(content, Outskirts, "hub2", TrashScale, 3);
            LoadTrailerPiece(content, Outskirts, "cluster1", TrashScale, 2);
            LoadTrailerPiece(content, Outskirts, "cluster2", TrashScale);
            LoadTrailerPiece(content, TrailerStores, "shopCluster1", TrashScale);
            LoadTrailerPiece(content, TrailerStores, "shopCluster2", TrashScale);
            LoadTrailerPiece(content, TrailerStores, "shopCluster3", TrashScale);
            LoadTrailerPiece(content, TrailerFactories, "factoryCluster1", TrashScale);
            LoadTrailerPiece(content, TrailerFactories, "factoryCluster2", TrashScale);
            LoadTrailerPiece(content, TrailerFactories, "factoryCluster3", TrashScale);
            // SingleTrailers ends with 19 entries: nine houses at weight 2 plus starshiner once.
            LoadTrailerPiece(content, SingleTrailers, "airstream", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "clamHouseBlue", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "clamHouseRed", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "houseBlue", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "houseBrown", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "houseWithGarageBlue", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "houseWithGarageYellow", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "smallHouseBeige", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "smallHouseGreen", TrailerScale, 2);
            LoadTrailerPiece(content, SingleTrailers, "starshiner", TrailerScale, 1);
            LoadTrailerPiece(content, TetherPoles, "tetherPole", TetherPoleScale);
            LoadTrailerPiece(content, TetherPoles, "tetherPole2", TetherPoleScale);
        }
        /// <summary>
        /// Loads one trailer model, makes it a fixed, effectively indestructible super entity with
        /// the shared trailer textures, and adds it timesToAdd times to the given list. Each entry
        /// is the same Hull instance, so a change to one entry shows in all of them.
        /// </summary>
        static private void LoadTrailerPiece(ContentManager content, List<Hull> hulls, string filename, float scale, int timesToAdd = 1)
        {
            var hull = content.Load<Hull>("Models\\Hulls\\Trailers\\" + filename);
            hull.Name = filename;
            hull.Model.SpecularColor = new Vector3(.115f, .145f, .19f);
            hull.Model.SpecularPower = 12f;
            hull.Archetype = Archetype.SuperEntity;
            hull.Rank = 5;
            // float.MaxValue integrity combines with zero maneuverability and no X rotation to
            // keep trailer pieces in place and intact.
            hull.Integrity = float.MaxValue;
            hull.Mass = 3000;
            hull.Maneuverability = 0f;
            hull.MaxXRotation = 0f;
            hull.AngularVelocityRatioEaseSpeed = 0.0125f;

            // Every faction's colour and emissive map gets the same trailer textures, so faction
            // does not change how a trailer looks.
            hull.Model.SetAllColorMaps(TrailerColor);
            hull.Model.SetAllEmissiveMaps(TrailerEmissive);
            hull.DefaultScale = scale;
            for (int i = 0; i < timesToAdd; i++)
                hulls.Add(hull);

            // Registered once per filename whatever the weight; a repeated filename would make Add
            // throw.
            TrailersByName.Add(filename, hull);
        }
        #endregion
        #region Load/Init Rostrum
        /// <summary>
        /// Has no already-loaded guard. Each call reloads the shared Rostrum textures, launcher and
        /// shield through LoadRostrumDefaults before loading the time level.
        /// </summary>
        static public void LoadRostrumTimeLevel()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;
            // Must come first, because RostrumHullDefaults reads the RostrumColor and
            // RostrumEmissive textures that LoadRostrumDefaults sets.
            LoadRostrumDefaults( );

            Rost_TimeLevel = screen.Content.Load<Hull>("Models\\Hulls\\Rostrum\\timeLevel");
            RostrumHullDefaults(Rost_TimeLevel);
            Rost_TimeLevel.Rank = 5;
            Rost_TimeLevel.MaxXRotation = 0f;
            Rost_TimeLevel.Name = "Rostrum Time Level";
            Rost_TimeLevel.DefaultScale = 1200;
            // A maneuverability of 1 lets this level turn, unlike the command level, which gets
            // MathUtil.Epsilon.
            Rost_TimeLevel.Maneuverability = 1f;
        }
        static public void LoadRostrumCommandLevel()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;
            LoadRostrumDefaults( );

            Rost_CommandLevel = screen.Content.Load<Hull>("Models\\Hulls\\Rostrum\\commandLevel");
            RostrumHullDefaults(Rost_CommandLevel);
            Rost_CommandLevel.Rank = 5;
            Rost_CommandLevel.MaxXRotation = 0f;
            Rost_CommandLevel.Name = "Rostrum Command Level";
            Rost_CommandLevel.DefaultScale = 900;
            Rost_CommandLevel.Maneuverability = MathUtil.Epsilon;
        }
        /// <summary>
        /// Loads the Rostrum textures, then the launcher and shield hulls that both Rostrum levels
        /// share. The textures go first so RostrumHullDefaults can apply them.
        /// </summary>
        static private void LoadRostrumDefaults( )
        {
            var content = GameScreenManager.ActiveGameplayScreen.Content;

            RostrumColor = content.Load<Texture2D>("Models\\Hulls\\Rostrum\\rostrum_c");
            RostrumEmissive = content.Load<Texture2D>("Models\\Hulls\\Rostrum\\rostrum_e");

            Rost_Launcher = content.Load<Hull>("Models\\Hulls\\Rostrum\\launcher");
            RostrumHullDefaults(Rost_Launcher);
            Rost_Launcher.Rank = 5;
            Rost_Launcher.MaxXRotation = 0f;
            Rost_Launcher.Name = "Rostrum Launcher";
            Rost_Launcher.DefaultScale = 200;

            Rost_Shield = content.Load<Hull>("Models\\Hulls\\Rostrum\\shield");
            RostrumHullDefaults(Rost_Shield);
            Rost_Shield.Rank = 5;
            Rost_Shield.MaxXRotation = 0f;
            Rost_Shield.Name = "Rostrum Shield";
            Rost_Shield.DefaultScale = 60;
        }
        /// <summary>
        /// Applies the Rostrum specular settings and texture maps. RostrumColor and RostrumEmissive
        /// must already be loaded.
        /// </summary>
        static private void RostrumHullDefaults(Hull hull)
        {
            hull.Model.SpecularColor = new Vector3(.15f, .1f, .075f); ;
            hull.Model.SpecularPower = 12f;
            // Only the FreeLancers maps are set here. HandleMissingMaps is left to fill in
            // the rest.
            hull.Model.ColorMaps[FactionType.FreeLancers] = RostrumColor;
            hull.Model.EmissiveMaps[FactionType.FreeLancers] = RostrumEmissive;
            hull.Model.HandleMissingMaps( );
        }
        #endregion
        #region Load/Init Management
        /// <summary>
        /// Loads the two-part Management: a body (super entity) and a head (turret) that share one
        /// colour and emissive texture. The guard keys on the body alone, so the head is assumed to
        /// be loaded whenever the body is.
        /// </summary>
        static public void LoadManagement()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            //check if already inited
            if (Management_Body != null && Hulls.Contains(Management_Body))
                return;

            Management_Color = screen.Content.Load<Texture2D>("Models\\Hulls\\Management\\color");
            Management_Emissive = screen.Content.Load<Texture2D>("Models\\Hulls\\Management\\emissive");

            Management_Body = screen.Content.Load<Hull>("Models\\Hulls\\Management\\mBody");
            Management_Body.Model.SpecularColor = new Vector3(.15f, .1f, .075f); ;
            Management_Body.Model.SpecularPower = 12f;
            Management_Body.Archetype = Archetype.SuperEntity;
            Management_Body.Rank = 5;
            Management_Body.Name = "Management Body";
            Management_Body.Integrity = 500f;
            Management_Body.DefaultScale = 450;
            // The body's mass is 1E8 against the head's 500, and its maneuverability is 0.025
            // against the head's 0.15.
            Management_Body.Mass = 1E8f;
            Management_Body.Maneuverability = 0.025f;
            Management_Body.MaxXRotation = 0f;

            Management_Body.Model.SetAllColorMaps(Management_Color);
            Management_Body.Model.SetAllEmissiveMaps(Management_Emissive);

            Management_Head = screen.Content.Load<Hull>("Models\\Hulls\\Management\\mHead");
            Management_Head.Model.SpecularColor = new Vector3(.15f, .1f, .075f); ;
            Management_Head.Model.SpecularPower = 12f;
            Management_Head.Archetype = Archetype.Turret;
            Management_Head.Rank = 5;
            Management_Head.Name = "Management Brain";
            Management_Head.Integrity = 6000f;
            Management_Head.DefaultScale = 125;
            Management_Head.Mass = 500;
            Management_Head.Maneuverability = 0.15f; ;
            Management_Head.MaxXRotation = 0f;

            Management_Head.Model.SetAllColorMaps(Management_Color);
            Management_Head.Model.SetAllEmissiveMaps(Management_Emissive);

            // Runs after both Management hulls are set up, including on the MOBA path where
            // LoadMOBA calls this method.
            LoadAndInitBaseUtilities();
        }
        #endregion

        #region Load/Init Big Top
        static public void LoadBigTop()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;
            // The guard keys on the hull, which must still be in Hulls (a hull from an earlier
            // session is not), and on the colour texture. If the texture has been disposed, which
            // happens when the content is unloaded, the whole Big Top gets reloaded.
            if (BigTop != null && Hulls.Contains(BigTop) && BigTop_Color != null && !BigTop_Color.IsDisposed)
                return;

            // The textures are loaded before the hull so SetAllColorMaps and SetAllEmissiveMaps
            // receive live textures.
            BigTop_Color = screen.Content.Load<Texture2D>("Models\\Hulls\\BigTop\\color");
            BigTop_Emissive = screen.Content.Load<Texture2D>("Models\\Hulls\\BigTop\\emissive");

            BigTop = screen.Content.Load<Hull>("Models\\Hulls\\BigTop\\bigTop");
            BigTop.Model.SpecularColor = new Vector3(.05f, .05f, .05f); ;
            BigTop.Model.SpecularPower = 6f;
            BigTop.Archetype = Archetype.SuperEntity;
            BigTop.Rank = 5;
            BigTop.Name = "Big Top";
            BigTop.Integrity = 500f;
            BigTop.DefaultScale = 750;
            BigTop.Mass = 1E8f;
            BigTop.Maneuverability = 0.025f;
            BigTop.MaxXRotation = 0f;

            BigTop.Model.SetAllColorMaps(BigTop_Color);
            BigTop.Model.SetAllEmissiveMaps(BigTop_Emissive);

            // BigTop_Color was just loaded, so LoadCoffins skips its own texture reload and only
            // applies it.
            LoadCoffins();
        }
        /// <summary>
        /// Public so it can run alone, for example from LoadMOBA. It reloads the Big Top textures
        /// only when they are null or disposed, then gives every model named in CoffinNames and
        /// TombStoneNames those textures and a shared specular setting.
        /// </summary>
        static public void LoadCoffins( )
        {
            var screen = GameScreenManager.ActiveGameplayScreen;
            if (BigTop_Color == null || BigTop_Color.IsDisposed)
            {
                BigTop_Color = screen.Content.Load<Texture2D>("Models\\Hulls\\BigTop\\color");
                BigTop_Emissive = screen.Content.Load<Texture2D>("Models\\Hulls\\BigTop\\emissive");
            }

            for (int i = 0; i < CoffinNames.Length; i++)
                CoffinDefaults(SimpleModelManager.GetModelByName(CoffinNames[i]));

            for (int i = 0; i < TombStoneNames.Length; i++)
                CoffinDefaults(SimpleModelManager.GetModelByName(TombStoneNames[i]));
        }
        /// <summary>
        /// Changes the shared SimpleModel returned by the manager, so every use of that model picks
        /// up these values.
        /// </summary>
        static private void CoffinDefaults(SimpleModel model)
        {
            model.Color = BigTop_Color;
            model.Emissive = BigTop_Emissive;
            model.SpecularColor = new Vector3(.075f, .1f, .125f);
            model.SpecularPower = 16f;
        }
        #endregion
        #region Load/Init MOBA
        /// <summary>
        /// Loads every asset in the MOBA folder whose name starts with the "moba" token, then the
        /// structures a MOBA map needs and three map-layout hulls. The guard checks only the first
        /// MOBA piece.
        /// </summary>
        static public void LoadMOBA()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            //check if already inited
            if (MobaPieces != null && Hulls.Contains(MobaPieces[0]))
                return;

            MobaColor = screen.Content.Load<Texture2D>("Models\\Hulls\\MOBA\\color");
            MobaEmissive = screen.Content.Load<Texture2D>("Models\\Hulls\\MOBA\\emissive");

            MobaPieces = new List<Hull>();
            MobaPiecesByName = new Dictionary<string, Hull>();

            // The filter splits each asset name on '_' and keeps it when the first token is
            // "moba". For example, "moba_lane" splits into "moba" and "lane" and is kept, while
            // "path" gives just "path" and is skipped.
            var mobaPieceNames = CollectionUtil.GetFilteredAssetNamesInFolder(screen.Content, "Models\\Hulls\\MOBA\\", s => (s.Split(new[] { '_' })[0]) == "moba", "*");
            for (int i = 0; i < mobaPieceNames.Count; i++)
                LoadMobaPiece(mobaPieceNames[i], MobaPieces, 1, MOBAScale);

            // LoadMobaTower and LoadManagement have their own guards, so calling them here is
            // harmless if they already ran. LoadCoffins always reapplies the coffin textures.
            LoadAndInitLargeBase();
            LoadAndInitOutpost();
            LoadMobaTower();
            LoadManagement( );
            LoadCoffins( );

            // The path, attach-node and collision hulls are not added to MobaPieces or
            // MobaPiecesByName and get no textures or rank. They only set scale, archetype and
            // zero maneuverability.
            MobaPath = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\path");
            MobaPath.Name = "MobaPath";
            MobaPath.DefaultScale = MOBAScale;
            MobaPath.Archetype = Archetype.SuperEntity;
            MobaPath.Maneuverability = 0f;

            MobaAttachNodes = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\attachNodes");
            // The attach-node hull gets the display name "Arena" rather than its file name.
            MobaAttachNodes.Name = "Arena";
            MobaAttachNodes.DefaultScale = MOBAScale;
            MobaAttachNodes.Archetype = Archetype.SuperEntity;
            MobaAttachNodes.Maneuverability = 0f;

            MobaCollisions = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\collisions");
            MobaCollisions.Name = "MobaCollisions";
            MobaCollisions.DefaultScale = MOBAScale;
            MobaCollisions.Archetype = Archetype.SuperEntity;
            MobaCollisions.Maneuverability = 0f;
        }
        /// <summary>
        /// Loads the tower, its core and its two weapon hulls. The guard checks only MobaTower.
        /// </summary>
        static public void LoadMobaTower()
        {
            var screen = GameScreenManager.ActiveGameplayScreen;

            //check if already inited
            if (MobaTower != null && Hulls.Contains(MobaTower))
                return;

            MobaTower = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\tower");
            MobaTower.Model.SpecularColor = new Vector3(.15f, .1f, .075f); ;
            MobaTower.Model.SpecularPower = 12f;
            MobaTower.Archetype = Archetype.SuperEntity;
            MobaTower.Rank = 5;
            MobaTower.Name = "Tower";
            MobaTower.Integrity = 500f;
            MobaTower.DefaultScale = 400;
            MobaTower.Mass = 125f;
            MobaTower.Maneuverability = 0.0375f;
            MobaTower.MaxXRotation = 0f;
            MobaTower.AngularVelocityRatioEaseSpeed = 0.0025f;
            // Wires the loaded hull into the tower entity template, so EntityManager.SE_Tower must
            // already exist when this runs.
            EntityManager.SE_Tower.Hull = MobaTower;

            MobaTowerCore = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\core");
            MobaTowerCore.Model.SpecularColor = new Vector3(.15f, .1f, .075f); ;
            MobaTowerCore.Model.SpecularPower = 12f;
            MobaTowerCore.Archetype = Archetype.Turret;
            MobaTowerCore.Rank = 5;
            MobaTowerCore.Name = "Central Core";
            MobaTowerCore.Integrity = 2000f;
            MobaTowerCore.DefaultScale = 40;
            MobaTowerCore.Mass = 125f;
            MobaTowerCore.Maneuverability = 0.0125f;
            MobaTowerCore.MaxXRotation = 0f;
            // The core's rotation is locked to its parent, while the gatling and salvo launcher
            // can turn at maneuverability 0.75 and 0.375.
            MobaTowerCore.AttachedRotType = AttachedRotationType.Locked;

            MobaGatling = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\gatling");
            MobaGatling.Model.SpecularColor = new Vector3(.15f, .1f, .075f); ;
            MobaGatling.Model.SpecularPower = 12f;
            MobaGatling.Archetype = Archetype.Turret;
            MobaGatling.Rank = 5;
            MobaGatling.Name = "Photonic Gatling";
            MobaGatling.Integrity = 500f;
            MobaGatling.DefaultScale = 50;
            MobaGatling.Mass = 60;
            MobaGatling.Maneuverability = 0.75f;
            MobaGatling.MaxXRotation = 0f;

            MobaSam = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\sam");
            MobaSam.Model.SpecularColor = new Vector3(.15f, .1f, .075f); ;
            MobaSam.Model.SpecularPower = 12f;
            MobaSam.Archetype = Archetype.Turret;
            MobaSam.Rank = 5;
            MobaSam.Name = "Salvo Launcher";
            MobaSam.Integrity = 500f;
            MobaSam.DefaultScale = 70;
            MobaSam.Mass = 60;
            MobaSam.Maneuverability = 0.375f;
            MobaSam.MaxXRotation = 0f;

            LoadAndInitBaseUtilities();
        }
        /// <summary>
        /// Loads one MOBA piece as a sturdy, slow super entity and adds it weight times to lists.
        /// It also registers it in MobaPiecesByName, which must already exist and throws on a
        /// repeated filename.
        /// </summary>
        static private void LoadMobaPiece(string filename, List<Hull> lists, int weight, float scale = 2500)
        {
            var screen = GameScreenManager.ActiveGameplayScreen;
            var hull = screen.Content.Load<Hull>("Models\\Hulls\\MOBA\\" + filename);
            hull.Model.SpecularColor = new Vector3(.115f, .145f, .19f);
            hull.Model.SpecularPower = 12f;
            hull.Archetype = Archetype.SuperEntity;
            hull.Rank = 5;
            hull.Name = filename;
            hull.Integrity = 500f;
            hull.DefaultScale = scale;
            hull.Mass = 125f;
            hull.Maneuverability = 0.025f;
            hull.MaxXRotation = 0f;

            // Only the FreeLancers entries are assigned here, unlike trailers, which use
            // SetAllColorMaps.
            hull.Model.ColorMaps[FactionType.FreeLancers] = MobaColor;
            hull.Model.EmissiveMaps[FactionType.FreeLancers] = MobaEmissive;

            for (int i = 0; i < weight; i++)
                lists.Add(hull);
            MobaPiecesByName.Add(filename, hull);
        }

        #endregion

        #region Init Shared Values
        /// <summary>
        /// Builds legacy-name-to-ID lookups for hulls, equipment and abilities. Hulls,
        /// EquipmentManager and AbilityManager must already be filled, and a repeated LegacyName in
        /// any of them makes Add throw. The method also allocates empty template dictionaries and
        /// an aux-bay array of four null slots.
        /// </summary>
        static private void InitLegacyToIDDictionaries()
        {
            HullLegacyToID = new Dictionary<string, ushort>();
            EquipLegacyToID = new Dictionary<string, ushort>();
            AbilityLegacyToID = new Dictionary<string, ushort>();

            for (int i = 0; i < Hulls.Count; i++)
                HullLegacyToID.Add(Hulls[i].LegacyName, Hulls[i].ID);

            for (int i = 0; i < EquipmentManager.EquipmentByID.Count; i++)
                EquipLegacyToID.Add(EquipmentManager.EquipmentByID[i].LegacyName, EquipmentManager.EquipmentByID[i].ID);

            for (int i = 0; i < AbilityManager.Abilities.Count; i++)
                AbilityLegacyToID.Add(AbilityManager.Abilities[i].LegacyName, AbilityManager.Abilities[i].ID);

            HullTemplates = new Dictionary<ushort, Dictionary<string, HullTemplateData>>();
            DevHullTemplates = new Dictionary<ushort, Dictionary<string, HullTemplateData>>();

            AuxBays = new HullTemplateData[4];
        }
        /// <summary>
        /// Groups hull IDs by archetype and by archetype plus rank, creates one PlayerShip per
        /// hull, and fills StringToArchetype. HullIDsByArchetype, HullIDsByArchetypeAndRank,
        /// PlayerShips and StringToArchetype must already exist and be empty, since a second run
        /// would throw on repeated keys.
        /// </summary>
        static private void InitializeArchetypeLists()
        {
            // Type.GetFields on an enum also returns its value__ field, so subtracting 1 leaves
            // the count of named members. The cast (Archetype)i assumes those values run from 0
            // with no gaps.
            int archCount = typeof(Archetype).GetFields().Length - 1;

            AllArchetypes = new Archetype[archCount];
            for (int i = 0; i < archCount; i++)
            {
                AllArchetypes[i] = (Archetype)i;
                HullIDsByArchetype.Add((Archetype)i, new List<ushort>());
                HullIDsByArchetypeAndRank.Add((Archetype)i, new Dictionary<byte, List<ushort>>());
                // Ranks 0 to 5 inclusive get a list, six in all. A hull with a higher Rank would
                // make the lookup in the loop below throw KeyNotFoundException.
                for (byte r = 0; r <= 5; r++)
                    HullIDsByArchetypeAndRank[(Archetype)i].Add(r, new List<ushort>());
            }
            // Records the index of the first Turret hull. Every hull before it counts as a player
            // ship, so Hulls must list player ships first. For example, a first turret at index 12
            // gives PlayerShipCount 12. If no turret exists, or the first is at index 0, the count
            // stays 0.
            int PlayerShipStartIndex = 0;
            for (int i = 0; i < Hulls.Count; i++)
            {
                if (PlayerShipStartIndex == 0 && Hulls[i].Archetype == Archetype.Turret)
                    PlayerShipStartIndex = i;

                HullIDsByArchetype[Hulls[i].Archetype].Add(Hulls[i].ID);
                HullIDsByArchetypeAndRank[Hulls[i].Archetype][Hulls[i].Rank].Add(Hulls[i].ID);
            }
            PlayerShipCount = PlayerShipStartIndex;

            // PlayerShips gets one entry for every hull, turrets and super entities included, so
            // its indices line up with Hulls. Duo hulls get the PlayerShipDuo subclass.
            int hullsCount = Hulls.Count;
            for (int i = 0; i < hullsCount; i++)
            {
                if (Hulls[i].Archetype != Archetype.Duo)
                    PlayerShips.Add( new PlayerShip(Hulls[i]));
                else
                    PlayerShips.Add(new PlayerShipDuo(Hulls[i]));
            }

            // Only the first PlayerShipCount ships count toward the maximum scale, so the large
            // super entities do not inflate it.
            PlayerShipMaxScale = 0;
            for (int i = 0; i < PlayerShipCount; i++)
                PlayerShipMaxScale = Math.Max(PlayerShipMaxScale, PlayerShips[i].Hull.DefaultScale);

            // Keys are the enum member names from ToString, so lookups must use the exact member
            // spelling.
            for (int i = 0; i < AllArchetypes.Length; i++)
                StringToArchetype.Add(AllArchetypes[i].ToString( ), AllArchetypes[i]);
        }
        #endregion
    }
}
