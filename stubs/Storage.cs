// Replacement for Microsoft.Xna.Framework.Storage, which MonoGame does not have. The device
// selector completes at once; a container is a folder under the storage root, which is the
// ROLLING_THUNDER_STORAGE environment variable or, when it is unset, the user's local application
// data folder. Files are real files. Only the members the game calls exist.
namespace Microsoft.Xna.Framework.Storage
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>The place where containers live.</summary>
    public sealed class StorageDevice
    {
        private readonly string m_root;

        private StorageDevice(string root)
        {
            m_root = root;
        }

        /// <summary>The storage root: the setting, or the local application data folder.</summary>
        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ROLLING_THUNDER_STORAGE");
                return string.IsNullOrEmpty(root) ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create) : root;
            }
        }

        public bool IsConnected { get { return Directory.Exists(m_root); } }

        /// <summary>Chooses the device at the storage root at once.</summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Complete(Root, callback);
        }

        /// <summary>Creates the root folder and returns its device.</summary>
        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            string root = ((Task<string>)result).Result;
            Directory.CreateDirectory(root);
            return new StorageDevice(root);
        }

        /// <summary>Opens (creating if needed) the container folder of that name.</summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Complete(Path.Combine(m_root, displayName), callback);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            string folder = ((Task<string>)result).Result;
            Directory.CreateDirectory(folder);
            return new StorageContainer(folder);
        }

        private static IAsyncResult Complete(string path, AsyncCallback callback)
        {
            Task<string> task = Task.FromResult(path);
            if (callback != null)
                callback(task);
            return task;
        }
    }

    /// <summary>A folder of save files.</summary>
    public sealed class StorageContainer : IDisposable
    {
        private readonly string m_folder;
        private bool m_disposed;

        internal StorageContainer(string folder)
        {
            m_folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(PathOf(file), mode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(PathOf(file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(PathOf(file));
        }

        /// <summary>A disposed container does no more file work.</summary>
        public void Dispose()
        {
            m_disposed = true;
        }

        private string PathOf(string file)
        {
            if (m_disposed)
                throw new ObjectDisposedException(GetType().Name);
            return Path.Combine(m_folder, file);
        }
    }
}
