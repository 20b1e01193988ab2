/*
 * Creates an IFileSystemWatcher for the given path.
 */
namespace ZALNERO.Atlas.GDT.Utils
{
    public interface IFileSystemWatcherFactory
    {
        IFileSystemWatcher Create(string path);
    }
}
