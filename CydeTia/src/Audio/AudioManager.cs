/*
 * Central static audio service built on XNA's XACT engine and MediaPlayer. Initialize loads the
 * engine, wave banks and sound banks, builds the song lists and quality presets, creates pools of
 * positional cues, and starts a background thread. Work is split across two threads that take
 * turns through a pair of auto-reset events: each Update on the calling thread advances the keyed
 * control cues, including the current song, and then releases one background pass that pushes
 * volumes and global variables, moves the listener, and advances the pooled Cue3D and SmartCue3D
 * objects. Unpool takes no arguments, so each Play method carries its request in shared static
 * fields set just before the call. Option callbacks feed volumes, audio quality and the kill-sound
 * choice, and Unload stops everything between sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Managers;
using CydeTia.GUI;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Util.SmartParams;

using System.Threading;

namespace CydeTia.Audio
{
    public static class AudioManager
    {
        /// <summary>
        /// Song names. Every one of them has an entry in MusicTimeStamps, and the difficulty lists
        /// below use only a subset, so a song added here should get a MusicTimeStamps entry as
        /// well.
        /// </summary>
        public const string M_OriginsUnknown = "originsUnknown",
            M_DistantOrbit = "distantOrbit",
            M_Extinguisher = "extinguisher",
            M_FlightOfTheSages = "flightOfTheSages",
            M_Oort = "oort",
            M_OuterRings = "outerRings",
            M_RingRunner = "ringRunner",
            M_Solipso = "solipso",
            M_StarEater = "stareater",
            M_SubRostrum = "subrostrum",
            M_Crunch = "theCrunch",
            M_Win = "winFanfare",
            M_SaturnWheel = "saturnWheel",
            M_Talon = "talon",
            M_NightOrDay = "nightOrDay",
            M_Hangar = "hangarWithAView",
            M_TippyToe = "tippyToe",
            M_AnchorSpace = "anchorSpace",
            M_Unexplored = "unexplored",
            M_SpaceCity = "spaceCity",
            M_Valkaros = "valk",
            M_Promise = "promise",
            M_Skwell = "skwell";
        /// <summary>
        /// Base song lists per difficulty. The combined lists below stay null until Initialize
        /// concatenates them in order; with the shown contents PList_All holds 7 + 3 + 4 + 1 = 15
        /// names, Normal first and Boss last.
        /// </summary>
        public static string[] PList_Normal = new string[] { M_OriginsUnknown, M_Oort, M_Crunch, M_NightOrDay, M_Unexplored, M_DistantOrbit, M_SaturnWheel };
        public static string[] PList_Difficult = new string[] { M_OuterRings, M_TippyToe, M_RingRunner};
        public static string[] PList_Hard = new string[] { M_Solipso, M_Talon, M_StarEater, M_SpaceCity };
        public static string[] PList_Boss = new string[] { M_Extinguisher };
        public static string[] PList_NormalAndDifficult;
        public static string[] PList_DifficultAndHard;
        public static string[] PList_HardAndBoss;
        public static string[] PList_All;
        public const string AUDIO_QUALITY = "Audio Quality";
            public const string Q_Low = "Low", Q_Medium = "Medium", Q_High = "High", Q_VeryHigh = "Very High";
        public const string KillSoundVolume = "Kill Sound Volume";
        public const string MusicVolumeOnKillSound = "Music Volume On Kill Sound";
        public const string AnnouncerVolume = "Announcer Volume";
        /// <summary>
        /// One float per song constant, 23 entries for the 23 names above. A duplicate key here
        /// would make the collection initializer throw when the class is first used.
        /// </summary>
        public readonly static Dictionary<string, float> MusicTimeStamps = new Dictionary<string, float>()
        {
            {M_OriginsUnknown, 34.551f},
            {M_DistantOrbit, 80.573f},
            {M_Extinguisher, 56.005f},
            {M_FlightOfTheSages, 0f},
            {M_Oort, 0f},
            {M_OuterRings, 57.584f},
            {M_RingRunner, 102.455f},
            {M_Solipso, 159.988f},
            {M_StarEater, 177.993f},
            {M_SubRostrum, 112.077f},
            {M_Crunch, 0f},
            {M_Win, 0f},
            {M_SaturnWheel, 192.182f},
            {M_Talon, 72f},
            {M_NightOrDay, 31.194f},
            {M_Hangar, 0f},
            {M_TippyToe, 134.38f },
            {M_AnchorSpace, 0f},
            {M_Unexplored, 98f },
            {M_SpaceCity, 36.85f },
            {M_Valkaros, 3f },
            {M_Promise, 40f },
            {M_Skwell, 0f }
        };
        /// <summary>
        /// Defaults used until QualityChange applies a preset: the cull distance before each call's
        /// multiplier, and the period in seconds between full 3D updates, compared against
        /// accumulated elapsed game time in UpdateCue3Ds and UpdateSmartCues.
        /// </summary>
        private static float SoundCullDistance = 1000f,
            Sound3DUpdateInterval = 0.05f;
        public const float MusicInBGVolumeMultiplier = 0.3333f;
        /// <summary>
        /// The two interval accumulators are reset in Initialize and Unload to offsets that put the
        /// two 3D passes on different frames.
        /// </summary>
        public static float SetVariableInterval = 0.125f,
            SetVariableDelta = 0.01f,
            SmartCueUpdateInterval,
            Cue3DUpdateInterval;
        /// <summary>
        /// Capacities passed to the two cue pools in Initialize.
        /// </summary>
        public const int MaxSmartCue3Ds = 300;
        public const int MaxCue3Ds = 300;
        private static PooledLinkedListTS<SmartCue3D> SmartCuePool;
        private static PooledLinkedListTS<Cue3D> Cue3DPool;

        /// <summary>
        /// Set and cleared only by PauseCues and ResumeCues, so each pause or resume triggered by
        /// the time multiplier runs once.
        /// </summary>
        public static bool CuesPaused = false;
        private static int[] ThreadAffinity = new int[] { 5 };
        public static string SongControlKey = "song";
        public static IAnimated ListenerTarget = null;
        public static AudioListener Listener = null;
        public static AudioEmitter SetEmitter = null, UpdateEmitter = null;
        public const string KILLSOUND_DEF = "Default";
        public const string KILLSOUND_NONE = "None";
        /// <summary>
        /// Keyed cues advanced on the calling thread in Update. Keys to drop are collected in the
        /// list during the walk and removed afterwards, because a Dictionary cannot be changed
        /// while its Keys are being enumerated.
        /// </summary>
        private static Dictionary<string, ControlCue> ControlCues;
        private static List<string> ControlCuesToRemove;
        public static SmartMusic ActiveSong = null;
        /// <summary>
        /// Handshake between Update and the background thread. The done event starts signaled, so
        /// the first Update passes straight through, while the ready event starts unsignaled, so
        /// the thread idles until that first Update. Both are auto-reset, so each Set releases one
        /// wait.
        /// </summary>
        private static EventWaitHandle _DoneHandle = new AutoResetEvent(true);
        private static EventWaitHandle _ReadyHandle = new AutoResetEvent(false);
        private static Thread UpdateThread;
        private static bool IsDisposed = false;
        #region Sound Banks

        /// <summary>
        /// Stays null if the engine file cannot be loaded; the null checks in
        /// UpdateCategoryVolumesAndGlobalVars, UpdateAudioEngine and SetGlobalVariable let the game
        /// run without it.
        /// </summary>
        public static AudioEngine _AudioEngine = null;
        /// <summary>
        /// Streaming and in-memory wave banks that the sound banks below draw their waves from.
        /// </summary>
        private static WaveBank _WB_Ability,
                                _WB_Ambient,
                                _WB_Explosion,
                                _WB_Music,
                                _WB_Shot,
                                _WB_UI,
                                _WB_Rostrum,
                                _WB_Loop,
                                _WB_Engine,
                                _WB_Dialogue,
                                _WB_KillStreaks;
        /// <summary>
        /// One sound bank per SBType, keyed with SBTypeEqualityComparer; entries after a failing
        /// load are absent.
        /// </summary>
        public static Dictionary<SBType, SoundBank> SoundBanks;

        #endregion

        #region Audio Manager

        private static MediaLibrary _Library;
        /// <summary>
        /// _KillSoundPlaylist is non-null only while a user playlist is selected as the kill sound;
        /// the volume, pause, resume and unload code all test it.
        /// </summary>
        private static Playlist _MusicPlaylist, _KillSoundPlaylist;
        private static bool _FoundMusicPlaylist = false,
            _FoundKillSoundPlaylist = false;
        private static string _KillSoundState = KILLSOUND_DEF;
        public static SmartParam ReverbMix;
        public static float SpeedOfSound, SpeedOfSoundReciprocal;

        private static AudioCategory _MasterCategory,
                                        _MusicCategory,
                                        _DialogueCategory,
                                        _SoundEffectCategory,
                                        _StealthCategory,
                                        _UICategory,
                                        _KillStreaksCategory;

        /// <summary>
        /// Volume params pushed to the matching XACT categories on the background thread whenever
        /// their value changes; option changes set their Default through HandleOptionChanges.
        /// </summary>
        public static SmartParam MasterVolume,
            MusicVolume,
            DialogueVolume,
            SoundEffectVolume,
            StealthVolume,
            UIVolume,
            KillStreaksVolume;
        /// <summary>
        /// Request slots: each Play method fills them and then unpools. Owner is written only by
        /// PlaySmartSound3D and keeps its last value across plain 3D requests.
        /// </summary>
        public static Vector3 Position;
        public static SBType Bank;
        public static string CueName;
        public static float Distance;
        public static bool Apply3D;
        public static IAnimated Owner;

        /// <summary>
        /// Four presets keyed by the Q_ strings, built in Initialize and read by QualityChange.
        /// </summary>
        private static Dictionary<string, AudioQualityData> QualityData;

        public static void Initialize(Game game)
        {
            // Concatenation keeps order, so PList_DifficultAndHard is the three Difficult songs
            // followed by the four Hard ones.
            PList_NormalAndDifficult = PList_Normal.Concat(PList_Difficult).ToArray();
            PList_DifficultAndHard = PList_Difficult.Concat(PList_Hard).ToArray();
            PList_HardAndBoss = PList_Hard.Concat(PList_Boss).ToArray();
            PList_All = PList_NormalAndDifficult.Concat(PList_HardAndBoss).ToArray();
            QualityData = new Dictionary<string, AudioQualityData>();
            QualityData.Add(Q_Low,new AudioQualityData(700f,15,6,0.05f));
            QualityData.Add(Q_Medium,new AudioQualityData(1000f,20,8,0.01f));
            QualityData.Add(Q_High,new AudioQualityData(1500f,30,20,0.001f));
            QualityData.Add(Q_VeryHigh,new AudioQualityData(2000f,60,60,0.0001f));
            SmartCueUpdateInterval = 0f;
            // Starts the Cue3D accumulator half a period ahead of the smart-cue one. With the 0.05
            // s default and 10 ms frames, Cue3Ds reach the period on frame 3 (0.055) and every
            // fifth frame after, while smart cues reach it on frame 5 (0.05), so the two full
            // updates never share a frame.
            Cue3DUpdateInterval = Sound3DUpdateInterval * 0.5f;
            // Each pool gets its cap, a factory for new cues and the cue type's static Initialize,
            // CheckValid, OnValid and Clean callbacks.
            SmartCuePool = new PooledLinkedListTS<SmartCue3D>(MaxSmartCue3Ds,
                ()=>{ return new SmartCue3D(); }, true,
                SmartCue3D.Initialize, SmartCue3D.CheckValid, SmartCue3D.OnValid, SmartCue3D.Clean);
            Cue3DPool = new PooledLinkedListTS<Cue3D>(MaxCue3Ds,
                () => { return new Cue3D(); }, true,
                Cue3D.Initialize, Cue3D.CheckValid, Cue3D.OnValid, Cue3D.Clean);
            ControlCues = new Dictionary<string, ControlCue>();
            ControlCuesToRemove = new List<string>();
            // Orientation is fixed here; UpdateListener later changes only position and velocity.
            Listener = new AudioListener();
            Listener.Forward = Vector3.Forward;
            Listener.Up = Vector3.Up;
            SetEmitter = new AudioEmitter();
            UpdateEmitter = new AudioEmitter();
            ReverbMix = new SmartParam(0.1f, 0, 1f);
            MasterVolume = new SmartParam(1f, 0, 1f);
            MusicVolume = new SmartParam(1f, 0, 1f);
            DialogueVolume = new SmartParam(1f, 0, 1f);
            SoundEffectVolume = new SmartParam(1f, 0, 1f);
            StealthVolume = new SmartParam(1f, 0, 1f);
            UIVolume = new SmartParam(1f, 0, 1f);
            KillStreaksVolume = new SmartParam(1f, 0, 1f);
            string audioContentPath = "Content\\Audio\\";
            // Any exception while loading the engine, banks or categories is swallowed, so a
            // partial load leaves later fields unset; the MediaLibrary, update thread and option
            // callbacks below are created either way.
            try
            {
                _AudioEngine = new AudioEngine(audioContentPath+"RingRunnerAudio.xgs");
                _WB_Ability = new WaveBank(_AudioEngine, audioContentPath+"WB_Ability.xwb");
                _WB_Ambient = new WaveBank(_AudioEngine, audioContentPath+"WB_Ambient.xwb");
                _WB_Explosion = new WaveBank(_AudioEngine, audioContentPath+"WB_Explosion.xwb");
                // Music and kill-streak banks use XNA's streaming WaveBank constructor, with
                // offset 0 and packet sizes 32 and 16, instead of being loaded fully into memory.
                _WB_Music = new WaveBank(_AudioEngine, audioContentPath+"WB_Music.xwb", 0, (short)32);
                _WB_Shot = new WaveBank(_AudioEngine, audioContentPath+"WB_Shot.xwb");
                _WB_UI = new WaveBank(_AudioEngine, audioContentPath+"WB_UI.xwb");
                _WB_Rostrum = new WaveBank(_AudioEngine, audioContentPath+"WB_SubRostrum.xwb");
                _WB_Loop = new WaveBank(_AudioEngine, audioContentPath+"WB_Loop.xwb");
                _WB_Engine = new WaveBank(_AudioEngine, audioContentPath+"WB_Engine.xwb");
                _WB_Dialogue = new WaveBank(_AudioEngine, audioContentPath+"WB_Dialogue.xwb");
                _WB_KillStreaks = new WaveBank(_AudioEngine, audioContentPath+"WB_KillStreaks.xwb",0,(short)16);

                SoundBanks = new Dictionary<SBType, SoundBank>(SBTypeEqualityComparer.Default);
                SoundBanks.Add(SBType.Ability, new SoundBank(_AudioEngine, audioContentPath + "SB_Ability.xsb"));
                SoundBanks.Add(SBType.Ambient, new SoundBank(_AudioEngine, audioContentPath + "SB_Ambient.xsb"));
                SoundBanks.Add(SBType.Explosion, new SoundBank(_AudioEngine, audioContentPath + "SB_Explosion.xsb"));
                SoundBanks.Add(SBType.Music, new SoundBank(_AudioEngine, audioContentPath + "SB_Music.xsb"));
                SoundBanks.Add(SBType.Shot, new SoundBank(_AudioEngine, audioContentPath + "SB_Shot.xsb"));
                SoundBanks.Add(SBType.UI, new SoundBank(_AudioEngine, audioContentPath + "SB_UI.xsb"));
                SoundBanks.Add(SBType.Rostrum, new SoundBank(_AudioEngine, audioContentPath + "SB_SubRostrum.xsb"));
                SoundBanks.Add(SBType.Loop, new SoundBank(_AudioEngine, audioContentPath + "SB_Loop.xsb"));
                SoundBanks.Add(SBType.Engine, new SoundBank(_AudioEngine, audioContentPath + "SB_Engine.xsb"));
                SoundBanks.Add(SBType.Dialogue, new SoundBank(_AudioEngine, audioContentPath + "SB_Dialogue.xsb"));
                SoundBanks.Add(SBType.KillStreaks, new SoundBank(_AudioEngine, audioContentPath + "SB_KillStreaks.xsb"));
                
                // TimeMultiplier starts at normal speed; the background pass mirrors the game's
                // time multiplier into it, and Unload restores 1.
                _AudioEngine.SetGlobalVariable("TimeMultiplier", 1f);
                // The speed of sound comes from the engine project's own global variable, and its
                // reciprocal is cached for callers; the same value is written back below.
                SpeedOfSound = _AudioEngine.GetGlobalVariable("SpeedOfSound");
                SpeedOfSoundReciprocal = 1f / SpeedOfSound;

                _MasterCategory = _AudioEngine.GetCategory("Global");
                _MusicCategory = _AudioEngine.GetCategory("Music");
                _DialogueCategory = _AudioEngine.GetCategory("Dialogue");
                _SoundEffectCategory = _AudioEngine.GetCategory("SoundEffect");
                _StealthCategory = _AudioEngine.GetCategory("Stealth");
                _UICategory = _AudioEngine.GetCategory("UI");
                _KillStreaksCategory = _AudioEngine.GetCategory("KillStreaks");

                _AudioEngine.SetGlobalVariable("ReverbMix", (float)ReverbMix);
                _AudioEngine.SetGlobalVariable("SpeedOfSound", SpeedOfSound);
                
                _AudioEngine.Update();
            }
            catch (Exception)
            {
            }
                
			_Library = new MediaLibrary();
            // IsBackground lets the process exit even while the thread is blocked on the ready
            // event.
            ThreadStart start = new ThreadStart(ThreadedUpdate);
            UpdateThread = new Thread(start);
            UpdateThread.Name = "AudioManager";
            UpdateThread.IsBackground = true;
            UpdateThread.Start();
			// Callbacks are registered last, after the params and dictionaries they write to
			// exist.
			HandleOptionChanges(game);
        }

        /// <summary>
        /// Option values for the kill-sound setting: the two fixed entries first, then each media
        /// playlist that has songs and whose first word is neither "Music" nor "All". Only the
        /// first word is tested, so "Music Mix" is skipped while "Allstars" is kept. Names pass
        /// through RemoveInvalidGlyphs, the same form KillSoundChange compares against.
        /// </summary>
        public static string[] GetKillSoundPossibilities()
        {
            List<string> l = new List<string>(2);
            l.Add(KILLSOUND_DEF);
            l.Add(KILLSOUND_NONE);
            for (int i = 0; i < _Library.Playlists.Count; i++)
            {
                string name = _Library.Playlists[i].Name.Split(' ').First();
                if (name == "Music" || name == "All" || _Library.Playlists[i].Songs.Count == 0) continue;
                l.Add(UIManager.RemoveInvalidGlyphs(_Library.Playlists[i].Name));
            }
            return l.ToArray();
        }

        /// <summary>
        /// Option callback for the kill-sound setting; PlayKillSound reads the stored state. For a
        /// playlist name it prepares MediaPlayer (sound-effect times master volume, no shuffle, no
        /// repeat) and keeps the first playlist whose cleaned name matches. For Default or None it
        /// drops the playlist and stops MediaPlayer.
        /// </summary>
        public static void KillSoundChange(string s)
        {
            _KillSoundState = s;
            if (s != KILLSOUND_NONE && s != KILLSOUND_DEF)
            {
                MediaPlayer.Volume = (float)SoundEffectVolume * (float)MasterVolume;
                MediaPlayer.IsShuffled = false;
                MediaPlayer.IsRepeating = false;
                for (int i = 0; i < _Library.Playlists.Count; i++)
                {
                    if (s == UIManager.RemoveInvalidGlyphs(_Library.Playlists[i].Name))
                    {
                        _KillSoundPlaylist = _Library.Playlists[i];
                        return;
                    }
                }
                return;
            }
            _KillSoundPlaylist = null;
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Non-positional cue: the float.MaxValue multiplier overflows 1000 × MaxValue to positive
        /// infinity as the distance, and apply3D is false.
        /// </summary>
        public static Cue3D PlaySound(SBType type, string cueName)
        {
            return PlaySound3D(type,cueName,Vector3.Zero,float.MaxValue,false);
        }

        /// <summary>
        /// Every positional overload ends here. The distance is the current preset's cull distance
        /// times the multiplier, e.g. 1000 × 2 = 2000 with the default distance.
        /// </summary>
        public static Cue3D PlaySound3D(SBType type, string cueName, Vector3 position, float distanceMultiplier = 1f, bool apply3D = true)
        {
            Position = position;
            Bank = type;
            CueName = cueName;
            Distance = SoundCullDistance * distanceMultiplier;
            Apply3D = apply3D;
            Cue3D emitter = Cue3DPool.Unpool().Value;
            return emitter;
        }

        /// <summary>
        /// Same slot-filling as PlaySound3D, but the position is read from owner at request time
        /// and Owner is set before unpooling from the smart-cue pool; owner must not be null, since
        /// GetPosition is called on it.
        /// </summary>
        public static SmartCue3D PlaySmartSound3D(SBType type, string cueName, IAnimated owner, float distanceMultiplier = 1f)
        {
            Position = owner.GetPosition();
            Bank = type;
            CueName = cueName;
            Distance = SoundCullDistance * distanceMultiplier;
            Apply3D = true;
            Owner = owner;
            SmartCue3D emitter = SmartCuePool.Unpool().Value;
            return emitter;
        }

        /// <summary>
        /// The ref overload only forwards the value; the position is not written back.
        /// </summary>
        public static Cue3D PlaySound3D(SBType type, string cueName, ref Vector3 position, float distanceMultiplier = 1f)
        {
            return PlaySound3D(type,cueName,position,distanceMultiplier);
        }
        /// <summary>
        /// 2D game positions map onto the XZ plane: X stays X, Y becomes Z, and height is 0.
        /// </summary>
        public static Cue3D PlaySound3D(SBType type, string cueName, ref Vector2 position, float distanceMultiplier = 1f)
            {return PlaySound3D(type,cueName,new Vector3(position.X,0,position.Y),distanceMultiplier);}
        public static Cue3D PlaySound3D(SBType type, string cueName, Vector2 position, float distanceMultiplier = 1f)
            {return PlaySound3D(type,cueName,new Vector3(position.X,0,position.Y),distanceMultiplier);}

        /// <summary>
        /// Plays from the point on the segment closest to the listener target, which must be set.
        /// The listener's offset is projected on the unit direction and clamped to the segment:
        /// start (0,0), end (10,0), listener (4,3) gives 4 and an emitter at (4,0,0), while a
        /// listener at (-5,2) clamps to 0, the start point. Epsilon keeps the division finite when
        /// start equals end; SetEmitter serves only as scratch here.
        /// </summary>
        public static Cue3D PlaySoundOnRay(SBType type, string cueName, Vector2 startPosition, Vector2 endPosition, float distanceMultiplier = 1f)
        {
            Vector2 listenerPos = ListenerTarget.GetPosition2D() - startPosition;
            Vector2 diff = endPosition - startPosition;
            float length = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y) + MathUtil.Epsilon;
            diff /= length;
            float dotProduct = MathHelper.Clamp(listenerPos.X * diff.X + listenerPos.Y * diff.Y,0,length);
            SetEmitter.Position = new Vector3(startPosition.X + diff.X * dotProduct,0,startPosition.Y + diff.Y*dotProduct);
            return PlaySound3D(type,cueName,SetEmitter.Position,distanceMultiplier);
        }

        /// <summary>
        /// End point is position plus direction × length; direction is not normalized here, so its
        /// magnitude scales the segment.
        /// </summary>
        public static Cue3D PlaySoundOnRayDirection(SBType type, string cueName, Vector2 position, Vector2 direction, float length, float distanceMultiplier = 1f)
        {
            Vector2 endPos = new Vector2();
            endPos.X = position.X + direction.X * length;
            endPos.Y = position.Y + direction.Y * length;
            return PlaySoundOnRay(type,cueName,position,endPos,distanceMultiplier);
        }

        /// <summary>
        /// Default plays the UI cue at the configured kill-sound volume. For a playlist, a song
        /// index is drawn in [0, Count) and played only when MediaPlayer is stopped, so a new song
        /// starts only from that state; music is then ducked by an eased multiplier toward the
        /// "Music Volume On Kill Sound" option, with a condition reporting whether MediaPlayer is
        /// not stopped. None, or a playlist with no songs, plays nothing.
        /// </summary>
        public static void PlayKillSound()
        {
            if (_KillSoundState == KILLSOUND_DEF)
            {
                PlaySound(SBType.UI, "killSound").SetPowerRatio(OptionsManager.Numbers[OptionsManager.AUDIO][KillSoundVolume]);
            }
            else if (_KillSoundPlaylist != null && _KillSoundPlaylist.Songs.Count > 0)
            {
                int r = ClientManager.Rand.Next(0, _KillSoundPlaylist.Songs.Count);
                if (MediaPlayer.State == MediaState.Stopped)
                {
                    MediaPlayer.Play(_KillSoundPlaylist.Songs[r]);
                    MusicVolume.AddMultiplier(new PD_Ease(1f, OptionsManager.Numbers[OptionsManager.AUDIO][MusicVolumeOnKillSound],
                        0.25f, 0, 0.5f, null, () => { return MediaPlayer.State != MediaState.Stopped; }, true, 0.0075f));
                }
            }
        }

        /// <summary>
        /// The dialogue check runs when the delay elapses, not now, so the sound is dropped if both
        /// the dialogue and the comment have closed by then.
        /// </summary>
        public static void PlayChatSound(string cue, float delay = 0, SBType bank = SBType.UI)
        {
            ClientManager.DelayedFunctions.Add(new DFunction(delay,()=> { if (UIManager.ActiveDialogue != null || UIManager.ActiveComment != null) { PlaySound(bank, cue); } }, false, null));
        }

        /// <summary>
        /// Called once per frame on the game thread. It blocks until the previous background pass
        /// has set the done event, advances control cues while the background thread is idle, then
        /// releases the next pass, which runs alongside the rest of the frame.
        /// </summary>
        public static void Update()
        {
            _DoneHandle.WaitOne();
            UpdateControlCues();
            _ReadyHandle.Set();
        }

        /// <summary>
        /// One pass per ready signal. IsDisposed is checked only after a pass, so after Dispose the
        /// thread still waits for one more Update before leaving the loop.
        /// </summary>
        private static void ThreadedUpdate()
        {
            do
            {
                _ReadyHandle.WaitOne();
                UpdateCategoryVolumesAndGlobalVars();
                UpdateListener();
                UpdateCue3Ds();
                UpdateSmartCues();
                _DoneHandle.Set();
            }while(!IsDisposed);
        }

        /// <summary>
        /// Runs on the background thread, and calls the engine only for params whose ValueChanged
        /// flag is set. Cues are paused when the time multiplier becomes exactly 0 and resumed once
        /// it is back at or above the param's Min.
        /// </summary>
        private static void UpdateCategoryVolumesAndGlobalVars()
        {
            if (_AudioEngine == null) return;
            if (ClientManager.GameTimeMultiplier.ValueChanged)
            {
                _AudioEngine.SetGlobalVariable("TimeMultiplier", (float)ClientManager.GameTimeMultiplier);
                if (!CuesPaused && (float)ClientManager.GameTimeMultiplier == 0)
                    PauseCues();
                else if (CuesPaused && (float)ClientManager.GameTimeMultiplier >= ClientManager.GameTimeMultiplier.Min)
                    ResumeCues();
            }
            if (ReverbMix.ValueChanged) _AudioEngine.SetGlobalVariable("ReverbMix", (float)ReverbMix);
            if (MasterVolume.ValueChanged) _MasterCategory.SetVolume((float)MasterVolume);
            if (MusicVolume.ValueChanged) _MusicCategory.SetVolume((float)MusicVolume);
            if (DialogueVolume.ValueChanged) _DialogueCategory.SetVolume((float)DialogueVolume);
            if (SoundEffectVolume.ValueChanged) _SoundEffectCategory.SetVolume((float)SoundEffectVolume);
            // While a kill-sound playlist is selected, MediaPlayer volume follows sound-effect
            // times master volume times the kill-sound option.
            if (_KillSoundPlaylist != null)
                if (SoundEffectVolume.ValueChanged || MasterVolume.ValueChanged)
                    MediaPlayer.Volume = (float)SoundEffectVolume * (float)MasterVolume * OptionsManager.Numbers[OptionsManager.AUDIO][KillSoundVolume];
            if (StealthVolume.ValueChanged) _StealthCategory.SetVolume((float)StealthVolume);
            if (UIVolume.ValueChanged) _UICategory.SetVolume((float)UIVolume);
            if (KillStreaksVolume.ValueChanged) _KillStreaksCategory.SetVolume((float)KillStreaksVolume);
        }

        /// <summary>
        /// The listener follows the target's position and velocity; with no target it sits still at
        /// the origin.
        /// </summary>
        private static void UpdateListener()
        {
            if (ListenerTarget != null)
            {
                Listener.Position = ListenerTarget.GetPosition();
                Listener.Velocity = ListenerTarget.GetVelocity();
            }
            else
            {
                Listener.Position = Vector3.Zero;
                Listener.Velocity = Vector3.Zero;
            }
        }

        /// <summary>
        /// Accumulates elapsed game time and flags a full update once per period, carrying the
        /// remainder: with a 0.05 s period and 10 ms frames, 0.055 fires and leaves 0.005. Next is
        /// read before each cue's Update, because a true result removes that node from the pool.
        /// </summary>
        private static void UpdateCue3Ds()
        {
            Cue3DUpdateInterval += ClientManager.ElapsedGameTimeSeconds;
            bool update = false;
            if (Cue3DUpdateInterval >= Sound3DUpdateInterval)
            {
                update = true;
                Cue3DUpdateInterval -= Sound3DUpdateInterval;
            }
            Cue3DPool.DoPendingActiveLogic();
			LinkedListNode<Cue3D> it = Cue3DPool.LinkedList.First, ni;
			while (it != null)
			{
                ni = it.Next;
				if (it.Value.Update(Listener, update))
				{
					Cue3DPool.Remove(it);
				}
				it = ni;
			}
        }

        /// <summary>
        /// Same scheme as UpdateCue3Ds, with its accumulator starting half a period behind.
        /// </summary>
        private static void UpdateSmartCues()
        {
            SmartCueUpdateInterval += ClientManager.ElapsedGameTimeSeconds;
            bool update = false;
            if (SmartCueUpdateInterval >= Sound3DUpdateInterval)
            {
                update = true;
                SmartCueUpdateInterval -= Sound3DUpdateInterval;
            }
            SmartCuePool.DoPendingActiveLogic();
            LinkedListNode<SmartCue3D> it = SmartCuePool.LinkedList.First, ni;
            while (it != null)
            {
                ni = it.Next;
                if (it.Value.Update(Listener, update))
                {
                    SmartCuePool.Remove(it);
                }
                it = ni;
            }
        }

        /// <summary>
        /// Keys whose cue returns true from Update are removed after the walk; the list is consumed
        /// from its end, so RemoveAt never shifts the items still to be read.
        /// </summary>
        private static void UpdateControlCues()
        {
            foreach(string key in ControlCues.Keys) if(ControlCues[key].Update())
                ControlCuesToRemove.Add(key);
            for(int i=ControlCuesToRemove.Count-1;i>=0;i--)
            {
                ControlCues.Remove(ControlCuesToRemove[i]);
                ControlCuesToRemove.RemoveAt(i);
            }
        }

        /// <summary>
        /// Engine pump, separate from Update; it does nothing while the engine is null.
        /// </summary>
        public static void UpdateAudioEngine()
        {
            if(_AudioEngine!=null)
                _AudioEngine.Update();
        }

        public static bool FoundMusicPlaylist { get { return _FoundMusicPlaylist; } }
        public static bool FoundKillSoundPlaylist { get { return _FoundKillSoundPlaylist; } }

        /// <summary>
        /// Pauses each playing cue outside the UI, Dialogue and Music banks, which keep sounding
        /// while game time is stopped, and pauses MediaPlayer when a kill-sound song is playing.
        /// </summary>
        private static void PauseCues()
        {
            CuesPaused = true;
            SmartCue3D ssc;
            LinkedListNode<SmartCue3D> nss = SmartCuePool.LinkedList.First;
            while (nss != null)
            {
                ssc = nss.Value;
                if (ssc.Cue != null && ssc.Bank != SBType.UI && ssc.Bank != SBType.Dialogue && ssc.Bank != SBType.Music && ssc.Cue.IsPlaying)
                    ssc.Cue.Pause();
                nss = nss.Next;
            }

            Cue3D sc;
            LinkedListNode<Cue3D> ns = Cue3DPool.LinkedList.First;
            while (ns != null)
            {
                sc = ns.Value;
                if (sc.Bank != SBType.UI && sc.Bank != SBType.Dialogue && sc.Bank != SBType.Music && sc.Cue.IsPlaying)
                    sc.Cue.Pause();
                ns = ns.Next;
            }
            if(_KillSoundPlaylist!=null && MediaPlayer.State==MediaState.Playing)
                MediaPlayer.Pause();
        }

        /// <summary>
        /// Mirror of PauseCues: resumes only paused cues from the same banks, and MediaPlayer only
        /// when it is paused.
        /// </summary>
        private static void ResumeCues()
        {
            CuesPaused = false;
            SmartCue3D ssc;
            LinkedListNode<SmartCue3D> nss = SmartCuePool.LinkedList.First;
            while (nss != null)
            {
                ssc = nss.Value;
                if (ssc.Cue != null && ssc.Bank != SBType.UI && ssc.Bank != SBType.Dialogue && ssc.Bank != SBType.Music && ssc.Cue.IsPaused)
                    ssc.Cue.Resume();
                nss = nss.Next;
            }

            Cue3D sc;
            LinkedListNode<Cue3D> ns = Cue3DPool.LinkedList.First;
            while (ns != null)
            {
                sc = ns.Value;
                if (sc.Bank != SBType.UI && sc.Bank != SBType.Dialogue && sc.Bank != SBType.Music && sc.Cue.IsPaused)
                    sc.Cue.Resume();
                ns = ns.Next;
            }
            if(_KillSoundPlaylist!=null && MediaPlayer.State==MediaState.Paused)
                MediaPlayer.Resume();
        }

        /// <summary>
        /// Pass-through that is skipped when the engine is null.
        /// </summary>
        public static void SetGlobalVariable(string name, float value)
        {
            if(_AudioEngine!=null)
                _AudioEngine.SetGlobalVariable(name, value);
        }

        /// <summary>
        /// Registers option callbacks keyed by setting name. Volume options set each param's
        /// Default, and the announcer option drives KillStreaksVolume; audio quality and kill
        /// sounds go to QualityChange and KillSoundChange. The window's Deactivated event is hooked
        /// for muting on focus loss.
        /// </summary>
        private static void HandleOptionChanges(Game game)
        {
            OptionsManager.NumberChanges[OptionsManager.AUDIO]["Master Volume"] = (v) => MasterVolume.Default = v;
            OptionsManager.NumberChanges[OptionsManager.AUDIO]["Music Volume"] = (v) => MusicVolume.Default = v;
            OptionsManager.NumberChanges[OptionsManager.AUDIO]["Sound Effect Volume"] = (v) => SoundEffectVolume.Default = v;
            OptionsManager.NumberChanges[OptionsManager.AUDIO]["UI Volume"] = (v) => UIVolume.Default = v;
            OptionsManager.NumberChanges[OptionsManager.AUDIO]["Dialogue Volume"] = (v) => DialogueVolume.Default = v;
            OptionsManager.NumberChanges[OptionsManager.AUDIO][AnnouncerVolume] = (v) => KillStreaksVolume.Default = v;
            OptionsManager.StringChanges[OptionsManager.AUDIO][AUDIO_QUALITY] = QualityChange;
            OptionsManager.StringChanges[OptionsManager.AUDIO]["Kill Sounds"] = KillSoundChange;
            game.Deactivated += Game_Deactivated;
        }

        /// <summary>
        /// When "Mute On Losing Focus" equals CT_Normal, master volume gets a lerp multiplier from
        /// 1 to 0 with a condition that reports true while the game window is inactive; each
        /// deactivation adds a new multiplier.
        /// </summary>
        static void Game_Deactivated(object sender, EventArgs e)
        {
            if (ClientManager.Game != null)
                if (OptionsManager.Strings[OptionsManager.AUDIO]["Mute On Losing Focus"] == OptionsManager.CT_Normal)
                    MasterVolume.AddMultiplier(new PD_Lerp(1f, 0f, 1f, 0, 1f, null, () => { return !ClientManager.Game.IsActive; }, false));
        }

        /// <summary>
        /// q must be one of the four Q_ keys, since the dictionary indexer throws
        /// KeyNotFoundException otherwise. The new update period takes effect at the next
        /// accumulator check.
        /// </summary>
        private static void QualityChange(string q)
        {
            SoundCullDistance = QualityData[q].CullDistance;
            Sound3DUpdateInterval = QualityData[q].UpdateInterval3D;
            SetVariableInterval = QualityData[q].SetVariableInterval;
            SetVariableDelta = QualityData[q].SetVariableDelta;
        }

        /// <summary>
        /// Entries stay in the dictionary after Stop; they leave only when their Update returns
        /// true in UpdateControlCues.
        /// </summary>
        public static void StopAllControlCues()
        {
            foreach (string key in ControlCues.Keys) ControlCues[key].Stop();
        }
        public static void ResetControlCue(string key)
        {
            if (ControlCues.ContainsKey(key)) ControlCues[key].Reset();
        }
        public static void StopControlCue(string key)
        {
            if (ControlCues.ContainsKey(key)) ControlCues[key].Stop();
        }
        /// <summary>
        /// Add throws ArgumentException for a key that is already present; PlaySong assigns through
        /// the indexer instead.
        /// </summary>
        public static void AddControlCue(string key, ControlCue cCue)
        {
            ControlCues.Add(key, cCue);
        }
        /// <summary>
        /// Adjust adds a delta to the cue's PowerRatio and Multiply adds a multiplier; both ignore
        /// unknown keys.
        /// </summary>
        public static void AdjustControlCue(string key, ParamDelta delta)
        {
            if (ControlCues.ContainsKey(key)) ControlCues[key].PowerRatio.AddDelta(delta);
        }
        public static void MultiplyControlCue(string key, ParamDelta delta)
        {
            if (ControlCues.ContainsKey(key)) ControlCues[key].PowerRatio.AddMultiplier(delta);
        }
        public static bool ControlCueExists(string key) { return ControlCues.ContainsKey(key); }

        /// <summary>
        /// One song at a time: the previous ActiveSong is stopped and the new one takes
        /// SongControlKey, so UpdateControlCues advances it. Each song gets its own fresh
        /// SmartParam.
        /// </summary>
        public static SmartMusic PlaySong(string songName)
        {
            if(ActiveSong!=null)
                ActiveSong.Stop();
            ActiveSong = new SmartMusic(songName, new SmartParam(1f, 0, 1f));
            if (ControlCues.ContainsKey(SongControlKey))
                ControlCues[SongControlKey] = ActiveSong;
            else
                ControlCues.Add(SongControlKey, ActiveSong);
            return ActiveSong;
        }

        /// <summary>
        /// Compares names only: true for the last song started by PlaySong until StopMusic or
        /// Unload clears it, whatever its playback state.
        /// </summary>
        public static bool IsSongPlaying(string songName)
        {
            if (ActiveSong == null)
                return false;
            return ActiveSong.CueName == songName;
        }

        /// <summary>
        /// Stops the cue under the song key, which stays registered until its Update reports true,
        /// and clears ActiveSong.
        /// </summary>
        public static void StopMusic()
        {
            AudioManager.StopControlCue(AudioManager.SongControlKey);
            ActiveSong = null;
        }

        /// <summary>
        /// Only raises the flag; the thread leaves its loop after its next full pass, and this
        /// method does not wait for it.
        /// </summary>
        public static void Dispose()
        {
            IsDisposed = true;
        }

        public static void WaitForThreadToFinish()
        {
            // Waits until any pass in progress has finished. The done handle is then set again so
            // the next Update does not block.
            _DoneHandle.WaitOne();
            _DoneHandle.Set();
        }

        /// <summary>
        /// Resets both accumulators to their starting stagger and waits for any running background
        /// pass. It then stops each smart cue and removes it from its pool, stops each Cue3D in
        /// place, and clears control cues. TimeMultiplier returns to 1, a kill-sound song is
        /// stopped, and ActiveSong is cleared.
        /// </summary>
        public static void Unload()
        {
            SmartCueUpdateInterval = 0f;
            Cue3DUpdateInterval = Sound3DUpdateInterval*0.5f;
            WaitForThreadToFinish();
            SmartCue3D ssc;
            LinkedListNode<SmartCue3D> nss = SmartCuePool.LinkedList.First, nss2;
            while (nss != null)
            {
                nss2 = nss.Next;
                ssc = nss.Value;
                ssc.Stop();
                SmartCuePool.Remove(nss);
                nss = nss2;
            }
            Cue3D sc;
            LinkedListNode<Cue3D> ns = Cue3DPool.LinkedList.First;
            while (ns != null)
            {
                sc = ns.Value;
                sc.Stop();
                ns = ns.Next;
            }
            ControlCues.Clear();
            ControlCuesToRemove.Clear();
            SetGlobalVariable("TimeMultiplier", 1f);
            if (_KillSoundPlaylist != null)
                MediaPlayer.Stop();
            ActiveSong = null;
        }

        #endregion
    }
}
