/*
 * Keeps a name-keyed cache of SimpleModel assets. Initialize loads a fixed set of sixteen models
 * through the game's content manager, sets specular values on ten of them, exposes each as a
 * static field and registers it under its asset name. GetModelByName returns a cached model, or
 * loads a missing one through the active gameplay screen's content manager and records it as
 * optional. Unload drops only those optional entries, so the models from Initialize stay cached.
 * Equipment wireframes are handled on their own: InitEquipWireModels sets them up once, and
 * GetEquipWireframe loads by asset name from the wireframe folder.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Items;
using CydeTia.GameStateManagement;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models.AttachedModels
{
    public static class SimpleModelManager
    {
        // Fields
        private static Dictionary<string, SimpleModel> ModelsByName;
        /// <summary>
        /// This list holds the names added by on-demand loads in GetModelByName. Unload removes
        /// exactly these names from ModelsByName, whose keys are the asset file names under
        /// Models\SimpleModels, for example "pBat" for Bat.
        /// </summary>
        private static List<string> OptionallyLoadedModelNames;
        public static SimpleModel Comet;
        public static SimpleModel Vault;
        public static SimpleModel SpikeFlail;
        public static SimpleModel Drill;
        public static SimpleModel ElectricFlailRing;
        public static SimpleModel HeatCanister;
        public static SimpleModel Grenade;

        public static SimpleModel PowerUpSpeed;
        public static SimpleModel PowerUpWeapons;
        public static SimpleModel PowerUpRepair;

        public static SimpleModel AimCylinder;
        public static SimpleModel CrossHair;

        public static SimpleModel BioRocket;
        public static SimpleModel Hammer;
        public static SimpleModel Shield;
        public static SimpleModel Bat;

        public static ContentManager EquipContent;
        public static string EquipmentWireDefault;
        public static string[] EquipmentWireframeAssetNames;

        #region Initialization

        /// <summary>
        /// This must run before GetModelByName, AddModelByName or Unload, which use the collections
        /// created here. Calling it again replaces both collections and discards any optional
        /// entries.
        /// </summary>
        public static void Initialize(Game game)
        {
            ModelsByName = new Dictionary<string, SimpleModel>();
            OptionallyLoadedModelNames = new List<string>();

            // ContentManager.Load returns its cached instance for a repeated asset name, so the
            // specular values set here apply to every later load of that asset through
            // game.Content.
            Comet = game.Content.Load<SimpleModel>("Models\\SimpleModels\\comet");
            Comet.SpecularColor = new Vector3(0.025f, 0.125f, 0.15f);
            Comet.SpecularPower = 30f;
            AddModelByName("comet", Comet);

            Vault = game.Content.Load<SimpleModel>("Models\\SimpleModels\\vault");
            Vault.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            Vault.SpecularPower = 20f;
            AddModelByName("vault", Vault);

            SpikeFlail = game.Content.Load<SimpleModel>("Models\\SimpleModels\\spikeFlail");
            SpikeFlail.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            SpikeFlail.SpecularPower = 20f;
            AddModelByName("spikeFlail", SpikeFlail);

            Drill = game.Content.Load<SimpleModel>("Models\\SimpleModels\\drill");
            // Drill uses the common specular colour scaled by 0.35, about (0.082, 0.079, 0.074),
            // with a lower power of 12.
            Drill.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f) * 0.35f;
            Drill.SpecularPower = 12f;
            AddModelByName("drill", Drill);

            // No specular values are set for this model or for AimCylinder, CrossHair, Hammer,
            // Shield and Bat, so they keep whatever the loaded asset carries.
            ElectricFlailRing = game.Content.Load<SimpleModel>("Models\\SimpleModels\\electricFlailRing");
            AddModelByName("electricFlailRing", ElectricFlailRing);

            HeatCanister = game.Content.Load<SimpleModel>("Models\\SimpleModels\\heatCanister");
            HeatCanister.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            HeatCanister.SpecularPower = 20f;
            AddModelByName("heatCanister", HeatCanister);

            Grenade = game.Content.Load<SimpleModel>("Models\\SimpleModels\\grenade");
            Grenade.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            Grenade.SpecularPower = 20f;
            AddModelByName("grenade", Grenade);

            PowerUpSpeed = game.Content.Load<SimpleModel>("Models\\SimpleModels\\powerUpSpeed");
            PowerUpSpeed.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            PowerUpSpeed.SpecularPower = 20f;
            AddModelByName("powerUpSpeed", PowerUpSpeed);

            PowerUpWeapons = game.Content.Load<SimpleModel>("Models\\SimpleModels\\powerUpWeapons");
            PowerUpWeapons.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            PowerUpWeapons.SpecularPower = 20f;
            AddModelByName("powerUpWeapons", PowerUpWeapons);

            PowerUpRepair = game.Content.Load<SimpleModel>("Models\\SimpleModels\\powerUpRepair");
            PowerUpRepair.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            PowerUpRepair.SpecularPower = 20f;
            AddModelByName("powerUpRepair", PowerUpRepair);

            AimCylinder = game.Content.Load<SimpleModel>("Models\\SimpleModels\\aimCylinder");
            AddModelByName("aimCylinder", AimCylinder);

            CrossHair = game.Content.Load<SimpleModel>("Models\\SimpleModels\\crossHair");
            AddModelByName("crossHair", CrossHair);

            BioRocket = game.Content.Load<SimpleModel>("Models\\SimpleModels\\bioRocket");
            BioRocket.SpecularColor = new Vector3(0.235f, 0.225f, 0.21f);
            BioRocket.SpecularPower = 20f;
            AddModelByName("bioRocket", BioRocket);

            Hammer = game.Content.Load<SimpleModel>("Models\\SimpleModels\\hammer");
            AddModelByName("hammer", Hammer);

            Shield = game.Content.Load<SimpleModel>("Models\\SimpleModels\\shield");
            AddModelByName("shield", Shield);

            Bat = game.Content.Load<SimpleModel>("Models\\SimpleModels\\pBat");
            AddModelByName("pBat", Bat);
        }

        public static void InitEquipWireModels()
        {
            // The asset name array doubles as the once-only flag, so after the first call later
            // calls return immediately.
            if (EquipmentWireframeAssetNames != null)
            {
                return;
            }

            EquipContent = ClientManager.Game.Content;
            // If the folder search returns an empty array, the [0] index below throws
            // IndexOutOfRangeException.
            EquipmentWireframeAssetNames = CollectionUtil.GetAllAssetNamesInFolder(EquipContent, "Models\\SimpleModels\\EquipWireframes\\", "*");
            EquipmentWireDefault = EquipmentWireframeAssetNames[0];
            EquipmentManager.LoadEquipmentWireframes(EquipContent);
        }

        public static Model GetEquipWireframe(string assetName)
        {
            // EquipContent must already be set by InitEquipWireModels. The name is relative to the
            // EquipWireframes folder, and only the inner Model of the loaded SimpleModel is
            // returned.
            return (EquipContent.Load<SimpleModel>(@"Models\SimpleModels\EquipWireframes\" + assetName)).Model;
        }
        #endregion Initialization

        #region Assets

        public static void AddModelByName(string name, SimpleModel model)
        {
            // A duplicate name is ignored, so the first model registered under a name is the one
            // kept.
            if (!ModelsByName.ContainsKey(name))
            {
                ModelsByName.Add(name, model);
            }
        }

        public static SimpleModel GetModelByName(string name)
        {
            // On a miss the model comes from the active gameplay screen's content manager. If no
            // asset has that name, Load throws and nothing is added to either collection.
            if (ModelsByName.ContainsKey(name)) { return ModelsByName[name]; }

            //load optional model
            SimpleModel newModel = GameScreenManager.ActiveGameplayScreen.Content.Load<SimpleModel>
                (@"Models\SimpleModels\" + name);
            ModelsByName.Add(name, newModel);
            OptionallyLoadedModelNames.Add(name);
            return newModel;
        }

        public static void Unload()
        {
            // Walking backwards lets RemoveAt(i) shrink the list without skipping entries. The
            // models are only forgotten here, not disposed.
            for (int i = OptionallyLoadedModelNames.Count - 1; i >= 0; i--)
            {
                ModelsByName.Remove(OptionallyLoadedModelNames[i]);
                OptionallyLoadedModelNames.RemoveAt(i);
            }
        }

        #endregion Assets
    }
}
