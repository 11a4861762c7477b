// Stand-in for XNA's Microsoft.Xna.Framework.Storage (the Xbox storage device), which no package has. The one
// device is this computer's disk: a container is a folder, named by its display name, under the user's local
// application data folder ($XDG_DATA_HOME or ~/.local/share), and its files are real files in it.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        static string Root { get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify); } }

        public bool IsConnected { get { return Directory.Exists(Root); } }

        /// <summary>
        /// There is only one device, so the selector completes at once with it.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Task.FromResult(new StorageDevice());
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Task.FromResult(new StorageContainer(Directory.CreateDirectory(Path.Combine(Root, displayName)).FullName));
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string Folder;

        internal StorageContainer(string folder)
        {
            Folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(Folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(Folder, file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(Folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(Folder, file), mode);
        }

        public void Dispose()
        {
        }
    }
}
