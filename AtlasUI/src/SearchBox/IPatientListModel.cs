using System.ComponentModel;
using System.Linq;
using ZALNERO.Atlas.Adapter.DataService;

namespace ZALNERO.Atlas.UI.SearchBox
{
    /// <summary>
    /// Adds patient permissions and edits to the search contract.
    /// </summary>
    public interface IPatientListModel : ISearchableQuery<Patient>, INotifyPropertyChanged
    {
        bool HasCreatePatientPermission { get; }
        bool HasUpdatePatientPermission { get; }
        bool HasDeletePatientPermission { get; }
        /// <summary>
        /// Returns an IQueryable, so filters that callers add compose into the query, which runs
        /// only when enumerated.
        /// </summary>
        IQueryable<Patient> GetAllPatients();
        void DeletePatientData(Patient patient);

        /// <summary>
        /// Refreshs the image on a patient, if the patient has one.
        /// </summary>
        /// <param name="patient">The patient.</param>
        void LoadImageOnPatient(Patient patient);

        /// <summary>
        /// Gets the patient with the given Id. 
        /// </summary>
        /// <param name="Id">The patients id.</param>
        /// <returns>the patient with the given id</returns>
        Patient GetIdPatient(int Id);

        /// <summary>
        /// appList is assigned on every return, as with any out parameter.
        /// </summary>
        bool HasApplicationLock(bool needPendingPatientChangeBroadcast, out string appList);

        bool HasUnsavedData(bool needPendingPatientChangeBroadcast, out string appList);

        bool HasUnsavedDataOrApplicationLock(out string appList);
    }
}
