/*
 * Keeps player profile saves and Steam Workshop and leaderboard traffic in one static class. At
 * startup the active profile is read from a file in the root save folder, and InitStorage picks
 * local or Steam cloud storage for that profile and its backup twin. The static Container field is
 * what unlockable saves and loads write through; CreateBackUp and SmartLoad point it at the backup
 * for a while and then restore it. Workshop, download and leaderboard calls are asynchronous: each
 * one subscribes a handler to a CommunityExpress event, and the handler unsubscribes itself once
 * it has used the result. Workshop listings come in pages, and each next page is queued through
 * ClientManager.AddDelay. Initialize must run first, because it sets ActiveProfile, the storages,
 * DeviceConnected and the search labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityExpressNS;
using Microsoft.Xna.Framework;
using CydeTia.Graphics;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System.IO;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Missions;
using CydeTia.Interfaces;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.TitleScreens;
using File = CommunityExpressNS.File;
using System.Diagnostics;
using CydeTia.Gameplay.Managers;
using Microsoft.Xna.Framework.Storage;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using EWorkshopEnumerationType = CommunityExpressNS.UserGeneratedContent.EWorkshopEnumerationType;
using ERemoteStoragePublishedFileVisibility = CommunityExpressNS.UserGeneratedContent.ERemoteStoragePublishedFileVisibility;
using EWorkshopFileType = CommunityExpressNS.UserGeneratedContent.EWorkshopFileType;
using RemoteStoragePublishedFileResultHandler = CommunityExpressNS.UserGeneratedContent.RemoteStoragePublishedFileResultHandler;
using RemoteStorageUpdatePublishedFileResultHandler = CommunityExpressNS.UserGeneratedContent.RemoteStorageUpdatePublishedFileResultHandler;
using PublishedFile = CommunityExpressNS.UserGeneratedContent.PublishedFile;
using EnumeratePublishedFileResultArgs = CommunityExpressNS.UserGeneratedContent.EnumeratePublishedFileResultArgs;
using EnumeratePublishedFileResultHandler = CommunityExpressNS.UserGeneratedContent.EnumeratePublishedFileResultHandler;
using PublishedFileDownloadedHandler = CommunityExpressNS.UserGeneratedContent.PublishedFileDownloadedHandler;
using LeaderboardRetrievedHandler = CommunityExpressNS.Leaderboards.LeaderboardRetrievedHandler;
using UserGeneratedContent = CommunityExpressNS.UserGeneratedContent.UserGeneratedContent;
namespace CydeTia.Gameplay.Managers
{
   /// <summary>
   /// Static, so every caller shares one set of storages, one Container and one ActiveProfile;
   /// switching profiles changes them for the whole game.
   /// </summary>
   public static class StorageManager
   {
      private const string CrashLogFilename = "CrashLog";
      public static bool DebugWorkshop = true;
      public static int PreviewResolution = 256;
      /// <summary>
      /// Name of the default profile, used when no profile file exists or it can't be read, and the
      /// fallback after ClearCloud drops a cloud profile.
      /// </summary>
      private const string SaveDir = "RingRunner";
      /// <summary>
      /// Suffix that turns a profile name into its backup storage name; names ending with it are
      /// left out of profile lists and refused for new profiles.
      /// </summary>
      private const string BackUpDir = "BackUp";
      /// <summary>
      /// File in ProfileStorage that holds the active profile as a string name followed by a bool
      /// cloud flag.
      /// </summary>
      private const string CurrentProfileName = "CurrentProfile";
      /// <summary>
      /// Folder and cloud path prefix for Workshop files; also a reserved name that profile listing
      /// and creation reject, compared ignoring case.
      /// </summary>
      public const string WorkshopDir = "WorkshopFiles";
      /// <summary>
      /// Page size for each Workshop enumeration request; GenericWorkshopEnumeration also divides
      /// by it to get the page number passed to onPartialData.
      /// </summary>
      public const uint MaxWorkshopQuery = 50;
      public const uint MaxWorkshopAge = 365000;
      /// <summary>
      /// Cap on re-queued enumerations after a zero-total result, counted in WSEnum.RepeatCount for
      /// the whole enumeration; a non-OK result is re-queued without checking this cap.
      /// </summary>
      public const int MaxEnumerateRepeat = 30;
      public const string WorkshopSearch = "Workshop Search";
      /// <summary>
      /// ProfilePopX and ProfilePopY are the scale passed to SafeArea.ScaleFromCenter for every
      /// profile popup, and ProfilePopButtonRatio is passed as their button ratio.
      /// </summary>
      public const float ProfilePopX = 0.5f;
      public const float ProfilePopY = 0.2f;
      public const float ProfilePopButtonRatio = 0.4f;
      private const uint SteamAppId = 0;
      /// <summary>
      /// Gates SaveUnlockableData and InnerLoadUnlockableData; it becomes true only at the end of
      /// Initialize, so unlockable I/O before then is skipped without error.
      /// </summary>
      public static bool DeviceConnected = false;
      /// <summary>
      /// Main and Backup hold the active profile's storage and its BackUp twin; both are rebuilt by
      /// InitStorage.
      /// </summary>
      static SmartStorage Main = null;
      static SmartStorage Backup = null;
      /// <summary>
      /// Root local save folder; it holds the CurrentProfile file, and its subfolders are listed as
      /// local profiles.
      /// </summary>
      static SmartStorage ProfileStorage = null;
      /// <summary>
      /// RemoteWorkshop is created only when Steam initializes, so it stays null otherwise;
      /// LocalWorkshop is always created.
      /// </summary>
      public static SmartStorage RemoteWorkshop = null, LocalWorkshop = null;
      /// <summary>
      /// Normally Main.Container; CreateBackUp and SmartLoad's backup attempt set it to
      /// Backup.Container for a while, and InitStorage resets it.
      /// </summary>
      public static SmartContainer Container;
      public static string DevContentDirectory = null;
      public static SaveProfile ActiveProfile;

      /// <summary>
      /// Order matters: LoadActiveProfile sets ActiveProfile and ProfileStorage, which InitStorage
      /// and later saves read. Steam must be initialized before InitStorage, whose cloud branch
      /// checks SteamEnabled.
      /// </summary>
      public static void Initialize()
      {
         DevContentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
         DevContentDirectory += @"\Ring Runner Game\Content";

         LoadActiveProfile();
         // SpecialFolderOption.Create makes the personal documents folder if it is missing, so the
         // Workshop cache path can be built on a fresh account.
         LocalWorkshop = new SmartStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "SavedGames", "RingRunner", WorkshopDir), true);
         // Every Steam-gated member in this class reads this flag, so it must be set before
         // InitStorage and the Workshop calls.
         ClientManager.SteamEnabled = CommunityExpress.Instance.Initialize();
         if (ClientManager.SteamEnabled)
         {
            RemoteWorkshop = new SteamStorage(WorkshopDir);
         }
         // Passing true means a cloud profile whose cloud container has no files falls back to a
         // local profile of the same name at startup.
         InitStorage(true);
         DeviceConnected = true;

         // Display labels for the Workshop enumeration types; the dictionary stays null until
         // Initialize runs, and it is rebuilt on each call.
         WorkshopSearchStrings = new Dictionary<EWorkshopEnumerationType, string>();
         WorkshopSearchStrings.Add(EWorkshopEnumerationType.CreatedByFriend, "Created by Friend");
         WorkshopSearchStrings.Add(EWorkshopEnumerationType.FavoritedByFriend, "Favorited by Friend");
         WorkshopSearchStrings.Add(EWorkshopEnumerationType.Ratings, "Rating");
         WorkshopSearchStrings.Add(EWorkshopEnumerationType.Recent, "Recent");
         WorkshopSearchStrings.Add(EWorkshopEnumerationType.RecentFollowedUsers, "Recent by Followed");
         WorkshopSearchStrings.Add(EWorkshopEnumerationType.Trending, "Trending");
         WorkshopSearchStrings.Add(EWorkshopEnumerationType.VotedByFriend, "Voted by Friend");
      }

      /// <summary>
      /// The Conditional attribute removes calls to this method from builds without the DEBUG
      /// symbol; the handler it attaches has an empty body.
      /// </summary>
      [Conditional("DEBUG")]
      static void HookWorkshopEvents()
      {
         CommunityExpress.Instance.UserGeneratedContent.EnumerateFileDetails += (s, e) =>
         {
         };
      }

      /// <summary>
      /// Example: a cloud profile "Alpha" with Steam enabled uses SteamStorage "Alpha" and
      /// "AlphaBackUp". With checkForCloudMatch and zero cloud files, or with Steam disabled, it
      /// drops to local SmartStorage "Alpha", and ActiveProfile loses its cloud flag.
      /// </summary>
      static void InitStorage(bool checkForCloudMatch = false)
      {
         bool useRemote = false;
         if (ActiveProfile.IsCloud && ClientManager.SteamEnabled)
         {
            Main = new SteamStorage(ActiveProfile.Name);
            Backup = new SteamStorage(ActiveProfile.Name + BackUpDir);
            useRemote = true;
            if (checkForCloudMatch)
            {
               // Checked only at startup; SwitchToProfile calls without it, so an empty cloud
               // profile chosen by the player still uses cloud storage.
               useRemote = Main.Container.GetFileCount() > 0;
            }
         }
         if (!useRemote)
         {
            // Rebuilt as a local profile so that a later SaveActiveProfile records the flag as
            // false, matching the storage in use.
            ActiveProfile = new SaveProfile(ActiveProfile.Name, false);
            Main = new SmartStorage(ActiveProfile.Name);
            Backup = new SmartStorage(ActiveProfile.Name + BackUpDir);
         }
         // Resets Container to the new Main, so any earlier switch to a backup is dropped.
         Container = Main.Container;
      }

      public static void SaveProfileData()
      {
         SaveAllUnlockables();
      }

      public static void SaveAllUnlockables()
      {
         EquipmentManager.SaveUnlockData();
         HullManager.SaveUnlockData();
         MissionManager.SaveUnlockData();
         Pilot.Save();
      }

      /// <summary>
      /// Playtime is updated before Pilot.Save runs inside SaveAllUnlockables, so the saved pilot
      /// has the current time. The profile choice is written last, so the next start reopens this
      /// profile.
      /// </summary>
      public static void SaveAllData()
      {
         Pilot.UpdatePlaytime();
         StorageManager.SaveAllUnlockables();
         OptionsManager.Save();
         HullManager.SaveUserHullTemplates();
         StorageManager.SaveActiveProfile();
      }

      /// <summary>
      /// Points Container at the backup so that SaveUnlockableData, and any save that writes
      /// through Container, lands in the backup storage. There is no try/finally, so Container is
      /// restored to Main only if every save returns normally.
      /// </summary>
      public static void CreateBackUp()
      {
         Container = Backup.Container;
         StorageManager.SaveAllUnlockables();
         OptionsManager.Save();
         HullManager.SaveUserHullTemplates();
         Container = Main.Container;
      }

      /// <summary>
      /// Writes an int32 count, then for each entry a string key, an unlocked bool and an owned
      /// bool. maxWritten limits the count: with 10 unlockables and maxWritten 4, the file holds 4
      /// and the first four triples.
      /// </summary>
      public static void SaveUnlockableData<T>(string fileName, List<T> unlockables, int maxWritten = int.MaxValue) where T : IUnlockable
      {
         if (DeviceConnected)
         {
            Container.OpenFileWrite(fileName, FileAccess.Write, FileShare.Write);
            // Math.Min keeps the written count within the list, so the loop never indexes past its
            // end.
            int max = Math.Min(unlockables.Count, maxWritten);
            Container.Writer.Write(max);
            for (int i = 0; i < max; i++)
            {
               Container.Writer.Write(unlockables[i].GetKey());
               Container.Writer.Write(unlockables[i].IsUnlocked());
               Container.Writer.Write(unlockables[i].IsOwned());
            }
            Container.Close(true);
         }
      }

      /// <summary>
      /// Reads the format SaveUnlockableData writes into an existing list, matching entries by key.
      /// If the file can't be opened it returns and leaves the list unchanged, which SmartLoad does
      /// not count as a failure. Any exception it throws sends SmartLoad to the backup.
      /// </summary>
      static void InnerLoadUnlockableData<T>(string fileName, List<T> unlockables) where T : IUnlockable
      {
         if (DeviceConnected)
         {
            if (!Container.OpenFileRead(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
               return;
            }
            // Map from key to list index; a duplicate key in the list makes Dictionary.Add throw,
            // which the caller's SmartLoad treats like a bad file.
            Dictionary<string, int> keys = new Dictionary<string, int>();
            for (int i = 0; i < unlockables.Count; i++)
            {
               keys.Add(unlockables[i].GetKey(), i);
            }
            int count = Container.Reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
               // Every triple is read even when its key is unknown, so the stream stays aligned
               // for the next entry; unknown keys are skipped.
               string key = Container.Reader.ReadString();
               bool unlocked = Container.Reader.ReadBoolean();
               bool owned = Container.Reader.ReadBoolean();
               if (keys.ContainsKey(key))
               {
                  IUnlockable unlockable = (IUnlockable)unlockables[keys[key]];
                  unlockable.SetUnlocked(unlocked);
                  unlockable.SetOwned(owned);
               }
            }
            // Bytes left after the declared count mean the file doesn't match its count, for
            // example a count of 3 with 5 triples written. The container is closed before
            // throwing, so the handle isn't left open.
            long remaining = Container.Reader.BaseStream.Length - Container.Reader.BaseStream.Position;
            Container.Close(true);
            if (remaining != 0)
            {
               throw new IOException("Failed to correctly read [" + fileName + "].");
            }
         }
      }

      /// <summary>
      /// reinitialize pairs each live item with its backUp entry through CollectionUtil.SetData,
      /// calling SetData on the backup entry with that item. forceReinitialize runs it before
      /// loading, so values from the file overlay the reset state.
      /// </summary>
      public static void LoadUnlockableData<T>(string fileName, List<T> unlockables, List<Unlockable> backUp, bool forceReinitialize = false) where T : IUnlockable
      {
         VoidDelegate reinitialize = () =>
         {
            CollectionUtil.SetData(unlockables, backUp, (T i, Unlockable u) => {
               u.SetData(i);
            });
         };
         if (forceReinitialize)
         {
            reinitialize.Invoke();
         }

         SmartLoad(fileName, () =>
         {
            InnerLoadUnlockableData<T>(fileName, unlockables);
         }, reinitialize);
      }

      /// <summary>
      /// Only exceptions count as failure. On the first one, Main's container is closed,
      /// reinitialize runs, and the load is tried once more against Backup if the file exists
      /// there. A second failure reinitializes again, and with no backup file the reinitialized
      /// state stays. Container is set back to Main afterwards.
      /// </summary>
      public static void SmartLoad(string fileName, VoidDelegate load, VoidDelegate reinitialize)
      {
         try
         {
            load();
         }
         catch (Exception)
         {
            // Main.Container is closed even if Container currently points elsewhere, since a
            // failed load may have left Main's file open.
            Main.Container.Close(false);
            reinitialize();
            if (Backup.Container.FileExists(fileName))
            {
               Container = Backup.Container;
               try
               {
                  load();
               }
               catch (Exception)
               {
                  reinitialize();
               }
               Container = Main.Container;
            }
         }
      }

      /// <summary>
      /// Reads the whole file with one Read call sized to the stream length, then closes the reader
      /// and the stream.
      /// </summary>
      public static byte[] ReadBytes(string filepath)
      {
         FileStream fileStream = System.IO.File.OpenRead(filepath);
         BinaryReader reader = new BinaryReader(fileStream);
         byte[] data = new byte[reader.BaseStream.Length];
         reader.BaseStream.Read(data, 0, (int)reader.BaseStream.Length);
         reader.Close();
         fileStream.Close();
         return data;
      }

      /// <summary>
      /// writeLogic writes into the local Workshop cache, and the finished file's bytes are then
      /// copied under the same name into RemoteWorkshop. This needs Steam enabled, because
      /// RemoteWorkshop is null otherwise.
      /// </summary>
      public static void WriteFileToWorkshop(string filename, InstanceMethod<SmartContainer> writeLogic)
      {
         LocalWorkshop.Container.OpenFileWrite(filename, FileAccess.Write, FileShare.Write);
         writeLogic.Invoke(LocalWorkshop.Container);
         LocalWorkshop.Container.Close(true);

         RemoteWorkshop.Container.OpenFileWrite(filename, FileAccess.Write, FileShare.Write);
         // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the remote
         // file is byte-for-byte the local one.
         RemoteWorkshop.Container.Writer.Write(ReadBytes(LocalWorkshop.Container.GetFullPath(filename)));
         RemoteWorkshop.Container.Close(true);
      }

      /// <summary>
      /// Lists the user's published files first. If one has the same remote name, its data and
      /// preview are overwritten and the entry is updated. If not, the file is uploaded, then
      /// shared, then published. Success must arrive within 60 seconds. Setting onFailure or
      /// onSuccess to null in the captured variables lets at most one of them run.
      /// </summary>
      public static void PublishToSteam(string localFilePath, string remoteDirectory, string title, string description, string previewFile,
         ERemoteStoragePublishedFileVisibility visibility, EWorkshopFileType type,
         VoidDelegate onSuccess, VoidDelegate onFailure, params string[] tags)
      {
         if (!ClientManager.SteamEnabled)
         {
            return;
         }

         bool publishComplete = false;
         var s = CommunityExpress.Instance.RemoteStorage;
         var content = CommunityExpress.Instance.UserGeneratedContent;
         // The remote name is remoteDirectory/filename; onData compares it with existing published
         // names ignoring case.
         string name = remoteDirectory + "/" + Path.GetFileName(localFilePath);
         name.ToLowerInvariant();
         string previewName = remoteDirectory + "/" + Path.GetFileName(previewFile);
         previewName.ToLowerInvariant();
         // Each handler is declared as null first so that its lambda can refer to itself when it
         // unsubscribes.
         RemoteStoragePublishedFileResultHandler published = null;
         published = (sender, result) =>
         {
            if (result.Result == EResult.OK)
            {
               publishComplete = true;
               onFailure = null;
               if (onSuccess != null)
               {
                  onSuccess();
               }
            }
            // Unsubscribes whatever the result, but only an OK result sets publishComplete; any
            // other result is left for the timer to report as failure.
            content.FilePublished -= published;
         };

         RemoteStorage.RemoteStorageFileShareResultHandler shared = null;
         shared = (sender, e) =>
         {
            if (e.Result == EResult.OK)
            {
               // If sharing fails, no publish is requested, so publishComplete stays false and the
               // 60-second timer calls onFailure.
               content.PublishWorkshopFile(name, previewName, SteamAppId, title, description, visibility, tags, type);
            }
            s.FileShared -= shared;
            content.FilePublished += published;
         };

         RemoteStorage.FileWriteStreamCloseHandler closed = null;
         closed = (sender, e) =>
         {
            // Sharing is requested only after the upload's write stream reports closed; the share
            // handler is attached in the same step.
            s.FileShare(name);
            s.FileWriteStreamClosed -= closed;
            s.FileShared += shared;
         };

         RemoteStorageUpdatePublishedFileResultHandler update = null;
         update = (sender, result) =>
         {
            if (result.Result == EResult.OK)
            {
               publishComplete = true;
               onFailure = null;
               if (onSuccess != null)
               {
                  onSuccess();
               }
            }
            content.FileUpdated -= update;
         };

         // For an existing file, the new data and preview go to its existing names. Its stored
         // title is kept, so the title argument only applies to new publishes, while description,
         // visibility and tags are replaced. The preview path is resolved through the local
         // Workshop cache, but localFilePath is read as given.
         InstanceMethod<List<PublishedFile>> onData = files =>
         {
            for (int i = 0; i < files.Count; i++)
            {
               if (string.Compare(files[i].FileName, name, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  s.WriteFile(files[i].FileName, StorageManager.ReadBytes(localFilePath));
                  if (files[i].PreviewFileName.HasValue())
                  {
                     s.WriteFile(files[i].PreviewFileName, StorageManager.ReadBytes(LocalWorkshop.Container.GetFullPath(previewFile)));
                  }
                  content.UpdatePublishedFile(files[i], files[i].FileName, files[i].PreviewFileName, files[i].Title, description, visibility, tags);
                  content.FileUpdated += update;
                  return;
               }
            }

            // No match by name means a first publish: the asynchronous upload starts the upload,
            // share and publish chain.
            s.AsyncWriteUpload(localFilePath, name);
            s.FileWriteStreamClosed += closed;
         };

         // repeatSearchOnZero is false, so a user with no published files gets an empty list right
         // away and goes to the upload branch instead of retrying up to MaxEnumerateRepeat times.
         GetUserPublished(onData, () => { return true; }, null, false);
         // Sixty seconds later, if the publish result has not set publishComplete, the call counts
         // as failed. The update path also sets publishComplete when its update succeeds.
         ClientManager.DelayedFunctions.Add(new DFunction(60.0f, () =>
         {
            if (!publishComplete)
            {
               onSuccess = null;
               if (onFailure != null)
               {
                  onFailure();
               }
            }
         }));
      }

      public static void GetWorkshopFiles(EWorkshopEnumerationType type, Util.DataStructures.InstanceMethod<List<PublishedFile>> onData,
         BoolDelegate stillValid, DoubleInstanceMethod<List<PublishedFile>, int> onPartialData = null, params string[] tags)
      {
         var output = new List<PublishedFile>();
         var enumData = new WSEnum(type, 250, tags);
         var enumLogic = new InstanceMethod<WSEnum>(data => {
            // Asks for a page of up to MaxWorkshopQuery files starting at StartIndex and passes
            // the tags; GenericWorkshopEnumeration filters by tags again on each returned page.
            CommunityExpress.Instance.UserGeneratedContent.EnumeratePublishedWorkshopFiles(
               data.EnumType, data.StartIndex, MaxWorkshopQuery, MaxWorkshopAge, data.Tags, null);
         });
         var debugCall = new InstanceMethod<WSEnum>(data =>
         {
         });
         var debugCallBack = new InstanceMethod<EnumeratePublishedFileResultArgs>(e =>
         {
         });

         GenericWorkshopEnumeration(output, enumData, enumLogic, stillValid, onData, debugCall, debugCallBack, onPartialData);
      }

      public static void GetSubscribedFiles(Util.DataStructures.InstanceMethod<List<PublishedFile>> onData,
         BoolDelegate stillValid, DoubleInstanceMethod<List<PublishedFile>, int> onPartialData = null, params string[] tags)
      {
         var output = new List<PublishedFile>();
         // Tags are not sent with the subscription query; they only take effect through
         // GenericWorkshopEnumeration's local tag filter.
         var enumData = new WSEnum();
         enumData.Tags = tags;
         var enumLogic = new InstanceMethod<WSEnum>(data =>
            CommunityExpress.Instance.UserGeneratedContent.EnumerateUserSubscribedFiles(data.StartIndex));
         var debugCall = new InstanceMethod<WSEnum>(data =>
         {
         });
         var debugCallBack = new InstanceMethod<EnumeratePublishedFileResultArgs>(e =>
         {
         });

         GenericWorkshopEnumeration(output, enumData, enumLogic, stillValid, onData, debugCall, debugCallBack, onPartialData);
      }

      public static void GetUserPublished(Util.DataStructures.InstanceMethod<List<PublishedFile>> onData,
         BoolDelegate stillValid, DoubleInstanceMethod<List<PublishedFile>, int> onPartialData = null, bool repeatSearchOnZero = true)
      {
         var output = new List<PublishedFile>();
         var enumData = new WSEnum();
         // When false, a zero total ends the listing at once with an empty result instead of being
         // retried.
         enumData.RepeatSearchOnZero = repeatSearchOnZero;
         var enumLogic = new InstanceMethod<WSEnum>(data =>
            CommunityExpress.Instance.UserGeneratedContent.EnumerateUserPublishedFiles(data.StartIndex));
         var debugCall = new InstanceMethod<WSEnum>(data =>
         {
         });
         var debugCallBack = new InstanceMethod<EnumeratePublishedFileResultArgs>(e =>
         {
         });

         GenericWorkshopEnumeration(output, enumData, enumLogic, stillValid, onData, debugCall, debugCallBack, onPartialData);
      }

      /// <summary>
      /// The download is requested first; if that call throws, onFailure runs and no handler is
      /// attached. Otherwise the next PublishedFileDownloaded event opens the file at FileName
      /// resolved against the current directory. The reader is closed right after onData returns,
      /// so onData must read everything synchronously.
      /// </summary>
      public static void Download(PublishedFile file, Util.DataStructures.InstanceMethod<BinaryReader> onData,
         BoolDelegate stillValid = null, VoidDelegate onFailure = null)
      {
         var ugc = CommunityExpress.Instance.UserGeneratedContent;
         try
         {
            file.Download(file.FileName, 0);
         }
         catch (Exception)
         {
            if (onFailure != null)
            {
               onFailure();
            }
            return;
         }
         PublishedFileDownloadedHandler downloaded = null;
         downloaded = (s, e) =>
         {
            string fullPath = Path.GetFullPath(file.FileName);
            if (e.Success && System.IO.File.Exists(fullPath))
            {
               // When stillValid returns false, the data is dropped and onFailure is not called.
               if (stillValid == null || stillValid())
               {
                  FileStream fileStream = System.IO.File.OpenRead(fullPath);
                  BinaryReader reader = new BinaryReader(fileStream);
                  onData(reader);
                  fileStream.Close();
                  reader.Close();
               }
            }
            else
            {
               if (onFailure != null)
               {
                  onFailure();
               }
            }
            ugc.PublishedFileDownloaded -= downloaded;
         };
         ugc.PublishedFileDownloaded += downloaded;
      }

      /// <summary>
      /// One call handles one page: it sends the request and attaches a one-shot handler. Example
      /// with pages of 50 and a total of 120: StartIndex goes 50, 100, 120, onPartialData gets
      /// pages 1 and 2, and onData gets all files after the third page. If valid() returns false,
      /// the listing stops and onData is never called.
      /// </summary>
      static void GenericWorkshopEnumeration(List<PublishedFile> output, WSEnum enumData, InstanceMethod<WSEnum> enumLogic, BoolDelegate valid,
         InstanceMethod<List<PublishedFile>> onData, InstanceMethod<WSEnum> debugCall = null,
         InstanceMethod<EnumeratePublishedFileResultArgs> debugCallBack = null, DoubleInstanceMethod<List<PublishedFile>, int> onPartialData = null)
      {
         var ugc = CommunityExpress.Instance.UserGeneratedContent;
         if (debugCall != null)
         {
            debugCall(enumData);
         }
         enumLogic(enumData);
         EnumeratePublishedFileResultHandler enumFiles = null;
         enumFiles = delegate(UserGeneratedContent sender, EnumeratePublishedFileResultArgs e){
            // Unsubscribed before any other step, so a retry or next page attaches a fresh handler
            // and no event is handled twice.
            ugc.EnumerateFileDetails -= enumFiles;
            if (!valid())
            {
               return;
            }
            // && binds tighter than ||, so this reads (under cap and zero total and repeat on
            // zero) or non-OK. The same page is re-requested, because StartIndex is left
            // unchanged.
            if (enumData.RepeatCount < MaxEnumerateRepeat && e.TotalCount == 0 && enumData.RepeatSearchOnZero || e.Result != EResult.OK)
            {
               VoidDelegate onNewThread = null;
               onNewThread = () =>
               {
                  GenericWorkshopEnumeration(output, enumData, enumLogic, valid, onData, debugCall, debugCallBack, onPartialData);
               };
               ClientManager.AddDelay(onNewThread, 0.0f);
               enumData.RepeatCount++;
               return;
            }
            if (debugCallBack != null)
            {
               debugCallBack(e);
            }
            List<PublishedFile> temp = e.PublishedFiles.ToList();
            // StartIndex advances by the raw page size before deleted or untagged files are
            // removed, so filtering never causes a page to be skipped or fetched twice.
            enumData.StartIndex += (uint)e.PublishedFiles.Count;
            temp.RemoveAll(f => f.Deleted);
            if (enumData.Tags.Length > 0)
            {
               // A file stays only if its tags contain every requested tag, compared ignoring
               // case.
               temp.RemoveAll(f => !CollectionUtil.ContainsAll(f.Tags, enumData.Tags, StringComparer.OrdinalIgnoreCase));
            }
            for (int i = 0; i < temp.Count; i++)
            {
               // output is shared across all pages of one listing; AddUnique keeps a file from
               // being listed twice.
               output.AddUnique(temp[i]);
            }
            // Stops at the smaller of the server total and enumData.MaxTotal, whichever comes
            // first.
            if (enumData.StartIndex < Math.Min(e.TotalCount, enumData.MaxTotal))
            {
               if (onPartialData != null)
               {
                  // Integer division gives the page count so far, for example StartIndex 100 gives
                  // 2.
                  onPartialData(output, (int)(enumData.StartIndex / MaxWorkshopQuery));
               }
               VoidDelegate onNewThread = () =>
               {
                  GenericWorkshopEnumeration(output, enumData, enumLogic, valid, onData, debugCall, debugCallBack, onPartialData);
               };
               ClientManager.AddDelay(onNewThread, 0.0f);
               return;
            }
            onData(output);
         };

         ugc.EnumerateFileDetails += enumFiles;
      }

      /// <summary>
      /// Does nothing without Steam; with Steam it empties both the remote and the local Workshop
      /// cache.
      /// </summary>
      public static void ClearLocalWorkshopCache()
      {
         if (ClientManager.SteamEnabled)
         {
            RemoteWorkshop.Container.DeleteAllFiles();
            LocalWorkshop.Container.DeleteAllFiles();
         }
      }

      public static void InitializeLeaderboards()
      {
         if (!ClientManager.SteamEnabled)
         {
            return;
         }
         MissionManager.InitializeLeaderboardData();
      }

      /// <summary>
      /// Queued score uploads. While one upload waits for its leaderboard, later calls queue here,
      /// and each finished upload starts the next one.
      /// </summary>
      static Queue<VoidDelegate> PendingLeaderboardScores = new Queue<VoidDelegate>();
      /// <summary>
      /// Used as a busy flag: it is non-null exactly while a score handler is waiting, and each
      /// handler removes itself from it once it runs.
      /// </summary>
      private static LeaderboardRetrievedHandler LeaderboardScoreReceived;

      /// <summary>
      /// Example: calls A, B and C in quick succession. A subscribes, and B and C are queued. When
      /// A's board arrives, A unsubscribes, uploads and runs B with innerCall true, which bypasses
      /// the queue. B does the same for C.
      /// </summary>
      public static void SetLeaderboardScore(string leaderBoard, int score, ELeaderboardSortMethod sort = ELeaderboardSortMethod.Ascending,
         ELeaderboardDisplayType display = ELeaderboardDisplayType.TimeSeconds, ELeaderboardUploadScoreMethod scoreMethod = ELeaderboardUploadScoreMethod.KeepBest, bool innerCall = false)
      {
         if (!ClientManager.SteamFeaturesEnabled)
         {
            return;
         }
         if (LeaderboardScoreReceived != null && !innerCall)
         {
            PendingLeaderboardScores.Enqueue(() => SetLeaderboardScore(leaderBoard, score, sort, display, scoreMethod, true));
            return;
         }

         LeaderboardRetrievedHandler setHandler = null;
         setHandler = (sender, leaderboard) =>
         {
            // Events for other boards are ignored and the handler stays subscribed until its own
            // board arrives.
            if (leaderboard.LeaderboardName != leaderBoard)
            {
               return;
            }
            CommunityExpress.Instance.Leaderboards.LeaderboardReceived -= setHandler;
            LeaderboardScoreReceived -= setHandler;
            leaderboard.UploadLeaderboardScore(scoreMethod, score);
            if (PendingLeaderboardScores.Count > 0)
            {
               PendingLeaderboardScores.Dequeue()();
            }
         };
         CommunityExpress.Instance.Leaderboards.LeaderboardReceived += setHandler;
         LeaderboardScoreReceived += setHandler;
         CommunityExpress.Instance.Leaderboards.FindOrCreateLeaderboard(leaderBoard, sort, display);
      }

      public static int MaxLeaderboardEntries = 100;

      /// <summary>
      /// Finds or creates the board, then requestMethod issues the entry query. If the first result
      /// is empty and backupRequest is set, backupRequest runs once and is set to null, and the
      /// entry handler stays subscribed, so the next result goes to onData whatever its size.
      /// </summary>
      public static void GetLeaderboardEntries(string leaderBoard, InstanceMethod<Leaderboard> requestMethod,
         InstanceMethod<List<LeaderboardEntry>> onData, ELeaderboardSortMethod sort = ELeaderboardSortMethod.Ascending,
         ELeaderboardDisplayType display = ELeaderboardDisplayType.TimeSeconds, InstanceMethod<Leaderboard> backupRequest = null)
      {
         if (!ClientManager.SteamFeaturesEnabled)
         {
            return;
         }
         LeaderboardRetrievedHandler getHandler = null;
         Leaderboard.OnLeaderboardEntriesRetrievedHandler entryHandler = null;
         entryHandler = (sender, entries) =>
            {
               List<LeaderboardEntry> data = new List<LeaderboardEntry>();
               foreach (LeaderboardEntry entry in entries)
               {
                  data.Add(entry);
               }

               if (data.Count == 0 && backupRequest != null)
               {
                  backupRequest(entries.Leaderboard);
                  backupRequest = null;
                  return;
               }
               onData(data);
               entries.Leaderboard.LeaderboardEntriesReceived -= entryHandler;
            };
         getHandler = (sender, leaderboard) =>
         {
            if (leaderboard.LeaderboardName != leaderBoard)
            {
               return;
            }
            requestMethod(leaderboard);
            // The entry handler is attached to this board only after requestMethod has issued its
            // query.
            leaderboard.LeaderboardEntriesReceived += entryHandler;
            CommunityExpress.Instance.Leaderboards.LeaderboardReceived -= getHandler;
         };
         CommunityExpress.Instance.Leaderboards.LeaderboardReceived += getHandler;
         CommunityExpress.Instance.Leaderboards.FindOrCreateLeaderboard(leaderBoard, sort, display);
      }

      public static Dictionary<EWorkshopEnumerationType, string> WorkshopSearchStrings;

      /// <summary>
      /// Copies the file list before deleting, so remote storage isn't changed while it is being
      /// enumerated. A cloud ActiveProfile becomes the default local profile, but Main, Backup and
      /// Container are not rebuilt here.
      /// </summary>
      public static void ClearCloud()
      {
         if (ClientManager.SteamEnabled)
         {
            List<File> filesToDelete = new List<File>();
            foreach (File file in CommunityExpress.Instance.RemoteStorage)
            {
               filesToDelete.Add(file);
            }
            for (int i = filesToDelete.Count - 1; i >= 0; i--)
            {
               CommunityExpress.Instance.RemoteStorage.DeleteFile(filesToDelete[i].FileName);
            }
            if (ActiveProfile.IsCloud)
            {
               ActiveProfile = new SaveProfile(SaveDir, false);
            }
         }
      }

      /// <summary>
      /// Deletes only files whose owner is the current user; repeatSearchOnZero is true, so an
      /// empty first result is retried up to the cap.
      /// </summary>
      public static void DeleteAllPublishedFiles()
      {
         if (!ClientManager.SteamEnabled)
         {
            return;
         }
         InstanceMethod<List<PublishedFile>> onData = files =>
         {
            foreach (PublishedFile file in files)
            {
               if (file.OwnerSteamID == CommunityExpress.Instance.User.SteamID)
               {
                  CommunityExpress.Instance.UserGeneratedContent.DeletePublishedFile(file);
               }
            }
         };
         GetUserPublished(onData, () => { return true; }, null, true);
      }

      /// <summary>
      /// Starts from the default local profile and replaces it with the stored name and cloud flag.
      /// A read failure falls back to the default. The second Close runs in its own try block, so a
      /// close after a successful read or a failure to close is ignored. ProfileStorage is created
      /// here, and SaveActiveProfile and GetLocalProfiles need it.
      /// </summary>
      public static void LoadActiveProfile()
      {
         ActiveProfile = new SaveProfile(SaveDir, false);
         ProfileStorage = new SmartStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "SavedGames", "RingRunner"), true);
         if (ProfileStorage.Container.OpenFileRead(CurrentProfileName, FileMode.Open, FileAccess.Read, FileShare.Read))
         {
            try
            {
               ActiveProfile = new SaveProfile(ProfileStorage.Container.Reader.ReadString(), ProfileStorage.Container.Reader.ReadBoolean());
               ProfileStorage.Container.Close(true);
            }
            catch (Exception)
            {
               ActiveProfile = new SaveProfile(SaveDir, false);
            }
            try
            {
               ProfileStorage.Container.Close(true);
            }
            catch (Exception)
            {
            }
         }
      }

      /// <summary>
      /// Writes the name, then the cloud flag, in the order LoadActiveProfile reads them.
      /// </summary>
      public static void SaveActiveProfile()
      {
         ProfileStorage.Container.OpenFileWrite(CurrentProfileName, System.IO.FileAccess.Write, System.IO.FileShare.Write);
         ProfileStorage.Container.Writer.Write(ActiveProfile.Name);
         ProfileStorage.Container.Writer.Write(ActiveProfile.IsCloud);
         ProfileStorage.Container.Close(true);
      }

      /// <summary>
      /// Each subfolder of the root save folder counts as a local profile, except backup and
      /// Workshop folders; for example "Alpha" is listed and "AlphaBackUp" is not.
      /// </summary>
      public static List<SaveProfile> GetLocalProfiles()
      {
         List<SaveProfile> localProfiles = new List<SaveProfile>();
         string[] folders = Directory.GetDirectories(ProfileStorage.Name);
         foreach (var folder in folders)
         {
            string profile = folder.Split(Path.DirectorySeparatorChar).Last();
            if (!profile.EndsWith(BackUpDir, StringComparison.OrdinalIgnoreCase)
               && string.Compare(profile, WorkshopDir, StringComparison.OrdinalIgnoreCase) != 0)
            {
               localProfiles.Add(new SaveProfile(profile, false));
            }
         }
         return localProfiles;
      }
      /// <summary>
      /// Cloud profiles come from the first segment of each remote file name. "Alpha/Options"
      /// yields "Alpha", a file with no '/' is skipped, and duplicates are dropped. Without Steam
      /// features the list is empty.
      /// </summary>
      public static List<SaveProfile> GetCloudProfiles()
      {
         List<string> cloudProfiles = new List<string>();
         if (ClientManager.SteamFeaturesEnabled)
         {
            foreach (var file in CommunityExpress.Instance.RemoteStorage)
            {
               var split = file.FileName.Split('/');
               var profile = split[0];
               if (!profile.EndsWith(BackUpDir, StringComparison.OrdinalIgnoreCase)
                  && split.Length != 1 && string.Compare(profile, WorkshopDir, StringComparison.OrdinalIgnoreCase) != 0)
               {
                  cloudProfiles.AddUnique(profile);
               }
            }
         }

         List<SaveProfile> profiles = new List<SaveProfile>(cloudProfiles.Count);
         for (int i = 0; i < cloudProfiles.Count; i++)
         {
            profiles.Add(new SaveProfile(cloudProfiles[i], true));
         }
         return profiles;
      }
      /// <summary>
      /// Local profiles come first, then cloud profiles; the same name can appear twice with
      /// different cloud flags.
      /// </summary>
      public static List<SaveProfile> GetAllProfiles()
      {
         var local = GetLocalProfiles();
         var cloud = GetCloudProfiles();
         for (int i = 0; i < cloud.Count; i++)
         {
            local.Add(cloud[i]);
         }
         return local;
      }
      /// <summary>
      /// Walks backwards so that RemoveAt doesn't shift entries not yet checked.
      /// </summary>
      public static List<SaveProfile> GetNonActiveProfiles()
      {
         List<SaveProfile> all = GetAllProfiles();
         for (int i = all.Count - 1; i >= 0; i--)
         {
            if (all[i].IsSame(ActiveProfile))
            {
               all.RemoveAt(i);
            }
         }
         return all;
      }
      public static bool ProfileExists(SaveProfile profile)
      {
         List<SaveProfile> profiles = GetAllProfiles();
         for (int i = 0; i < profiles.Count; i++)
         {
            if (profiles[i].IsSame(profile))
            {
               return true;
            }
         }
         return false;
      }
      /// <summary>
      /// Deletes everything in the profile's storage and in its BackUp twin; both storages are
      /// built by CreateFromProfile from the profile's name and cloud flag.
      /// </summary>
      public static void DeleteProfile(SaveProfile profile)
      {
         SmartStorage remote = SmartStorage.CreateFromProfile(profile);
         remote.Container.DeleteAll();

         SmartStorage backUp = SmartStorage.CreateFromProfile(new SaveProfile(profile.Name + BackUpDir, profile.IsCloud));
         backUp.Container.DeleteAll();
      }

      /// <summary>
      /// The choice popup is built in the keyboard popup's removal logic, so it opens after the
      /// name is entered. The cloud option is offered only with Steam enabled.
      /// </summary>
      public static void StartProfileCreation(UIGameScreen screen, UIControl creator, SaveProfile copyFrom = null)
      {
         InputManager.ShowKeyboard(screen, creator, "Name of new Profile:", (s) =>
         {
            InputManager.ShowKeyboardPop.OnRemoveLogic = () =>
            {
               List<string> choices = new List<string>();
               choices.Add("Create");
               if (ClientManager.SteamEnabled)
               {
                  choices.Add("Create Cloud Profile");
               }
               choices.Add("Cancel");
               UIPopUpScreen pop = GameScreenManager.CreatePopUp(screen,
                  new UILabel("Create new profile [" + s + "]" + (copyFrom == null ? "" : " as copy of [" + copyFrom.DisplayName + "]") + "?"),
                  ProfilePopButtonRatio, true, creator,
                  UIManager.SafeArea.ScaleFromCenter(ProfilePopX, ProfilePopY), choices.ToArray());
               pop.Buttons["Create"].OnSelectLogic = () =>
               {
                  CreateProfile(pop, pop.Buttons["Create"], s, false, copyFrom);
               };
               if (pop.Buttons.ContainsKey("Create Cloud Profile"))
               {
                  pop.Buttons["Create Cloud Profile"].OnSelectLogic = () =>
                  {
                     CreateProfile(pop, pop.Buttons["Create Cloud Profile"], s, true, copyFrom);
                  };
                  pop.Buttons["Create Cloud Profile"].OnSelectLogic = GameScreenManager.CreatePurchasePop(screen, pop.Buttons["Create Cloud Profile"]);
               }
            };
         });
      }

      /// <summary>
      /// An invalid name shows the error and stops. With a source profile that is the active one,
      /// SaveAllData runs first so that the copy gets current data; otherwise the source's stored
      /// files are copied as they are.
      /// </summary>
      public static void CreateProfile(UIGameScreen screen, UIControl creator, string name, bool isCloud = false, SaveProfile copyFrom = null)
      {
         SaveProfile newProfile = new SaveProfile(name, isCloud);
         string error = InvalidNewProfile(newProfile);
         if (error != "")
         {
            UIPopUpScreen valuePop = GameScreenManager.CreatePopUp(screen, 
               new UIScrollText(BlendType.Alpha, Alignment.Center, UIThemes.Standard, 0.03f, error),
               ProfilePopButtonRatio, true, creator,
               UIManager.SafeArea.ScaleFromCenter(ProfilePopX, ProfilePopY));
            valuePop.ChainBack = true;
            return;
         }

         SmartStorage saveTo = SmartStorage.CreateFromProfile(newProfile);
         if (copyFrom != null)
         {
            if (copyFrom.IsSame(ActiveProfile))
            {
               SaveAllData();
            }
            SmartStorage copyData = SmartStorage.CreateFromProfile(copyFrom);
            copyData.Container.CopyTo(saveTo.Container);
         }
         else
         {
            // Without a source, the new profile is filled from the active profile's storage by
            // CopyTo with "Options".
            SmartStorage copyData = SmartStorage.CreateFromProfile(ActiveProfile);
            copyData.Container.CopyTo(saveTo.Container, "Options");
         }

         UIPopUpScreen pop = GameScreenManager.CreatePopUp(screen, new UILabel("[" + name + "] profile successfully created."),
            ProfilePopButtonRatio, true, creator, UIManager.SafeArea.ScaleFromCenter(ProfilePopX, ProfilePopY),
            "Switch To Profile", "Okay");

         pop.Buttons["Okay"].OnSelectLogic = () =>
         {
            pop.ChainBack = true;
            pop.Back();
         };

         // The switch is attached to the top parent screen's exit logic, so it runs while the
         // screen stack moves to the title screen, not while the popup is still open.
         pop.Buttons["Switch To Profile"].OnSelectLogic = () =>
         {
            pop.RecurseToParent().OnExitLogic += () =>
            {
               SwitchToProfile(newProfile);
            };
            pop.RecurseToParent().RemoveAndTransitionTo(new TitleMainScreen());
         };
      }

      /// <summary>
      /// An empty string means the name is valid; otherwise the first failing rule gives the
      /// message. Example: "AlphaBackUp" is alphanumeric and, if no such profile exists, gets the
      /// reserved-for-backups message.
      /// </summary>
      public static string InvalidNewProfile(SaveProfile p)
      {
         if (p.Name == "" || !p.Name.IsAlphaNumeric())
         {
            return "Failed to create profile [" + p.Name + "] please make sure profile name is alphanumeric and at least 1 character long.";
         }
         else if (StorageManager.ProfileExists(p))
         {
            return "Failed to create profile [" + p.Name + "]. Profile already exists.";
         }
         else if (p.Name.EndsWith(BackUpDir, StringComparison.OrdinalIgnoreCase))
         {
            return "Failed to create profile [" + p.Name + "]. Name is reserved for automatic back up saves.";
         }
         else if(string.Compare(p.Name, WorkshopDir, StringComparison.OrdinalIgnoreCase) == 0)
         {
            return "Failed to create profile [" + p.Name + "]. Name is reserved for storing Steam Workshop files.";
         }
         return "";
      }

      /// <summary>
      /// The old profile is saved while Container still points at it. Then storage is rebuilt for
      /// the new profile, every manager reloads from it, and the choice is saved last. Saving after
      /// InitStorage would write the old data into the new profile.
      /// </summary>
      public static void SwitchToProfile(SaveProfile p)
      {
         SaveAllData();
         ActiveProfile = p;
         InitStorage();
         OptionsManager.Reload();
         HullManager.Reload();
         EquipmentManager.Reload();
         MissionManager.Reload();
         Pilot.Reload();
         SaveActiveProfile();
      }
   }
}
