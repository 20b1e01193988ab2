/*
 * Handles the GDT files that FileHandler finds: reads each set, imports, updates and selects its
 * patient, starts the application of its GDT label, selects the session it names, and writes the
 * answers (a patient's data, a saved session's data) into the export folder. Every step goes into
 * the history. Nothing here touches WPF; asking the user is handed to the two callbacks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GDT.Localization;
using ZALNERO.Atlas.Adapter;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.GDT.Model;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;

namespace ZALNERO.Atlas.GDT.Logic
{
    public class GdtProcessor
    {
        private readonly IGdtHostModel hostModel;
        private readonly IGdtSettingsModel settingsModel;
        private readonly IHistoryModel historyModel;
        private readonly ILog log = LogManager.GetLog();

        /// <summary>
        /// confirmImport asks the user to confirm a patient before it is imported (when
        /// ShowImportWindow is on); notify tells the user a message with a header.
        /// </summary>
        public GdtProcessor(IAtlasAdapter adapter, IGdtHostModel hostModel, IGdtSettingsModel settingsModel, IHistoryModel historyModel,
            Func<Patient, bool> confirmImport, Action<string, string> notify)
        {
            this.hostModel = hostModel;
            this.settingsModel = settingsModel;
            this.historyModel = historyModel;
            ConfirmImport = confirmImport;
            Notify = notify;
            adapter.DataChanged += AdapterOnDataChanged;
        }

        public Func<Patient, bool> ConfirmImport { get; set; }

        public Action<string, string> Notify { get; set; }

        /// <summary>The handler of FileHandler.GdtFileFound.</summary>
        public void OnGdtFileFound(object sender, FileInfo fileInfo)
        {
            Process(new GdtFileService(fileInfo));
        }

        /// <summary>
        /// Without a logged-in user or the right to create patients and sessions, the user is told
        /// and the file stays where it is. Otherwise each set is handled and the file is removed.
        /// </summary>
        internal void Process(IGdtFileService fileService)
        {
            if (hostModel.CurrentUserId == 0)
            {
                Notify?.Invoke(Resources.NotificationViewModel_Info_UserNotLoggedIn, Resources.NotificationViewModel_InfoHeader_LoginRequired);
                return;
            }

            if (!hostModel.HasPermission())
            {
                Notify?.Invoke(Resources.NotificationViewModel_Info_UserHasNoPermission, Resources.NotificationViewModel_InfoHeader_PermissionRequired);
                return;
            }

            var sets = fileService.ReadGdtFile()?.GdtSets;
            if (sets == null)
            {
                historyModel.LogInvalidGdtFile();
            }
            else
            {
                foreach (var set in sets)
                {
                    Handle(set);
                }
            }

            fileService.RemoveGdtFile();
        }

        private void Handle(GdtSet set)
        {
            if (settingsModel.UseStrictValidation && !set.IsValid())
            {
                historyModel.LogNotStrictlyValidGdtSet(set);
                return;
            }

            int.TryParse(set.GetContent(GdtCode.GdtType), NumberStyles.None, CultureInfo.InvariantCulture, out var type);
            switch ((GdtType)type)
            {
                case GdtType.TransferData:
                    ImportPatient(set);
                    break;
                case GdtType.RequestMeasurement:
                    if (ImportPatient(set) != null)
                    {
                        StartLabelledApplication(set);
                    }

                    break;
                case GdtType.ShowMeasurement:
                    var patient = ImportPatient(set);
                    if (patient != null)
                    {
                        ShowMeasurement(set, patient);
                    }

                    break;
                case GdtType.RequestData:
                    ExportPatient(set);
                    break;
                default:
                    historyModel.LogInvalidGdtSet((GdtType)type);
                    break;
            }
        }

        /// <summary>
        /// Finds the set's patient (by its number alone, or with names and birth date), creates it
        /// when there is none, updates it when a field differs, and selects it. Gives null when the
        /// user declines or a step fails.
        /// </summary>
        private Patient ImportPatient(GdtSet set)
        {
            var gdtPatient = new GdtPatient(set);
            var patient = settingsModel.UsePersonIdOnly
                ? hostModel.GetPatient(gdtPatient.PatientNumber)
                : hostModel.GetPatient(gdtPatient.PatientNumber, gdtPatient.FirstName, gdtPatient.LastName, gdtPatient.BirthDate);
            var isNew = patient == null;
            var isChanged = isNew || !gdtPatient.AreEqual(patient);
            if (isChanged)
            {
                patient = patient ?? new Patient();
                gdtPatient.CopyTo(patient);
                if (settingsModel.ShowImportWindow && ConfirmImport != null && !ConfirmImport(patient))
                {
                    return null;
                }

                if (!(isNew ? hostModel.CreatePatient(patient) : hostModel.UpdatePatient(patient)))
                {
                    return null;
                }
            }

            return hostModel.TrySelectPatient(patient) ? patient : null;
        }

        /// <summary>The application of the GDT label in the set's instrument line, started with the label's argument.</summary>
        private void StartLabelledApplication(GdtSet set)
        {
            var instrument = set.GetContent(GdtCode.Instrument)?.Trim();
            var label = settingsModel.GdtLabels.FirstOrDefault(l => l.Label == instrument);
            if (label == null)
            {
                historyModel.LogNoGdtLabelMatch(instrument);
                return;
            }

            var application = hostModel.Applications.FirstOrDefault(a => a.Guid == label.ApplicationGuid);
            if (application == null)
            {
                historyModel.LogNoSupportedApplicationMatch(label.ApplicationGuid, label.ModuleGuid);
                return;
            }

            hostModel.StartApplication(application, label.Argument);
        }

        /// <summary>Selects the patient's session at the set's treatment date and time, then opens it in the labelled application.</summary>
        private void ShowMeasurement(GdtSet set, Patient patient)
        {
            var createDate = GdtTools.GdtDateToISO8601DateTime(set.GetContent(GdtCode.DayOfTreatment) ?? string.Empty).Substring(0, 8)
                + (set.GetContent(GdtCode.TimeOfTreatment) ?? "000000");
            var session = hostModel.GetSession(patient.Id, createDate);
            if (session == null)
            {
                historyModel.LogMeasurementNotFound(patient.Id, createDate);
                return;
            }

            hostModel.SelectSession(session);
            StartLabelledApplication(set);
        }

        /// <summary>Writes the patient with the set's number back as a TransferData set.</summary>
        private void ExportPatient(GdtSet request)
        {
            var patient = hostModel.GetPatient(request.GetContent(GdtCode.PatientNumber)?.Trim());
            if (patient == null)
            {
                historyModel.LogInvalidGdtSet(GdtType.RequestData);
                return;
            }

            ExportPatient(patient, request, settingsModel.ExportDirectory);
        }

        /// <summary>
        /// Writes the patient as a TransferData set into the folder; gives false when the file
        /// could not be written.
        /// </summary>
        public bool ExportPatient(Patient patient, GdtSet request, string directory)
        {
            try
            {
                WriteExport(CreateSet(GdtType.TransferData, patient, request), directory);
                historyModel.LogExport(patient);
                return true;
            }
            catch (IOException ex)
            {
                log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// A saved session of the selected patient is written as a TransferMeasurementData set.
        /// </summary>
        private void AdapterOnDataChanged(object sender, IHaveChanged change)
        {
            if (change.PermissionObjectId != (int)PermissionObject.Session || change.Crud == Crud.Delete)
            {
                return;
            }

            var patient = hostModel.CurrentPatient;
            var session = patient == null ? null : hostModel.GetSessions(patient.Id).Where(s => s.Id == change.ObjectId).FirstOrDefault();
            if (session == null)
            {
                return;
            }

            var set = CreateSet(GdtType.TransferMeasurementData, patient, null);
            if (session.CreateDate?.Length >= 14)
            {
                set.AddGdtLine(GdtCode.DayOfTreatment, GdtTools.ISO8601DateTimeToGdtDate(session.CreateDate));
                set.AddGdtLine(GdtCode.TimeOfTreatment, session.CreateDate.Substring(8, 6));
            }

            AddLine(set, GdtCode.TestName, session.Name);
            try
            {
                WriteExport(set, settingsModel.ExportDirectory);
                historyModel.LogExport(session);
            }
            catch (IOException)
            {
                historyModel.LogErrorWritingGdtResponse(session);
            }
        }

        /// <summary>
        /// A set of the type with the patient's lines; an answer to a request swaps the request's
        /// receiver and sender ids.
        /// </summary>
        internal static GdtSet CreateSet(GdtType type, Patient patient, GdtSet request)
        {
            var set = new GdtSet();
            set.AddGdtLine(GdtCode.GdtType, ((int)type).ToString(CultureInfo.InvariantCulture));
            AddLine(set, GdtCode.GdtIdReceiver, request?.GetContent(GdtCode.GdtIdSender));
            AddLine(set, GdtCode.GdtIdSender, request?.GetContent(GdtCode.GdtIdReceiver));
            set.AddGdtLine(GdtCode.GdtVersion, "02.10");
            AddLine(set, GdtCode.PatientNumber, patient.Pid);
            AddLine(set, GdtCode.LastName, patient.LastName);
            AddLine(set, GdtCode.FirstName, patient.FirstName);
            AddLine(set, GdtCode.BirthDate, patient.BirthDate?.Length >= 8 ? GdtTools.ISO8601DateTimeToGdtDate(patient.BirthDate) : null);
            AddLine(set, GdtCode.Gender, patient.Gender == 1 ? "1" : patient.Gender == 0 ? "2" : null);
            AddLine(set, GdtCode.Address, patient.Address);
            AddLine(set, GdtCode.Address2, patient.Address2);
            AddLine(set, GdtCode.ZipCode, patient.ZipCode);
            AddLine(set, GdtCode.City, patient.City);
            AddLine(set, GdtCode.Telephone, patient.Telephone);
            AddLine(set, GdtCode.Mobile, patient.Mobile);
            AddLine(set, GdtCode.Email, patient.Email);
            AddLine(set, GdtCode.Insurer, patient.Insurer);
            AddLine(set, GdtCode.InsuranceNumber, patient.InsuranceNumber);
            AddLine(set, GdtCode.Physician, patient.Physician);
            return set;
        }

        private static void AddLine(GdtSet set, string code, string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                set.AddGdtLine(code, content);
            }
        }

        /// <summary>
        /// Writes the set into the folder under the export file name; when that file is there
        /// already, the number of its extension goes up (Client.001, Client.002, ...).
        /// </summary>
        private void WriteExport(GdtSet set, string directory)
        {
            Directory.CreateDirectory(directory);
            var path = Path.Combine(directory, settingsModel.ExportFileName);
            var extension = Path.GetExtension(path).TrimStart('.');
            for (var index = int.TryParse(extension, out var number) ? number : 0; System.IO.File.Exists(path); index++)
            {
                path = Path.ChangeExtension(path, (index + 1).ToString(new string('0', Math.Max(extension.Length, 3)), CultureInfo.InvariantCulture));
            }

            System.IO.File.WriteAllText(path, set.GetGdtString(), Encoding.Default);
        }
    }
}
