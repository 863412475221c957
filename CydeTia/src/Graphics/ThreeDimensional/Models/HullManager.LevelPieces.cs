/*
 * Loads level pieces, props, stores and turrets through the active gameplay screen's content
 * manager, and stamps each loaded Hull with fixed gameplay stats (archetype, rank, integrity,
 * scale, mass, maneuverability) and material settings. Public loaders fill static lists and
 * by-name dictionaries on HullManager through private per-piece helpers; each helper adds its hull
 * to a list `weight` times, so one object can appear several times. The shared textures
 * (TrashColor, CityColor, AsteroidColor and so on) are loaded before the helpers run, because
 * every helper copies them onto the new hull. Several loaders return early when their pieces
 * already look loaded, so repeated calls leave existing data alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Factions;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GameStateManagement;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public static partial class HullManager
    {
        #region static methods

        #region load hull lists

            #region load and init miscellaneous line pieces

            /// <summary>
            /// Loads one trench segment from the TrenchSegments folder. Every segment gets the same
            /// Name, "Trench", and TrenchSegmentRadius as its scale. TrenchColor and TrenchEmissive
            /// must already be loaded. Unlike the other piece helpers, it registers the hull in no
            /// by-name dictionary.
            /// </summary>
            private static void LoadTrenchSegment(string filename, int weight, List<Hull> typeList)
            {
                var game = GameScreenManager.ActiveGameplayScreen;
                Hull block = game.Content.Load<Hull>(@"Models\Hulls\TrenchSegments\" + filename);
                // Scales the shared tint to a third: (.115, .145, .19) * 0.3333 ≈ (.038, .048,
                // .063). Together with power 6, this gives a dimmer and broader highlight than the
                // power 12 used by most other pieces.
                block.Model.SpecularColor = new Vector3(.115f, .145f, .19f) * 0.3333f;
                block.Model.SpecularPower = 6f;
                block.Archetype = Archetype.SuperEntity;
                block.Rank = 5;
                block.Name = "Trench";
                block.Integrity = 500;
                block.DefaultScale = TrenchSegmentRadius;
                block.Mass = 125;
                // 25 * (1/1000) = 0.025. The same value is used by every trench, trash, city,
                // asteroid, factory and store piece here.
                block.Maneuverability = 25 * (1.0f / 1000.0f);
                block.MaxXRotation = 0f;
                // Only the FreeLancers maps are set here. Other factions keep whatever
                // maps the loaded model already had.
                block.Model.ColorMaps[FactionType.FreeLancers] = TrenchColor;
                block.Model.EmissiveMaps[FactionType.FreeLancers] = TrenchEmissive;

                // Adds the same Hull instance `weight` times. A weight of 3 puts three references
                // to one object in the list, so changing one entry changes all three. A weight of
                // 0 or less adds nothing.
                for(int i = 0; i < weight; i++)
                    typeList.Add(block);
            }

            #endregion

            #region load and init trash level pieces

            /// <summary>
            /// Loads the twelve trash hulls, then tints the trashCube and tumbler simple models. It
            /// skips all work when the first trash piece is already present in Hulls.
            /// </summary>
            public static void LoadAndInitTrashPieces()
            {
                var game = GameScreenManager.ActiveGameplayScreen;

                // The guard reads TrashLevelPieces[0], so once the list is set it must hold at
                // least one hull. If the first hull is not in Hulls, everything reloads, and both
                // the list and the dictionary are replaced.
                if (TrashLevelPieces != null && Hulls.Contains(TrashLevelPieces[0]))
                    return;

                // Must come before the LoadTrashPiece calls, since each one assigns TrashColor to
                // its hull.
                TrashColor = game.Content.Load<Texture2D>(@"Models\Hulls\Trash\trash_c");
                TrashLevelPieces = new List<Hull>();
                // A fresh dictionary is needed because LoadTrashPiece uses Add, which throws on a
                // key that is already present.
                TrashPiecesByName = new Dictionary<string, Hull>();
                LoadTrashPiece("trash3_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash4_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash5_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash6_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash7_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash8_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash9_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash10_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash11_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash12_mix", TrashLevelPieces, 1);
                LoadTrashPiece("trash1_race", TrashLevelPieces, 1);
                LoadTrashPiece("trash2_base", TrashLevelPieces, 1);

                // load trash objects
                SimpleModel model = SimpleModelManager.GetModelByName("trashCube");
                // Same tinting as LoadTrashObjects. It runs here as well so that one call prepares
                // both the hulls and the simple trash models.
                model.Color = TrashColor;
                model = SimpleModelManager.GetModelByName("tumbler");
                model.Color = TrashColor;
            }

            /// <summary>
            /// Tints only the two simple trash models and loads no hulls. It has no guard, so each
            /// call reloads the texture and reassigns it.
            /// </summary>
            public static void LoadTrashObjects()
            {
                var game = GameScreenManager.ActiveGameplayScreen;
                TrashColor = game.Content.Load<Texture2D>(@"Models\Hulls\Trash\trash_c");

                // load trash objects
                SimpleModel model = SimpleModelManager.GetModelByName("trashCube");
                model.Color = TrashColor;
                model = SimpleModelManager.GetModelByName("tumbler");
                model.Color = TrashColor;
            }

            /// <summary>
            /// Loads only the trash_TD piece into the same TrashLevelPieces and TrashPiecesByName
            /// that LoadAndInitTrashPieces uses. Whichever loader fills the list first, and gets
            /// its first hull into Hulls, makes the other return early.
            /// </summary>
            public static void LoadTurretDefenseTrash()
            {
                if (TrashLevelPieces != null && Hulls.Contains(TrashLevelPieces[0]))
                    return;

                var game = GameScreenManager.ActiveGameplayScreen;
                TrashColor = game.Content.Load<Texture2D>(@"Models\Hulls\Trash\trash_c");
                TrashLevelPieces = new List<Hull>();
                TrashPiecesByName = new Dictionary<string, Hull>();
                LoadTrashPiece("trash_TD", TrashLevelPieces, 1);

                // LoadTrashPiece has just set DefaultScale to TrashScale. Last() is that same hull
                // because the weight is 1, so the turret-defense piece ends up at twice the normal
                // trash scale.
                TrashLevelPieces.Last().DefaultScale = TrashScale * 2;
            }

            /// <summary>
            /// Loads one trash hull and names it by its file name. TrashColor and TrashPiecesByName
            /// must already be set by the calling loader.
            /// </summary>
            private static void LoadTrashPiece(string filename, List<Hull> lists, int weight)
            {
                var game = GameScreenManager.ActiveGameplayScreen;
                Hull block = game.Content.Load<Hull>(@"Models\Hulls\Trash\" + filename);
                // Uses the full shared tint with power 12, the same values as the city pieces.
                block.Model.SpecularColor = new Vector3(.115f, .145f, .19f);
                block.Model.SpecularPower = 12f;
                block.Archetype = Archetype.SuperEntity;
                block.Rank = 5;
                block.Name = filename;
                block.Integrity = 500;
                block.DefaultScale = TrashScale;
                block.Mass = 125;
                block.Maneuverability = 25 * (1.0f / 1000.0f);
                block.MaxXRotation = 0f;
                // Trash sets only the FreeLancers color map and no emissive map, unlike the city,
                // asteroid and factory pieces.
                block.Model.ColorMaps[FactionType.FreeLancers] = TrashColor;

                for (int i = 0; i < weight; i++)
                    lists.Add(block);

                // Add throws ArgumentException on a duplicate, so each file name can be loaded
                // only once per dictionary instance.
                TrashPiecesByName.Add(filename, block);
            }

            #endregion

            #region load and init city pieces

            /// <summary>
            /// Loads the city hulls, the traffic tower and three groups of sign models: shingles,
            /// walls and marquees. Each group is found by file-name prefix in its folder. It
            /// returns early when the first city piece is already present in Hulls.
            /// </summary>
            public static void LoadAndInitCityPieces()
            {
                var game = GameScreenManager.ActiveGameplayScreen;

                if (CityPieces != null && Hulls.Contains(CityPieces[0]))
                    return;

                // All four textures load before any piece, because LoadCityPiece reads CityColor
                // and CityEmissive, and LoadCitySign reads SignColor and SignEmissive.
                CityColor = game.Content.Load<Texture2D>(@"Models\Hulls\City\spaceCity_c");
                CityEmissive = game.Content.Load<Texture2D>(@"Models\Hulls\City\spaceCity_e");
                SignColor = game.Content.Load<Texture2D>(@"Models\Hulls\City\signs_c");
                SignEmissive = game.Content.Load<Texture2D>(@"Models\Hulls\City\signs_e");
                CityPieces = new List<Hull>();
                CityTrafficTowers = new List<Hull>();
                CityPiecesByName = new Dictionary<string, Hull>();
                CityShingles = new List<SimpleModel>();
                CityWalls = new List<SimpleModel>();
                CityMarquees = new List<SimpleModel>();

                // Keeps the asset names whose text before the first underscore is exactly "city".
                // "city_block" matches, while "cityBlock_a" and "tower" do not; a name with no
                // underscore is compared whole.
                var filenames = CollectionUtil.GetFilteredAssetNamesInFolder(game.Content, @"Models\Hulls\City\",
                    new InstanceBool<string>(s => s.Split('_')[0] == "city"), "*");
                for (int i = 0; i < filenames.Count; i++)
                    LoadCityPiece(filenames[i], CityPieces, 1, CityScale);

                // The tower goes into its own list at TrafficTowerScale, but it is still
                // registered in CityPiecesByName under "tower". A city asset with that name would
                // therefore collide.
                LoadCityPiece("tower", CityTrafficTowers, 1, TrafficTowerScale);

                // load city signs
                var shingleSpecular = new Vector3(.115f, .145f, .19f) * 0.5f;
                var shinglesPowah = 12f;
                filenames = CollectionUtil.GetFilteredAssetNamesInFolder(game.Content, @"Models\SimpleModels\",
                    new InstanceBool<string>(s => s.Split('_')[0] == "shin"), "*");
                for (int i = 0; i < filenames.Count; i++)
                    LoadCitySign(filenames[i], 1, CityShingles, shingleSpecular, shinglesPowah);

                var wallSpecular = new Vector3(.115f, .145f, .19f);
                var wallPowah = 12f;
                filenames = CollectionUtil.GetFilteredAssetNamesInFolder(game.Content, @"Models\SimpleModels\",
                    new InstanceBool<string>(s => s.Split('_')[0] == "wall"), "*");
                for (int i = 0; i < filenames.Count; i++)
                    LoadCitySign(filenames[i], 1, CityWalls, wallSpecular, wallPowah);

                var marqueeSpecular = new Vector3(.115f, .145f, .19f);
                var marqueePower = 12f;
                filenames = CollectionUtil.GetFilteredAssetNamesInFolder(game.Content, @"Models\SimpleModels\",
                    new InstanceBool<string>(s => s.Split('_')[0] == "marq"), "*");
                for (int i = 0; i < filenames.Count; i++)
                    LoadCitySign(filenames[i], 1, CityMarquees, marqueeSpecular, marqueePower);
            }

            /// <summary>
            /// Tints a shared SimpleModel with the sign textures and adds it to `list` `weight`
            /// times. It registers nothing by name. Every caller in this file passes a power of 12
            /// explicitly, so the default of 15 applies only to other callers.
            /// </summary>
            private static void LoadCitySign(string filename, int weight, List<SimpleModel> list, Vector3 specular, float specPower = 15f)
            {
                SimpleModel city = SimpleModelManager.GetModelByName(filename);
                city.SpecularColor = specular;
                city.SpecularPower = specPower;
                city.Color = SignColor;
                city.Emissive = SignEmissive;

                for (int i = 0; i < weight; i++)
                    list.Add(city);
            }

            /// <summary>
            /// Loads one city hull. The scale defaults to 2500 when it is omitted; the callers here
            /// pass CityScale or TrafficTowerScale.
            /// </summary>
            private static void LoadCityPiece(string filename, List<Hull> lists, int weight, float scale = 2500)
            {
                var game = GameScreenManager.ActiveGameplayScreen;
                Hull block = game.Content.Load<Hull>(@"Models\Hulls\City\" + filename);
                block.Model.SpecularColor = new Vector3(.115f, .145f, .19f);
                block.Model.SpecularPower = 12f;
                block.Archetype = Archetype.SuperEntity;
                block.Rank = 5;
                block.Name = filename;
                block.Integrity = 500;
                block.DefaultScale = scale;
                block.Mass = 125;
                block.Maneuverability = 25 * (1.0f / 1000.0f);
                block.MaxXRotation = 0f;
                block.Model.ColorMaps[FactionType.FreeLancers] = CityColor;
                block.Model.EmissiveMaps[FactionType.FreeLancers] = CityEmissive;

                for (int i = 0; i < weight; i++)
                    lists.Add(block);

                CityPiecesByName.Add(filename, block);
            }

            #endregion

            #region load and init asteroid pieces

            /// <summary>
            /// Each flag selects one group of asteroid pieces, and all flags default to false. With
            /// no flags set, only the texture, the empty lists and the simple asteroid models are
            /// prepared.
            /// </summary>
            public static void LoadAndInitAsteroidPieces(
                bool loadUninhabited = false,
                bool loadSparse = false,
                bool loadDense = false,
                bool loadThorna = false,
                bool loadHermit = false,
                bool loadTopa = false)
            {
                var game = GameScreenManager.ActiveGameplayScreen;

                // The guard looks only at AsteroidColor. After one successful call, later calls do
                // nothing even if they request other groups. Loading more groups needs
                // AsteroidColor to be null or disposed.
                if (AsteroidColor != null && !AsteroidColor.IsDisposed)
                    return;

                AsteroidColor = game.Content.Load<Texture2D>(@"Models\Hulls\Asteroids\asteroids_c");
                AsteroidEmissive = game.Content.Load<Texture2D>(@"Models\Hulls\Asteroids\asteroids_e");
                // All four lists and the dictionary are recreated, even for groups that were not
                // requested. An unrequested group therefore ends up as an empty list, not null.
                UninhabitedAsteroidLevelPieces = new List<Hull>();
                SparseAsteroidLevelPieces = new List<Hull>();
                InhabitedAsteroidLevelPieces = new List<Hull>();
                SpecialAsteroidLevelPieces = new List<Hull>();
                AsteroidPiecesByName = new Dictionary<string, Hull>();

                if (loadUninhabited)
                {
                    LoadAsteroidPiece("uAst1", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst2", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst3", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst4", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst5", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst6", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst7", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst8", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst9", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst10", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst11", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst12", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst13", UninhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("uAst14", UninhabitedAsteroidLevelPieces, 1);
                }

                if (loadSparse)
                {
                    LoadAsteroidPiece("sparse1", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse2", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse3", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse4", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse5", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse6", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse7", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse8", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse9", SparseAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("sparse10", SparseAsteroidLevelPieces, 1);
                }

                if (loadDense)
                {
                    LoadAsteroidPiece("dense1", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense2", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense3", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense4", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense5", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense6", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense7", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense8", InhabitedAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("dense9", InhabitedAsteroidLevelPieces, 1);
                }

                if (loadThorna)
                {
                    // Both Thorna pieces go into the special list that hermit and topa share. That
                    // list mixes pieces from every enabled special flag.
                    LoadAsteroidPiece("thornaMain", SpecialAsteroidLevelPieces, 1);
                    LoadAsteroidPiece("thornaAdd", SpecialAsteroidLevelPieces, 1);
                }

                if (loadHermit)
                    LoadAsteroidPiece("hermit", SpecialAsteroidLevelPieces, 1);

                if (loadTopa)
                    LoadAsteroidPiece("topa", SpecialAsteroidLevelPieces, 1);
                // AsteroidColor is already loaded at this point, so the reload branch in
                // LoadAsteroidObjects is skipped.
                LoadAsteroidObjects();
            }

            /// <summary>
            /// Applies the asteroid material to eight simple asteroid models. It reloads
            /// AsteroidColor when it is missing or disposed, but it never loads AsteroidEmissive.
            /// Called on its own, it assigns whatever AsteroidEmissive currently holds.
            /// </summary>
            public static void LoadAsteroidObjects()
            {
                var game = GameScreenManager.ActiveGameplayScreen;

                if (AsteroidColor == null || AsteroidColor.IsDisposed)
                    AsteroidColor = game.Content.Load<Texture2D>(@"Models\Hulls\Asteroids\asteroids_c");
                
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("bigAst1"));
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("bigAst2"));
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("bigAst3"));
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("medAst1"));
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("medAst2"));
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("medAst3"));
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("smallAst1"));
                AsteroidObjectsDefaults(SimpleModelManager.GetModelByName("smallAst2"));
            }

            /// <summary>
            /// Gives the simple asteroid models the same textures and specular values as the
            /// asteroid hulls, so both look alike.
            /// </summary>
            private static void AsteroidObjectsDefaults(SimpleModel model)
            {
                model.Color = AsteroidColor;
                model.Emissive = AsteroidEmissive;
                model.SpecularColor = AsteroidSpecularColor;
                model.SpecularPower = AsteroidSpecularPower;
            }

            /// <summary>
            /// Loads one asteroid hull at AsteroidScale with the shared asteroid specular settings.
            /// AsteroidPiecesByName must exist, and its Add throws on a repeated name.
            /// </summary>
            private static void LoadAsteroidPiece(string filename, List<Hull> lists, int weight)
            {
                var game = GameScreenManager.ActiveGameplayScreen;
                Hull block = game.Content.Load<Hull>(@"Models\Hulls\Asteroids\" + filename);
                block.Model.SpecularColor = AsteroidSpecularColor;
                block.Model.SpecularPower = AsteroidSpecularPower;
                block.Archetype = Archetype.SuperEntity;
                block.Rank = 5;
                block.Name = filename;
                block.Integrity = 500;
                block.DefaultScale = AsteroidScale;
                block.Mass = 125;
                block.Maneuverability = 25 * (1.0f / 1000.0f);
                block.MaxXRotation = 0f;
                block.Model.ColorMaps[FactionType.FreeLancers] = AsteroidColor;
                block.Model.EmissiveMaps[FactionType.FreeLancers] = AsteroidEmissive;

                for (int i = 0; i < weight; i++)
                    lists.Add(block);

                AsteroidPiecesByName.Add(filename, block);
            }

            #endregion

            #region load and init factory pieces
                
            /// <summary>
            /// The guard relies on FactoryColor being loaded and not disposed. dvorakMain goes into
            /// FactoryPieces at FactoryScale, and the three single factories go into FactorySingles
            /// at FactorySingleScale.
            /// </summary>
            public static void LoadFactoryPieces()
            {
                var game = GameScreenManager.ActiveGameplayScreen;

                if (FactoryColor != null && !FactoryColor.IsDisposed)
                    return;

                FactoryColor = game.Content.Load<Texture2D>(@"Models\Hulls\Factory\factory_c");
                FactoryEmissive = game.Content.Load<Texture2D>(@"Models\Hulls\Factory\factory_e");
                FactoryPieces = new List<Hull>();
                FactorySingles = new List<Hull>();
                FactoryPiecesByName = new Dictionary<string,Hull>();
                LoadFactoryPiece("dvorakMain", FactoryPieces, 1, FactoryScale);
                LoadFactoryPiece("factory1", FactorySingles, 1, FactorySingleScale);
                LoadFactoryPiece("factory2", FactorySingles, 1, FactorySingleScale);
                LoadFactoryPiece("factory3", FactorySingles, 1, FactorySingleScale);
            }

            /// <summary>
            /// This helper is public, but it needs FactoryColor, FactoryEmissive and
            /// FactoryPiecesByName from LoadFactoryPieces. Without that dictionary, Add fails.
            /// Calling it twice with the same name throws.
            /// </summary>
            public static void LoadFactoryPiece(string filename, List<Hull> lists, int weight, float scale)
            {
                var game = GameScreenManager.ActiveGameplayScreen;
                Hull block = game.Content.Load<Hull>(@"Models\Hulls\Factory\" + filename);
                block.Model.SpecularColor = FactorySpecularColor;
                block.Model.SpecularPower = FactorySpecularPower;
                block.Archetype = Archetype.SuperEntity;
                block.Rank = 5;
                block.Name = filename;
                block.Integrity = 500;
                block.DefaultScale = scale;
                block.Mass = 125;
                block.Maneuverability = 25 * (1.0f / 1000.0f);
                block.MaxXRotation = 0f;
                block.Model.ColorMaps[FactionType.FreeLancers] = FactoryColor;
                block.Model.EmissiveMaps[FactionType.FreeLancers] = FactoryEmissive;

                for (int i = 0; i < weight; i++)
                    lists.Add(block);

                FactoryPiecesByName.Add(filename, block);
            }

            #endregion

            #region load and init store pieces

            /// <summary>
            /// Order matters here. LoadStores replaces StoresByName, so Load6r2 must run after it,
            /// or its two entries would be discarded.
            /// </summary>
            public static void LoadAllStores()
            {
                LoadStores("7r", "skwellBurger", "pupuseria", "saltines", "muckees");
                Load6r2();
            }

            /// <summary>
            /// Each call starts a new dictionary, so stores from earlier calls are no longer
            /// reachable through StoresByName.
            /// </summary>
            public static void LoadStores(params string[] storeNames)
            {
                StoresByName = new Dictionary<string, Hull>();

                for (int i = 0; i < storeNames.Length; i++)
                    LoadStore(storeNames[i]);
            }

            /// <summary>
            /// Requires StoresByName to be non-null, so LoadStores must have run at least once
            /// before this.
            /// </summary>
            public static void Load6r2()
            {
                LoadStore("6r");
                LoadStore("6r2");
                // 6r2 borrows the FreeLancers color and emissive maps of 6r for every faction. Both
                // entries must already be in StoresByName or the indexer throws. If a map is not a
                // Texture2D, the 'as' cast passes null.
                StoresByName["6r2"].Model.SetAllColorMaps(StoresByName["6r"].Model.ColorMaps[FactionType.FreeLancers] as Texture2D);
                StoresByName["6r2"].Model.SetAllEmissiveMaps(StoresByName["6r"].Model.EmissiveMaps[FactionType.FreeLancers] as Texture2D);
            }

            /// <summary>
            /// Unlike the other piece helpers, it assigns no color or emissive maps, so each store
            /// keeps the maps that came with its model.
            /// </summary>
            private static void LoadStore(string filename)
            {
                var game = GameScreenManager.ActiveGameplayScreen;
                Hull store = game.Content.Load<Hull>(@"Models\Hulls\Stores\" + filename);
                store.Model.SpecularColor = StoreSpecularColor;
                store.Model.SpecularPower = StoreSpecularPower;
                store.Archetype = Archetype.SuperEntity;
                store.Rank = 5;
                store.Name = filename;
                store.Integrity = 500;
                store.DefaultScale = StoreScale;
                store.Mass = 125;
                store.Maneuverability = 25 * (1.0f / 1000.0f);
                store.MaxXRotation = 0f;

                // A repeated name keeps the first hull and silently drops the new one, where the
                // other helpers would throw.
                if (!StoresByName.ContainsKey(filename))
                    StoresByName.Add(filename, store);
            }

            #endregion

            #region load misc pieces

                #region load spawnatron

                /// <summary>
                /// Has no guard, so each call reloads the hull and reassigns it. Maneuverability is
                /// 1 rather than the 0.025 used by the level pieces, and no faction maps are set.
                /// </summary>
                public static void LoadSpawnatron()
                {
                    Spawnatron = GameScreenManager.ActiveGameplayScreen.Content.Load<Hull>(@"Models\Hulls\Misc\spawnatron");
                    Spawnatron.Model.SpecularColor = new Vector3(.2f);
                    Spawnatron.Model.SpecularPower = 12f;
                    Spawnatron.Archetype = Archetype.SuperEntity;
                    Spawnatron.Rank = 5;
                    Spawnatron.Name = "Spawnatron";
                    Spawnatron.Integrity = 500;
                    Spawnatron.DefaultScale = 350;
                    Spawnatron.Mass = 125;
                    Spawnatron.Maneuverability = 1;
                    Spawnatron.MaxXRotation = 0f;
                }

                #endregion

                #region load lighthouse

                /// <summary>
                /// Same pattern as LoadSpawnatron, with a warmer, dimmer specular tint and scale
                /// 500.
                /// </summary>
                public static void LoadLighthouse()
                {
                    Lighthouse = GameScreenManager.ActiveGameplayScreen.Content.Load<Hull>(@"Models\Hulls\Misc\lighthouse");
                    Lighthouse.Model.SpecularColor = new Vector3(.075f, .05f, .025f);
                    Lighthouse.Model.SpecularPower = 12f;
                    Lighthouse.Archetype = Archetype.SuperEntity;
                    Lighthouse.Rank = 5;
                    Lighthouse.Name = "Lighthouse";
                    Lighthouse.Integrity = 500;
                    Lighthouse.DefaultScale = 500;
                    Lighthouse.Mass = 125;
                    Lighthouse.Maneuverability = 1;
                    Lighthouse.MaxXRotation = 0f;
                }

                #endregion

            #endregion

            #region load turrets

                #region heavy turret

                /// <summary>
                /// Takes the screen as a parameter instead of reading ActiveGameplayScreen. As a
                /// Turret archetype it has lower integrity (200) and mass (50) than the level
                /// pieces.
                /// </summary>
                private static void LoadHeavyTurret(GameScreen game)
                {
                    if (T_Heavy != null && Hulls.Contains(T_Heavy))
                        return; 

                    T_Heavy = game.Content.Load<Hull>(@"Models\Hulls\Turrets\heavyTurret");
                    T_Heavy.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
                    T_Heavy.Model.SpecularPower = 12f;
                    T_Heavy.Archetype = Archetype.Turret;
                    T_Heavy.Rank = 5;
                    T_Heavy.Name = "Heavy Turret";
                    T_Heavy.Integrity = 200;
                    T_Heavy.DefaultScale = 46;
                    T_Heavy.Mass = 50;
                    T_Heavy.Maneuverability = 1;
                    T_Heavy.MaxXRotation = 0f;
                }

                #endregion

                #region hog turret

                /// <summary>
                /// The hull is stored in Carrier_ScowTurret but loaded from the TrashHog folder and
                /// named "Hog Turret". Its scale is 72, against 46 for the other two turrets.
                /// </summary>
                private static void LoadHogTurret(GameScreen game)
                {
                    if (Carrier_ScowTurret != null && Hulls.Contains(Carrier_ScowTurret))
                        return; 

                    Carrier_ScowTurret = game.Content.Load<Hull>(@"Models\Hulls\TrashHog\hogTurret");
                    Carrier_ScowTurret.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
                    Carrier_ScowTurret.Model.SpecularPower = 12f;
                    Carrier_ScowTurret.Archetype = Archetype.Turret;
                    Carrier_ScowTurret.Rank = 5;
                    Carrier_ScowTurret.Name = "Hog Turret";
                    Carrier_ScowTurret.Integrity = 200;
                    Carrier_ScowTurret.DefaultScale = 72;
                    Carrier_ScowTurret.Mass = 50;
                    Carrier_ScowTurret.Maneuverability = 1;
                    Carrier_ScowTurret.MaxXRotation = 0f;
                }

                #endregion

                #region sleek turret

                /// <summary>
                /// Same stats as the heavy turret; only the model and the name differ.
                /// </summary>
                private static void LoadSleekTurret(GameScreen game)
                {
                    if (T_Sleek != null && Hulls.Contains(T_Sleek))
                        return;
                
                    T_Sleek = game.Content.Load<Hull>(@"Models\Hulls\Turrets\sleekTurret");
                    T_Sleek.Model.SpecularColor = new Vector3(.15f, .1f, .075f);
                    T_Sleek.Model.SpecularPower = 12f;
                    T_Sleek.Archetype = Archetype.Turret;
                    T_Sleek.Rank = 5;
                    T_Sleek.Name = "Sleek Turret";
                    T_Sleek.Integrity = 200;
                    T_Sleek.DefaultScale = 46;
                    T_Sleek.Mass = 50;
                    T_Sleek.Maneuverability = 1;
                    T_Sleek.MaxXRotation = 0f;
                }

                #endregion

            #endregion

            /// <summary>
            /// The theme picks the "&lt;theme&gt;_c" and "&lt;theme&gt;_e" textures. Because the
            /// guard checks only ArenaBase, a later call with a different theme or color keeps the
            /// first arena unchanged.
            /// </summary>
            public static void LoadArena(string theme, Vector3 color, float specularPower)
            {
                var game = GameScreenManager.ActiveGameplayScreen;

                if (ArenaBase != null && Hulls.Contains(ArenaBase))
                    return;

                // Both maps must load before any LoadArenaPiece call, since that helper applies
                // them to every faction.
                ArenaColorMap = game.Content.Load<Texture2D>(@"Models\Hulls\Arena\" + theme + "_c");
                ArenaEmissiveMap = game.Content.Load<Texture2D>(@"Models\Hulls\Arena\" + theme + "_e");

                // With a base radius of 2000, each piece scale is a fraction of it. For example,
                // the camera is 2000 * 0.06 = 120, the center 2000 * 0.33575 = 671.5, the dividers
                // 1200 and the booth 200.
                const float radiusScale = 2000;

                ArenaBase = LoadArenaPiece(game.Content, "arenaBase", radiusScale, color, specularPower);

                ArenaCamera = LoadArenaPiece(game.Content, "camera", radiusScale * 0.06f, color, specularPower);
                // Overrides the helper's defaults of 0 maneuverability and 0.0125 ease speed, so
                // the camera can turn.
                ArenaCamera.Maneuverability = 0.5f;
                ArenaCamera.AngularVelocityRatioEaseSpeed = 0.1f;

                ArenaCenter = LoadArenaPiece(game.Content, "center", radiusScale * 0.33575f, color, specularPower);

                ArenaDividers = LoadArenaPiece(game.Content, "dividers", radiusScale * 0.6f, color, specularPower);

                // Spikes and noSpikes both load at the full radius. Both hulls are kept, and the
                // choice between them is left to the caller.
                ArenaSpikes = LoadArenaPiece(game.Content, "spikes", radiusScale, color, specularPower);

                ArenaNoSpikes = LoadArenaPiece(game.Content, "noSpikes", radiusScale, color, specularPower);

                ArenaBooth = LoadArenaPiece(game.Content, "kingsBooth", radiusScale * 0.1f, color, specularPower);
            }

            /// <summary>
            /// Builds one arena hull from the given content manager and returns it for the caller
            /// to store. Integrity float.MaxValue, mass 3000 and maneuverability 0 make it a fixed,
            /// effectively indestructible piece. The color and emissive maps are set for every
            /// faction, not just FreeLancers.
            /// </summary>
            private static Hull LoadArenaPiece(Microsoft.Xna.Framework.Content.ContentManager content, string filename, float scale, Vector3 color, float specularPower)
            {
                Hull arena = content.Load<Hull>(@"Models\Hulls\Arena\" + filename);
                arena.Name = filename;
                arena.Model.SpecularColor = color;
                arena.Model.SpecularPower = specularPower;
                arena.Archetype = Archetype.SuperEntity;
                arena.Rank = 5;
                arena.Integrity = float.MaxValue;
                arena.Mass = 3000;
                arena.Maneuverability = 0;
                arena.MaxXRotation = 0f;
                arena.AngularVelocityRatioEaseSpeed = 0.0125f;
                arena.Model.SetAllColorMaps(ArenaColorMap);
                arena.Model.SetAllEmissiveMaps(ArenaEmissiveMap);
                arena.DefaultScale = scale;
                return arena;
            }

        #endregion

        #endregion
    }
}
