/*
 * Describes one connected device application: its name, manufacturer, executable path, identifier
 * string and module names.
 */
namespace ZALNERO.Atlas.GDT.Logic
{
    public class GdtApplication
    {
        public string ApplicationName { get; set; }

        public string Manufacturer { get; set; }

        public string ExecutablePath { get; set; }

        public string Guid { get; set; } 

        /// <summary>
        /// Holds only the module names as strings, and keeps the array reference it is given.
        /// </summary>
        public string[] Modules { get; set; }

        public GdtApplication(string applicationName, string manufacturer, string executablePath, string guid, string[] modules)
        {
            ApplicationName = applicationName;
            Manufacturer = manufacturer;
            ExecutablePath = executablePath;
            Guid = guid;
            Modules = modules;
        }
    }
}
