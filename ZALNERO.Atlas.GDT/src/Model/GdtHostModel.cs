/*
 * Lets the GDT host select, create, update and look up patients and sessions through the Atlas
 * adapter, and launch applications. Reads and patient updates run as lambdas passed to
 * atlasAdapter.Entities.Refresh with MergeOption.OverwriteChanges, and each lambda writes its
 * result into a local that the method then returns. Patient selection, patient creation and
 * update, session selection and application launches each add an entry through the history model.
 * Creation and update also write an Info entry to the database log. Current patient, session and
 * user state live on atlasAdapter.Service, so this model keeps no selection of its own.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Tools;
using GDT.Localization;

namespace ZALNERO.Atlas.GDT.Model
{
    public class GdtHostModel : IGdtHostModel
    {
        private readonly IAtlasAdapter atlasAdapter;
        private readonly IHistoryModel historyModel;
        private readonly IDbLog dbLog;
        /// <summary>
        /// Built from the same adapter in the constructor and read only by HasPermission.
        /// </summary>
        private IPermissions permissions;

        public int CurrentUserId
        {
            get { return atlasAdapter.Service.CurrentUserId; }
        }

        public IEnumerable<IApplication> Applications
        {
            get { return atlasAdapter.Service.Applications; }
        }

        /// <summary>
        /// Looked up again on every read through the private GetPatient(int), so it is null when no
        /// patient row has the service's current id.
        /// </summary>
        public Patient CurrentPatient
        {
            get { return GetPatient(atlasAdapter.Service.CurrentPatientId); }
        }

        public GdtHostModel(IAtlasAdapter atlasAdapter, IHistoryModel historyModel, IDbLog dbLog)
        {
            this.atlasAdapter = atlasAdapter;
            this.historyModel = historyModel;
            this.dbLog = dbLog;
            permissions = new Permissions(atlasAdapter);
        }

        /// <summary>
        /// The patient must not be null, since its Id is read first. If it is already current, this
        /// returns true with no broadcast and no history entry.
        /// </summary>
        public bool TrySelectPatient(Patient patient)
        {
            if (atlasAdapter.Service.CurrentPatientId == patient.Id)
            {
                return true;
            }

            // The broadcast is sent before the veto check, so it goes out even when the switch is
            // then refused.
            atlasAdapter.Service.BroadCast("PENDINGPATIENTCHANGE");

            // A single connected application that disallows switching blocks the change; the
            // current id stays as it was and false is returned.
            if (Applications.Any(x => !x.AllowSwitchPatient && x.IsConnected))
            {
                return false;
            }

            atlasAdapter.Service.CurrentPatientId = patient.Id;
            historyModel.LogSelect(patient);

            return true;
        }

        /// <summary>
        /// Any exception, including one thrown while logging after SaveChanges has run, gives
        /// false. So false does not prove that nothing was saved.
        /// </summary>
        public bool CreatePatient(Patient patient)
        {
            try
            {
                atlasAdapter.Entities.AddToPatient(patient);
                atlasAdapter.Entities.SaveChanges();

                dbLog.Info(Crud.Create, PermissionObject.Patient, patient.Id, Resources.GdtHostModel_InfoFormat_CreatedNewPatientWithIdName,
                           patient.Pid, patient.FirstName, patient.LastName);

                historyModel.LogImport(patient);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
           
        }

        public bool UpdatePatient(Patient patient)
        {
            try
            {
                // The update and the save both run inside the Refresh call. The log and history
                // entries come only after it returns without throwing.
                atlasAdapter.Entities.Refresh(() =>
                {
                    atlasAdapter.Entities.UpdateObject(patient);
                    atlasAdapter.Entities.SaveChanges();
                }, MergeOption.OverwriteChanges);

                dbLog.Info(Crud.Update, PermissionObject.Patient, patient.Id, Resources.GdtHostModel_InfoFormat_UpdatedPatientDetails, patient.Pid, patient.FirstName, patient.LastName);
                historyModel.LogUpdate(patient);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each argument goes through EscapeCurlyBraces before comparison, and all four must match
        /// exactly. The birth date is compared as a string. The first match is returned, or null if
        /// none matches.
        /// </summary>
        public Patient GetPatient(string pid, string firstName, string lastName, string birthDate)
        {
            Patient p = null;
            atlasAdapter.Entities.Refresh(() =>
            p = atlasAdapter.Entities.Patient.Where(x => x.Pid.Equals(HelperMethods.EscapeCurlyBraces(pid)) && x.FirstName.Equals(HelperMethods.EscapeCurlyBraces(firstName))
                      && x.LastName.Equals(HelperMethods.EscapeCurlyBraces(lastName)) && x.BirthDate.Equals(HelperMethods.EscapeCurlyBraces(birthDate)))
                      .FirstOrDefault(), MergeOption.OverwriteChanges);

            return p;
        }
        /// <summary>
        /// Matches on Pid alone. If several rows share it, whichever comes first is returned.
        /// </summary>
        public Patient GetPatient(string pid)
        {
            Patient p = null;
            atlasAdapter.Entities.Refresh(() =>
            p = atlasAdapter.Entities.Patient.Where(x => x.Pid.Equals(HelperMethods.EscapeCurlyBraces(pid)))
                      .FirstOrDefault(), MergeOption.OverwriteChanges);
            return p;
        }

        private Patient GetPatient(int id)
        {
            Patient p = null;
            atlasAdapter.Entities.Refresh(() =>
            p = atlasAdapter.Entities.Patient.Where(x => x.Id.Equals(id))
                      .FirstOrDefault(), MergeOption.OverwriteChanges);

            return p;
        }



        /// <summary>
        /// Where builds a deferred query, so the returned IQueryable runs only when the caller
        /// enumerates it, after the Refresh call has already returned.
        /// </summary>
        public IQueryable<Session> GetSessions(int patientId)
        {
            IQueryable<Session> sessions = null;

            atlasAdapter.Entities.Refresh(() =>
                                              sessions =
                                              atlasAdapter.Entities.Session.Where(s => s.PatientId == patientId), MergeOption.OverwriteChanges);

            return sessions;
        }

        /// <summary>
        /// Get Session by patient id and gdt date
        /// </summary>
        public Session GetSession(int patientId, string createDate)
        {
            // CreateDate is compared to the given string exactly. With several matches, the first
            // one is returned.
            Session sessions = null;

            atlasAdapter.Entities.Refresh(() =>
                                              sessions =
                                              atlasAdapter.Entities.Session.Where(s => s.PatientId == patientId && s.CreateDate == createDate).FirstOrDefault(), MergeOption.OverwriteChanges);

            return sessions;
        }

        public void SelectSession(Session session)
        {
            atlasAdapter.Service.CurrentSessionId = session.Id;
            historyModel.LogSelect(session);
        }

        /// <summary>
        /// Unlike SelectSession, this writes no history entry.
        /// </summary>
        public void ClearSelectedSession()
        {
            atlasAdapter.Service.CurrentSessionId = 0;
        }

        /// <summary>
        /// A null application is skipped silently, with nothing started and nothing logged.
        /// </summary>
        public void StartApplication(IApplication application, string args)
        {
            if (application == null)
            {
                return;
            }

            atlasAdapter.StartApplication(application.Guid, args);
            historyModel.LogOpen(application);
        }

        public bool HasPermission()
        {
            // Both checks must pass. Lacking either Patient or Session create permission gives
            // false.
            return permissions.HasCreate(PermissionObject.Patient) && permissions.HasCreate(PermissionObject.Session);
        }
    }
}
