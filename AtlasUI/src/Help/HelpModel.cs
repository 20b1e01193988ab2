using System.Diagnostics;
using System.IO;
using ZALNERO.Atlas.Log;

namespace ZALNERO.Atlas.UI.Help
{
    /// <summary>
    /// Opens the program's manual, a file, with the program the system has for its kind. A manual
    /// that is not there is logged as a warning.
    /// </summary>
    public class HelpModel
    {
        public HelpModel(string manualPath)
        {
            ManualPath = manualPath;
        }

        public string ManualPath { get; }

        public void Open()
        {
            if (!File.Exists(ManualPath))
            {
                LogManager.GetLog().Warn("The manual {0} was not found.", ManualPath);
                return;
            }

            Process.Start(new ProcessStartInfo(ManualPath) { UseShellExecute = true });
        }
    }
}
