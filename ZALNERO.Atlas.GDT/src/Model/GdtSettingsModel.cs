/*
 * Holds the GDT integration settings in memory, loading them from the
 * CustomProperties<GDTSettings> default store when constructed and writing them back whenever they
 * change. Most setters go through SetField, which raises PropertyChanged only on a real change.
 * The constructor subscribes its own PropertyChanged event to SaveSettings, so every raised change
 * rewrites and saves the whole persisted set. AddGdtLabel and RemoveGdtLabel edit the label list,
 * save, and then raise a change for GdtLabels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;

namespace ZALNERO.Atlas.GDT.Model
{
	public class GdtSettingsModel : INotifyPropertyChanged, IGdtSettingsModel
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// A copy of the stored labels, taken with ToList in the constructor; the label methods
		/// change it, and SaveSettings writes it back as an array.
		/// </summary>
		private readonly IList<GdtLabel> gdtLabels;
		private readonly ILog log;

		private string exportDirectory;
		private string exportFileName;
		private string importDirectory;
		private string importFileName;
		private string manualExportDirectory;
		private string manualImportDirectory;
		private bool showImportWindow;
		/// <summary>
		/// ShowPatientImportButton and ShowPatientExportButton are neither read nor written by the
		/// store, so they start false on every construction and live only in memory.
		/// </summary>
		private bool showPatientExportButton;
		private bool showPatientImportButton;
		private bool usePersonIdOnly;
		private bool useStrictValidation;

		public IEnumerable<GdtLabel> GdtLabels => gdtLabels;

		public string ImportDirectory
		{
			get => importDirectory;
			set => SetField(ref importDirectory, value);
		}

		public string ExportDirectory
		{
			get => exportDirectory;
			set => SetField(ref exportDirectory, value);
		}

		public string ManualImportDirectory
		{
			get => manualImportDirectory;
			set => SetField(ref manualImportDirectory, value);
		}

		public string ManualExportDirectory
		{
			get => manualExportDirectory;
			// Unlike the other setters, this one has no equality check, so assigning the same path
			// still raises PropertyChanged and therefore saves.
			set
			{
				manualExportDirectory = value;
				OnPropertyChanged();
			}
		}

		public string ImportFileName
		{
			get => importFileName;
			set => SetField(ref importFileName, value);
		}

		public string ExportFileName
		{
			get => exportFileName;
			set => SetField(ref exportFileName, value);
		}

		public bool UsePersonIdOnly
		{
			get => usePersonIdOnly;
			set => SetField(ref usePersonIdOnly, value);
		}

		public bool UseStrictValidation
		{
			get => useStrictValidation;
			set => SetField(ref useStrictValidation, value);
		}

		public bool ShowImportWindow
		{
			get => showImportWindow;
			set => SetField(ref showImportWindow, value);
		}

		public bool ShowPatientImportButton
		{
			get => showPatientImportButton;
			set => SetField(ref showPatientImportButton, value);
		}

		public bool ShowPatientExportButton
		{
			get => showPatientExportButton;
			set => SetField(ref showPatientExportButton, value);
		}

		public GdtSettingsModel()
		{
			log = LogManager.GetLog();

			// Environment variables are expanded on load, and SaveSettings later writes the
			// expanded text back. For example, a stored %TEMP%\gdt is persisted as the resolved
			// path after the first save.
			ImportDirectory = Environment.ExpandEnvironmentVariables(CustomProperties<GDTSettings>.Settings.Default.ImportDirectory);
			ExportDirectory = Environment.ExpandEnvironmentVariables(CustomProperties<GDTSettings>.Settings.Default.ExportDirectory);
			// Manual directories and file names are taken as stored, without expansion.
			ManualImportDirectory = CustomProperties<GDTSettings>.Settings.Default.ManualImportDirectory;
			ManualExportDirectory = CustomProperties<GDTSettings>.Settings.Default.ManualExportDirectory;
			ImportFileName = CustomProperties<GDTSettings>.Settings.Default.ImportFileName;
			ExportFileName = CustomProperties<GDTSettings>.Settings.Default.ExportFileName;
			UsePersonIdOnly = CustomProperties<GDTSettings>.Settings.Default.UsePersonIdOnly;
			UseStrictValidation = CustomProperties<GDTSettings>.Settings.Default.UseStrictValidation;
			ShowImportWindow = CustomProperties<GDTSettings>.Settings.Default.ShowImportWindow;
			ShowPatientImportButton = false;
			showPatientExportButton = false;

			gdtLabels = CustomProperties<GDTSettings>.Settings.Default.GdtLabels.ToList();
			// This is subscribed only after every field is loaded. The setters above raise
			// PropertyChanged while no handler is attached, so loading saves nothing. Subscribing
			// earlier would run SaveSettings while gdtLabels is still null, and ToArray would
			// throw.
			PropertyChanged += (sender, args) => { SaveSettings(); };
		}

		public bool AddGdtLabel(Guid application, Guid module, string moduleName, string label, string argument)
		{
			// A null or empty label, or a null argument, is rejected with false. An empty argument
			// or a null moduleName is accepted, and duplicates are not checked.
			if (string.IsNullOrEmpty(label))
				return false;

			if (argument == null)
				return false;

			GdtLabel gdtLabel = new GdtLabel
			{
				ApplicationGuid = application, 
				ModuleGuid = module, 
				ModuleName = moduleName, 
				Label = label, 
				Argument = argument
			};

			gdtLabels.Add(gdtLabel);
			SaveSettings();
			// Raising this also runs the constructor's SaveSettings handler, so the settings are
			// saved a second time.
			OnPropertyChanged(nameof(GdtLabels));

			return true;
		}

		public bool RemoveGdtLabel(GdtLabel label)
		{
			// Removes the first element equal to label under GdtLabel's equality. A label that is
			// not in the list leaves it unchanged, yet the method still saves and returns true.
			gdtLabels.Remove(label);
			SaveSettings();
			OnPropertyChanged(nameof(GdtLabels));
			return true;
		}

		/// <summary>
		/// Writes every persisted value, not just the one that changed, then saves the store. It
		/// runs on each raised PropertyChanged and from the label methods.
		/// </summary>
		private void SaveSettings()
		{
			CustomProperties<GDTSettings>.Settings.Default.ImportDirectory = ImportDirectory;
			CustomProperties<GDTSettings>.Settings.Default.ExportDirectory = ExportDirectory;
			CustomProperties<GDTSettings>.Settings.Default.ManualImportDirectory = ManualImportDirectory;
			CustomProperties<GDTSettings>.Settings.Default.ManualExportDirectory = ManualExportDirectory;
			CustomProperties<GDTSettings>.Settings.Default.ImportFileName = ImportFileName;
			CustomProperties<GDTSettings>.Settings.Default.ExportFileName = ExportFileName;
			CustomProperties<GDTSettings>.Settings.Default.UsePersonIdOnly = UsePersonIdOnly;
			CustomProperties<GDTSettings>.Settings.Default.UseStrictValidation = UseStrictValidation;
			CustomProperties<GDTSettings>.Settings.Default.ShowImportWindow = ShowImportWindow;
			CustomProperties<GDTSettings>.Settings.Default.GdtLabels = GdtLabels.ToArray();

			CustomProperties<GDTSettings>.Settings.Save();
		}

		private void SetField<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
		{
			// For example, setting UsePersonIdOnly to true while it is already true returns here,
			// so no event fires and nothing is saved. Strings compare by value.
			if (EqualityComparer<T>.Default.Equals(field, newValue)) return;

			field = newValue;
			OnPropertyChanged(propertyName);
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
