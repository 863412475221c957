using System;
using System.Collections.Generic;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.GameplayScreens;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Rostrum;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Interfaces;
using CydeTia.Networking.Enums;
using CydeTia.Networking.Helpers;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace CydeTia.Gameplay.Missions
{
    /// <summary>
    /// Missions house level data
    /// </summary>
    public class Mission : IUnlockable
    {
        //  Variable Declarations:
        public const bool DefaultUnlockState = false;

        /// <summary>
        /// Set once, from the first Name assigned, and never changed by the Name setter after that.
        /// It is the key for pilot records and unlocks.
        /// </summary>
        private string _LegacyName;		//Name part 1
        private string _Name;			//Name part 2

        public ushort ID;               //Server identification
        public string Description;      //Mission Description

        /// <summary>
        /// Zero means "no fixed seed". The MissionSeed property then returns a new random value on
        /// each read.
        /// </summary>
        public int _MissionSeed;        //Backdrop seed
        public int _BackgroundSeed;     //Star field generator seed

        public RectangleF Boundaries;   //Boudaries of the mission
        public float DesiredGrainSize;  //Bin size

        public FactionType FriendlyFaction;
        public FactionType EnemyFaction;
        public FactionType[] FFactions;
        public FactionType[] EFactions;

        public List<GEvent> Events;

        public AbilityBoolDelegate ValidAbilityCheck;
        public InstanceBool<Equipment> ValidAutoEquipCheck;
        public HullSelectType HullSelect;
        public InstanceBool<Hull> ValidPlayerHulls;     //Hull restraint in individual refinery
        public bool AuxBaysActive;                      //Second Refinery Bay
        public AChat HangarChat;                        //Chat for Hangar
        public AChat MapChat;                           //Chat for map

        public bool MapEnabled;             //Map present in mission
        public bool KillMessagesEnabled;    //Kill messages enabled
        public bool DeathCameraEnabled;     //Free camera enabled on player death
        public bool AddHudAtInit;           //Load the HUD when the mission is loaded

        public bool IsRostrumMission;
        public RostrumData RostrumData;
        public NetGameData NetData;
        public bool DOChangeMaps;           //Multiplayer map may be changed
        public bool DOShuffleMaps;          //Multiplayer maps are shuffled

        public bool Unlocked;            //Player access to mission
        public bool Completed;           //Player completion
        public string MissionNodeName;

        public bool IgnoreDifficulty;       //Strips away the difficulty settings
        public bool KillStreaksEnabled;
        public bool AICommandsEnabled;      //AI commands enabled

        /// <summary>
        /// Defaults to 2, and the copy constructor carries it over.
        /// </summary>
        public byte RemoteConsecutiveKillCueThreshold = 2;              //Minimum allocation for killstreak awards
        public float BGTypeOffset;                                      //BgSeed backdrop to function pointer
        public float StarDensity;                                       //Star density
        public Alignment SpinAlignment;                                 //Rotation direction determined for backdrop
        public Vector2 SpinDirection;                                   //Values for spin direction
        public float PlexMultiplierPerPlayer;                           //Measure of difficulty and its impact on resource award
        public bool Skippable = true;                                   //User ability to skip mission


        //  Method Declarations:

        /// <summary>
        /// The legacy ("Dev Name") that the application can reference
        /// </summary>
        public string LegacyName
        {
            // There is no setter. It is fixed by the first Name assignment or copied in the copy
            // constructor.
            get { return _LegacyName; }
        }

        /// <summary>
        /// Mission name that is displayed in the user interface
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                // Only the first name sticks as the legacy name. Renaming later changes what is
                // displayed but not the key used for saves.
                if (_LegacyName == null)
                    _LegacyName = value;
            }
        }

        public int MissionSeed
        {
            get
            {
                // Each read with a zero seed draws a new number from ClientManager.Rand. Read it
                // once and keep the value if two places must agree.
                if (_MissionSeed != 0)
                    return _MissionSeed;
                else
                    return ClientManager.Rand.Next(int.MaxValue);
            }
        }

        public int BackgroundSeed
        {
            get
            {
                // Same rule as MissionSeed: a zero seed gives a different random value on each
                // read.
                if (_BackgroundSeed != 0)
                    return _BackgroundSeed;
                else
                    return ClientManager.Rand.Next(int.MaxValue);
            }
        }

        /// <summary>
        /// The mission is networked when it has network data
        /// </summary>
        public bool IsNetworked
        {
            get { return NetData != null; }
        }

        public bool SideSelectEnabled
        {
            // False for missions that are not networked. Side select needs at least two playable
            // factions.
            get { return (IsNetworked && NetData.PlayableFactions.Length > 1); }
        }

        /// <summary>
        /// Missions format for multiplayer play
        /// </summary>
        public bool IsMultiplayer
        {
            // Lobby-type network data counts as networked but not as multiplayer.
            get { return IsNetworked && NetData.PlayType != MultiplayerType.Lobby; }
        }

        /// <summary>
        /// Maximum players for multiplayer mode
        /// </summary>
        public byte MaxPlayers
        {
            get
            {
                // Offline missions always have room for exactly one player.
                if (IsNetworked)
                    return NetData.MaxPlayers;
                else
                    return 1;
            }
        }

        /// <summary>
        /// Creates a mission and registers it with the mission manager
        /// </summary>
        /// <param name="name">Mission name</param>
        /// <param name="missionSeed">Seed for stars</param>
        /// <param name="backgroundSeed">Seed for backgrounds</param>
        /// <param name="friendlyFaction">Friendly faction of the mission</param>
        /// <param name="validAbilityCheck">Valid dispensation check</param>
        /// <param name="desiredGrainSize">Bin size on boundary</param>
        /// <param name="mapEnabled">Allow the map within game </param>
        /// <param name="killMessagesEnabled">Allow kill messages within game</param>
        /// <param name="deathCameraEnabled">Allow death camera effect within game</param>
        /// <param name="defaultCamera">Starting camera; the default camera when null</param>
        /// <param name="addHudAtInit">Allow UI display</param>
        /// <param name="validAutoEquip">Check ValidAutoEquip</param>
        /// <param name="hullSelect">Check Hull image to be custom equipmed</param>
        /// <param name="validPlayerHulls">Check ship valid for combat</param>
        /// <param name="hangarChat">Refinery Bay chat</param>
        /// <param name="mapChat">Mission map chat</param>
        /// <param name="auxBaysActive">Second refinery bay active</param>
        /// <param name="ignoreDifficulty">Allow a global difficulty shift</param>
        /// <param name="spinAlignment">Adjusts the spin direction of backdrop</param>
        public Mission(string name, int missionSeed, int backgroundSeed, RectangleF boundaries, FactionType friendlyFaction, AbilityBoolDelegate validAbilityCheck = null, float desiredGrainSize = 250f, bool mapEnabled = true, bool killMessagesEnabled = false, bool deathCameraEnabled = false, Camera defaultCamera = null, bool addHudAtInit = true, InstanceBool<Equipment> validAutoEquip = null, HullSelectType hullSelect = HullSelectType.Predetermined, InstanceBool<Hull> validPlayerHulls = null, AChat hangarChat = null, AChat mapChat = null, bool auxBaysActive = false, bool ignoreDifficulty = false, Alignment spinAlignment = Alignment.Center, float starDensity = 1f)
        {
            //Construction:
            EventManager.CurrentEventID = 0;
            Name = name;
            Unlocked = DefaultUnlockState;
            Completed = false;

            // The ID is taken from the manager counter and the counter is bumped after
            // registration. IDs therefore follow construction order and also serve as the index
            // into MissionManager.Missions.
            ID = MissionManager.MissionID;

            _MissionSeed = missionSeed;
            _BackgroundSeed = backgroundSeed;

            // Only the size is kept, and each side is rounded to a multiple of the map grid
            // spacing so that grid lines line up with the edges.
            Boundaries = new RectangleF(
                MathUtil.RoundToNearestMultipleOf(boundaries.Size.X, UIGameMap.DesiredWorldDistancePerGridLine),
                MathUtil.RoundToNearestMultipleOf(boundaries.Size.Y, UIGameMap.DesiredWorldDistancePerGridLine));

            DesiredGrainSize = desiredGrainSize;

            FriendlyFaction = friendlyFaction;
            // The first entry in the enemy list becomes the primary enemy. The friendly faction
            // must have at least one enemy listed, or this indexing throws.
            EnemyFaction = FactionManager.FactionEnemies[friendlyFaction][0];
            FFactions = FactionManager.FactionFriends[friendlyFaction];
            EFactions = FactionManager.FactionEnemies[friendlyFaction];

            // Null checks become permissive defaults, so callers can always invoke these delegates
            // without testing for null.
            if (validAbilityCheck == null)
                validAbilityCheck = (Ability a) => { return true; };
            if (validAutoEquip == null)
                validAutoEquip = (Equipment a) => { return true; };
            ValidAbilityCheck = validAbilityCheck;
            ValidAutoEquipCheck = validAutoEquip;

            MapEnabled = mapEnabled;
            KillMessagesEnabled = killMessagesEnabled;
            DeathCameraEnabled = deathCameraEnabled;
            AddHudAtInit = addHudAtInit;

            Events = new List<GEvent>();
            // Event 0 always sets the camera, falling back to the default camera when none is
            // given. Subclasses append their events after it.
            Events.Add(new GEvent(null,
                new ASetCamera(defaultCamera == null ? CameraManager.DefaultCamera : defaultCamera)));

            // Registration happens in the constructor, so each constructed Mission is added to the
            // global list and takes up an ID.
            MissionManager.Missions.Add(this);
            MissionManager.MissionID++;

            // When a node name is active during construction, the mission is attached to that map
            // node.
            if (MissionManager.CurrentMissionNodeName != null)
            {
                MapManager.MissionNodes[MissionManager.CurrentMissionNodeName].MissionIDs.Add(ID);
                MissionNodeName = MissionManager.CurrentMissionNodeName;
            }

            // Mirrors this mission's factions, events and bounds into the manager. The most
            // recently constructed mission's values are the ones left there.
            MissionManager.FriendlyFaction = FriendlyFaction;
            MissionManager.EnemyFaction = EnemyFaction;
            MissionManager.FFactions = FFactions;
            MissionManager.EFactions = EFactions;
            MissionManager.Events = Events;
            MissionManager.Boundaries = Boundaries;

            HullSelect = hullSelect;
            AuxBaysActive = auxBaysActive;
            // A mode other than Predetermined is refined here. It becomes Free when no hull filter
            // is given, and Limited when one is.
            if (validPlayerHulls == null)
            {
                validPlayerHulls = (Hull a) => { return true; };
                if (HullSelect != HullSelectType.Predetermined)
                    HullSelect = HullSelectType.Free;
            }
            else
            {
                if (HullSelect != HullSelectType.Predetermined)
                    HullSelect = HullSelectType.Limited;
            }
            ValidPlayerHulls = validPlayerHulls;

            HangarChat = hangarChat;
            MapChat = mapChat;

            IgnoreDifficulty = ignoreDifficulty;

            SpinAlignment = spinAlignment;
            // Center and any other alignment leave SpinDirection at Vector2.Zero, so there is no
            // spin.
            switch (SpinAlignment)
            {
                case Alignment.Left:
                    SpinDirection = Vector2.UnitX;
                    break;

                case Alignment.Right:
                    SpinDirection = -Vector2.UnitX;
                    break;

                case Alignment.Top:
                    SpinDirection = Vector2.UnitY;
                    break;

                case Alignment.Bottom:
                    SpinDirection = -Vector2.UnitY;
                    break;
            }

            StarDensity = starDensity;
        }

        /// <summary>
        /// Constructor from Mission with a specified id for the purpose of keeping data consistent throughout multiple missions of the same instance
        /// </summary>
        /// <param name="id">Mission ID</param>
        protected Mission(ushort id)
        {
            // Copies from the registered instance at this ID, which must already exist in
            // MissionManager.Missions.
            Mission m = MissionManager.Missions[id];

            // The legacy name is set before Name, so the Name setter cannot overwrite it.
            _LegacyName = m.LegacyName;
            Name = m.Name;
            ID = m.ID;

            _MissionSeed = m._MissionSeed;
            _BackgroundSeed = m._BackgroundSeed;

            Boundaries = m.Boundaries;
            DesiredGrainSize = m.DesiredGrainSize;

            FriendlyFaction = m.FriendlyFaction;
            EnemyFaction = m.EnemyFaction;
            FFactions = m.FFactions;
            EFactions = m.EFactions;

            // The event list is shared with the source, not copied. DoOnLoadEventLogic replaces it
            // with clones before anything runs.
            Events = m.Events;

            ValidAbilityCheck = m.ValidAbilityCheck;
            ValidAutoEquipCheck = m.ValidAutoEquipCheck;
            MapEnabled = m.MapEnabled;
            KillMessagesEnabled = m.KillMessagesEnabled;
            DeathCameraEnabled = m.DeathCameraEnabled;
            AddHudAtInit = m.AddHudAtInit;
            IsRostrumMission = m.IsRostrumMission;
            RostrumData = m.RostrumData;
            NetData = m.NetData;
            DOChangeMaps = m.DOChangeMaps;
            DOShuffleMaps = m.DOShuffleMaps;

            HullSelect = m.HullSelect;
            AuxBaysActive = m.AuxBaysActive;
            ValidPlayerHulls = m.ValidPlayerHulls;

            HangarChat = m.HangarChat;
            MapChat = m.MapChat;

            MissionNodeName = m.MissionNodeName;

            IgnoreDifficulty = m.IgnoreDifficulty;
            KillStreaksEnabled = m.KillStreaksEnabled;
            RemoteConsecutiveKillCueThreshold = m.RemoteConsecutiveKillCueThreshold;

            BGTypeOffset = m.BGTypeOffset;
            StarDensity = m.StarDensity;
            SpinAlignment = m.SpinAlignment;
            SpinDirection = m.SpinDirection;
            PlexMultiplierPerPlayer = m.PlexMultiplierPerPlayer;

            AICommandsEnabled = m.AICommandsEnabled;

            Skippable = m.Skippable;
            // Unlocked is not copied and stays false.
            Completed = m.Completed;
        }

        /// <summary>
        /// A method that does nothing by default
        /// </summary>
        public virtual void Update()
        {
        }

        //a method to override for missions requiring specific client action
        public virtual void WriteCreation(PacketWriter writer)
        {
        }

        //a method to override for missions requiring specific client action
        public virtual void ReadCreation()
        {
        }

        /// <summary>
        /// The logic that must be done once the gameplay screen is loaded
        /// </summary>
        public void DoOnLoadEventLogic(ushort? currentUIDOverride = null)
        {
            //Required method calls
            ClientManager.InitUIDSections(MaxPlayers);
            // The override is applied after the UID sections are set up, so that setup cannot
            // replace it.
            if (currentUIDOverride != null)
                ClientManager.CurrentUID = currentUIDOverride.Value;
            // Partitions must exist before Level.Initialize and before load events run, because
            // these may spawn entities.
            ClientManager.InitializePartitions(Boundaries, DesiredGrainSize);
            Level.Initialize(this);

            //Clone Mission Events
            List<GEvent> newEvents = new List<GEvent>(Events.Count);
            // Events are cloned so that trigger state from this run does not leak into the list
            // shared with the registered mission.
            for (int i = 0; i < Events.Count; i++)
            {
                newEvents.Add(Events[i].Clone());
            }
            Events = newEvents;

            //Events that trigger on load are activated
            for (int i = 0; i < Events.Count; i++)
            {
                // Load-time events fire here. UniqueEventAddingLogic skips them, so each event
                // goes down exactly one path.
                if (Events[i].TriggerOnLoad)
                {
                    Events[i].ActivateLocal();
                }
            }

            // UI is constructed
            if (AddHudAtInit)
                GameScreenManager.ActiveGameplayScreen.HudScreen.Load();
        }

        /// <summary>
        /// Adds the mission's events and boundary lines once
        /// </summary>
        public void AddEventsToManager()
        {
            // Guard against adding events and boundary lines twice. The flag is set even when the
            // block is skipped.
            if (!EventManager.MissionEventsHaveBeenAdded)
            {
                // Event IDs restart at zero for each mission load.
                EventManager.CurrentEventID = 0;
                UniqueEventAddingLogic();
                AddBoundaryLines();

                // "Clear" the cache
                UIManager.InitPooledLabels();

                // A full collection during loading keeps leftover load garbage from causing a
                // pause in play.
                GC.Collect();    // Clears up remaining Garbage after LOAD
            }

            EventManager.MissionEventsHaveBeenAdded = true;
            // Cleared on every call, so a repeat call still resets completion.
            EventManager.MissionComplete = false;
        }

        /// <summary>
        /// Adds every event that does not trigger on load to the event manager
        /// </summary>
        public virtual void UniqueEventAddingLogic()
        {
            for (int i = 0; i < Events.Count; i++)
            {
                if	(!Events[i].TriggerOnLoad)
				{
                    EventManager.AddEvent(Events[i]);
                }				
            }
        }

        /// <summary>
        /// Draws dashed red lines along the boundaries of the level.
        /// </summary>
        protected void AddBoundaryLines()
        {
            // All four lines use a float.MaxValue lifetime, so they stay up for the whole mission.
            LineBatch.AddDoubleLine(Boundaries.BottomLeft, Boundaries.TopLeft, 2f, float.MaxValue, DrawUtil.BoundaryRed, LineDataManager.Dash, 0.0f, 1f, 1f, true, 0f);
            LineBatch.AddDoubleLine(Boundaries.BottomRight, Boundaries.TopRight, 2f, float.MaxValue, DrawUtil.BoundaryRed, LineDataManager.Dash, 0.0f, 1f, 1f, true, 0f);

            LineBatch.AddDoubleLine(Boundaries.TopLeft, Boundaries.TopRight, 2f, float.MaxValue, DrawUtil.BoundaryRed, LineDataManager.Dash, 0.0f, 1f, 1f, true, 0f);
            LineBatch.AddDoubleLine(Boundaries.BottomLeft, Boundaries.BottomRight, 2f, float.MaxValue, DrawUtil.BoundaryRed, LineDataManager.Dash, 0.0f, 1f, 1f, true, 0f);
        }

        /// <summary>
        /// This method determines which gameplay screen that the client should load upon entering this mission.
        /// </summary>
        /// <param name="calledFromMap">Determines whether the request was fired by the map</param>
        /// <param name="calledFromHangar">Determines whether the request was fired by the hangar</param>
        /// <returns>Destination screen</returns>
        public GameScreen CreateNextScreen(bool calledFromMap = false, bool calledFromHangar = false)
        {
            // Checked in the order map, then hangar, then gameplay. The flags stop a screen from
            // sending the player back to itself.
            if (!calledFromMap && RequiresMap())
                return new TitleMainScreen(this);
            else if (!calledFromHangar && RequiresHangar())
                return new HangarMainScreen(this);
            else if (!IsRostrumMission)
                return new LoadScreen(Name, new GameplayScreen(this, IsNetworked));
            else
                return new LoadScreen(Name, new RostrumGameplayScreen(this));
        }

        /// <summary>
        /// Collects the actions of all mission events
        /// </summary>
        /// <returns>All event actions</returns>
        public List<EventAction> GetAllEventActions()
        {
            List<EventAction> actions = new List<EventAction>();
            for (int i = 0; i < Events.Count; i++)
                Events[i].AggregateActions(actions);
            return actions;
        }

        /// <summary>
        /// Filters dispensation lists by valid type
        /// </summary>
        /// <param name="valid">Valid reward</param>
        /// <returns>Filtered reward event</returns>
        public List<EventAction> GetFilteredEventActions(InstanceBool<EventAction> valid)
        {
            List<EventAction> actions = GetAllEventActions();
            // Iterates backwards so RemoveAt does not skip the element after a removed one.
            for (int i = actions.Count - 1; i >= 0; i--)
            {
                if (!valid(actions[i]))
                    actions.RemoveAt(i);
            }
            return actions;
        }

        /// <summary>
        /// Compiles a descriptive mission block for Map or Hanger UI
        /// </summary>
        /// <param name="calledFromWithinMission">Safe for Map or Hangar</param>
        /// <returns>Descriptive mission block</returns>
        public string GetDescription(bool calledFromWithinMission = false)
        {
            string missDescription = "";
            missDescription += "Mission: [" + Name + "]";

            if (Completed)
            {
                // The difficulty label comes from the pilot's best completion, used as an index
                // into DifficultySettings.
                missDescription += (IgnoreDifficulty)
                    ? " - Completed"
                    : " - Completed on [" + OptionsManager.DifficultySettings[(int)Pilot.GetHighestMissionCompletion(LegacyName)] + "]";
            }

            if (Description != null && Description != "")
                missDescription += "||Intel:|" + Description;

            //Bonuses
            bool wroteHeader = false;
            List<EventAction> actions = GetAllEventActions();
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i] is ABonus)
                {
                    ABonus bonus = actions[i] as ABonus;
                    // Bonuses without a name or a description are hidden from the list.
                    if (bonus.Name != null && bonus.Description != null)
                    {
                        // The Bonuses header is written only once, and only if at least one bonus
                        // is shown.
                        if (!wroteHeader)
                        {
                            missDescription += "||Bonuses:";
                            wroteHeader = true;
                        }
                        missDescription += "|[" + bonus.Name + GetBonusCompleteString(bonus, calledFromWithinMission) + "] - " + bonus.Description;
                        // Plex amounts are shown only from inside the mission.
                        if (calledFromWithinMission && bonus is ABonusPlex)
                            missDescription += " - " + (bonus as ABonusPlex).Plex + " Plex.";
                    }
                }
            }

            //Hull Selection
            missDescription += "||Hull Selection: [" + HullSelect.ToString() + "]";

            //Difficulty Settings Notice
            if (IgnoreDifficulty)
                missDescription += "||~Difficulty settings are disabled for this mission.";

            return missDescription;
        }

        /// <summary>
        /// Determines whether a bonus has been completed
        /// </summary>
        /// <param name="bonus">Active bonus</param>
        /// <param name="calledWithinMission">Within Hangar or Map</param>
        /// <returns>Bonus complete badge</returns>
        private string GetBonusCompleteString(ABonus bonus, bool calledWithinMission)
        {
            string bonusCompleted = "";
            if (calledWithinMission)
            {
                // Inside the mission, a completion in this run takes precedence over an earlier
                // record.
                if (bonus.Completed > 0)
                    bonusCompleted = " (Completed)";
                else if (bonus.LegacyName != null && Pilot.GetHighestBonusCompletion(LegacyName, bonus.LegacyName) >= 0)
                    bonusCompleted = " (Previously Completed)";
            }
            else
            {
                // A value of 0 or more means the bonus has a recorded completion. Below zero means
                // it does not.
                if (bonus.LegacyName != null && Pilot.GetHighestBonusCompletion(LegacyName, bonus.LegacyName) >= 0)
                {
                    bonusCompleted = " [" + (IgnoreDifficulty
                        ? "Completed"
                        : OptionsManager.DifficultySettings[(int)Pilot.GetHighestBonusCompletion(LegacyName, bonus.LegacyName)])
                    + "]";
                }
            }
            return bonusCompleted;
        }

        /// <summary>
        /// Determines whether player must load the refinery
        /// </summary>
        /// <returns>Need for refinery</returns>
        public bool RequiresHangar()
        {
            // The hangar is needed to pick a hull or to show the hangar chat.
            return HullSelect != HullSelectType.Predetermined || HangarChat != null;
        }

        /// <summary>
        /// Determines whether player must load the map
        /// </summary>
        /// <returns>True to load</returns>
        public bool RequiresMap()
        {
            // The map is forced when there is a map chat, or when the pilot's last node does not
            // contain this mission. That key must exist in Pilot.Strings.
            return MapChat != null || !MapManager.MissionNodes[Pilot.Strings["Last Mission Node"]].MissionIDs.Contains(ID);
        }

        /// <summary>
        /// Gets the mission node from indexed name
        /// </summary>
        /// <returns>Specific mission node</returns>
        public MissionNode GetMissionNode()
        {
            // Throws for missions built without a current node name, because MissionNodeName is
            // null then.
            return MapManager.MissionNodes[MissionNodeName];
        }

        /// <summary>
        /// Whether the mission node is a story node that is valid for completion
        /// </summary>
        public bool IsStoryMission
        {
            get
            {
                return GetMissionNode().Type == MissionNodeType.Story && Pilot.ValidMissionNodeForCompletion(GetMissionNode());
            }
        }

        /// <summary>
        /// Returns mission visibility
        /// </summary>
        public bool Visible()
        {
            return !IsNetworked || NetData.IsVisible;
        }

        /// <summary>
        /// Counts the archetypes that have completed the mission on the difficulty or higher
        /// </summary>
        /// <param name="difficulty">Game difficulty</param>
        /// <param name="archetypes">Hull type</param>
        /// <returns>Number of completed archetypes</returns>
        public int GetArchetypeDifficultyCompletions(int difficulty, params Archetype[] archetypes)
        {
            int numCompletedHulls = 0;
            for (int x = 0; x < archetypes.Length; x++)
            {
                // The lambda captures the loop variable x. It is safe only because it is called
                // before x changes.
                InstanceBool<Hull> validHull = (Hull h) => { return h.Archetype == archetypes[x]; };

                if (CheckSpecificCompletion(difficulty, validHull))
                    numCompletedHulls++;
            }
            return numCompletedHulls;
        }

        /// <summary>
        /// Determines whether a valid hull completed the mission on the difficulty or higher
        /// </summary>
        /// <param name="difficulty">Mission completion difficulty</param>
        /// <param name="validHull">Hull boolean for allocation</param>
        /// <returns>True if completed</returns>
        public bool CheckSpecificCompletion(int difficulty, InstanceBool<Hull> validHull)
        {
            // Returns true if any stored hull at this difficulty or a higher one passes the
            // filter. Higher difficulties count as covering lower ones.
            if (Pilot.MissionDifficulties.ContainsKey(LegacyName))
            {
                // The cast to byte wraps negative values, and values of 256 or more lose their
                // high bits.
                byte diffIndex = (byte)difficulty;
                for (byte i = diffIndex; i < OptionsManager.DifficultySettings.Length; i++)
                {
                    if (Pilot.MissionDifficulties[LegacyName].ContainsKey(i))
                    {
                        for (int j = 0; j < Pilot.MissionDifficulties[LegacyName][i].Count; j++)
                        {
                            if (validHull(HullManager.GetHullFromLegacy(Pilot.MissionDifficulties[LegacyName][i][j])))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool CompletedOnDifficulty(int difIndex)
        {
            // With difficulty ignored, any completion counts at every level.
            return Completed && (IgnoreDifficulty || Pilot.GetHighestMissionCompletion(LegacyName) >= difIndex);
        }

        public int GetNumBonuses()
        {
            // Counts the bonuses recorded for the pilot, not the bonuses defined in the events.
            if (Pilot.Bonuses.ContainsKey(LegacyName))
                return Pilot.Bonuses[LegacyName].Keys.Count;
            else
                return 0;
        }

        public int GetNumCompletedBonuses()
        {
            int numCompleted = 0;
            if (Pilot.Bonuses.ContainsKey(LegacyName))
            {
                foreach (string bonus in Pilot.Bonuses[LegacyName].Keys)
                {
                    if (Pilot.GetHighestBonusCompletion(LegacyName, bonus) >= 0)
                        numCompleted++;
                }
            }
            return numCompleted;
        }

        /// <summary>
        /// Determines whether prebuilt hulls are allowed in the mission
        /// </summary>
        public bool PrebuiltEnabled
        {
            // Prebuilt hulls need free hull selection and a non-story node. This also needs a
            // mission node to exist.
            get { return !IsStoryMission && HullSelect == HullSelectType.Free; }
        }

        /// <summary>
        /// Provides a compact method clone on the mission
        /// </summary>
        public Mission Clone()
        {
            // Builds the copy from the registered instance at ID, not from this object, so local
            // changes are not carried over.
            return new Mission(ID);
        }

        #region IUnlockable

        /// <summary>
        /// Unlock tracking is keyed by the legacy name, so renaming does not reset it.
        /// </summary>
        public string GetKey()
        {
            return LegacyName;
        }

        public bool IsUnlocked()
        {
            return Unlocked;
        }

        public bool IsOwned()
        {
            // Owned maps onto Completed, and SetOwned writes it back.
            return Completed;
        }

        public void SetUnlocked(bool unlocked)
        {
            Unlocked = unlocked;
        }

        public void SetOwned(bool owned)
        {
            Completed = owned;
        }
        #endregion
    }
}
