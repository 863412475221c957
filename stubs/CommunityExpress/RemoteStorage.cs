// A plain stand-in for the CommunityExpress wrapper's Steam Cloud (remote storage): Steam not
// running, so the cloud holds no files and nothing is written to it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CommunityExpressNS
{
    /// <summary>
    /// The user's cloud files: none while Steam isn't running. FileShared and
    /// FileWriteStreamClosed never fire.
    /// </summary>
    public class RemoteStorage : IEnumerable<File>
    {
        public delegate void RemoteStorageFileShareResultHandler(RemoteStorage sender, ResultArgs e);
        public delegate void FileWriteStreamCloseHandler(RemoteStorage sender, ResultArgs e);

        public event RemoteStorageFileShareResultHandler FileShared { add { } remove { } }
        public event FileWriteStreamCloseHandler FileWriteStreamClosed { add { } remove { } }

        public IEnumerator<File> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool FileExists(string fileName)
        {
            return false;
        }

        public bool FilePersisted(string fileName)
        {
            return false;
        }

        /// <summary>
        /// Answers null: there is no such file.
        /// </summary>
        public File GetFile(string fileName)
        {
            return null;
        }

        public void WriteFile(string fileName, byte[] data)
        {
        }

        public void DeleteFile(string fileName)
        {
        }

        public void FileShare(string fileName)
        {
        }

        public void AsyncWriteUpload(string localPath, string fileName)
        {
        }
    }

    /// <summary>
    /// One cloud file; only the (empty) RemoteStorage enumeration hands one out.
    /// </summary>
    public class File
    {
        public string FileName { get; }

        public byte[] ReadBytes()
        {
            throw new InvalidOperationException("Steam is not running: [" + FileName + "] can't be read from the cloud.");
        }
    }
}
