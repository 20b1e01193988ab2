using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZALNERO.Atlas.GDT.Model
{
    /// <summary>
    /// Interface definition for the history model.
    /// </summary>
    public interface IHistoryModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the current history.
        /// </summary>
        IEnumerable<Tuple<String, String, Int32>> Entries { get; }

        /// <summary>
        /// Logs the import of an invalid gdt set.
        /// </summary>
        /// <param name="gdtType">The invalid gdt set.</param>
        void LogInvalidGdtSet(GdtType gdtType);

        /// <summary>
        /// Logs the import of a not strictly conform gdt set.
        /// </summary>
        /// <param name="gdtSet">The gdt set.</param>
        void LogNotStrictlyValidGdtSet(GdtSet gdtSet);

        /// <summary>
        /// Logs the import of a patient.
        /// </summary>
        /// <param name="patient">The imported patient.</param>
        void LogImport(Patient patient);

        /// <summary>
        /// Logs the selection of a patient.
        /// </summary>
        /// <param name="patient">The selected patient.</param>
        void LogSelect(Patient patient);

        /// <summary>
        /// Logs the update of a patient's profile.
        /// </summary>
        /// <param name="patient">The updated patient.</param>
        void LogUpdate(Patient patient);

        /// <summary>
        /// Logs the selection of a session.
        /// </summary>
        /// <param name="session">The selected session.</param>
        void LogSelect(Session session);

        /// <summary>
        /// Logs the export of a patient.
        /// </summary>
        /// <param name="patient">The exported patient.</param>
        void LogExport(Patient patient);

        /// <summary>
        /// Logs the export of a session.
        /// </summary>
        /// <param name="session">The exported session.</param>
        void LogExport(Session session);

        /// <summary>
        /// Logs the opening of an application.
        /// </summary>
        /// <param name="application">The opened application.</param>
        void LogOpen(IApplication application);

        /// <summary>
        /// Logs that no match for the gdt label was found.
        /// </summary>
        /// <param name="label">The gdt label with no match.</param>
        void LogNoGdtLabelMatch(String label);

        /// <summary>
        /// Logs that no supported application was found for the received ids.
        /// </summary>
        /// <param name="applicationId">The id of the application.</param>
        /// <param name="moduleId">The id of the module.</param>
        void LogNoSupportedApplicationMatch(Guid? applicationId, Guid? moduleId);

        /// <summary>
        /// Logs that no measurement was found for the received dates.
        /// </summary>
        /// <param name="patientId">The patient id.</param>
        /// <param name="dateTime">The timestamp.</param>
        void LogMeasurementNotFound(Int32 patientId, String dateTime);

        /// <summary>
        /// Logs an error while saving a response gdt set.
        /// </summary>
        /// <param name="session">The session the response was created for.</param>
        void LogErrorWritingGdtResponse(Session session);

        /// <summary>
        /// Logs that a file received is no valid gdt set.
        /// </summary>
        void LogInvalidGdtFile();

        /// <summary>
        /// Log a message with the specified id.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <param name="id">The id used to group entries.</param>
        void LogMessage(String message, Int32 id = 0);
    }
}
