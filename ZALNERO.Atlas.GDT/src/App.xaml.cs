/*
 * The start of the GDT module: one instance at a time, the log, the adapter connected to the Atlas
 * server named in the configuration file, the models, the watcher of the import folder and the
 * processing, the registrations that the views resolve, and the main window.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using SELDAVEX.Common.UI;
using SELDAVEX.Common.UI.Resources;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.GDT.Utils;
using ZALNERO.Atlas.GDT.View;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;
using ZALNERO.Atlas.MVVM;
using ZALNERO.Atlas.Tools.Settings;
using ZALNERO.Atlas.UI;
using ZALNERO.Atlas.UI.Help;
using Texts = GDT.Localization.Resources;

namespace ZALNERO.Atlas.GDT
{
    public partial class App
    {
        /// <summary>
        /// Kept in a field so the named mutex stays open for as long as this instance runs.
        /// </summary>
        private Mutex singleInstance;
        private FileHandler fileHandler;
        private AtlasAdapter adapter;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The Local\ prefix limits the name to the current session. When isFirst is false,
            // another instance already holds the name, so this one shows a message and shuts down
            // before anything else is created.
            singleInstance = new Mutex(true, "Local\\ZALNERO.Atlas.GDT", out var isFirst);
            if (!isFirst)
            {
                MessageDialog.Show(Texts.App_InfoFormat_AnotherInstanceRunning, Texts.App_InfoHeader_MultipleAttempt, DialogButtons.Ok, DialogIcon.Info);
                Shutdown();
                return;
            }

            var log = new TraceSourceLog("ZALNERO.Atlas.GDT");
            // Set before any model is built, because GdtProcessor takes LogManager.GetLog() in a
            // field initializer.
            LogManager.GetLog = () => log;

            adapter = new AtlasAdapter(new Uri(ConfigurationManager.AppSettings["AtlasServerUri"]));
            // There is no return after this, so once HandleNoConnection returns, startup goes on
            // with the unconnected adapter.
            if (!adapter.ConnectedRemotely)
            {
                ExceptionHandler.HandleNoConnection(adapter.ConnectionError);
            }

            var settingsHelper = new SettingsHelper(adapter, "GDT", Path.Combine(GdtTools.GdtFolderPath, "LocalSettings.xml"));
            // Settings are read through the adapter, so this must follow the adapter's
            // construction. The culture it gives is then handed to DbConnectionHandler.
            var culture = ApplyStoredCulture(settingsHelper);
            DbConnectionHandler.Initialize(adapter, culture);

            var historyModel = new HistoryModel();
            var settingsModel = new GdtSettingsModel();
            var hostModel = new GdtHostModel(adapter, historyModel, new DbLog(adapter));
            // The import folder is read once here; a later change of the setting does not move
            // this watcher.
            var watcher = new FileSystemWatcherFactory().Create(settingsModel.ImportDirectory);
            fileHandler = new FileHandler(watcher);
            var processor = new GdtProcessor(adapter, hostModel, settingsModel, historyModel, ConfirmImport, Notify);
            // Subscribed before the main window shows, so the processor handles every file that
            // FileHandler reports.
            fileHandler.GdtFileFound += processor.OnGdtFileFound;

            // Every registration precedes CollectViewAndViewModelMappings and the main window, so
            // views resolved later find these instances.
            IoCBuilder.RegisterInstance<IAtlasAdapter>(adapter);
            IoCBuilder.RegisterInstance<ISettingsHelper>(settingsHelper);
            IoCBuilder.RegisterInstance(new HelpModel(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ManualFileName"])));
            IoCBuilder.RegisterInstance<IHistoryModel>(historyModel);
            IoCBuilder.RegisterInstance<IGdtSettingsModel>(settingsModel);
            IoCBuilder.RegisterInstance<IGdtHostModel>(hostModel);
            IoCBuilder.CollectViewAndViewModelMappings();

            // The same watcher is shared with FileHandler, and processing is on from the start.
            var processingMode = new ProcessingModeService(watcher, historyModel, settingsModel) { IsProcessing = true };
            MainWindow = new MainWindow(processingMode, settingsModel, new NavigationLogic(KnownNavigation.Gdt), new GdtNavigationModel(KnownNavigation.Gdt),
                fileHandler, hostModel, processor);
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Null-conditional because the second-instance branch calls Shutdown before either
            // field is set.
            fileHandler?.Dispose();
            adapter?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Applies the interface language stored for the module, or stores the current one.
        /// </summary>
        private static CultureInfo ApplyStoredCulture(ISettingsHelper settingsHelper)
        {
            // On the first run nothing is stored, so the current UI culture's name is saved and
            // that culture is returned unchanged.
            var stored = settingsHelper.GetSetting<string>("SelectedCulture", SettingScope.Application);
            if (stored == null)
            {
                settingsHelper.SetSetting(null, "SelectedCulture", SettingScope.Application, CultureInfo.CurrentUICulture.Name);
                return CultureInfo.CurrentUICulture;
            }

            // A stored name such as "de-DE" is rebuilt into its culture. Only the resources and
            // the current thread's UI culture are switched; CurrentCulture, which governs number
            // and date formatting, stays as it was.
            var culture = new CultureInfo(stored);
            Texts.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            return culture;
        }

        private static bool ConfirmImport(Patient patient)
        {
            // Only Yes confirms. Any other result makes ImportPatient give null, so the patient is
            // neither created nor updated.
            return MessageDialog.Show($"{patient.FirstName} {patient.LastName} ({patient.Pid})", Texts.App_InfoHeader_ModuleTitle,
                DialogButtons.YesNo, DialogIcon.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes;
        }

        private static void Notify(string message, string header)
        {
            MessageDialog.Show(message, header, DialogButtons.Ok, DialogIcon.Warning);
        }
    }
}
