using System.ComponentModel;
using System.Runtime.CompilerServices;
using GDT.Localization;
using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.GDT.Utils;
using ZALNERO.Atlas.Log;

namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Starts and stops the watching of the import folder; each change is logged and goes into the
    /// history.
    /// </summary>
    public class ProcessingModeService : IProcessingModeService
    {
        private readonly IFileSystemWatcher watcher;
        private readonly IHistoryModel historyModel;

        public ProcessingModeService(IFileSystemWatcher watcher, IHistoryModel historyModel)
        {
            this.watcher = watcher;
            this.historyModel = historyModel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsProcessing
        {
            get => watcher.EnableRaisingEvents;
            set
            {
                if (watcher.EnableRaisingEvents == value)
                {
                    return;
                }

                watcher.EnableRaisingEvents = value;
                var message = value
                    ? string.Format(Resources.FileHandler_InfoFormat_GdtWatchingPathForFiles, watcher.Path, watcher.Filter)
                    : string.Format(Resources.FileHandler_InfoFormat_GdtWatcherStoppedForPath, watcher.Path);
                LogManager.GetLog().Info(Tools.HelperMethods.EscapeCurlyBraces(message));
                historyModel.LogMessage(message);
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
