namespace ZALNERO.Atlas.Interface
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An application registered with the Atlas service.
    /// </summary>
    public interface IApplication
    {
        Guid Guid { get; }

        string ApplicationName { get; }

        /// <summary>The application's name by culture or language name, such as "de".</summary>
        IDictionary<string, string> LocalizedNames { get; }

        string ExecutablePath { get; }

        bool AllowSwitchPatient { get; }

        bool IsConnected { get; }

        bool HasUnsavedData { get; }
    }

    /// <summary>
    /// The Atlas service that the applications share: who is logged in, the selected clinic,
    /// patient and session, the registered applications and messages to all of them.
    /// </summary>
    public interface IAtlasService
    {
        int CurrentUserId { get; }

        int CurrentClinicId { get; }

        int CurrentPatientId { get; set; }

        int CurrentSessionId { get; set; }

        IEnumerable<IApplication> Applications { get; }

        void BroadCast(string message);

        /// <summary>
        /// Gives the service's part that implements T, or null.
        /// </summary>
        T GetInterface<T>() where T : class;
    }

    /// <summary>
    /// The settings of the Atlas service.
    /// </summary>
    public interface IAtlasServiceSettings
    {
        string DsnString { get; }
    }

    /// <summary>
    /// Why a connection to the Atlas service failed.
    /// </summary>
    public enum ConnectionError
    {
        None,
        Service,
        DataContext,
        Uninstalled,
        AlreadyRunning,
        Disabled,
        License,
        NoDataSourceNamesArePresent,
        DatabaseVersion
    }
}
