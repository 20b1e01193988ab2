/*
 * Holds the GDT import and export options that CustomProperties saves as XML. The parameterless
 * constructor sets the defaults, and XmlSerializer also calls it before it overwrites properties
 * with stored values. Because of that, building an instance, including during deserialization,
 * creates the default Import and Export subfolders under the GDT data folder when they are
 * missing.
 */
using System;
using System.IO;
using ZALNERO.Atlas.GDT.Model;

namespace ZALNERO.Atlas.GDT.Logic
{
    [Serializable]
    public class GDTSettings
    {
        public GDTSettings()
        {
            ExportFileName = "Client.001";
            ImportDirectory = Path.Combine(GdtTools.GdtFolderPath, @"Import\");
            ExportDirectory = Path.Combine(GdtTools.GdtFolderPath, @"Export\");
            ManualImportDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            ManualExportDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // A wildcard pattern rather than a single name; FileHandler uses it as the watcher
            // filter.
            ImportFileName = "*.gdt";
            UsePersonIdOnly = true;
            UseStrictValidation = false;
            ShowImportWindow = true;
            GdtLabels = new GdtLabel[0];

            // Only the default paths are created here; directories taken from a loaded XML file
            // are not created by this constructor.
            if (!Directory.Exists(ImportDirectory))
            {
                Directory.CreateDirectory(ImportDirectory);
            }

            if (!Directory.Exists(ExportDirectory))
            {
                Directory.CreateDirectory(ExportDirectory);
            }
        }

        public string ExportFileName { get; set; }

        public string ImportDirectory { get; set; }

        public string ExportDirectory { get; set; }

        public string ManualImportDirectory { get; set; }

        public string ManualExportDirectory { get; set; }

        public bool UsePersonIdOnly { get; set; }

        public bool UseStrictValidation { get; set; }

        public bool ShowImportWindow { get; set; }

        public string ImportFileName { get; set; }

        public GdtLabel[] GdtLabels { get; set; }
    }
}
