/*
 * Wraps one directory and gives binary read and write access to files inside it, building every
 * file path as Path plus the separator plus the file name. The open methods fill the shared
 * FStream, Reader or Writer and CurrentFile fields, and Close releases whichever of them are set,
 * so each open should be followed by Close before the next open. Close can also check that a
 * reader consumed its whole file. The CopyTo overloads open every file in Path as a stream and
 * write each one into a target container through that container's own OpenFileWrite and Close.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace CydeTia.Gameplay.Managers
{
    /// <summary>
    /// All file names are joined onto Path with the directory separator, so Path should not end in one.
    /// </summary>
    public class SmartContainer //Custom file management class to make creating binary data containers easy and reuseable
    {
        /// <summary>
        /// DeleteAllFiles removes this directory, while DeleteAll removes its parent.
        /// </summary>
        public string Path;

        /// <summary>
        /// Each open call overwrites these fields without closing what they held, so only one file
        /// per container can be tracked at a time.
        /// </summary>
        public FileStream FStream; //Allow users to Open and Close the file streams manually, makes it easy to use any file access method
        public BinaryReader Reader;
        public BinaryWriter Writer;
        /// <summary>
        /// Used only to name the file in Close's error message.
        /// </summary>
        public string CurrentFile;

        public SmartContainer(string path)
        {
            this.Path = path;
        }
        
        public virtual bool FileExists(string filename)
        {
            return System.IO.File.Exists(this.Path + System.IO.Path.DirectorySeparatorChar + filename);
        }

        /// <summary>
        /// Returns false and leaves every field unchanged when the file is missing, whatever
        /// fileMode is passed.
        /// </summary>
        public virtual bool OpenFileRead(string file, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read)
        {
            if (FileExists(file) == false)
                return false;
            
                CurrentFile = file;
                FStream = System.IO.File.Open(this.Path + System.IO.Path.DirectorySeparatorChar + file, fileMode, fileAccess, fileShare);
                Reader = new BinaryReader(FStream);
            return true;
        }
        /// <summary>
        /// An existing file is opened with Truncate and a new one with Create, so any earlier
        /// content is always discarded before writing.
        /// </summary>
        public virtual void OpenFileWrite(string file, FileAccess fileAccess = FileAccess.Write, FileShare fileShare = FileShare.Write)
        {
            CurrentFile = file;
            FStream = System.IO.File.Open(this.Path + System.IO.Path.DirectorySeparatorChar + file,
                FileExists(file) ? FileMode.Truncate : FileMode.Create,
                fileAccess, fileShare);
            Writer = new BinaryWriter(FStream);
        }

        public virtual void DeleteFile(string file)
        {
            if (FileExists(file))
                System.IO.File.Delete(this.Path + System.IO.Path.DirectorySeparatorChar + file);
        }

        /// <summary>
        /// Callers that stop reading early should pass false; with a writer only, no check is made.
        /// </summary>
        public virtual void Close(bool mustBeFullyRead = true)
        {
            if(Reader != null)
            {
                // This is measured before Reader.Close releases the stream; for example, a Length
                // of 100 and a Position of 96 leave 4 bytes, and with mustBeFullyRead that throws.
                long bytesNotRead = Reader.BaseStream.Length - Reader.BaseStream.Position;
                Reader.Close();
                Reader = null;

                // When this throws, the FStream and Writer steps below are skipped.
                if(mustBeFullyRead && bytesNotRead != 0)
                {
                    throw new System.IO.IOException("Failed to read to end of stream of [" + CurrentFile + "].");
                }
            }

            if (FStream != null)
            {
                FStream.Close();
                FStream = null;
            }

            if (Writer != null)
            {
                Writer.Close();
                Writer = null;
            }
        }

        public virtual void DeleteAll()
        {
            // For a Path of "saves/slot1" this deletes "saves" and everything under it.
            DirectoryInfo i = System.IO.Directory.GetParent(this.Path);
            Directory.Delete(i.FullName, true);
        }
        public virtual void DeleteAllFiles()
        {
            Directory.Delete(this.Path, true);
        }

        /// <summary>
        /// Keys are the bare file names after the last separator, and each stream is opened with
        /// FileMode.Open; the caller owns the returned streams and must close them.
        /// </summary>
        public virtual Dictionary<string, Stream> CreateStreamsFromFiles()
        {
            Dictionary<string, System.IO.Stream> d = new Dictionary<string, System.IO.Stream>();

            string[] files = Directory.GetFiles(this.Path);
            for (int i = 0; i < files.Length; i++)
            {
                System.IO.Stream s = new FileStream(files[i], FileMode.Open);
                d.Add(files[i].Split(System.IO.Path.DirectorySeparatorChar).Last(), s);
            }

            return d;
        }

        public void CopyTo(SmartContainer c)
        {
            var d = CreateStreamsFromFiles();
         
            // Each target file is written and closed before the next source file is handled;
            // Close(true) does no read check here because the target has no Reader.
            foreach (string s in d.Keys)
            {
                c.OpenFileWrite(s, FileAccess.Write, FileShare.Write);
                d[s].CopyTo(c.Writer.BaseStream);
                d[s].Close();
                c.Close(true);
            }
        }

        /// <summary>
        /// Copy the named files in this container to a target container.
        /// </summary>
        public void CopyTo(SmartContainer c, params string[] files)
        {
            var d = CreateStreamsFromFiles();

            foreach(string s in d.Keys)
            {
                // Matching ignores case; requested names with no file in Path are skipped
                // silently.
                if(files.Contains(s, StringComparer.OrdinalIgnoreCase))
                {
                    c.OpenFileWrite(s, FileAccess.Write, FileShare.Write);
                    d[s].CopyTo(c.Writer.BaseStream);
                    c.Close(true);
                }
                // Runs for every opened stream, including the ones that were not copied.
                d[s].Close();
            }
        }

        public virtual int GetFileCount()
        {
            // Counts the files directly in Path.
            return System.IO.Directory.GetFiles(this.Path).Length;
        }

        /// <summary>
        /// Uses the same join as the file methods, so the result matches the paths they open.
        /// </summary>
        public virtual string GetFullPath(string filename)
        {
            return this.Path + System.IO.Path.DirectorySeparatorChar + filename;
        }

    }
}
