using System.IO;

namespace ZALNERO.Atlas.GDT.Utils
{
    /// <summary>
    /// Creates watchers over System.IO.FileSystemWatcher; a missing folder is created first.
    /// </summary>
    public class FileSystemWatcherFactory : IFileSystemWatcherFactory
    {
        public IFileSystemWatcher Create(string path)
        {
            Directory.CreateDirectory(path);
            return new SystemFileSystemWatcher(path);
        }

        private class SystemFileSystemWatcher : FileSystemWatcher, IFileSystemWatcher
        {
            public SystemFileSystemWatcher(string path)
                : base(path)
            {
            }
        }
    }
}
