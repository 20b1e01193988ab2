/*
 * Reports each new file that matches the configured import pattern, and each path passed to
 * ManualImport, through the GdtFileFound event. Handlers run on the dispatcher captured when the
 * handler was built. The injected watcher is left with EnableRaisingEvents false, so no Created
 * notifications arrive until it is switched on. Dispose releases the watcher.
 */
using System;
using System.IO;
using System.Windows.Threading;
using ZALNERO.Atlas.GDT.Utils;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;

namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Turns new files in the watched folder, and files picked by hand, into one GdtFileFound
    /// event.
    /// </summary>
    public class FileHandler : IDisposable
    {
        private readonly IFileSystemWatcher fileSystemWatcher;
        // The thread that created the handler (the UI thread) receives the event.
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private ILog log;

        public FileHandler(IFileSystemWatcher fileSystemWatcher)
        {
            this.fileSystemWatcher = fileSystemWatcher;
            // The filter is read from the persisted settings; its default "*.gdt" limits Created
            // notifications to files with that extension.
            this.fileSystemWatcher.Filter = CustomProperties<GDTSettings>.Settings.Default.ImportFileName;
            // Only file-name and last-write changes are watched, and of the watcher's events only
            // Created is handled.
            this.fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            this.fileSystemWatcher.EnableRaisingEvents = false;
            this.fileSystemWatcher.Created += WatcherOnCreated;
            log = LogManager.GetLog();
        }

        public void Dispose()
        {
            fileSystemWatcher.Dispose();
        }

        public event EventHandler<FileInfo> GdtFileFound;

        public void ManualImport(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            if (GdtFileFound != null)
            {
                // Dispatcher.Invoke is synchronous, so the caller waits until every handler has
                // finished; with no subscribers nothing is invoked.
                dispatcher.Invoke(GdtFileFound, DispatcherPriority.Normal, this, fileInfo);
            }
        }

        private void WatcherOnCreated(object sender, FileSystemEventArgs fileSystemEventArgs)
        {
            var fileInfo = new FileInfo(fileSystemEventArgs.FullPath);
            if (GdtFileFound != null)
            {
                // Watcher callbacks can come from another thread; invoking through the dispatcher
                // runs the handlers on the captured thread.
                dispatcher.Invoke(GdtFileFound, DispatcherPriority.Normal, this, fileInfo);
            }
        }
    }
}
