/*
 * Main window whose handlers start and stop the watching, import a chosen GDT file by hand and
 * export the current patient. It is its own DataContext, so the XAML binds to the services passed
 * to the constructor.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Microsoft.Win32;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.Interface;
using Texts = GDT.Localization.Resources;

namespace ZALNERO.Atlas.GDT.View
{
    /// <summary>
    /// The window binds to itself: the processing mode, the settings model and the settings
    /// navigation.
    /// </summary>
    public partial class MainWindow
    {
        private readonly FileHandler fileHandler;
        private readonly IGdtHostModel hostModel;
        private readonly GdtProcessor processor;

        public MainWindow(IProcessingModeService processingMode, IGdtSettingsModel settingsModel, INavigationLogic navigationLogic, INavigationModel navigationModel,
            FileHandler fileHandler, IGdtHostModel hostModel, GdtProcessor processor)
        {
            ProcessingMode = processingMode;
            SettingsModel = settingsModel;
            NavigationLogic = navigationLogic;
            NavigationModel = navigationModel;
            this.fileHandler = fileHandler;
            this.hostModel = hostModel;
            this.processor = processor;
            // All properties are assigned before InitializeComponent and DataContext is set after
            // it, so the first binding already finds them.
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>Turns a yes/no value into its opposite.</summary>
        public static IValueConverter Not { get; } = new NotConverter();

        public IProcessingModeService ProcessingMode { get; }

        public IGdtSettingsModel SettingsModel { get; }

        public INavigationLogic NavigationLogic { get; }

        public INavigationModel NavigationModel { get; }

        /// <summary>
        /// IsProcessing ignores a value it already has, so a second click on start logs nothing.
        /// </summary>
        private void StartOnClick(object sender, RoutedEventArgs e) => ProcessingMode.IsProcessing = true;

        private void StopOnClick(object sender, RoutedEventArgs e) => ProcessingMode.IsProcessing = false;

        /// <summary>A GDT file picked in the manual import folder goes the way of a watched one.</summary>
        private void ImportOnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = SettingsModel.ManualImportDirectory,
                Filter = Texts.NotifyIconViewModel_Info_GdtFiles + "|" + Texts.NotifyIconViewModel_Info_AllFiles
            };
            // ShowDialog returns a nullable bool, and only true goes on to the import; false and
            // null mean no file was confirmed.
            if (dialog.ShowDialog(this) == true)
            {
                fileHandler.ManualImport(dialog.FileName);
            }
        }

        /// <summary>The selected patient is written as a TransferData set into the manual export folder.</summary>
        private void ExportOnClick(object sender, RoutedEventArgs e)
        {
            var patient = hostModel.CurrentPatient;
            // With no current patient the click does nothing.
            if (patient != null)
            {
                processor.ExportPatient(patient, null, SettingsModel.ManualExportDirectory);
            }
        }

        private class NotConverter : IValueConverter
        {
            /// <summary>
            /// Anything but a boxed true, null included, becomes true: true gives false, and false
            /// or null gives true. ConvertBack follows the same rule.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);
        }
    }
}
