using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using hnWin = H.NotifyIcon.TaskbarIcon;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.GDT.Model
{
    /// <summary>
    /// Interface definition for the settings model.
    /// </summary>
    public interface IGdtSettingsModel
    {
        /// <summary>
        /// Gets all gdt labels and their assignment.
        /// </summary>
        IEnumerable<GdtLabel> GdtLabels { get; }

        /// <summary>
        /// Gets or sets the import directory.
        /// </summary>
        string ImportDirectory { get; set; }

        /// <summary>
        /// Gets or sets the export directory.
        /// </summary>
        string ExportDirectory { get; set; }

        /// <summary>
        /// Gets or sets the manual data exchange directory.
        /// </summary>
        string ManualImportDirectory { get; set; }
        /// <summary>
        /// Gets or sets the manual export directory, the outgoing counterpart of
        /// ManualImportDirectory. The two are separate properties and are set independently of each
        /// other and of ExportDirectory.
        /// </summary>
        string ManualExportDirectory { get; set; }

        /// <summary>
        /// Gets or sets the import file name.
        /// </summary>
        string ImportFileName { get; set; }

        /// <summary>
        /// Gets or sets the export file name.
        /// </summary>
        string ExportFileName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether only the patient ID is used to identify patients or both the ID and the name.
        /// </summary>
        bool UsePersonIdOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether GDT sets that are received must conform to the specification or not.
        /// </summary>
        bool UseStrictValidation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the import window is shown or the first patient is imported automatically.
        /// </summary>
        bool ShowImportWindow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has a button for patient import on the main window or not.
        /// </summary>
        bool ShowPatientImportButton { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has a button for patient export on the main window or not.
        /// </summary>
	    bool ShowPatientExportButton { get; set; }

        /// <summary>
        /// Adds a new label to the gdt settings which will assign gdt labels to applications.
        /// </summary>
        /// <param name="application">The id of the application the label should be assigned to.</param>
        /// <param name="module">The id of the module the label should be assigned to.</param>
        /// <param name="moduleName">The name of the module the label should be assigned to.</param>
        /// <param name="label">The label to assign.</param>
        /// <param name="argument">The argument to use.</param>
        /// <returns>Returns true upon success.</returns>
        bool AddGdtLabel(Guid application, Guid module, string moduleName, string label, string argument);

        /// <summary>
        /// Removes the given gdt label from the gdt settings.
        /// </summary>
        /// <param name="label">The label to remove.</param>
        /// <returns>Returns true upon success.</returns>
        bool RemoveGdtLabel(GdtLabel label);

        /// <summary>
        /// Occurs when a setting has changed.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
