/*
 * Serves patient queries and deletions over the adapter's entity context and exposes the current
 * user's create, update and delete rights on patients as notifying properties. Both constructors
 * call Initialize, which subscribes to the adapter's user and data changes once per instance and
 * loads the rights at once; later calls to it return immediately. Reads and the audit entry go
 * through TryRepeat with the shared exception handler, and a deletion saves in up to two steps,
 * stopping at the first failed save. The lock and unsaved-data checks can broadcast a pending
 * patient change before reading the application list from the service.
 */
using System.Data.Services.Client;
using System.Linq;
using System.Linq.Expressions;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.UI.SearchBox
{
    public class PatientListModel : SearchableQuery<Patient>, IPatientListModel
    {
        private readonly IDbLog dbLog;
        private readonly ILog log;
        private readonly IPermissions permissions;
        private bool hasCreatePatientPermission;
        private bool hasDeletePatientPermission;
        private bool hasUpdatePatientPermission;
        /// <summary>
        /// Set by the first Initialize call, so the handlers are attached only once however often
        /// Initialize runs.
        /// </summary>
        private bool isInitialized;

        public bool HasCreatePatientPermission
        {
            get => hasCreatePatientPermission;
            private set
            {
                hasCreatePatientPermission = value;
                OnPropertyChanged(nameof(HasCreatePatientPermission));
            }
        }

        public bool HasUpdatePatientPermission
        {
            get => hasUpdatePatientPermission;
            private set
            {
                hasUpdatePatientPermission = value;
                OnPropertyChanged(nameof(HasUpdatePatientPermission));
            }
        }

        public bool HasDeletePatientPermission
        {
            get => hasDeletePatientPermission;
            private set
            {
                hasDeletePatientPermission = value;
                OnPropertyChanged(nameof(HasDeletePatientPermission));
            }
        }
        
        /// <summary>
        /// Read from Adapter on every access, so the base class's searches use whatever entity
        /// context the adapter holds at that moment.
        /// </summary>
        protected override IQueryable<Patient> Queryable => Adapter.Entities.Patient;

        public PatientListModel(IAtlasAdapter adapter, IDbLog dbLog, ILog log, IPermissions permissions) : base(adapter)
        {
            this.dbLog = dbLog;
            this.permissions = permissions;
            this.log = log;
            Initialize();
        }
        public PatientListModel(IAdapterModel adapterModel, IDbLog dbLog, ILog log, IPermissions permissions) : base(adapterModel)
        {
            this.dbLog = dbLog;
            this.permissions = permissions;
            this.log = log;
            Initialize();
        }

        private void Initialize()
        {
            if(isInitialized)
            {
                return;
            }
            isInitialized = true;

            // Switching user always reloads, since the three flags describe the current user.
            Adapter.UserChanged += (object sender, int id) => ReloadPermissions();
            Adapter.DataChanged += AdapterOnDataChanged;
            ReloadPermissions();
        }

        private void AdapterOnDataChanged(object sender, IHaveChanged data)
        {
            // Reloads only for changes to the current user's permissions.
            if(data.UserId == Adapter.CurrentUser.Id && data.PermissionObjectId == (int)Atlas.Interface.PermissionObject.Permission)
            {
                ReloadPermissions();
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged even when the value is unchanged, so a reload always
        /// sends three notifications.
        /// </summary>
        private void ReloadPermissions()
        {
            HasCreatePatientPermission = permissions.HasCreate(Atlas.Interface.PermissionObject.Patient);
            HasUpdatePatientPermission = permissions.HasUpdate(Atlas.Interface.PermissionObject.Patient);
            HasDeletePatientPermission = permissions.HasDelete(Atlas.Interface.PermissionObject.Patient);
        }

        ///<inheritdoc cref="IPatientListModel.GetAllPatients"/>
        public IQueryable<Patient> GetAllPatients()
        {
            Initialize();
            IQueryable<Patient> patients = null;
            // patients is assigned inside the retried action; if no attempt completes the
            // assignment, null is returned.
            QueryExtensions.TryRepeat(() =>
                patients = Adapter.Entities.Patient.Select(p => p), ExceptionHandler.HandleException);
            return patients;
        }

        public Patient GetIdPatient(int Id)
        {
            IQueryable<Patient> patient = null;
            // Where only builds the query; FirstOrDefault runs it outside the retried action and
            // gives null when no patient has that Id.
            QueryExtensions.TryRepeat(() =>
                patient = Adapter.Entities.Patient.Where(p => p.Id == Id), ExceptionHandler.HandleException);
            return patient.FirstOrDefault();
        }

        ///<inheritdoc cref="IPatientListModel.LoadImageOnPatient"/>
        public void LoadImageOnPatient(Patient patient)
        {
            Initialize();
            if(patient == null)
            {
                return;
            }
            // Asks the context to load the property named Files for this entity; a null patient
            // has already returned without logging.
            Adapter.Entities.TryLoadProperty(patient, "Files", ExceptionHandler.HandleException);
            log.Verbose("Loaded image on patient with id {0}", patient.Id);

        }

        ///<inheritdoc cref="IPatientListModel.DeletePatientData"/>
        public void DeletePatientData(Patient patient)
        {
            Initialize();
            // The image reference is cleared and the files are deleted in their own save before
            // the patient is deleted in a second save; a failed save stops the deletion.
            if(patient.Files != null)
            {
                patient.ImageId = null;
                Adapter.Entities.UpdateObject(patient);

                Adapter.Entities.DeleteObject(patient.Files);
                Adapter.Entities.UpdateObject(patient.Files);
                if (!Adapter.Entities.TrySaveChanges(ExceptionHandler.HandleException))
                {
                    return;
                }
            }
            Adapter.Entities.DeleteObject(patient);
            Adapter.Entities.UpdateObject(patient);
            // A failed save deletes nothing, so nothing is recorded as deleted.
            if (!Adapter.Entities.TrySaveChanges(ExceptionHandler.HandleException))
            {
                return;
            }
            // The audit entry reads name, birth date and Pid from the in-memory entity, which
            // still holds them after the delete was saved.
            QueryExtensions.TryRepeat(() => dbLog.Info(Crud.Delete, Atlas.Interface.PermissionObject.Patient, patient.Id,
                AtlasUI.Localization.Resources.PatientListModel_InforFormat_DeletedPatientWithIdentifiers, patient.FirstName, patient.LastName, patient.BirthDate, patient.Pid),
                ExceptionHandler.HandleException);
            log.Info("Deleted patient with id {0}", patient.Id);
        }

        /// <summary>
        /// appList receives the helper's list of applications locking the patient, and true means
        /// that list is non-empty. A null Service skips the broadcast and hands null to the helper.
        /// </summary>
        public bool HasApplicationLock(bool needKnownBroadcast, out string appList)
        {
            if(needKnownBroadcast)
            {
                Adapter.Service?.BroadCast("PENDINGPATIENTCHANGE");
            }
            appList = HelperMethods.ApplicationsLockingPatient(Adapter.Service?.Applications);
            return !string.IsNullOrEmpty(appList);
        }

        /// <summary>
        /// Same flow as HasApplicationLock, but the helper reports applications holding unsaved
        /// data.
        /// </summary>
        public bool HasUnsavedData(bool needKnownBroadcast, out string appList)
        {
            if(needKnownBroadcast)
            {
                Adapter.Service?.BroadCast("PENDINGPATIENTCHANGE");
            }
            appList = HelperMethods.ApplicationsWithUnsavedData(Adapter.Service?.Applications);
            return !string.IsNullOrEmpty(appList);
        }

        public bool HasUnsavedDataOrApplicationLock(out string appList)
        {
            string appListWithUnsavedData = null;
            // The || short-circuits: once a lock is found the unsaved-data check is skipped, and
            // that check never broadcasts because the lock check already did.
            bool result = HasApplicationLock(true, out string appListWithLock) || HasUnsavedData(false, out appListWithUnsavedData);
            // Joins both lists with a comma: a lock list of "A" with the second check skipped
            // gives "A,", and two empty or null lists give ",".
            appList = $"{appListWithLock},{appListWithUnsavedData}";
            return result;
        }
    }
}
