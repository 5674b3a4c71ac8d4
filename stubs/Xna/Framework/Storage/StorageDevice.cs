// Stands in for XNA 3.1's StorageDevice and StorageContainer (Microsoft.Xna.Framework.Storage).
// Not Microsoft's code. A device is a folder on this machine (Guide's selector names it); each
// container is a subfolder of it, and the game reads and writes its own files there.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly string folder;

        internal StorageDevice(string folder) { this.folder = folder; }

        public bool IsConnected { get { return Directory.Exists(folder); } }

        public StorageContainer OpenContainer(string titleName)
        {
            if (!IsConnected) throw new InvalidOperationException("The storage device is not connected.");
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(folder, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        public string Path { get; private set; }

        // The game's own files are closed by the game; a folder holds nothing open.
        public void Dispose() { }
    }
}
