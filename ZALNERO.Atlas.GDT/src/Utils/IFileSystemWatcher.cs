/*
 * Describes a disposable directory watcher whose properties and events match
 * System.IO.FileSystemWatcher by name and type, so callers can hold this interface instead of the
 * concrete class.
 */
using System;
using System.IO;

namespace ZALNERO.Atlas.GDT.Utils
{
    public interface IFileSystemWatcher : IDisposable
    {
        string Path { get; set; }
        NotifyFilters NotifyFilter { get; set; }
        bool EnableRaisingEvents { get; set; }
        string Filter { get; set; }
        bool IncludeSubdirectories { get; set; }

        event FileSystemEventHandler Changed;
        event FileSystemEventHandler Created;
        event FileSystemEventHandler Deleted;
        event ErrorEventHandler Error;
    }
}
