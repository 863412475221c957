/*
 * Save container backed by Steam remote storage through CommunityExpress, storing files under a
 * lower-cased "path/file" name. Writes go to an in-memory stream and only reach storage in Close,
 * so Close must follow OpenFileWrite. Reads load the whole stored file into memory first. Several
 * methods set CurrentFile as a side effect, because SteamFilename is built from it.
 */
namespace CydeTia.Gameplay.Managers {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using CommunityExpressNS;

	public class SteamContainer : SmartContainer {
		private RemoteStorage Storage;
		private MemoryStream MStream;

		public SteamContainer(string path) : base(path) {
			Storage = CommunityExpress.Instance.RemoteStorage;
		}

		public override void OpenFileWrite(string file, FileAccess fileAccess = FileAccess.Write,
			FileShare fileShare = FileShare.Write) {

			CurrentFile = file;
			MStream = new MemoryStream();
			Writer = new BinaryWriter(MStream);
		}

		public override bool OpenFileRead(string file, FileMode fileMode = FileMode.Open,
			FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read) {

			if (!FileExists(file)) {
				return false;
			}

			CurrentFile = file;
			// SteamFilename here reflects the file that FileExists has just set.
			MStream = new MemoryStream(Storage.GetFile(SteamFilename).ReadBytes());
			Reader = new BinaryReader(MStream);
			return true;
		}

		public override bool FileExists(string filename) {
			CurrentFile = filename;
			// A file counts only if it both exists and is persisted.
			return Storage.FileExists(SteamFilename) && Storage.FilePersisted(SteamFilename);
		}

		public override void DeleteFile(string file) {
			CurrentFile = file;

			if (FileExists(file)) {
				Storage.DeleteFile(SteamFilename);
			}
		}

		public override void DeleteAll() {
			List<CommunityExpressNS.File> files = GetAllFiles();
			for (int i = files.Count - 1; i >= 0; i--) {
				Storage.DeleteFile(files[i].FileName);
			}
		}

		public override void DeleteAllFiles() {
			DeleteAll();
		}

		public override Dictionary<string, Stream> CreateStreamsFromFiles() {
			Dictionary<string, Stream> dict = new Dictionary<string, Stream>();

			List<CommunityExpressNS.File> files = GetAllFiles();

			for (int i = 0; i < files.Count; i++) {
				Stream stream = new MemoryStream(files[i].ReadBytes());
				// Keys are the part after the last slash, so "saves/a.dat" becomes "a.dat"; two
				// files with the same final name make Add throw.
				dict.Add(files[i].FileName.Split('/').Last(), stream);
			}

			return dict;
		}

		public override void Close(bool mustBeFullyRead = true) {
			if (Writer != null) {
				// A non-null Writer means a write is open, and its bytes are uploaded before
				// base.Close runs.
				Storage.WriteFile(SteamFilename, MStream.ToArray());
			}

			base.Close(mustBeFullyRead);

			if (MStream != null) {
				MStream.Close();
				MStream = null;
			}
		}

		public override int GetFileCount() {
			return GetAllFiles().Count;
		}

		public override string GetFullPath(string filename) {
			CurrentFile = filename;
			return SteamFilename;
		}

		public string SteamFilename {
			get {
				// E.g. Path "Saves" with CurrentFile "Slot1.dat" gives "saves/slot1.dat".
				return Path.ToLowerInvariant() + "/" + CurrentFile.ToLowerInvariant();
			}
		}

		private List<CommunityExpressNS.File> GetAllFiles() {
			List<CommunityExpressNS.File> files = new List<CommunityExpressNS.File>();

			foreach (CommunityExpressNS.File file in Storage) {
				string[] folder = file.FileName.Split('/');
				// Keeps only files whose first path segment equals Path, ignoring case; names
				// without a slash are skipped.
				if (folder.Length > 1 && String.Compare(folder[0], Path, StringComparison.OrdinalIgnoreCase) == 0) {
					files.Add(file);
				}
			}

			return files;
		}
	}
}
