using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;
using System.Collections.Generic;
using System.Linq;

namespace ZALNERO.Atlas.GDT.Model
{
    /// <summary>
    /// Interface definition for the host model.
    /// </summary>
    public interface IGdtHostModel
    {
        #region Properties

        /// <summary>
        /// Gets the id of the current user.
        /// </summary>
        int CurrentUserId { get; }

        /// <summary>
        /// Gets all available client application services.
        /// </summary>
        IEnumerable<IApplication> Applications { get; }

        /// <summary>
        /// Gets the selected patient or null.
        /// </summary>
        Patient CurrentPatient { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Tries to select the given patient if the current user has permission to view it.
        /// </summary>
        /// <param name="patient">The patient to select.</param>
        /// <returns>Returns true if the patian was selected, otherwise false.</returns>
        bool TrySelectPatient(Patient patient);

        /// <summary>
        /// Creates a new patient with the given information.
        /// </summary>
        /// <param name="patient">The new patient.</param>
        /// <returns>Returns true upon success.</returns>
        bool CreatePatient(Patient patient);

        /// <summary>
        /// Updates the current patient.
        /// </summary>
        /// <param name="patient">The updated patient information.</param>
        /// <returns>Returns true upon success.</returns>
        bool UpdatePatient(Patient patient);

        /// <summary>
        /// Returns the patient with the given information.
        /// </summary>
        /// <param name="pid">The ID of the patient.</param>
        /// <param name="firstName">The first name of the patient.</param>
        /// <param name="lastName">The last name of the patient.</param>
        /// <param name="birthDate">The birth date of the patient.</param>
        /// <returns>Returns a patient with the given profile or null.</returns>
        Patient GetPatient(string pid, string firstName, string lastName, string birthDate);

        /// <summary>
        /// Returns the patient with the given ID.
        /// </summary>
        /// <param name="pid">The ID of the patient.</param>
        /// <returns>Returns a patient with the given ID or null.</returns>
        Patient GetPatient(string pid);

        /// <summary>
        /// Returns all sessions of the given patient.
        /// </summary>
        /// <param name="patientId">The ID of the patient.</param>
        IQueryable<Session> GetSessions(int patientId);

        /// <summary>
        /// Returns the session of the given patient at the given time.
        /// </summary>
        /// <param name="patientId">The ID of the patient.</param>
        /// <param name="createDate">The time of the session to get.</param>
        /// <returns>Returns a session, or null.</returns>
        Session GetSession(int patientId, string createDate);

        /// <summary>
        /// Selects the given session.
        /// </summary>
        /// <param name="session">The session to select.</param>
        void SelectSession(Session session);

        /// <summary>
        /// Deselects the selected session.
        /// </summary>
        void ClearSelectedSession();

        /// <summary>
        /// Starts the application with the given arguments.
        /// </summary>
        /// <param name="application">The application to start.</param>
        /// <param name="args">Arguments passed to the application.</param>
        void StartApplication(IApplication application, string args);
        /// <summary>
        /// Reports whether the current user has permission. Unlike TrySelectPatient, it takes no
        /// patient or session, so its answer cannot depend on a particular record. Any per-patient
        /// check still goes through TrySelectPatient.
        /// </summary>
        bool HasPermission();

        #endregion

    }
}
