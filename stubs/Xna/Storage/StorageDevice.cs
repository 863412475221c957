// Stands in for Microsoft.Xna.Framework.Storage.StorageDevice (XNA 4.0's
// Microsoft.Xna.Framework.Storage.dll, which MonoGame does not ship). On a PC the only device is
// the user's own disk, so the selector shows nothing and answers at once.

using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The user's disk, holding containers under the home folder.
    /// </summary>
    public sealed class StorageDevice
    {
        /// <summary>
        /// True while the user's home folder, which holds the containers, is there.
        /// </summary>
        public bool IsConnected
        {
            get { return System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)); }
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Complete(new StorageContainer(displayName), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        /// <summary>
        /// Both operations finish before they return: the result is complete, and the callback,
        /// if any, is called with it.
        /// </summary>
        private static IAsyncResult Complete<T>(T value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            source.SetResult(value);
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }
    }
}
