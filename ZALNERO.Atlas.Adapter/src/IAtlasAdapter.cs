using System;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
    /// <summary>
    /// The connection to the Atlas server: its data (Entities), its coordination service
    /// (Service), and the changes it reports.
    /// </summary>
    public interface IAtlasAdapter
    {
        Entities Entities { get; }

        IAtlasService Service { get; }

        /// <summary>The logged-in user, or null when nobody is logged in.</summary>
        User CurrentUser { get; }

        Patient CurrentPatient { get; }

        /// <summary>The examiner of the logged-in user, or null.</summary>
        Examiner CurrentExaminer { get; }

        bool ConnectedRemotely { get; }

        ConnectionError ConnectionError { get; }

        event EventHandler<int> UserChanged;

        event EventHandler<int> ClinicChanged;

        event EventHandler<IHaveChanged> DataChanged;

        event EventHandler<bool> DatabaseConnectedChanged;

        /// <summary>Starts the registered application's executable with the arguments.</summary>
        void StartApplication(Guid applicationGuid, string arguments);

        /// <summary>The longest value a text property of an entity type takes, or null when not known.</summary>
        int? GetMaxLength(string entityType, string propertyName);
    }

    /// <summary>
    /// Where a setting is kept: for the application, the database, the user, or this computer.
    /// </summary>
    public enum SettingScope
    {
        Application,
        Database,
        User,
        Local
    }

    /// <summary>
    /// Keeps named values per scope.
    /// </summary>
    public interface ISettingsHelper
    {
        /// <summary>Raised with the setting's name when a Database setting was changed.</summary>
        event EventHandler<string> DatabaseSettingsChanged;

        bool Exists(string name, SettingScope scope);

        T GetSetting<T>(string name, SettingScope scope);

        void SetSetting(object sender, string name, SettingScope scope, object value);
    }
}

namespace ZALNERO.Atlas.Interface
{
    using ZALNERO.Atlas.Adapter;

    /// <summary>
    /// A model that hands out the adapter when it is first needed.
    /// </summary>
    public interface IAdapterModel
    {
        IAtlasAdapter Adapter { get; }
    }
}
