using System;
using System.Configuration;

namespace ZALNERO.Atlas.GDT.Properties
{
    /// <summary>
    /// The program's own settings, kept in its configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>How long a new import file is tried again while its sender still holds it.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("00:00:10")]
        public TimeSpan ImportFileRetryTimeout => (TimeSpan)this[nameof(ImportFileRetryTimeout)];
    }
}
