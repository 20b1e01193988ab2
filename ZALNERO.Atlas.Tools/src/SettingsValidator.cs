using System.Configuration;
using System.IO;

namespace ZALNERO.Atlas.Tools
{
    /// <summary>
    /// Keeps a copy of the user's configuration file beside it, taken after a setting is saved.
    /// </summary>
    public class SettingsValidator
    {
        public void BackupAppConfig()
        {
            var path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            if (File.Exists(path))
            {
                File.Copy(path, path + ".bak", true);
            }
        }
    }
}
