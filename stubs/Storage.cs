// Stand-in for the Xbox 360 storage (XNA 3.1 Microsoft.Xna.Framework.Storage): the one storage
// device is a folder on disk, GAMEFINDER_STORAGE if set, else GameFinder under the user's local
// application data; each container is a subfolder of it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        string folder;

        internal StorageDevice()
        {
            folder = System.Environment.GetEnvironmentVariable("GAMEFINDER_STORAGE");
            if (string.IsNullOrEmpty(folder))
                folder = System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.LocalApplicationData), "GameFinder");
        }

        public bool IsConnected { get { return true; } }

        /// <summary>
        /// Opens the container, creating its folder if needed.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(System.IO.Path.Combine(folder, titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// The container's folder.
        /// </summary>
        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
