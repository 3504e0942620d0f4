// Stands in for XNA's Microsoft.Xna.Framework.Storage: the storage device is a folder (env XNA_STORAGE_DIR).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly string folder = Environment.GetEnvironmentVariable("XNA_STORAGE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SavedGames");

        internal StorageDevice()
        {
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Always true here, while XNA's reports false once the device has been removed.
        /// </summary>
        public bool IsConnected => true;

        public long FreeSpace => new DriveInfo(folder).AvailableFreeSpace;

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(folder, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }
}
