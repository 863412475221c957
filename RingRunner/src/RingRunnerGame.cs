/*
 * Sets up the graphics device from saved options, then runs start-up in stages. LoadContent
 * initializes the core managers and queues a controller identification screen, which leads to two
 * splash screens. Those splash screens carry Load1 and Load2, which set up gameplay data, missions
 * and the remaining renderers. Load2 ends in FinalInit, which loads saved unlock and pilot data.
 * After start-up, Update and Draw drive the static managers each frame, drawing screens into the
 * post-process target before post-processing, aim lines and UI.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.GUI;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Items.Equip.Specialized;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.EventSystem;

using CydeTia.GUI.DialogueSystem;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Enums;
using CydeTia.GameStateManagement.Screens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;

using CydeTia.Graphics;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.StarField;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.SpaceSpeck3D;
using CydeTia.Graphics.ThreeDimensional.ConeSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.PostProcessing.Fluids;
using CydeTia.Graphics.ProceduralTextures;
using CydeTia.Graphics.Cameras;

namespace RingRunner
{
	public class RingRunnerGame : Game
	{
        /// <summary>
        /// Also registered in Services by LoadContent, so it can be looked up by its concrete type.
        /// </summary>
        public GraphicsDeviceManager GraphicsManager;
        /// <summary>
        /// Kept apart from Content so the two splash textures can be unloaded and disposed on their
        /// own when the second splash exits, leaving assets loaded through Content alone.
        /// </summary>
        private ContentManager SplashContent;

		/// <summary>
		/// Options and storage are set up and loaded first, because the device preferences below
		/// and graphics_PreparingDeviceSettings read OptionsManager.
		/// </summary>
		public RingRunnerGame()
		{
            GraphicsManager = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            OptionsManager.Initialize();
            StorageManager.Initialize();
            OptionsManager.Load();
            // These are only preferences: graphics_PreparingDeviceSettings overwrites the back
            // buffer size from the options before the device is made.
            GraphicsManager.PreferredBackBufferWidth = 1280;
            GraphicsManager.PreferredBackBufferHeight = 720;
            // With a variable time step, Update and Draw run once per frame and elapsed time
            // varies, rather than being paced to a fixed rate.
            IsFixedTimeStep = false;
            // VSync is on only when the stored value is exactly "On"; any other string turns it
            // off.
            GraphicsManager.SynchronizeWithVerticalRetrace = OptionsManager.Strings["Video"]["VSynch"] == "On";
            // The sample count itself is set in graphics_PreparingDeviceSettings; this flag only
            // asks for multisampling when that count is above zero.
            GraphicsManager.PreferMultiSampling = OptionsManager.GetAntiAliasCount() > 0;
            GraphicsManager.PreparingDeviceSettings += graphics_PreparingDeviceSettings;
            GraphicsManager.DeviceReset += GraphicsManager_DeviceReset;
		}

        /// <summary>
        /// Runs after each device reset so the post-process sampler states are set again.
        /// </summary>
        void GraphicsManager_DeviceReset(object sender, EventArgs e)
        {
            PostProcessManager.ResetSamplerStates();
        }

		/// <summary>
		/// Runs as device settings are prepared and overrides the constructor's preferences. The
		/// format comes from the desktop's current mode, while size, sample count and full screen
		/// come from the options.
		/// </summary>
		void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
		{
			DisplayMode mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
			e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = mode.Format;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = OptionsManager.GetXResolution(true);
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = OptionsManager.GetYResolution(true);
            e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = OptionsManager.GetAntiAliasCount();
            e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = OptionsManager.FullscreenEnabled();
            OptionsManager.DoWindowBorderLogic(this);
            OptionsManager.InitResolutionOptions(e);
		}
	
		protected override void Initialize()
		{
			base.Initialize();
		}

        /// <summary>
        /// Set only at the end of LoadContent. A later call then returns at once, so managers are
        /// not initialized twice and no second screen chain is queued.
        /// </summary>
        private bool HasLoaded = false;

		protected override void LoadContent()
		{
            if (HasLoaded == true) { return; }

            Services.AddService(typeof(GraphicsDeviceManager), GraphicsManager);

            EquipTypeManager.Initialize();
            Pilot.Initialize();
            InputManager.Initialize();
            AudioManager.Initialize(this);
            NetManager.Initialize();
            SpriteSheetManager.Initialize(this);
            BurstDataManager.Initialize();
            ClientManager.Initialize(this, GraphicsManager);
            CameraManager.Initialize();
            ParticleCreator.Initialize();
            ParticleBatch.Initialize(GraphicsDevice, Content);
            PostProcessManager.Initialize(this, GraphicsManager);
            ConeDataManager.Initialize();
            LineBatch.Initialize(this);
            VStreamBatch.Initialize(this);
            // The ability templates take emitters, temp emitter data, line data and simple models
            // (the race power-ups') as they are built, which is when UIManager first reads
            // AbilityManager. The simple models take TextureManager's black map, which takes
            // the simplex gradients.
            TempEmitterDataManager.Initialize();
            EmitterManager.Initialize();
            LineDataManager.Initialize();
            SimplexNoiseGenerator.Initialize();
            TextureManager.Initialize(this);
            SimpleModelManager.Initialize(this);
            UIManager.Initialize(this);
            PrimitiveManager.Initialize(this);
            EffectManager.Initialize(this);

            // Shares the game's services and root directory, so it loads from the same folder as
            // Content but unloads separately.
            SplashContent = new ContentManager(Services, Content.RootDirectory);
            Texture2D tex1 = SplashContent.Load<Texture2D>("Textures/Images/splash_3B");
            Texture2D tex2 = SplashContent.Load<Texture2D>("Textures/Images/splash_Control");
            // Start-up chain: the controller screen holds the first splash in
            // ScreensToAddOnUnload, the first splash holds the second, and the second is built
            // with a TitleMainScreen. Only the controller screen is added to GameScreenManager
            // directly; s0, s1 and s2 are the same objects as their aliases.
            ControllerIdentificationScreen s0 = new ControllerIdentificationScreen("Controller Identification", 0.5f, 0.5f, 0.5f, 0.5f,
                ScreenUpdatePriority.Always, ScreenInputPriority.Always);
            ControllerIdentificationScreen conID = s0;
            List<GameScreen> l1 = new List<GameScreen>();
            List<GameScreen> conIDChildScreens = l1;
            VoidDelegate v1 = Load1;
            SplashScreen s1 = new SplashScreen(v1, tex1, 0, 0.25f);
            SplashScreen conSplash1 = s1;
            VoidDelegate v2 = Load2;

            SplashScreen s2 = new SplashScreen(v2, tex2, 0, 0.25f,
                new TitleMainScreen());

            // Both splash textures came from SplashContent, so they are released when this last
            // splash exits.
            s2.OnExitLogic = DisposeSplashContent;

            SplashScreen conSplash2 = s2;

            conSplash1.ScreensToAddOnUnload.Add(conSplash2);
            conIDChildScreens.Add(conSplash1);
      
            // Replaces the screen's list with one holding only the first splash.
            conID.ScreensToAddOnUnload = conIDChildScreens;

	        GameScreenManager.AddScreen(conID);
            HasLoaded = true;
		}

        /// <summary>
        /// Handed to the first splash screen as its load delegate. It sets up satellites, factions,
        /// events, buffs and abilities before the Shield and EquipmentManager set-ups.
        /// </summary>
        private void Load1()
        {
            SatelliteManager.Initialize();
            FactionManager.Initialize();
            EventManager.Initialize();
            BuffManager.Initialize();
            AbilityManager.Initialize();
            // The shields' hit sectors come from the Shield effect, before any shield is made.
            Shield.Initialize();
            EquipmentManager.Initialize();
        }

        /// <summary>
        /// Handed to the second splash screen, it sets up hulls, entities and every mission group
        /// from InitStart to InitEnd, then the remaining renderers. FinalInit is reached only from
        /// here, at its end.
        /// </summary>
        private void Load2()
        {
            HullManager.Initialize(this);
            EntityManager.Initialize();
            Personas.Initialize();
            WObjectData.Initialize();

            MissionManager.InitStart();
            MissionManager.InitLitterGlitter();
            MissionManager.InitAustrellis5();
            MissionManager.InitTeclado();
            MissionManager.InitChakravarthiCluster();
            MissionManager.InitExpressBanking();
            MissionManager.InitDronezig();
            MissionManager.InitBigTop();
            MissionManager.InitRemembrance();
            MissionManager.InitFairstone();
            MissionManager.InitAktel();
            MissionManager.InitNightona();
            MissionManager.InitSageSight();
            MissionManager.InitBurgerWars();
            MissionManager.InitCentriasPrime();
            MissionManager.InitShatteredEarth();
            MissionManager.InitCrescent();
            MissionManager.InitSpool();
            MissionManager.InitSolipso();
            MissionManager.InitOutpostNine();
            MissionManager.InitValkaros();
            MissionManager.InitScenarios();
            MissionManager.InitSubrostrumArcade();
            MissionManager.InitDEVMissions();
            MissionManager.InitMultiplayerMissions();
            MissionManager.InitEnd();

            StarFieldBatch.Initialize(this, 0.00285f, 7.5f);
            SpaceSpeck3DManager.Initialize(this);
            Sprite3DBatch.Initialize(this);
            Fluid2DManager.Initialize(this);
            ProceduralGradientGenerator.Initialize(this);
            HeightMapManipulator.Initialize();
            FinalInit();
        }

        /// <summary>
        /// Stat maximums and minimums are worked out from the equipment set up in Load1. The
        /// one-time hull unlocks run and the three unlock backups are made before any saved
        /// templates or unlock data are loaded, so the backups are taken without the saved unlocks.
        /// </summary>
        private void FinalInit()
        {
            HullManager.InitializePlayerShipAbilityNodes();
            EquipmentManager.CalculateStatMaximums();
            EquipmentManager.CalculateStatMinimums();
            HullManager.DoOneTimeHullTemplateUnlocks();
            EquipmentManager.CreateUnlockBackup();
            HullManager.CreateUnlockBackup();
            MissionManager.CreateUnlockBackup();
            HullManager.LoadUserHullTemplates(false);
            HullManager.LoadUnlockData(false);
            EquipmentManager.LoadUnlockData(false);
            MissionManager.LoadUnlockData(false);
            Pilot.InitializeAchievements();
            Pilot.Load(false);
            OptionsManager.UpdateValues();
            ParticleCreator.Unload();
            LoadScreen.InitTips();
            SimpleModelManager.InitEquipWireModels();
            Pilot.ForcePrebuilt();
            Pilot.DoSteamAchievementOnLoad(); //must be after forcePrebuilt
            StorageManager.InitializeLeaderboards();
            // Start-up ends with no secondary controller assigned.
            InputManager.SecondaryController = null;
        }

        private void DisposeSplashContent()
        {
            SplashContent.Unload();
            SplashContent.Dispose();
            SplashContent = null;
        }

		protected override void UnloadContent()
		{
            
		}

        /// <summary>
        /// Runs when the using block in Program ends. Particle, audio and network managers are
        /// disposed before the base game disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ParticleCreator.Dispose();
            AudioManager.Dispose();
            NetManager.Dispose();
            base.Dispose(disposing);
        }

		/// <summary>
		/// Input is read first so every later update in the frame sees it. ParticleCreator reads
		/// the active camera's dolly-out frustum matrix, so CameraManager needs an active camera
		/// from the first frame. The audio engine is updated at the end of both Update and Draw.
		/// </summary>
		protected override void Update(GameTime gameTime)
		{
            InputManager.Update();
            ParticleCreator.Update(CameraManager.ActiveCamera.FrustumWithDollyOut.Matrix);
            AudioManager.Update();
            ClientManager.FrameStartUpdate(gameTime);
            NetManager.Update();
            GameScreenManager.Update();
            UIManager.Update();
            AudioManager.UpdateAudioEngine();

			base.Update(gameTime);
		}
	
		/// <summary>
		/// Screens and the image sequencer draw into PostProcessManager.BackBufferTarget, cleared
		/// to black each frame. Post-processing then runs with ClientManager.GameTime rather than
		/// the gameTime argument. The ship aim lines and the UI are drawn only after
		/// PostProcessManager.Draw returns.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{
            ClientManager.Device.SetRenderTarget(PostProcessManager.BackBufferTarget);
            ClientManager.Device.Clear(Color.Black);
            GameScreenManager.Draw();
            ImageSequencer.Draw();
            PostProcessManager.Draw(ClientManager.GameTime);
            DrawUtil.DrawShipAimLines(ClientManager.LocalShip, HudMainScreen.Alpha);
            UIManager.Draw();
            AudioManager.UpdateAudioEngine();
		}
	}
}
