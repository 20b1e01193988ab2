/*
 * Keeps a file watcher's on/off state behind IsProcessing and hands it the import folder and file
 * pattern whenever those settings change. Switching the state writes one message to the log and
 * the history, then raises PropertyChanged. Setting the value it already has does nothing.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using GDT.Localization;
using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.GDT.Utils;
using ZALNERO.Atlas.Log;

namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// Starts and stops the watching of the import folder; each change is logged and goes into the
    /// history. The import folder and file pattern set on the settings page reach the watcher.
    /// </summary>
    public class ProcessingModeService : IProcessingModeService
    {
        private readonly IFileSystemWatcher watcher;
        private readonly IHistoryModel historyModel;
        private readonly GdtSettingsModel settingsModel;

        public ProcessingModeService(IFileSystemWatcher watcher, IHistoryModel historyModel, GdtSettingsModel settingsModel)
        {
            this.watcher = watcher;
            this.historyModel = historyModel;
            this.settingsModel = settingsModel;
            // The watcher follows only later changes of ImportDirectory or ImportFileName; values
            // that are already set when the service is built are not copied to it here.
            settingsModel.PropertyChanged += SettingsModelOnPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsProcessing
        {
            get => watcher.EnableRaisingEvents;
            set
            {
                // Returning early stops a repeated start or stop from logging a second time and
                // from raising PropertyChanged.
                if (watcher.EnableRaisingEvents == value)
                {
                    return;
                }

                watcher.EnableRaisingEvents = value;
                var message = value
                    ? string.Format(Resources.FileHandler_InfoFormat_GdtWatchingPathForFiles, watcher.Path, watcher.Filter)
                    : string.Format(Resources.FileHandler_InfoFormat_GdtWatcherStoppedForPath, watcher.Path);
                // Info takes a format string, so braces in the path or filter are doubled first;
                // the history gets the message unchanged.
                LogManager.GetLog().Info(Tools.HelperMethods.EscapeCurlyBraces(message));
                historyModel.LogMessage(message);
                OnPropertyChanged();
            }
        }

        private void SettingsModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(GdtSettingsModel.ImportDirectory):
                    // FileSystemWatcher rejects a Path that does not exist, so the folder is
                    // created before it is assigned.
                    Directory.CreateDirectory(settingsModel.ImportDirectory);
                    watcher.Path = settingsModel.ImportDirectory;
                    break;
                case nameof(GdtSettingsModel.ImportFileName):
                    watcher.Filter = settingsModel.ImportFileName;
                    break;
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the name IsProcessing when the setter calls this.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
